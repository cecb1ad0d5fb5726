/*
 * Serializable data classes for purchasing and goods intake. They cover purchase orders with their
 * goods and courier parcels, intake rows, stock change logs, and row shapes used for purchase
 * planning, shortage lists, intake problems and courier tracking. The classes hold no logic. Every
 * value-type member is nullable, so a field that is never set reads as null rather than 0.
 * Purchase goods, parcels and intake rows carry the purchase order's ChaseId, and goods variants
 * are referenced by DetailId or GoodsDetailId.
 */
using System;
using System.Collections.Generic;

namespace TradeModel
{
    /// <summary>采购单：State 0 待审批，1 通过，2 未通过，3 差异入库；GoodsState 0 未到货，1 部分到货，2 已到货，3 异常</summary>
    [Serializable]
    public class CG_Purchase
    {
        /// <summary>
        /// CG_PurchaseGoods, CG_PurchasePost and CG_ChaseInStore carry this same value in their own
        /// ChaseId.
        /// </summary>
        public int? ChaseId { get; set; }
        public int? CompanyId { get; set; }
        public string ChaseCode { get; set; }
        public string BuyCode { get; set; }
        /// <summary>
        /// Supplier is a string here, but CG_GoodsMate and CG_GoodsNoMate hold it as an int and
        /// HW_CGGoods has a string SupplierId, so comparing across these classes needs a
        /// conversion.
        /// </summary>
        public string Supplier { get; set; }
        public string SupplierName { get; set; }
        public string Account { get; set; }
        public int? GoodsNum { get; set; }
        public decimal? GoodsMoney { get; set; }
        public int? State { get; set; }
        public int? GoodsState { get; set; }
        public int? PostState { get; set; }
        public int? CheckUid { get; set; }
        public string CheckContent { get; set; }
        public int? IsCheck { get; set; }
        public int? IsFactory { get; set; }
        public int? OldFactory { get; set; }
        public int? IsBH { get; set; }
        public int? IsZJ { get; set; }
        public int? IsDelete { get; set; }
        public int? PostionId { get; set; }
        public string Remark { get; set; }
        public string ErrorInfo { get; set; }
        public DateTime? BuyDate { get; set; }
        public DateTime? DoneDate { get; set; }
        public DateTime? PostDate { get; set; }
        public DateTime? InDate { get; set; }
        public int? InUserId { get; set; }
        public string InName { get; set; }
        /// <summary>
        /// A plain property that stays null until a caller fills it with the order's
        /// CG_PurchaseGoods rows.
        /// </summary>
        public List<CG_PurchaseGoods> GoodsList { get; set; }
    }

    /// <summary>采购单的货物</summary>
    [Serializable]
    public class CG_PurchaseGoods
    {
        public int? Id { get; set; }
        public int? ChaseId { get; set; }
        public string GoodsCode { get; set; }
        /// <summary>
        /// This is called GoodsDetailId here and in the intake classes, but DetailId in the HW_
        /// classes.
        /// </summary>
        public int? GoodsDetailId { get; set; }
        public int? GoodsNum { get; set; }
        public decimal? GoodsPrice { get; set; }
        public int? InGoodsNum { get; set; }
        public string SKU1 { get; set; }
        public string TypeDesc { get; set; }
    }

    /// <summary>采购单的快递</summary>
    [Serializable]
    public class CG_PurchasePost
    {
        public int? Id { get; set; }
        public int? ChaseId { get; set; }
        public string PostName { get; set; }
        public string PostCode { get; set; }
        public string PostInfo { get; set; }
    }

    /// <summary>采购入库的一行：State 1 入库，2 异常(ErrorDesc)，3 差异入库</summary>
    [Serializable]
    public class CG_ChaseInStore
    {
        public int? Id { get; set; }
        public int? ChaseId { get; set; }
        public int? GoodsDetailId { get; set; }
        public int? StoreId { get; set; }
        public int? GoodsNum { get; set; }
        public int? AddNum { get; set; }
        public decimal? Price { get; set; }
        public int? State { get; set; }
        public string ErrorDesc { get; set; }
        public int? IsCG { get; set; }
        public string DoResult { get; set; }
        public DateTime? InDate { get; set; }
        public int? InUserId { get; set; }
    }

    /// <summary>采购单扫描入库的记录，带货物资料</summary>
    [Serializable]
    public class CG_ChaseInStoreDetail
    {
        public int? Id { get; set; }
        public int? ChaseId { get; set; }
        public int? GoodsDetailId { get; set; }
        public int? GoodsNum { get; set; }
        public int? State { get; set; }
        public string ErrorDesc { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
        public string SKU1 { get; set; }
        public DateTime? InDate { get; set; }
    }

    /// <summary>货物库存变动记录：ChageType 1 入库，2 出库，3 采购在途</summary>
    [Serializable]
    public class HW_Log
    {
        public int? Id { get; set; }
        public int? DetailId { get; set; }
        public int? ChageType { get; set; }
        public int? ChangeNum { get; set; }
        public string InName { get; set; }
        public DateTime? InDate { get; set; }
    }

