/*
 * Script-callable web service for warehouses, their positions, stock moves between positions, scan
 * records and freight-comparison spreadsheet imports. Most methods begin with
 * Pages.Login(Session), which throws when the session has no UserId; they then read CompanyId from
 * the session and hand the work to CK_HouseData, HuoWuData or BaseService. Results come back as
 * lists, as integer status codes that the calling script must interpret, or as message strings in
 * which an empty string means no problem. Two plain public methods, IsPostionCode(string) and
 * IsPostionGoods, lack WebMethod and act as validation passes that UpdateSKUPostionForTM and
 * UpdatePostionGoods run before writing anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Services;
using System.Web.Configuration;
using TradeModel;
using TradeData;
using NetLibrary;
using NetLibrary.Data;



namespace TradeManage.CangKu
{
    /// <summary>
    /// ScriptService lets page script call these methods with JSON; EnableSession on each WebMethod
    /// is what makes Session readable inside it, and without it Session would be null.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Script.Services.ScriptService]
    public class CangKuServer : System.Web.Services.WebService
    {

        [WebMethod]
        public string HelloWorld()
        {
            return "Hello World";
        }

        /// <summary>
        /// Returns every warehouse for the caller's company. Convert.ToInt32 turns a missing
        /// CompanyId into 0 instead of throwing, so the Login check on UserId is the only session
        /// guard.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public List<CK_StoreHouse> GetStoreHouseInfo()
        {
            Pages.Login(Session);
            CK_HouseData bll = new CK_HouseData();
            Int32 CompanyId = Convert.ToInt32(Session["CompanyId"]);
            List<CK_StoreHouse> list = bll.GetStoreHouseList(CompanyId);
            return list;
        }
        /// <summary>
        /// Same flow as GetStoreHouseInfo, but the list comes from CK_HouseData.GetUseStoreHouse
        /// for the session company.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public List<CK_StoreHouse> GetUseStoreHouse()
        {
            Pages.Login(Session);
            CK_HouseData bll = new CK_HouseData();
            Int32 CompanyId = Convert.ToInt32(Session["CompanyId"]);
            List<CK_StoreHouse> list = bll.GetUseStoreHouse(CompanyId);
            return list;
        }




        /// <summary>
        ///根据仓库获取仓库库位记录
        /// </summary>
        /// <param name="StoreId"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<CK_StorePostion> GetStorePostion(Int32 StoreId)
        {
            // The position lookup is keyed only by the StoreId argument passed in.
            Pages.Login(Session);
            CK_HouseData bll = new CK_HouseData();
            Int32 CompanyId = Convert.ToInt32(Session["CompanyId"]);
            List<CK_StorePostion> list = bll.GetStorePostion(StoreId);
            return list;

        }

        /// <summary>
        /// Checks each position code with IsStorePostionCode(0, code) and appends "code + not-found
        /// text;" for every zero result. Example: codes A1 and B2 with only B2 unknown give B2
        /// followed by the not-found text and a semicolon. A null or all-valid list yields an empty
        /// string.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string IsPostionCode(List<CK_StorePostion> list)
        {
            Pages.Login(Session);
            CK_HouseData bll = new CK_HouseData();
            string tip = "";
            if (list != null)
            {
                foreach (var model in list)
                {
                    if (bll.IsStorePostionCode(0, model.PostionCode) == 0)
                    {
                        tip += model.PostionCode + "库位编码不存在;";
                    }
                }
            }

            return tip;
        }
        /// <summary>
        /// Same as GetStorePostion, but the IsLS flag is passed through unchanged to the data
        /// layer.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public List<CK_StorePostion> GetStorePostionForTM(Int32 StoreId, Int32 IsLS)
        {
            Pages.Login(Session);
            CK_HouseData bll = new CK_HouseData();
            Int32 CompanyId = Convert.ToInt32(Session["CompanyId"]);
            List<CK_StorePostion> list = bll.GetStorePostionForTM(StoreId, IsLS);
            return list;

        }
        /// <summary>
        /// Paged position list filtered by StoreId = StoreId. totalCount is passed by ref so the
        /// data layer can fill in the total match count, which goes to RowCount while DataSource
        /// holds just the requested page; PageIndex, PageSize and Sort are forwarded unchanged.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public JsonModel<List<CK_StorePostion>> GetStorePostionList(Int32 StoreId, Int32 PageIndex, Int32 PageSize, string Sort)
        {

            CK_HouseData bll = new CK_HouseData();
            RefParameterCollection pcoll = new RefParameterCollection();
            pcoll.Add("StoreId", "=", StoreId, System.Data.DbType.Int32);
            JsonModel<List<CK_StorePostion>> jsonModel = new JsonModel<List<CK_StorePostion>>();
            int totalCount = 0;
            jsonModel.DataSource = bll.GetStorePostionList(pcoll, PageIndex, PageSize, Sort, ref  totalCount);
            jsonModel.RowCount = totalCount;
            return jsonModel;

        }

        /// <summary>
        /// 保存仓库
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]

        public int SaveStore(CK_StoreHouse model)
        {
            // Returns 0 without saving when IsStoreCode, given this store's id and code, reports a
            // match; otherwise it returns SaveStoreHouse's result. CompanyId is always overwritten
            // from the session, so the client value is never stored.
            Pages.Login(Session);
            Int32 CompanyId = Convert.ToInt32(Session["CompanyId"]);
            CK_HouseData bll = new CK_HouseData();
            if (bll.IsStoreCode((Int32)model.StoreId, model.StoreCode) > 0)
            {
                return 0;
            }
            model.CompanyId = CompanyId;
            // Commas are trimmed only from the ends of the id lists, e.g. ",3,5," becomes "3,5";
            // null and the literal "0" are left untouched.
            if ((model.UseShop != null) && (model.UseShop != "0"))
            {
                model.UseShop = model.UseShop.Trim(',');
            }
            if ((model.UseCountry != null) && (model.UseCountry != "0"))
            {
                model.UseCountry = model.UseCountry.Trim(',');
            }
            int scount = bll.SaveStoreHouse(model);
            return scount;
        }

        /// <summary>
        /// 保存库位
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public int SaveGoodsPostion(CK_StorePostion model)
        {
            // Returns -1 when IsPostionCode reports the code as already used, which differs from
            // SaveStore's 0; callers must tell these apart from SaveGoodsPostion's result.
            Pages.Login(Session);
            Int32 CompanyId = Convert.ToInt32(Session["CompanyId"]);
            CK_HouseData bll = new CK_HouseData();
            if (bll.IsPostionCode((Int32)model.PostionId, model.PostionCode) > 0)
            {
                return -1;
            }
            int scount = bll.SaveGoodsPostion(model);
            return scount;
        }

        /// <summary>
        /// 获取仓库的模型
        /// </summary>
        /// <param name="StoreId"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public CK_StoreHouse GetStoreModel(Int32 StoreId)
        {
            // Fetches one warehouse by id via GetStoreHouseModel.
            Pages.Login(Session);
            Int32 CompanyId = Convert.ToInt32(Session["CompanyId"]);
            CK_HouseData bll = new CK_HouseData();
            CK_StoreHouse model = bll.GetStoreHouseModel(StoreId);
            return model;
        }


        /// <summary>
        /// 获取店铺列表
        /// </summary>
        /// <param name="ShopIds">选中的ID</param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<JC_Plat> GetShopList(string ShopIds)
        {
            // Builds a per-platform shop list for a picker. Shops whose id appears in the
            // comma-separated ShopIds get IsCheck = true; e.g. ",3,7," becomes ["3","7"], which
            // marks shops 3 and 7, while ids with no matching shop are ignored. Each segment must
            // parse as an integer, or Convert.ToInt32 throws FormatException, so "3,,7" fails.
            Pages.Login(Session);
            Int32 CompanyId = Convert.ToInt32(Session["CompanyId"]);
            HuoWuData hwBll = new HuoWuData();
            BaseService shopBll = new BaseService();
            List<JC_Shop> SList = shopBll.GetShopList(CompanyId, 0);
            if (ShopIds != "")
            {
                string[] ShopId = ShopIds.Trim(',').Split(',');
                JC_Shop SModel = null;
                for (var i = 0; i < ShopId.Length; i++)
                {
                    SModel = SList.Find(n => n.ShopId == Convert.ToInt32(ShopId[i]));
                    if (SModel != null)
                    {
                        SModel.IsCheck = true;
                    }
                }
            }
            List<JC_Plat> platList = new List<JC_Plat>();
            // Platform types come from the "ptlx" base code, and the loop starts at index 1, so
            // the first entry never becomes a platform group.
            List<JC_BaseCodeDetail> ptlist = BaseService.GetPlatBaseCode(0, "ptlx");
            //更具平台获取店铺列表
            for (var i = 1; i < ptlist.Count; i++)
            {
                JC_Plat pModel = new JC_Plat();
                pModel.PlatName = ptlist[i].Name;
                if (SList != null)
                {
                    // Shops are matched by PlatType == SortNo. FindAll returns an empty list
                    // rather than null, so whenever SList is non-null each platform from index 1
                    // onward is added, even one with no shops.
                    pModel.ShopList = SList.FindAll(n => n.PlatType == ptlist[i].SortNo);
                }
                if (pModel.ShopList != null)
                {
                    platList.Add(pModel);
                }
            }
            return platList;
        }


        /// <summary>
        /// Marks IsCheck on every company FBA country whose Code exactly equals one of the
        /// comma-separated values; the comparison is ordinal and case-sensitive, and repeated codes
        /// just set the flag again.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public List<JC_Country> GetFbaCountry(string CountryIds)
        {
            Pages.Login(Session);
            Int32 CompanyId = Convert.ToInt32(Session["CompanyId"]);
            HuoWuData hwBll = new HuoWuData();
            BaseService shopBll = new BaseService();
            List<JC_Country> SList = shopBll.GetFbaCountry(CompanyId);
            if (CountryIds != "")
            {
                string[] cIds = CountryIds.Trim(',').Split(',');
                for (var i = 0; i < cIds.Length; i++)
                {
                    for (var j = 0; j < SList.Count; j++)
                    {
                        if (SList[j].Code == cIds[i])
                        {
                            SList[j].IsCheck = true;
                        }
                    }
                }
            }
            return SList;
        }

        /// <summary>
        /// Returns 1 and deletes nothing when IsStore reports the warehouse as in use; otherwise it
        /// deletes the warehouse and returns 0.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public int DeleteStore(Int32 StoreId)
        {
            Pages.Login(Session);
            CK_HouseData bll = new CK_HouseData();
            if (bll.IsStore(StoreId) > 0)//验证仓库是否在使用
            {
                return 1;
            }
            bll.DeleteStoreHouse(StoreId);
            return 0;
        }

        /// <summary>
        /// Deletes the position directly, with no in-use check and no result returned.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public void DeletePostion(Int32 PostionId)
        {
            Pages.Login(Session);
            CK_HouseData bll = new CK_HouseData();
            bll.DeleteStorePostion(PostionId);

        }
        /// <summary>
        /// 启用禁用仓库
        /// </summary>
        /// <param name="StoreId"></param>
        /// <param name="IsUse"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public int UpdateStoreHouse(Int32 StoreId, Int32 IsUse)
        {
            // Only disabling (IsUse == 0) is blocked for a warehouse in use, returning 1; enabling
            // always proceeds, and 0 means the update ran.
            Pages.Login(Session);
            CK_HouseData bll = new CK_HouseData();
            if (IsUse == 0 && bll.IsStore(StoreId) > 0)//验证仓库不是不在使用
            {
                return 1;
            }
            bll.UpdateStoreHouse(StoreId, IsUse);
            return 0;
        }

        /// <summary>
        /// 获取库存信息
        /// </summary>
        /// <param name="StoreId"></param>
        /// <param name="PostionId"></param>
        /// <param name="Name"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<HW_GoodsInList> GetCKGoodsList(Int32 StoreId, Int32 PostionId, string Name)
        {
            // Passes the warehouse, position and name filters straight to
            // HuoWuData.GetCKGoodsList.
            Pages.Login(Session);
            HuoWuData bll = new HuoWuData();
            List<HW_GoodsInList> list = bll.GetCKGoodsList(StoreId, PostionId, Name);
            return list;
        }

        /// <summary>
        /// Issues one MoveCKGoods call per entry with the old and new store and position ids. If a
        /// call throws, moves already issued are not undone here. A null list does nothing.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public void MoveCKGoods(List<CK_StoreMove> list)
        {
            Pages.Login(Session);
            HuoWuData bll = new HuoWuData();
            if (list != null)
            {
                foreach (var model in list)
                {
                    bll.MoveCKGoods(model.OldStoreId, model.OldPostionId, model.InId, model.NewStoreId, model.NewPostionId);
                }
            }
        }

        /// <summary>
        /// Sets the position of each newline-separated SKU. Trim also strips a trailing '\r', so
        /// Windows line endings work. State 0 (position code missing) replaces the whole message
        /// and stops the loop; state 1 appends the untrimmed SKU line; any other state is silent.
        /// Example: "A\nB" with results 2 then 1 returns "B\n", and an empty message becomes the
        /// success text.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string UpdateSKUPostion(string SKUS, string PostionCode)
        {
            Pages.Login(Session);
            Int32 CompanyId = Convert.ToInt32(Session["CompanyId"]);
            HuoWuData bll = new HuoWuData();

            string tip = "";
            if (SKUS.Trim() != "")
            {
                string[] skus = SKUS.Trim().Split('\n');
                for (var i = 0; i < skus.Length; i++)
                {
                    int state = bll.UpdateSKUPostion(CompanyId, skus[i].Trim(), PostionCode.Trim());
                    if (state == 0)
                    {
                        tip = "库位编号不存在";
                        break;
                    }
                    else if (state == 1)
                    {
                        tip += skus[i] + "\n";
                    }
                }
            }
            if (tip == "")
            {
                tip = "保存成功";
            }
            return tip;
        }

        /// <summary>
        /// Passes the constant 1 as the second argument; UpdateSKUPostionForTM saves its records
        /// with ScanType 1.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public List<HW_ScanImportRecord> GetScanImportRecord()
        {
            Pages.Login(Session);
            Int32 CompanyId = Convert.ToInt32(Session["CompanyId"]);
            HuoWuData bll = new HuoWuData();
            List<HW_ScanImportRecord> list = bll.GetScanImportRecordList(CompanyId, 1);
            return list;
        }



        /// <summary>
        /// Dry run of a scan list, without WebMethod, so it is reachable only from server code.
        /// Lines are read in order: an SType 1 line sets the current position, and an SType 2 line
        /// is goods that need a position set before it. Example: "P1\nG1\nX\nG2" has P1 set the
        /// position, G1 pass, X unknown (error, position reset to 0), then G2 fails because no
        /// position is set.
        /// </summary>
        public string IsPostionCode(string SKUS)
        {
            Pages.Login(Session);
            Int32 CompanyId = Convert.ToInt32(Session["CompanyId"]);
            CK_HouseData bll = new CK_HouseData();
            string tip = "";
            if (SKUS.Trim() != "")
            {
                string[] skus = SKUS.Trim().Split('\n');
                //判断这一行是库位还是条码
                //判断库位是不是存在
                int PostionId = 0;
                for (var i = 0; i < skus.Length; i++)
                {
                    var vost = bll.GetStorePostionId(CompanyId, skus[i].Trim());
                    if (vost == null || vost.Id == null)//找不到库位或者货物
                    {
                        PostionId = 0;
                        tip += skus[i].Trim() + "找不到对应库位或者货物\n";
                    }
                    else
                    {

                        if (vost.SType == 1)
                        {
                            PostionId = (Int32)vost.Id;
                        }
                        else if (PostionId == 0 && vost.SType == 2)
                        {
                            tip += skus[i].Trim() + "货物之前没有扫描库位编号\n";
                        }
                    }
                }
            }
            return tip;
        }
        /// <summary>
        /// 调货
        /// </summary>
        /// <param name="SKUS"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string UpdateSKUPostionForTM(string SKUS, Int32 StoreId, string PostionCode)
        {
            // Moves scanned goods out of source position PostionCode in StoreId. First the source
            // code must resolve within StoreId, and its id becomes OldPostionId. Then the whole
            // scan must pass IsPostionCode, so one bad line stops everything before any write.
            Pages.Login(Session);
            CK_HouseData Hbll = new CK_HouseData();
            int OldPostionId = 0;
            OldPostionId = Hbll.IsStorePostionCode(StoreId, PostionCode);
            if (OldPostionId <= 0)
            {
                return "调出仓库库位编码不存在";
            }
            string tip = IsPostionCode(SKUS);
            if (tip != "")
            {
                return tip;
            }
            Int32 CompanyId = Convert.ToInt32(Session["CompanyId"]);
            Int32 UserId = Convert.ToInt32(Session["UserId"]);
            tip = "";
            if (SKUS.Trim() != "")
            {
                string[] skus = SKUS.Trim().Split('\n');
                //判断这一行是库位还是条码
                //判断库位是不是存在
                int PostionId = 0;
                // Second pass over the same lines: SType 1 sets the target position, and each
                // SType 2 id after it is moved by UpdateSKUToPostion. Example: "P1\nG1" with P1 id
                // 12 and G1 id 40 calls UpdateSKUToPostion(40, 12, StoreId, OldPostionId). A
                // result of 0 means no stock was found at the source position.
                for (var i = 0; i < skus.Length; i++)
                {
                    // Reset on every line so a position line never triggers a move.
                    int Mnum = 0;
                    var vost = Hbll.GetStorePostionId(CompanyId, skus[i].Trim());
                    if (vost == null || vost.Id == null)//找不到库位或者货物
                    {
                        PostionId = 0;
                        continue;
                    }
                    else
                    {

                        if (vost.SType == 1)
                        {
                            PostionId = (Int32)vost.Id;
                            Int32 StoreIdS = (Int32)vost.StoreId;//获取调入仓库
                        }
                        else if (vost.SType == 2)
                        {
                            Mnum = (Int32)vost.Id;
                        }
                    }
                    if (PostionId > 0 && Mnum > 0)
                    {
                        int num = Hbll.UpdateSKUToPostion(Mnum, PostionId, StoreId, OldPostionId);
                        if (num == 0)
                        {
                            tip += skus[i].Trim() + "没有在调出库位找到库存\n";
                        }
                    }
                }
            }
            if (tip == "")
            {
                tip = "";
            }
            // The scan record with the raw SKUS text and ScanType 1 is saved whenever validation
            // passed, even if some lines reported no stock.
            HuoWuData hwBll = new HuoWuData();
            HW_ScanImportRecord model = new HW_ScanImportRecord();
            model.CompanyId = CompanyId;
            model.InUserId = UserId;
            model.Title = DateTime.Now.ToString("yyyy-MM-dd HH:mm") + "扫描记录";
            model.ScanType = 1;
            model.ScanContent = SKUS;
            hwBll.SaveScanImportRecord(model);
            return tip;
        }

        [WebMethod(EnableSession = true)]
        public int UpdatePostionCode(Int32 StoreId, int IsMH, string OldCode, string NewCode)
        {
            // When IsMH is 0, NewCode must not already exist, or -1 is returned; for any other
            // IsMH value no duplicate check runs and the data-layer state is returned as is.
            Pages.Login(Session);
            Int32 CompanyId = Convert.ToInt32(Session["CompanyId"]);
            CK_HouseData bll = new CK_HouseData();
            if (IsMH == 0)
            {
                if (bll.IsPostionCode(0, NewCode) > 0)
                {
                    return -1;
                }
            }
            int state = bll.UpdatePostionCode(StoreId, IsMH, OldCode, NewCode);
            return state;
        }

        [WebMethod(EnableSession = true)]
        public HW_ScanImportRecord GetScanImportRecordModel(Int32 Id)
        {
            // Loads one scan record by id via HuoWuData.
            Pages.Login(Session);
            HuoWuData bll = new HuoWuData();
            HW_ScanImportRecord model = bll.GetScanImportRecordModel(Id);
            return model;
        }
        /// <summary>
        /// Validation pass for UpdatePostionGoods. It does not call Login itself and relies on its
        /// caller. Only non-empty NewPostionCode values are checked. The counter i is 1-based and
        /// increases for every row, including skipped ones, so a missing code in the third row is
        /// reported as row 3 followed by the code.
        /// </summary>
        public string IsPostionGoods(List<HW_GoodsLeft> list)
        {
            Int32 CompanyId = Convert.ToInt32(Session["CompanyId"]);
            string msg = "";
            CK_HouseData bll = new CK_HouseData();
            if (list != null)
            {
                int i = 1;
                foreach (var model in list)
                {
                    if (!string.IsNullOrEmpty(model.NewPostionCode))
                    {
                        if (bll.IsPostionCode(0, model.NewPostionCode) == 0)
                        {
                            msg += "第" + i.ToString() + "行库位编号" + model.NewPostionCode + "不存在；";
                        }
                    }
                    i++;
                }
            }
            return msg;
        }
        /// <summary>
        /// Nothing is written unless every row passes IsPostionGoods. Each row then moves OutNum to
        /// the new code when both are set. If IsOut is "true" in any letter case, the remainder
        /// GoodsNum - OutNum, when positive, goes to UpdateGoodsOut. Example: GoodsNum 10, OutNum
        /// 4, IsOut "True" moves 4 and sends 6. The success text is returned regardless of what the
        /// calls return.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string UpdatePostionGoods(List<HW_GoodsLeft> list)
        {
            Pages.Login(Session);
            Int32 CompanyId = Convert.ToInt32(Session["CompanyId"]);
            string mst = IsPostionGoods(list);
            if (mst != "")
            {
                return mst;
            }
            CK_HouseData bll = new CK_HouseData();
            if (list != null)
            {
                foreach (var model in list)
                {
                    if (model.OutNum > 0 && model.NewPostionCode != "")
                    {
                        bll.UpdateGoodsPostionCode((int)model.StoreId, (int)model.DetailId, (int)model.PostionId, model.NewPostionCode, (int)model.OutNum);
                    }
                    if (model.IsOut.ToLower() == "true")
                    {
                        int num = (int)model.GoodsNum - (int)model.OutNum;
                        if (num > 0)
                        {
                            bll.UpdateGoodsOut((int)model.StoreId, (int)model.DetailId, (int)model.PostionId, num);
                        }
                    }
                }
            }


            return "提交成功";
        }

        /// <summary>
        /// Imports a freight-comparison sheet. FileName is relative to the application base
        /// directory and must resolve inside it and exist. A master WL_TrackCompare row is saved
        /// first, and its id becomes MasterId for each detail row. The sheet must have the
        /// tracking-number, weight and freight columns; the order-number column is optional.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string ExcelSaveTrackCompare(string FileName, Int32 Month, Int32 Year, string Name, Int32 PostId)
        {
            Pages.Login(Session);
            if (string.IsNullOrEmpty(FileName))
            {
                return "要导入的文件路径不能为空";
            }
            string FilePath = ResolveImportPath(FileName);
            if (FilePath == null || !System.IO.File.Exists(FilePath))
            {
                return "要导入的文件路径不存在";
            }
            Int32 CompanyId = Convert.ToInt32(Session["CompanyId"]);
            try
            {
                WL_TrackCompare model = new WL_TrackCompare();
                model.Id = 0;
                model.Month = Month;
                model.Year = Year;
                model.Name = Name;
                model.PostId = PostId;
                model.InDate = DateTime.Now;
                model.InUserId = Convert.ToInt32(Session["UserId"]);
                BaseService bll = new BaseService();
                int mstrid = bll.SaveTrackCompare(model);//获取数据行的ID
                MicrosoftExcel excel = new MicrosoftExcel();
                DataTable dt = excel.ImportExcel(FilePath);
                string remind = "";
                //检查是不是有需要的列
                if (!dt.Columns.Contains("运单号")) { remind += "导入文件没有运单号 列"; }
                if (!dt.Columns.Contains("重量")) { remind += "导入文件没有 重量 列"; }
                if (!dt.Columns.Contains("运费")) { remind += "导入文件没有 运费 列"; }
                if (!string.IsNullOrEmpty(remind))
                {
                    return remind + ";请重新下载模板导入";
                }
                Int32 UserId = Convert.ToInt32(Session["UserId"]);
                int okCount = 0;
                for (var i = 0; i < dt.Rows.Count; i++)
                {
                    WL_TrackCompareDetail mst = new WL_TrackCompareDetail();
                    mst.InDate = DateTime.Now;
                    // Empty cells come back as DBNull, whose ToString is empty, so these != ""
                    // tests are what skip blank cells and leave the fields unset.
                    if (dt.Rows[i]["运单号"].ToString() != "")
                    {
                        mst.TrackCode = dt.Rows[i]["运单号"].ToString().Trim();
                    }
                    if (dt.Columns.Contains("订单号"))
                    {
                        mst.OrderCode = dt.Rows[i]["订单号"].ToString().Trim();
                    }
                    mst.State = 0;
                    try
                    {
                        if (dt.Rows[i]["重量"] != null && dt.Rows[i]["重量"].ToString() != "")
                        {
                            mst.Weight = Convert.ToDecimal(dt.Rows[i]["重量"].ToString().Trim());
                        }
                    }
                    catch (Exception)
                    {
                        // Reports i + 2 as the row number, e.g. the first data row (i = 0) becomes
                        // row 2, matching a sheet whose first row holds the headers. The row is
                        // skipped and not counted.
                        remind += "第" + (i + 2).ToString() + " 行的重量必须是数字<br/>";
                        continue;
                    }
                    try
                    {
                        if (dt.Rows[i]["运费"] != null && dt.Rows[i]["运费"].ToString() != "")
                        {
                            mst.Fee = Convert.ToDecimal(dt.Rows[i]["运费"].ToString().Trim());
                        }
                    }
                    catch (Exception)
                    {
                        remind += "第" + (i + 2).ToString() + " 行的重量运费是数字<br/>";
                        continue;
                    }
                    mst.MasterId = mstrid;
                    bll.SaveTrackCompareDetail(mst);
                    okCount++;
                }
                // Any row errors come first, followed by the success text and the count of saved
                // rows; e.g. 5 rows with one bad weight give that error plus a count of 4.
                if (remind == "")
                {
                    remind = "导入成功;" + okCount.ToString() + "条";
                }
                else
                {
                    remind = remind + "导入成功;" + okCount.ToString() + "条";
                }
                return remind;
            }
            catch (Exception ex)
            {
                return "文件导入失败！请确定模板格式是否正确，或者重新下载模板，填写数据，重新导入！！！" + ex.Message;
            }
        }

        /// <summary>
        /// Joins the base directory and fileName by plain concatenation, then normalizes with
        /// GetFullPath and returns null if that throws. A trailing separator is added to baseDir so
        /// a sibling such as C:\site2\ cannot pass the prefix test for C:\site\. Example:
        /// "Upload\a.xls" resolves under the base directory and is accepted, while "..\a.xls"
        /// resolves outside it and returns null.
        /// </summary>
        private static string ResolveImportPath(string fileName)
        {
            string baseDir = System.IO.Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);
            if (!baseDir.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                baseDir += System.IO.Path.DirectorySeparatorChar;
            }
            string fullPath;
            try
            {
                fullPath = System.IO.Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + fileName);
            }
            catch (Exception)
            {
                return null;
            }
            if (!fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return fullPath;
        }

        [WebMethod(EnableSession = true)]
        public void DeleteTrackCompare(Int32 Id)
        {
            // Deletes the comparison master by id through BaseService.
            Pages.Login(Session);
            BaseService bll = new BaseService();
            bll.DeleteTrackCompare(Id);

        }
        [WebMethod(EnableSession = true)]
        public List<WL_TrackCompare> GetTrackCompareList()
        {

            // Returns the list from GetWL_TrackCompareList, which takes no company or user
            // argument.
            Pages.Login(Session);
            BaseService bll = new BaseService();
            List<WL_TrackCompare> list = bll.GetWL_TrackCompareList();
            return list;
        }
    }
}
