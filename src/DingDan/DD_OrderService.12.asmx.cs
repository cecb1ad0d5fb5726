/*
 * Order shipping and order-data web methods that act for the company and user held in the session.
 * The online-shipping methods share one pattern: they walk the posted orders, load a shop only
 * when its ShopId differs from the previous order's, copy that shop's keys and tokens onto one
 * reused AlibabaApi client, then call the platform and write the outcome back through
 * DD_OrderData. Alibaba_Online creates the platform logistics orders, GetOnlineTrackNo then
 * fetches tracking numbers for them, and GetOnlineLogisticsPrint sends those tracking codes to get
 * label print data. The order section covers Excel export, weight and freight import from a sheet
 * or a posted list, buyer-message listing and read marking, and a credential check against an
 * external courier API.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.Script.Serialization;
using System.Data;

using Newtonsoft.Json;

using TradeModel;
using TradeData;
using NetLibrary.OnlineTrade;
using NetLibrary.Data;

using NetLibrary;
using NetLibrary.ReportPrint;
using NetLibrary.LogisticsProvider;
using TradeModel.Stocks;


namespace TradeManage.DingDan
{
    /// <summary>
    /// DD_OrderService 的摘要说明
    /// </summary>
    public partial class DD_OrderService : System.Web.Services.WebService
    {

        #region   发货


        /// <summary>
        /// 订单列表
        /// </summary>
        /// <param name="list"></param>
        /// <param name="PostInfo"></param>
        /// <param name="InnerPostId"></param>
        /// <param name="tempmd">发件地址</param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string Alibaba_Online(List<DT_Order> list, string PostInfo, int InnerPostId, string InnerName, string InnerCode, JC_OnlineTemp tempmd)
        {
            Pages.Login(Session);
            // Convert.ToInt32 on a missing session entry (null) yields 0, so an absent CompanyId
            // becomes company 0 rather than an exception.
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            int UserId = Convert.ToInt32(Session["UserId"]);
            // A null or empty list returns an empty string before any template or platform work,
            // the same value a fully successful run returns.
            if (list == null || list.Count == 0)
            {
                return "";
            }
            // The client, the current shop and the data object are created once and reused for
            // every order in the loop; only the credential fields are overwritten per order.
            AlibabaApi alibaba = new AlibabaApi();
            JC_Shop shopmd = new JC_Shop();
            DD_OrderData orderdata = new DD_OrderData();
            // Holds the ShopId of the previous order so the shop is reloaded only when it changes;
            // starting at 0 makes the first order load its shop.
            int shopid = 0;

            BaseService _BaseData = new BaseService();

            // When the company has no saved sender templates, the posted address is stored as the
            // first one under the name 模板1 before it is used; with existing templates the posted
            // one is used but not saved.
            List<JC_OnlineTemp> templists = _BaseData.GetOnlineTempList(CompanyId);
            if (templists == null || templists.Count == 0)
            {
                tempmd.TempName = "模板1";
                tempmd.CompanyId = CompanyId;
                _BaseData.SaveOnlineTemp(tempmd);
            }

            // One sender object is built from the posted template and shared by every order, so
            // all orders in a call ship from the same address.
            senderClass sender = new senderClass();
            sender.city = tempmd.city;
            sender.country = "CN";
            sender.fax = "";
            sender.mobile = tempmd.mobile;
            sender.phone = "";
            sender.postcode = tempmd.postcode;
            sender.province = tempmd.province;
            //强制不能出现#号
            sender.streetAddress = tempmd.streetAddress.Replace("#","");
            sender.name = tempmd.name;



            string Success = "";
            foreach (DT_Order od in list)
            {
                // Orders whose OnlinePostId already equals the chosen channel are skipped, so a
                // repeat call with the same channel only submits orders not yet on it.
                if (PostInfo != od.OnlinePostId)
                {
                    // Consecutive orders from the same shop reuse the loaded model; sorting the
                    // list by shop keeps lookups to one per shop.
                    if (shopid != od.ShopId.Value)
                    {
                        shopmd = JC_ShopService.GetModel(od.ShopId.Value);
                    }
                    shopid = od.ShopId.Value;
                    // If the shop cannot be loaded the order is skipped silently and nothing is
                    // added to the returned failure text.
                    if (shopmd != null)
                    {
                        //addressDTOs
                        addressDTOs addsdto = new addressDTOs();
                        receiverClass receiver = new receiverClass();

                        // Receiver details come from the print model of the order, not from the
                        // posted DT_Order, so they reflect what is stored.
                        DT_OrderModel model = orderdata.GetOrderPrintModel(od.OrderId.Value);
                        receiver.country = model.CountryCode;
                        receiver.city = model.RevCity;
                        receiver.fax = "";
                        receiver.mobile = model.RevMoblie;
                        if (receiver.mobile != null)
                        {
                            // Trim('+') strips plus signs only at the ends, so "+8613800000000"
                            // becomes "8613800000000" while inner characters stay.
                            receiver.mobile = receiver.mobile.Trim('+');
                        }
                        receiver.name = model.RevName;
                        receiver.phone = model.RevPhone;
                        if (receiver.phone != null)
                        {
                            receiver.phone = receiver.phone.Trim('+');

                        }
                        receiver.postcode = model.RevPostCode;
                        receiver.province = model.RevProvince;
                        //强制不能出现#号
                        receiver.streetAddress = model.RevAddr.Replace("#", "");

                        addsdto.receiver = receiver;
                        addsdto.sender = sender;

                        // The receiver and sender pair is serialized to one JSON string passed to
                        // createWarehouseOrder as the address argument.
                        JavaScriptSerializer serializer = new JavaScriptSerializer();
                        string receiverSender = serializer.Serialize(addsdto);

                        List<declareProductDTOs> DeclareInfo = new List<declareProductDTOs>();
                        List<DT_OrderPrintGoods> Goods = orderdata.GetPrintGoodsModel(od.OrderId.Value);
                        if (Goods != null)
                        {
                            // At most two goods lines are declared: the loop breaks once i reaches
                            // 2, so an order with five items yields declarations for items 0 and 1
                            // only.
                            for(int i = 0; i < Goods.Count; i++)
                            {
                                if (i > 1)
                                {
                                    break;
                                }

                                declareProductDTOs dp = new declareProductDTOs();
                                string categoryCnDesc = Goods[i].GoodsName;
                                // The Chinese description is cut to its first 55 characters;
                                // GoodsName must be non-null or Length throws.
                                if (categoryCnDesc.Length > 55)
                                {
                                    categoryCnDesc = categoryCnDesc.Substring(0, 55);
                                }
                                //goos
                                dp.categoryCnDesc = categoryCnDesc;
                                // The English description joins SKU1, TypeDesc and PostionDesc,
                                // skipping any that is empty or a natural number per
                                // Pages.IsNatural_Number. Example: SKU1 "Red", TypeDesc "12",
                                // PostionDesc "XL" gives "RedXL"; if all three are skipped the
                                // text falls back to "goods".
                                string categoryEnDesc = "";
                                if (Goods[i].SKU1 != null && Goods[i].SKU1 != "" && !Pages.IsNatural_Number(Goods[i].SKU1))
                                {
                                    categoryEnDesc =Goods[i].SKU1;
                                }
                                if (Goods[i].TypeDesc != null && Goods[i].TypeDesc != "" && !Pages.IsNatural_Number(Goods[i].TypeDesc))
                                {
                                    categoryEnDesc += Goods[i].TypeDesc;
                                }
                                if (Goods[i].PostionDesc != null && Goods[i].PostionDesc != "" && !Pages.IsNatural_Number(Goods[i].PostionDesc))
                                {
                                    categoryEnDesc += Goods[i].PostionDesc;
                                }
                                if (categoryEnDesc == "")
                                {
                                    categoryEnDesc = "goods";
                                }
                                // The second declared line of an order with three or more goods
                                // gets "..." to mark that further items were left out, e.g.
                                // "RedXL...".
                                if (i == 1 && Goods.Count > 2)
                                {
                                    categoryEnDesc += "...";
                                }
                                // The cap of 58 characters is applied after "..." is appended, so
                                // a long description can lose the marker when cut.
                                if (categoryEnDesc.Length > 58)
                                {
                                    categoryEnDesc = categoryEnDesc.Substring(0, 58);
                                }
                                dp.categoryEnDesc = categoryEnDesc;
                                // HS code defaults to "0" and the declared amount to 10 unless the
                                // template supplies them; each line declares one piece with no
                                // battery.
                                dp.hsCode = "0";
                                if (tempmd.hsCode != null && tempmd.hsCode != "")
                                {
                                    dp.hsCode = tempmd.hsCode;
                                }
                                if (tempmd.DeclareAmount != null)
                                {
                                    dp.productDeclareAmount = tempmd.DeclareAmount.Value;
                                }
                                else
                                {
                                    dp.productDeclareAmount = 10;
                                }
                                dp.productId = 0;
                                dp.productNum = 1;
                                //对面说：重量改成0.2，单位是千克
                                dp.productWeight = Convert.ToDecimal(0.2);
                                dp.isContainsBattery = 0;
                                DeclareInfo.Add(dp);
                            }
                        }
                        string declareProductJson = serializer.Serialize(DeclareInfo);
                        string ErrorMsg = "";

                        // Credentials and token times are copied from the current shop before
                        // every call, so the reused client always signs with the shop of the order
                        // being sent.
                        alibaba.Appkey = shopmd.Appkey;
                        alibaba.DeveKey = shopmd.DeveKey;
                        alibaba.RefreshToken = shopmd.RefreshToken;
                        alibaba.AccessToken = shopmd.AccessToken;
                        alibaba.RefreshTokenSaveTime = shopmd.RefreshTokenSaveTime;
                        alibaba.AccessTokenUpdateTime = shopmd.AccessTokenUpdateTime;
                        string placeOrderId = od.PlatOrderCode;
                        // The order is placed under its platform order code with the fixed value
                        // "ESCROW", the chosen channel and the inner post id, name and code;
                        // ErrorMsg is filled by reference on failure.
                        warehouseService result = alibaba.createWarehouseOrder(placeOrderId, "ESCROW", PostInfo, InnerPostId.ToString(), InnerName, InnerCode, declareProductJson, receiverSender, ref ErrorMsg);
                        // Only errorCode "1" counts as success; then the order records the inner
                        // post id, inner code and channel via UpdateOrderOnline.
                        if (result != null && result.errorCode == "1")
                        {
                            orderdata.UpdateOrderOnline(od.OrderId.Value, InnerPostId, InnerCode, 0, PostInfo);
                        }
                        else
                        {
                            // Failures append the order code, 创建失败 and the platform message with
                            // no separator, so several failures run together in one string.
                            Success += od.PlatOrderCode + "创建失败" + ErrorMsg;
                        }
                    }
                }
            }
            // An empty string means every submitted order was created or skipped; any text lists
            // the failures.
            return Success;
        }

        /// <summary>
        /// Fetches tracking numbers for orders already created online, one platform call per order,
        /// reusing the shop-caching and credential-copy steps of Alibaba_Online.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string GetOnlineTrackNo(List<DT_Order> list)
        {
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            int UserId = Convert.ToInt32(Session["UserId"]);
            if (list == null || list.Count == 0)
            {
                return "";
            }
            AlibabaApi alibaba = new AlibabaApi();
            JC_Shop shopmd = new JC_Shop();
            DD_OrderData orderdata = new DD_OrderData();
            int shopid = 0;

            BaseService _BaseData = new BaseService();

            string Success = "";
            foreach (DT_Order od in list)
            {
                // Shop reload happens only when ShopId changes from the previous order, as in
                // Alibaba_Online.
                if (shopid != od.ShopId.Value)
                {
                    shopmd = JC_ShopService.GetModel(od.ShopId.Value);
                }
                shopid = od.ShopId.Value;
                if (shopmd != null)
                {
                    alibaba.Appkey = shopmd.Appkey;
                    alibaba.DeveKey = shopmd.DeveKey;
                    alibaba.RefreshToken = shopmd.RefreshToken;
                    alibaba.AccessToken = shopmd.AccessToken;
                    alibaba.RefreshTokenSaveTime = shopmd.RefreshTokenSaveTime;
                    alibaba.AccessTokenUpdateTime = shopmd.AccessTokenUpdateTime;
                    string ErrorMsg = "";
                    // Returns the online logistics records for the platform order code; ErrorMsg
                    // is filled by reference but not used afterwards.
                    List<logisticsOrder> result = alibaba.getOnlineLogisticsInfo(od.PlatOrderCode, ref ErrorMsg);
                    if (result != null && result.Count > 0)
                    {
                        // Only the first record's internationallogisticsId is stored as the
                        // tracking number, even if the platform returns several.
                        orderdata.UpdateOrderOnlineTrackNo(od.OrderId.Value, result[0].internationallogisticsId);
                    }
                    else
                    {
                        // An empty or null result marks the order as failed, e.g. "A1获取失败；" per
                        // order, joined in sequence.
                        Success += od.PlatOrderCode + "获取失败；";
                    }
                }
            }
            // With no failures the reply is 获取成功; otherwise the failure list gets a suffix asking
            // to retry later.
            if (Success == "")
            {
                Success = "获取成功";
            }
            else
            {
                Success = Success + "请稍后再获取";
            }

            return Success;
        }

        /// <summary>
        /// Loads one shop by id, sets its credentials and shop name on a fresh client, and returns
        /// the logistics services the platform offers for the order code; a missing shop returns
        /// null.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public List<logisticsService> GetOnlineLogistics(string OrderCode, int ShopId)
        {
            Pages.Login(Session);
            AlibabaApi alibaba = new AlibabaApi();
            JC_Shop shopmd = JC_ShopService.GetModel(ShopId);
            if (shopmd == null)
            {
                return null;
            }
            alibaba.Appkey = shopmd.Appkey;
            alibaba.DeveKey = shopmd.DeveKey;
            alibaba.RefreshToken = shopmd.RefreshToken;
            alibaba.AccessToken = shopmd.AccessToken;
            alibaba.GroupName = shopmd.ShopName;
            alibaba.RefreshTokenSaveTime = shopmd.RefreshTokenSaveTime;
            alibaba.AccessTokenUpdateTime = shopmd.AccessTokenUpdateTime;
            string ErrorMsg = "";
            // The platform error text is discarded, so a failed call surfaces only through
            // whatever result getOnlineLogistics returns.
            List<logisticsService> result = alibaba.getOnlineLogistics(OrderCode, ref ErrorMsg);

            return result;
        }

        /// <summary>
        /// 获取打印面单
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string GetOnlineLogisticsPrint(List<DT_Order> list)
        {
            // Builds one print request for all posted orders, returns the platform's print data,
            // and marks the orders printed when that data is non-empty.
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            int UserId = Convert.ToInt32(Session["UserId"]);
            if (list == null || list.Count == 0)
            {
                return "";
            }
            // The whole batch is signed with the shop of the first order; later orders' ShopId
            // values are not consulted.
            int shopid = list[0].ShopId.Value;

            
                AlibabaApi alibaba = new AlibabaApi();
                JC_Shop shopmd = new JC_Shop();
                DD_OrderData orderdata = new DD_OrderData();

                BaseService _BaseData = new BaseService();
                shopmd = JC_ShopService.GetModel(shopid);
                if (shopmd == null)
                {
                    // A missing shop returns null, while an empty list earlier returns an empty
                    // string, so callers see two different "nothing" values.
                    return null;
                }
                alibaba.Appkey = shopmd.Appkey;
                alibaba.DeveKey = shopmd.DeveKey;
                alibaba.RefreshToken = shopmd.RefreshToken;
                alibaba.AccessToken = shopmd.AccessToken;
                alibaba.RefreshTokenSaveTime = shopmd.RefreshTokenSaveTime;
                alibaba.AccessTokenUpdateTime = shopmd.AccessTokenUpdateTime;
                List<Logistics> logisticslist = new List<Logistics>();
                // Each order contributes only its TrackCode as internationalLogisticsId; orders
                // without one still appear with a null id.
                foreach (DT_Order od in list)
                {
                    Logistics log = new Logistics();
                    log.internationalLogisticsId = od.TrackCode;
                    logisticslist.Add(log);
                }
                string ErrorMsg = "";
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                string logisticsListJson = serializer.Serialize(logisticslist);
                string result = alibaba.GetPrintInfo(logisticsListJson, ref ErrorMsg);
                // Any non-empty reply counts as success and marks every order in the list printed;
                // an empty reply leaves them unchanged.
                if (result != "")
                {
                    foreach (DT_Order od in list)
                    {
                        orderdata.UpdatePrintOrder(od.OrderId.Value);
                    }
                }
                return result;
           
        }

        /// <summary>
        /// 获取速递公司列表
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<logisticsService> GetOnlineLogisticsList()
        {
            // Returns the logistics company list kept by BaseService rather than asking the
            // platform.
            Pages.Login(Session);
            BaseService _BaseData = new BaseService();
            List<logisticsService> result = _BaseData.GetOnlineLogisticsList();
            return result;
        }
        #endregion

        #region   订单
        /// <summary>
        /// 报表导出
        /// </summary>
        /// <param name="PlatType"></param>
        /// <param name="ShopId"></param>
        /// <param name="DateType"></param>
        /// <param name="SDate"></param>
        /// <param name="EDate"></param>
        /// <param name="TjType"></param>
        /// <param name="Name"></param>
        /// <param name="PrintState"></param>
        /// <param name="MateState"></param>
        /// <param name="MoneyState"></param>
        /// <param name="OutDays"></param>
        /// <param name="State"></param>
        /// <param name="IsSku"></param>
        /// <param name="IsError"></param>
        /// <param name="IsDetail"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string ExcelOrderData(int PlatType, int ShopId, int DateType, DateTime? SDate, DateTime? EDate, int TjType, string Name, int PrintState, int MateState, int MoneyState, int OutDays, int State, int IsSku, int IsError, int IsDetail, int HBOrder)
        {

            // Gets the filtered rows from GetListOrderExcel with the same filter arguments and
            // passes them to MicrosoftExcel.Export with a column map.
            DD_OrderData _OrderData = new DD_OrderData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            DataTable dt = GetListOrderExcel(PlatType, ShopId, DateType, SDate, EDate, TjType, Name, PrintState, MateState, MoneyState, OutDays, State, IsSku, IsError, IsDetail,HBOrder);

            // Each entry maps a DataTable field to the Chinese header shown in the sheet; the
            // order of Add calls sets the column order, and "f2" gives freight and weight two
            // decimals.
            TableColumnCollection Columns = new TableColumnCollection();
            Columns.Add("PlatOrderCode", "订单号", DbType.String, "");
            Columns.Add("ShopName", "店铺", DbType.String, "");
            Columns.Add("OrderDate", "订单日期", DbType.String, "");
            Columns.Add("InDate", "导入日期", DbType.String, "");
            Columns.Add("GoodsNum", "购买数量", DbType.String, "");
            Columns.Add("TotalPrice", "订单金额", DbType.String, "");
            Columns.Add("RevName", "收货人", DbType.String, "");
            Columns.Add("RevAddr", "收件地址", DbType.String, "");
            Columns.Add("RevPostCode", "收件邮编", DbType.String, "");
            Columns.Add("RevCity", "收件城市", DbType.String, "");
            Columns.Add("RevProvince", "收件州省", DbType.String, "");
            Columns.Add("RevPhone", "收件人电话", DbType.String, "");
            Columns.Add("RevMoblie", "收件人手机", DbType.String, "");
            Columns.Add("CountryName", "收件国家", DbType.String, "");
            Columns.Add("PostInfo", "物流渠道", DbType.String, "");
            Columns.Add("TrackCode", "跟踪码", DbType.String, "");
            Columns.Add("PostFee", "运费", DbType.String, "f2");
            Columns.Add("TotalWeight", "重量(克)", DbType.String, "f2");


            MicrosoftExcel excel = new MicrosoftExcel();
            // The string Export returns is passed straight back to the caller.
            return excel.Export(dt, Columns);

        }

        /// <summary>
        /// 批量导入重量
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string ImportOrderWeight(string FileName)
        {
            Pages.Login(Session);
            // A null or empty name is rejected before any path work.
            if (string.IsNullOrEmpty(FileName))
            {
                return "要导入的文件路径不能为空";
            }
            // The base directory is normalised and forced to end with a separator so the prefix
            // test below cannot match a sibling folder, e.g. base "C:\site\" does not prefix
            // "C:\site2\a.xls".
            string baseDir = System.IO.Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);
            if (!baseDir.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                baseDir += System.IO.Path.DirectorySeparatorChar;
            }
            string filepath;
            try
            {
                // GetFullPath resolves "..", so "..\other\a.xls" turns into a path outside the
                // base and fails the prefix test; malformed names throw and get the not-found
                // reply.
                filepath = System.IO.Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + FileName);
            }
            catch (Exception)
            {
                return "要导入的文件路径不存在";
            }
            // Paths outside the application folder get the same not-found message as missing
            // files.
            if (!filepath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
            {
                return "要导入的文件路径不存在";
            }
            if (!System.IO.File.Exists(filepath))
            {
                return "要导入的文件路径不存在";
            }
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            try
            {
                MicrosoftExcel excel = new MicrosoftExcel();
                DataTable dt = excel.ImportExcel(filepath);

                //验证xecel表格列是否为模板中的格式
                string ErrorMsg = "";
                // Only the 订单号 and 重量(克) headers are checked here; both missing produce two
                // messages joined before the format suffix.
                if (!dt.Columns.Contains("订单号"))
                {
                    ErrorMsg += "导入模板的 订单编号 列不存在";
                }
                if (!dt.Columns.Contains("重量(克)"))
                {
                    ErrorMsg += "导入模板的 重量(克) 列不存在";
                }
                if (!string.IsNullOrEmpty(ErrorMsg))
                {
                  return ErrorMsg += ";请导入格式不正确";
                }

                DD_OrderData _data = new DD_OrderData();
                int Success = 0;
                // Rows are read in table order; each one is checked, parsed and written on its
                // own, so one bad row does not stop the rest.
                for (int r = 0; r < dt.Rows.Count; r++)
                {
                    string PlatOrderCode = dt.Rows[r]["订单号"].ToString().Trim();

                    // Rows with both order code and weight blank are ignored, skipping trailing
                    // empty lines of the sheet.
                    if ((PlatOrderCode != "") || dt.Rows[r]["重量(克)"].ToString().Trim() != "")
                    {
                        // -1 is what ImportOrderWeight receives for freight or weight when the
                        // cell is blank.
                        decimal PostFee = -1;
                        decimal TotalWeight = -1;

                        if (PlatOrderCode == "")
                        {
                            // Row numbers in messages are r+2, so the first data row (r=0) is
                            // reported as row 2.
                            ErrorMsg += "第" + (r + 2).ToString() + " 行订单号没填<br/>";
                        }
                        else
                        {

                            // The 运费 column is not in the header check above; if it is absent,
                            // this read throws and the outer catch returns the generic failure
                            // message.
                            if (dt.Rows[r]["运费"].ToString().Trim() != "")
                            {
                                try
                                {
                                    PostFee = Convert.ToDecimal(dt.Rows[r]["运费"].ToString().Trim());
                                }
                                catch (Exception ex)
                                {
                                    ErrorMsg += "第" + (r + 2).ToString() + " 行的运费必须是数字<br/>";
                                    // A freight value that cannot be parsed skips the whole row,
                                    // so its weight is not written either and it is not counted.
                                    continue;
                                }
                            }
                            if (dt.Rows[r]["重量(克)"].ToString().Trim() != "")
                            {
                                try
                                {
                                    TotalWeight = Convert.ToDecimal(dt.Rows[r]["重量(克)"].ToString().Trim());
                                }
                                catch (Exception ex)
                                {
                                    ErrorMsg += "第" + (r + 2).ToString() + " 行的重量(克)必须是数字<br/>";
                                    // A bad weight likewise skips the row without writing its
                                    // freight.
                                    continue;
                                }
                            }


                            // Written by platform order code; Success counts rows sent to the data
                            // layer, not rows it actually matched.
                            _data.ImportOrderWeight(PlatOrderCode, PostFee, TotalWeight);

                            Success += 1;
                        }


                    }
                }


                // The reply always begins with the success count; row errors, joined with <br/>,
                // follow it when present.
                if (ErrorMsg == "")
                {
                    ErrorMsg = "数据数据成功共【" + Success.ToString() + "条】;";
                }
                else
                {
                    ErrorMsg = "数据导入成功【" + Success.ToString() + "条】;" + ErrorMsg;
                }


                return ErrorMsg;
            }
            catch (Exception _e)
            {

                // Any exception from reading the file or writing rows ends the import with the
                // template hint plus the exception message; rows already written stay written.
                return "文件导入失败！请确定模板格式是否正确，或者重新下载模板，填写数据，重新导入！！！" + _e.Message;
            }
        }

        [WebMethod(EnableSession = true)]
        public string SaveOrderWeight(List<DT_Order> list)
        {
            // Writes freight and weight by OrderId for each posted order; PostFee, TotalWeight and
            // OrderId must all have values or .Value throws.
            Pages.Login(Session);
            if (list != null)
            {
                DD_OrderData _data = new DD_OrderData();
                foreach (DT_Order model in list)
                {
                    _data.ImportOrderWeight(model.OrderId.Value, model.PostFee.Value, model.TotalWeight.Value);
                }
            }
            // The reply is 成功 whenever no exception occurs, including for a null list.
            return "成功";
        }

        /// <summary>
        /// 获取订单查看信息
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public JsonModel<List<DT_Leaveword>> GetListDT_Leaveword(int ShopId, DateTime? SDate, DateTime? EDate, string Content, string OrderCode, int State, int ReadState, int PageIndex, int PageSize)
        {
            // Builds a filter for one page of buyer messages of the session's company, then swaps
            // face codes in each message for image tags.
            Pages.Login(Session);
            DD_OrderData _data = new DD_OrderData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);

            RefParameterCollection strWhere = new RefParameterCollection();
            strWhere.Add("b.CompanyId", "=", CompanyId, DbType.Int32);
            // ReadState -1 means any; 0 or 1 filter on isRead.
            if (ReadState > -1)
            {
                strWhere.Add("a.isRead", "=", ReadState, DbType.Boolean);
            }
            if (ShopId > 0)
            {
                strWhere.Add("b.ShopId", "=", ShopId, DbType.Int32);
            }
            if (ShopId > 0)
            {
                strWhere.Add("a.ShopId", "=", ShopId, DbType.Int32);
            }
            if (SDate != null)
            {
                strWhere.Add("a.wordCreateCN", ">=", SDate, DbType.DateTime);
            }
            if (EDate != null)
            {
                strWhere.Add("a.wordCreateCN", "<=", EDate.Value, DbType.DateTime);
            }
            if (Content != "")
            {
                Content = Content.Trim();
                // The "(" on the first field and the ")" passed with "or" on the second group the
                // two like conditions, so the text may match either message content or sender
                // name.
                strWhere.Add("(a.wordContent", "like", Content, DbType.String);
                strWhere.Add("a.senderName", "like", Content, "or", ")", DbType.String);
            }
            if (OrderCode != "")
            {
                strWhere.Add("a.orderId", "like", OrderCode.Trim(), DbType.String);
            }
            // State 3 selects orders with b.State 2, State 4 those with b.State 3; any other value
            // from 0 filters on PostState equal to State, and -1 keeps only b.State above 0.
            if (State == 3)
            {
                strWhere.Add("b.State", "=", 2, DbType.Int32);
            }
            else if (State == 4)
            {
                strWhere.Add("b.State", "=", 3, DbType.Int32);
            }
            else if (State > -1)
            {
                strWhere.Add("b.State", ">", 0, DbType.Int32);
                strWhere.Add("b.PostState", "=", State, DbType.Int32);
            }
            else
            {
                strWhere.Add("b.State", ">", 0, DbType.Int32);
            }
            JsonModel<List<DT_Leaveword>> json = new JsonModel<List<DT_Leaveword>>();
            int RowCount = 0;
            // Newest messages first by id; RowCount is filled by reference with the total for
            // paging.
            string Order = "id desc";
            json.DataSource = _data.GetListDT_Leaveword(strWhere, PageIndex, PageSize, Order, ref RowCount);
            json.RowCount = RowCount;
            if (json.DataSource!=null)
            {
                BaseService _baseData = new BaseService();
                List<JC_AliFaceImg> listAliFaceImg = _baseData.GetAliFaceImgList();
                if (listAliFaceImg != null)
                {
                    foreach (var value in json.DataSource)
                    {
                        string wordContent = value.wordContent;
                        // Codes are replaced in list order, each by an img tag under ../ImgUrl; if
                        // one code contains another, the entry that comes first in the list is
                        // replaced first.
                        foreach (JC_AliFaceImg item in listAliFaceImg)
                        {
                            wordContent = wordContent.Replace(item.Code, "<img src='../" + item.ImgUrl + "'/>");
                        }
                        value.wordContent = wordContent;
                    }
                }
            }
            return json;
        }

        [WebMethod(EnableSession = true)]
        public List<DT_Leaveword> GetLeavewordFromOrder(string OrderCode)
        {
            Pages.Login(Session);
            DD_OrderData _data = new DD_OrderData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            // A leading "H" is dropped after trimming, e.g. " H12345" becomes "12345", before the
            // messages are looked up.
            if (OrderCode.Trim().StartsWith("H"))
            {
                OrderCode = OrderCode.Trim().Substring(1);
            }
            List<DT_Leaveword> list = _data.GetLeavewordFromOrder(OrderCode);
            if (list != null)
            {
                BaseService _baseData = new BaseService();
                List<JC_AliFaceImg> listAliFaceImg = _baseData.GetAliFaceImgList();
                // Same face-code substitution as GetListDT_Leaveword.
                if (listAliFaceImg != null)
                {
                    foreach (var value in list)
                    {
                        string wordContent = value.wordContent;
                        foreach (JC_AliFaceImg item in listAliFaceImg)
                        {
                            wordContent = wordContent.Replace(item.Code, "<img src='../" + item.ImgUrl + "'/>");
                        }
                        value.wordContent = wordContent;
                    }
                }
            }
            return list;
        }

        [WebMethod(EnableSession = true)]
        public void UpdateLeavewordState(List<DT_Leaveword> list)
        {
            // For each message, marks it read locally and then reports its typeId to the platform
            // with the credentials of its shop.
            Pages.Login(Session);
            DD_OrderData _data = new DD_OrderData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            AlibabaApi alibaba = new AlibabaApi();
            JC_Shop shopmd = new JC_Shop();
            if (list != null)
            {
                int shopId =0;
                foreach(DT_Leaveword item in list)
                {
                    // The local state is updated before the platform call, so a failed platform
                    // call leaves the local row marked.
                    _data.UpdateLeavewordState(item.Id.Value);
                    // Shop reload only when ShopId changes from the previous message.
                    if (shopId != item.ShopId.Value)
                    {
                        shopmd = JC_ShopService.GetModel(item.ShopId.Value);
                    }
                    shopId = item.ShopId.Value;
                    alibaba.Appkey = shopmd.Appkey;
                    alibaba.DeveKey = shopmd.DeveKey;
                    alibaba.RefreshToken = shopmd.RefreshToken;
                    alibaba.AccessToken = shopmd.AccessToken;
                    alibaba.GroupName = shopmd.ShopName;
                    alibaba.RefreshTokenSaveTime = shopmd.RefreshTokenSaveTime;
                    alibaba.AccessTokenUpdateTime = shopmd.AccessTokenUpdateTime;
                    string ErrorMsg = "";
                    // The platform error text is discarded; failures are not reported to the
                    // caller.
                    alibaba.UpdateWordState(item.typeId, ref ErrorMsg);
                }
            }
        }

        [WebMethod(EnableSession = true)]
        public void UpdateLeavewordStateForOrder(string ordercode)
        {
            Pages.Login(Session);
            DD_OrderData _data = new DD_OrderData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            // Same "H" prefix removal as GetLeavewordFromOrder.
            if (ordercode.Trim().StartsWith("H"))
            {
                ordercode = ordercode.Trim().Substring(1);
            }
            // The order's messages are marked locally first; the unread list is fetched afterwards
            // and each entry's typeId is sent to the platform.
            _data.UpdateLeavewordStateForOrder(ordercode);
            List<DT_Leaveword> list = _data.GetLeavewordFromOrderNoRead(ordercode);
            if (list != null)
            {
                int shopId = 0;
                AlibabaApi alibaba = new AlibabaApi();
                JC_Shop shopmd = new JC_Shop();
                foreach (DT_Leaveword item in list)
                {
                    if (shopId != item.ShopId.Value)
                    {
                        shopmd = JC_ShopService.GetModel(item.ShopId.Value);
                    }
                    shopId = item.ShopId.Value;
                    alibaba.Appkey = shopmd.Appkey;
                    alibaba.DeveKey = shopmd.DeveKey;
                    alibaba.RefreshToken = shopmd.RefreshToken;
                    alibaba.AccessToken = shopmd.AccessToken;
                    alibaba.GroupName = shopmd.ShopName;
                    alibaba.RefreshTokenSaveTime = shopmd.RefreshTokenSaveTime;
                    alibaba.AccessTokenUpdateTime = shopmd.AccessTokenUpdateTime;
                    string ErrorMsg = "";
                    alibaba.UpdateWordState(item.typeId, ref ErrorMsg);
                }
            }
        }

        [WebMethod(EnableSession = true)]
        public string OnewordSQ(string Code, string Pwd)
        {
            Pages.Login(Session);

            // Calls a fixed whoami endpoint with the posted code and password to check the
            // account.
            string url = "http://api.oneworldexpress.cn/api/whoami";
            string msg="";
            string returnvalue = CustomIO.OneWordHttpRequest(url, "Get", Code, Pwd, null,ref msg);
            // Any message from the request helper counts as failure, before the body is parsed.
            if (!string.IsNullOrEmpty(msg))
            {
                return "验证失败";
            }
            JavaScriptSerializer RSMd = new JavaScriptSerializer();
            // The reply body is deserialized as OneWordResultInfo; Succeeded true yields 成功.
            OneWordResultInfo resultMd = RSMd.Deserialize<OneWordResultInfo>(returnvalue);
            if (resultMd != null)
            {
                if (resultMd.Succeeded==true)
                {
                    return "成功";
                }

            }
            // Otherwise the provider's error message is appended when present, else a bare 验证失败;
            // is returned.
            if (resultMd != null && resultMd.Error != null)
            {
                return "验证失败;" + resultMd.Error.Message;
            }
            return "验证失败;";
        }
        #endregion
    }
}
