/*
 * When Button1 is clicked, pages through buyer feedback for one product from a remote JSON
 * endpoint and stores each purchase record. It stops when it reaches a record older than three
 * months or when the save reports a stop.
 */
using System;
using NetLibrary.Data;
using TradeData;
using TradeModel;
using NetLibrary.OnlineTrade;
using System.Web.Script.Serialization;
using NetLibrary;

namespace TradeManage
{
    public partial class _17Track : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            // Pages 1 to 999 are read in order. A request error, an empty page or a stop signal
            // ends the handler, and a page with no records object breaks out of the loop.
            for (int i = 1; i < 1000; i++)
            {
                string url = "http://www.aliexpress.com/cross-domain/detailevaluationproduct/index.html?productId=32407936320&type=default&page=" + i + "&_=1438313663352";
                string rtnErr = "";
                string datas = CustomIO.HttpRequest(url, "Get", ref rtnErr);
                if (!string.IsNullOrEmpty(rtnErr))
                    return;
                JavaScriptSerializer j = new JavaScriptSerializer();
                BuyProductList products = j.Deserialize<BuyProductList>(datas);
                
                if (products == null || products.records == null)
                {
                    break;
                }
                if (products.records.Count == 0)
                    return;
                // 保存购买记录
                var xx = new HuoWuData();
                // ss starts at 1 for each page and becomes 0 when a record is older than three
                // months or when SaveProductCompareRecord returns 0; either case ends the whole
                // run, not just this page.
                int ss = 1;

                foreach (var record in products.records)
                {
                    if (record.date < DateTime.Now.AddMonths(-3))
                    {
                        ss = 0;
                        break;
                    }

                    CP_ProductCompareRecord m = new CP_ProductCompareRecord();
                    m.DetailId = 3;
                    m.memberid = record.memberid;
                    m.name = record.name;
                    m.price = record.price;
                    m.quantity = record.quantity;
                    m.rid = record.id;


                    m.countryName = record.countryName;

                    m.date = record.date;
                    ss = xx.SaveProductCompareRecord(m);
                    if (ss == 0)
                    {
                        break;
                    }
                }
                if (ss == 0)
                {
                    return;
                }
            }
        }
    }
}
