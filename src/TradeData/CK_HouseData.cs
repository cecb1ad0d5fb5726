/*
 * Reads and writes warehouses, storage positions and the stock lots held at them, plus scan-import
 * records, FBA countries and tracking-compare rows, all through DbHelper with positional @pN
 * parameters. CK_HouseData handles warehouses and positions: counts for code clashes, the in-use
 * check before a warehouse is removed, position-code renames and moving stock between positions.
 * The split and drain moves walk the lots that HuoWuData.GetGoodsCKInList returns, in that order,
 * taking from each until the requested count is used up. HuoWuData resolves a scanned code to a
 * goods detail through CK_HouseData before it moves stock.
 */
using System;
using System.Collections.Generic;
using NetLibrary.Data;
using TradeModel;

namespace TradeData
{
    /// <summary>仓库和库位</summary>
    public partial class CK_HouseData
    {
        public List<CK_StoreHouse> GetStoreHouseList(int CompanyId)
        {
            return DbHelper.Query<CK_StoreHouse>("select * from CK_StoreHouse where CompanyId=@p0 order by StoreId", CompanyId);
        }

        public List<CK_StoreHouse> GetUseStoreHouse(int CompanyId)
        {
            return DbHelper.Query<CK_StoreHouse>("select * from CK_StoreHouse where CompanyId=@p0 and IsUse=1 order by StoreId", CompanyId);
        }

        public CK_StoreHouse GetStoreHouseModel(int StoreId)
        {
            return DbHelper.First<CK_StoreHouse>("select * from CK_StoreHouse where StoreId=@p0", StoreId);
        }

        /// <summary>别的仓库已用这个编码的个数</summary>
        public int IsStoreCode(int StoreId, string StoreCode)
        {
            // Excluding the warehouse's own StoreId lets a save of an unchanged code count 0. A
            // new warehouse can pass 0 so that every row is compared, assuming ids start above 0.
            // A null code is compared as an empty string.
            return Convert.ToInt32(DbHelper.Scalar("select count(*) from CK_StoreHouse where StoreId<>@p0 and StoreCode=@p1", StoreId, StoreCode ?? ""));
        }

        public int SaveStoreHouse(CK_StoreHouse model)
        {
            return DbHelper.Save(model, "CK_StoreHouse", "StoreId");
        }

        /// <summary>仓库里的库位和库存批数(大于 0 时仓库在用)</summary>
        public int IsStore(int StoreId)
        {
            // Adds the number of positions to the number of lots with stock still above 0.
            // Example: 2 positions and 3 stocked lots give 5. Emptied lots (GoodsNum 0) do not
            // count, so a warehouse whose stock has all gone out reads 0 once its positions are
            // removed.
            return Convert.ToInt32(DbHelper.Scalar("select (select count(*) from CK_StorePostion where StoreId=@p0) + (select count(*) from HW_GoodsInList where StoreId=@p0 and GoodsNum>0)", StoreId));
        }

        public void DeleteStoreHouse(int StoreId)
        {
            DbHelper.Execute("delete from CK_StoreHouse where StoreId=@p0", StoreId);
        }

        public void UpdateStoreHouse(int StoreId, int IsUse)
        {
            DbHelper.Execute("update CK_StoreHouse set IsUse=@p1 where StoreId=@p0", StoreId, IsUse);
        }

        public List<CK_StorePostion> GetStorePostion(int StoreId)
        {
            return DbHelper.Query<CK_StorePostion>("select * from CK_StorePostion where StoreId=@p0 order by PostionCode", StoreId);
        }

        /// <summary>仓库的库位；IsLS 为 -1 时全部，否则只要临时(1)或正式(0)的</summary>
        public List<CK_StorePostion> GetStorePostionForTM(int StoreId, int IsLS)
        {
            // The @p1=-1 test turns the filter off. A null IsLS is read as 0, so positions with no
            // flag appear when 0 is asked for.
            return DbHelper.Query<CK_StorePostion>("select * from CK_StorePostion where StoreId=@p0 and (@p1=-1 or coalesce(IsLS,0)=@p1) order by PostionCode", StoreId, IsLS);
        }

