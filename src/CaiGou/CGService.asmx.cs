/*
 * Exposes purchasing operations as session-based ASMX web methods that script clients can call:
 * goods and supplier searches, order numbering, order saves and splits, approval, goods receipt,
 * Excel export, tracking import, buyer assignment and buy-date planning. Most methods call
 * Pages.Login with the session and then read CompanyId, UserId or Name from it. The service has no
 * fields, so nothing is kept between calls. Paged searches build a RefParameterCollection headed
 * by a company-id condition and pass it, with paging and sort values, to CG_ChaseData or
 * BaseService. They return the page with RowCount in a JsonModel. The order saves write the header
 * first so its id can tie lines, shipments and logs to it, and SaveChaseForTM ends by running
 * OrderBuyDate.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using TradeModel;
using TradeData;
using NetLibrary;
using NetLibrary.Data;
using NetLibrary.ReportPrint;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Xml.XPath;
using System.Data.Common;
using System.Drawing.Imaging;



namespace TradeManage.CaiGou
{
    /// <summary>
    /// CaiGouService 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Script.Services.ScriptService]
    public class CaiGouService : System.Web.Services.WebService
    {

        /// <summary>
        /// Returns a fixed greeting and touches neither the session nor the data layer.
        /// </summary>
        [WebMethod]
        public string HelloWorld()
        {
            return "Hello World";
        }
        #region "采购"


        #region "采购货物"

        /// <summary>
        /// 获取货物列表
        /// </summary>
        [WebMethod(EnableSession = true)]
        public JsonModel<List<HW_CGGoods>> GetListCGGoodsInfo(int IsXYCG, int SortId, int IsAQKC, int IsDays, string GoodsCode, string SKU, string Supplier, int SNum, int ENum, int SCKNum, int ECKNum, int PageIndex, int PageSize, string Sort)
        {
            // Builds a paged goods list for the session's company. Each optional filter has a
            // value that turns it off: SortId of 0 or less, an empty string for the text filters,
            // -1 for the numeric bounds, anything but 1 for the two flags, and IsDays of 0 or
            // less. CompanyId is read after Pages.Login, and Convert.ToInt32 turns a missing
            // session value into 0.
            Pages.Login(Session);
            CG_ChaseData CG_ChaseData = new CG_ChaseData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            RefParameterCollection c = new RefParameterCollection();
            c.Add("a.CompanyId", "=", CompanyId, DbType.Int32);

            if (SortId > 0)
            {
                c.Add("a.SortId", "=", SortId, DbType.Int32);
            }



            if (GoodsCode != "")
            {

                GoodsCode = GoodsCode.Trim();
                // The opening parenthesis in the first column text, plus the "or" and ")"
                // arguments on the second entry, group the exact code match and the partial name
                // match as alternatives. The same pattern is used for the SKU search below.
                c.Add("(a.GoodsCode", "=", GoodsCode, DbType.String);
                c.Add("a.GoodsName", "like", GoodsCode, "or", ")", DbType.String);
            }

            if (SKU != "")
            {
                SKU = SKU.Trim();
                c.Add("(b.SKU1", "like", SKU, DbType.String);
                c.Add("b.TypeDesc", "like", SKU, "or", ")", DbType.String);
            }
            if (Supplier != "")
            {
                Supplier = Supplier.Trim();
                c.Add("a.SupplierName", "like", Supplier, DbType.String);
            }

            // The expression is available stock: on-hand plus in-transit minus planned, with NULL
            // read as 0. For GoodsNum 10, GoodsInNum 5 and GoodsPlanNum 20 it is -5. SNum and ENum
            // bound it inclusively, and -1 leaves that side open.
            if (SNum > -1)
            {
                c.Add("isnull(b.GoodsNum,0)+isnull(b.GoodsInNum,0)-isnull(b.GoodsPlanNum,0)", ">=", SNum, DbType.Int32);
            }
            if (ENum > -1)
            {
                c.Add("isnull(b.GoodsNum,0)+isnull(b.GoodsInNum,0)-isnull(b.GoodsPlanNum,0)", "<=", ENum, DbType.Int32);
            }
            // SCKNum and ECKNum bound the on-hand GoodsNum alone, without the in-transit and
            // planned amounts.
            if (SCKNum > -1)
            {
                c.Add("b.GoodsNum", ">=", SCKNum, DbType.Int32);
            }
            if (ECKNum > -1)
            {
                c.Add("b.GoodsNum", "<=", ECKNum, DbType.Int32);
            }


            // Either flag set to 1 limits the list to goods whose available stock is below 0, such
            // as the -5 case above.
            if (IsXYCG == 1)
            {
                c.Add("isnull(b.GoodsNum,0)+isnull(b.GoodsInNum,0)-isnull(b.GoodsPlanNum,0)", "<", 0, DbType.Int32);
            }
            if (IsAQKC == 1)
            {
                c.Add("isnull(b.GoodsNum,0)+isnull(b.GoodsInNum,0)-isnull(b.GoodsPlanNum,0)", "<", 0, DbType.Int32);
            }


            string IsDaysString = "";

            // IsDays becomes a text expression handed to the data layer rather than a parameter:
            // IsDays 15 gives GoodsOutNum*15/30.
            if (IsDays > 0)
            {
                IsDaysString = "GoodsOutNum*" + IsDays.ToString() + "/30";
            }


            JsonModel<List<HW_CGGoods>> jm = new JsonModel<List<HW_CGGoods>>();
            int RowCount = 0;
            // RowCount comes back through the out parameter and is copied into the result next to
            // the page of rows.
            jm.DataSource = CG_ChaseData.GetListCGGoodsInfo(IsDaysString, c, PageIndex, PageSize, Sort, out RowCount);
            jm.RowCount = RowCount;


            BaseService ps = new BaseService();
            if (jm.DataSource != null)
            {
                List<JC_Supplier> smodel;
                string SupperName;

                // Each row's supplier names are fetched with one call per row and joined into the
                // SupplierId field, which here carries names. Suppliers A and B give "A,B,", and
                // the final Trim(',') leaves "A,B". With no suppliers the field becomes an empty
                // string. Every row needs a GoodsId because .Value is read.
                foreach (HW_CGGoods md in jm.DataSource)
                {
                    smodel = ps.GetSupplierListFromGoods(CompanyId, md.GoodsId.Value);

                    SupperName = "";
                    if (smodel != null)
                    {
                        foreach (JC_Supplier s in smodel)
                        {
                            SupperName = SupperName + s.SupplierName + ",";
                        }
                    }

                    md.SupplierId = SupperName.Trim().Trim(',');

                }
            }


            return jm;
        }


        /// <summary>
        /// Variant of GetListCGGoodsInfo with wider matching and a buyer filter. The code search
        /// also tests GoodsOldCode, and the SKU search also compares SKU2 to SKU4 exactly. There
        /// are no on-hand bounds. BuyName is trimmed and passed to the data layer outside the
        /// collection, so it must not be null.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public JsonModel<List<HW_CGGoods>> GetListCGGoodsInfoForTM(int IsXYCG, int SortId, int IsAQKC, int IsDays, string GoodsCode, string SKU, string Supplier, int SNum, int ENum, string BuyName,int PageIndex, int PageSize, string Sort)
        {
            Pages.Login(Session);
            CG_ChaseData CG_ChaseData = new CG_ChaseData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            RefParameterCollection c = new RefParameterCollection();
            c.Add("a.CompanyId", "=", CompanyId, DbType.Int32);

            if (SortId > 0)
            {
                c.Add("a.SortId", "=", SortId, DbType.Int32);
            }

            

            if (GoodsCode != "")
            {

                GoodsCode = GoodsCode.Trim();
                c.Add("(a.GoodsCode", "=", GoodsCode, DbType.String);
                c.Add("a.GoodsOldCode", "=", GoodsCode, "or", DbType.String);
                c.Add("a.GoodsName", "like", GoodsCode, "or", ")", DbType.String);
            }

            if (SKU != "")
            {
                SKU = SKU.Trim();
                c.Add("(b.SKU1", "like", SKU, DbType.String);
                c.Add("b.SKU2", "=", SKU, "or", DbType.String);
                c.Add("b.SKU3", "=", SKU, "or", DbType.String);
                c.Add("b.SKU4", "=", SKU, "or", DbType.String);
                c.Add("b.TypeDesc", "like", SKU, "or", ")", DbType.String);
            }
            if (Supplier != "")
            {
                Supplier = Supplier.Trim();
                c.Add("a.SupplierName", "like", Supplier, DbType.String);
            }

            if (SNum > -1)
            {
                c.Add("isnull(b.GoodsNum,0)+isnull(b.GoodsInNum,0)-isnull(b.GoodsPlanNum,0)", ">=", SNum, DbType.Int32);
            }
            if (ENum > -1)
            {
                c.Add("isnull(b.GoodsNum,0)+isnull(b.GoodsInNum,0)-isnull(b.GoodsPlanNum,0)", "<=", ENum, DbType.Int32);
            }



            if (IsXYCG == 1)
            {
                c.Add("isnull(b.GoodsNum,0)+isnull(b.GoodsInNum,0)-isnull(b.GoodsPlanNum,0)", "<", 0, DbType.Int32);
            }
            if (IsAQKC == 1)
            {
                c.Add("isnull(b.GoodsNum,0)+isnull(b.GoodsInNum,0)-isnull(b.GoodsPlanNum,0)", "<", 0, DbType.Int32);
            }

            // Both aliased tables, a and b, must have NoGoods equal to 0, so a row is hidden if
            // either side is flagged.
            c.Add("a.NoGoods", "=", 0, DbType.Int32);
            c.Add("b.NoGoods", "=", 0, DbType.Int32);


            string IsDaysString = "";

            if (IsDays > 0)
            {
                IsDaysString = "GoodsOutNum*" + IsDays.ToString() + "/30";
            }


            JsonModel<List<HW_CGGoods>> jm = new JsonModel<List<HW_CGGoods>>();
            int RowCount = 0;
            jm.DataSource = CG_ChaseData.GetListCGGoodsInfoForTM(IsDaysString, BuyName.Trim(),c, PageIndex, PageSize, Sort, out RowCount);
            jm.RowCount = RowCount;


            if (jm.DataSource != null)
            {
                CG_GoodsMate model;
                
                // Each row then takes its buyer name from GetBuyName, one call per row. Rows
                // without a match keep the BuyName the list query returned.
                foreach (HW_CGGoods md in jm.DataSource)
                {
                    model = CG_ChaseData.GetBuyName(md.GoodsId.Value);

                    if (model != null) {
                        md.BuyName = model.BuyerName;
                    }

                    
                }
            }

            
            return jm;
        }


        /// <summary>
        /// 分页查询报货供应商
        /// </summary>
        [WebMethod(EnableSession = true)]
        public JsonModel<List<JC_Supplier>> GetListJC_CGSupplier(string GoodsCode, string Supplier, int State, int PageIndex, int PageSize)
        {
            // Pages suppliers for the company. The Supplier text is matched against either
            // SupplierName or Person, while GoodsCode and State go to BaseService as separate
            // arguments. The sort is fixed at GoodsNum descending, so callers cannot choose it.
            Pages.Login(Session);
            BaseService BaseService = new BaseService();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            RefParameterCollection c = new RefParameterCollection();
            c.Add("a.CompanyId", "=", CompanyId, DbType.Int32);
            
            if (Supplier != "")
            {
                Supplier = Supplier.Trim();
                c.Add("(a.SupplierName", "like", Supplier, DbType.String);
                c.Add("a.Person", "like", Supplier, "or", ")", DbType.String);
            }
            string Sort = "GoodsNum desc";


            JsonModel<List<JC_Supplier>> jm = new JsonModel<List<JC_Supplier>>();
            int RowCount = 0;
            jm.DataSource = BaseService.GetListJC_CGSupplier(CompanyId,GoodsCode,State,c, PageIndex, PageSize, Sort, out RowCount);
            jm.RowCount = RowCount;
            return jm;
        }

        /// <summary>
        /// 供应商详情
        /// </summary>
        [WebMethod(EnableSession = true)]
        public JC_Supplier GetSupplierModel(int SupplierId)
        {
            // Returns the supplier that BaseService gives for SupplierId, unchanged.
            Pages.Login(Session);

            BaseService BaseService = new BaseService();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
             JC_Supplier data = BaseService.GetSupplierModel(SupplierId);
            return data;
        }
        /// <summary>
        /// 获取采购单编号
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string GetCGGCode()
        {
            // Builds an order number from the company's current order count plus one: the company
            // id, then today's date as yyyyMMdd, then the count padded to four digits. For company
            // 12 and a count of 7 the result is 12, the date, then 0008. A count past 9999 gives
            // more digits, since PadLeft never cuts a string.
            Pages.Login(Session);
            CG_ChaseData CG_ChaseData = new CG_ChaseData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);

            int code = CG_ChaseData.Get_CGOrderCode(CompanyId) + 1;
            string Code = CompanyId.ToString() + DateTime.Today.ToString("yyyyMMdd") + code.ToString().PadLeft(4, '0');
            return Code;
        }

        /// <summary>
        /// 获取采购单编号
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string GetCGGCodeForTM()
        {
            // Uses the same numbering as GetCGGCode without the company-id prefix: today's date as
            // yyyyMMdd followed by the count plus one, padded to four digits.
            Pages.Login(Session);
            CG_ChaseData CG_ChaseData = new CG_ChaseData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);

            int code = CG_ChaseData.Get_CGOrderCode(CompanyId) + 1;
            string Code = DateTime.Today.ToString("yyyyMMdd") + code.ToString().PadLeft(4, '0');
            return Code;
        }

        [WebMethod(EnableSession = true)]
        public List<HW_SNGoods> GetSNGoods()
        {
            // Returns the company's HW_SNGoods list as HuoWuData gives it.
            Pages.Login(Session);
           
            HuoWuData HuoWuData = new HuoWuData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);

             List<HW_SNGoods> mlist = HuoWuData.GetSNGoodsList(CompanyId);
            return mlist;
        }
        /// <summary>
        /// 获取报货详情
        /// </summary>
        [WebMethod(EnableSession = true)]
        public List<HW_GoodsSPDetail> GetGoodsSPDetail(int GoodsId)
        {
            // Only GoodsId is passed, so the session company is not part of this lookup.
            Pages.Login(Session);
            HuoWuData HuoWuData = new HuoWuData();

            List<HW_GoodsSPDetail> mlist = HuoWuData.GetGoodsSPDetail(GoodsId);
            return mlist;
        }

        /// <summary>
        /// Narrows the detail rows to one goods and one supplier in a single data-layer call.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public List<HW_GoodsSPDetail> GetGoodsSPDetailForTM(int GoodsId,int SupplierId)
        {
            Pages.Login(Session);
            HuoWuData HuoWuData = new HuoWuData();
            return HuoWuData.GetGoodsSPDetailForTM(GoodsId, SupplierId);
        }

        /// <summary>
        /// 获取报货详情
        /// </summary>
        [WebMethod(EnableSession = true)]
        public List<HW_GoodsSPDetail> GetGoodsForSupplier(int SupplierId)
        {
            // Returns the detail rows that the data layer links to SupplierId.
            Pages.Login(Session);
            HuoWuData HuoWuData = new HuoWuData();

            List<HW_GoodsSPDetail> mlist = HuoWuData.GetGoodsForSupplier(SupplierId);
            return mlist;
        }


        /// <summary>
        /// 获取报货详情
        /// </summary>
        [WebMethod(EnableSession = true)]
        public List<HW_GoodsSPDetail> GetGoodsSPDetailNew(int IsLeft, string GoodsCode)
        {

            // Passes the company, IsLeft and GoodsCode straight to HuoWuData, which decides how
            // IsLeft filters.
            Pages.Login(Session);
            HuoWuData HuoWuData = new HuoWuData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            List<HW_GoodsSPDetail> mlist = HuoWuData.GetGoodsSPDetailNew(CompanyId, IsLeft, GoodsCode);
            return mlist;
        }

        /// <summary>
        /// 获取报货详情
        /// </summary>
        [WebMethod(EnableSession = true)]
        public List<HW_GoodsSPDetail> GetGoodsSPDetailFromType(int Type, int IsLeft, string GoodsCode)
        {

            // Works like GetGoodsSPDetailNew with an extra Type value passed through.
            Pages.Login(Session);
            HuoWuData HuoWuData = new HuoWuData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            List<HW_GoodsSPDetail> mlist = HuoWuData.GetGoodsSPDetailFromType(CompanyId, Type, IsLeft, GoodsCode);
            return mlist;
        }

        /// <summary>
        /// Returns the users set as approvers for step StepNo of the approval flow keyed "CG" for
        /// the company. CheckUserId holds a comma list of user ids. Commas at either end are
        /// trimmed before it becomes an "in" filter, so "3,8," becomes "3,8". Without a config row
        /// or an id list, the method returns null rather than an empty list.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public List<JC_UserInfo> GetCheckConfig(int StepNo)
        {
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            BaseService BaseService = new BaseService();
            SP_CheckConfig md = BaseService.GetCheckConfig(CompanyId, "CG", StepNo);
            if (md != null && md.CheckUserId != null)
            {
                JC_UserInfoService js = new JC_UserInfoService();
                RefParameterCollection rfs = new RefParameterCollection();
                rfs.Add("UserId", "in", md.CheckUserId.Trim(','), DbType.String);
                List<JC_UserInfo> mlist = js.GetUserInfoList(rfs);
                return mlist;
            }
            return null;
        }

        /// <summary>
        /// 新增采购单
        /// </summary>
        [WebMethod(EnableSession = true)]
        public int SaveChase(CG_Purchase model, List<HW_GoodsSPDetail> Goodslist, List<CG_PurchasePost> Postlist)
        {
            // Saves an order header, its lines and its shipments for the session's company. The
            // creator id, name and current time are stamped onto the model first, so any client
            // values for those fields are overwritten. SavePurchase returns the order id that
            // every line and shipment is then tied to.
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            int UserId = Convert.ToInt32(Session["UserId"]);
            string Name = Convert.ToString(Session["Name"]);

            CG_ChaseData CG_ChaseData = new CG_ChaseData();


            model.CompanyId = CompanyId;
            model.InUserId = UserId;
            model.InName = Name;
            model.InDate = DateTime.Now;


            int ChaseId = CG_ChaseData.SavePurchase(model);

            if (Goodslist != null)
            {
                int Num;
                CG_PurchaseGoods mg;
                foreach (HW_GoodsSPDetail g in Goodslist)
                {
                    // In-transit stock changes only by the quantity difference. OldBuyNum 5 and
                    // BuyNum 8 add 3, OldBuyNum 8 and BuyNum 5 add -3, and a new line with
                    // OldBuyNum null and BuyNum 4 adds 4. Equal values, including both null,
                    // update nothing. BuyNum and DetailId must be set whenever the two differ,
                    // since .Value is read.
                    if (g.OldBuyNum != g.BuyNum)//购买数量在修改过的时候才更新在途数
                    {
                        Num = 0;
                        if (g.OldBuyNum == null)
                        {
                            Num = g.BuyNum.Value;
                        }
                        else
                        {
                            Num = g.BuyNum.Value - g.OldBuyNum.Value;
                        }
                        CG_ChaseData.UpdateBuyInGoodsNum(g.DetailId.Value, Num);
                    }
                    // The negated test lets a null BuyNum through, because the lifted comparison
                    // null <= 0 is false. Only zero and negative quantities skip the line. The
                    // line Id is copied from the input, and the received count starts at 0.
                    if (!(g.BuyNum <= 0))
                    {

                        mg = new CG_PurchaseGoods();
                        mg.Id = g.Id;
                        mg.ChaseId = ChaseId;
                        mg.GoodsCode = g.GoodsCode;
                        mg.GoodsDetailId = g.DetailId;
                        mg.GoodsNum = g.BuyNum;
                        mg.GoodsPrice = g.BuyMoney;
                        mg.InGoodsNum = 0;
                        CG_ChaseData.SavePurchaseGoods(mg);
                    }
                }

            }
            // Each shipment is tied to the saved order id before SavePurchasePost.
            if (Postlist != null)
            {
                foreach (CG_PurchasePost md in Postlist)
                {
                    md.ChaseId = ChaseId;
                    CG_ChaseData.SavePurchasePost(md);
                }
            }

            // The approver is messaged only when the model's ChaseId is 0 and a positive CheckUid
            // is set, so edits of an existing order send no notice.
            if (model.ChaseId == 0 && model.CheckUid != null && model.CheckUid > 0)
            {
                string msg = Name + "有一张单号为" + model.ChaseCode + "的采购单需要您审批，请尽快在采购审批模块下面审批";
                BaseService.SendOpenMess(model.CheckUid.Value, msg, "");
            }

            // The method returns 0 on every path, so the order id is not handed back.
            return 0;
        }

        /// <summary>
        /// 新增采购单
        /// </summary>
        [WebMethod(EnableSession = true)]
        public int SaveChaseForTM(CG_Purchase model, List<HW_GoodsSPDetail> Goodslist, List<CG_PurchasePost> Postlist)
        {
            // Saves an order like SaveChase, with more steps. For new orders it gathers goods
            // remarks into ErrorInfo. In-transit stock is adjusted by order type, stock changes
            // and the operation are logged, and buy dates are recalculated at the end.
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            int UserId = Convert.ToInt32(Session["UserId"]);
            string Name = Convert.ToString(Session["Name"]);

            CG_ChaseData CG_ChaseData = new CG_ChaseData();


            model.CompanyId = CompanyId;
            model.InUserId = UserId;
            model.InName = Name;
            model.InDate = DateTime.Now;

            // For a new order (ChaseId 0), GetGoodsRemark is called once per run of equal GoodsId
            // values, comparing each line with the one before it. GoodsIds 3, 3, 5 fetch remarks
            // for 3 and 5, while 3, 5, 3 fetch 3 twice. Non-empty remarks are appended after a
            // space to the model's ErrorInfo, where null counts as empty. Every line needs a
            // GoodsId because of the cast.
            if (model.ChaseId == 0)
            {
                string ErrorInfo = "";

                if (Goodslist != null)
                {
                    int GoodsId = 0;
                    foreach (HW_GoodsSPDetail g in Goodslist)
                    {
                        if (g.GoodsId != GoodsId)
                        {
                            string Code = CG_ChaseData.GetGoodsRemark((int)g.GoodsId);
                            if (Code != "")
                            {
                                ErrorInfo += Code;
                            }
                        }
                        GoodsId = (int)g.GoodsId;
                    }
                    model.ErrorInfo = model.ErrorInfo + " " + ErrorInfo;

                }
            }
            int ChaseId = CG_ChaseData.SavePurchaseForTM(model);

            if (Goodslist != null)
            {
                if (Goodslist != null)
                {
                    foreach (HW_GoodsSPDetail gs in Goodslist)
                    {
                        // A null BuyNum is set to 0 first, so the comparisons and .Value reads
                        // below work and a cleared quantity counts as zero.
                        if (gs.BuyNum == null)
                        {
                            gs.BuyNum = 0;
                        }

                        if (gs.OldBuyNum != gs.BuyNum)
                        {

                            //有些厂家单据在途数要根据单据类型变换正负数量

                            int UpNum = 0;
                            // The in-transit change UpNum depends on OldFactory. For BuyNum 10 and
                            // OldBuyNum 4: OldFactory 1 gives 10, OldFactory 0 gives -10, and a
                            // null or other OldFactory gives the difference, 6. A line with
                            // OldBuyNum null takes the full 10 in that last case.
                            if (model.OldFactory != null && model.OldFactory == 1)
                            {
                                UpNum = gs.BuyNum.Value;
                            }
                            else if (model.OldFactory != null && model.OldFactory == 0)
                            {
                                UpNum = gs.BuyNum.Value * -1;
                            }
                            else {

                                if (gs.OldBuyNum == null)
                                {
                                    UpNum = gs.BuyNum.Value;
                                }
                                else
                                {
                                    UpNum = gs.BuyNum.Value - gs.OldBuyNum.Value;
                                }

                            }

                            // A new order changes in-transit stock only when IsFactory is 0, while
                            // an existing order changes it whatever IsFactory is. A zero UpNum
                            // updates nothing. The line price is passed along with the count.
                            if (model.ChaseId == 0 && model.IsFactory == 0 && UpNum != 0)
                            {
                                CG_ChaseData.UpdateBuyInGoodsNumForTM(gs.DetailId.Value, UpNum,gs.BuyMoney);
                            }
                            else if (model.ChaseId > 0 && UpNum != 0)
                            {
                                CG_ChaseData.UpdateBuyInGoodsNumForTM(gs.DetailId.Value, UpNum, gs.BuyMoney);
                            }

                            // A stock log of change type 3 is written for every non-zero UpNum.
                            // This includes a new order with IsFactory not 0, where the in-transit
                            // update above was skipped.
                            if (UpNum != 0)
                            {
                                HW_Log HW_Log = new HW_Log();
                                HW_Log.DetailId = gs.DetailId;
                                HW_Log.InName = Name;
                                HW_Log.ChageType = 3;
                                HW_Log.ChangeNum = UpNum;
                                HuoWuData.SaveHW_Log(HW_Log);
                            }

                        }
                        // Only a positive quantity saves a line here, since null was turned into 0
                        // above.
                        if (gs.BuyNum > 0)
                        {
                            CG_PurchaseGoods mg = new CG_PurchaseGoods();
                            mg.Id = gs.Id;
                            mg.ChaseId = ChaseId;
                            mg.GoodsCode = gs.GoodsCode;
                            mg.GoodsDetailId = gs.DetailId;
                            mg.GoodsNum = gs.BuyNum;
                            mg.GoodsPrice = gs.BuyMoney;
                            mg.InGoodsNum = 0;
                            CG_ChaseData.SavePurchaseGoods(mg);
                        }
                    }
                   
                }
            }

            string log = "采购批次新增";

            // The log text tells a new order from an edit by the incoming ChaseId. The entry is
            // filed under the id returned by the save.
            if (model.ChaseId > 0)
            {
                log = "采购批次修改";
            }

            Pages.SaveLog(UserId, "采购", log, ChaseId);

            if (Postlist != null)
            {
                foreach (CG_PurchasePost md in Postlist)
                {
                    md.ChaseId = ChaseId;
                    CG_ChaseData.SavePurchasePost(md);
                }
            }


            // OrderBuyDate, the web method further down, is called directly after every save. It
            // logs in again and recomputes the company's order buy dates from the current
            // in-transit figures.
            OrderBuyDate();


            if (model.ChaseId == 0 && model.CheckUid != null && model.CheckUid > 0)
            {
                string msg = Name + "有一张单号为" + model.ChaseCode + "的采购单需要您审批，请尽快在采购审批模块下面审批";
                BaseService.SendOpenMess(model.CheckUid.Value, msg, "");
            }

            return 0;
        }


        /// <summary>
        /// 拆分采购单
        /// </summary>
        [WebMethod(EnableSession = true)]
        public int SaveCFChaseForTM(CG_Purchase model, List<HW_GoodsSPDetail> Goodslist)
        {
            // Moves part of an existing order into a new one. The new header's totals come only
            // from lines with a positive CFNum: CFNum 3 at 2.5 and CFNum 2 at 4 give GoodsNum 5
            // and GoodsMoney 15.5. Those lines must carry BuyMoney. UpdatePurchaseForTM saves the
            // header and returns the id the moved lines are attached to, and the method returns
            // that id too.
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            int UserId = Convert.ToInt32(Session["UserId"]);
            string Name = Convert.ToString(Session["Name"]);

            CG_ChaseData CG_ChaseData = new CG_ChaseData();
            int GoodsNum = 0;
            decimal GoodsMoney = 0;
            if (Goodslist != null)
            {
                foreach (HW_GoodsSPDetail g in Goodslist)
                {
                    if (g.CFNum != null)
                    {
                        if (g.CFNum > 0)
                        {
                            GoodsNum = GoodsNum + g.CFNum.Value;
                            GoodsMoney = GoodsMoney + g.BuyMoney.Value * g.CFNum.Value;
                        }
                    }
                }
            }
            model.GoodsNum = GoodsNum;
            model.GoodsMoney = GoodsMoney;
            int ChaseId = CG_ChaseData.UpdatePurchaseForTM(model);

            if (Goodslist != null)
            {
                
                foreach (HW_GoodsSPDetail gs in Goodslist)
                {
                   //创建新单保存数量
                    if (gs.CFNum != null)
                    {
  
                        // Each line with a non-zero CFNum is cut in two. The old line keeps BuyNum
                        // minus CFNum, and a new line with Id 0 takes CFNum at the same price.
                        // BuyNum 10 with CFNum 3 leaves 7 on the old order and puts 3 on the new
                        // one. Id and BuyNum must be set on these lines.
                        if (gs.CFNum != 0)
                        {
                            //老单剩余数量
                            CG_PurchaseGoods mg = new CG_PurchaseGoods();
                            int newNum = gs.BuyNum.Value - gs.CFNum.Value;
                            CG_ChaseData.UpdatePurchaseGoods(gs.Id.Value, newNum);

                            mg.Id = 0;
                            mg.ChaseId = ChaseId;
                            mg.GoodsCode = gs.GoodsCode;
                            mg.GoodsDetailId = gs.DetailId;
                            mg.GoodsNum = gs.CFNum;
                            mg.GoodsPrice = gs.BuyMoney;
                            mg.InGoodsNum = 0;
                            CG_ChaseData.SavePurchaseGoods(mg);
                        }
                    }

                }
            }
            string log = "采购批次拆分";
            Pages.SaveLog(UserId, "采购", log, ChaseId);
            return ChaseId;
        }

        /// <summary>
        /// 获取采购单详情列表
        /// </summary>
        [WebMethod(Description = "分页查询采购单", EnableSession = true)]
        public JsonModel<List<CG_Purchase>> GetListCG_Purchase(int IsDetail, int ChaseCodeType, string ChaseCode, int NameType, string Name, int SNum, int ENum, decimal SPrice, decimal EPrice, int DHState, int DateType, int State, DateTime? SDate, DateTime? EDate, int PageIndex, int PageSize)
        {

            // Pages the company's orders that are not deleted, highest id first. ChaseCodeType
            // picks the column ChaseCode searches: 1 for ChaseCode, 2 for BuyCode, and any other
            // value searches none. NameType picks the column for Name the same way, 1 for InName
            // and 2 for Supplier. Both NameType and Name are also passed to the data layer.
            Pages.Login(Session);
            CG_ChaseData CG_ChaseData = new CG_ChaseData();

            RefParameterCollection c = new RefParameterCollection();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            string Sort = "ChaseId desc";
            c.Add("a.CompanyId", "=", CompanyId, DbType.Int32);

            c.Add("a.IsDelete", "=", 0, DbType.Int32);

            if (ChaseCodeType == 1)
            {
                if (ChaseCode != "")
                {
                    c.Add("a.ChaseCode", "like", ChaseCode, DbType.String);
                }


            }
            else if (ChaseCodeType == 2)
            {
                if (ChaseCode != "")
                {
                    c.Add("a.BuyCode", "like", ChaseCode, DbType.String);
                }
            }


            if (Name != "")
            {
                if (NameType == 1)
                {
                    c.Add("a.InName", "like", Name, DbType.String);
                }
                else if (NameType == 2)
                {
                    c.Add("a.Supplier", "like", Name, DbType.String);
                }

            }

            // For the count and money ranges, -1 leaves a bound open, and both bounds are
            // inclusive.
            if (SNum > -1)
            {
                c.Add("a.GoodsNum", ">=", SNum, DbType.Int32);
            }
            if (ENum > -1)
            {
                c.Add("a.GoodsNum", "<=", ENum, DbType.Int32);
            }

            if (SPrice > -1)
            {
                c.Add("a.GoodsMoney", ">=", SPrice, DbType.Decimal);
            }
            if (EPrice > -1)
            {
                c.Add("a.GoodsMoney", "<=", EPrice, DbType.Decimal);
            }



            // DateType 1 filters on BuyDate and 2 on DoneDate. The end bound is the day after
            // EDate with a strict less-than, so a time-free EDate includes that whole day:
            // everything before the next midnight passes.
            if (DateType == 1)
            {
                if (SDate != null)
                {
                    c.Add("a.BuyDate", ">=", SDate, DbType.DateTime);

                }
                if (EDate != null)
                {
                    c.Add("a.BuyDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            else if (DateType == 2)
            {
                if (SDate != null)
                {
                    c.Add("a.DoneDate", ">=", SDate, DbType.DateTime);

                }
                if (EDate != null)
                {
                    c.Add("a.DoneDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            // DHState -1 means any goods state; other values must match exactly.
            if (DHState != -1)
            {
                c.Add("a.GoodsState", "=", DHState, DbType.Int32);
            }

            // State 2 selects states 1 and 2, any other value of 0 or more is an exact match, and
            // -1 adds no state filter.
            if (State == 2)
            {
                c.Add("a.State", ">=", 1, DbType.Int32);
                c.Add("a.State", "<=", 2, DbType.Int32);
            }
            else if (State > -1)
            {
                c.Add("a.State", "=", State, DbType.Int32);
            }

            JsonModel<List<CG_Purchase>> jm = new JsonModel<List<CG_Purchase>>();
            int RowCount = 0;
            jm.DataSource = CG_ChaseData.GetListCG_Purchase(NameType,Name, c, PageIndex, PageSize, Sort, out RowCount);
            jm.RowCount = RowCount;
            // With IsDetail 1, the lines of all orders on the page are fetched in one call: ids 12
            // and 15 give "12,15" after the trailing comma is trimmed. Each order then takes its
            // lines by ChaseId. FindAll returns an empty list when nothing matches, so an order
            // without lines gets an empty GoodsList. If the line query returns null, no GoodsList
            // is set.
            if (IsDetail == 1)
            {
                if (jm.DataSource != null)
                {
                    string ChaseIds = "";

                    foreach (CG_Purchase md in jm.DataSource)
                    {

                        ChaseIds = ChaseIds + md.ChaseId.ToString() + ",";
                    }


                    if (ChaseIds != "")
                    {

                        List<CG_PurchaseGoods> mlist = CG_ChaseData.GetchaseGoodsList(ChaseIds.Trim(','));
                        if (mlist != null)
                        {
                            foreach (CG_Purchase md in jm.DataSource)
                            {

                                List<CG_PurchaseGoods> plist = mlist.FindAll(delegate(CG_PurchaseGoods n) { return n.ChaseId == md.ChaseId; });
                                if (plist != null)
                                {
                                    md.GoodsList = plist;
                                }
                            }
                        }
                    }

                }
            }
            return jm;
        }


        /// <summary>
        /// 获取采购单详情列表
        /// </summary>
        [WebMethod(Description = "分页查询采购单", EnableSession = true)]
        public JsonModel<List<CG_Purchase>> GetListCG_PurchaseForTM(int IsDetail, int ChaseCodeType, string ChaseCode, int DateType, int SNum, int ENum, decimal SPrice, decimal EPrice, int DHState, int State, int PostState, int IsGC, int IsBH, string Supplier, string BuyAccount, DateTime? SDate, DateTime? EDate, int PageIndex, int PageSize)
        {

            // Pages orders like GetListCG_Purchase with a different search layout. The trimmed
            // ChaseCode is read by ChaseCodeType: 1 searches BuyCode, 2 ChaseCode, and 6 and 7
            // both InName. Types 3, 4, 5 and 8 hand it to the data layer as Name with NameType 3,
            // 4, 5 and 6. Other types ignore the text.
            Pages.Login(Session);
            CG_ChaseData CG_ChaseData = new CG_ChaseData();

            RefParameterCollection c = new RefParameterCollection();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            string Sort = "ChaseId desc";
            c.Add("a.CompanyId", "=", CompanyId, DbType.Int32);

            c.Add("a.IsDelete", "=", 0, DbType.Int32);


            int NameType = 0;
            string Name = "";
            if (ChaseCode.Trim() != "")
            {
                ChaseCode = ChaseCode.Trim();
                switch (ChaseCodeType)
                {
                    case 1:
                        c.Add("a.BuyCode", "like", ChaseCode, DbType.String);
                        break;
                    case 2:
                        c.Add("a.ChaseCode", "like", ChaseCode, DbType.String);
                        break;
                    case 3:
                        NameType = 3;
                        Name = ChaseCode;
                        break;
                    case 4:
                        NameType = 4;
                        Name = ChaseCode;
                        break;
                    case 5:
                        NameType = 5;
                        Name = ChaseCode;
                        break;
                    case 6:
                        c.Add("a.InName", "like", ChaseCode, DbType.String);
                        break;
                    case 7:
                        c.Add("a.InName", "like", ChaseCode, DbType.String);
                        break;
                    case 8:
                        NameType = 6;
                        Name = ChaseCode;
                        break;
                }
            }

            // IsGC 1 keeps only rows with IsFactory 1, and IsBH 1 keeps only rows with IsBH 1.
            // Other values add nothing.
            if (IsGC == 1)
            {
                c.Add("a.IsFactory", "=", 1, DbType.Int32);
            }
            if (IsBH == 1)
            {
                c.Add("a.IsBH", "=", 1, DbType.Int32);
            }

            if (Supplier.Trim() != "")
            {
                Supplier = Supplier.Trim(); 
                c.Add("a.SupplierName", "like", Supplier, DbType.String);
            }
            // BuyAccount "0" means every account; any other text must equal Account exactly.
            if (BuyAccount != "0")
            {
                c.Add("a.Account", "=", BuyAccount, DbType.String);
            }


            // A PostState of 0 or less means any state. A positive value is sent with a string
            // type.
            if (PostState > 0)
            {
                c.Add("a.PostState", "=", PostState, DbType.String);
            }
            


            if (SNum > -1)
            {
                c.Add("a.GoodsNum", ">=", SNum, DbType.Int32);
            }
            if (ENum > -1)
            {
                c.Add("a.GoodsNum", "<=", ENum, DbType.Int32);
            }

            if (SPrice > -1)
            {
                c.Add("a.GoodsMoney", ">=", SPrice, DbType.Decimal);
            }
            if (EPrice > -1)
            {
                c.Add("a.GoodsMoney", "<=", EPrice, DbType.Decimal);
            }



            // DateType 3 filters PostDate with the same whole-day end bound as the other two date
            // types.
            if (DateType == 1)
            {
                if (SDate != null)
                {
                    c.Add("a.BuyDate", ">=", SDate, DbType.DateTime);

                }
                if (EDate != null)
                {
                    c.Add("a.BuyDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            else if (DateType == 2)
            {
                if (SDate != null)
                {
                    c.Add("a.DoneDate", ">=", SDate, DbType.DateTime);

                }
                if (EDate != null)
                {
                    c.Add("a.DoneDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            else if (DateType == 3)
            {
                if (SDate != null)
                {
                    c.Add("a.PostDate", ">=", SDate, DbType.DateTime);

                }
                if (EDate != null)
                {
                    c.Add("a.PostDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                }
            }
            if (DHState != -1)
            {
                c.Add("a.GoodsState", "=", DHState, DbType.Int32);
            }
            if (State == 2)
            {
                c.Add("a.State", ">=", 1, DbType.Int32);
                c.Add("a.State", "<=", 2, DbType.Int32);
            }
            else if (State > -1)
            {
                c.Add("a.State", "=", State, DbType.Int32);
            }

            JsonModel<List<CG_Purchase>> jm = new JsonModel<List<CG_Purchase>>();
            int RowCount = 0;
            jm.DataSource = CG_ChaseData.GetListCG_Purchase(NameType, Name, c, PageIndex, PageSize, Sort, out RowCount);
            jm.RowCount = RowCount;

            // IsDetail 1 loads the lines for the whole page in one query and splits them per
            // order, as in GetListCG_Purchase.
            if (IsDetail == 1)
            {
                if (jm.DataSource != null)
                {
                    string ChaseIds = "";

                    foreach (CG_Purchase md in jm.DataSource)
                    {

                        ChaseIds = ChaseIds + md.ChaseId.ToString() + ",";
                    }


                    if (ChaseIds != "")
                    {

                        List<CG_PurchaseGoods> mlist = CG_ChaseData.GetchaseGoodsList(ChaseIds.Trim(','));
                        if (mlist != null)
                        {
                            foreach (CG_Purchase md in jm.DataSource)
                            {

                                List<CG_PurchaseGoods> plist = mlist.FindAll(delegate(CG_PurchaseGoods n) { return n.ChaseId == md.ChaseId; });

                                if (plist != null)
                                {
                                    md.GoodsList = plist;
                                }
                            }
                        }
                    }

                }
            }
            return jm;
        }

        /// <summary>
        /// 获取采购单详情列表
        /// </summary>
        [WebMethod(Description = "分页查询采购单审批", EnableSession = true)]
        public JsonModel<List<CG_Purchase>> GetListCG_CheckPurchase(int IsDetail, string ChaseCode, string BuyCode,string Goods, string Name, int DHState, int State, DateTime? SDate, DateTime? EDate, int PageIndex, int PageSize)
        {

            // Pages the company's orders whose approver CheckUid is the session user. ChaseCode
            // and BuyCode are partial matches, Name must equal InName exactly, and the date range
            // applies to BuyDate. It uses the GetListCG_Purchase overload without NameType and
            // Name.
            Pages.Login(Session);
            CG_ChaseData CG_ChaseData = new CG_ChaseData();

            RefParameterCollection c = new RefParameterCollection();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            int UserId = Convert.ToInt32(Session["UserId"]);
            string Sort = "ChaseId desc";
            c.Add("a.CompanyId", "=", CompanyId, DbType.Int32);

            c.Add("a.CheckUid", "=", UserId, DbType.Int32);
            c.Add("a.IsDelete", "=", 0, DbType.Int32);
            
            if (ChaseCode != "")
            {
                c.Add("a.ChaseCode", "like", ChaseCode, DbType.String);
            }

            if (BuyCode != "")
            {
                c.Add("a.BuyCode", "like", BuyCode, DbType.String);
            }
            if (Name != "")
            {
                c.Add("a.InName", "=", Name, DbType.String);
            }

            if (SDate != null)
            {
                c.Add("a.BuyDate", ">=", SDate, DbType.DateTime);
            }
            if (EDate != null)
            {
                c.Add("a.BuyDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
            }

            if (DHState != -1)
            {
                c.Add("a.GoodsState", "=", DHState, DbType.Int32);
            }

            if (State == 2)
            {
                c.Add("a.State", ">=", 1, DbType.Int32);
                c.Add("a.State", "<=", 2, DbType.Int32);
            }
            else if (State > -1)
            {
                c.Add("a.State", "=", State, DbType.Int32);
            }

            JsonModel<List<CG_Purchase>> jm = new JsonModel<List<CG_Purchase>>();
            int RowCount = 0;
            jm.DataSource = CG_ChaseData.GetListCG_Purchase(c, PageIndex, PageSize, Sort, out RowCount);
            jm.RowCount = RowCount;

            if (IsDetail == 1)
            {
                if (jm.DataSource != null)
                {
                    string ChaseIds = "";

                    foreach (CG_Purchase md in jm.DataSource)
                    {

                        ChaseIds = ChaseIds + md.ChaseId.ToString() + ",";
                    }


                    if (ChaseIds != "")
                    {

                        List<CG_PurchaseGoods> mlist = CG_ChaseData.GetchaseGoodsList(ChaseIds.Trim(','));
                        if (mlist != null)
                        {
                            foreach (CG_Purchase md in jm.DataSource)
                            {

                                List<CG_PurchaseGoods> plist = mlist.FindAll(delegate(CG_PurchaseGoods n) { return n.ChaseId == md.ChaseId; });
                                if (plist != null)
                                {
                                    md.GoodsList = plist;
                                }
                            }
                        }
                    }

                }
            }
            return jm;
        }





        /// <summary>
        /// 获取采购单详情列表
        /// </summary>
        [WebMethod(Description = "分页查询采购单入库", EnableSession = true)]
        public JsonModel<List<CG_Purchase>> GetListCG_Inchase(string PostCode, int IsDetail,string ChaseCode, string BuyCode,string Goods, string Name, int DHState, int State, DateTime? SDate, DateTime? EDate,DateTime? SRKDate,DateTime? ERKDate,int PageIndex, int PageSize)
        {

            // Pages orders for goods receipt with the same code, name and BuyDate filters as
            // GetListCG_CheckPurchase, minus the approver limit. Goods and state codes mean
            // different things here. A storage date range can narrow the orders. PostCode and the
            // trimmed Goods text go to GetListCG_PurchaseNew outside the collection.
            Pages.Login(Session);
            CG_ChaseData CG_ChaseData = new CG_ChaseData();

            RefParameterCollection c = new RefParameterCollection();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            string Sort = "ChaseId desc";
            c.Add("a.CompanyId", "=", CompanyId, DbType.Int32);

            c.Add("a.IsDelete", "=", 0, DbType.Int32);

            if (ChaseCode != "")
            {
                c.Add("a.ChaseCode", "like", ChaseCode, DbType.String);
            }

            if (BuyCode != "")
            {
                c.Add("a.BuyCode", "like", BuyCode, DbType.String);
            }
            if (Name != "")
            {
                c.Add("a.InName", "=", Name, DbType.String);
            }

            if (SDate != null)
            {
                c.Add("a.BuyDate", ">=", SDate, DbType.DateTime);
            }
            if (EDate != null)
            {
                c.Add("a.BuyDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
            }

            // DHState 4 means any goods state except 2; other values of 0 or more match exactly.
            if (DHState == 4)
            {
                c.Add("a.GoodsState", "<>", 2, DbType.Int32);
            }
            else if (DHState > -1)
            {
                c.Add("a.GoodsState", "=", DHState, DbType.Int32);
            }
            

            // State 0 means any state above 0 other than 2, State 2 means exactly 1, and State 3
            // means exactly 3. Other values, including 1 and -1, add no state filter.
            if (State == 0)
            {
                c.Add("a.State", ">", 0, DbType.Int32);
                c.Add("a.State", "<>", 2, DbType.Int32);
            }
            else if (State == 2)
            {
                c.Add("a.State","=",1, DbType.Int32);
            }
            else if (State == 3)
            {
                c.Add("a.State", "=", 3, DbType.Int32);
            }

            //查询出相应的批次
            JsonModel<List<CG_Purchase>> jm = new JsonModel<List<CG_Purchase>>();
            int RowCount = 0;

            //根据入库时间查对应批次

            string ChaseIds = "";
            // When either storage date is given, the orders with receipt records in that range
            // form an "in" filter. If none are found, no filter is added, and the range then does
            // not narrow the list.
            if (SRKDate != null || ERKDate != null)
            {
                
                ChaseIds = "";
                List<CG_ChaseInStore> alist = CG_ChaseData.GetChaseIds(CompanyId, SRKDate, ERKDate);
                if (alist != null)
                {
                    foreach (CG_ChaseInStore md in alist)
                    {

                        ChaseIds = ChaseIds + md.ChaseId + ",";
                    }
                }

                if (ChaseIds != "")
                {

                    c.Add("a.ChaseId", "in", ChaseIds.Trim(','), DbType.String);
                }

            }



            jm.DataSource = CG_ChaseData.GetListCG_PurchaseNew(CompanyId,PostCode,Goods.Trim(), c, PageIndex, PageSize, Sort, out RowCount);
            jm.RowCount = RowCount;


            if (IsDetail == 1)
            {
                if (jm.DataSource != null)
                {
                     // ChaseIds is reset and reused for the page's own order ids before the lines
                     // are loaded.
                     ChaseIds = "";

                    foreach (CG_Purchase md in jm.DataSource)
                    {

                        ChaseIds = ChaseIds + md.ChaseId.ToString() + ",";
                    }


                    if (ChaseIds != "")
                    {

                        List<CG_PurchaseGoods> mlist = CG_ChaseData.GetchaseGoodsList(ChaseIds.Trim(','));
                        if (mlist != null)
                        {
                            foreach (CG_Purchase md in jm.DataSource)
                            {

                                List<CG_PurchaseGoods> plist = mlist.FindAll(delegate(CG_PurchaseGoods n) { return n.ChaseId == md.ChaseId; });
                                if (plist != null)
                                {
                                    md.GoodsList = plist;
                                }
                            }
                        }
                    }

                }
            }
            return jm;
        }





        /// <summary>
        /// 分页查询采购单详情
        /// </summary>
        [WebMethod(Description = "分页查询入库异常", EnableSession = true)]
        public JsonModel<List<HW_RKErrorGoods>> GetListCG_Error(int IsDone, string TjType, string Name, int ISCG, string Error, int Hours, DateTime? SDate, DateTime? EDate, DateTime? SDoDate, DateTime? EDoDate, int PageIndex, int PageSize)
        {

            // Pages the company's receipt records in state 2, ordered by a.Id. IsDone 0 keeps rows
            // whose DoResult is null; any other value keeps rows that have one. Each returned row
            // then gets its location text from GetPostionDesc, one query per row, so every row
            // needs a DetailId.
            Pages.Login(Session);
            CG_ChaseData CG_ChaseData = new CG_ChaseData();

            RefParameterCollection c = new RefParameterCollection();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);


            string Sort = "a.Id";
            c.Add("b.CompanyId", "=", CompanyId, DbType.Int32);

            c.Add("a.State", "=", 2, DbType.Int32);

            if (IsDone == 0)
            {

                c.Add("a.DoResult", "is", null, DbType.String);
            }
            else
            {
                c.Add("a.DoResult", "is not", null, DbType.String);
            }
            //分页查询
            JsonModel<List<HW_RKErrorGoods>> jm = new JsonModel<List<HW_RKErrorGoods>>();
            int RowCount = 0;
            jm.DataSource = CG_ChaseData.GetListCGError(c, PageIndex, PageSize, Sort, out RowCount);
            jm.RowCount = RowCount;

            if (jm.DataSource != null)
            {
                foreach (HW_RKErrorGoods md in jm.DataSource)
                {


                    string postion = CG_ChaseData.GetPostionDesc(md.DetailId.Value);

                    md.PostionDesc = postion;
                }
            }


            return jm;
        }

        /// <summary>
        /// 获取采购单根详情
        /// </summary>

        [WebMethod(EnableSession = true)]
        public CG_Purchase GetPurchaseModel(int ChaseId)
        {

            Pages.Login(Session);
            CG_ChaseData CG_ChaseData = new CG_ChaseData();
            // Returns the order header for ChaseId as the data layer gives it.
            CG_Purchase Model = CG_ChaseData.GetPurchaseModel(ChaseId);
            return Model;
        }


        /// <summary>
        /// 获取采购单详情列表
        /// </summary>
        [WebMethod(EnableSession = true)]
        public List<HW_GoodsSPDetail> GetPurchaseGoodsList(int ChaseId)
        {
            Pages.Login(Session);
            CG_ChaseData CG_ChaseData = new CG_ChaseData();
            // Returns the order's lines as goods detail rows.
            List<HW_GoodsSPDetail> mlist = CG_ChaseData.GetPurchaseGoodsList(ChaseId);
            return mlist;

        }


        /// <summary>
        /// 获取采购单详情列表
        /// </summary>
        [WebMethod(EnableSession = true)]
        public List<HW_GoodsSPDetail> GetPurchaseInGoodsList(int ChaseId)
        {
            // Returns the order's lines with their receipt exceptions attached. All receipt
            // records of the order are read once. Each line then takes those in state 2 with its
            // DetailId as ErrorList. ErrorNum sums their quantities, and DFErrorNum sums only
            // those described as 多发货. Records of 2 and 1 under 多发货 and 3 under another description
            // give ErrorNum 6 and DFErrorNum 3. If either list is null, these fields stay unset.
            Pages.Login(Session);
            CG_ChaseData CG_ChaseData = new CG_ChaseData();
            List<HW_GoodsSPDetail> mlist = CG_ChaseData.GetPurchaseGoodsListNew(ChaseId);

            
            List<CG_ChaseInStore> mlist1 = CG_ChaseData.GetChaseInStoreList(ChaseId,0,0);

            //异常列表
            if (mlist != null && mlist1 != null )
            {
                int ErrorNum = 0;
                int DFErrorNum = 0;
                foreach (HW_GoodsSPDetail md in mlist)
                {
                    List<CG_ChaseInStore> plist = mlist1.FindAll(delegate(CG_ChaseInStore n) { return n.State == 2 && n.GoodsDetailId == md.DetailId.Value; });
                    md.ErrorList = plist;
                    ErrorNum = 0;
                    DFErrorNum = 0;
                    if (plist != null)
                    {
                        foreach (CG_ChaseInStore cs in plist)
                        {

                            if (cs.ErrorDesc == "多发货")
                            {
                                DFErrorNum = DFErrorNum + cs.GoodsNum.Value;
                            }
                            ErrorNum = ErrorNum + cs.GoodsNum.Value;
                        }

                    }
                    md.ErrorNum = ErrorNum;
                    md.DFErrorNum = DFErrorNum;
                }
            }

            return mlist;

        }

        /// <summary>
        /// 厂家入库商品
        /// </summary>
        [WebMethod(EnableSession = true)]
        public List<HW_GoodsCGDetail> GetPurchaseInGoodsForTM(int ChaseId)
        {
            // Returns the order's lines for the receipt screen with exception text. The records
            // come from GetChaseInStoreList with 2 as its last argument and are grouped by
            // DetailId in memory. ErrorNum counts every record except those described as 多发货.
            // Error lists each record as <br/>, its description, its quantity and 个. A 多发货 record
            // of 2 and another record of 3 give ErrorNum 3 and two entries in Error.
            Pages.Login(Session);
            CG_ChaseData CG_ChaseData = new CG_ChaseData();
            List<HW_GoodsCGDetail> mlist = CG_ChaseData.GetPurchaseGoodsForTM(ChaseId);

            //异常列表
            List<CG_ChaseInStore> mlist1 = CG_ChaseData.GetChaseInStoreList(ChaseId, 0, 2);

            if (mlist != null && mlist1 != null)
            {
                int ErrorNum = 0;
                string Error = "";
                foreach (HW_GoodsCGDetail md in mlist)
                {
                    List<CG_ChaseInStore> plist = mlist1.FindAll(delegate(CG_ChaseInStore n) { return  n.GoodsDetailId == md.DetailId.Value; });
                    ErrorNum = 0;
                    Error = "";
                    if (plist != null)
                    {
                        foreach (CG_ChaseInStore cs in plist)
                        {
                            if (cs.ErrorDesc != "多发货")
                            {
                                ErrorNum = ErrorNum + cs.GoodsNum.Value;
                            }

                            Error = Error + "<br/>" + cs.ErrorDesc + cs.GoodsNum.ToString() + "个";
                        }

                    }
                    md.Error = Error;
                    md.ErrorNum = ErrorNum;
                }
            }
            

            return mlist;

        }

        [WebMethod(EnableSession = true)]
        //获取扫描列表
        public List<CG_ChaseInStoreDetail> GetInStoreList(int ChaseId)
        {

            // Returns the order's scan records through the one-argument GetChaseInStoreList
            // overload.
            Pages.Login(Session);
            CG_ChaseData CG_ChaseData = new CG_ChaseData();
            List<CG_ChaseInStoreDetail> mlist = CG_ChaseData.GetChaseInStoreList(ChaseId);

            return mlist;


        }

        [WebMethod(EnableSession = true)]

        //删除采购批次
        public void DeletePurchase(int ChaseId)
        {
            Pages.Login(Session);
            // Passes ChaseId to the data layer's DeletePurchase.
            CG_ChaseData CG_ChaseData = new CG_ChaseData();
            
            CG_ChaseData.DeletePurchase(ChaseId);
            
        }

        [WebMethod(EnableSession = true)]

        //删除采购单货物
        public void DeletePurchaseGoods(int Id)
        {

            Pages.Login(Session); 
            // Passes the order-line id to DeletePurchaseGoods.
            CG_ChaseData CG_ChaseData = new CG_ChaseData();

            
            CG_ChaseData.DeletePurchaseGoods(Id);
            
        }
        [WebMethod(EnableSession = true)]
        //删除快递
        public void DeletechasePost(int Id)
        {

            Pages.Login(Session);
            // Passes the shipment id to DeletechasePost.
            CG_ChaseData CG_ChaseData = new CG_ChaseData();


            CG_ChaseData.DeletechasePost(Id);

        }
        [WebMethod(EnableSession = true)]

        //审批采购单
        public void CheckPurchase(string Code, string Remark, int InUserId, int ChaseId, string CheckContent, int State)
        {

            // Saves the approval result, then acts on State. State 2 is a rejection: it calls the
            // one-argument UpdateBuyInGoodsNum with the order id and tells the creator the order
            // was not approved. Any other State sends the approval text. No message is sent when
            // InUserId is 0 or less, and Code is used only in the message.
            Pages.Login(Session);
            CG_ChaseData CG_ChaseData = new CG_ChaseData();

            //保存审批意见
            CG_ChaseData.CheckPurchase(ChaseId, Remark, CheckContent, State);

            if (State == 2)
            {
                CG_ChaseData.UpdateBuyInGoodsNum(ChaseId);
            }

            //发送通知消息
            if (InUserId > 0)
            {
                string CheckState = "审批通过,可以购买";

                if (State == 2)
                {
                    CheckState = "审批未通过，请查看审批意见";
                }
                string msg = "你有一张单号为" + Code + "的采购单" + CheckState;
                BaseService.SendOpenMess(InUserId, msg, "");
            }
        }

        [WebMethod(EnableSession = true)]
        //修改备注信息
        public void SavePurchasePost(int ChaseId, string Remark, string ErrorInfo, List<CG_PurchasePost> Postlist)
        {
            // Updates the order's ErrorInfo and Remark, then saves each shipment under that order.
            // With a null Postlist only the remarks change.
            Pages.Login(Session);
            CG_ChaseData CG_ChaseData = new CG_ChaseData();
            CG_ChaseData.UpdateChaseRemark(ChaseId, ErrorInfo, Remark);

            if (Postlist != null)
            {
                foreach (CG_PurchasePost md in Postlist)
                {
                    md.ChaseId = ChaseId;
                    CG_ChaseData.SavePurchasePost(md);
                }
            }
        }

        [WebMethod(EnableSession = true)]

        public List<CG_PurchasePost> GetchasePostList(int ChaseId)
        {
            Pages.Login(Session);
            CG_ChaseData CG_ChaseData = new CG_ChaseData();
            // Returns the shipments saved for the order.
            List<CG_PurchasePost> mlist = CG_ChaseData.GetchasePostList(ChaseId);
            return mlist;


        }

        [WebMethod(EnableSession = true)]

        public List<CG_PurchasePost> GetchasePostListForTM(int ChaseId)
        {
            Pages.Login(Session);
            CG_ChaseData CG_ChaseData = new CG_ChaseData();
            // Returns the order's shipments through the data layer's ForTM query.
            List<CG_PurchasePost> mlist = CG_ChaseData.GetchasePostListForTM(ChaseId);
            return mlist;


        }
        [WebMethod(EnableSession = true)]

        public List<CG_ChaseInStore> GetChaseInStoreList(int ChaseId, int State)
        {
            // Returns the order's receipt records for the given State, with 0 as the middle
            // argument.
            Pages.Login(Session);
            CG_ChaseData CG_ChaseData = new CG_ChaseData();
            List<CG_ChaseInStore> mlist = CG_ChaseData.GetChaseInStoreList(ChaseId, 0, State);
            return mlist;


        }
        [WebMethod(EnableSession = true)]
        public int SaveChaseInStore(int ChaseId, string ErrorInfo, int State, List<CG_ChaseInStore> list, List<HW_GoodsSPDetail> list1, List<CG_ChaseInStore> list2)
        {
            // Saves a goods receipt for one order in four steps: store each scan record and add
            // stock for accepted ones, save received counts per line, delete records listed for
            // removal, then set the order's state. The order of the first two steps decides
            // BState, the arrival state passed to UpdateChase. It starts at 2, any record in state
            // 2 makes it 3, and only while it is still 2 can a short line make it 1.
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            int UserId = Convert.ToInt32(Session["UserId"]);
            string Name = Convert.ToString(Session["Name"]);

            CG_ChaseData CG_ChaseData = new CG_ChaseData();
            int BState = 2;
            string Log = "";
            if (list != null)
            {
                foreach (CG_ChaseInStore md in list)
                {
                    md.ChaseId = ChaseId;
                    // Records without a positive Id are new and get the current time, while
                    // existing ones keep their InDate. Every record is stamped with the session
                    // user.
                    if (md.Id == null || md.Id <= 0)
                    {
                        md.InDate = DateTime.Now;

                    }
                    md.InUserId = UserId;
                    CG_ChaseData.SaveChaseInStore(md);
                    // States 1 and 3 both add stock when AddNum is positive, passing the detail,
                    // store, quantity and price. Such records must carry AddNum, and StoreId and
                    // Price when they add stock. State 2 marks an exception and sets BState to 3.
                    if (md.State == 1)
                    {
                        if (md.AddNum.Value > 0)
                        {
                            CG_ChaseData.UpdateGoodsNum(md.GoodsDetailId.Value, md.StoreId.Value, md.AddNum.Value, md.Price.Value);
                        }
                    }
                    else if (md.State == 3)
                    {
                        //差异入库需要更新采购单
                        if (md.AddNum.Value > 0)
                        {
                            CG_ChaseData.UpdateGoodsNum(md.GoodsDetailId.Value, md.StoreId.Value, md.AddNum.Value, md.Price.Value);
                        }

                    }
                    else if (md.State == 2)
                    {
                        //异常
                        BState = 3;

                    }

                    // The log text lists each record's Id, DetailId, StoreId and AddNum one after
                    // another, with no separator between records.
                    Log = Log + "Id:" + md.Id.ToString() + "DetailId：" + md.GoodsDetailId.ToString() + "StoreId：" + md.StoreId + "AddNum:" + md.AddNum.ToString();
                }


            }

            if (list1 != null)
            {
                foreach (HW_GoodsSPDetail gs in list1)
                {

                    // A line bought 10 and received 7 drops BState from 2 to 1. Once BState is 3
                    // from an exception, short lines leave it at 3. Lines with a null count never
                    // change it, and every line is saved either way.
                    if (gs.BuyNum > gs.InGoodsNum && gs.BuyNum != null && gs.InGoodsNum != null && BState == 2)
                    {
                        BState = 1;
                    }
                    CG_ChaseData.SaveInchaseGoods(gs);
                }
            }
            
            //删除数据。针对修改
            if (list2 != null)
            {
                foreach (CG_ChaseInStore md in list2)
                {
                    if (md.Id != null && md.Id > 0)
                    {

                        CG_ChaseData.DeleteChaseInStore(md.Id.Value);
                    }
                }
            }
            
            //修改状态
            CG_ChaseData.UpdateChase(ChaseId, ErrorInfo, State, BState);
            // The order's in-transit counts go through UpdateErrorInGoodsNum only when the
            // requested State is 3 and an exception was seen, after the state update.
            if (State == 3 && BState == 3)
            {
                //差异入库，未入库和异常的在途数要还原
                CG_ChaseData.UpdateErrorInGoodsNum(ChaseId);
            }
            // The log entry is the order id followed by the per-record text.
            Pages.SaveLog(UserId, "采购入库", ChaseId.ToString() + Log, ChaseId);

            return 0;

        }

        [WebMethod(EnableSession = true)]
        public int SaveChaseInStoreError(int ChaseId, string ErrorInfo, int DetailId, int ErrorNum)
        {
            // Records one exception for a line of the order: ErrorNum units with ErrorInfo as
            // description, state 2, store 0 and IsCG 0, stamped with the session user and the
            // current time. No stock or order state changes here, and the result is 0.
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            int UserId = Convert.ToInt32(Session["UserId"]);
            string Name = Convert.ToString(Session["Name"]);

            CG_ChaseData CG_ChaseData = new CG_ChaseData();

             CG_ChaseInStore md = new CG_ChaseInStore();

            md.GoodsNum = ErrorNum;
            md.GoodsDetailId = DetailId;
            md.ErrorDesc = ErrorInfo;
            
            md.ChaseId = ChaseId;
            md.InDate = DateTime.Now;
            
            md.InUserId = UserId;
            md.State = 2;
            md.StoreId = 0;
            md.IsCG = 0;

            CG_ChaseData.SaveChaseInStoreForTM(md);

            return 0;
        }

        [WebMethod(EnableSession = true)]
        public void DeleteChaseErrorTM(int ChaseId,int DetailId)
        {
            Pages.Login(Session);
            CG_ChaseData CG_ChaseData = new CG_ChaseData();
            CG_ChaseInStore md = new CG_ChaseInStore();

            // Passes ChaseId and DetailId to DeleteChaseErrorTM, which removes that line's
            // exception records.
            CG_ChaseData.DeleteChaseErrorTM(ChaseId, DetailId);
        }



        [WebMethod(EnableSession = true)]
        public int SaveChaseInStoreNew(int ChaseId, string ErrorInfo, int State, List<CG_ChaseInStore> list, List<HW_GoodsSPDetail> list1, List<CG_ChaseInStore> list2)
        {
            // Runs the same four receipt steps and BState rules as SaveChaseInStore, except that
            // each scan record is stored with SaveChaseInStoreNew.
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            int UserId = Convert.ToInt32(Session["UserId"]);
            string Name = Convert.ToString(Session["Name"]);

            CG_ChaseData CG_ChaseData = new CG_ChaseData();
            int BState = 2;
            string Log = "";
            if (list != null)
            {
                foreach (CG_ChaseInStore md in list)
                {
                    md.ChaseId = ChaseId;
                    if (md.Id == null || md.Id <= 0)
                    {
                        md.InDate = DateTime.Now;

                    }
                    md.InUserId = UserId;
                    CG_ChaseData.SaveChaseInStoreNew(md);
                    if (md.State == 1)
                    {
                        if (md.AddNum.Value > 0)
                        {
                            CG_ChaseData.UpdateGoodsNum(md.GoodsDetailId.Value, md.StoreId.Value, md.AddNum.Value, md.Price.Value);
                        }
                    }
                    else if (md.State == 3)
                    {
                        //差异入库需要更新采购单
                        if (md.AddNum.Value > 0)
                        {
                            CG_ChaseData.UpdateGoodsNum(md.GoodsDetailId.Value, md.StoreId.Value, md.AddNum.Value, md.Price.Value);
                        }

                    }
                    else if (md.State == 2)
                    {
                        //异常
                        BState = 3;

                    }

                    Log = Log + "Id:" + md.Id.ToString() + "DetailId：" + md.GoodsDetailId.ToString() + "StoreId：" + md.StoreId + "AddNum:" + md.AddNum.ToString();
                }


            }

            if (list1 != null)
            {
                foreach (HW_GoodsSPDetail gs in list1)
                {

                    if (gs.BuyNum > gs.InGoodsNum && gs.BuyNum != null && gs.InGoodsNum != null && BState == 2)
                    {
                        BState = 1;
                    }
                    CG_ChaseData.SaveInchaseGoods(gs);
                }
            }

            //删除数据。针对修改
            if (list2 != null)
            {
                foreach (CG_ChaseInStore md in list2)
                {
                    if (md.Id != null && md.Id > 0)
                    {

                        CG_ChaseData.DeleteChaseInStore(md.Id.Value);
                    }
                }
            }

            //修改状态
            CG_ChaseData.UpdateChase(ChaseId, ErrorInfo, State, BState);
            if (State == 3 && BState == 3)
            {
                //差异入库，未入库和异常的在途数要还原
                CG_ChaseData.UpdateErrorInGoodsNum(ChaseId);
            }
            Pages.SaveLog(UserId, "采购入库", ChaseId.ToString() + Log, ChaseId);

            return 0;

        }

        [WebMethod(EnableSession = true)]
        public void SaveChaseCheck(int ChaseId, int IsCheck)
        {
            Pages.Login(Session);
            // Stores the IsCheck value on the order.
            CG_ChaseData CG_ChaseData = new CG_ChaseData();
            
            //修改状态
            CG_ChaseData.UpdateChaseCheck(ChaseId, IsCheck);
            

        }




        /// <summary>
        /// 供应商备货入库
        /// </summary>
        [WebMethod(EnableSession = true)]
        public int SaveChaseInStoreForTM(int ChaseId, int PostionId, int IsGC, List<CG_ChaseInStore> list, int IsZJ,int IsDH)
        {
            // Receives supplier stock into an order. Each record is saved, and any with a positive
            // AddNum updates the goods counts and adds a receipt line. UpdateGoodsNumForTM gets
            // AddNum as its second argument and the stock amount as its third, which IsGC 1 sets
            // to 0. With AddNum 5 the call gets 5 and 5, or 5 and 0 when IsGC is 1.
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            int UserId = Convert.ToInt32(Session["UserId"]);
            string Name = Convert.ToString(Session["Name"]);

            CG_ChaseData CG_ChaseData = new CG_ChaseData();


            //初始化扫描状态为正常
            int BState = 2;
            string Log = "";

            if (list != null)
            {
                foreach (CG_ChaseInStore md in list)
                {
                    md.ChaseId = ChaseId;
                    if (md.Id == null || md.Id <= 0)
                    {
                        md.InDate = DateTime.Now;
                    }
                    md.InUserId = UserId;

                    CG_ChaseData.SaveChaseInStoreNewForTM(md);

                    //有入库数大于0的需要更改库存和增加明细入库表

                    if (md.AddNum > 0)
                    {

                        // The log gains one DetailId and count for each received record.
                        Log = Log + md.GoodsDetailId + "入库：" + md.AddNum.ToString() + "个；";
                        int num = md.AddNum.Value;

                        

                        if (IsGC == 1)
                        {
                            //工厂不修改库存
                            num = 0;
                        }
                        CG_ChaseData.UpdateGoodsNumForTM(md.GoodsDetailId.Value, md.AddNum.Value, num, 0);
                        CG_ChaseData.SaveInchaseGoodsForTM(ChaseId, md.GoodsDetailId.Value, md.AddNum.Value, md.ErrorDesc);
                    }
                }

            }

            //处理状态为待入库，已入库
            if (IsDH == 1)
            {
                // IsDH is reused as the state handed to UpdateChaseForTM: 1 becomes 3 and any
                // other value becomes 2. PostionId, the value 2 and IsZJ go with it.
                IsDH = 3;
            }
            else
            {
                IsDH = 2;
            }
            //更改采购批次状态 
            CG_ChaseData.UpdateChaseForTM(ChaseId, IsDH, PostionId, 2, IsZJ);


            //已到货才更新到货件数
            if (IsDH == 1 && IsGC==0)
            {
                
                CG_ChaseData.UpdateGoodsInNum(ChaseId);
            }

            // The log entry is the order id followed by the per-record text.
            Pages.SaveLog(UserId, "采购入库", ChaseId.ToString() + Log, ChaseId);

            return 0;

        }




        /// <summary>
        /// 快递直接入库
        /// </summary>
        [WebMethod(EnableSession = true)]
        public int ChaseInStore(int ChaseId)
        {
            // Marks the whole order as received in one step when IsChaseInStore reports 0, logs it
            // and returns 0. Any other report returns 1 and changes nothing.
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            int UserId = Convert.ToInt32(Session["UserId"]);


            CG_ChaseData CG_ChaseData = new CG_ChaseData();
            if (CG_ChaseData.IsChaseInStore(ChaseId) == 0)
            {
                CG_ChaseData.UpdateChaseInStore(ChaseId, UserId,CompanyId);
                Pages.SaveLog(UserId, "采购直接入库", ChaseId.ToString() + "采购直接入库", ChaseId);
            }
            else
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// 快递直接入库
        /// </summary>
        [WebMethod(EnableSession = true)]
        public int ChaseInStoreNew(int ChaseId)
        {
            // Uses the same guard and result codes as ChaseInStore. Before the order is marked,
            // each line is written through UpdateGoodsInDetailNew as a receipt detail with its
            // full quantity and price, the session user and the current time.
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            int UserId = Convert.ToInt32(Session["UserId"]);


            CG_ChaseData CG_ChaseData = new CG_ChaseData();
            if (CG_ChaseData.IsChaseInStore(ChaseId) == 0)
            {

                //增加在库总数

                List<CG_PurchaseGoods> mlist = CG_ChaseData.GetPurchaseGoodsDeatil(ChaseId);
                if (mlist != null)
                {
                    foreach (CG_PurchaseGoods md in mlist)
                    {
                        //保存入库详情
                        HW_GoodsInList gs = new HW_GoodsInList();
                        gs.DetailId = md.GoodsDetailId;
                        gs.ChaseId = ChaseId;
                        gs.GoodsNum = md.GoodsNum;
                        gs.Price = md.GoodsPrice;
                        gs.InUserId = UserId;
                        gs.InDate = DateTime.Now;
                        CG_ChaseData.UpdateGoodsInDetailNew(gs, CompanyId);
                    }
                }


                CG_ChaseData.UpdateChaseInStoreNew(ChaseId, UserId, CompanyId);
                Pages.SaveLog(UserId, "采购直接入库", ChaseId.ToString() + "采购直接入库", ChaseId);
            }
            else
            {
                return 1;
            }
            return 0;
        }


        /// <summary>
        /// 扫描删除
        /// </summary>

         [WebMethod(EnableSession = true)]
        public void DeleteChaseInStore(int Id)
        {
            // Deletes one scan record by its id.
            Pages.Login(Session);
            CG_ChaseData CG_ChaseData = new CG_ChaseData();
            
            CG_ChaseData.DeleteChaseInStore(Id);
            

        }
        #endregion

        #region 导出
        //采购备货表
        [WebMethod(EnableSession = true)]
        public string ExcelCGTable(int ChaseId, string Code, string BuyDate, string DoneDate)
        {

            // Builds a six-column sheet for one order. It starts with a header row holding the
            // order number and dates passed in, then a section caption row, then a row of column
            // titles. One row per line follows with name, SKU, description, price, quantity and
            // location. The first three rows are inserted at 0, 1 and 2 of the empty table, so the
            // appended lines follow them. A null price, quantity or location leaves that cell
            // empty.
            CG_ChaseData CG_ChaseData = new CG_ChaseData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);

            List<HW_ChaseGoods> mlist = CG_ChaseData.GetPurchaseGoodsTable(ChaseId);


            DataTable dl = new DataTable();//定义一张表
            dl.Columns.Add("c1", Type.GetType("System.String"));

            dl.Columns.Add("c2", Type.GetType("System.String"));

            dl.Columns.Add("c3", Type.GetType("System.String"));


            dl.Columns.Add("c4", Type.GetType("System.String"));

            dl.Columns.Add("c5", Type.GetType("System.String"));
            dl.Columns.Add("c6", Type.GetType("System.String"));



            DataRow dataRow = dl.NewRow();
            dataRow["c1"] = "采购单号：";
            dataRow["c2"] = Code;
            dataRow["c3"] = "采购日期：";
            dataRow["c4"] = BuyDate;
            dataRow["c5"] = "预计到货日期：";
            dataRow["c6"] = DoneDate;
            dl.Rows.InsertAt(dataRow, 0);



            DataRow dataRow1 = dl.NewRow();
            dataRow1["c1"] = "采购货物";

            dl.Rows.InsertAt(dataRow1, 1);

            DataRow dataRow2 = dl.NewRow();
            dataRow2["c1"] = "货物名称";
            dataRow2["c2"] = "货物SKU";
            dataRow2["c3"] = "货物SKU描述";
            dataRow2["c4"] = "货物采购价格";
            dataRow2["c5"] = "货物采购数量";
            dataRow2["c6"] = "货物库位";
            dl.Rows.InsertAt(dataRow2, 2);


            if (mlist != null)
            {
                foreach (HW_ChaseGoods md in mlist)
                {
                    dataRow = dl.NewRow();
                    dataRow["c1"] = md.GoodsName;
                    dataRow["c2"] = md.SKU1;
                    dataRow["c3"] = md.TypeDesc;
                    if (md.GoodsPrice != null)
                    {
                        dataRow["c4"] = md.GoodsPrice.ToString();
                    }
                    if (md.GoodsNum != null)
                    {
                        dataRow["c5"] = md.GoodsNum.ToString();
                    }

                    if (md.PostionDesc != null)
                    {
                        dataRow["c6"] = md.PostionDesc.ToString();
                    }
                    dl.Rows.Add(dataRow);

                }
            }

            // The column captions are empty because the titles are already a data row. The string
            // Export returns goes back to the caller.
            TableColumnCollection tc = new TableColumnCollection();

            tc.Add("c1", "", DbType.String, "");
            tc.Add("c2", "", DbType.String, "");
            tc.Add("c3", "", DbType.String, "");
            tc.Add("c4", "", DbType.String, "");
            tc.Add("c5", "", DbType.String, "");
            tc.Add("c6", "", DbType.String, "");

            MicrosoftExcel me = new MicrosoftExcel();
            return me.Export(dl, tc);

        }

        //采购表
        [WebMethod(EnableSession = true)]
        public string ExcelChaseData()
        {

            // Exports the company's goods to buy. The data layer returns a DataTable, and each
            // entry below pairs one of its column names with a caption, all typed as text.
            CG_ChaseData CG_ChaseData = new CG_ChaseData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);

            DataTable mlist = CG_ChaseData.GetNeedBuyGoodsList(CompanyId);

            TableColumnCollection tc = new TableColumnCollection();

            tc.Add("GoodsCode", "货物编号", DbType.String, "");
            tc.Add("GoodsName", "货物名称", DbType.String, "");
            tc.Add("SupplierId", "供应商", DbType.String, "");
            tc.Add("SKU1", "SKU", DbType.String, "");
            tc.Add("TypeDesc", "描述", DbType.String, "");
            tc.Add("GoodsNum", "当前库存", DbType.String, "");
            tc.Add("GoodsPlanNum", "订单需求", DbType.String, "");
            tc.Add("GoodsInNum", "采购在途", DbType.String, "");
            tc.Add("LeftNum", "剩余参考", DbType.String, "");

            MicrosoftExcel me = new MicrosoftExcel();
            return me.Export(mlist, tc);

        }
        #endregion

        #region 导入操作
        /// <summary>
        /// 导入阿里订单匹配物流信息
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string ImportAliPost(string FileName)
        {
            // Imports shipment tracking from a CSV file and attaches it to orders. FileName is
            // relative to the application's base directory, and a message is returned unless it
            // resolves inside that directory and exists. The three required columns are checked
            // before any row is read. Any exception after that becomes the returned message.
            Pages.Login(Session);

            if (string.IsNullOrEmpty(FileName))
            { return "要导入的文件路径不能为空"; }

            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            string path = baseDir + FileName;
            if (!IsUnderDirectory(path, baseDir) || !File.Exists(path))
            { return "要导入的文件路径不存在"; }

            try
            {
                MicrosoftExcel excel = new MicrosoftExcel();
                DataTable dt = excel.GetdataFromCVS2(path);

                #region 进行验证
                string msg = "";
                if (!dt.Columns.Contains("订单号")) { msg = msg + "导入模板的 订单号 列不存在"; }
                if (!dt.Columns.Contains("运单号")) { msg = msg + "导入模板的 运单号 列不存在"; }
                if (!dt.Columns.Contains("物流信息")) { msg = msg + "导入模板的 物流信息 列不存在"; }

                if (!string.IsNullOrEmpty(msg))
                {
                    return msg + ";请导入格式不正确";
                }
                #endregion

                CG_ChaseData ds = new CG_ChaseData();
                int UserId = Convert.ToInt32(Session["UserId"]);

                int n = 0;

                System.Web.Script.Serialization.JavaScriptSerializer jsSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                for (int i = 0; i < dt.Rows.Count; i++)
                {


                    // Each cell is trimmed of spaces and then of double quotes, so a cell holding
                    // "A1" with spaces around it becomes A1. A row missing any of the three values
                    // is skipped and not counted.
                    string order = dt.Rows[i]["订单号"].ToString().Trim().Trim('"');
                    string number = dt.Rows[i]["运单号"].ToString().Trim().Trim('"');
                    string info = dt.Rows[i]["物流信息"].ToString().Trim().Trim('"');


                    if (order == "" || number == "" || info == "")
                    {
                        continue;
                    }



                    CG_PostInfo md = null;
                    try
                    {
                        // Tracking info is a JSON object. A row whose JSON cannot be parsed leaves
                        // the object null and is skipped without an error.
                        md = jsSerializer.Deserialize<CG_PostInfo>(info);
                    }
                    catch { }

                    if (md != null)
                    {

                        string postinfo = "";
                        // Each detail entry becomes [time]info followed by <br/>. Without entries,
                        // failureText is used when it is not an empty string, and otherwise the
                        // text stays empty.
                        if (md.detail != null && md.detail.Count > 0)
                        {
                            foreach (CG_PostInfoDetail mdetail in md.detail)
                            {


                                postinfo = postinfo + "[" + mdetail.time + "]" + mdetail.info + "<br/>";
                            }
                        }
                        else
                        {
                            if (md.failureText != "")
                            {

                                postinfo = md.failureText;
                            }
                        }


                        // The prefix tested by StartsWith is cut from the order number, so that
                        // prefix followed by 12345 is saved under 12345.
                        if (order.StartsWith("Ali"))
                        {
                            order = order.Substring(3);
                        }
                        // A row counts as imported only when SaveChasePost returns a positive
                        // value, and the returned message reports that count.
                        int result = ds.SaveChasePost(order, number, postinfo);

                        if (result > 0)
                        {
                            n++;
                        }
                    }

                }

                if (msg == "")
                {
                    msg = "数据导入并对应成功有【" + n + "条】;";
                }
                else
                {
                    msg = "数据导入成功【" + n + "条】;" + msg;
                }

                return msg;
            }
            catch (Exception ecx)
            {
                return "文件导入失败！请确定模板格式是否正确，或者重新下载模板，填写数据，重新导入！！！" + ecx.Message;
            }

        }

        private static bool IsUnderDirectory(string path, string baseDir)
        {
            try
            {
                string fullPath = Path.GetFullPath(path);
                string root = Path.GetFullPath(baseDir);
                if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    root += Path.DirectorySeparatorChar;
                }
                return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region "采购分配"

        /// <summary>
        /// 分页查询采购分配
        /// </summary>
        [WebMethod(Description = "分页查询采购分配", EnableSession = true)]
        public JsonModel<List<CG_GoodsMate>> GetListCG_GoodsMate(string SupplierName, string Goods, string Buyer, int PageIndex, int PageSize)
        {
            // Pages buyer assignments for the company, highest id first. SupplierName and Buyer
            // are partial matches, and Goods matches either GoodsCode or GoodsOldCode.
            Pages.Login(Session);
            CG_ChaseData CG_ChaseData = new CG_ChaseData();


            RefParameterCollection c = new RefParameterCollection();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            string Sort = "Id desc";
            c.Add("a.CompanyId", "=", CompanyId, DbType.Int32);

            if (SupplierName != "")
            {
                c.Add("d.SupplierName", "like", SupplierName, DbType.String);
            }
            if (Goods != "")
            {
                c.Add("(b.GoodsCode", "like", Goods, DbType.String);
                c.Add("b.GoodsOldCode", "like", Goods, "or",")", DbType.String);
            }
            if (Buyer != "")
            {
                c.Add("c.Name", "like", Buyer, DbType.String);
            }
            JsonModel<List<CG_GoodsMate>> jm = new JsonModel<List<CG_GoodsMate>>();
            int RowCount = 0;
            jm.DataSource = CG_ChaseData.GetListCG_GoodsMate(c, PageIndex, PageSize, Sort, out RowCount);
            jm.RowCount = RowCount;

            return jm;
        }

        /// <summary>
        /// 自动计算采购分配
        /// </summary>
        [WebMethod(Description = "计算采购分配", EnableSession = true)]
        public string BuyGoodsMate()
        {
            // Calls BuyGoodsMate with the goods and supplier ids of each pair GetNoMateList
            // reports for the company. Both ids must be set on every entry. The same text is
            // returned whether or not there was anything to do.
            Pages.Login(Session);
            CG_ChaseData CG_ChaseData = new CG_ChaseData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);

            List<CG_GoodsNoMate> mlist = CG_ChaseData.GetNoMateList(CompanyId);

            if (mlist != null)
            {
                foreach (CG_GoodsNoMate md in mlist)
                {

                    CG_ChaseData.BuyGoodsMate(CompanyId, md.GoodsId.Value, md.Supplier.Value);
                }
            }

            return "完成";


        }



        #endregion


        #region "采购计划"

        /// <summary>
        /// 计算采购时间
        /// </summary>
        [WebMethod(Description = "计算采购时间", EnableSession = true)]
        public string OrderBuyDate()
        {
            // Updates sales order buy dates using two lists: order lines still to check, and
            // per-detail in-transit amounts with LeftNum still free. It makes three passes over
            // them. Nothing happens unless both lists are non-null.
            Pages.Login(Session);
            CG_ChaseData CG_ChaseData = new CG_ChaseData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);

            //获取需计算的销售单货物
            List<CG_GoodsNoBuyDate> mlist = CG_ChaseData.GetChaseGoodsNoBuyDate(CompanyId);

            //获取采购在途的明细
            List<CG_GoodsNoBuyDateNum> mlist1 = CG_ChaseData.GetChaseGoodsNoBuyDateNum(CompanyId);

            if (mlist != null && mlist1 != null)
            {



                int OrderId = 0;
                int IsBuy = 1;
                // The first pass relies on lines of one order being consecutive. If the previous
                // line of the same order found coverage, the line is marked covered without using
                // stock. Otherwise the first in-transit entry for its detail with LeftNum above 0
                // is charged the line's quantity, and the line gets IsBuy 0. LeftNum can drop
                // below 0: 1 left and a line of 3 leave -2, and that entry is skipped after that.
                foreach (CG_GoodsNoBuyDate md in mlist)
                {

                    if (OrderId == md.OrderId.Value && IsBuy == 0)
                    {
                        md.IsBuy = IsBuy;
                    }
                    else
                    {
                        CG_GoodsNoBuyDateNum m = mlist1.Find(delegate(CG_GoodsNoBuyDateNum n) { return n.DetailId == md.DetailId && n.LeftNum > 0; });
                        if (m != null)
                        {
                            m.LeftNum = m.LeftNum - md.GoodsNum;
                            //已采购
                            md.IsBuy = 0;
                            IsBuy = 0;
                        }
                        else
                        {
                            IsBuy = 1;
                        }
                        OrderId = md.OrderId.Value;
                    }
                }

                // Second pass: each line still marked IsBuy 1 sets its order's buy date, and a
                // null IsBuy is left alone.
                foreach (CG_GoodsNoBuyDate md in mlist)
                {
                    if (md.IsBuy == 1)
                    {
                        CG_ChaseData.UpdateOrderBuyDate(md.OrderId.Value);
                    }
                }

                // Third pass: each in-transit entry with stock still free cancels the buy dates of
                // lines from GetChaseGoodsCancelBuyDate, charging each line's quantity until
                // LeftNum is 0 or less. With LeftNum 3 and lines of 2, 2 and 1, the first two are
                // cancelled (3 to 1 to -1) and the loop stops before the third.
                foreach (CG_GoodsNoBuyDateNum md in mlist1)
                {
                    if (md.LeftNum.Value > 0)
                    {
                        List<CG_GoodsNoBuyDate> plist = CG_ChaseData.GetChaseGoodsCancelBuyDate(md.DetailId.Value);

                        if (plist != null)
                        {
                            foreach (CG_GoodsNoBuyDate p in plist)
                            {
                                if (md.LeftNum <= 0)
                                {
                                    break;
                                }
                                md.LeftNum = md.LeftNum - p.GoodsNum;
                                CG_ChaseData.CancelOrderBuyDate(p.OrderId.Value);
                            }
                        }
                    }
                }
            }

            // The same text is returned in every case.
            return "完成";


        }
        #endregion
        
    #endregion
    }
}
