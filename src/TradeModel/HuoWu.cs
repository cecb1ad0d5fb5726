/*
 * Holds goods-side records: goods with their specifications (SKUs), stock batches on storage
 * positions, categories, and inbound and outbound documents with their lines. It also covers Excel
 * import rows, properties, competitor sales tracking, chart data and stock reports. Every type is
 * a [Serializable] property bag with no logic. Several classes nest child lists: HW_Goods holds
 * its specifications, suppliers and images, HW_GoodsDetail its batches, and HW_GoodsOutDetail the
 * batches an outbound line drew from. Those lists stay null until a caller assigns them. Inbound
 * and outbound data comes in several shapes, from bare id rows to views with goods names and
 * position codes added for display.
 */
using System;
using System.Collections.Generic;

namespace TradeModel
{
    /// <summary>货物；Supplier 是供应商 id，SupplierId 是供应商名称的列表(只读)</summary>
    [Serializable]
    public class HW_Goods
    {
        public int? GoodsId { get; set; }
        public int? CompanyId { get; set; }
        public int? SortId { get; set; }
        public string SortName { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsOldCode { get; set; }
        public string GoodsName { get; set; }
        /// <summary>
        /// Supplier (int?) and SupplierId (string) are independent auto-properties, so setting one
        /// never changes the other. SupplierName and SupplierList are likewise separate from both.
        /// </summary>
        public int? Supplier { get; set; }
        public string SupplierId { get; set; }
        public string SupplierName { get; set; }
        public int? IsGYS { get; set; }
        public decimal? GoodsPrice { get; set; }
        public decimal? InPrice { get; set; }
        public decimal? NowPrice { get; set; }
        public decimal? PostPrice { get; set; }
        public decimal? Weight { get; set; }
        public int? Solid { get; set; }
        /// <summary>
        /// This count on the goods sits beside the per-specification GoodsNum values in GoodsList.
        /// Nothing here keeps it equal to their sum, so specifications holding 4 and 6 do not by
        /// themselves make it 10.
        /// </summary>
        public int? GoodsNum { get; set; }
        public int? NoGoods { get; set; }
        public int? State { get; set; }
        /// <summary>
        /// GoodsImageIds, FirstImgUrl and ImgList are stored separately, and none is derived from
        /// another here.
        /// </summary>
        public string GoodsImageIds { get; set; }
        public string FirstImgUrl { get; set; }
        public DateTime? InDate { get; set; }
        public DateTime? UpdateDate { get; set; }
        public string UpdateName { get; set; }
        public List<HW_GoodsDetail> GoodsList { get; set; }
        public List<JC_Supplier> SupplierList { get; set; }
        public List<JC_Resource> ImgList { get; set; }
    }

    /// <summary>货物的规格(SKU)；GoodsNum 是库存，GoodsInNum 采购在途，GoodsPlanNum 订单需求</summary>
    [Serializable]
    public class HW_GoodsDetail
    {
        public int? DetailId { get; set; }
        public int? GoodsId { get; set; }
        public string TypeCode { get; set; }
        public string TypeDesc { get; set; }
        /// <summary>
        /// These are eight independent SKU strings, and the class requires none of them to be set
        /// or unique.
        /// </summary>
        public string SKU1 { get; set; }
        public string SKU2 { get; set; }
        public string SKU3 { get; set; }
        public string SKU4 { get; set; }
        public string SKU5 { get; set; }
        public string SKU6 { get; set; }
        public string SKU7 { get; set; }
        public string SKU8 { get; set; }
        public decimal? Price { get; set; }
        public decimal? PostPrice { get; set; }
        public decimal? Weight { get; set; }
        public int? Solid { get; set; }
        /// <summary>
        /// The stock counts are separate nullable ints. A caller computing GoodsNum − GoodsLockNum
        /// gets 10 − 4 = 6, but gets null if either value is null.
        /// </summary>
        public int? GoodsNum { get; set; }
        public int? GoodsInNum { get; set; }
        public int? GoodsLockNum { get; set; }
        public int? GoodsOutNum { get; set; }
        public int? GoodsPlanNum { get; set; }
        public string GoodsImageIds { get; set; }
        public string FirstImgUrl { get; set; }
        public int? TypeNo { get; set; }
        /// <summary>
        /// Holds HW_GoodsInList batch rows, so one position holding two batches appears as two
        /// entries.
        /// </summary>
        public List<HW_GoodsInList> GoodsPostion { get; set; }
        public List<JC_Resource> ImgList { get; set; }
    }

