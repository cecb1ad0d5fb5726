using System;
using System.Collections.Generic;
using System.Data;
using NetLibrary.Data;
using TradeModel;

namespace TradeData
{
    /// <summary>登录、菜单、字典、消息等公共数据</summary>
    public partial class BaseService
    {
        public static void SaveLog(JC_Log model)
        {
            DbHelper.Save(model, "JC_Log", "LogId");
        }

        public static JC_UserInfo Login(string UserName, string PassWord, string IP)
        {
            JC_UserInfo model = DbHelper.First<JC_UserInfo>("select a.*, b.CompanyName from JC_UserInfo a left join JC_Company b on a.CompanyId=b.CompanyID where a.UserName=@p0 and a.Password=@p1", UserName, PassWord);
            if (model != null)
            {
                DbHelper.Execute("update JC_UserInfo set IsOnline=1, LoginIP=@p1, LoginDate=@p2 where UserId=@p0", model.UserId, IP, DateTime.Now);
            }
            return model;
        }

        public static void ExitLogin(int UserId)
        {
            DbHelper.Execute("update JC_UserInfo set IsOnline=0 where UserId=@p0", UserId);
        }

        /// <summary>管理员看到全部菜单，其他人看到所属角色的菜单</summary>
        public static List<JC_MenuList> GetListMenu(int UserId, int CompanyId)
        {
            return DbHelper.Query<JC_MenuList>(@"select m.* from JC_MenuList m where exists (select 1 from JC_UserInfo u where u.UserId=@p0 and u.CompanyId=@p1 and u.UserType='admin')
                or m.MenuId in (select rm.MenuId from JC_RoleMenu rm join JC_RoleUser ru on ru.RoleId=rm.RoleId join JC_RoleInfo r on r.RoleId=rm.RoleId where ru.UserId=@p0 and r.CompanyId=@p1)
                order by m.ParentId, m.SortNo, m.MenuId", UserId, CompanyId);
        }

        /// <summary>旧密码正确时改密码，返回改动的行数</summary>
        public static int UpdatePassWord(string UserName, int UserId, string OldPassword, string NewPassWord)
        {
            return DbHelper.Execute("update JC_UserInfo set Password=@p3 where UserId=@p0 and UserName=@p1 and Password=@p2", UserId, UserName, OldPassword, NewPassWord);
        }

        /// <summary>用户名已有时返回0，否则返回新账户的id</summary>
        public static int AddUser(string UserName, string Password, int CompanyId)
        {
            if (new BaseService().IsUserName(UserName) > 0)
            {
                return 0;
            }
            return DbHelper.Save(new JC_UserInfo { UserName = UserName, Password = Password, CompanyId = CompanyId, Name = UserName }, "JC_UserInfo", "UserId");
        }

        public static List<BaseModel> GetListBaseCode(int CompanyID, string KeyName)
        {
            return DbHelper.Query<BaseModel>("select SortNo as Id, Name from JC_BaseCodeDetail where CompanyId=@p0 and KeyName=@p1 order by SortNo", CompanyID, KeyName);
        }

        public static List<JC_BaseCodeDetail> GetPlatBaseCode(int CompanyID, string KeyName)
        {
            return DbHelper.Query<JC_BaseCodeDetail>("select * from JC_BaseCodeDetail where CompanyId=@p0 and KeyName=@p1 order by SortNo", CompanyID, KeyName);
        }

        public static List<BaseModel> GetListCompany(int CompanyId)
        {
            return DbHelper.Query<BaseModel>("select CompanyID as Id, CompanyName as Name from JC_Company where CompanyID=@p0", CompanyId);
        }

        public static List<BaseModel> GetListDept(int CompanyID)
        {
            return DbHelper.Query<BaseModel>("select DeptId as Id, DeptName as Name from JC_DepartMent where CompanyId=@p0 order by DeptId", CompanyID);
        }

        /// <summary>本人所在及所管理的部门</summary>
        public static List<JC_DepartMent> GetMyListDept(int CompanyId, int UserId)
        {
            return DbHelper.Query<JC_DepartMent>(@"select * from JC_DepartMent where CompanyId=@p0 and (DeptId in (select DeptId from JC_DeptUser where UserId=@p1)
                or DeptId in (select DeptId from JC_UserInfo where UserId=@p1)) order by DeptId", CompanyId, UserId);
        }

        public static List<BaseModel> GetListUser(int CompanyID, int DeptID)
        {
            return DbHelper.Query<BaseModel>("select UserId as Id, Name from JC_UserInfo where CompanyId=@p0 and (@p1=0 or DeptId=@p1) order by UserId", CompanyID, DeptID);
        }

        /// <summary>按姓名查人员，Persons 是已选人员的 id 列表</summary>
        public static List<BaseModel> GetListUserInfo(int CompanyID, int DeptID, string Name, string Persons)
        {
            RefParameterCollection where = new RefParameterCollection();
            where.Add("CompanyId", "=", CompanyID, DbType.Int32);
            if (DeptID > 0) where.Add("DeptId", "=", DeptID, DbType.Int32);
            if (!string.IsNullOrEmpty(Name)) where.Add("Name", "like", Name, DbType.String);
            if (!string.IsNullOrEmpty(Persons?.Trim(','))) where.Add("not UserId", "in", Persons.Trim(','), DbType.String);
            return DbHelper.Query<BaseModel>("select UserId as Id, Name from JC_UserInfo where {where} order by UserId", where);
        }

        public JC_UserInfo GetUserPwd(string Email)
        {
            return DbHelper.First<JC_UserInfo>("select * from JC_UserInfo where Email=@p0", Email);
        }

        /// <summary>公司已有的店铺数</summary>
        public int IsShopAdd(int CompanyId)
        {
            return Convert.ToInt32(DbHelper.Scalar("select count(*) from JC_Shop where CompanyId=@p0", CompanyId));
        }

        public List<JC_UserInfoNew> GetUserWork(int CompanyId, int DeptId)
        {
            return DbHelper.Query<JC_UserInfoNew>("select UserId, CompanyId, DeptId, Name, WorkDesc from JC_UserInfo where CompanyId=@p0 and (@p1=0 or DeptId=@p1) order by UserId", CompanyId, DeptId);
        }

        /// <summary>取出用户未读的弹窗消息，并记为已读</summary>
        public DataSet UserOpenMess(string UserType, int UserId)
        {
            DataSet ds = DbHelper.DataSet("select Content, OpenDate from JC_OpenMess where lower(UserType)=lower(@p0) and UserId=@p1 and IsRead=0 order by OpenDate", UserType, UserId);
            DbHelper.Execute("update JC_OpenMess set IsRead=1 where lower(UserType)=lower(@p0) and UserId=@p1 and IsRead=0", UserType, UserId);
            return ds;
        }

        /// <summary>未用的邀请码个数</summary>
        public int IsFriendCode(string FriendCode)
        {
            return Convert.ToInt32(DbHelper.Scalar("select count(*) from JC_FriendCode where FriendCode=@p0 and UseState=0", FriendCode));
        }

        public int IsUserName(string UserName)
        {
            return Convert.ToInt32(DbHelper.Scalar("select count(*) from JC_UserInfo where UserName=@p0", UserName));
        }

        /// <summary>新公司的初始数据：复制系统(公司0)的字典</summary>
        public void SaveStartData(int CompanyId)
        {
            DbHelper.Execute("insert into JC_BaseCodeDetail (CompanyId, KeyName, Name, SortNo, Remark) select @p0, KeyName, Name, SortNo, Remark from JC_BaseCodeDetail where CompanyId=0", CompanyId);
        }

        /// <summary>注册公司的管理员</summary>
        public int RegisterAddUser(string UserName, string PassWord, int CompanyId)
        {
            return DbHelper.Save(new JC_UserInfo { UserName = UserName, Password = PassWord, CompanyId = CompanyId, Name = UserName, UserType = "admin" }, "JC_UserInfo", "UserId");
        }

        public void UpdateFriendCode(string FriendCode, int UserId)
        {
            DbHelper.Execute("update JC_FriendCode set UseState=1, UserId=@p1 where FriendCode=@p0", FriendCode, UserId);
        }

        /// <summary>用户名和密码是本公司管理员时返回1，否则0</summary>
        public int IsManage(string UserName, string Password, int CompanyId)
        {
            return Convert.ToInt32(DbHelper.Scalar("select count(*) from JC_UserInfo where UserName=@p0 and Password=@p1 and CompanyId=@p2 and UserType='admin'", UserName, Password, CompanyId)) > 0 ? 1 : 0;
        }

        public void TestDataImport(int OldCompanyId, int CompanyId)
        {
            throw new NotImplementedException();
        }

        public void DeleteTestData(int CompanyId, int IsShop, int IsSort, int IsGoods, int IsChase, int IsOrder)
        {
            throw new NotImplementedException();
        }
    }
}