    /// <summary>采购用的货物规格：BuyNum 本次采购数，OldBuyNum 改之前的</summary>
    [Serializable]
    public class HW_GoodsSPDetail
    {
        public int? Id { get; set; }
        public int? DetailId { get; set; }
        public int? GoodsId { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
        public string SKU1 { get; set; }
        public string TypeDesc { get; set; }
        public int? GoodsNum { get; set; }
        public int? GoodsInNum { get; set; }
        public int? GoodsPlanNum { get; set; }
        public int? LeftNum { get; set; }
        public int? BuyNum { get; set; }
        public int? OldBuyNum { get; set; }
        public decimal? BuyMoney { get; set; }
        public int? InGoodsNum { get; set; }
        public int? CFNum { get; set; }
        public int? ErrorNum { get; set; }
        public int? DFErrorNum { get; set; }
        /// <summary>
        /// Holds CG_ChaseInStore rows, whose State and ErrorDesc describe each problem; it stays
        /// null unless a caller fills it.
        /// </summary>
        public List<CG_ChaseInStore> ErrorList { get; set; }
    }

    /// <summary>要采购的货物规格</summary>
    [Serializable]
    public class HW_CGGoods
    {
        public int? GoodsId { get; set; }
        public int? DetailId { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsOldCode { get; set; }
        public string GoodsName { get; set; }
        public string SKU1 { get; set; }
        public string TypeDesc { get; set; }
        public int? GoodsNum { get; set; }
        public int? GoodsInNum { get; set; }
        public int? GoodsPlanNum { get; set; }
        public int? LeftNum { get; set; }
        public int? DaysNum { get; set; }
        public string SupplierId { get; set; }
        public string BuyName { get; set; }
    }

    /// <summary>缺货的货物规格(可用库存小于 0)</summary>
    [Serializable]
    public class HW_SNGoods
    {
        public int? DetailId { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
        public string SKU1 { get; set; }
        public string TypeDesc { get; set; }
        public int? LeftNum { get; set; }
    }

    /// <summary>采购入库异常</summary>
    [Serializable]
    public class HW_RKErrorGoods
    {
        public int? Id { get; set; }
        public int? ChaseId { get; set; }
        public string ChaseCode { get; set; }
        public int? DetailId { get; set; }
        public string GoodsCode { get; set; }
        public string SKU1 { get; set; }
        public int? GoodsNum { get; set; }
        public string ErrorDesc { get; set; }
        public string DoResult { get; set; }
        public string PostionDesc { get; set; }
        public DateTime? InDate { get; set; }
    }

    /// <summary>采购单货物的入库情况</summary>
    [Serializable]
    public class HW_GoodsCGDetail
    {
        public int? DetailId { get; set; }
        public string GoodsCode { get; set; }
        public string SKU1 { get; set; }
        public string TypeDesc { get; set; }
        public int? GoodsNum { get; set; }
        public int? InGoodsNum { get; set; }
        public string Error { get; set; }
        public int? ErrorNum { get; set; }
    }

    /// <summary>采购备货表的一行</summary>
    [Serializable]
    public class HW_ChaseGoods
    {
        public string GoodsName { get; set; }
        public string SKU1 { get; set; }
        public string TypeDesc { get; set; }
        public decimal? GoodsPrice { get; set; }
        public int? GoodsNum { get; set; }
        public string PostionDesc { get; set; }
    }

    /// <summary>货物分给哪个采购员(由供应商的采购员定)</summary>
    [Serializable]
    public class CG_GoodsMate
    {
        public int? Id { get; set; }
        public int? CompanyId { get; set; }
        public int? GoodsId { get; set; }
        /// <summary>
        /// An int here, unlike the string Supplier of CG_Purchase.
        /// </summary>
        public int? Supplier { get; set; }
        public int? BuyUserId { get; set; }
        public string BuyerName { get; set; }
        public string GoodsCode { get; set; }
        public string SupplierName { get; set; }
    }

    /// <summary>
    /// Carries only the goods and supplier ids that CG_GoodsMate also holds, without the buyer or
    /// name fields.
    /// </summary>
    [Serializable]
    public class CG_GoodsNoMate
    {
        public int? GoodsId { get; set; }
        public int? Supplier { get; set; }
    }

    /// <summary>订单要的货物：IsBuy 1 还要采购</summary>
    [Serializable]
    public class CG_GoodsNoBuyDate
    {
        public int? OrderId { get; set; }
        public int? DetailId { get; set; }
        public int? GoodsNum { get; set; }
        public int? IsBuy { get; set; }
    }

    /// <summary>规格的采购在途数</summary>
    [Serializable]
    public class CG_GoodsNoBuyDateNum
    {
        public int? DetailId { get; set; }
        public int? LeftNum { get; set; }
    }

    /// <summary>快递的物流信息(JSON)</summary>
    [Serializable]
    public class CG_PostInfo
    {
        /// <summary>
        /// Member names here and in CG_PostInfoDetail are lower case, unlike the rest of the model;
        /// renaming them changes the names a name-based serializer reads and writes.
        /// </summary>
        public string failureText { get; set; }
        public List<CG_PostInfoDetail> detail { get; set; }
    }

    /// <summary>
    /// One entry of CG_PostInfo.detail. The time is kept as text rather than a DateTime, so no date
    /// parsing happens when the entry is filled.
    /// </summary>
    [Serializable]
    public class CG_PostInfoDetail
    {
        public string time { get; set; }
        public string info { get; set; }
    }
}
