// Stand-in for the maker's NetLibrary.Common.Configuration: reads a setting of a config file (see README).
using System.Xml;

namespace NetLibrary.Common.Configuration
{
    public static class ConfigurationSourceSection
    {
        /// <summary>The value of the appSettings entry named key in the config file at FilePath ("" when missing).</summary>
        public static string LoadXml_Attribute(string FilePath, string key)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(FilePath);
            foreach (XmlElement add in doc.SelectNodes("/configuration/appSettings/add"))
            {
                if (add.GetAttribute("key") == key) return add.GetAttribute("value");
            }
            return "";
        }
    }
}
