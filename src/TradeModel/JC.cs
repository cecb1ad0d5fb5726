/*
 * Plain data carriers for company-level records: companies, users, departments, shops, dictionary
 * entries, menus, logs, invitation codes, uploaded files, countries, sender templates and small
 * lookup lists. No class has logic. Each is a set of auto-properties with the implicit
 * parameterless constructor, so a mapper or serializer can fill it by property name. Records point
 * at each other only through shared integer keys such as CompanyId, DeptId and ShopId, and nothing
 * here checks that those keys match.
 */
using System;

namespace TradeModel
{
    /// <summary>公司</summary>
    [Serializable]
    public class JC_Company
    {
        /// <summary>
        /// Every numeric and date field in this file is nullable, so a consumer has to handle null
        /// before using it as a key or in arithmetic.
        /// </summary>
        public int? CompanyID { get; set; }
        public string CompanyName { get; set; }
        public string SimpleName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string CompanyCode { get; set; }
        public string Shen { get; set; }
        public string Shi { get; set; }
        public string Qu { get; set; }
        /// <summary>
        /// WeightRate and PersonFee are decimal?, so an unset value is null rather than 0. Under C#
        /// lifted operators, any sum or product with a null operand is also null.
        /// </summary>
        public decimal? WeightRate { get; set; }
        public decimal? PersonFee { get; set; }
        public int? State { get; set; }
    }

