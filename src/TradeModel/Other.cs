/*
 * Data carriers for approval steps, home-page totals and unread counts, notices, reply templates
 * and replies, leave requests and pop-up messages. Each class is a [Serializable] set of
 * auto-properties with no logic. The classes link through integer ids such as CompanyId, ShopId
 * and InUserId, which nothing here validates.
 */
using System;

namespace TradeModel
{
    /// <summary>审核步骤设置</summary>
    [Serializable]
    public class SP_CheckConfig
    {
        public int? Id { get; set; }
        public int? CompanyId { get; set; }
        public string CheckType { get; set; }
        /// <summary>
        /// StepNo orders the steps within one CheckType. Nothing in the class stops two rows from
        /// having the same number.
        /// </summary>
        public int? StepNo { get; set; }
        public string StepName { get; set; }
        /// <summary>
        /// CheckUserId is a string, not the int? used for user ids elsewhere, so callers must parse
        /// it before matching a user.
        /// </summary>
        public string CheckUserId { get; set; }
        public string CheckUserName { get; set; }
    }

    /// <summary>首页当天订单合计</summary>
    [Serializable]
    public class DT_DefaultData
    {
        public int? OrderNum { get; set; }
        /// <summary>
        /// Nullable totals, so code that shows or adds them must handle null, for example with ??
        /// 0.
        /// </summary>
        public decimal? TotalPrice { get; set; }
        public decimal? AddPrice { get; set; }
    }

    /// <summary>首页未读数</summary>
    [Serializable]
    public class DefaultReadNum
    {
        public int? NoticeNum { get; set; }
        public int? MessNum { get; set; }
    }

    /// <summary>通知</summary>
    [Serializable]
    public class TZ_Notice
    {
        public int? Id { get; set; }
        /// <summary>
        /// The company key is spelled CompayId here, and code that binds by name must use that
        /// spelling.
        /// </summary>
        public int? CompayId { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public string SendName { get; set; }
        public int? InUserId { get; set; }
        public DateTime? InDate { get; set; }
    }

    /// <summary>留言回复模板</summary>
    [Serializable]
    public class LY_Templete
    {
        public int? Id { get; set; }
        public int? CompanyId { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
    }

    /// <summary>回复买家的留言</summary>
    [Serializable]
    public class LY_Content
    {
        public int? Id { get; set; }
        public int? ShopId { get; set; }
        public string OrderCode { get; set; }
        public string CustomId { get; set; }
        public string BackContent { get; set; }
        public int? InUserId { get; set; }
        public DateTime? InDate { get; set; }
    }

    /// <summary>请假：State 0 待部门审批，1 待公司审批，2 已完成</summary>
    [Serializable]
    public class OA_Leave
    {
        public int? Id { get; set; }
        public int? InUserId { get; set; }
        public string InName { get; set; }
        public DateTime? InDate { get; set; }
        public string LeaveType { get; set; }
        public DateTime? SDate { get; set; }
        public DateTime? EDate { get; set; }
        /// <summary>
        /// Days is a decimal, so fractional values such as 0.5 fit. Nothing here checks it against
        /// SDate and EDate.
        /// </summary>
        public decimal? Days { get; set; }
        public string Reason { get; set; }
        public int? DeptUserId { get; set; }
        /// <summary>
        /// DeptAgree and CompanyAgree record each approver's answer next to that approver's id. The
        /// class never moves State forward by itself.
        /// </summary>
        public int? DeptAgree { get; set; }
        public int? CompanyUserId { get; set; }
        public int? CompanyAgree { get; set; }
        public int? State { get; set; }
        public int? Num { get; set; }
        public string DoState { get; set; }
    }

    /// <summary>审批人</summary>
    [Serializable]
    public class OA_DeptCharge
    {
        public int? UserId { get; set; }
        public string Name { get; set; }
        public int? DeptId { get; set; }
        public string DeptName { get; set; }
    }

    /// <summary>弹窗消息</summary>
    [Serializable]
    public class JC_OpenMess
    {
        public int? Id { get; set; }
        public int? UserId { get; set; }
        public string UserType { get; set; }
        public string Content { get; set; }
        /// <summary>
        /// IsRead is an int? flag, not a bool, so readers have to decide how null and each stored
        /// value count.
        /// </summary>
        public int? IsRead { get; set; }
        public DateTime? OpenDate { get; set; }
    }
}
