/*
 * Web service methods for order handling: bulk send-state updates, importing orders from the
 * spreadsheet exports of two sales channels, and manual stock-out of order goods. Each web method
 * first calls Pages.Login with the session, then reads CompanyId and UserId from the session to
 * stamp or scope the data it hands to DD_OrderData. Both importers resolve the uploaded file name
 * through GetImportPath and check that the expected columns exist before reading any row. They
 * then build DT_ExcelOrderInfo objects with their goods lists and pass each finished order to
 * ExcelOrderAdd one at a time. A problem in a single row does not stop an import; the messages are
 * collected as HTML lines and returned with the count of orders added. The stock-out method
 * spreads each requested quantity across stock batches and saves the result in one data-layer
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.Script.Serialization;
using System.Web.Script.Services;
using TradeModel;
using TradeData;
using System.IO;
using System.Data;
using NetLibrary;

namespace TradeManage.DingDan
{
    /// <summary>
    /// DD_OrderService 的摘要说明
    /// </summary>
    public partial class DD_OrderService : System.Web.Services.WebService
    {
        /// <summary>
        /// Appends a file name to the application base directory and returns the full path. It
        /// returns null when the result would lie outside that directory or the path cannot be
        /// built. The name is joined by plain string concatenation, not Path.Combine. GetFullPath
        /// then collapses any .. segments before the prefix check. Any exception, such as from
        /// illegal path characters, becomes null, so callers need only a null check.
        /// </summary>
        private static string GetImportPath(string fileName)
        {
            try
            {
                string baseDir = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);
                // The trailing separator makes the prefix test match whole folder names: with base
                // C:\app\ a resolved C:\app2\x fails StartsWith, while a bare C:\app would let it
                // pass.
                if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    baseDir += Path.DirectorySeparatorChar;
                }
                string fullPath = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + fileName);
                // A name such as ..\x resolves above the base directory and so yields null; case
                // is ignored in the comparison.
                if (!fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }
                return fullPath;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Sets the send state of each listed order to MateState, with one data-layer call per
        /// order. A null list does nothing. An item whose OrderId has no value makes .Value throw,
        /// and orders earlier in the list stay updated.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public void UpdateSendStateNew(List<DT_Order> list, int MateState)
        {
            Pages.Login(Session);
            if (list != null)
            {
                DD_OrderData dal = new DD_OrderData();
                foreach (DT_Order item in list)
                {
                    dal.UpdateSendStateNew(item.OrderId.Value, MateState);
                }
            }
        }

        /// <summary>
        /// Same loop as UpdateSendStateNew, but marks each listed order as send-done with no extra
        /// state value; a null list and a missing OrderId behave the same way.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public void UpdateSendDoneStateNew(List<DT_Order> list)
        {
            Pages.Login(Session);
            if (list != null)
            {
                DD_OrderData dal = new DD_OrderData();
                foreach (DT_Order item in list)
                {
                    dal.UpdateSendDoneStateNew(item.OrderId.Value);
                }
            }
        }

        /// <summary>
        /// Imports orders from an Excel export where one order may span several rows. A row with an
        /// order code starts an order and carries its header fields, and following rows with an
        /// empty code add goods lines to it. Returns a status string rather than throwing.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string ImportAliOrder(string FileName, int ShopId)
        {
            Pages.Login(Session);
            if (string.IsNullOrEmpty(FileName))
            {
                return "要导入的文件路径不能为空";
            }
            string path = GetImportPath(FileName);
            if (path == null || !File.Exists(path))
            {
                return "要导入的文件路径不存在";
            }
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            try
            {
                MicrosoftExcel excel = new MicrosoftExcel();
                // Every lookup below is by heading text, so the table's column names must match
                // the export's headings exactly.
                DataTable dt = excel.ImportExcel(path);

                string strMessage = "";
                // All missing required columns are gathered into one message, and the method
                // returns before reading any row, so nothing is saved for a file with the wrong
                // layout.
                if (!dt.Columns.Contains("订单编号"))
                {
                    strMessage += "导入模板的 订单编号 列不存在";
                }
                if (!dt.Columns.Contains("实付款(元)"))
                {
                    strMessage += "导入模板的 实付款(元) 列不存在";
                }
                if (!dt.Columns.Contains("订单状态"))
                {
                    strMessage += "导入模板的 订单状态 列不存在";
                }
                if (!dt.Columns.Contains("订单创建时间"))
                {
                    strMessage += "导入模板的 订单创建时间 列不存在";
                }
                if (!dt.Columns.Contains("订单付款时间"))
                {
                    strMessage += "导入模板的 订单付款时间 列不存在";
                }
                if (!dt.Columns.Contains("收货人姓名"))
                {
                    strMessage += "导入模板的 收货人姓名 列不存在";
                }
                if (!dt.Columns.Contains("收货地址"))
                {
                    strMessage += "导入模板的 收货地址 列不存在";
                }
                if (!dt.Columns.Contains("邮编"))
                {
                    strMessage += "导入模板的 邮编 列不存在";
                }
                if (!dt.Columns.Contains("联系电话"))
                {
                    strMessage += "导入模板的 联系电话 列不存在";
                }
                if (!dt.Columns.Contains("联系手机"))
                {
                    strMessage += "导入模板的 联系手机 列不存在";
                }
                if (!dt.Columns.Contains("单价(元)"))
                {
                    strMessage += "导入模板的 单价(元) 列不存在";
                }
                if (!dt.Columns.Contains("数量"))
                {
                    strMessage += "导入模板的 数量 列不存在";
                }
                if (!dt.Columns.Contains("货号"))
                {
                    strMessage += "导入模板的 货号 列不存在";
                }
                if (!dt.Columns.Contains("货品种类"))
                {
                    strMessage += "导入模板的 货品种类 列不存在";
                }
                if (!dt.Columns.Contains("买家留言"))
                {
                    strMessage += "导入模板的 买家留言 列不存在";
                }
                if (!dt.Columns.Contains("物流公司运单号"))
                {
                    strMessage += "导入模板的 物流公司运单号 列不存在";
                }
                if (!string.IsNullOrEmpty(strMessage))
                {
                    return strMessage+";请导入格式不正确";
                }

                DD_OrderData dal = new DD_OrderData();
                int UserId = Convert.ToInt32(Session["UserId"]);
                // info and goodsList hold the order being assembled across rows; both are replaced
                // each time a row with an order code appears.
                List<DT_OrderExcelGoods> goodsList = null;
                DT_ExcelOrderInfo info = null;
                //导入数据的行数
                int importNum = 0;

                for (int loop = 0; loop < dt.Rows.Count; loop++)
                {
                    string OrderCode = dt.Rows[loop]["订单编号"].ToString().Trim();
                    // A row with neither an order code nor a quantity counts as blank and is
                    // ignored entirely.
                    if (OrderCode == "" && dt.Rows[loop]["数量"].ToString().Trim() == "")
                    {
                        continue;
                    }
                    if (OrderCode != "")
                    {
                        // The previous order is saved only when the next order code appears, or at
                        // the last row below. This way each order is written after all its
                        // continuation rows have been read. importNum counts the ExcelOrderAdd
                        // calls.
                        if (loop > 0)
                        {
                            info.GoodsList = goodsList;
                            dal.ExcelOrderAdd(info);
                            importNum++;
                        }
                        info = new DT_ExcelOrderInfo();
                        goodsList = new List<DT_OrderExcelGoods>();
                    }
                    //订单渠道
                    info.PlatId = 5;
                    info.ShopId = ShopId;

                    DT_OrderExcelGoods gInfo = new DT_OrderExcelGoods();
                    gInfo.CompanyId = CompanyId;
                    if (dt.Rows[loop]["数量"].ToString().Trim() == "")
                    {
                        // Row numbers in messages are loop + 2, so index 0 is reported as row 2.
                        // Each failed check skips the rest of the row, so its goods line is not
                        // added.
                        strMessage += "第" + ((loop + 2).ToString()) + " 行的数量没填" + "<br/>";
                        continue;
                    }
                    try
                    {
                        // Convert.ToInt32 throws on text such as 2.5 or abc, and on values beyond
                        // the int range; either case is reported as not a number.
                        gInfo.GoodsNum = Convert.ToInt32(dt.Rows[loop]["数量"].ToString().Trim());
                    }
                    catch (Exception)
                    {
                        strMessage += "第" + ((loop + 2).ToString()) + " 行的数量必须是数字" + "<br/>";
                        continue;
                    }
                    if (dt.Rows[loop]["单价(元)"].ToString().Trim() == "")
                    {
                        strMessage += "第" + ((loop + 2).ToString()) + " 行的单价(元)没填" + "<br/>";
                        continue;
                    }
                    try
                    {
                        gInfo.GoodsPrice = Convert.ToDecimal(dt.Rows[loop]["单价(元)"].ToString().Trim());
                    }
                    catch (Exception)
                    {
                        strMessage += "第" + ((loop + 2).ToString()) + " 行的单价(元)必须是数字" + "<br/>";
                        continue;
                    }

                    // A goods line needs a quantity, a unit price and an item number. If a row
                    // that starts an order fails one of these checks, continue also skips that
                    // order's header fields set further below.
                    gInfo.SKU = dt.Rows[loop]["货号"].ToString().Trim();
                    if (string.IsNullOrEmpty(gInfo.SKU))
                    {
                        strMessage += "第" + ((loop + 2).ToString()) + " 行的货号没填" + "<br/>";
                        continue;
                    }
                    gInfo.MoneyCode = "CNY";
                    // 货品标题 is not among the checked columns; if the export lacks it, the indexer
                    // throws and the outer catch returns the general failure message.
                    gInfo.GoodsName = dt.Rows[loop]["货品标题"].ToString().Trim();
                    goodsList.Add(gInfo);

                    // On the last row the current goods list is attached here, because no later
                    // order-code row will do it.
                    if (loop == dt.Rows.Count - 1)
                    {
                        info.GoodsList = goodsList;
                    }

                    // Header fields are read only on a row that starts an order, or on the last
                    // row so that the final order gets saved.
                    if (OrderCode != ""||loop>=dt.Rows.Count-1)
                    {
                        // A last row that only continues an order saves the current order as it
                        // is; its header fields were already set from the order's first row.
                        if (loop == dt.Rows.Count - 1 && OrderCode == "")
                        {
                            dal.ExcelOrderAdd(info);
                            importNum++;
                            break;
                        }
                        if (dt.Rows[loop]["订单编号"].ToString().Trim() != "")
                        {
                            info.OrderCode = dt.Rows[loop]["订单编号"].ToString().Trim();
                        }

                        if (dt.Rows[loop]["实付款(元)"].ToString().Trim() == "")
                        {
                            strMessage += "第" + ((loop + 2).ToString()) + " 行的实付款(元)没填" + "<br/>";
                            continue;
                        }
                        try
                        {
                            info.TotalPrice = Convert.ToDecimal(dt.Rows[loop]["实付款(元)"].ToString().Trim());
                        }
                        catch (Exception)
                        {
                            strMessage += "第" + ((loop + 2).ToString()) + " 行的实付款(元)必须是数字" + "<br/>";
                            continue;
                        }
                        //1,已付款，待发货;2,待收货,其中对应支付宝成交状态中的已付定金，待付尾款，已付尾款，已付款，待发货状态;3,已经完成，退款
                        //支付状态转换
                        int payState = 1;
                        string OrderStates = dt.Rows[loop]["订单状态"].ToString().Trim();
                        int OrderState = 1;
                        // With a payment time, OrderDate and PayDate both take it, and payState
                        // and OrderState stay 1. Without one, payState is 0 and OrderState is 2.
                        // Status text containing 退款 then overrides OrderState to 3 either way.
                        // Example: an empty payment time with status 交易成功 gives payState 0 and
                        // OrderState 2.
                        if (dt.Rows[loop]["订单付款时间"].ToString().Trim() != "")
                        {
                            try
                            {
                                info.OrderDate = Convert.ToDateTime(dt.Rows[loop]["订单付款时间"].ToString().Trim());
                                info.PayDate = Convert.ToDateTime(dt.Rows[loop]["订单付款时间"].ToString().Trim());
                            }
                            catch (Exception)
                            {
                                strMessage += "第" + ((loop + 2).ToString()) + " 行的订单付款时间必须是日期格式" + "<br/>";
                                continue;
                            }
                        }
                        else
                        {
                            payState = 0;
                            OrderState = 2;//支付宝没有付款时间是待收货状态
                        }
                        if (OrderStates.Contains("退款"))
                        {
                            OrderState = 3;
                        }
                        info.PayState = payState;
                        info.OrderState = OrderState;

                        // Creation time is used only when no payment time was parsed; if neither
                        // is present, the order is dated three hours before the server's current
                        // time.
                        if (info.OrderDate == null && dt.Rows[loop]["订单创建时间"].ToString().Trim() != "")
                        {
                            try
                            {
                                info.OrderDate = Convert.ToDateTime(dt.Rows[loop]["订单创建时间"].ToString().Trim());
                            }
                            catch (Exception)
                            {
                                strMessage += "第" + ((loop + 2).ToString()) + " 行的订单创建时间必须是日期格式" + "<br/>";
                                continue;
                            }
                        }
                        if (info.OrderDate == null)
                        {
                            info.OrderDate = DateTime.Now.AddHours(-3);
                        }
                        info.RevName = dt.Rows[loop]["收货人姓名"].ToString().Trim();
                        if (info.RevName == "")
                        {
                            strMessage += "第" + ((loop + 2).ToString()) + " 行的收货人姓名没填" + "<br/>";
                            continue;
                        }
                        info.RevAddr = dt.Rows[loop]["收货地址"].ToString().Trim();
                        if (info.RevAddr == "")
                        {
                            strMessage += "第" + ((loop + 2).ToString()) + " 行的收货地址没填" + "<br/>";
                            continue;
                        }
                        info.RevPostCode = dt.Rows[loop]["邮编"].ToString().Trim();
                        // An empty post code is replaced by the fixed value 315000.
                        if (info.RevPostCode == "")
                        {
                            info.RevPostCode = "315000";
                        }
                        info.RevPhone = dt.Rows[loop]["联系电话"].ToString().Trim();
                        // CustomID joins company and member name as company[member], so A and b
                        // give A[b]. Neither column is in the required list, so a missing one ends
                        // the import through the outer catch.
                        info.CustomID = dt.Rows[loop]["买家公司名"].ToString().Trim() + "[" + dt.Rows[loop]["买家会员名"].ToString().Trim() + "]";//旺旺号
                        info.RevMoblie = dt.Rows[loop]["联系手机"].ToString().Trim();
                        info.LeaveWord = dt.Rows[loop]["买家留言"].ToString().Trim();
                        info.TrackCode = dt.Rows[loop]["物流公司运单号"].ToString().Trim();
                        info.RevCountry = "CN";
                        info.MoneyCode = "CNY";

                        info.CompanyId = CompanyId;
                        info.InUserId = UserId;
                        // A last row that starts its own single-row order is saved here, after its
                        // header fields are filled.
                        if (loop == dt.Rows.Count - 1) { dal.ExcelOrderAdd(info); importNum++; }
                    }
                }
                // With no row messages the reply is just the count; otherwise the count comes
                // first, followed by the collected per-row messages.
                if (strMessage == "")
                {
                    strMessage = "数据成功共【" + importNum.ToString() + "条】;";
                }
                else
                {
                    strMessage = "数据导入成功【" + importNum.ToString() + "条】;" + strMessage;
                }
                return strMessage;
            }
            catch (Exception ex)
            {
                // Any exception, whether from reading the file or from the data layer, returns a
                // generic message with the exception text appended. Orders already passed to
                // ExcelOrderAdd are not undone here.
                return "文件导入失败！请确定模板格式是否正确，或者重新下载模板，填写数据，重新导入！！！" + ex.Message;
            }
        }

        /// <summary>
        /// Imports orders from two CSV exports. FileName1 has one row per order with buyer, payment
        /// and address fields; FileName2 has goods lines linked to orders by 订单编号. Each order row
        /// yields at most one saved order, with channel id 6.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string ImportTaobaoOrder(string FileName1, string FileName2, int ShopId)
        {
            Pages.Login(Session);
            //订单信息
            if (string.IsNullOrEmpty(FileName1))
            {
                return "要导入的文件路径不能为空";
            }
            //订单商品
            if (string.IsNullOrEmpty(FileName2))
            {
                return "要导入的文件路径不能为空";
            }
            string path1 = GetImportPath(FileName1);
            string path2 = GetImportPath(FileName2);
            if (path1 == null || !File.Exists(path1))
            {
                return "要导入的文件路径不存在";
            }
            if (path2 == null || !File.Exists(path2))
            {
                return "要导入的文件路径不存在";
            }
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            try
            {
                MicrosoftExcel excel = new MicrosoftExcel();
                // Both files are read with GetdataFromCVS, and columns are looked up by heading
                // text as in the Excel import.
                DataTable dt1 = excel.GetdataFromCVS(path1);
                DataTable dt2 = excel.GetdataFromCVS(path2);

                string strMessage = "";

                // The goods file is checked first, then the order file; messages for both are
                // joined into one reply.
                if (!dt2.Columns.Contains("订单编号"))
                {
                    strMessage += "导入模板的 订单编号 列不存在";
                }
                if (!dt2.Columns.Contains("价格"))
                {
                    strMessage += "导入模板的 价格 列不存在";
                }
                if (!dt2.Columns.Contains("订单状态"))
                {
                    strMessage += "导入模板的 订单状态 列不存在";
                }

                if (!dt1.Columns.Contains("订单编号"))
                {
                    strMessage += "导入模板的 订单编号 列不存在";
                }
                if (!dt1.Columns.Contains("买家应付邮费"))
                {
                    strMessage += "导入模板的 买家应付邮费 列不存在";
                }
                if (!dt1.Columns.Contains("总金额"))
                {
                    strMessage += "导入模板的 总金额 列不存在";
                }
                if (!dt1.Columns.Contains("订单状态"))
                {
                    strMessage += "导入模板的 订单状态 列不存在";
                }
                if (!dt1.Columns.Contains("买家实际支付金额"))
                {
                    strMessage += "导入模板的 买家实际支付金额 列不存在";
                }
                if (!dt1.Columns.Contains("买家留言"))
                {
                    strMessage += "导入模板的 买家留言 列不存在";
                }
                if (!dt1.Columns.Contains("收货人姓名"))
                {
                    strMessage += "导入模板的 收货人姓名 列不存在";
                }
                if (!dt1.Columns.Contains("收货地址"))
                {
                    strMessage += "导入模板的 收货地址 列不存在";
                }
                if (!dt1.Columns.Contains("联系电话"))
                {
                    strMessage += "导入模板的 联系电话 列不存在";
                }
                if (!dt1.Columns.Contains("联系手机"))
                {
                    strMessage += "导入模板的 联系手机 列不存在";
                }
                if (!dt1.Columns.Contains("订单创建时间"))
                {
                    strMessage += "导入模板的 订单创建时间 列不存在";
                }
                if (!dt1.Columns.Contains("订单付款时间"))
                {
                    strMessage += "导入模板的 订单付款时间  列不存在";
                }

                if (!dt1.Columns.Contains("物流单号"))
                {
                    strMessage += "导入模板的 物流单号 列不存在";
                }
                if (!string.IsNullOrEmpty(strMessage))
                {
                    return strMessage + ";请导入格式不正确";
                }

                DD_OrderData dal = new DD_OrderData();
                int UserId = Convert.ToInt32(Session["UserId"]);
                //导入数据的行数
                int importNum = 0;

                for (int loop = 0; loop < dt1.Rows.Count; loop++)
                {
                    // Unlike the Excel import, each order row stands alone, so a fresh info is
                    // built per row and a failed check skips only that order.
                    DT_ExcelOrderInfo info = new DT_ExcelOrderInfo();
                    info.PlatId = 6;
                    info.ShopId = ShopId;

                    info.OrderCode = dt1.Rows[loop]["订单编号"].ToString().Trim();
                    if (string.IsNullOrEmpty(info.OrderCode))
                    {
                        strMessage += "第" + ((loop + 2).ToString()) + " 行的订单编号没填" + "<br/>";
                        continue;
                    }

                    if (dt1.Rows[loop]["买家实际支付金额"].ToString().Trim() == "")
                    {
                        strMessage += "第" + ((loop + 2).ToString()) + " 行的买家实际支付金额没填" + "<br/>";
                        continue;
                    }
                    try
                    {
                        info.TotalPrice = Convert.ToDecimal(dt1.Rows[loop]["买家实际支付金额"].ToString().Trim());
                    }
                    catch (Exception)
                    {
                        strMessage += "第" + ((loop + 2).ToString()) + " 行的买家实际支付金额必须是数字" + "<br/>";
                        continue;
                    }
                    
                    //1,已付款，待发货;2,待收货,其中对应支付宝成交状态中的已付定金，待付尾款，已付尾款，已付款，待发货状态;3,已经完成，退款
                    string OrderStates = dt1.Rows[loop]["订单状态"].ToString().Trim();
                    int OrderState = 1;
                    // CustomID is the member name followed by the payment account in brackets,
                    // e.g. m[p]. These columns, like 修改后的收货地址, 物流公司 and the goods-side 购买数量, 商家编码,
                    // 标题 and 商品属性, are read without a column check.
                    info.CustomID = dt1.Rows[loop]["买家会员名"].ToString().Trim() + "[" + dt1.Rows[loop]["买家支付宝账号"].ToString().Trim() + "]";//支付宝账号
                    
                    // A payment time sets both OrderDate and PayDate; without one, OrderState is
                    // 2. PayState is not assigned in this import.
                    if (dt1.Rows[loop]["订单付款时间"].ToString().Trim() != "")
                    {
                        try
                        {
                            info.OrderDate = Convert.ToDateTime(dt1.Rows[loop]["订单付款时间"].ToString().Trim());
                            info.PayDate = Convert.ToDateTime(dt1.Rows[loop]["订单付款时间"].ToString().Trim());

                        }
                        catch (Exception)
                        {
                            strMessage += "第" + ((loop + 2).ToString()) + " 行的订单付款时间必须是日期格式" + "<br/>";
                            continue;
                        }
                    }
                    else
                    {
                        OrderState = 2;//支付宝没有付款时间是待收货状态
                    }
                    // Here 交易关闭, as well as 退款, in the status text sets OrderState to 3,
                    // overriding the value chosen above.
                    if (OrderStates.Contains("退款") || OrderStates.Contains("交易关闭"))
                    {
                        OrderState = 3;
                    }
                    info.OrderState = OrderState;

                    // Same date fallback as the Excel import: creation time first, then three
                    // hours before now.
                    if (info.OrderDate == null && dt1.Rows[loop]["订单创建时间"].ToString().Trim() != "")
                    {
                        try
                        {
                            info.OrderDate = Convert.ToDateTime(dt1.Rows[loop]["订单创建时间"].ToString().Trim());
                        }
                        catch (Exception)
                        {
                            strMessage += "第" + ((loop + 2).ToString()) + " 行的订单创建时间必须是日期格式" + "<br/>";
                            continue;
                        }
                    }
                    if (info.OrderDate == null)
                    {
                        info.OrderDate = DateTime.Now.AddHours(-3);
                    }
                    info.RevName = dt1.Rows[loop]["收货人姓名"].ToString().Trim();
                    if (info.RevName == "")
                    {
                        strMessage += "第" + ((loop + 2).ToString()) + " 行的收货人姓名没填" + "<br/>";
                        continue;
                    }
                    // The edited address takes priority over the original one, and double quotes
                    // are removed from whichever is used.
                    info.RevAddr = dt1.Rows[loop]["修改后的收货地址"].ToString().Trim().Replace("\"", "");
                    if (info.RevAddr == "")
                    {
                        info.RevAddr = dt1.Rows[loop]["收货地址"].ToString().Trim().Replace("\"", "");
                    }
                    if (info.RevAddr == "")
                    {
                        strMessage += "第" + ((loop + 2).ToString()) + " 行的收货地址没填" + "<br/>";
                        continue;
                    }
                    // The post code is always the fixed 315000 here; no post code is read from the
                    // file.
                    info.RevPostCode = "315000";
                    info.RevPhone = dt1.Rows[loop]["联系电话"].ToString().Trim();
                    info.RevMoblie = dt1.Rows[loop]["联系手机"].ToString().Trim();
                    info.LeaveWord = dt1.Rows[loop]["买家留言"].ToString().Trim();
                    info.TrackCode = dt1.Rows[loop]["物流单号"].ToString().Trim();
                    info.PostInfo = dt1.Rows[loop]["物流公司"].ToString().Trim();
                    info.RevCountry = "CN";
                    info.MoneyCode = "CNY";

                    info.CompanyId = CompanyId;
                    info.InUserId = UserId;

                    List<DT_OrderExcelGoods> goodsList = new List<DT_OrderExcelGoods>();
                    // Single quotes in the code are doubled so the DataTable filter stays a valid
                    // string literal: A'1 becomes 订单编号='A''1'. The lookup uses the code before its
                    // double quotes are removed, so it must match the goods file's text exactly.
                    DataRow[] rows = dt2.Select("订单编号='" + info.OrderCode.Replace("'", "''") + "'");
                    // An order with no goods lines is skipped without a message and is not
                    // counted.
                    if (rows == null || rows.Length == 0)
                    {
                        continue;
                    }
                    info.OrderCode = info.OrderCode.Replace("\"", "");
                    for (int loop1 = 0; loop1 < rows.Length; loop1++)
                    {
                        DT_OrderExcelGoods gInfo = new DT_OrderExcelGoods();
                        gInfo.CompanyId = CompanyId;


                        // A goods line that fails a check is left out, with a message naming the
                        // order code. The order itself is still saved, even if none of its lines
                        // passed.
                        if (rows[loop1]["购买数量"].ToString().Trim() == "")
                        {
                            strMessage += "第" + info.OrderCode + " 订单的购买数量没填" + "<br/>";
                            continue;
                        }
                        try
                        {
                            gInfo.GoodsNum = Convert.ToInt32(rows[loop1]["购买数量"].ToString().Trim());
                        }
                        catch (Exception)
                        {
                            strMessage += "第" + info.OrderCode + " 订单的购买数量必须是数字" + "<br/>";
                            continue;
                        }
                        if (rows[loop1]["价格"].ToString().Trim() == "")
                        {
                            strMessage += "第" + info.OrderCode + " 订单的价格没填" + "<br/>";
                            continue;
                        }
                        try
                        {
                            gInfo.GoodsPrice = Convert.ToDecimal(rows[loop1]["价格"].ToString().Trim());
                        }
                        catch (Exception)
                        {
                            strMessage += "第" + info.OrderCode + " 订单的价格必须是数字" + "<br/>";
                            continue;
                        }

                        gInfo.SKU = rows[loop1]["商家编码"].ToString().Trim();
                        if (string.IsNullOrEmpty(gInfo.SKU))
                        {
                            strMessage += "第" + info.OrderCode + " 订单的商家编码没填" + "<br/>";
                            continue;
                        }
                        // The goods name is the title plus the attributes in brackets, so T and
                        // red give T[red].
                        gInfo.GoodsName = rows[loop1]["标题"].ToString().Trim() + "[" + rows[loop1]["商品属性"].ToString().Trim() + "]";
                        gInfo.MoneyCode = "CNY";
                        goodsList.Add(gInfo);
                    }
                    info.GoodsList = goodsList;

                    dal.ExcelOrderAdd(info);
                    importNum++;
                }
                if (strMessage == "")
                {
                    strMessage = "数据成功共【" + importNum.ToString() + "条】;";
                }
                else
                {
                    strMessage = "数据导入成功【" + importNum.ToString() + "条】;" + strMessage;
                }
                return strMessage;
            }
            catch (Exception ex)
            {
                return "文件导入失败！请确定模板格式是否正确，或者重新下载模板，填写数据，重新导入！！！" + ex.Message;
            }
        }

        #region 手工出库
        /// <summary>
        /// Returns the goods of one order for the manual stock-out screen, limited to the session's
        /// company.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public List<DT_OrderOutGoods> GetOrderGoods(int OrderId)
        {
            Pages.Login(Session);
            DD_OrderData dal = new DD_OrderData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            List<DT_OrderOutGoods> list = dal.GetOrderGoods(OrderId, CompanyId);
            return list;
        }

        /// <summary>
        /// 保存手动出库商品
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string UpdateOrderPartGoods(int OrderId, List<DT_OrderOutGoods> list)
        {
            Pages.Login(Session);
            DD_OrderData dal = new DD_OrderData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);

            // These are the stock batches available to this order. Each requested goods line takes
            // units from the batches whose DetailId matches, in the order this list returns them.
            List<HW_GoodsInList> goodslist = dal.GetOrderStoreGoods(OrderId);
            //出库货物金额
            decimal goodsPrice = 0;
            //出库物流金额
            decimal postPrice = 0;
            List<DT_OrderGoods> orderGoodsList = new List<DT_OrderGoods>();

            List<DT_OrderGoodsOutList> orderOutlist = new List<DT_OrderGoodsOutList>();
            if (list != null)
            {
                foreach (DT_OrderOutGoods info in list)
                {
                    // The quantity to ship now (NowNum) becomes OutNum; lines asking for zero are
                    // skipped.
                    info.OutNum = info.NowNum;
                    if (info.OutNum == 0)
                    {
                        continue;
                    }
                    List<HW_GoodsInList> inlist = goodslist.FindAll(n => n.DetailId == info.DetailId);
                    int OutNum = 0;
                    int num = info.OutNum.Value;
                    if (inlist != null)
                    {
                        foreach (HW_GoodsInList ginfo in inlist)
                        {
                            DT_OrderGoodsOutList houtinfo = new DT_OrderGoodsOutList();
                            houtinfo.OrderGoodsId = info.Id;
                            houtinfo.OrderId = OrderId;

                            // Each batch gives the smaller of its GoodsNum and the remaining need.
                            // Its unit Price and PostPrice, times the units taken, are added to
                            // the totals. Example: a need of 5 with batches of 3 and 4 takes 3,
                            // then 2, so goodsPrice grows by p1×3 + p2×2. LockNum and OutNum both
                            // hold the amount taken.
                            if (ginfo.GoodsNum >= num)
                            {
                                houtinfo.LockNum = num;
                                houtinfo.OutNum = num;
                                if (ginfo.Price != null)
                                {
                                    goodsPrice += ginfo.Price.Value * num;
                                }
                                if (ginfo.PostPrice != null)
                                {
                                    postPrice += ginfo.PostPrice.Value * num;
                                }
                                OutNum += num;
                                num = 0;
                            }
                            else
                            {
                                houtinfo.LockNum = ginfo.GoodsNum;
                                houtinfo.OutNum = ginfo.GoodsNum;
                                if (ginfo.Price != null)
                                {
                                    goodsPrice += ginfo.Price.Value * ginfo.GoodsNum.Value;
                                }
                                if (ginfo.PostPrice != null)
                                {
                                    postPrice += ginfo.PostPrice.Value * ginfo.GoodsNum.Value;
                                }
                                OutNum += ginfo.GoodsNum.Value;
                                num -= ginfo.GoodsNum.Value;
                            }
                            // Each batch touched gets one DT_OrderGoodsOutList record, which ties
                            // the units taken to that batch's InId.
                            houtinfo.InId = ginfo.InId;
                            orderOutlist.Add(houtinfo);
                            // Only a line whose need reaches zero is recorded in orderGoodsList,
                            // with its total OutNum.
                            if (num==0)
                            {
                                DT_OrderGoods gInfo = new DT_OrderGoods();
                                gInfo.Id = info.Id;
                                gInfo.OutNum = OutNum;
                                gInfo.DetailId = info.DetailId;
                                orderGoodsList.Add(gInfo);
                                break;
                            }
                        }
                        // If the matching batches cannot cover a line, processing stops and later
                        // lines in the request are not considered; lines already covered are still
                        // saved.
                        if (num > 0)
                        {
                            break;
                        }
                    }
                }
            }
            // The data layer receives both totals and both lists in one call. If no line was fully
            // covered, including a null or all-zero request, nothing is saved and the out-of-stock
            // message is returned.
            if (orderGoodsList.Count > 0)
            {
                dal.UpdateOrderPartGoods(OrderId, goodsPrice, postPrice, orderGoodsList,orderOutlist);
                return "发货成功，已经扣除库存";
            }
            return "库存数量不足货物库存已经被其它订单锁定，不能发货";
        } 
        #endregion
    }
}