    /// <summary>库位上的一批库存(入库时生成，出库时减少)</summary>
    [Serializable]
    public class HW_GoodsInList
    {
        public int? InId { get; set; }
        /// <summary>销售利润里是订单货物的 DT_OrderGoods.Id(Price、PostPrice 是它的单件进价、国内运费)</summary>
        public int? Id { get; set; }
        public int? DetailId { get; set; }
        public int? StoreId { get; set; }
        public int? PostionId { get; set; }
        public string PostionCode { get; set; }
        public string StoreName { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
        public string SKU1 { get; set; }
        public string TypeDesc { get; set; }
        public int? ChaseId { get; set; }
        public int? GoodsNum { get; set; }
        public int? GoodsLockNum { get; set; }
        /// <summary>
        /// Price and PostPrice are per batch, so stock of one specification can carry several
        /// costs, one for each batch.
        /// </summary>
        public decimal? Price { get; set; }
        public decimal? PostPrice { get; set; }
        public DateTime? InDate { get; set; }
        public int? InUserId { get; set; }
    }

    /// <summary>货物分类</summary>
    [Serializable]
    public class HW_GoodsSortModel
    {
        public int? SortId { get; set; }
        public int? CompanyId { get; set; }
        public string SortName { get; set; }
        public string SortCode { get; set; }
        public string EnglishCode { get; set; }
        /// <summary>
        /// Each category row links to its parent row through ParentId, which lets the rows form a
        /// hierarchy.
        /// </summary>
        public int? ParentId { get; set; }
        public string ParentCode { get; set; }
        public string ParentSort { get; set; }
        public int? Layer { get; set; }
        /// <summary>
        /// SortNo is a string, so ordering on it is textual, and "10" sorts before "9".
        /// </summary>
        public string SortNo { get; set; }
    }

    /// <summary>新货物编号：分类的英文编码和下一个流水号</summary>
    [Serializable]
    public class HW_GoodsCode
    {
        public string GoodsCode { get; set; }
        /// <summary>
        /// SortCode is a non-nullable int, so an object created without it reads 0 rather than
        /// null.
        /// </summary>
        public int SortCode { get; set; }
    }

    /// <summary>
    /// A link row attached to a goods item by GoodsId. LinkUrl is a plain string with no format
    /// check here.
    /// </summary>
    [Serializable]
    public class HW_BuyLink
    {
        public int? LinkId { get; set; }
        public int? GoodsId { get; set; }
        public string LinkUrl { get; set; }
        public string LinkName { get; set; }
    }

    /// <summary>货物在哪些店铺上架</summary>
    [Serializable]
    public class HW_Shop
    {
        /// <summary>
        /// Each row holds one goods–shop pair, so a goods item listed in three shops has three
        /// rows.
        /// </summary>
        public int? Id { get; set; }
        public int? GoodsId { get; set; }
        public int? ShopId { get; set; }
    }

    /// <summary>平台和它的店铺</summary>
    [Serializable]
    public class JC_Plat
    {
        public string PlatName { get; set; }
        public List<JC_Shop> ShopList { get; set; }
    }

    /// <summary>出库单</summary>
    [Serializable]
    public class HW_GoodsOutRecord
    {
        public int? OutId { get; set; }
        public int? CompanyId { get; set; }
        public string OutCode { get; set; }
        /// <summary>
        /// OutNum is stored on the record and is not computed here from the outbound lines.
        /// </summary>
        public int? OutNum { get; set; }
        public string Remark { get; set; }
        public DateTime? InDate { get; set; }
        public int? InUserId { get; set; }
    }

    /// <summary>出库的一行：从一个库位出多少</summary>
    [Serializable]
    public class HW_GoodsOutCK
    {
        public int? Id { get; set; }
        public int? OutId { get; set; }
        public int? DetailId { get; set; }
        public int? StoreId { get; set; }
        public int? PostionId { get; set; }
        /// <summary>
        /// OutNum and GoodsNum are separate counts, and nothing here limits OutNum to GoodsNum.
        /// </summary>
        public int? OutNum { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
        public string SKU1 { get; set; }
        public string TypeDesc { get; set; }
        public string StoreName { get; set; }
        public string PostionCode { get; set; }
        public int? GoodsNum { get; set; }
    }

    /// <summary>
    /// An outbound line for one specification at one position, with OutInnerInList recording which
    /// batches it drew from. Taking 5 from batches that hold 3 and 4 could give two
    /// HW_GoodsOutInnerIn rows, with Num 3 and 2.
    /// </summary>
    [Serializable]
    public class HW_GoodsOutDetail
    {
        public int? Id { get; set; }
        public int? OutId { get; set; }
        public int? DetailId { get; set; }
        public int? StoreId { get; set; }
        public int? PostionId { get; set; }
        public int? OutNum { get; set; }
        public List<HW_GoodsOutInnerIn> OutInnerInList { get; set; }
    }

