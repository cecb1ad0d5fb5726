/*
 * Data carriers for system settings and shipping: paged results, dictionaries, roles and their
 * users, shop staff, logistics services with fee templates, currencies, sender addresses,
 * suppliers, Excel export templates, shop ratings, and the parcel objects used for printing. Apart
 * from OrderPrcel.CreateRevZipBarCode, every member is an auto-property, and classes refer to each
 * other by integer keys that nothing here checks. A fee template holds its weight bands in
 * DetailList, and a supplier holds its goods in GoodsList; both start as null. OrderPrcel creates
 * both of its lists up front, so they start empty.
 */
using System;
using System.Collections.Generic;

namespace TradeModel
{
    /// <summary>分页结果</summary>
    [Serializable]
    public class JsonModel<T>
    {
        /// <summary>
        /// DataSource is whatever T the caller pages over. RowCount is a plain int that reads 0
        /// until set, and nothing ties it to the size of DataSource, so a page can hold fewer items
        /// than RowCount.
        /// </summary>
        public T DataSource { get; set; }
        public int RowCount { get; set; }
    }

    /// <summary>公共字典</summary>
    [Serializable]
    public class JC_BaseCode
    {
        public int? Id { get; set; }
        public int? CompanyId { get; set; }
        public string ModuleName { get; set; }
        public string KeyName { get; set; }
        public string Name { get; set; }
    }

    /// <summary>角色；MenuIds 是授权菜单 id 的逗号列表</summary>
    [Serializable]
    public class JC_RoleInfo
    {
        public int? RoleId { get; set; }
        public int? CompanyId { get; set; }
        public string RoleName { get; set; }
        /// <summary>
        /// Example: MenuIds "3,7,12" grants menus 3, 7 and 12. A check must split on commas and
        /// compare each part, because a substring test would find 1 inside 12.
        /// </summary>
        public string MenuIds { get; set; }
    }

    /// <summary>角色人员</summary>
    [Serializable]
    public class JC_RoleUser
    {
        public int? Id { get; set; }
        public int? RoleId { get; set; }
        public int? RoleType { get; set; }
        public int? UserId { get; set; }
        public string UserName { get; set; }
    }

    /// <summary>店铺人员：SType M 店长、B 采购、S 客服</summary>
    [Serializable]
    public class JC_ShopUser
    {
        public int? Id { get; set; }
        public int? ShopId { get; set; }
        public int? UserId { get; set; }
        public string SType { get; set; }
    }

    /// <summary>平台国家</summary>
    [Serializable]
    public class API_Country
    {
        public int? Id { get; set; }
        public int? PlatType { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }

    /// <summary>物流服务</summary>
    [Serializable]
    public class JC_ExpressPost
    {
        public int? ExpressPostID { get; set; }
        public int? CompanyId { get; set; }
        public int? ExpressID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// IsSys is int? while IsUse is bool?, so the two flags are tested differently. A null
        /// IsUse is neither true nor false.
        /// </summary>
        public int? IsSys { get; set; }
        public bool? IsUse { get; set; }
        /// <summary>
        /// AddrId and DefaultAddr are separate int? address keys, and the class never copies one
        /// into the other.
        /// </summary>
        public int? AddrId { get; set; }
        public string UserCode { get; set; }
        public string CheckCode { get; set; }
        /// <summary>
        /// TJ_SaleMoeny has a field with the same name next to its discounted PostFee.
        /// </summary>
        public decimal? OffNum { get; set; }
        /// <summary>寄件地址(AddrId)</summary>
        public int? DefaultAddr { get; set; }
        /// <summary>物流接口(见 GoodsFlowComtype)：1 E邮宝，2 比利时邮政，3 顺丰，4 电子面单；CheckCode 是它的密钥</summary>
        public int? PostType { get; set; }
        /// <summary>业务类型(E邮宝 0 普通、9 保价；顺丰是快件产品类别)</summary>
        public int? operationtype { get; set; }
        /// <summary>E邮宝运单：0 纸质，1 电子</summary>
        public int? clcttype { get; set; }
        public string customercode { get; set; }
        public string vipcode { get; set; }
        /// <summary>顺丰的快件产品类别(没有 operationtype 时)</summary>
        public string transpotid { get; set; }
        /// <summary>物流商(JC_Express)的名称</summary>
        public string LogisticsName { get; set; }
    }

    /// <summary>物流商和它的打印模板</summary>
    [Serializable]
    public class JC_Express
    {
        public int? ExpressID { get; set; }
        public int? LogisticsId { get; set; }
        public string Name { get; set; }
        public string PrintTemplateName { get; set; }
        /// <summary>
        /// Two template names are kept side by side. OrderPrcel.ListPrintTemplate is a list, so one
        /// parcel can carry more than one name.
        /// </summary>
        public string PrintTemplateName2 { get; set; }
        /// <summary>平台的物流服务名(serviceName)</summary>
        public string EName { get; set; }
        public string Remark { get; set; }
        /// <summary>寄件地址 JC_PostAddress.Id</summary>
        public int? DefaultAddr { get; set; }
    }