    /// <summary>人员</summary>
    [Serializable]
    public class JC_UserInfo
    {
        public int? UserId { get; set; }
        public int? CompanyId { get; set; }
        public int? DeptId { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
        public string UserType { get; set; }
        public string UserCode { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public int? State { get; set; }
        /// <summary>
        /// CompanyName repeats a value that also lives on JC_Company. Nothing in this class ties it
        /// to CompanyId, so the two can disagree if only one is updated.
        /// </summary>
        public string CompanyName { get; set; }
    }

    /// <summary>人员及其工作内容</summary>
    [Serializable]
    public class JC_UserInfoNew
    {
        /// <summary>
        /// Shares the identity fields of JC_UserInfo but does not inherit from it, so a change to
        /// one class does not reach the other. It drops UserType and Email and adds employment
        /// fields and a single RoleId.
        /// </summary>
        public int? UserId { get; set; }
        public int? CompanyId { get; set; }
        public int? DeptId { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
        public string UserCode { get; set; }
        public string Phone { get; set; }
        public int? State { get; set; }
        public int? IsRoom { get; set; }
        public string HuKou { get; set; }
        public string EmployeeType { get; set; }
        public DateTime? InDate { get; set; }
        public string WorkDesc { get; set; }
        /// <summary>
        /// Holds a single RoleId, while JC_RoleUser links users and roles as separate rows; this
        /// field can carry at most one role.
        /// </summary>
        public int? RoleId { get; set; }
    }

    /// <summary>部门</summary>
    [Serializable]
    public class JC_DepartMent
    {
        public int? DeptId { get; set; }
        public int? CompanyId { get; set; }
        public string DeptName { get; set; }
        public string DeptCode { get; set; }
        public string DeptType { get; set; }
    }

    /// <summary>公共字典明细</summary>
    [Serializable]
    public class JC_BaseCodeDetail
    {
        public int? Id { get; set; }
        public int? CompanyId { get; set; }
        public string KeyName { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// SortNo is int?, so entries can have no sort value, and where they land depends on the
        /// query or comparer that sorts them.
        /// </summary>
        public int? SortNo { get; set; }
        public string Remark { get; set; }
    }

    /// <summary>下拉列表项</summary>
    [Serializable]
    public class BaseModel
    {
        public int? Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>菜单</summary>
    [Serializable]
    public class JC_MenuList
    {
        public int? MenuId { get; set; }
        /// <summary>
        /// ParentId refers to another JC_MenuList.MenuId, which builds the menu tree. The class
        /// does not check for cycles or for parents that don't exist.
        /// </summary>
        public int? ParentId { get; set; }
        public string MenuName { get; set; }
        public string MenuUrl { get; set; }
        public int? SortNo { get; set; }
    }

    /// <summary>系统日志</summary>
    [Serializable]
    public class JC_Log
    {
        public int? LogId { get; set; }
        public DateTime? InDate { get; set; }
        public int? InUserId { get; set; }
        public string LogType { get; set; }
        public string LogContext { get; set; }
        public int? InnerId { get; set; }
    }

    /// <summary>邀请码；注册时带上新公司和管理员的资料</summary>
    [Serializable]
    public class JC_FriendCode
    {
        public int? Id { get; set; }
        public string FriendCode { get; set; }
        public int? UseState { get; set; }
        public DateTime? CreatTime { get; set; }
        public int? UserId { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// From CompanyName on, the fields carry the new company and its first user, so one object
        /// holds both the code and the registration data. UseState belongs to the code itself.
        /// </summary>
        public string CompanyName { get; set; }
        public string UserName { get; set; }
        public string PassWord { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
    }

    /// <summary>店铺</summary>
    [Serializable]
    public class JC_Shop
    {
        public int? ShopId { get; set; }
        public int? CompanyId { get; set; }
        public string ShopName { get; set; }
        public int? PlatType { get; set; }
        public int? DeptId { get; set; }
        public string Appkey { get; set; }
        public string DeveKey { get; set; }
        public string Master { get; set; }
        public string Buyer { get; set; }
        public string ShopUser { get; set; }
        public DateTime? InDate { get; set; }
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        /// <summary>
        /// Each token has its own timestamp, so its age can be judged separately. The class only
        /// stores the times and does not compute expiry.
        /// </summary>
        public DateTime? AccessTokenUpdateTime { get; set; }
        public DateTime? RefreshTokenSaveTime { get; set; }
        /// <summary>配货排序用的店铺等级</summary>
        public int? LevelGrade { get; set; }
        /// <summary>
        /// IsCheck is a plain bool, not nullable like the other fields, so a new instance starts as
        /// false.
        /// </summary>
        public bool IsCheck { get; set; }
    }

    /// <summary>上传的文件</summary>
    [Serializable]
    public class JC_Resource
    {
        /// <summary>
        /// The key here is the lowercase id, unlike the PascalCase ids elsewhere. Code that maps by
        /// exact name must use this spelling.
        /// </summary>
        public int? id { get; set; }
        public int? CompanyId { get; set; }
        public string FileName { get; set; }
        public string FileUrl { get; set; }
        public string FileKeyWord { get; set; }
        public string ExtType { get; set; }
        /// <summary>
        /// FileSize is text rather than a number, so sorting or summing sizes needs parsing first.
        /// </summary>
        public string FileSize { get; set; }
        public DateTime? CreateTime { get; set; }
        public int? InUserId { get; set; }
    }

    /// <summary>物流方式</summary>
    [Serializable]
    public class JC_ExpressDetail
    {
        public int? Id { get; set; }
        public int? ExpressID { get; set; }
        public string Name { get; set; }
        public string PrintTemplateName { get; set; }
    }

    /// <summary>国家</summary>
    [Serializable]
    public class JC_Country
    {
        public int? Id { get; set; }
        public int? CompanyId { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string EnglishName { get; set; }
        public int? IsFba { get; set; }
        /// <summary>
        /// A plain bool like JC_Shop.IsCheck, so it reads false until set.
        /// </summary>
        public bool IsCheck { get; set; }
    }

    /// <summary>公司使用情况</summary>
    [Serializable]
    public class JC_CompanyUse
    {
        public int? CompanyId { get; set; }
        public int? UserNum { get; set; }
        public int? ShopNum { get; set; }
        public int? OrderNum { get; set; }
    }

    /// <summary>线上发货的发件人模板</summary>
    [Serializable]
    public class JC_OnlineTemp
    {
        public int? Id { get; set; }
        public int? CompanyId { get; set; }
        public string TempName { get; set; }
        /// <summary>
        /// The sender fields from name to streetAddress use lowercase names, unlike the rest of
        /// this file. Binding by exact name must keep that casing.
        /// </summary>
        public string name { get; set; }
        public string mobile { get; set; }
        public string province { get; set; }
        public string city { get; set; }
        public string postcode { get; set; }
        public string streetAddress { get; set; }
        public string hsCode { get; set; }
        public decimal? DeclareAmount { get; set; }
    }

    /// <summary>国内快递公司</summary>
    [Serializable]
    public class JC_InnerExpress
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
    }

    /// <summary>速卖通表情图片</summary>
    [Serializable]
    public class JC_AliFaceImg
    {
        public int? Id { get; set; }
        public string Code { get; set; }
        public string ImgUrl { get; set; }
    }
}
