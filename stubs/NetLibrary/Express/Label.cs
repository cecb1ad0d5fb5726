// For the courier stand-ins (OneWorld, AliExpress online logistics): a parcel label written as a
// small PDF file under the web root instead of the one the courier's server would send.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace NetLibrary.Express
{
    static class Label
    {
        /// <summary>Writes a one-page PDF naming the courier and the parcels under ExcelFiles/; returns its path from the web root.</summary>
        public static string Write(string courier, IEnumerable<string> parcels)
        {
            string text = "BT /F1 12 Tf 20 400 Td (" + courier + ") Tj" + string.Concat(parcels.Select(p => " 0 -16 Td (" + (p ?? "").Replace("\\", "").Replace("(", "").Replace(")", "") + ") Tj")) + " ET";
            string pdf = "%PDF-1.4\n1 0 obj<</Type/Catalog/Pages 2 0 R>>endobj\n2 0 obj<</Type/Pages/Kids[3 0 R]/Count 1>>endobj\n"
                + "3 0 obj<</Type/Page/Parent 2 0 R/MediaBox[0 0 288 432]/Contents 4 0 R/Resources<</Font<</F1 5 0 R>>>>>>endobj\n"
                + "4 0 obj<</Length " + text.Length + ">>stream\n" + text + "\nendstream endobj\n5 0 obj<</Type/Font/Subtype/Type1/BaseFont/Helvetica>>endobj\n"
                + "trailer<</Root 1 0 R>>\n%%EOF\n";
            string url = MicrosoftExcel.NewFile(".pdf", out string path);
            File.WriteAllText(path, pdf, Encoding.ASCII);
            return url;
        }
    }
}