    /// <summary>快递平台类型</summary>
    [Serializable]
    public class JC_ExpressType
    {
        public int? Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>店铺可用的物流服务</summary>
    [Serializable]
    public class JC_ShopExpress
    {
        public int? Id { get; set; }
        public int? CompanyId { get; set; }
        public int? ShopId { get; set; }
        public int? ExpressPostID { get; set; }
        public string Name { get; set; }
    }

    /// <summary>导入的快递单号</summary>
    [Serializable]
    public class JC_ExpressCode
    {
        public int? Id { get; set; }
        public int? CompanyId { get; set; }
        public int? ExpressID { get; set; }
        public string PostCode { get; set; }
        /// <summary>
        /// Here IsUse is an int? flag rather than the bool? used on JC_ExpressPost.
        /// </summary>
        public int? IsUse { get; set; }
        public DateTime? InDate { get; set; }
    }

    /// <summary>物流服务(ExpressID 是它的 ExpressPostID)的费用模板</summary>
    [Serializable]
    public class JC_PostFee
    {
        public int? Id { get; set; }
        public int? ExpressID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// DetailList has no initializer, so it is null until assigned. A loop over it must check
        /// for null first.
        /// </summary>
        public List<JC_PostFeeDetail> DetailList { get; set; }
    }

    /// <summary>物流费用模板的重量区间</summary>
    [Serializable]
    public class JC_PostFeeDetail
    {
        public int? Id { get; set; }
        public int? PostFeeId { get; set; }
        /// <summary>
        /// SWeight is decimal? but EWeight is int?. A band test such as SWeight &lt;= w &amp;&amp;
        /// w &lt;= EWeight widens EWeight to decimal, and a null bound makes that lifted comparison
        /// false.
        /// </summary>
        public decimal? SWeight { get; set; }
        public int? EWeight { get; set; }
        public decimal? Fee { get; set; }
        public decimal? AddFee { get; set; }
        public string Country { get; set; }
        public string Groups { get; set; }
        public string Groups2 { get; set; }
        public int? FeeType { get; set; }
        public int? WeightType { get; set; }
        public decimal? FeePrice { get; set; }
        public decimal? FeeRate { get; set; }
        public string MoneyCode { get; set; }
    }

    /// <summary>货币和汇率</summary>
    [Serializable]
    public class JC_Money
    {
        public int? Id { get; set; }
        public int? CompanyId { get; set; }
        public string MoneyCode { get; set; }
        public string MoneyName { get; set; }
        public decimal? MoneyRate { get; set; }
        /// <summary>同 MoneyRate</summary>
        public decimal? MRate { get; set; }
    }

    /// <summary>通知收件人</summary>
    [Serializable]
    public class TZ_NoticeRece
    {
        public int? Id { get; set; }
        public int? NoticeId { get; set; }
        public int? ReceType { get; set; }
        public int? ReceId { get; set; }
        public string ReceName { get; set; }
        public int? IsRead { get; set; }
    }

    /// <summary>寄件地址簿</summary>
    [Serializable]
    public class JC_PostAddress
    {
        public int? Id { get; set; }
        public int? CompanyId { get; set; }
        public string SendName { get; set; }
        /// <summary>
        /// Several address parts are stored twice, in a plain and an English form. Each is kept as
        /// given, with no translation between them.
        /// </summary>
        public string SendEnglishName { get; set; }
        public string CompanyName { get; set; }
        public string CompanyEnglishName { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string PostCode { get; set; }
        /// <summary>
        /// The lowercase names from province to street must be matched exactly by anything that
        /// binds by name.
        /// </summary>
        public string province { get; set; }
        public string city { get; set; }
        public string county { get; set; }
        public string street { get; set; }
        public string Address { get; set; }
        public string EnglishAddress { get; set; }
    }

    /// <summary>供应商</summary>
    [Serializable]
    public class JC_Supplier
    {
        public int? SupplierId { get; set; }
        public int? CompanyId { get; set; }
        public string SupplierName { get; set; }
        public string Person { get; set; }
        public string Phone { get; set; }
        public string Mobile { get; set; }
        public string MoneyType { get; set; }
        public int? BuyUserId { get; set; }
        public string BuyerName { get; set; }
        /// <summary>
        /// GoodsNum is a stored count, not computed from GoodsList, which starts null and may never
        /// be filled.
        /// </summary>
        public int? GoodsNum { get; set; }
        public int? InUserId { get; set; }
        public DateTime? InDate { get; set; }
        public List<HW_Goods> GoodsList { get; set; }
    }

