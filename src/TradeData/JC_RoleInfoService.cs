/*
 * Maintains roles per company in JC_RoleInfo, their menu grants in JC_RoleMenu and their members
 * in JC_RoleUser. Menu grants travel as a comma-separated MenuIds string: GetModel builds it with
 * string_agg in ascending MenuId order, and SaveDetail splits it back into rows after deleting all
 * of the role's grants. SaveRoleUser clears a user's earlier role rows before saving the new one,
 * which keeps each user to one role.
 */
using System.Collections.Generic;
using NetLibrary.Data;
using TradeModel;

namespace TradeData
{
    /// <summary>角色和它的菜单、人员</summary>
    public partial class JC_RoleInfoService
    {
        public static List<JC_RoleInfo> GetList(int CompanyID)
        {
            return DbHelper.Query<JC_RoleInfo>("select * from JC_RoleInfo where CompanyId=@p0 order by RoleId", CompanyID);
        }

        public static void Delete(int RoleId)
        {
            // Grants and memberships are deleted before the role row, in one command.
            DbHelper.Execute("delete from JC_RoleMenu where RoleId=@p0; delete from JC_RoleUser where RoleId=@p0; delete from JC_RoleInfo where RoleId=@p0", RoleId);
        }

        public static int Save(int RoleID, int CompanyID, string RoleName)
        {
            return DbHelper.Save(new JC_RoleInfo { RoleId = RoleID, CompanyId = CompanyID, RoleName = RoleName }, "JC_RoleInfo", "RoleId");
        }

        /// <summary>保存角色和它的授权菜单(MenuIds)</summary>
        public static void SaveDetail(int CompanyID, JC_RoleInfo Model)
        {
            // A null RoleId saves the role as id 0. The id returned by Save is what the menu rows
            // are written against.
            int RoleId = Save(Model.RoleId ?? 0, CompanyID, Model.RoleName);
            DbHelper.Execute("delete from JC_RoleMenu where RoleId=@p0", RoleId);
            // Empty entries are dropped, so ",3,,5" gives menus 3 and 5. A non-numeric entry makes
            // int.Parse throw after the old grants have already been deleted.
            foreach (string id in (Model.MenuIds ?? "").Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                DbHelper.Execute("insert into JC_RoleMenu (RoleId, MenuId) values (@p0, @p1)", RoleId, int.Parse(id));
            }
        }

        public static List<JC_MenuList> GetParentMenuList(int CompanyID)
        {
            // Returns only top-level menus, those with ParentId 0, sorted by SortNo and then
            // MenuId.
            return DbHelper.Query<JC_MenuList>("select * from JC_MenuList where ParentId=0 order by SortNo, MenuId");
        }

        public static JC_RoleInfo GetModel(int CompanyID, int RoleID)
        {
            return DbHelper.First<JC_RoleInfo>("select r.*, (select string_agg(MenuId::text, ',' order by MenuId) from JC_RoleMenu where RoleId=r.RoleId) as MenuIds from JC_RoleInfo r where r.RoleId=@p1 and r.CompanyId=@p0", CompanyID, RoleID);
        }

        public static List<JC_RoleUser> GetUserRoleList(int UserId)
        {
            return DbHelper.Query<JC_RoleUser>("select * from JC_RoleUser where UserId=@p0 order by Id", UserId);
        }

        /// <summary>人员只属于一个角色：换成 model 的</summary>
        public static void SaveRoleUser(JC_RoleUser model)
        {
            DbHelper.Execute("delete from JC_RoleUser where UserId=@p0", model.UserId);
            DbHelper.Save(model, "JC_RoleUser", "Id");
        }
    }
}
