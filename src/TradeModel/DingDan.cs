/*
 * Holds order-side records passed between layers. These cover the order with its recipient and
 * shipping fields, its goods lines, the stock batches locked for them, split parcels,
 * tracking-number requests and results, and views for printing, merging, statistics, after-sales
 * and stock-out notes. Every class is a [Serializable] property bag, and none has logic apart from
 * the SKU alias on DT_OrderExcelGoods. DT_Order is the base that the saved, Excel and detail order
 * views extend. DT_OrderGoods is the base for the Excel, manual-out and edit goods lines. Status
 * codes are nullable ints, and SendState names the values used in PostState.
 */
using System;
using System.Collections.Generic;

namespace TradeModel
{
    /// <summary>订单(DT_OrderInfo)和它的收件人、物流(DT_OrderXXInfo)；State 1 正常，MateState 0 未匹配、1 已匹配、2 已锁定库存</summary>
    [Serializable]
    public class DT_Order
    {
        public int? OrderId { get; set; }
        public int? CompanyId { get; set; }
        public int? ShopId { get; set; }
        public string ShopName { get; set; }
        public int? PlatId { get; set; }
        public string PlatOrderCode { get; set; }
        public string OrderCode { get; set; }
        public DateTime? OrderDate { get; set; }
        public DateTime? InDate { get; set; }
        public DateTime? PrintDate { get; set; }
        public DateTime? PostDate { get; set; }
        public DateTime? OrderOutDate { get; set; }
        /// <summary>
        /// TotalPrice and RMBPrice are stored side by side, and nothing here converts one into the
        /// other, so each must be filled separately.
        /// </summary>
        public decimal? TotalPrice { get; set; }
        public string MoneyCode { get; set; }
        public decimal? RMBPrice { get; set; }
        public int? State { get; set; }
        public int? MateState { get; set; }
        public int? PrintState { get; set; }
        /// <summary>
        /// Holds a SendState value as an int, for example (int)SendState.ToSend is 3. Reading it
        /// back needs a cast such as (SendState)PostState.Value, which throws when PostState is
        /// null, while an int outside 0 to 3 casts without error.
        /// </summary>
        public int? PostState { get; set; }
        public int? MoneyState { get; set; }
        /// <summary>
        /// IsJoin, IsSpare and IsFba are int? rather than bool, so each has three states: null, 0
        /// and any other number.
        /// </summary>
        public int? IsJoin { get; set; }
        public int? IsSpare { get; set; }
        public int? IsFba { get; set; }
        public int? OrderLevel { get; set; }
        public decimal? MatePrice { get; set; }
        public decimal? MatePostPrice { get; set; }
        public string RevName { get; set; }
        public string RevPhone { get; set; }
        public string RevMoblie { get; set; }
        public string RevCountry { get; set; }
        public string CountryName { get; set; }
        public string CountryCode { get; set; }
        public string RevProvince { get; set; }
        public string RevCity { get; set; }
        public string RevArea { get; set; }
        public string RevAddr { get; set; }
        public string RevPostCode { get; set; }
        public string RevMail { get; set; }
        public int? Post { get; set; }
        public string PostInfo { get; set; }
        public string OnlinePostId { get; set; }
        public string TrackCode { get; set; }
        public int? TrackState { get; set; }
        public decimal? TotalWeight { get; set; }
        public decimal? PostFee { get; set; }
        public int? SendAddr { get; set; }
        public int? IsLeaveWord { get; set; }
        /// <summary>
        /// ErrorInfo and PostError are two independent strings. The class never clears either one,
        /// so a stale message stays until overwritten.
        /// </summary>
        public string ErrorInfo { get; set; }
        public string PostError { get; set; }
        /// <summary>OneWorld 的处理号</summary>
        public string PostOneCode { get; set; }
        /// <summary>物流服务的名称</summary>
        public string LocalPost { get; set; }
        public string PrintTemplateName { get; set; }
        /// <summary>申请到的跟踪号和重量</summary>
        public string TrackInfo { get; set; }
        /// <summary>
        /// Not created by the class; it is null until assigned, so code that loops over it must
        /// check for null first.
        /// </summary>
        public List<DT_OrderGoods> GoodsList { get; set; }
    }