    /// <summary>供应商供应的货物</summary>
    [Serializable]
    public class JC_SupplierGoods
    {
        public int? Id { get; set; }
        public int? SupplierId { get; set; }
        public int? GoodsId { get; set; }
        public decimal? GoodsPrice { get; set; }
    }

    /// <summary>物流商的 Excel 导出模板</summary>
    [Serializable]
    public class DT_PostExcelTemp
    {
        public int? ExcelId { get; set; }
        public int? CompanyId { get; set; }
        public int? ExpressId { get; set; }
        public string TempName { get; set; }
    }

    /// <summary>Excel 导出模板的列</summary>
    [Serializable]
    public class DT_PostExcelTempDetail
    {
        public int? Id { get; set; }
        public int? ExcelId { get; set; }
        /// <summary>
        /// SortNo orders the columns within one template (ExcelId).
        /// </summary>
        public int? SortNo { get; set; }
        public int? PageNo { get; set; }
        public string ColName { get; set; }
        /// <summary>
        /// ColName and ColValue match the pair that DT_PostExcelRow offers for each column an order
        /// can export.
        /// </summary>
        public string ColValue { get; set; }
        public string ColData { get; set; }
    }

    /// <summary>订单可导出的列</summary>
    [Serializable]
    public class DT_PostExcelRow
    {
        public int? Id { get; set; }
        public string ColName { get; set; }
        public string ColValue { get; set; }
    }

    /// <summary>店铺营销数据</summary>
    [Serializable]
    public class JC_ShopData
    {
        public int? Id { get; set; }
        public int? ShopId { get; set; }
        /// <summary>
        /// All ratings are decimal?, so a missing rating is null rather than 0.
        /// </summary>
        public decimal? ODR { get; set; }
        public decimal? DSRGoods { get; set; }
        public decimal? DSRPost { get; set; }
        public decimal? DSRService { get; set; }
        public decimal? GoodRate { get; set; }
        public DateTime? InDate { get; set; }
        public string InName { get; set; }
        public int? InUserId { get; set; }
    }

    /// <summary>打印用的包裹</summary>
    [Serializable]
    public class OrderPrcel
    {
        /// <summary>
        /// ExpressID and ExpressType are plain ints, unlike the nullable keys elsewhere, so they
        /// read 0 when not set.
        /// </summary>
        public int ExpressID { get; set; }
        /// <summary>打印模板的种类(EUB 1 …)</summary>
        public int ExpressType { get; set; }
        public string ShopName { get; set; }
        public string ExpressService { get; set; }
        /// <summary>
        /// Initialized inline, so a new parcel has an empty list, not null. It becomes null only if
        /// a caller assigns null.
        /// </summary>
        public List<string> ListPrintTemplate { get; set; } = new List<string>();
        public string AreaSerial { get; set; }
        public string AreaSerial2 { get; set; }
        public string CountryCode { get; set; }
        public string CountryName { get; set; }
        public string RevCountry { get; set; }
        public string RevPerson { get; set; }
        public string RevAddress { get; set; }
        public string RevPhone { get; set; }
        public string RevMobile { get; set; }
        public string RevZip { get; set; }
        public string RevZipBarCode { get; set; }
        public string SendPerson { get; set; }
        public string SendAddress { get; set; }
        public string SendPhone { get; set; }
        public string SendZip { get; set; }
        public string BarCode { get; set; }
        public string OrderCode { get; set; }
        public string OrderDate { get; set; }
        /// <summary>
        /// The totals are strings that carry whatever formatting the builder chose. Any arithmetic
        /// needs them parsed back into numbers first.
        /// </summary>
        public string CountGoodsNum { get; set; }
        public string CountGoodsPrice { get; set; }
        public string CountGoodsWeight { get; set; }
        public List<OrderPrcelDetail> ListModel { get; set; } = new List<OrderPrcelDetail>();

        /// <summary>邮编的条码文字(Code 39 的起止符 *)</summary>
        public void CreateRevZipBarCode()
        {
            // Wraps RevZip in asterisks, so 12345 gives *12345*. A null RevZip gives ** because
            // string concatenation treats null as empty. Only this call sets RevZipBarCode, so
            // call it again after changing RevZip.
            RevZipBarCode = "*" + RevZip + "*";
        }
    }

    /// <summary>包裹里的货物</summary>
    [Serializable]
    public class OrderPrcelDetail
    {
        /// <summary>
        /// Every field is a string, so count, price and weight arrive already formatted for the
        /// label.
        /// </summary>
        public string GoodsCode { get; set; }
        public string TypeDesc { get; set; }
        public string PostionDesc { get; set; }
        public string GoodsNum { get; set; }
        public string GoodsPrice { get; set; }
        public string GoodsWeight { get; set; }
        public string GoodsName { get; set; }
        public string GoodsSimpleName { get; set; }
        public string GoodsOrigin { get; set; }
        public string GoodsSku { get; set; }
    }
}
