/*
 * Base page class plus static helpers. Login is the guard used by the web service methods and
 * throws unless the session holds UserId. Login2 returns the UserModel stored in the session,
 * SaveLog writes a JC_Log row through BaseService, and IsNatural_Number tests strings for CJK
 * characters.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using TradeModel;
using TradeData;

namespace TradeManage
{
    public class Pages : System.Web.UI.Page
    {
        /// <summary>
        /// Attaches Pages_Load to Load, so derived pages such as CG_ChaseTable run it too; the
        /// handler does nothing.
        /// </summary>
        public Pages()
        {
            this.Load += new EventHandler(Pages_Load);
        }

        void Pages_Load(object sender, EventArgs e)
        {

        }
        //验证是否登录
        public static void Login(HttpSessionState Session)
        {
            if (Session["UserId"] == null) { throw new Exception("Session丢失"); }
        }
        /// <summary>
        /// Uses a different session key than Login; a stored object that is not a UserModel makes
        /// the cast throw InvalidCastException.
        /// </summary>
        public static UserModel Login2(HttpSessionState Session)
        {
            if (Session["Login_UserModel"] == null) { throw new Exception("Session丢失"); }
            return (UserModel)Session["Login_UserModel"];
        }

        //保存系统日志
        public static void SaveLog(int UserId, string Title, string LogContent, int InnerId)
        {
            JC_Log model = new JC_Log();
            model.InDate = DateTime.Now;
            model.InUserId = UserId;
            model.LogContext = LogContent;
            model.LogType = Title;
            model.InnerId = InnerId;
            BaseService.SaveLog(model);
        }
        /// <summary>
        /// 是否存在中文
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool IsNatural_Number(string str)
        {
            System.Text.RegularExpressions.Regex reg1 = new System.Text.RegularExpressions.Regex(@".*?[\u4E00-\u9FFF]+.*");
            return reg1.IsMatch(str);
        }
    }
}