    /// <summary>订单的货物，带匹配到的货物编号和规格</summary>
    [Serializable]
    public class DT_OrderGoods
    {
        public int? Id { get; set; }
        public int? OrderId { get; set; }
        public int? DetailId { get; set; }
        public int? GoodsNum { get; set; }
        public string GoodsSKU { get; set; }
        public string GoodsName { get; set; }
        /// <summary>
        /// LockNum and OutNum are counts kept beside GoodsNum on the same line, and nothing here
        /// keeps them within GoodsNum.
        /// </summary>
        public int? LockNum { get; set; }
        /// <summary>已出库的数</summary>
        public int? OutNum { get; set; }
        public string GoodsCode { get; set; }
        public string SKU1 { get; set; }
        public string TypeDesc { get; set; }
        /// <summary>单价，币种是订单的(MoneyCode)</summary>
        public decimal? GoodsPrice { get; set; }
        public string MoneyCode { get; set; }
        /// <summary>规格的重量(克)、体积(立方厘米)，给物流用</summary>
        public decimal? Weight { get; set; }
        /// <summary>
        /// Solid is an int while Weight is decimal, so volume holds whole units only and weight can
        /// carry fractions.
        /// </summary>
        public int? Solid { get; set; }
        public string GoodsEnglisgName { get; set; }
        /// <summary>报关单价(美元)，没有时 OneWorld 按 5</summary>
        public decimal? BGPrice { get; set; }
    }

    /// <summary>订单货物锁定的一批库存</summary>
    [Serializable]
    public class DT_OrderGoodsOutList
    {
        public int? Id { get; set; }
        public int? OrderGoodsId { get; set; }
        public int? OrderId { get; set; }
        public int? InId { get; set; }
        /// <summary>
        /// Each row ties one order goods line to one batch, so locking 3 from one batch and 2 from
        /// another takes two rows, with LockNum 3 and 2.
        /// </summary>
        public int? LockNum { get; set; }
        /// <summary>手工出库时出库的数</summary>
        public int? OutNum { get; set; }
        /// <summary>
        /// Price and PostPrice sit on each row, so the two rows of one goods line can carry
        /// different costs.
        /// </summary>
        public decimal? Price { get; set; }
        public decimal? PostPrice { get; set; }
    }

    /// <summary>可给订单锁定的一批库存：GoodsNum 是未锁定的数量，带仓库的类型和可用店铺、国家</summary>
    [Serializable]
    public class HW_GoodsLockInList
    {
        public int? InId { get; set; }
        public int? StoreId { get; set; }
        public int? StoreType { get; set; }
        /// <summary>
        /// UseShop and UseCountry are plain strings, as on CK_StoreHouse, so matching a shop id or
        /// country code against them is left to the caller.
        /// </summary>
        public string UseShop { get; set; }
        public string UseCountry { get; set; }
        public int? GoodsNum { get; set; }
        public decimal? Price { get; set; }
        public decimal? PostPrice { get; set; }
    }

    /// <summary>拆分发包的包裹</summary>
    [Serializable]
    public class DT_OrderSpare
    {
        public int? SpareId { get; set; }
        /// <summary>同 SpareId</summary>
        public int? Id { get; set; }
        public int? OrderId { get; set; }
        public string OrderCode { get; set; }
        public string TrackCode { get; set; }
        /// <summary>包裹的物流服务；第一个包裹的记在订单上</summary>
        public int? Post { get; set; }
        /// <summary>页面上包裹的序号，连起它的货物(DT_OrderSpareDetail.BGIndex)</summary>
        public int? BGIndex { get; set; }
    }

    /// <summary>拆分的包裹里的一个订单货物和件数</summary>
    [Serializable]
    public class DT_OrderSpareDetail
    {
        public int? Id { get; set; }
        public int? SpareId { get; set; }
        public int? OrderGoodsId { get; set; }
        /// <summary>
        /// This is how many pieces of the order goods line go into this parcel. Splitting a line of
        /// 5 pieces into two parcels gives two rows, for example 3 and 2.
        /// </summary>
        public int? GoodsNum { get; set; }
        public int? BGIndex { get; set; }
    }

    /// <summary>取跟踪号的结果：Error 空时 TrackCode 是取到的(拆分的包裹以逗号分开)</summary>
    [Serializable]
    public class DT_TrackCode
    {
        public string Error { get; set; }
        /// <summary>
        /// For an unsplit order this holds a single code with no comma. Splitting on ',' therefore
        /// yields one element, so the same parsing works for split and unsplit orders.
        /// </summary>
        public string TrackCode { get; set; }
    }