        public List<CK_StorePostion> GetStorePostionList(RefParameterCollection where, int PageIndex, int PageSize, string Sort, ref int RowCount)
        {
            // The {where} placeholder is filled by DbHelper.QueryPage from the where collection.
            // RowCount receives the total row count through its out parameter.
            return DbHelper.QueryPage<CK_StorePostion>("select * from CK_StorePostion where {where}", where, Sort, PageIndex, PageSize, out RowCount);
        }

        /// <summary>仓库(0 时任一仓库)里这个编码的库位 id，没有时为 0</summary>
        public int IsStorePostionCode(int StoreId, string PostionCode)
        {
            // With several matches the lowest PostionId wins. When nothing matches, Scalar's null
            // becomes 0 through the ?? before conversion, so 0 means "no such code".
            return Convert.ToInt32(DbHelper.Scalar("select PostionId from CK_StorePostion where (@p0=0 or StoreId=@p0) and PostionCode=@p1 order by PostionId limit 1", StoreId, PostionCode ?? "") ?? 0);
        }

        /// <summary>别的库位已用这个编码的个数</summary>
        public int IsPostionCode(int PostionId, string PostionCode)
        {
            return Convert.ToInt32(DbHelper.Scalar("select count(*) from CK_StorePostion where PostionId<>@p0 and PostionCode=@p1", PostionId, PostionCode ?? ""));
        }

        public int SaveGoodsPostion(CK_StorePostion model)
        {
            return DbHelper.Save(model, "CK_StorePostion", "PostionId");
        }

        public void DeleteStorePostion(int PostionId)
        {
            DbHelper.Execute("delete from CK_StorePostion where PostionId=@p0", PostionId);
        }

        /// <summary>改库位编码：IsMH 1 时把仓库里以 OldCode 开头的都换成 NewCode 开头；返回改了几个</summary>
        public int UpdatePostionCode(int StoreId, int IsMH, string OldCode, string NewCode)
        {
            if (IsMH == 1)
            {
                // Prefix rename: the new prefix is joined to whatever follows the old prefix.
                // Example: OldCode "A1", NewCode "B2", code "A1-03": substring from position
                // length("A1")+1=3 gives "-03", so the result is "B2-03". Only positions in the
                // given warehouse change.
                return DbHelper.Execute("update CK_StorePostion set PostionCode=@p2 || substring(PostionCode from length(@p1) + 1) where StoreId=@p0 and PostionCode like @p1 || '%'", StoreId, OldCode, NewCode);
            }
            // Exact rename: only positions whose whole code equals OldCode are changed.
            return DbHelper.Execute("update CK_StorePostion set PostionCode=@p2 where StoreId=@p0 and PostionCode=@p1", StoreId, OldCode, NewCode);
        }

        /// <summary>公司这个编码的库位，没有时为 null</summary>
        internal static CK_StorePostion PostionByCode(int CompanyId, string PostionCode)
        {
            // Matches across every warehouse of the company. The lowest PostionId is taken when a
            // code repeats.
            return DbHelper.First<CK_StorePostion>("select * from CK_StorePostion where CompanyId=@p0 and PostionCode=@p1 order by PostionId limit 1", CompanyId, PostionCode);
        }

