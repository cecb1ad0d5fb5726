/*
 * Holds warehouse-side records as plain property bags with no behaviour: storehouses, storage
 * positions within them, a move of one stock batch between positions, a scanned code, a scan
 * import log, and an imported carrier bill with its per-waybill lines. Every class is marked
 * [Serializable], so the runtime serializer can persist or transfer it. Nullable value-typed
 * properties start as null, so an unset id or flag can be told apart from zero. The exception is
 * CK_StoreMove, whose plain ints start at 0.
 */
using System;

namespace TradeModel
{
    /// <summary>仓库；UseShop、UseCountry 是用它发货的店铺 id 和国家编码的列表</summary>
    [Serializable]
    public class CK_StoreHouse
    {
        public int? StoreId { get; set; }
        public int? CompanyId { get; set; }
        public string StoreName { get; set; }
        public string StoreCode { get; set; }
        /// <summary>
        /// UseShop and UseCountry are single strings rather than collections, so whatever reads
        /// them must split them to match a shop id or country code.
        /// </summary>
        public string UseShop { get; set; }
        public string UseCountry { get; set; }
        public int? IsUse { get; set; }
    }

    /// <summary>库位；IsLS 1 是临时库位</summary>
    [Serializable]
    public class CK_StorePostion
    {
        public int? PostionId { get; set; }
        public int? CompanyId { get; set; }
        public int? StoreId { get; set; }
        public string PostionCode { get; set; }
        public string PostionDesc { get; set; }
        public int? IsLS { get; set; }
    }

    /// <summary>把一批库存从一个库位调到另一个</summary>
    [Serializable]
    public class CK_StoreMove
    {
        /// <summary>
        /// All five ids are non-nullable ints, so a move built without setting one carries 0 for
        /// it, never null.
        /// </summary>
        public int InId { get; set; }
        public int OldStoreId { get; set; }
        public int OldPostionId { get; set; }
        public int NewStoreId { get; set; }
        public int NewPostionId { get; set; }
    }

    /// <summary>扫描到的编码：SType 1 是库位(Id 库位 id)，2 是货物 SKU(Id 规格 id)</summary>
    [Serializable]
    public class CK_ScanCode
    {
        public int? Id { get; set; }
        public int? SType { get; set; }
        public int? StoreId { get; set; }
    }

    /// <summary>扫描记录</summary>
    [Serializable]
    public class HW_ScanImportRecord
    {
        public int? Id { get; set; }
        public int? CompanyId { get; set; }
        public string Title { get; set; }
        public int? ScanType { get; set; }
        public string ScanContent { get; set; }
        public DateTime? InDate { get; set; }
        public int? InUserId { get; set; }
    }

    /// <summary>物流商的运单账单(导入的 Excel)</summary>
    [Serializable]
    public class WL_TrackCompare
    {
        public int? Id { get; set; }
        public int? Year { get; set; }
        public int? Month { get; set; }
        public string Name { get; set; }
        public int? PostId { get; set; }
        public DateTime? InDate { get; set; }
        public int? InUserId { get; set; }
    }

    /// <summary>
    /// One line of an imported bill. Weight, Fee and State are nullable and have no range enforced
    /// here, so any value, or null, can be stored.
    /// </summary>
    [Serializable]
    public class WL_TrackCompareDetail
    {
        public int? Id { get; set; }
        public int? MasterId { get; set; }
        public string TrackCode { get; set; }
        public string OrderCode { get; set; }
        public decimal? Weight { get; set; }
        public decimal? Fee { get; set; }
        public int? State { get; set; }
        public DateTime? InDate { get; set; }
    }
}
