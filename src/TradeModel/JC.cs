using System;

namespace TradeModel
{
    /// <summary>公司</summary>
    [Serializable]
    public class JC_Company
    {
        public int? CompanyID { get; set; }
        public string CompanyName { get; set; }
        public string SimpleName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public decimal? WeightRate { get; set; }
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
        public string Email { get; set; }
        public string CompanyName { get; set; }
    }

    /// <summary>人员及其工作内容</summary>
    [Serializable]
    public class JC_UserInfoNew
    {
        public int? UserId { get; set; }
        public int? CompanyId { get; set; }
        public int? DeptId { get; set; }
        public string Name { get; set; }
        public string WorkDesc { get; set; }
    }

    /// <summary>部门</summary>
    [Serializable]
    public class JC_DepartMent
    {
        public int? DeptId { get; set; }
        public int? CompanyId { get; set; }
        public string DeptName { get; set; }
        public string DeptCode { get; set; }
    }

    /// <summary>公共字典明细</summary>
    [Serializable]
    public class JC_BaseCodeDetail
    {
        public int? Id { get; set; }
        public int? CompanyId { get; set; }
        public string KeyName { get; set; }
        public string Name { get; set; }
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
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public DateTime? AccessTokenUpdateTime { get; set; }
        public DateTime? RefreshTokenSaveTime { get; set; }
    }
}