    /// <summary>出库取自哪批库存</summary>
    [Serializable]
    public class HW_GoodsOutInnerIn
    {
        public int? Id { get; set; }
        /// <summary>
        /// OutDetailId points back to the outbound line and InId to the batch drawn from, and Num
        /// is how many came from that batch.
        /// </summary>
        public int? OutDetailId { get; set; }
        public int? InId { get; set; }
        public int? Num { get; set; }
    }

    /// <summary>出库单的明细，带货物资料</summary>
    [Serializable]
    public class HW_GoodsOutDetailList
    {
        public int? Id { get; set; }
        public int? OutId { get; set; }
        public int? DetailId { get; set; }
        public int? OutNum { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
        public string SKU1 { get; set; }
        public string TypeDesc { get; set; }
        public string StoreName { get; set; }
        public string PostionCode { get; set; }
    }

    /// <summary>货物规格在库位上的库存</summary>
    [Serializable]
    public class HW_GoodsCKDetail
    {
        public int? DetailId { get; set; }
        public int? GoodsId { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
        public string SKU1 { get; set; }
        public string TypeCode { get; set; }
        public string TypeDesc { get; set; }
        public int? StoreId { get; set; }
        public string StoreName { get; set; }
        public int? PostionId { get; set; }
        public string PostionCode { get; set; }
        public int? GoodsNum { get; set; }
    }

    /// <summary>入库单</summary>
    [Serializable]
    public class HW_GoodsInRecord
    {
        public int? Id { get; set; }
        public int? CompanyId { get; set; }
        public string InCode { get; set; }
        public int? InNum { get; set; }
        public string Remark { get; set; }
        public DateTime? InDate { get; set; }
        public int? InUserId { get; set; }
    }

    /// <summary>入库的一行：放到哪个库位多少</summary>
    [Serializable]
    public class HW_GoodsInRK
    {
        public int? InId { get; set; }
        public int? DetailId { get; set; }
        public int? StoreId { get; set; }
        public int? PostionId { get; set; }
        public int? InNum { get; set; }
        public decimal? Price { get; set; }
        public int? InUserId { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
        public string SKU1 { get; set; }
        public string TypeDesc { get; set; }
        public string PostionCode { get; set; }
    }

    /// <summary>入库单的明细，带货物资料</summary>
    [Serializable]
    public class HW_GoodsInRecordDetail
    {
        public int? Id { get; set; }
        public int? InId { get; set; }
        public int? DetailId { get; set; }
        public int? StoreId { get; set; }
        public int? PostionId { get; set; }
        public int? InNum { get; set; }
        public decimal? Price { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
        public string SKU1 { get; set; }
        public string TypeDesc { get; set; }
        public string StoreName { get; set; }
        public string PostionCode { get; set; }
    }

    /// <summary>Excel 导入的一行货物</summary>
    [Serializable]
    public class HW_GoodsExcelModel
    {
        /// <summary>
        /// The numeric fields here are non-nullable, so any left unset read as 0 (for example
        /// Weight 0m and GoodsNum 0). An unset value cannot then be told apart from a real zero.
        /// </summary>
        public int CompanyId { get; set; }
        public int InUserId { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
        public string GoodsEg { get; set; }
        public int GoodsNo { get; set; }
        /// <summary>
        /// Up to three category levels, each given as a name (SortName1 to SortName3) paired with
        /// an English code (EnglishCode1 to EnglishCode3).
        /// </summary>
        public string SortName1 { get; set; }
        public string SortName2 { get; set; }
        public string SortName3 { get; set; }
        public string EnglishCode1 { get; set; }
        public string EnglishCode2 { get; set; }
        public string EnglishCode3 { get; set; }
        public string SKU1 { get; set; }
        public string SKU2 { get; set; }
        public string SKU3 { get; set; }
        public string SKU4 { get; set; }
        public string TypeCode { get; set; }
        public string TypeDesc { get; set; }
        public decimal Price { get; set; }
        public decimal Weight { get; set; }
        public decimal PostPrice { get; set; }
        public int GoodsNum { get; set; }
        /// <summary>
        /// Postion is given as text, not as a PostionId, so the caller has to resolve it to a
        /// position row.
        /// </summary>
        public string Postion { get; set; }
    }

    /// <summary>货物属性和它的值</summary>
    [Serializable]
    public class JC_Property
    {
        public int? Id { get; set; }
        public int? CompanyId { get; set; }
        public string PropertyName { get; set; }
        public List<JC_PropertyDetail> DetailList { get; set; }
    }

    /// <summary>
    /// A single value of a property, linked to its JC_Property by PropertyId.
    /// </summary>
    [Serializable]
    public class JC_PropertyDetail
    {
        public int? Id { get; set; }
        public int? CompanyId { get; set; }
        public int? PropertyId { get; set; }
        public string DetailName { get; set; }
    }