    /// <summary>要向平台声明发货的订单</summary>
    [Serializable]
    public class DT_TrackBack
    {
        public int? OrderId { get; set; }
        public int? ShopId { get; set; }
        public string PlatOrderCode { get; set; }
        public string TrackCode { get; set; }
        public int? Post { get; set; }
        public int? IsJoin { get; set; }
    }

    /// <summary>订单货物匹配到的规格锁定的一批库存</summary>
    [Serializable]
    public class DT_MateGoodsDetail
    {
        public int? InId { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
        public string SKU1 { get; set; }
        public string TypeDesc { get; set; }
        public string PostionCode { get; set; }
        /// <summary>
        /// LockNum and Price are per batch (InId), so a goods line locked from two batches yields
        /// two rows that may differ in Price.
        /// </summary>
        public int? LockNum { get; set; }
        public decimal? Price { get; set; }
    }

    /// <summary>新订单(手工录入、Excel 导入)：订单和收件人；OrderState 是平台的状态(1 已付款待发货，2 待收货，3 完成或退款)</summary>
    [Serializable]
    public class DT_SaveOrderInfo : DT_Order
    {
        /// <summary>
        /// Extends DT_Order, so a saved order reuses every DT_Order field, including its GoodsList
        /// of DT_OrderGoods. These properties add the entering user and the platform's order and
        /// payment data.
        /// </summary>
        public int? InUserId { get; set; }
        /// <summary>
        /// OrderState is kept apart from the inherited State, so both can be set independently and
        /// neither is derived from the other.
        /// </summary>
        public int? OrderState { get; set; }
        public int? PayState { get; set; }
        public DateTime? PayDate { get; set; }
        /// <summary>买家(旺旺号、支付宝账号)</summary>
        public string CustomID { get; set; }
        /// <summary>买家留言</summary>
        public string LeaveWord { get; set; }
    }

    /// <summary>Excel 导入的订单：OrderCode 是平台的订单号</summary>
    [Serializable]
    public class DT_ExcelOrderInfo : DT_SaveOrderInfo
    {
        /// <summary>
        /// The new keyword hides DT_Order.GoodsList instead of overriding it, so these are two
        /// separate properties. A list assigned here is not seen when the same object is read as
        /// DT_Order or DT_SaveOrderInfo, and the reverse also holds. Code that needs these goods
        /// must hold the reference as DT_ExcelOrderInfo.
        /// </summary>
        public new List<DT_OrderExcelGoods> GoodsList { get; set; }
    }

    /// <summary>Excel 导入的订单货物：SKU 是平台上的</summary>
    [Serializable]
    public class DT_OrderExcelGoods : DT_OrderGoods
    {
        /// <summary>
        /// Adds a CompanyId to the goods line, which DT_OrderGoods itself lacks.
        /// </summary>
        public int? CompanyId { get; set; }
        /// <summary>
        /// Reads and writes the inherited GoodsSKU, so there is one stored value under two names.
        /// Setting SKU to "X1" makes GoodsSKU "X1" too, and the reverse also holds.
        /// </summary>
        public string SKU { get { return GoodsSKU; } set { GoodsSKU = value; } }
    }

    /// <summary>手工出库的订单货物：NowNum 是这次出库的数(默认还没出库的)</summary>
    [Serializable]
    public class DT_OrderOutGoods : DT_OrderGoods
    {
        /// <summary>
        /// With an inherited GoodsNum of 5 and OutNum of 2, the pieces not yet out are 5 − 2 = 3.
        /// NowNum is how many of those leave this time.
        /// </summary>
        public int? NowNum { get; set; }
    }

    /// <summary>订单的发货状态 DT_OrderInfo.PostState</summary>
    public enum SendState
    {
        /// <summary>未发货</summary>
        NoPost = 0,
        /// <summary>已称重、已装箱(发货完成时 State 为 2)</summary>
        Post = 1,
        /// <summary>已声明发货</summary>
        Sent = 2,
        /// <summary>待发货</summary>
        ToSend = 3
    }

    /// <summary>订单申请到的跟踪号；TrackCode2 是第二个号(OneWorld 的处理号)，TrackType 1 向物流接口申请的</summary>
    [Serializable]
    public class DT_TrackCodeApply
    {
        public int? Id { get; set; }
        public int? OrderId { get; set; }
        public string OrderCode { get; set; }
        public int? PostId { get; set; }
        public string TrackCode { get; set; }
        public string TrackCode2 { get; set; }
        public int? TrackType { get; set; }
        public int? State { get; set; }
        /// <summary>
        /// Weight is an int here while DT_Order.TotalWeight is decimal. Copying a weight across
        /// needs an explicit cast, and (int)250.7m truncates to 250.
        /// </summary>
        public int? Weight { get; set; }
        public DateTime? GetDate { get; set; }
        public DateTime? UpdateTime { get; set; }
        public string InName { get; set; }
    }