        /// <summary>扫描的编码是库位还是公司货物的 SKU</summary>
        public CK_ScanCode GetStorePostionId(int CompanyId, string Code)
        {
            // The first branch yields position rows (SType 1, with their StoreId). The second
            // yields at most one goods detail (SType 2) whose SKU1 to SKU4 holds the code, taken
            // only from goods with State 1. The outer limit keeps one row of the union, and
            // callers read SType to tell the kinds apart.
            return DbHelper.First<CK_ScanCode>(@"select PostionId as Id, 1 as SType, StoreId from CK_StorePostion where CompanyId=@p0 and PostionCode=@p1
                union all (select d.DetailId, 2, null from HW_GoodsDetail d join HW_GoodsInfo g on g.GoodsId=d.GoodsId where g.CompanyId=@p0 and g.State=1 and @p1 in (d.SKU1, d.SKU2, d.SKU3, d.SKU4) order by d.DetailId limit 1)
                limit 1", CompanyId, Code ?? "");
        }

        /// <summary>规格在仓库调出库位上的库存都调到 PostionId；返回调了几批</summary>
        public int UpdateSKUToPostion(int DetailId, int PostionId, int StoreId, int OldPostionId)
        {
            // @p2 only selects the source lots. The target StoreId is read from the target
            // position's own row, so a move to a position in another warehouse also changes the
            // lot's warehouse. Lots with GoodsNum 0 stay where they are.
            return DbHelper.Execute("update HW_GoodsInList set PostionId=@p1, StoreId=(select StoreId from CK_StorePostion where PostionId=@p1) where DetailId=@p0 and StoreId=@p2 and PostionId=@p3 and GoodsNum>0", DetailId, PostionId, StoreId, OldPostionId);
        }

        /// <summary>规格在库位上的 num 件调到编码为 NewPostionCode 的库位(先入的先调)</summary>
        public void UpdateGoodsPostionCode(int StoreId, int DetailId, int PostionId, string NewPostionCode, int num)
        {
            // The target is found by code alone, without a company or warehouse filter, taking the
            // lowest PostionId. If nothing matches, to is null and the first lot processed throws
            // when to.StoreId is read.
            CK_StorePostion to = DbHelper.First<CK_StorePostion>("select * from CK_StorePostion where PostionCode=@p0 order by PostionId limit 1", NewPostionCode);
            foreach (HW_GoodsInList lot in new HuoWuData().GetGoodsCKInList(DetailId, StoreId, PostionId))
            {
                if (num <= 0) break;
                // Takes no more than the lot holds. Example: num 5 with lots of 3 and 4: the first
                // lot gives 3 (num 2 left), the second gives 2, and the loop then stops at num 0.
                int take = Math.Min(num, lot.GoodsNum.Value);
                // The source lot is reduced and a new lot is inserted at the target with the taken
                // count. It copies ChaseId, prices and InDate from the source, but its lock count
                // starts at 0. A lot fully taken remains with GoodsNum 0.
                DbHelper.Execute(@"update HW_GoodsInList set GoodsNum=GoodsNum-@p1 where InId=@p0;
                    insert into HW_GoodsInList (DetailId, StoreId, PostionId, ChaseId, GoodsNum, GoodsLockNum, Price, PostPrice, InDate, InUserId)
                    select DetailId, @p2, @p3, ChaseId, @p1, 0, Price, PostPrice, InDate, InUserId from HW_GoodsInList where InId=@p0", lot.InId, take, to.StoreId, to.PostionId);
                num -= take;
            }
        }

        /// <summary>盘库：规格在库位上的 num 件出掉(先入的先出)</summary>
        public void UpdateGoodsOut(int StoreId, int DetailId, int PostionId, int num)
        {
            foreach (HW_GoodsInList lot in new HuoWuData().GetGoodsCKInList(DetailId, StoreId, PostionId))
            {
                if (num <= 0) break;
                // GoodsNum.Value throws if a lot has a null count.
                int take = Math.Min(num, lot.GoodsNum.Value);
                DbHelper.Execute("update HW_GoodsInList set GoodsNum=GoodsNum-@p1 where InId=@p0", lot.InId, take);
                // The same negative amount is passed to HuoWuData.AddStock for the detail,
                // alongside each lot decrement. If num exceeds the lots' total, only what the lots
                // hold is removed.
                HuoWuData.AddStock(DetailId, -take);
                num -= take;
            }
        }
    }

    public partial class HuoWuData
    {
        /// <summary>库位上的库存(按货物名称、编号或 SKU 找)</summary>
        public List<HW_GoodsInList> GetCKGoodsList(int StoreId, int PostionId, string Name)
        {
            // A StoreId or PostionId of 0 turns off that filter, and an empty Name returns all
            // lots with stock. The name text matches anywhere in GoodsName, but GoodsCode and SKU1
            // must match exactly. Left joins keep lots whose position or warehouse row is gone,
            // with null code and name.
            return DbHelper.Query<HW_GoodsInList>(@"select l.*, p.PostionCode, h.StoreName, g.GoodsCode, g.GoodsName, d.SKU1, d.TypeDesc from HW_GoodsInList l
                join HW_GoodsDetail d on d.DetailId=l.DetailId join HW_GoodsInfo g on g.GoodsId=d.GoodsId
                left join CK_StorePostion p on p.PostionId=l.PostionId left join CK_StoreHouse h on h.StoreId=l.StoreId
                where l.GoodsNum>0 and (@p0=0 or l.StoreId=@p0) and (@p1=0 or l.PostionId=@p1)
                and (@p2='' or g.GoodsName like '%' || @p2 || '%' or g.GoodsCode=@p2 or d.SKU1=@p2) order by l.InId", StoreId, PostionId, Name ?? "");
        }

        public void MoveCKGoods(int OldStoreId, int OldPostionId, int InId, int NewStoreId, int NewPostionId)
        {
            // The old store and position act as a guard. If the lot has moved since it was read,
            // no row matches and nothing changes.
            DbHelper.Execute("update HW_GoodsInList set StoreId=@p3, PostionId=@p4 where InId=@p2 and StoreId=@p0 and PostionId=@p1", OldStoreId, OldPostionId, InId, NewStoreId, NewPostionId);
        }

        /// <summary>SKU 的库存都放到编码为 PostionCode 的库位：0 库位不存在，1 没有这个 SKU，2 改好了</summary>
        public int UpdateSKUPostion(int CompanyId, string SKU, string PostionCode)
        {
            CK_StorePostion pos = CK_HouseData.PostionByCode(CompanyId, PostionCode);
            // The position is looked up first, so an unknown position returns 0 even when the SKU
            // is also unknown.
            if (pos == null) return 0;
            CK_ScanCode code = new CK_HouseData().GetStorePostionId(CompanyId, SKU);
            // A code that resolves to a position (SType 1) is treated as "no such SKU".
            if (code == null || code.SType != 2) return 1;
            // Every lot of the detail with stock, in any warehouse, moves to the position. Emptied
            // lots keep their old place.
            DbHelper.Execute("update HW_GoodsInList set StoreId=@p1, PostionId=@p2 where DetailId=@p0 and GoodsNum>0", code.Id, pos.StoreId, pos.PostionId);
            return 2;
        }

        public int SaveScanImportRecord(HW_ScanImportRecord model)
        {
            // Fills the time with the local clock only when the caller left it null.
            model.InDate = model.InDate ?? DateTime.Now;
            return DbHelper.Save(model, "HW_ScanImportRecord", "Id");
        }

        public List<HW_ScanImportRecord> GetScanImportRecordList(int CompanyId, int ScanType)
        {
            return DbHelper.Query<HW_ScanImportRecord>("select * from HW_ScanImportRecord where CompanyId=@p0 and ScanType=@p1 order by Id desc", CompanyId, ScanType);
        }

        public HW_ScanImportRecord GetScanImportRecordModel(int Id)
        {
            return DbHelper.First<HW_ScanImportRecord>("select * from HW_ScanImportRecord where Id=@p0", Id);
        }
    }

    public partial class BaseService
    {
        /// <summary>可以发 FBA 的国家(系统的和公司的)</summary>
        public List<JC_Country> GetFbaCountry(int CompanyId)
        {
            // Rows with CompanyId 0 are shared by all companies and are listed next to the
            // company's own rows.
            return DbHelper.Query<JC_Country>("select * from JC_Country where CompanyId in (0, @p0) and IsFba=1 order by Code", CompanyId);
        }

        public int SaveTrackCompare(WL_TrackCompare model)
        {
            return DbHelper.Save(model, "WL_TrackCompare", "Id");
        }

        public int SaveTrackCompareDetail(WL_TrackCompareDetail model)
        {
            return DbHelper.Save(model, "WL_TrackCompareDetail", "Id");
        }

        public void DeleteTrackCompare(int Id)
        {
            // Detail rows go first, then the master, in one command.
            DbHelper.Execute("delete from WL_TrackCompareDetail where MasterId=@p0; delete from WL_TrackCompare where Id=@p0", Id);
        }

        public List<WL_TrackCompare> GetWL_TrackCompareList()
        {
            return DbHelper.Query<WL_TrackCompare>("select * from WL_TrackCompare order by Id desc");
        }
    }
}
