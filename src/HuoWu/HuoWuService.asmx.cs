/*
 * Serves a goods and warehouse back office as an ASP.NET ASMX web service whose methods script
 * callers reach with the session enabled; most methods take the company id from the session and
 * scope their queries or saves to it. Each call builds its own HuoWuData or BaseService helper, so
 * no state is shared between calls except the session values CompanyId, UserId and Name. The
 * methods cover category trees, goods with their detail rows, storage positions, buy links and
 * shop bindings, stock-in and stock-out records, Excel import and export, property lists, and
 * competitor comparison. Saves follow a parent-first order: a header is written to obtain its id,
 * and that id is then stamped on every child row before the children are written.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using NetLibrary;
using NetLibrary.Data;
using TradeData;
using TradeModel;
using System.Data.SqlClient;
using System.Web.Script.Serialization;
using NetLibrary.ReportPrint;

namespace TradeManage.HuoWu
{
    /// <summary>
    /// HuoWuService 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Script.Services.ScriptService]
    public class HuoWuService : System.Web.Services.WebService
    {
        /// <summary>
        /// Returns a fixed string and never reads the session or the data layer.
        /// </summary>
        [WebMethod]
        public string HelloWorld()
        {
            return "Hello World";
        }

        #region 货物管理

        /// <summary>
        /// Returns one page of active goods for the session's company, filtered by the optional
        /// arguments. The row total comes back in RowCount for the pager. When IsHW is 1, each
        /// goods on the page also gets its detail rows attached.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public JsonModel<List<HW_Goods>> GetGoodsInfoList(int SortId, int TypeCode, string Name, string Supplier, int SNum, int ENum, decimal SPrice, decimal EPrice, int IsQH,int IsHW, int IsKC, int PageIndex, int PageSize, string Sort)
        {
            HuoWuData hwData = new HuoWuData();
            // Convert.ToInt32 turns a missing session value (null) into 0, so without a login the
            // query runs for company 0 instead of failing.
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);

			#region 封装条件
			// Each added entry becomes one condition of the generated filter, given as field text,
			// operator, value and type. Company and State=1 are always present, and the other
			// entries appear only when their argument is set.
			RefParameterCollection parameters = new RefParameterCollection();
			parameters.Add("CompanyId", "=", CompanyId, System.Data.DbType.Int32);

			if (SortId > 0)
				parameters.Add("SortId", "=", SortId, System.Data.DbType.Int32);

            parameters.Add("State", "=", 1, System.Data.DbType.Int32);

			// Supplier filters by supplier name with a like match, and an empty string adds no
			// condition.
			if (Supplier != "")
				parameters.Add("SupplierName", "like", Supplier, System.Data.DbType.String);

            // TypeCode chooses which column Name is matched against: 1 is the goods name, 2 the
            // goods code and 3 the old code. Code 4 is handled below as a SKU search. With any
            // other code, Name is ignored.
            if (Name != "")
            {
                if (TypeCode == 1)
                    parameters.Add("GoodsName", "like", Name, System.Data.DbType.String);
                if (TypeCode == 2)
                    parameters.Add("GoodsCode", "like", Name, System.Data.DbType.String);
                if (TypeCode == 3)
                    parameters.Add("GoodsOldCode", "like", Name, System.Data.DbType.String);
            }

            // A SKU search is not a column condition. It goes to the data call as a separate
            // argument, and an empty skuname means no SKU filtering.
            string skuname = "";
            if (Name != "" && TypeCode == 4)
                skuname = Name;

			// The field text here is an SQL function call on a.GoodsId, so the stock bound is
			// computed per row. Zero turns a bound off; for example, SNum=5 with ENum=0 keeps only
			// goods with at least 5 in stock.
			if (SNum>0)
				parameters.Add("dbo.GetGoodsNum(a.GoodsId)", ">=", SNum, System.Data.DbType.Int32);

			if (ENum>0)
                parameters.Add("dbo.GetGoodsNum(a.GoodsId)", "<=", ENum, System.Data.DbType.Int32);

			// Price bounds work the same way: SPrice=10 with EPrice=0 gives NowPrice >= 10 and no
			// upper limit.
			if (SPrice>0)
				parameters.Add("NowPrice", ">=", SPrice, System.Data.DbType.Decimal);

			if (EPrice>0)
				parameters.Add("NowPrice", "<=", EPrice, System.Data.DbType.Decimal);

            // IsQH=1 limits the list to goods flagged NoGoods = 1. Any other value adds no
            // condition.
            if (IsQH == 1)
                parameters.Add("NoGoods", "=", 1, System.Data.DbType.Int32);

			#endregion

			var json = new JsonModel<List<HW_Goods>>();
			int rowCount = 0;
        
			// rowCount is filled through the out parameter with the total number of matches, not
			// the size of this page, and is copied into RowCount.
			json.DataSource = hwData.GetListHW_GoodsInfoNew(CompanyId, skuname, IsKC, parameters, PageIndex, PageSize, Sort, out rowCount);
			json.RowCount = rowCount;

            // The extra detail lookup runs only when IsHW is 1 and the page returned a list.
            if (IsHW == 1 && json.DataSource != null)
            {
                // Builds a comma list of the page's goods ids; for example, ids 12 and 15 give
                // "12,15,", which is trimmed to "12,15" before the call.
                string ids = "";
                foreach (HW_Goods md in json.DataSource)
                {
                    ids += md.GoodsId.ToString() + ",";
                }
                if (ids != "")
                {
                    // All details for the page come back in one call, and the loop below splits
                    // them by GoodsId. This avoids a query per goods.
                    List<HW_GoodsDetail> list1 = hwData.GetGoodsDetailList(ids.Trim(new char[] { ',' }));
                    if (list1 != null)
                    {
                        foreach (HW_Goods md in json.DataSource)
                        {
                            // FindAll returns an empty list when a goods has no details, so that
                            // goods gets an empty GoodsList rather than null.
                            List<HW_GoodsDetail> list2 = list1.FindAll(n => n.GoodsId == md.GoodsId);
                            if (list2 != null)
                            {
                                md.GoodsList = list2;
                            }
                        }
                    }
                }
            }

			return json;
        }

        [WebMethod(EnableSession = true)]
        public JsonModel<List<HW_Goods>> GetGoodsInfoListForTM(int SortId, int TypeCode, string Name, string Supplier, int SNum, int ENum, decimal SPrice, decimal EPrice, int IsQH, int IsHW, int IsKC, int PageIndex, int PageSize, string Sort)
        {
            // Variant of GetGoodsInfoList with three differences: the supplier condition targets
            // SupplierId, the stock bounds use the stored GoodsNum column, and the data call is
            // the ForTM query. Paging and detail attachment work the same way.
            HuoWuData hwData = new HuoWuData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);

            #region 封装条件
            RefParameterCollection parameters = new RefParameterCollection();
            parameters.Add("CompanyId", "=", CompanyId, System.Data.DbType.Int32);

            if (SortId > 0)
                parameters.Add("SortId", "=", SortId, System.Data.DbType.Int32);

            parameters.Add("State", "=", 1, System.Data.DbType.Int32);

            // The supplier text is matched with like against the SupplierId field, not against
            // SupplierName as in the non-TM list.
            if (Supplier != "")
                parameters.Add("SupplierId", "like", Supplier, System.Data.DbType.String );

            if (Name != "")
            {
                if (TypeCode == 1)
                    parameters.Add("GoodsName", "like", Name, System.Data.DbType.String);
                if (TypeCode == 2)
                    parameters.Add("GoodsCode", "like", Name, System.Data.DbType.String);
                if (TypeCode == 3)
                    parameters.Add("GoodsOldCode", "like", Name, System.Data.DbType.String);
            }

            string skuname = "";
            if (Name != "" && TypeCode == 4)
                skuname = Name;

            // The bounds compare the stored GoodsNum column directly instead of calling the
            // per-row function used in GetGoodsInfoList.
            if (SNum > 0)
                parameters.Add("GoodsNum", ">=", SNum, System.Data.DbType.Int32);

            if (ENum > 0)
                parameters.Add("GoodsNum", "<=", ENum, System.Data.DbType.Int32);

            if (SPrice > 0)
                parameters.Add("NowPrice", ">=", SPrice, System.Data.DbType.Decimal);

            if (EPrice > 0)
                parameters.Add("NowPrice", "<=", EPrice, System.Data.DbType.Decimal);

            if (IsQH == 1)
                parameters.Add("NoGoods", "=", 1, System.Data.DbType.Int32);

            #endregion

            var json = new JsonModel<List<HW_Goods>>();
            int rowCount = 0;

            // The same parameters, SKU text, stock flag and paging values go to the ForTM query,
            // which also reports the total row count.
            json.DataSource = hwData.GetListHW_GoodsInfoNewForTM(CompanyId, skuname, IsKC, parameters, PageIndex, PageSize, Sort, out rowCount);
            json.RowCount = rowCount;

            // Attaches detail rows in the same way as GetGoodsInfoList: one bulk lookup by the
            // joined ids, then FindAll per goods.
            if (IsHW == 1 && json.DataSource != null)
            {
                string ids = "";
                foreach (HW_Goods md in json.DataSource)
                {
                    ids += md.GoodsId.ToString() + ",";
                }
                if (ids != "")
                {
                    List<HW_GoodsDetail> list1 = hwData.GetGoodsDetailList(ids.Trim(new char[] { ',' }));
                    if (list1 != null)
                    {
                        foreach (HW_Goods md in json.DataSource)
                        {
                            List<HW_GoodsDetail> list2 = list1.FindAll(n => n.GoodsId == md.GoodsId);
                            if (list2 != null)
                            {
                                md.GoodsList = list2;
                            }
                        }
                    }
                }
            }

            return json;
        }


        #region 货物分类
        /// <summary>
        /// Returns the session company's full category list from the data layer as one unpaged
        /// list.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public List<HW_GoodsSortModel> GetGoodsSortList()
        {
            Pages.Login(Session);
            HuoWuData hwData = new HuoWuData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            List<HW_GoodsSortModel> list = hwData.GetGoodsSort(CompanyId);
            return list;
        }

        /// <summary>
        /// Saves a category and returns 0 on success or -1 when the derived English code already
        /// exists in the company, in which case nothing is written. For a child category it first
        /// copies layer, code chain and parent sort number from the parent record.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public int SaveGoodsSort(HW_GoodsSortModel model)
        {
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);

            HuoWuData hwData = new HuoWuData();
            model.CompanyId = CompanyId;

            // Parent data is derived only for a positive ParentId. A null or zero parent leaves
            // Layer, ParentCode, EnglishCode and ParentSort exactly as the caller sent them.
            if (model.ParentId != null)
            {
                if (model.ParentId > 0)
                {
                    // SortCode is upper-cased first because it becomes the child's EnglishCode,
                    // which the duplicate check below compares.
                    model.SortCode = model.SortCode.ToUpper();
                    //有父编码
                    HW_GoodsSortModel psorcmodl = hwData.GetSortModelModel(model.ParentId.Value);
                    if (psorcmodl != null)
                    {
                        // The child sits one layer below its parent; a parent with Layer 2 gives
                        // 3. A parent with a null Layer gives a child with a null Layer.
                        model.Layer = psorcmodl.Layer == null ? (int?)null : psorcmodl.Layer + 1;
                        // The parent's own code goes in front of the parent's chain. For example,
                        // a parent with EnglishCode "B" and ParentCode "A" gives the child
                        // ParentCode "BA".
                        model.ParentCode = psorcmodl.EnglishCode + psorcmodl.ParentCode;
                        model.EnglishCode = model.SortCode;
                        model.ParentSort = psorcmodl.SortNo;
                    }
                }
            }
            // A null ParentId is passed to the duplicate check as 0.
            int ParentId = 0;
            if (model.ParentId.HasValue)
            {
                ParentId = model.ParentId.Value;
            }
            // The duplicate check takes SortId.Value, so a model without SortId throws here.
            // Returning -1 at this point means the save below never runs.
            if (hwData.IsGoodsEgCode(CompanyId, model.SortId.Value, model.EnglishCode, ParentId) > 0)
            {
                return -1;
            }
            // SortNo is padded to three digits, so "7" is stored as "007" and "12" as "012". A
            // null SortNo throws here.
            model.SortNo = model.SortNo.PadLeft(3, '0');
            hwData.SaveGoodsSort(model);
            return 0;

        }

        [WebMethod(EnableSession = true)]
        public HW_GoodsSortModel GetGoodsSortModel(int SortId)
        {
            Pages.Login(Session);
            HuoWuData hwData = new HuoWuData();
            HW_GoodsSortModel md = hwData.GetSortModelModel(SortId);
            return md;
        }

        /// <summary>
        /// Deletes a category unless goods still use it, in which case it returns that number of
        /// goods and deletes nothing. It returns 0 after a delete.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public int DeleteGoodsSort(int SortId)
        {
            Pages.Login(Session);
            HuoWuData hwData = new HuoWuData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            // The in-use check runs only for a positive SortId. For zero or a negative id the
            // delete is called directly.
            if (SortId > 0)
            {
                int goodsnum = hwData.IsSortGoods(SortId);
                if (goodsnum > 0)
                {
                    //表示有货物使用这个分类，不能删除分类
                    return goodsnum;
                }
            }
            hwData.DeleteGoodsSort(SortId,CompanyId);
            return 0;
        }

        /// <summary>
        /// Builds a suggested goods code from the category's code data: the upper-cased GoodsCode
        /// followed by SortCode padded to four digits. For example, "ab" and 7 give "AB0007". It
        /// returns "" when the data layer finds nothing.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string GetGoodsCode(int SortId)
        {
            Pages.Login(Session);
            HuoWuData hwData = new HuoWuData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            HW_GoodsCode md = hwData.GetGoodsCodeNew(SortId,CompanyId);
            string code = "";
            if (md != null)
            {
                code = md.GoodsCode.ToUpper() + md.SortCode.ToString().PadLeft(4, '0');
            }
            return code;
        }

        /// <summary>
        /// TM variant of the code suggestion. It returns "0" when the category's GoodsCode is not
        /// exactly three characters and "" when no data is found.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string GetGoodsCodeForTM(int SortId)
        {
            Pages.Login(Session);
            HuoWuData hwData = new HuoWuData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            HW_GoodsCode md = hwData.GetGoodsCodeForTM(SortId, CompanyId);
            string code = "";
            if (md != null)
            {
                // Only a three-character prefix is accepted. A prefix of any other length returns
                // the marker "0" instead of a code.
                if (md.GoodsCode.Length!=3)
                {
                    return "0";
                }
                // Numbers above 999 are appended as they are (1234 gives "ABC1234"). Smaller
                // numbers are padded to three digits, so 42 gives "ABC042".
                if (md.SortCode > 999)
                {
                    code = md.GoodsCode.ToUpper() + md.SortCode.ToString().PadLeft(4, '0');
                }
                else
                {
                    code = md.GoodsCode.ToUpper() + md.SortCode.ToString().PadLeft(3, '0');
                }
            }
            return code;
        }

        /// <summary>
        /// Looks up code data by category id only, without the company id passed by the public
        /// variants.
        /// </summary>
        private HW_GoodsCode GetGoodsCodeModel(int SortId)
        {
            HuoWuData hwData = new HuoWuData();
            HW_GoodsCode md = hwData.GetGoodsCode(SortId);
            return md;
        }
        #endregion

        #region 货物编辑

        /// <summary>
        /// 获取下一个详情编号
        /// </summary>
        /// <returns></returns>
        private string GetDetailCode(int GoodsId)
        {
            // Gets the next three-digit detail number for a goods. An empty result from the data
            // layer starts the sequence at "001"; otherwise the current number is parsed and
            // incremented. For example, "007" gives "008", and "999" gives "1000" because PadLeft
            // never shortens. A non-numeric stored value makes Convert.ToInt32 throw.
            HuoWuData hwData = new HuoWuData();
            string code = hwData.GetDetailCode(GoodsId);
            if (code == "")
            {
                code = "001";
            }
            else
            {
                code = (Convert.ToInt32(code) + 1).ToString().PadLeft(3, '0');
            }
            return code;
        }

        /// <summary>
        /// 保存货物信息
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public int SaveGoods(HW_Goods model, List<HW_GoodsDetail> DetailList, List<HW_BuyLink> LinkList, List<HW_Shop> shoplist)
        {
            // Saves a goods with its details, storage positions, buy links and shop bindings. It
            // returns the goods id, or -1 when the goods code is already used in the company. The
            // goods row is written first because its id becomes the foreign key stamped on every
            // child row.
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            HuoWuData hwData = new HuoWuData();

            // A null GoodsId is treated as 0, which marks a new goods for both the code check and
            // the save.
            if (model.GoodsId == null)
                model.GoodsId = 0;

            // The code check excludes the goods' own id, so re-saving an existing goods with an
            // unchanged code does not count as a duplicate.
            if (hwData.IsGoodsCode(CompanyId, model.GoodsId.Value, model.GoodsCode) > 0)
            {
                return -1;
            }

            model.CompanyId = CompanyId;
            // InDate is set to now on every save, new or existing. UpdateDate is set only when an
            // existing goods is saved.
            model.InDate = DateTime.Now;
            if (model.GoodsId > 0)
            {
                model.UpdateDate = DateTime.Now;
            }
            // One pass over the details builds the goods totals. num is the sum of the non-null
            // GoodsNum values, imgids is the first non-empty GoodsImageIds, and firstimgurl and
            // price end up as the last detail's FirstImgUrl and the last non-null Price. For
            // example, details with 3, null and 4 units and prices 10 then 12 give GoodsNum 7 and
            // price 12.
            int num = 0;                    //总库存
            string firstimgurl = "";        //已有第一张图
            string imgids = "";
            decimal price = 0;
            if (DetailList != null)
            {
                foreach (HW_GoodsDetail detailmodel in DetailList)
                {
                    firstimgurl = detailmodel.FirstImgUrl;
                    if (detailmodel.GoodsNum != null)
                    {
                        num += detailmodel.GoodsNum.Value;
                    }
                    if (imgids == "")
                    {
                        if (detailmodel.GoodsImageIds != null && detailmodel.GoodsImageIds !="")
                        {
                            imgids = detailmodel.GoodsImageIds;
                        }
                    }
                    if (detailmodel.Price != null)
                    {
                        price = detailmodel.Price.Value;
                    }
                }
            }
            // Purchase price and current price both take the single price chosen above. With no
            // details, or no priced detail, both are 0.
            model.InPrice = price;
            model.NowPrice = price;
            model.GoodsImageIds = imgids;
            // The category name is copied onto the goods row, so SortId must be set: .Value throws
            // on null.
            model.SortName = hwData.GetGoodsSortName(model.SortId.Value);
            model.FirstImgUrl = firstimgurl;
            model.GoodsNum = num;
            if (DetailList != null)
            {
                if (DetailList.Count > 0)
                {
                    // Weight and Solid are taken from the first detail only; later details do not
                    // affect them.
                    model.Weight = DetailList[0].Weight;
                    model.Solid = DetailList[0].Solid;
                }
            }
            // Session["Name"] must be set, because calling ToString on a missing value throws
            // before anything is saved.
            model.UpdateName = Session["Name"].ToString();
            int goodsId = hwData.SaveGoodsInfo( model);
            
            if (DetailList != null)
            {
                foreach (HW_GoodsDetail detailmodel in DetailList)
                {
                    // Each detail is linked to the saved goods. Null stock counters are set to 0
                    // so the stored counters always hold a number.
                    detailmodel.GoodsId = goodsId;
                    if (detailmodel.GoodsInNum == null)
                    {
                        detailmodel.GoodsInNum = 0;
                    }
                    if (detailmodel.GoodsLockNum == null)
                    {
                        detailmodel.GoodsLockNum = 0;
                    }
                    if (detailmodel.GoodsOutNum == null)
                    {
                        detailmodel.GoodsOutNum = 0;
                    }
                    if (detailmodel.GoodsPlanNum == null)
                    {
                        detailmodel.GoodsPlanNum = 0;
                    }
                    
                    // The returned detail id is needed before the positions, which reference it.
                    int DetailId = hwData.SaveGoodsDetail(detailmodel);
                    //库存信息
                    if (detailmodel.GoodsPostion != null)
                    {
                        // Each storage position is stamped with the detail id, a ChaseId of 0, the
                        // current time and user, the detail's Price and PostPrice, and a locked
                        // quantity of 0. It is then written with SaveGoodsInList.
                        for (int i = 0; i < detailmodel.GoodsPostion.Count; i++)
                        {
                            detailmodel.GoodsPostion[i].DetailId = DetailId;
                            detailmodel.GoodsPostion[i].ChaseId = 0;
                            detailmodel.GoodsPostion[i].InDate = DateTime.Now;
                            detailmodel.GoodsPostion[i].InUserId = Convert.ToInt32(Session["UserId"]);
                            detailmodel.GoodsPostion[i].Price = detailmodel.Price;
                            detailmodel.GoodsPostion[i].PostPrice = detailmodel.PostPrice;
                            detailmodel.GoodsPostion[i].GoodsLockNum = 0;
                            hwData.SaveGoodsInList(detailmodel.GoodsPostion[i]);
                        }
                    }
                }
            }

            // Links with a null or empty URL are skipped; the others get the goods id and are
            // saved.
            if (LinkList != null)
            {
                foreach (HW_BuyLink linkmodel in LinkList)
                {
                    if (linkmodel.LinkUrl != null && linkmodel.LinkUrl != "")
                    {
                        linkmodel.GoodsId = goodsId;
                        hwData.SaveBuyLink(linkmodel);
                    }
                }
            }
            // Shop bindings are deleted and then re-inserted, so the saved set always matches
            // shoplist exactly. A null or empty list leaves the goods with no shops.
            hwData.DeleteShop(goodsId);
            if (shoplist != null)
            {
                foreach (HW_Shop md in shoplist)
                {
                    md.GoodsId = goodsId;
                    hwData.SaveShop(md);
                }
            }
            // A positive goods id means success; only the duplicate-code branch returns -1.
            return goodsId;
        }


        /// <summary>
        /// Like SaveGoods, but it reports problems as text and checks SKUs before writing. It
        /// returns "" on success, a duplicate-code message, or a list of taken SKUs. Image ids come
        /// from each detail's ImgList, and positions are written with SaveGoodsInListNew.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string SaveGoodsNew(HW_Goods model, List<HW_GoodsDetail> DetailList, List<HW_BuyLink> LinkList, List<HW_Shop> shoplist)
        {
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            HuoWuData hwData = new HuoWuData();

            if (model.GoodsId == null)
                model.GoodsId = 0;

            string errstr = "";

            if (hwData.IsGoodsCode(CompanyId, model.GoodsId.Value, model.GoodsCode) > 0)
            {
                return "该货物编号已经存在";
            }

            // Each non-empty SKU1 to SKU4 is checked against the company, excluding the detail's
            // own id (0 for a new detail). All conflicts are collected rather than stopping at the
            // first; two taken SKUs X and Y give "X已经存在；Y已经存在；".
            if (DetailList != null)
            {
                foreach (HW_GoodsDetail dmd in DetailList)
                {
                    int DetailId = 0;
                    if (dmd.DetailId != null)
                    {
                        DetailId = dmd.DetailId.Value;
                    }
                    if (dmd.SKU1 != null && dmd.SKU1 != "")
                    {
                        if (hwData.IsGoodsSKU(CompanyId, DetailId, dmd.SKU1) > 0)
                        {
                            errstr += dmd.SKU1 + "已经存在；";
                        }
                    }
                    if (dmd.SKU2 != null && dmd.SKU2 != "")
                    {
                        if (hwData.IsGoodsSKU(CompanyId, DetailId, dmd.SKU2) > 0)
                        {
                            errstr += dmd.SKU2 + "已经存在；";
                        }
                    }
                    if (dmd.SKU3 != null && dmd.SKU3 != "")
                    {
                        if (hwData.IsGoodsSKU(CompanyId, DetailId, dmd.SKU3) > 0)
                        {
                            errstr += dmd.SKU3 + "已经存在；";
                        }
                    }
                    if (dmd.SKU4 != null && dmd.SKU4 != "")
                    {
                        if (hwData.IsGoodsSKU(CompanyId, DetailId, dmd.SKU4) > 0)
                        {
                            errstr += dmd.SKU4 + "已经存在；";
                        }
                    }
                }
            }
            // Any SKU conflict returns before the goods or any detail is written.
            if (errstr != "")
            {
                return errstr;
            }
            model.CompanyId = CompanyId;
            model.InDate = DateTime.Now;
            if (model.GoodsId > 0)
            {
                model.UpdateDate = DateTime.Now;
            }
            int num = 0;                    //总库存
            string firstimgurl = "";        //已有第一张图
            string imgids = "";
            decimal price = 0;
            if (DetailList != null)
            {
                foreach (HW_GoodsDetail detailmodel in DetailList)
                {
                    // Unlike SaveGoods, the goods image is the first non-empty FirstImgUrl among
                    // the details, not the last detail's.
                    if (detailmodel.FirstImgUrl != null && detailmodel.FirstImgUrl != "" && firstimgurl == "")
                    {
                        firstimgurl = detailmodel.FirstImgUrl;
                    }
                    if (detailmodel.GoodsNum != null)
                    {
                        num += detailmodel.GoodsNum.Value;
                    }
                    string imgurl = "";
                    // A detail's GoodsImageIds is rebuilt from its ImgList only when that list is
                    // present. Resource ids 5 and 9 give "5,9". A detail without ImgList keeps the
                    // GoodsImageIds it came with.
                    if (detailmodel.ImgList != null)
                    {
                        foreach (JC_Resource md in detailmodel.ImgList)
                        {
                            imgurl = imgurl + md.id + ",";
                        }
                        detailmodel.GoodsImageIds = imgurl.Trim(new char[] { ',' });
                    }
                    // The untrimmed per-detail string is appended, so details with ids 5,9 and 12
                    // build "5,9,12,", which is trimmed below to "5,9,12".
                    if (imgurl != "")
                    {
                        imgids += imgurl;
                    }
                    if (detailmodel.Price != null)
                    {
                        price = detailmodel.Price.Value;
                    }
                }
            }
            model.InPrice = price;
            model.NowPrice = price;
            model.GoodsImageIds = imgids.Trim(new char[] { ',' });
            model.SortName = hwData.GetGoodsSortName(model.SortId.Value);
            model.FirstImgUrl = firstimgurl;
            model.GoodsNum = num;
            if (DetailList != null)
            {
                if (DetailList.Count > 0)
                {
                    model.Weight = DetailList[0].Weight;
                    model.Solid = DetailList[0].Solid;
                }
            }
            model.UpdateName = Session["Name"].ToString();
            int goodsId = hwData.SaveGoodsInfo(model);

            if (DetailList != null)
            {
                foreach (HW_GoodsDetail detailmodel in DetailList)
                {
                    detailmodel.GoodsId = goodsId;
                    if (detailmodel.GoodsInNum == null)
                    {
                        detailmodel.GoodsInNum = 0;
                    }
                    if (detailmodel.GoodsLockNum == null)
                    {
                        detailmodel.GoodsLockNum = 0;
                    }
                    if (detailmodel.GoodsOutNum == null)
                    {
                        detailmodel.GoodsOutNum = 0;
                    }
                    if (detailmodel.GoodsPlanNum == null)
                    {
                        detailmodel.GoodsPlanNum = 0;
                    }

                    int DetailId = hwData.SaveGoodsDetail(detailmodel);
                    
                    //库存信息
                    if (detailmodel.GoodsPostion != null)
                    {
                        for (int i = 0; i < detailmodel.GoodsPostion.Count; i++)
                        {
                            detailmodel.GoodsPostion[i].DetailId = DetailId;
                            detailmodel.GoodsPostion[i].ChaseId = 0;
                            detailmodel.GoodsPostion[i].InDate = DateTime.Now;
                            detailmodel.GoodsPostion[i].InUserId = Convert.ToInt32(Session["UserId"]);
                            detailmodel.GoodsPostion[i].Price = detailmodel.Price;
                            detailmodel.GoodsPostion[i].PostPrice = detailmodel.PostPrice;
                            detailmodel.GoodsPostion[i].GoodsLockNum = 0;
                            // Positions go through SaveGoodsInListNew; all other stamping matches
                            // SaveGoods.
                            hwData.SaveGoodsInListNew(detailmodel.GoodsPostion[i]);
                        }
                    }
                }
            }

            if (LinkList != null)
            {
                foreach (HW_BuyLink linkmodel in LinkList)
                {
                    if (linkmodel.LinkUrl != null && linkmodel.LinkUrl != "")
                    {
                        linkmodel.GoodsId = goodsId;
                        hwData.SaveBuyLink(linkmodel);
                    }
                }
            }

            hwData.DeleteShop(goodsId);
            if (shoplist != null)
            {
                foreach (HW_Shop md in shoplist)
                {
                    md.GoodsId = goodsId;
                    hwData.SaveShop(md);
                }
            }
            // An empty string signals success; callers get no goods id from this method.
            return "";
        }

        /// <summary>
        /// TM save path. It checks the goods code, optionally resolves a supplier name to an id,
        /// and saves the goods through SaveGoodsInfoForTM without computing stock, price or image
        /// totals from the details. Details and positions take their freight price and weight from
        /// the goods. It returns "" on success or a message.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string SaveGoodsForTM(HW_Goods model, List<HW_GoodsDetail> DetailList, List<HW_BuyLink> LinkList, List<HW_Shop> shoplist)
        {
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            HuoWuData hwData = new HuoWuData();
            if (model.GoodsId == null)
                model.GoodsId = 0;
            if (hwData.IsGoodsCode(CompanyId, model.GoodsId.Value, model.GoodsCode) > 0)
            {
                return "这个货物编号已经存在";
            }
            // When IsGYS is 1, SupplierId holds a supplier name. It is resolved to a numeric id
            // and stored in Supplier, and an unknown name returns a message before anything is
            // saved.
            if (model.IsGYS==1 && model.SupplierId != "")
            {
                //检测供应商并取供应商Id;
                int SupplierId = BaseService.GetSupplierId(CompanyId, model.SupplierId);
                if (SupplierId == 0)
                {
                    return "供应商名字不存在，请确定填写是否正确或者把校验去掉";
                }
                model.Supplier = SupplierId;
            }
            // Solid is forced to 1 on the goods here and on every detail below, whatever the
            // caller sent.
            model.Solid = 1;
            model.CompanyId = CompanyId;
            model.InDate = DateTime.Now;
            if (model.GoodsId > 0)
            {
                model.UpdateDate = DateTime.Now; 
            }
            model.SortName = hwData.GetGoodsSortName(model.SortId.Value);
            model.UpdateName = Session["Name"].ToString();
            // The goods is saved before the details, and its returned id is then stamped on every
            // detail.
            int goodsId = hwData.SaveGoodsInfoForTM(model);

            if (DetailList != null)
            {
                foreach (HW_GoodsDetail detailmodel in DetailList)
                {
                    detailmodel.GoodsId = goodsId;
                    if (detailmodel.GoodsInNum == null)
                    {
                        detailmodel.GoodsInNum = 0;
                    }
                    if (detailmodel.GoodsLockNum == null)
                    {
                        detailmodel.GoodsLockNum = 0;
                    }
                    if (detailmodel.GoodsOutNum == null)
                    {
                        detailmodel.GoodsOutNum = 0;
                    }
                    if (detailmodel.GoodsPlanNum == null)
                    {
                        detailmodel.GoodsPlanNum = 0;
                    }
                    // Each detail takes PostPrice and Weight from the goods, overriding the values
                    // the detail arrived with.
                    detailmodel.PostPrice = model.PostPrice;
                    detailmodel.Weight = model.Weight;
                    detailmodel.Solid = 1;
                    int DetailId = hwData.SaveGoodsDetail(detailmodel);

                    //库存信息
                    if (detailmodel.GoodsPostion != null)
                    {
                        for (int i = 0; i < detailmodel.GoodsPostion.Count; i++)
                        {
                            detailmodel.GoodsPostion[i].DetailId = DetailId;
                            detailmodel.GoodsPostion[i].ChaseId = 0;
                            detailmodel.GoodsPostion[i].InDate = DateTime.Now;
                            detailmodel.GoodsPostion[i].InUserId = Convert.ToInt32(Session["UserId"]);
                            detailmodel.GoodsPostion[i].Price = detailmodel.Price;
                            // Position rows also take the goods-level PostPrice, while Price still
                            // comes from the detail.
                            detailmodel.GoodsPostion[i].PostPrice = model.PostPrice;
                            detailmodel.GoodsPostion[i].GoodsLockNum = 0;
                            hwData.SaveGoodsInListNew(detailmodel.GoodsPostion[i]);
                        }
                    }
                }
            }

            if (LinkList != null)
            {
                foreach (HW_BuyLink linkmodel in LinkList)
                {
                    if (linkmodel.LinkUrl != null && linkmodel.LinkUrl != "")
                    {
                        linkmodel.GoodsId = goodsId;
                        hwData.SaveBuyLink(linkmodel);
                    }
                }
            }
            hwData.DeleteShop(goodsId);
            if (shoplist != null)
            {
                foreach (HW_Shop md in shoplist)
                {
                    md.GoodsId = goodsId;
                    hwData.SaveShop(md);
                }
            }
            return "";
        }

        /// <summary>
        /// Saves one detail row as sent and always returns "". No company id or counter defaults
        /// are applied here.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string EditGoodsForTM(HW_GoodsDetail model)
        {
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            HuoWuData hwData = new HuoWuData();
            hwData.SaveGoodsDetail(model);
            return "";
        }

        /// <summary>
        /// 检测SKU是否已经存在
        /// </summary>
        /// <param name="DetailId"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string IsSKU(int DetailId, string SKU1, string SKU2, string SKU3, string SKU4, string SKU5,
                                                    string SKU6, string SKU7, string SKU8)
        {
            // Each SKU is trimmed before the check, so a null argument throws. The data layer's
            // string, listing any SKUs already in use, is returned unchanged.
            Pages.Login(Session);
            HuoWuData hwData = new HuoWuData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            string sku = hwData.IsSKU(CompanyId, DetailId, SKU1.Trim(), SKU2.Trim(), SKU3.Trim(), SKU4.Trim(),
                                SKU5.Trim(), SKU6.Trim(), SKU7.Trim(), SKU8.Trim());
            return sku;
        }

        [WebMethod(EnableSession = true)]
        public string IsSKUList(List<HW_GoodsDetail> list)
        {
            // Concatenates the check results for every detail in the list. Each item needs a
            // DetailId value and all eight SKU fields non-null, because of .Value and Trim. A null
            // list returns "".
            Pages.Login(Session);
            HuoWuData hwData = new HuoWuData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            string errstr = "";
            if (list != null)
            {
                foreach (HW_GoodsDetail model in list)
                {
                    errstr += hwData.IsSKU(CompanyId, model.DetailId.Value, model.SKU1.Trim(), model.SKU2.Trim(), model.SKU3.Trim(), model.SKU4.Trim(),
                                model.SKU5.Trim(), model.SKU6.Trim(), model.SKU7.Trim(), model.SKU8.Trim());
                }
            }
            return errstr;
        }

        [WebMethod(EnableSession = true)]
        public int IsGoodsSKU(int DetailId, string SKU )
        {
            // Passes one SKU check through and returns the data layer's count; a value above 0
            // means the SKU is already in use.
            Pages.Login(Session);
            HuoWuData hwData = new HuoWuData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            int isnum = hwData.IsGoodsSKU(CompanyId, DetailId, SKU );
            return isnum;
        }

        [WebMethod(EnableSession = true)]
        public HW_Goods GetGoodsInfoModel(int GoodsId)
        {
            // Returns the goods row by id without supplier or image data.
            Pages.Login(Session);
            HuoWuData hwData = new HuoWuData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            HW_Goods md = hwData.GetGoodsModel(GoodsId);
            return md;
        }

        [WebMethod(EnableSession = true)]
        public HW_Goods GetGoodsInfoModelNew(int GoodsId)
        {
            // Loads the goods and adds its suppliers: the full list in SupplierList and their
            // names joined with commas in SupplierId. For example, suppliers S1 and S2 give
            // "S1,S2".
            Pages.Login(Session);
            HuoWuData hwData = new HuoWuData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            HW_Goods md = hwData.GetGoodsModel(GoodsId);
            BaseService bs = new BaseService();
            List<JC_Supplier> list = bs.GetSupplierListFromGoods(CompanyId,GoodsId);
            string SupplierId = ""; 
            if (list != null)
            {
                foreach (JC_Supplier model in list)
                {
                    SupplierId = SupplierId + model.SupplierName + ",";
                }
            }
            md.SupplierList = list;
            md.SupplierId = SupplierId.Trim(new char[] { ',' });
            return md;
        }

        [WebMethod(EnableSession = true)]
        public List<HW_GoodsDetail> GetGoodsDeatilList(int GoodsId)
        {
            // Returns a goods' detail rows with their images, their storage positions and a
            // per-detail freight cost. It also returns, on the first row only, the highest numeric
            // TypeCode found.
            Pages.Login(Session);
            HuoWuData hwData = new HuoWuData();
            BaseService bs = new BaseService();
            List<HW_GoodsDetail> DetailList = hwData.GetGoodsDetail(GoodsId);
            List<HW_GoodsInList> poslist = hwData.GetFirstGoodsInList(GoodsId);  //只取第一个库位；
            int TypeNo = 0;
            if (DetailList != null)
            {
                foreach (HW_GoodsDetail model in DetailList)
                {
                    // TypeNo tracks the highest TypeCode across the details. For example, "001"
                    // and "003" give 3. A non-numeric TypeCode makes Convert.ToInt32 throw.
                    if (model.TypeCode != null && model.TypeCode != "")
                    {
                        int no = Convert.ToInt32(model.TypeCode);
                        if (no > TypeNo)
                        {
                            TypeNo = no;
                        }
                    }
                    if (model.GoodsImageIds != null && model.GoodsImageIds != "")
                    {
                        // Only details that have image ids get their resource list loaded; the
                        // others keep ImgList as delivered by the data layer.
                        model.ImgList = bs.GetResourceList(model.GoodsImageIds);
                    }
                }
            }
            if (DetailList != null && poslist != null)
            {
                foreach (HW_GoodsDetail model in DetailList)
                {
                    // Positions are matched to details by DetailId. A detail without positions
                    // gets PostPrice 0; otherwise it takes the first matched position's PostPrice.
                    model.GoodsPostion = poslist.FindAll(n => n.DetailId == model.DetailId);
                    if (model.GoodsPostion != null && model.GoodsPostion.Count > 0)
                    {
                        model.PostPrice = model.GoodsPostion[0].PostPrice;  //成本单价；
                    }
                    else
                    {
                        model.PostPrice = 0;
                    }
                }
            }
            if (DetailList != null)
            {
                if (DetailList.Count > 0)
                {
                    // The caller reads the highest type number from element 0 only; the other rows
                    // keep their own TypeNo.
                    DetailList[0].TypeNo = TypeNo;
                }
            }
            return DetailList;
        }

        /// <summary>
        /// 文件模块查看的货物信息
        /// </summary>
        /// <param name="GoodsId"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public HW_Goods GetGoodsInfoModelForTM(int GoodsId)
        {
            // Same as GetGoodsInfoModelNew, plus the goods-level image list loaded from
            // GoodsImageIds when that field is not empty.
            Pages.Login(Session);
            HuoWuData hwData = new HuoWuData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            HW_Goods md = hwData.GetGoodsModel(GoodsId);
            BaseService bs = new BaseService();
            List<JC_Supplier> list = bs.GetSupplierListFromGoods(CompanyId, GoodsId);
            string SupplierId = "";
            if (list != null)
            {
                foreach (JC_Supplier model in list)
                {
                    SupplierId = SupplierId + model.SupplierName + ",";
                }
            }
            md.SupplierList = list;
            md.SupplierId = SupplierId.Trim(new char[] { ',' });

            if (md.GoodsImageIds != null && md.GoodsImageIds != "")
            {
                md.ImgList = bs.GetResourceList(md.GoodsImageIds);
            }
            return md;
        }

        /// <summary>
        /// 获取货物的链接
        /// </summary>
        [WebMethod(EnableSession = true)]
        public List<HW_BuyLink> GetGoodsLink(int GoodsId)
        {
            // Returns the stored buy links of one goods.
            Pages.Login(Session);
            HuoWuData hwData = new HuoWuData();
            List<HW_BuyLink> list = hwData.GetGoodsBuyLink(GoodsId);
            return list;
        }

        [WebMethod(EnableSession = true)]
        public List<JC_Plat> GetShopList(int GoodsId)
        {
            // Returns the company's shops grouped by platform, with the shops already bound to the
            // given goods marked IsCheck. Platforms come from the company's "ptlx" base codes, and
            // a shop belongs to the platform whose SortNo equals its PlatType.
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            HuoWuData hwData = new HuoWuData();
            BaseService bs = new BaseService();
            //显示分类的店铺
            List<JC_Shop> list = bs.GetShopList(CompanyId,0);
            
            List<HW_Shop> hwlist = new List<HW_Shop>();
            // With GoodsId 0, as for a new goods, no shop is marked.
            if (GoodsId > 0)
            {
                hwlist = hwData.GetGoodsShop(GoodsId);
            }
            if (hwlist != null)
            {
                foreach (HW_Shop md in hwlist)
                {
                    // Bound shops that are missing from the company list are ignored.
                    JC_Shop shop = list.Find(n => n.ShopId == md.ShopId);
                    if (shop != null)
                    {
                        shop.IsCheck = true;
                    }
                }
            }

            List<JC_Plat> platlist = new List<JC_Plat>();
            List<JC_BaseCodeDetail> ptlist = BaseService.GetPlatBaseCode(CompanyId, "ptlx");
            for (var i = 0; i < ptlist.Count; i++)
            {
                JC_Plat md = new JC_Plat();
                md.PlatName = ptlist[i].Name;
                if (list != null)
                {
                    // FindAll runs immediately, so the lambda sees the current i. It returns an
                    // empty list when a platform has no shops.
                    md.ShopList = list.FindAll(n => n.PlatType == ptlist[i].SortNo);
                }
                // Because FindAll never yields null, a platform with no shops is still added with
                // an empty ShopList whenever the shop list was loaded.
                if (md.ShopList != null)
                {
                    platlist.Add(md);
                }
            }
            return platlist;
        }

        [WebMethod(EnableSession = true)]
        public int DeleteGoodsInfo(int GoodsId)
        {
            // Returns whatever the data layer's delete reports.
            Pages.Login(Session);
            HuoWuData hwData = new HuoWuData();
            return hwData.DeleteGoodsInfo(GoodsId);

        }

        [WebMethod(EnableSession = true)]
        public void DeleteGoodsDetail(int DetailId)
        {
            // Deletes one detail row by id.
            Pages.Login(Session);
            HuoWuData hwData = new HuoWuData();
            hwData.DeleteGoodsDetail(DetailId);
        }

        [WebMethod(EnableSession = true)]
        public void DeleteBuyLink(int LinkId)
        {
            // Deletes one buy link by id.
            Pages.Login(Session);
            HuoWuData hwData = new HuoWuData();
            hwData.DeleteBuyLink(LinkId);
        }

        #endregion 

        #endregion

        #region 货物出仓

        [WebMethod(EnableSession = true)]
        public string GetOutCode()
        {
            // Builds an outbound document code from the company id followed by the time as
            // yyyyMMddhhmmss, with the hour in 12-hour form. Company 12 gives "12" followed by
            // fourteen digits. The CG_ChaseData instance takes no part in the result.
            Pages.Login(Session);
            CG_ChaseData cData = new CG_ChaseData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            string chase = CompanyId.ToString() + System.DateTime.Now.ToString("yyyyMMddhhmmss");
            return chase;
        }

        [WebMethod(EnableSession = true)]
        public JsonModel<List<HW_GoodsOutRecord>> GetListHW_GoodsOutList(string Code, string GoodsName, DateTime? SDate, DateTime? EDate, int PageIndex, int PageSize, string Sort)
        {
            // Returns one page of the company's outbound records. Code matches OutCode exactly,
            // the dates limit InDate, and GoodsName is passed to the query separately.
            HuoWuData hwData = new HuoWuData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);

            #region 封装条件
            RefParameterCollection parameters = new RefParameterCollection();
            parameters.Add("CompanyId", "=", CompanyId, System.Data.DbType.Int32);
            if (Code != "")
                parameters.Add("OutCode", "=", Code, System.Data.DbType.String);


            if (SDate != null)
                parameters.Add("InDate", ">=", SDate, System.Data.DbType.DateTime);

            // The end date is made inclusive by comparing below the next midnight. For example, an
            // EDate of day 10 keeps records strictly before day 11 at 00:00.
            if (EDate != null)
                parameters.Add("InDate", "<", EDate.Value.AddDays(1), System.Data.DbType.DateTime);

            #endregion

            var json = new JsonModel<List<HW_GoodsOutRecord>>();
            int rowCount = 0;

            json.DataSource = hwData.GetListHW_GoodsOutList(GoodsName, parameters, PageIndex, PageSize, Sort, out rowCount);
            json.RowCount = rowCount;
            return json;
        }


        [WebMethod(EnableSession = true)]
        public List<HW_GoodsOutCK> GetGoodsOutCK(int DetailId)
        {
            // Returns the out-stock lines for one detail id.
            Pages.Login(Session);
            HuoWuData hwData = new HuoWuData();
            List<HW_GoodsOutCK> list = hwData.GetGoodsOutCK(DetailId);
            return list;
        }

        [WebMethod(EnableSession = true)]
        public List<HW_GoodsCKDetail> GetGoodsCKDetail(string GoodsCode)
        {
            // Looks up stock detail rows by goods code within the session company.
            Pages.Login(Session);
            HuoWuData hwData = new HuoWuData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            List<HW_GoodsCKDetail> list = hwData.GetGoodsCKDetail(CompanyId,GoodsCode);
            return list;
        }

        [WebMethod(EnableSession = true)]
        public List<HW_GoodsCKDetail> GetGoodsOutDetail(string GoodsCode)
        {
            // Looks up outbound detail rows by goods code within the session company.
            Pages.Login(Session);
            HuoWuData hwData = new HuoWuData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            List<HW_GoodsCKDetail> list = hwData.GetGoodsOutDetail(CompanyId, GoodsCode);
            return list;
        }

        [WebMethod(EnableSession = true)]
        public List<HW_GoodsOutCK> GetGoodsOutDetailNew(string GoodsCode)
        {
            // Newer outbound lookup by goods code; it returns HW_GoodsOutCK rows.
            Pages.Login(Session);
            HuoWuData hwData = new HuoWuData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            List<HW_GoodsOutCK> list = hwData.GetGoodsOutDetailNew(CompanyId, GoodsCode);
            return list;
        }

        [WebMethod(EnableSession = true)]
        public List<HW_GoodsInRK> GetGoodsInDetailNew(string GoodsCode)
        {
            // Newer inbound lookup by goods code; it returns HW_GoodsInRK rows.
            Pages.Login(Session);
            HuoWuData hwData = new HuoWuData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            List<HW_GoodsInRK> list = hwData.GetGoodsInDetailNew(CompanyId, GoodsCode);
            return list;
        }

        [WebMethod(EnableSession = true)]
        public int SaveGoodsOut(HW_GoodsOutRecord model, List<HW_GoodsOutCK> CKList)
        {
            // Saves an outbound record and its lines and returns the new record id. Each line's
            // quantity is spread over the matching stock-in records, in the order the data layer
            // returns them, before the line is saved.
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            int InUserId = Convert.ToInt32(Session["UserId"]);
            HuoWuData hwData = new HuoWuData();
            model.CompanyId = CompanyId;
            model.InDate = DateTime.Now;
            model.InUserId = InUserId;
            // The header's OutNum is the sum of the lines' non-null OutNum values. Lines with 2,
            // null and 5 give 7.
            int OutNum = 0;

            if (CKList != null)
            {
                foreach (HW_GoodsOutCK md in CKList)
                {
                    if (md.OutNum != null)
                    {
                        OutNum += md.OutNum.Value;
                    }
                }
            }
            model.OutNum = OutNum;

                // The header is saved first so its id can be set as OutId on every line.
                int cid = hwData.SaveGoodsOut(model);

                if (CKList != null)
                {
                    List<HW_GoodsOutDetail> ckdetail = new List<HW_GoodsOutDetail>();
                    foreach (HW_GoodsOutCK md in CKList)
                    {
                        HW_GoodsOutDetail md2 = new HW_GoodsOutDetail();
                        List<HW_GoodsOutInnerIn> poslist = new List<HW_GoodsOutInnerIn>();
                        md2.DetailId = md.DetailId;
                        md2.OutId = cid;
                        md2.OutNum = md.OutNum;
                        md2.StoreId = md.StoreId;
                        md2.PostionId = md.PostionId;
                        // Fetches the stock-in records for the line's detail, store and position.
                        // DetailId, StoreId and PostionId must all be set.
                        var ininlist = hwData.GetGoodsCKInList(md.DetailId.Value,md.StoreId.Value,md.PostionId.Value);
                        if (ininlist != null)
                        {
                            // Takes units from each stock-in record until the line is covered. For
                            // OutNum 5 over records holding 3 and 4, the first gives Num 3 and
                            // leaves 2, and the second gives Num 2 and stops. If the records hold
                            // fewer units in total, the allocations add up to less than OutNum.
                            // OutNum must be set here, or .Value throws.
                            int num = md.OutNum.Value;
                            foreach (var inmodel in ininlist)
                            {
                                HW_GoodsOutInnerIn posmd = new HW_GoodsOutInnerIn();
                                posmd.InId = inmodel.InId;
                                // OutDetailId is left at 0 here because the line's own id does not
                                // exist until SaveGoodsOutDetail runs.
                                posmd.OutDetailId = 0;
                                if (inmodel.GoodsNum >= num)
                                {
                                    posmd.Num = num;
                                }
                                else if (inmodel.GoodsNum < num)
                                {
                                    posmd.Num = inmodel.GoodsNum;
                                }
                                poslist.Add(posmd);
                                if (inmodel.GoodsNum >= num)
                                {
                                    break;
                                }
                                else
                                {
                                    num = num - inmodel.GoodsNum.Value;
                                }
                            }
                        }
                        md2.OutInnerInList = poslist;
                        ckdetail.Add(md2);
                    }
                    // Lines are written only after all allocations are built, each with its
                    // OutInnerInList attached.
                    if (ckdetail != null)
                    {
                        foreach (var md in ckdetail)
                        {
                            hwData.SaveGoodsOutDetail(md);
                        }
                    }

                }
            return cid;
        }

        [WebMethod(EnableSession = true)]
        public int SaveGoodsOutNew(HW_GoodsOutRecord model, List<HW_GoodsOutCK> CKList)
        {
            // Like SaveGoodsOut, but each line is saved as sent and the allocation is left to the
            // data layer. SaveGoodsOutInnerInNew runs once per outgoing unit.
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            int InUserId = Convert.ToInt32(Session["UserId"]);
            HuoWuData hwData = new HuoWuData();
            model.CompanyId = CompanyId;
            model.InDate = DateTime.Now;
            model.InUserId = InUserId;
            int OutNum = 0;

            if (CKList != null)
            {
                foreach (HW_GoodsOutCK md in CKList)
                {
                    if (md.OutNum != null)
                    {
                        OutNum += md.OutNum.Value;
                    }
                }
            }
            model.OutNum = OutNum;

                int cid = hwData.SaveGoodsOut(model);

                if (CKList != null)
                {
                    foreach (HW_GoodsOutCK md in CKList)
                    {
                        // Each line gets the header id before it is saved.
                        md.OutId = cid;
                        hwData.SaveGoodsOutDetailNew(md);
                        if (md.OutNum != null)
                        {
                            if (md.OutNum.Value > 0)
                            {
                                // One call per unit: OutNum 3 gives three calls. Lines with a null
                                // or non-positive OutNum make none.
                                for (int j = 0; j < md.OutNum.Value; j++)
                                {
                                    hwData.SaveGoodsOutInnerInNew(md);
                                }
                            }
                        }
                    }
                }
                return cid;
        }

        [WebMethod(EnableSession = true)]
        public void DeleteOut(int OutId)
        {
            // Deletes an outbound record by id.
            Pages.Login(Session);
            HuoWuData hwData = new HuoWuData();
            hwData.DeleteOut(OutId);
        }

        [WebMethod(EnableSession = true)]
        public HW_GoodsOutRecord GetOutCKModel(int OutId)
        {
            // Returns one outbound record header.
            Pages.Login(Session);
            HuoWuData hwData = new HuoWuData();
            return hwData.GetOutCKModel(OutId);
        }

        [WebMethod(EnableSession = true)]
        public List<HW_GoodsOutDetailList> GetOutCKDetailList(int OutId)
        {
            // Returns the detail lines of one outbound record.
            Pages.Login(Session);
            HuoWuData hwData = new HuoWuData();
            List<HW_GoodsOutDetailList> list = hwData.GetOutCKDetailList(OutId);
            return list;
        }
        #endregion 

        #region 货物Excel导入

        /// <summary>
        /// Resolves an import file name against the application base directory and returns the full
        /// path only when it stays inside that directory. It returns null otherwise, or when path
        /// resolution throws. For example, "upload\a.xls" resolves under the base directory, while
        /// "..\a.xls" resolves outside and gives null.
        /// </summary>
        private static string GetImportFilePath(string FileName)
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            try
            {
                string basePath = Path.GetFullPath(baseDir);
                // A trailing separator is added before the prefix test so that a sibling folder
                // whose name merely starts the same, such as "site2" next to "site", does not
                // pass.
                if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    basePath += Path.DirectorySeparatorChar;
                }
                // The name is appended by plain concatenation, which relies on BaseDirectory
                // ending with a separator. GetFullPath then collapses any ".." segments before the
                // check.
                string fullPath = Path.GetFullPath(baseDir + FileName);
                if (fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                {
                    return fullPath;
                }
            }
            catch (Exception)
            {
            }
            // Reached both when the path leaves the base directory and when GetFullPath throws on
            // an invalid name.
            return null;
        }

        [WebMethod(EnableSession = true)]
        public string ImportGoods(string FileName)
        {
            Pages.Login(Session);
            // A null or empty name returns before the path is resolved.
            if (string.IsNullOrEmpty(FileName))
            {
                return "要导入的文件路径不能为空";
            }
            string FullFileName = GetImportFilePath(FileName); //要导入的文件名称
            if (FullFileName == null || !File.Exists(FullFileName))
            {
                return "要导入的文件路径不存在";
            }
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            try
            {
                MicrosoftExcel me = new MicrosoftExcel();
                // Any failure while reading the sheet, or later, ends in the catch below.
                System.Data.DataTable dt = me.ImportExcel(FullFileName);
                string errstr = "";
                // All six required column checks run, so every missing header is reported
                // together. Then the method returns before any row is read.
                if (!dt.Columns.Contains("货物编号"))
                {
                    errstr += "导入模板的 货物编号 列不存在";
                }
                if (!dt.Columns.Contains("货物名称"))
                {
                    errstr += "导入模板的 货物名称 列不存在";
                }
                if (!dt.Columns.Contains("SKU"))
                {
                    errstr += "导入模板的 SKU 列不存在";
                }
                if (!dt.Columns.Contains("单价"))
                {
                    errstr += "导入模板的 单价 列不存在";
                }
                if (!dt.Columns.Contains("重量(克)"))
                {
                    errstr += "导入模板的 重量(克） 列不存在";
                }
                if (!dt.Columns.Contains("入库数量"))
                {
                    errstr += "导入模板的 入库数量 列不存在";
                }
                if (!string.IsNullOrEmpty(errstr))
                {
                    return errstr + ";请重新下载模板导入";
                }
                HuoWuData hwData = new HuoWuData();
                #region
                int InUserId = Convert.ToInt32(Session["UserId"]);
                string[] EnglishCarr = new string[26] { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z" };
                // Messages use i + 2 as the row number because sheet row 1 holds the headers; the
                // first data row (i = 0) is reported as row 2.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    HW_GoodsExcelModel hemodl = new HW_GoodsExcelModel();
                    hemodl.GoodsCode = dt.Rows[i]["货物编号"].ToString().Trim();
                    // Each failed check appends a message and moves to the next row, so one bad
                    // cell rejects only its row.
                    if (hemodl.GoodsCode == "")
                    {
                        errstr += "第" + (i + 2).ToString() + " 行的货物编号没填<br/>";
                        continue;
                    }
                    #region 货物基本信息
                    hemodl.GoodsName = dt.Rows[i]["货物名称"].ToString().Trim();
                    if (hemodl.GoodsName == "")
                    {
                        errstr += "第" + (i + 2).ToString() + " 行的货物名称没填<br/>";
                        continue;
                    }
                    // The category columns are not among the required headers. If one is missing
                    // from the sheet, the row indexer throws and the whole import ends in the
                    // catch.
                    hemodl.SortName1 = dt.Rows[i]["一级分类"].ToString().Trim();
                    Random rnd = new Random();
                    // A row without a first-level category is filed under "其它" with English code
                    // "O".
                    if (hemodl.SortName1 == "")
                    {
                        hemodl.SortName1 = "其它";
                        hemodl.EnglishCode1 = "O";
                    }
                    else
                    {
                        // Category English codes come from the goods code's letters at the same
                        // depth. For example, goods code "ABC12" with all three category levels
                        // gives A, B and C.
                        if (hemodl.GoodsCode.Length > 0)
                        {
                            hemodl.EnglishCode1 = hemodl.GoodsCode.Substring(0, 1);
                        }
                        else
                        {
                            hemodl.EnglishCode1 = EnglishCarr[rnd.Next(25)];
                        }
                    }
                    hemodl.SortName2 = dt.Rows[i]["二级分类"].ToString().Trim();
                    if (hemodl.SortName2 != "")
                    {
                        if (hemodl.GoodsCode.Length > 1)
                        {
                            hemodl.EnglishCode2 = hemodl.GoodsCode.Substring(1, 1);
                        }
                        else
                        {
                            hemodl.EnglishCode2 = EnglishCarr[rnd.Next(25)];
                        }
                    }

                    hemodl.SortName3 = dt.Rows[i]["三级分类"].ToString().Trim();
                    if (hemodl.SortName3 != "")
                    {
                        if (hemodl.GoodsCode.Length > 2)
                        {
                            hemodl.EnglishCode3 = hemodl.GoodsCode.Substring(2, 1);
                        }
                        else
                        {
                            hemodl.EnglishCode3 = EnglishCarr[rnd.Next(25)];
                        }
                    }
                    #endregion
                    #region 入库明细信息
                    // SKU is required. SKU2 to SKU4 are read only when their columns exist and
                    // otherwise stay unset.
                    hemodl.SKU1 = dt.Rows[i]["SKU"].ToString().Trim();

                    if (hemodl.SKU1 == "")
                    {
                        errstr += "第" + (i + 2).ToString() + " 行的SKU没填<br/>";
                        continue;
                    }

                    if (dt.Columns.Contains("SKU2"))
                    {
                        hemodl.SKU2 = dt.Rows[i]["SKU2"].ToString().Trim();
                    }
                    if (dt.Columns.Contains("SKU3"))
                    {
                        hemodl.SKU3 = dt.Rows[i]["SKU3"].ToString().Trim();
                    }
                    if (dt.Columns.Contains("SKU4"))
                    {
                        hemodl.SKU4 = dt.Rows[i]["SKU4"].ToString().Trim();
                    }

                    // Price is required and must parse as a decimal, or the row is rejected.
                    if (dt.Rows[i]["单价"].ToString().Trim() == "")
                    {
                        errstr += "第" + (i + 2).ToString() + " 行的单价没填<br/>";
                        continue;
                    }
                    try
                    {
                        hemodl.Price = Convert.ToDecimal(dt.Rows[i]["单价"].ToString().Trim());
                    }
                    catch (Exception)
                    {
                        errstr += "第" + (i + 2).ToString() + " 行的单价必须是数字<br/>";
                        continue;
                    }
                    // An empty weight is stored as 0 rather than rejected.
                    if (dt.Rows[i]["重量(克)"].ToString().Trim() == "")
                    {
                        hemodl.Weight = 0;
                    }
                    else
                    {
                        try
                        {
                            hemodl.Weight = Convert.ToDecimal(dt.Rows[i]["重量(克)"].ToString().Trim());
                        }
                        catch (Exception)
                        {
                            errstr += "第" + (i + 2).ToString() + " 行的重量(克)必须是数字<br/>";
                            continue;
                        }
                    }

                    // An empty freight cost is stored as 0. The column itself is not in the
                    // required header list.
                    if (dt.Rows[i]["单件运费成本"].ToString().Trim() == "")
                    {
                        hemodl.PostPrice = 0;
                    }
                    else
                    {
                        try
                        {
                            hemodl.PostPrice = Convert.ToDecimal(dt.Rows[i]["单件运费成本"].ToString().Trim());
                        }
                        catch (Exception)
                        {
                            errstr += "第" + (i + 2).ToString() + " 行的单件运费成本必须是数字<br/>";
                            continue;
                        }
                    }

                    // The inbound quantity is required and must parse as a whole number, so "2.5"
                    // rejects the row.
                    if (dt.Rows[i]["入库数量"].ToString().Trim() == "")
                    {
                        errstr += "第" + (i + 2).ToString() + " 行的入库数量没填<br/>";
                        continue;
                    }
                    try
                    {
                        hemodl.GoodsNum = Convert.ToInt32(dt.Rows[i]["入库数量"].ToString().Trim());
                    }
                    catch (Exception)
                    {
                        errstr += "第" + (i + 2).ToString() + " 行的入库数量必须是数字<br/>";
                        continue;
                    }
                    #endregion
                    // Every imported row starts as detail type "001" with GoodsNo 0 and an empty
                    // GoodsEg.
                    hemodl.CompanyId = CompanyId;
                    hemodl.InUserId = InUserId;
                    hemodl.GoodsEg = "";
                    hemodl.GoodsNo = 0;
                    hemodl.TypeCode = "001";

                    // The columns after the fixed template columns are joined, each followed by a
                    // space, to form the type description. They start at index 11, or at 14 when
                    // the SKU4 layout is used. Empty cells and columns without a header name are
                    // skipped, so cells "Red" and "XL" give "Red XL ".
                    string typedesc = "";
                    if (!dt.Columns.Contains("SKU4"))
                    {
                        if (dt.Columns.Count > 11)
                        {
                            for (int j = 11; j < dt.Columns.Count; j++)
                            {
                                if (dt.Columns[j].ColumnName.Trim() != "" && dt.Rows[i][j].ToString().Trim() != "")
                                {
                                    typedesc += dt.Rows[i][j].ToString().Trim() + " ";
                                }
                            }
                        }
                    }
                    else
                    {
                        if (dt.Columns.Count > 14)
                        {
                            for (int j = 14; j < dt.Columns.Count; j++)
                            {
                                if (dt.Columns[j].ColumnName.Trim() != "" && dt.Rows[i][j].ToString().Trim() != "")
                                {
                                    typedesc += dt.Rows[i][j].ToString().Trim() + " ";
                                }
                            }
                        }
                    }
                    // The 200-character limit counts the trailing spaces added above.
                    if (typedesc.Length > 200)
                    {
                        errstr += "第" + (i + 2).ToString() + " 行的产品颜色尺码等描述长度超出<br/>";
                        continue;
                    }
                    hemodl.TypeDesc = typedesc;
                    // The storage position code is read from the "库位编码" column. That header is not
                    // in the required list either.
                    hemodl.Postion = dt.Rows[i]["库位编码"].ToString().Trim();
                    // Each valid row is saved immediately, so rows written before a later
                    // exception are not undone by this method.
                    hwData.ExcelSaveGoods(hemodl);
                }

                // With no rejections the message is the full-success note; otherwise the row
                // messages are followed by a note that the other rows were imported.
                if (errstr == "")
                {
                    errstr = "数据全部导入成功;";
                }
                else
                {
                    errstr += "其它数据导入成功;";
                }
                return errstr;
                #endregion
            }
            catch (Exception ex)
            {
                // Any exception, including a missing optional column, returns a fixed hint
                // followed by the exception message.
                return "文件导入失败！请确定模板格式是否正确，或者重新下载模板，填写数据，重新导入！！！" + ex.Message;
            }
        }

        [WebMethod(EnableSession = true)]
        public string ExcelSaveGoodsNew(string FileName)
        {
            Pages.Login(Session);
            if (string.IsNullOrEmpty(FileName))
            {
                return "要导入的文件路径不能为空";
            }
            string FullFileName = GetImportFilePath(FileName); //要导入的文件名称
            if (FullFileName == null || !File.Exists(FullFileName))
            {
                return "要导入的文件路径不存在";
            }
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            try
            {
                MicrosoftExcel me = new MicrosoftExcel();
                System.Data.DataTable dt = me.ImportExcel(FullFileName);
                string errstr = "";
                if (!dt.Columns.Contains("货物编号"))
                {
                    errstr += "导入模板的 货物编号 列不存在";
                }
                if (!dt.Columns.Contains("货物名称"))
                {
                    errstr += "导入模板的 货物名称 列不存在";
                }
                if (!dt.Columns.Contains("SKU"))
                {
                    errstr += "导入模板的 SKU 列不存在";
                }
                if (!dt.Columns.Contains("单价"))
                {
                    errstr += "导入模板的 单价 列不存在";
                }
                if (!dt.Columns.Contains("重量(克)"))
                {
                    errstr += "导入模板的 重量(克） 列不存在";
                }
                if (!dt.Columns.Contains("入库数量"))
                {
                    errstr += "导入模板的 入库数量 列不存在";
                }
                if (!string.IsNullOrEmpty(errstr))
                {
                    return errstr + ";请重新下载模板导入";
                }
                HuoWuData hwData = new HuoWuData();

                int InUserId = Convert.ToInt32(Session["UserId"]);
                string[] EnglishCarr = new string[26] { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z" };
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    HW_GoodsExcelModel hemodl = new HW_GoodsExcelModel();
                    hemodl.GoodsCode = dt.Rows[i]["货物编号"].ToString().Trim();
                    if (hemodl.GoodsCode == "")
                    {
                        errstr += "第" + (i + 2).ToString() + " 行的货物编号没填<br/>";
                        continue;
                    }
                    #region 货物基本信息
                    hemodl.GoodsName = dt.Rows[i]["货物名称"].ToString().Trim();
                    if (hemodl.GoodsName == "")
                    {
                        errstr += "第" + (i + 2).ToString() + " 行的货物名称没填<br/>";
                        continue;
                    }
                    hemodl.SortName1 = dt.Rows[i]["一级分类"].ToString().Trim();
                    Random rnd = new Random();
                    if (hemodl.SortName1 == "")
                    {
                        hemodl.SortName1 = "其它";
                        hemodl.EnglishCode1 = "O";
                    }
                    else
                    {
                        if (hemodl.GoodsCode.Length > 0)
                        {
                            hemodl.EnglishCode1 = hemodl.GoodsCode.Substring(0, 1);
                        }
                        else
                        {
                            hemodl.EnglishCode1 = EnglishCarr[rnd.Next(25)];
                        }
                    }
                    hemodl.SortName2 = dt.Rows[i]["二级分类"].ToString().Trim();
                    if (hemodl.SortName2 != "")
                    {
                        if (hemodl.GoodsCode.Length > 1)
                        {
                            hemodl.EnglishCode2 = hemodl.GoodsCode.Substring(1, 1);
                        }
                        else
                        {
                            hemodl.EnglishCode2 = EnglishCarr[rnd.Next(25)];
                        }
                    }

                    hemodl.SortName3 = dt.Rows[i]["三级分类"].ToString().Trim();
                    if (hemodl.SortName3 != "")
                    {
                        if (hemodl.GoodsCode.Length > 2)
                        {
                            hemodl.EnglishCode3 = hemodl.GoodsCode.Substring(2, 1);
                        }
                        else
                        {
                            hemodl.EnglishCode3 = EnglishCarr[rnd.Next(25)];
                        }
                    }
                    #endregion
                    #region 入库明细信息
                    hemodl.SKU1 = dt.Rows[i]["SKU"].ToString().Trim();

                    if (hemodl.SKU1 == "")
                    {
                        errstr += "第" + (i + 2).ToString() + " 行的SKU没填<br/>";
                        continue;
                    }

                    if (dt.Columns.Contains("SKU2"))
                    {
                        hemodl.SKU2 = dt.Rows[i]["SKU2"].ToString().Trim();
                    }
                    if (dt.Columns.Contains("SKU3"))
                    {
                        hemodl.SKU3 = dt.Rows[i]["SKU3"].ToString().Trim();
                    }
                    if (dt.Columns.Contains("SKU4"))
                    {
                        hemodl.SKU4 = dt.Rows[i]["SKU4"].ToString().Trim();
                    }

                    if (dt.Rows[i]["单价"].ToString().Trim() == "")
                    {
                        errstr += "第" + (i + 2).ToString() + " 行的单价没填<br/>";
                        continue;
                    }
                    try
                    {
                        hemodl.Price = Convert.ToDecimal(dt.Rows[i]["单价"].ToString().Trim());
                    }
                    catch (Exception)
                    {
                        errstr += "第" + (i + 2).ToString() + " 行的单价必须是数字<br/>";
                        continue;
                    }
                    if (dt.Rows[i]["重量(克)"].ToString().Trim() == "")
                    {
                        hemodl.Weight = 0;
                    }
                    else
                    {
                        try
                        {
                            hemodl.Weight = Convert.ToDecimal(dt.Rows[i]["重量(克)"].ToString().Trim());
                        }
                        catch (Exception)
                        {
                            errstr += "第" + (i + 2).ToString() + " 行的重量(克)必须是数字<br/>";
                            continue;
                        }
                    }

                    if (dt.Rows[i]["单件运费成本"].ToString().Trim() == "")
                    {
                        hemodl.PostPrice = 0;
                    }
                    else
                    {
                        try
                        {
                            hemodl.PostPrice = Convert.ToDecimal(dt.Rows[i]["单件运费成本"].ToString().Trim());
                        }
                        catch (Exception)
                        {
                            errstr += "第" + (i + 2).ToString() + " 行的单件运费成本必须是数字<br/>";
                            continue;
                        }
                    }

                    if (dt.Rows[i]["入库数量"].ToString().Trim() == "")
                    {
                        errstr += "第" + (i + 2).ToString() + " 行的入库数量没填<br/>";
                        continue;
                    }
                    try
                    {
                        hemodl.GoodsNum = Convert.ToInt32(dt.Rows[i]["入库数量"].ToString().Trim());
                    }
                    catch (Exception)
                    {
                        errstr += "第" + (i + 2).ToString() + " 行的入库数量必须是数字<br/>";
                        continue;
                    }
                    #endregion
                    hemodl.CompanyId = CompanyId;
                    hemodl.InUserId = InUserId;
                    hemodl.GoodsEg = "";
                    hemodl.GoodsNo = 0;
                    hemodl.TypeCode = "001";

                    string typedesc = "";
                    if (!dt.Columns.Contains("SKU4"))
                    {
                        if (dt.Columns.Count > 11)
                        {
                            for (int j = 11; j < dt.Columns.Count; j++)
                            {
                                if (dt.Columns[j].ColumnName.Trim() != "" && dt.Rows[i][j].ToString().Trim() != "")
                                {
                                    typedesc += dt.Rows[i][j].ToString().Trim() + " ";
                                }
                            }
                        }
                    }
                    else
                    {
                        if (dt.Columns.Count > 14)
                        {
                            for (int j = 14; j < dt.Columns.Count; j++)
                            {
                                if (dt.Columns[j].ColumnName.Trim() != "" && dt.Rows[i][j].ToString().Trim() != "")
                                {
                                    typedesc += dt.Rows[i][j].ToString().Trim() + " ";
                                }
                            }
                        }
                    }
                    if (typedesc.Length > 200)
                    {
                        errstr += "第" + (i + 2).ToString() + " 行的产品颜色尺码等描述长度超出<br/>";
                        continue;
                    }
                    hemodl.TypeDesc = typedesc;
                    hemodl.Postion = dt.Rows[i]["库位编码"].ToString().Trim();
                    // The only difference from ImportGoods: rows go to the newer Excel save
                    // routine.
                    hwData.ExcelSaveGoodsNew(hemodl);
                }

                if (errstr == "")
                {
                    errstr = "数据全部导入成功;";
                }
                else
                {
                    errstr += "其它数据导入成功;";
                }
                return errstr;
            }
            catch (Exception ex)
            {
                return "文件导入失败！请确定模板格式是否正确，或者重新下载模板，填写数据，重新导入！！！" + ex.Message;
            }
        }
        #endregion

        #region 货物属性
        [WebMethod(EnableSession = true)]
        public List<JC_Property> GetPropertyList()
        {
            // Returns the property list of the session company.
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            BaseService bs = new BaseService();
            List<JC_Property> list = bs.GetPropertyList(CompanyId);

            return list;
        }

        [WebMethod(EnableSession = true)]
        public List<JC_PropertyDetail> GetPropertyDetailList(int PropertyId)
        {
            // Returns the values of one property by its id.
            Pages.Login(Session);
            BaseService bs = new BaseService();
            List<JC_PropertyDetail> list = bs.GetPropertyDetailList(PropertyId);

            return list;
        }

        [WebMethod(EnableSession = true)]
        public void SaveProperty(List<JC_Property> list)
        {
            // Replaces each sent property: the stored one is deleted by id, and then the model is
            // saved again with Id 0 under the session company. Properties not in the list are left
            // untouched.
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            BaseService bs = new BaseService();

            if (list != null)
            {
                foreach (JC_Property model in list)
                {
                    // Every item needs an Id value; a null Id throws on .Value before anything for
                    // that item is deleted.
                    bs.DeleteProperty(CompanyId, model.Id.Value);
                    model.Id = 0 ;
                    model.CompanyId = CompanyId;
                    bs.SaveProperty(model);
                }
            }

        }

        [WebMethod(EnableSession = true)]
        public void SavePropertyForTM(JC_PropertyDetail model)
        {
            // Saves one property value, stamped with the session company.
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            BaseService bs = new BaseService();
            model.CompanyId = CompanyId;
            bs.SavePropertyDetail(model);
        }

        [WebMethod(EnableSession = true)]
        public void DeletePropertyForTM(int Id)
        {
            // Deletes one property value by its id; the company id read here is not passed on.
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            BaseService bs = new BaseService();

            bs.DeletePropertyDetail(Id);
        }
        #endregion

        #region 货物入库

        [WebMethod(EnableSession = true)]
        public JsonModel<List<HW_GoodsInRecord>> GetListHW_GoodsInList(string Code, string GoodsName, DateTime? SDate, DateTime? EDate, int PageIndex, int PageSize, string Sort)
        {
            // Returns one page of the company's inbound records. Code matches InCode exactly, the
            // end date is inclusive through the next midnight, and GoodsName is passed to the
            // query separately.
            HuoWuData hwData = new HuoWuData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);

            #region 封装条件
            RefParameterCollection parameters = new RefParameterCollection();
            parameters.Add("CompanyId", "=", CompanyId, System.Data.DbType.Int32);
            if (Code != "")
                parameters.Add("InCode", "=", Code, System.Data.DbType.String);

            if (SDate != null)
                parameters.Add("InDate", ">=", SDate, System.Data.DbType.DateTime);

            if (EDate != null)
                parameters.Add("InDate", "<", EDate.Value.AddDays(1), System.Data.DbType.DateTime);

            #endregion

            var json = new JsonModel<List<HW_GoodsInRecord>>();
            int rowCount = 0;

            json.DataSource = hwData.GetListHW_GoodsInRecord(GoodsName, parameters, PageIndex, PageSize, Sort, out rowCount);
            json.RowCount = rowCount;
            return json;
        }


        [WebMethod(EnableSession = true)]
        public int SaveGoodsIn(HW_GoodsInRecord model, List<HW_GoodsInRK> RKList)
        {
            // Saves an inbound record and its lines and returns the new record id. The header's
            // InNum is the sum of the lines' non-null InNum values.
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            int InUserId = Convert.ToInt32(Session["UserId"]);
            HuoWuData hwData = new HuoWuData();
            model.CompanyId = CompanyId;
            model.InDate = DateTime.Now;
            model.InUserId = InUserId;
            int InNum = 0;

            if (RKList != null)
            {
                foreach (HW_GoodsInRK md in RKList)
                {
                    if (md.InNum != null)
                    {
                        InNum += md.InNum.Value;
                    }
                }
            }
            model.InNum = InNum;

                // The header comes first so its id can be set as InId on each line.
                int cid = hwData.SaveGoodsInRecord(model);

                if (RKList != null)
                {
                    foreach (HW_GoodsInRK md in RKList)
                    {
                        md.InId = cid;
                        // Every line is saved. Only lines with a positive InNum also get an inner
                        // stock-in row, stamped with the current user.
                        hwData.SaveInRecordDetail(md);
                        if (md.InNum != null)
                        {
                            if (md.InNum.Value > 0)
                            {
                                md.InUserId = InUserId;
                                hwData.SaveGoodsInInnerIn(md);
                            }
                        }
                    }
                }
                return cid;
        }

        [WebMethod(EnableSession = true)]
        public HW_GoodsInRecord GetGoodsInRecordModel(int Id)
        {
            // Returns one inbound record header.
            Pages.Login(Session);
            HuoWuData hwData = new HuoWuData();
            return hwData.GetGoodsInRecordModel(Id);
        }

        [WebMethod(EnableSession = true)]
        public List<HW_GoodsInRecordDetail> GetRKDetailList(int Id)
        {
            // Returns the detail lines of one inbound record.
            Pages.Login(Session);
            HuoWuData hwData = new HuoWuData();
            List<HW_GoodsInRecordDetail> list = hwData.GetRKDetailList(Id);
            return list;
        }


        #endregion

        #region 商品对比
        [WebMethod(EnableSession = true)]
        public JsonModel<List<CP_ProductCompare>> GetListCP_ProductCompare()
        {
            // Returns the company's comparison groups. The query is fixed to page 1, 50 rows,
            // ordered by a.IsUse descending, so groups beyond the first 50 are not returned.
            HuoWuData hwData = new HuoWuData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);

            #region 封装条件
            RefParameterCollection parameters = new RefParameterCollection();
            parameters.Add("CompanyId", "=", CompanyId, System.Data.DbType.Int32);

            #endregion

            var json = new JsonModel<List<CP_ProductCompare>>();
            int rowCount = 0;

            json.DataSource = hwData.GetListCP_ProductCompare( parameters, 1, 50, "a.IsUse desc", out rowCount);
            json.RowCount = rowCount;
            return json;
        }


        [WebMethod(EnableSession = true)]
        public int SaveProductCompare(CP_ProductCompare model, List<CP_ProductCompareDetail> list)
        {
            // Saves a comparison group and its product entries and returns the group id. PlatId is
            // always 1 and InDate is the current time.
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            int InUserId = Convert.ToInt32(Session["UserId"]);
            HuoWuData hwData = new HuoWuData();
            model.CompanyId = CompanyId;
            model.InDate = DateTime.Now;
            model.PlatId = 1;             //备用字段
            model.InUserId = InUserId;
            int cid = hwData.SaveProductCompare(model);

            if (list != null)
            {
                foreach (CP_ProductCompareDetail md in list)
                {
                    md.CompareId = cid;
                    // ProductId is trimmed, so a null ProductId throws. An empty description falls
                    // back to the product id.
                    md.ProductId = md.ProductId.Trim();
                    if (md.ProductDesc == null || md.ProductDesc == "")
                    {
                        md.ProductDesc = md.ProductId;
                    }
                    hwData.SaveProductCompareDetail(md);
                }
            }
            // Called with the group id only after every entry in the list has been written.
            hwData.DeleteCompareDetail(cid);
            return cid;
        }

        [WebMethod(EnableSession = true)]
        public List<CP_ProductCompareDetail> GetCompareDetailList(int CompareId)
        {
            // Returns the product entries of one comparison group.
            Pages.Login(Session);
            HuoWuData hwData = new HuoWuData();
            List<CP_ProductCompareDetail> list = hwData.GetCompareDetailList(CompareId);
            return list;
        }

        [WebMethod(EnableSession = true)]
        public void DeleteProductCompare(int Id)
        {
            Pages.Login(Session);
            // Deletes one comparison group by id.
            HuoWuData hwData = new HuoWuData();
            hwData.DeleteProductCompare(Id);
        }

        /// <summary>
        /// 清除产品删除
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public int GetCompareUseNum()
        {
            // Returns the data layer's use count for the session company.
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            HuoWuData hwData = new HuoWuData();

            int num = hwData.GetCompareUseNum(CompanyId);
            
            return num;
        }

        #endregion

        #region 销量统计

        [WebMethod(EnableSession = true)]
        public string GetProductData(List<CP_ProductCompareDetail> list)
        {
            // Fetches buyer feedback pages for each listed product from an external
            // product-evaluation URL and stores the sale records. It returns "ok" when finished,
            // or the exception message if anything throws. Records saved before an exception
            // remain stored.
            Pages.Login(Session);
            HuoWuData hwData = new HuoWuData();

            // A null list returns "ok" without any request.
            if (list == null)
            {
                return "ok";
            }
            try
            {
                foreach (var md in list)
                {
                    // Pages are requested from 1 up to 999 per product. Paging for a product stops
                    // early on a request error, an empty page, an old record without feedback, or
                    // a save that returns 0.
                    for (int i = 1; i < 1000; i++)
                    {
                        // The URL carries the product id and the page number, so each iteration
                        // asks for the next page of the same product.
                        string url = "http://www.aliexpress.com/cross-domain/detailevaluationproduct/index.html?productId=" + md.ProductId + "&type=default&page=" + i + "&_=1438313663352";
                        string errstr = "";
                        // A non-empty errstr after the request stops this product and moves on to
                        // the next.
                        string html = CustomIO.HttpRequest(url, "Get", ref errstr);
                        if (!string.IsNullOrEmpty(errstr))
                        {
                            break;
                        }
                        System.Web.Script.Serialization.JavaScriptSerializer jss = new System.Web.Script.Serialization.JavaScriptSerializer();
                        // The page body is parsed as JSON into BuyProductList; a missing or empty
                        // records list means there are no more pages.
                        BuyProductList pmd = jss.Deserialize<BuyProductList>(html);
                        if (pmd == null || pmd.records == null || pmd.records.Count == 0)
                        {
                            break;
                        }
                        // val carries the stop signal: 1 keeps paging, and 0 ends this product's
                        // pages.
                        int val = 1;
                        foreach (BuyProduct pm in pmd.records)
                        {
                            // Records with both star and buyer feedback empty are not stored. If
                            // such a record is older than three months, paging for the product
                            // ends.
                            if (pm.star == "" && pm.buyerFeedback == "")
                            {
                                if (pm.date != null && pm.date < System.DateTime.Now.AddMonths(-3))
                                {
                                    val = 0;
                                    break;
                                }
                                continue;
                            }
                            CP_ProductCompareRecord cmodel = new CP_ProductCompareRecord();
                            cmodel.DetailId = md.Id;
                            cmodel.memberid = pm.memberid;
                            cmodel.name = pm.name;
                            cmodel.price = pm.price;
                            cmodel.quantity = pm.quantity;
                            cmodel.rid = pm.id;
                            cmodel.countryName = pm.countryName;
                            cmodel.date = pm.date;
                            // The save's return value is the stop signal; a 0 breaks out of this
                            // page and, below, out of the page loop.
                            val = hwData.SaveProductCompareRecord(cmodel);
                            if (val == 0)
                            {
                                break;
                            }
                        }
                        if (val == 0)
                        {
                            break;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            return "ok";
        }

        [WebMethod(EnableSession = true)]
        public string GetProductCount(DateTime SDate, DateTime EDate, List<CP_ProductCompareDetail> list)
        {
            // Builds an HTML table of daily sales figures (count, average, highest and lowest
            // price) for each listed product, with a totals row. It returns "-1" when EDate is
            // before SDate and "-2" when the range is longer than 30 days.
            Pages.Login(Session);
            if (EDate < SDate)
            {
                return "-1";
            }
            // The limit allows exactly 30 days: an EDate of SDate + 30 passes and yields 31 rows,
            // while SDate + 31 returns "-2".
            if (SDate.AddDays(30) < EDate)
            {
                return "-2";
            }
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            HuoWuData hwData = new HuoWuData();

            // The listed entries' ids are joined with commas, so ids 4 and 7 give "4,7", and all
            // daily figures are fetched in one call.
            string Ids = "";
            if (list != null)
            {
                foreach (CP_ProductCompareDetail model in list)
                {
                    Ids = Ids + model.Id.ToString() + ",";
                }
            }
            var modellist = hwData.GetProductCount(Ids.Trim(new char[] { ',' }), SDate, EDate);

            TimeSpan t = EDate - SDate;
            // The number of rows counts both end dates. With SDate at 00:00 on day 1 and EDate at
            // 00:00 on day 3, t.Days is 2 and 3 rows are drawn. Time-of-day parts can lower
            // t.Days.
            int maxday = t.Days + 1;
            // The header spans two rows: the first holds one four-column cell per product, the
            // second holds the four figure titles.
            string tablestr = "<table border='1' cellpadding='0' cellspacing='0' style='width: 99%;' align='center' class='DataGridTableStyle'>";
            tablestr += "<tr class='HeaderStyle'><th rowspan='2'>日期/产品</th>";
            string productstr = "<tr class='HeaderStyle'>";
            if (list != null)
            {
                foreach (var model in list)
                {
                    tablestr += " <th  colspan='4'>" + model.ProductDesc + "</th>";
                    productstr += "<th>销量</th><th>均价</th><th>最高价</th><th>最低价</th>";
                }
            }
            productstr += "</tr>";
            tablestr += "</tr>" + productstr;
            // SumList holds one running sales total per product, in list order. list.Count is read
            // here without a null check.
            List<int> SumList = new List<int>();
            for (int i = 0; i < list.Count; i++)
            {
                SumList.Add(0);
            }
            for (int i = 0; i < maxday; i++)
            {
                tablestr = tablestr + "<tr class='DataGridRowStyle'><td>" + SDate.AddDays(i).ToString("yyyy-MM-dd") + "</td>";
                if (list != null)
                {
                    for (int k = 0; k < list.Count; k++)
                    {
                        if (modellist != null)
                        {
                            // A figure row matches when its Countdate text equals the day
                            // formatted as yyyy-MM-dd and its DetailId equals the product's id.
                            // Any other date format never matches.
                            var newmodel = modellist.Find(n => n.Countdate == SDate.AddDays(i).ToString("yyyy-MM-dd")
                                                            && n.DetailId == list[k].Id);
                            if (newmodel != null)
                            {
                                if (newmodel.Num != null)
                                {
                                    // A missing count shows as 0 and missing prices as empty
                                    // cells; prices are formatted with two decimals.
                                    tablestr = tablestr + "<td>" + newmodel.Num.ToString() + "</td>";
                                }
                                else
                                {
                                    tablestr += "<td>0</td>";
                                }
                                if (newmodel.AvgPrice != null)
                                {
                                    tablestr = tablestr + "<td>" + newmodel.AvgPrice.Value.ToString("f2") + "</td>";
                                }
                                else
                                {
                                    tablestr += "<td></td>";
                                }
                                if (newmodel.MaxPrice != null)
                                {
                                    tablestr = tablestr + "<td>" + newmodel.MaxPrice.Value.ToString("f2") + "</td>";
                                }
                                else
                                {
                                    tablestr += "<td></td>";
                                }
                                if (newmodel.MinPrice != null)
                                {
                                    tablestr = tablestr + "<td>" + newmodel.MinPrice.Value.ToString("f2") + "</td>";
                                }
                                else
                                {
                                    tablestr += "<td></td>";
                                }

                                if (newmodel.Num != null)
                                {
                                    // Only non-null daily counts add to the product's total.
                                    SumList[k] = SumList[k] + newmodel.Num.Value;
                                }
                            }
                            else
                            {
                                // Days without a figure row still get four cells, 0 followed by
                                // three blanks, so the columns stay aligned.
                                tablestr += "<td>0</td><td></td><td></td><td></td>";
                            }
                        }
                        else
                        {
                            tablestr += "<td>0</td><td></td><td></td><td></td>";
                        }
                    }
                }
                tablestr += "</tr>";
            }
            // The totals row shows each product's summed count with three empty price cells.
            tablestr += "<tr class='DataGridRowStyle'><td>合计：</td>";
            for (int i = 0; i < SumList.Count; i++)
            {
                tablestr = tablestr + "<td>" + SumList[i].ToString() + "</td><td></td><td></td><td></td>";
            }
            tablestr += "</tr>";
            tablestr += "</table>";
            return tablestr;
        }

        /// <summary>
        /// 获取折线图
        /// </summary>
        /// <param name="SDate"></param>
        /// <param name="EDate"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public DT_OrderNum GetProductCountChart(DateTime SDate, DateTime EDate, List<CP_ProductCompareDetail> list, int ChartType)
        {
            // Builds chart data over the same date range as GetProductCount. The result has day
            // labels plus one series per product, holding the figure chosen by ChartType. It
            // returns null for a reversed range or one longer than 30 days.
            Pages.Login(Session);
            if (EDate < SDate)
            {
                return null;
            }
            if (SDate.AddDays(30) < EDate)
            {
                return null;
            }
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            HuoWuData hwData = new HuoWuData();

            string Ids = "";
            if (list != null)
            {
                foreach (CP_ProductCompareDetail model in list)
                {
                    Ids = Ids + model.Id.ToString() + ",";
                }
            }
            var modellist = hwData.GetProductCount(Ids.Trim(new char[] { ',' }), SDate, EDate);
            DT_OrderNum json = new DT_OrderNum();
            List<DT_OrderCountItem> mlist = new List<DT_OrderCountItem>();
            List<DT_OrderCountData> sumlist = new List<DT_OrderCountData>();
            TimeSpan t = EDate - SDate;
            int maxday = t.Days + 1;
            string[] categories = null;
            categories = new string[maxday];
            if (maxday > 0)
            {
                for (int i = 0; i < maxday; i++)
                {
                    // Labels use month and day in the "MM月dd日" form. Each day also gets an item
                    // named Data1, Data2 and so on in order.
                    categories[i] = SDate.AddDays(i).ToString("MM月dd日");
                    DT_OrderCountItem model = new DT_OrderCountItem();
                    model.name = SDate.AddDays(i).ToString("MM月dd日");
                    model.dataname = "Data" + (i + 1).ToString();
                    mlist.Add(model);
                }
            }
            if (list != null && list.Count > 0)
            {
                for (int k = 0; k < list.Count; k++)
                {
                    // Each series has one slot per day; decimal arrays start at 0, so days without
                    // data stay 0.
                    decimal[] marr = new decimal[maxday];
                    if (maxday > 0)
                    {
                        for (int i = 0; i < maxday; i++)
                        {
                            if (modellist != null)
                            {
                                var newmodel = modellist.Find(n => n.Countdate == SDate.AddDays(i).ToString("yyyy-MM-dd")
                                                                && n.DetailId == list[k].Id);
                                if (newmodel != null)
                                {
                                    // ChartType 1 selects the count, 2 the average price, 3 the
                                    // highest and 4 the lowest. Any other value leaves the whole
                                    // series at 0.
                                    if (ChartType == 1)
                                    {
                                        if (newmodel.Num != null)
                                        {
                                            marr[i] = newmodel.Num.Value;
                                        }
                                        else
                                        {
                                            marr[i] = 0;
                                        }
                                    }
                                    else if (ChartType == 2)
                                    {
                                        if (newmodel.AvgPrice != null)
                                        {
                                            marr[i] = newmodel.AvgPrice.Value;
                                        }
                                        else
                                        {
                                            marr[i] = 0;
                                        }
                                    }
                                    else if (ChartType == 3)
                                    {
                                        if (newmodel.MaxPrice != null)
                                        {
                                            marr[i] = newmodel.MaxPrice.Value;
                                        }
                                        else
                                        {
                                            marr[i] = 0;
                                        }
                                    }
                                    else if (ChartType == 4)
                                    {
                                        if (newmodel.MinPrice != null)
                                        {
                                            marr[i] = newmodel.MinPrice.Value;
                                        }
                                        else
                                        {
                                            marr[i] = 0;
                                        }
                                    }
                                }
                                else
                                {
                                    marr[i] = 0;
                                }
                            }
                            else
                            {
                                marr[i] = 0;
                            }
                        }
                    }
                    DT_OrderCountData smodel = new DT_OrderCountData();
                    // The series takes the product's description as its name.
                    smodel.name = list[k].ProductDesc;
                    smodel.data = marr;
                    sumlist.Add(smodel);
                }
            }

            json.categories = categories;
            JavaScriptSerializer js = new JavaScriptSerializer();
            // The series list is sent as a JSON string inside Data, not as a nested object, so the
            // client must parse it again.
            string Data = js.Serialize(sumlist);
            json.Data = Data;
            return json;
        }
        #endregion

        #region 货物打印
        [WebMethod(EnableSession = true)]
        public List<HW_GoodsPrintModel> GetPrintGoods(int Type, string Name, string Code, DateTime? SDate, DateTime? EDate)
        {
            // Returns goods rows for printing, filtered by the data layer on type, name, code and
            // date range.
            Pages.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            HuoWuData hwData = new HuoWuData();

            // The end date is moved forward one day before the query, which lets the range cover
            // the whole end day when the query compares below it.
            if (EDate != null)
                EDate = EDate.Value.AddDays(1);
                

            List<HW_GoodsPrintModel> list = hwData.GetPrintGoods(CompanyId, Type, Name, Code, SDate, EDate);

            return list;
        }
        #endregion

        #region 库存报告
        /// <summary>
        /// 获取货物在库列表
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public JsonModel<List<HW_GoodsLeft>> GetList_GoodsLeft(string PostionCode, string GoodsName, int StoreId,
                                    int PageIndex, int PageSize)
        {
            // Returns one page of stock-on-hand rows for the company, filterable by position code,
            // store, and goods code or old code, ordered by detail, store and position.
            HuoWuData hwData = new HuoWuData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);

            #region 封装条件
            RefParameterCollection parameters = new RefParameterCollection();
            parameters.Add("f.CompanyId", "=", CompanyId, System.Data.DbType.Int32);
            if (PostionCode != "")
                parameters.Add("d.PostionCode", "=", PostionCode, System.Data.DbType.String);

            if (StoreId > 0)
                parameters.Add("c.StoreId", "=", StoreId, System.Data.DbType.String);

            if (GoodsName != "")
            {
                // The opening parenthesis in the first field text and the "or" and ")" arguments
                // on the second entry join the two code comparisons as one alternative, so a match
                // on either the new or the old code passes.
                parameters.Add("(f.GoodsCode", "=", GoodsName, System.Data.DbType.String);
                parameters.Add("f.GoodsOldCode", "=", GoodsName, "or", ")", System.Data.DbType.String);
            }

            #endregion

            var json = new JsonModel<List<HW_GoodsLeft>>();
            string orderby = " a.DetailId,a.StoreId,a.PostionId";
            int rowCount = 0;

            json.DataSource = hwData.GetList_GoodsLeft(parameters, PageIndex, PageSize, orderby, out rowCount);
            json.RowCount = rowCount;

            return json;
        }

        /// <summary>
        /// 获取货物在库列表 ExcelUrl
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string GetList_GoodsLeftExcel(string PostionCode, string GoodsName, int StoreId )
        {
            // Runs the same filters as GetList_GoodsLeft without paging and exports the rows to
            // Excel. It returns the string produced by the exporter.
            HuoWuData hwData = new HuoWuData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);

            #region 封装条件
            RefParameterCollection parameters = new RefParameterCollection();
            parameters.Add("f.CompanyId", "=", CompanyId, System.Data.DbType.Int32);
            if (PostionCode != "")
                parameters.Add("d.PostionCode", "=", PostionCode, System.Data.DbType.String);

            if (StoreId > 0)
                parameters.Add("c.StoreId", "=", StoreId, System.Data.DbType.String);

            if (GoodsName != "")
            {
                parameters.Add("(f.GoodsCode", "=", GoodsName, System.Data.DbType.String);
                parameters.Add("f.GoodsOldCode", "=", GoodsName, "or", ")", System.Data.DbType.String);
            }

            #endregion
            string orderby = "a.DetailId,a.StoreId,a.PostionId";

            System.Data.DataTable dt = new System.Data.DataTable();
            dt = hwData.GetList_GoodsLeftExcel(parameters, orderby);

            // Each entry maps a result column to its sheet header. Only these nine columns appear
            // in the export, in this order.
            TableColumnCollection _columns = new TableColumnCollection();
            _columns.Add("GoodsOldCode", "编码", System.Data.DbType.String, "");
            _columns.Add("GoodsCode", "新编码", System.Data.DbType.String, "");
            _columns.Add("GoodsName", "名称", System.Data.DbType.String, "");
            _columns.Add("TypeCode", "型号", System.Data.DbType.String, "");
            _columns.Add("TypeDesc", "规格描述", System.Data.DbType.String, "");
            _columns.Add("GoodsNum", "实际数量", System.Data.DbType.String, "");
            _columns.Add("LockNum", "匹配锁定数量", System.Data.DbType.String, "");
            _columns.Add("PostionDesc", "库位", System.Data.DbType.String, "");
            _columns.Add("pk", "盘库", System.Data.DbType.String, "");

            MicrosoftExcel xlsEx = new MicrosoftExcel();

            return xlsEx.Export(dt, _columns);
        }

        /// <summary>
        /// 获取货物在库列表
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<HW_GoodsLeft> GetList_GoodsLeftList(string PostionCode, string GoodsName, int StoreId)
        {
            // Runs the same filters as GetList_GoodsLeft without paging and returns all matching
            // rows as typed objects converted from the DataTable.
            HuoWuData hwData = new HuoWuData();
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);

            #region 封装条件
            RefParameterCollection parameters = new RefParameterCollection();
            parameters.Add("f.CompanyId", "=", CompanyId, System.Data.DbType.Int32);
            if (PostionCode != "")
                parameters.Add("d.PostionCode", "=", PostionCode, System.Data.DbType.String);

            if (StoreId > 0)
                parameters.Add("c.StoreId", "=", StoreId, System.Data.DbType.String);

            if (GoodsName != "")
            {
                parameters.Add("(f.GoodsCode", "=", GoodsName, System.Data.DbType.String);
                parameters.Add("f.GoodsOldCode", "=", GoodsName, "or", ")", System.Data.DbType.String);
            }

            #endregion

            string orderby = "a.DetailId,a.StoreId,a.PostionId";
            System.Data.DataTable dt = new System.Data.DataTable();
            dt = hwData.GetList_GoodsLeftList(parameters, orderby);
            return DataTableExtension.ToList<HW_GoodsLeft>(dt);
        }
        #endregion
    }
}