    /// <summary>订单配货排序的一项</summary>
    [Serializable]
    public class DT_LevelConfig
    {
        public int? Id { get; set; }
        public int? CompanyId { get; set; }
        public int? SortType { get; set; }
        public int? SortNo { get; set; }
    }

    /// <summary>一个订单的详情(订单、收件人、店铺)；Id 是拆分的包裹(扫描、打印包裹时)，不拆分时同 OrderId</summary>
    [Serializable]
    public class DT_OrderModel : DT_Order
    {
        /// <summary>
        /// DT_Order has no Id, so this property is new on the class and hides nothing. It sits
        /// alongside the inherited OrderId.
        /// </summary>
        public int? Id { get; set; }
        /// <summary>实际物流服务的名称</summary>
        public string FactPostInfo { get; set; }
        /// <summary>1 时修改的是订单的复制</summary>
        public int? IfCF { get; set; }
        /// <summary>1 取消库存分配，0 重新匹配</summary>
        public int? NoBuy { get; set; }
        /// <summary>公司称重允许的误差(%)</summary>
        public int? WeightRate { get; set; }
        /// <summary>货物件数</summary>
        public int? GoodsNum { get; set; }
    }

    /// <summary>订单的货物行，修改订单时用</summary>
    [Serializable]
    public class DT_OrderMateGoods : DT_OrderGoods
    {
    }

    /// <summary>合并订单用的订单：货物名称和件数是它各货物的</summary>
    [Serializable]
    public class DT_HBOrder
    {
        public int? OrderId { get; set; }
        public string PlatOrderCode { get; set; }
        public DateTime? OrderDate { get; set; }
        public int? OrderLevel { get; set; }
        public decimal? TotalPrice { get; set; }
        /// <summary>
        /// These fields total all the goods of the order. An order with two goods lines of 2 and 3
        /// pieces shows GoodsNum 5.
        /// </summary>
        public string GoodsName { get; set; }
        public int? GoodsNum { get; set; }
        public string ShopName { get; set; }
        public string RevName { get; set; }
        public string RevAddr { get; set; }
        public int? JoinOrderId { get; set; }
        public string JoinOrderCode { get; set; }
        public int? SubState { get; set; }
    }

    /// <summary>一段时间的订单：单数、货物件数、人民币金额</summary>
    [Serializable]
    public class DT_HisGoods
    {
        /// <summary>
        /// All three fields are nullable, and lifted arithmetic with null gives null (3 + null is
        /// null). Summing several periods therefore needs GetValueOrDefault or an explicit null
        /// check.
        /// </summary>
        public int? OrderNum { get; set; }
        public int? GoodsNum { get; set; }
        public decimal? RMBPrice { get; set; }
    }

    /// <summary>要打印的订单和选的物流服务</summary>
    [Serializable]
    public class DT_OrderPrint
    {
        public int? OrderId { get; set; }
        public int? ExpressID { get; set; }
    }

    /// <summary>打印、称重用的货物：件数、重量(克)、锁定的库存所在库位；SpareId 是拆分的包裹</summary>
    [Serializable]
    public class DT_OrderPrintGoods
    {
        /// <summary>
        /// Lets one list hold goods of several parcels; grouping by SpareId gives one group per
        /// parcel to print or weigh.
        /// </summary>
        public int? SpareId { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
        public string SKU1 { get; set; }
        public string TypeDesc { get; set; }
        public int? GoodsNum { get; set; }
        public decimal? Weight { get; set; }
        public string PostionDesc { get; set; }
    }

    /// <summary>按件锁定时的一件库存(取自 InId 那批)</summary>
    [Serializable]
    public class HW_GoodsInDetail
    {
        /// <summary>
        /// Each object stands for one piece, so locking 3 pieces from batch 7 gives three objects,
        /// all with InId 7.
        /// </summary>
        public int? InId { get; set; }
        public int? OrderGoodsId { get; set; }
        public decimal? Price { get; set; }
        public decimal? PostPrice { get; set; }
    }

    /// <summary>按 SKU 找到的规格和它的货物、库存</summary>
    [Serializable]
    public class HW_GoodsSKUModel
    {
        public int? DetailId { get; set; }
        public int? GoodsId { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
        public string SKU1 { get; set; }
        public string TypeDesc { get; set; }
        public decimal? Weight { get; set; }
        public int? GoodsNum { get; set; }
        public string FirstImgUrl { get; set; }
    }