    /// <summary>商品对比(一组对手产品)</summary>
    [Serializable]
    public class CP_ProductCompare
    {
        public int? Id { get; set; }
        public int? CompanyId { get; set; }
        public string CompareName { get; set; }
        public int? PlatId { get; set; }
        public int? IsUse { get; set; }
        public DateTime? InDate { get; set; }
        public int? InUserId { get; set; }
    }

    /// <summary>
    /// One tracked product within a compare group. ProductId is a string, so ids of any form fit.
    /// </summary>
    [Serializable]
    public class CP_ProductCompareDetail
    {
        public int? Id { get; set; }
        public int? CompareId { get; set; }
        public string ProductId { get; set; }
        public string ProductDesc { get; set; }
    }

    /// <summary>对手产品的一条成交记录</summary>
    [Serializable]
    public class CP_ProductCompareRecord
    {
        public int? Id { get; set; }
        public int? DetailId { get; set; }
        public string rid { get; set; }
        public string memberid { get; set; }
        public string name { get; set; }
        public string countryName { get; set; }
        public decimal? price { get; set; }
        public int? quantity { get; set; }
        public DateTime? date { get; set; }
    }

    /// <summary>对手产品某天的销量和价格</summary>
    [Serializable]
    public class CP_ProductCount
    {
        public int? DetailId { get; set; }
        /// <summary>
        /// Countdate is a string rather than a DateTime, so sorting or range checks on it are
        /// textual and depend on its format.
        /// </summary>
        public string Countdate { get; set; }
        public int? Num { get; set; }
        public decimal? AvgPrice { get; set; }
        public decimal? MaxPrice { get; set; }
        public decimal? MinPrice { get; set; }
    }

    /// <summary>平台评价接口的一页成交记录</summary>
    [Serializable]
    public class BuyProductList
    {
        public List<BuyProduct> records { get; set; }
    }

    [Serializable]
    public class BuyProduct
    {
        public string id { get; set; }
        public string memberid { get; set; }
        public string name { get; set; }
        public string countryName { get; set; }
        public decimal? price { get; set; }
        public int? quantity { get; set; }
        public DateTime? date { get; set; }
        /// <summary>
        /// star and buyerFeedback are kept as strings, and star is not parsed into a number here.
        /// </summary>
        public string star { get; set; }
        public string buyerFeedback { get; set; }
    }

    /// <summary>图表：横轴和各条数据(Data 是 DT_OrderCountData 列表的 JSON)</summary>
    [Serializable]
    public class DT_OrderNum
    {
        /// <summary>
        /// categories holds the x-axis labels, and Data holds the series as JSON. Each series' data
        /// array lines up with categories by index, so three categories pair with three values per
        /// series.
        /// </summary>
        public string[] categories { get; set; }
        public string Data { get; set; }
        /// <summary>表格的列和格(订单统计)；Error 是不能统计的原因</summary>
        public List<DT_OrderCountItem> listItem { get; set; }
        public List<DT_OrderCount1> listData { get; set; }
        public string Error { get; set; }
    }

    [Serializable]
    public class DT_OrderCountItem
    {
        public string name { get; set; }
        public string dataname { get; set; }
    }

    /// <summary>
    /// One chart series. data is a fixed-length decimal array whose size is set when the series is
    /// built, with one value for each category.
    /// </summary>
    [Serializable]
    public class DT_OrderCountData
    {
        public string name { get; set; }
        public decimal[] data { get; set; }
    }

    /// <summary>要打印标签的货物</summary>
    [Serializable]
    public class HW_GoodsPrintModel
    {
        public int? DetailId { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
        public string SKU1 { get; set; }
        public string TypeDesc { get; set; }
        public string PostionCode { get; set; }
        public int? Num { get; set; }
    }

    /// <summary>库存报告的一行</summary>
    [Serializable]
    public class HW_GoodsLeft
    {
        public int? DetailId { get; set; }
        public int? StoreId { get; set; }
        public int? PostionId { get; set; }
        public string GoodsOldCode { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
        public string TypeCode { get; set; }
        public string TypeDesc { get; set; }
        public int? GoodsNum { get; set; }
        public int? LockNum { get; set; }
        public string StoreName { get; set; }
        public string PostionDesc { get; set; }
        public string pk { get; set; }
        /// <summary>
        /// NewPostionCode and IsOut are strings, so a target position and an out flag arrive as
        /// text; IsOut is not a bool.
        /// </summary>
        public string NewPostionCode { get; set; }
        public int? OutNum { get; set; }
        public string IsOut { get; set; }
    }
}