    /// <summary>国家代码和名称</summary>
    [Serializable]
    public class DT_Country
    {
        public string Code { get; set; }
        public string CountryName { get; set; }
    }

    /// <summary>邮编分区规则(见 schema.sql)</summary>
    [Serializable]
    public class JC_PostCodeRule
    {
        public int? Id { get; set; }
        public string CountryCode { get; set; }
        public int? PostCodeLen { get; set; }
        public int? FirstLen { get; set; }
        public string GDNum { get; set; }
        public int? SNum { get; set; }
        public int? ENum { get; set; }
        public string DYNum { get; set; }
    }

    /// <summary>买家留言(orderId 是平台订单号)；typeId 是平台上留言的类别</summary>
    [Serializable]
    public class DT_Leaveword
    {
        public int? Id { get; set; }
        public int? ShopId { get; set; }
        public string ShopName { get; set; }
        /// <summary>
        /// orderId is a string holding the platform order number. It corresponds to PlatOrderCode,
        /// not to the int? OrderId used on DT_Order.
        /// </summary>
        public string orderId { get; set; }
        public string typeId { get; set; }
        public string senderName { get; set; }
        public string wordContent { get; set; }
        public DateTime? wordCreateCN { get; set; }
        /// <summary>
        /// isRead is a three-state bool?. The test isRead == true is false for null, so an unknown
        /// state and an unread message look the same in it.
        /// </summary>
        public bool? isRead { get; set; }
        public int? BackState { get; set; }
    }

    /// <summary>店铺的货物活动</summary>
    [Serializable]
    public class DT_ShopActive
    {
        public int? Id { get; set; }
        public int? ShopId { get; set; }
        public string ShopName { get; set; }
        public int? GoodsId { get; set; }
        public string GoodsCode { get; set; }
        public string ActiveName { get; set; }
        /// <summary>
        /// StartDate and EndDate are both optional, and nothing here requires EndDate to fall after
        /// StartDate.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public DateTime? InDate { get; set; }
        public string InName { get; set; }
    }

    /// <summary>物流签收表的一个包裹：发出的订单和它的跟踪号，IsSure 1 已扫描签收</summary>
    [Serializable]
    public class DT_TrackCodeScan
    {
        public int? OrderId { get; set; }
        public string PlatOrderCode { get; set; }
        public string TrackCode { get; set; }
        public int? PostId { get; set; }
        public DateTime? PostDate { get; set; }
        public decimal? TotalWeight { get; set; }
        public int? IsSure { get; set; }
        public int? SureUserId { get; set; }
        public DateTime? SureDate { get; set; }
    }

    /// <summary>订单的售后(退款、重发)记录；ImageIds 是图片 JC_Resource.id 的逗号列表</summary>
    [Serializable]
    public class DT_OrderSaleBack
    {
        public int? Id { get; set; }
        public int? OrderId { get; set; }
        public int? SaleType { get; set; }
        public int? BackType { get; set; }
        public DateTime? BackDate { get; set; }
        public decimal? BackMoney { get; set; }
        public string BackMoneyCode { get; set; }
        public string BackReason1 { get; set; }
        public string BackReason2 { get; set; }
        public string BackReason3 { get; set; }
        public string BackRemark { get; set; }
        /// <summary>
        /// ImageIds and imglist are independent auto-properties, so setting one does not fill the
        /// other. For example, ImageIds "3,8" leaves imglist null until a caller assigns it.
        /// </summary>
        public string ImageIds { get; set; }
        public DateTime? InDate { get; set; }
        public string InName { get; set; }
        public int? InUserId { get; set; }
        public List<JC_Resource> imglist { get; set; }
    }

    /// <summary>订单的缺货登记；State 1 登记了</summary>
    [Serializable]
    public class DT_OrderBlank
    {
        /// <summary>0 时新登记</summary>
        public int Id { get; set; }
        public int? OrderId { get; set; }
        public string GoodsCode { get; set; }
        public int? GoodsNum { get; set; }
        public string Remark { get; set; }
        public int? State { get; set; }
        public DateTime? InDate { get; set; }
        public string InName { get; set; }
    }

    /// <summary>OneWorld 的物流方式(ShippingMethod 的代码)</summary>
    [Serializable]
    public class ShippingMethods
    {
        public int? Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
