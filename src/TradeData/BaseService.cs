/*
 * Covers login and sign-up, menus, dictionaries, departments and users, pop-up messages,
 * invitation codes, and two bulk jobs for test data. Login and password checks compare UserName
 * and Password directly in SQL. TestDataImport builds one PostgreSQL script from three helpers:
 * Copy clones rows and records old-to-new keys in a temp table, Map reads keys back from it, and
 * Same finds a same-named row in the target company. The temp tables last only until commit, so
 * the whole script must run in one transaction, and each Map must come after the Copy of its
 * table. DeleteTestData removes chosen kinds of data after undoing their stock effects.
 */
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
            // The left join keeps users whose company row is missing, with CompanyName null. A
            // null result means no account matched.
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
            // When the user is an admin of that company, the exists clause is true for every row
            // and the whole menu table returns. Otherwise only menus reached through the user's
            // roles in that company return, and "in" keeps a menu granted by two roles from
            // appearing twice.
            return DbHelper.Query<JC_MenuList>(@"select m.* from JC_MenuList m where exists (select 1 from JC_UserInfo u where u.UserId=@p0 and u.CompanyId=@p1 and u.UserType='admin')
                or m.MenuId in (select rm.MenuId from JC_RoleMenu rm join JC_RoleUser ru on ru.RoleId=rm.RoleId join JC_RoleInfo r on r.RoleId=rm.RoleId where ru.UserId=@p0 and r.CompanyId=@p1)
                order by m.ParentId, m.SortNo, m.MenuId", UserId, CompanyId);
        }

        /// <summary>旧密码正确时改密码，返回改动的行数</summary>
        public static int UpdatePassWord(string UserName, int UserId, string OldPassword, string NewPassWord)
        {
            // UserId, UserName and the old Password must all match. A result of 0 means nothing
            // changed.
            return DbHelper.Execute("update JC_UserInfo set Password=@p3 where UserId=@p0 and UserName=@p1 and Password=@p2", UserId, UserName, OldPassword, NewPassWord);
        }

        /// <summary>用户名已有时返回0，否则返回新账户的id</summary>
        public static int AddUser(string UserName, string Password, int CompanyId)
        {
            // A new BaseService instance is needed because IsUserName is an instance method and
            // this one is static.
            if (new BaseService().IsUserName(UserName) > 0)
            {
                return 0;
            }
            // Name defaults to UserName. UserType is not set here, unlike RegisterAddUser, which
            // sets "admin".
            return DbHelper.Save(new JC_UserInfo { UserName = UserName, Password = Password, CompanyId = CompanyId, Name = UserName }, "JC_UserInfo", "UserId");
        }

        public static List<BaseModel> GetListBaseCode(int CompanyID, string KeyName)
        {
            // SortNo is exposed as Id, so callers see the dictionary position, not the row key.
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
            // Combines departments the user is linked to in JC_DeptUser with the user's own
            // DeptId. A department matched both ways still appears once.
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
            // Conditions are added only for given values: the company always, DeptId when above 0,
            // Name by like, and Persons as an exclusion.
            RefParameterCollection where = new RefParameterCollection();
            where.Add("CompanyId", "=", CompanyID, DbType.Int32);
            if (DeptID > 0) where.Add("DeptId", "=", DeptID, DbType.Int32);
            if (!string.IsNullOrEmpty(Name)) where.Add("Name", "like", Name, DbType.String);
            // Persons ",4,9," becomes "4,9" and excludes those ids, so people already chosen are
            // not offered again. The column text "not UserId" produces the negated in.
            if (!string.IsNullOrEmpty(Persons?.Trim(','))) where.Add("not UserId", "in", Persons.Trim(','), DbType.String);
            return DbHelper.Query<BaseModel>("select UserId as Id, Name from JC_UserInfo where {where} order by UserId", where);
        }

        public JC_UserInfo GetUserPwd(string Email)
        {
            // Matches on Email, and a single row comes back even if several accounts share the
            // address.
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
            // UserType is compared in lower case on both sides.
            DataSet ds = DbHelper.DataSet("select Content, OpenDate from JC_OpenMess where lower(UserType)=lower(@p0) and UserId=@p1 and IsRead=0 order by OpenDate", UserType, UserId);
            // Uses the same condition as the read, so the messages just returned are not shown
            // again on the next call.
            DbHelper.Execute("update JC_OpenMess set IsRead=1 where lower(UserType)=lower(@p0) and UserId=@p1 and IsRead=0", UserType, UserId);
            return ds;
        }

        /// <summary>未用的邀请码个数</summary>
        public int IsFriendCode(string FriendCode)
        {
            // UpdateFriendCode sets UseState to 1, after which this returns 0 for that code.
            return Convert.ToInt32(DbHelper.Scalar("select count(*) from JC_FriendCode where FriendCode=@p0 and UseState=0", FriendCode));
        }

        public int IsUserName(string UserName)
        {
            // Exact match on UserName. AddUser treats any count above 0 as taken.
            return Convert.ToInt32(DbHelper.Scalar("select count(*) from JC_UserInfo where UserName=@p0", UserName));
        }

        /// <summary>新公司的初始数据：复制系统(公司0)的字典</summary>
        public void SaveStartData(int CompanyId)
        {
            // Company 0 holds the template dictionary, and every row of it is copied with the new
            // CompanyId, so calling twice copies the entries twice.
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
            // The count collapses to 1 or 0, so two admin rows with the same credentials still
            // give 1.
            return Convert.ToInt32(DbHelper.Scalar("select count(*) from JC_UserInfo where UserName=@p0 and Password=@p1 and CompanyId=@p2 and UserType='admin'", UserName, Password, CompanyId)) > 0 ? 1 : 0;
        }

        /// <summary>把公司 OldCompanyId 的店铺、货物分类、货物、采购单、订单(和挂在它们上的行)复制到公司 CompanyId，复制的行指向复制出的行。
        /// 库存在各库位的批里，批不复制：复制的规格没有库存和锁定，订单货物没出库的锁定放开(锁定了的订单回到已匹配)；采购在途数、订单需求随采购单、订单带过去。
        /// 指向旧公司别的数据的：店铺人员、店铺物流、货物供应商、店铺部门、订单物流、采购审核人换成新公司同名的(没有时不要)</summary>
        public void TestDataImport(int OldCompanyId, int CompanyId)
        {
            // Each Same lookup is used both in a where filter and as the new value, so link rows
            // whose target has no same-named counterpart in the new company are skipped instead of
            // being copied with null.
            string user = Same("JC_UserInfo", "UserId", "Name", "UserId"), post = Same("JC_ExpressPost", "ExpressPostID", "Name", "ExpressPostID"), supplier = Same("JC_Supplier", "SupplierId", "SupplierName", "SupplierId");
            // Tables are copied parents first, because later where clauses and Map calls read the
            // m_ tables that earlier steps create. The order is shops and their links, sorts,
            // goods, details, purchases, orders, then rows hanging off orders. Sort ParentId and
            // SortId keep the old value through coalesce when the referenced sort was not copied.
            // An order in MateState 2 with no goods having OutNum above 0 is copied as 1, and
            // order goods keep LockNum only when something has gone out. DT_OrderXXInfo gets only
            // its orderid replaced and no key map, so it is inserted directly rather than through
            // Copy.
            DbHelper.Execute(Copy("JC_Shop", "ShopId", "where s.CompanyId=@p0", ", 'companyid', @p1, 'deptid', " + Same("JC_DepartMent", "DeptId", "DeptName", "DeptId"))
                + Copy("JC_ShopUser", "Id", "where s.ShopId in (select old from m_JC_Shop) and " + user + " is not null", ", 'shopid', " + Map("JC_Shop", "ShopId") + ", 'userid', " + user)
                + Copy("JC_ShopExpress", "Id", "where s.ShopId in (select old from m_JC_Shop) and " + post + " is not null", ", 'companyid', @p1, 'shopid', " + Map("JC_Shop", "ShopId") + ", 'expresspostid', " + post)
                + Copy("HW_GoodsSort", "SortId", "where s.CompanyId=@p0", ", 'companyid', @p1, 'parentid', coalesce(" + Map("HW_GoodsSort", "ParentId") + ", s.ParentId)")
                + Copy("HW_GoodsInfo", "GoodsId", "where s.CompanyId=@p0", ", 'companyid', @p1, 'sortid', coalesce(" + Map("HW_GoodsSort", "SortId") + ", s.SortId), 'supplier', "
                    + Same("JC_Supplier", "SupplierId", "SupplierName", "Supplier") + ", 'goodsnum', 0")
                + Copy("HW_GoodsDetail", "DetailId", "where s.GoodsId in (select old from m_HW_GoodsInfo)", ", 'goodsid', " + Map("HW_GoodsInfo", "GoodsId") + ", 'goodsnum', 0, 'goodslocknum', 0")
                + Copy("HW_BuyLink", "LinkId", "where s.GoodsId in (select old from m_HW_GoodsInfo)", ", 'goodsid', " + Map("HW_GoodsInfo", "GoodsId"))
                + Copy("HW_Shop", "Id", "where s.GoodsId in (select old from m_HW_GoodsInfo) and s.ShopId in (select old from m_JC_Shop)", ", 'goodsid', " + Map("HW_GoodsInfo", "GoodsId") + ", 'shopid', " + Map("JC_Shop", "ShopId"))
                + Copy("JC_SupplierGoods", "Id", "where s.GoodsId in (select old from m_HW_GoodsInfo) and " + supplier + " is not null", ", 'goodsid', " + Map("HW_GoodsInfo", "GoodsId") + ", 'supplierid', " + supplier)
                + Copy("CG_Purchase", "ChaseId", "where s.CompanyId=@p0", ", 'companyid', @p1, 'checkuid', " + Same("JC_UserInfo", "UserId", "Name", "CheckUid"))
                + Copy("CG_PurchaseGoods", "Id", "where s.ChaseId in (select old from m_CG_Purchase)", ", 'chaseid', " + Map("CG_Purchase", "ChaseId") + ", 'goodsdetailid', " + Map("HW_GoodsDetail", "GoodsDetailId"))
                + Copy("CG_PurchasePost", "Id", "where s.ChaseId in (select old from m_CG_Purchase)", ", 'chaseid', " + Map("CG_Purchase", "ChaseId"))
                + Copy("CG_ChaseInStore", "Id", "where s.ChaseId in (select old from m_CG_Purchase)", ", 'chaseid', " + Map("CG_Purchase", "ChaseId") + ", 'goodsdetailid', " + Map("HW_GoodsDetail", "GoodsDetailId"))
                + Copy("DT_OrderInfo", "OrderId", "where s.CompanyId=@p0", ", 'companyid', @p1, 'shopid', " + Map("JC_Shop", "ShopId") + ", 'joinorderid', " + Map("DT_OrderInfo", "JoinOrderId")
                    + ", 'matestate', case when s.MateState=2 and not exists (select 1 from DT_OrderGoods g where g.OrderId=s.OrderId and coalesce(g.OutNum,0)>0) then 1 else s.MateState end")
                + "insert into DT_OrderXXInfo select r.* from DT_OrderXXInfo s join m_DT_OrderInfo m on m.old=s.OrderId, jsonb_populate_record(null::DT_OrderXXInfo, to_jsonb(s) || jsonb_build_object('orderid', m.new, 'post', coalesce("
                    + Same("JC_ExpressPost", "ExpressPostID", "Name", "Post") + ", 0))) r;\n"
                + Copy("DT_OrderGoods", "Id", "where s.OrderId in (select old from m_DT_OrderInfo)", ", 'orderid', " + Map("DT_OrderInfo", "OrderId") + ", 'detailid', " + Map("HW_GoodsDetail", "DetailId")
                    + ", 'locknum', case when coalesce(s.OutNum,0)=0 then 0 else s.LockNum end")
                + Copy("DT_OrderSpare", "SpareId", "where s.OrderId in (select old from m_DT_OrderInfo)", ", 'orderid', " + Map("DT_OrderInfo", "OrderId"))
                + Copy("DT_OrderSpareDetail", "Id", "where s.SpareId in (select old from m_DT_OrderSpare)", ", 'spareid', " + Map("DT_OrderSpare", "SpareId") + ", 'ordergoodsid', " + Map("DT_OrderGoods", "OrderGoodsId"))
                + Copy("DT_TrackCodeApply", "Id", "where s.OrderId in (select old from m_DT_OrderInfo)", ", 'orderid', " + Map("DT_OrderInfo", "OrderId"))
                + Copy("DT_TrackCodeScan", "Id", "where s.OrderId in (select old from m_DT_OrderInfo)", ", 'orderid', " + Map("DT_OrderInfo", "OrderId"))
                + Copy("DT_OrderSaleBack", "Id", "where s.OrderId in (select old from m_DT_OrderInfo)", ", 'orderid', " + Map("DT_OrderInfo", "OrderId"))
                + Copy("DT_OrderBlank", "Id", "where s.OrderId in (select old from m_DT_OrderInfo)", ", 'orderid', " + Map("DT_OrderInfo", "OrderId")), OldCompanyId, CompanyId);
        }

        /// <summary>复制 table 里 where(别名 s)选出的行，主键 key 取新值：新旧主键记进临时表 m_table(old, new)，set 是换掉的列(jsonb_build_object 的 ", '小写列名', 值")</summary>
        static string Copy(string table, string key, string where, string set)
        {
            // Emits two statements for each table. The first reserves a new key per selected row
            // with nextval on the key column's serial sequence and stores the old and new pairs in
            // m_table. The second turns each old row into jsonb, overwrites the key and the set
            // columns, and rebuilds a typed row with jsonb_populate_record. The key name is
            // lowercased to match to_jsonb's keys, and set uses lowercase names for the same
            // reason. For example, Copy("HW_BuyLink", "LinkId", w, ", 'goodsid', x") writes
            // "linkid" and "goodsid".
            return "create temp table m_" + table + " on commit drop as select s." + key + " as old, nextval(pg_get_serial_sequence('" + table + "', '" + key.ToLower() + "'))::int as new from " + table + " s " + where + ";\n"
                + "insert into " + table + " select r.* from " + table + " s join m_" + table + " m on m.old=s." + key + ", jsonb_populate_record(null::" + table + ", to_jsonb(s) || jsonb_build_object('" + key.ToLower() + "', m.new" + set + ")) r;\n";
        }

        /// <summary>行 s 的 column 指向的 table 行复制出的新 id</summary>
        static string Map(string table, string column)
        {
            // Yields null when the referenced row was not copied. HW_GoodsSort wraps the result in
            // coalesce to keep the old value instead.
            return "(select new from m_" + table + " where old=s." + column + ")";
        }

        /// <summary>行 s 的 column 指向的 table 行在新公司(@p1)同名(name)的行的 key</summary>
        static string Same(string table, string key, string name, string column)
        {
            // Finds the old company's row by key, then the new company's row with the same name.
            // If several rows share the name, the smallest key wins; if none does, the result is
            // null. For example, old supplier 12 named "X" maps to the new company's lowest
            // SupplierId named "X".
            return "(select n." + key + " from " + table + " o join " + table + " n on n." + name + "=o." + name + " and n.CompanyId=@p1 where o." + key + "=s." + column + " order by n." + key + " limit 1)";
        }

        /// <summary>删除公司标记为 1 的几类数据和挂在它们上的行。删订单像取消订单：没出库的货物放开锁定的库存和订单需求；删采购单像删采购单：没入库的数量从在途数里减掉</summary>
        public void DeleteTestData(int CompanyId, int IsShop, int IsSort, int IsGoods, int IsChase, int IsOrder)
        {
            // These subqueries are spliced into the statements and read CompanyId when each
            // statement runs, so rows deleted earlier in the script no longer match.
            const string orders = "(select OrderId from DT_OrderInfo where CompanyId=@p0)", chases = "(select ChaseId from CG_Purchase where CompanyId=@p0)",
                goods = "(select GoodsId from HW_GoodsInfo where CompanyId=@p0)", details = "(select DetailId from HW_GoodsDetail where GoodsId in (select GoodsId from HW_GoodsInfo where CompanyId=@p0))",
                shops = "(select ShopId from JC_Shop where CompanyId=@p0)";
            // Statements are appended so that child rows go before their parents, and stock is
            // adjusted before the rows that record it are deleted.
            string sql = "";
            if (IsOrder == 1)
            {
                // Locks are released per stock batch first: unshipped order goods' out-list
                // LockNum is summed and subtracted from each batch's GoodsLockNum. Then, per spec,
                // unshipped LockNum comes off GoodsLockNum, and GoodsNum of orders whose State is
                // not 3 or -1 comes off GoodsPlanNum. For example, a spec with two unshipped lines
                // locking 2 and 3 loses 5 of GoodsLockNum.
                sql += @"update HW_GoodsInList l set GoodsLockNum=l.GoodsLockNum-s.n from (select o.InId, sum(o.LockNum) as n from DT_OrderGoodsOutList o join DT_OrderGoods g on g.Id=o.OrderGoodsId
                        where g.OrderId in " + orders + @" and coalesce(g.OutNum,0)=0 and g.LockNum>0 group by o.InId) s where l.InId=s.InId;
                    update HW_GoodsDetail d set GoodsLockNum=coalesce(d.GoodsLockNum,0)-s.n, GoodsPlanNum=coalesce(d.GoodsPlanNum,0)-s.p from (select g.DetailId, sum(coalesce(g.LockNum,0)) as n,
                        sum(case when a.State not in (3,-1) then g.GoodsNum else 0 end) as p from DT_OrderGoods g join DT_OrderInfo a on a.OrderId=g.OrderId
                        where a.CompanyId=@p0 and g.DetailId is not null and coalesce(g.OutNum,0)=0 group by g.DetailId) s where d.DetailId=s.DetailId;
                    delete from DT_OrderGoodsOutList where OrderGoodsId in (select Id from DT_OrderGoods where OrderId in " + orders + @");
                    delete from DT_OrderSpareDetail where SpareId in (select SpareId from DT_OrderSpare where OrderId in " + orders + ");";
                // DT_OrderSpare comes here, after its detail rows were removed above, and all
                // order children go before DT_OrderInfo.
                foreach (string t in new[] { "DT_OrderSpare", "DT_TrackCodeApply", "DT_TrackCodeScan", "DT_OrderSaleBack", "DT_OrderBlank", "DT_OrderGoods", "DT_OrderXXInfo" })
                    sql += " delete from " + t + " where OrderId in " + orders + ";";
                sql += " delete from DT_OrderInfo where CompanyId=@p0;";
            }
            if (IsChase == 1)
            {
                // Only purchases with IsDelete=0 and State 0 or 1 count. For each purchase and
                // spec, ordered minus received is taken, non-positive results are dropped, and the
                // sum per spec comes off GoodsInNum. For example, 10 ordered and 4 received takes
                // 6 off.
                sql += @" update HW_GoodsDetail d set GoodsInNum=coalesce(d.GoodsInNum,0)-t.Num from (select GoodsDetailId, sum(Num) as Num from (select g.ChaseId, g.GoodsDetailId, sum(coalesce(g.GoodsNum,0)-coalesce(g.InGoodsNum,0)) as Num
                        from CG_PurchaseGoods g join CG_Purchase p on p.ChaseId=g.ChaseId where p.CompanyId=@p0 and p.IsDelete=0 and p.State in (0,1) group by g.ChaseId, g.GoodsDetailId) c where Num>0 group by GoodsDetailId) t
                    where d.DetailId=t.GoodsDetailId;";
                foreach (string t in new[] { "CG_ChaseInStore", "CG_PurchasePost", "CG_PurchaseGoods" })
                    sql += " delete from " + t + " where ChaseId in " + chases + ";";
                sql += " delete from CG_Purchase where CompanyId=@p0;";
            }
            if (IsGoods == 1)
            {
                sql += " delete from HW_GoodsInList where DetailId in " + details + "; delete from HW_Log where DetailId in " + details + ";";
                // Everything linked by GoodsId goes before HW_GoodsInfo, since the goods subquery
                // reads HW_GoodsInfo at each statement.
                foreach (string t in new[] { "HW_GoodsDetail", "HW_BuyLink", "HW_Shop", "JC_SupplierGoods", "CG_GoodsMate", "DT_ShopActive" })
                    sql += " delete from " + t + " where GoodsId in " + goods + ";";
                sql += " delete from HW_GoodsInfo where CompanyId=@p0;";
            }
            if (IsSort == 1)
            {
                // Sorts are deleted on their own. Goods that use them are touched only when
                // IsGoods is also 1.
                sql += " delete from HW_GoodsSort where CompanyId=@p0;";
            }
            if (IsShop == 1)
            {
                // API_OrderInfo and leave words are included because they carry ShopId.
                foreach (string t in new[] { "JC_ShopUser", "JC_ShopExpress", "JC_ShopData", "HW_Shop", "DT_ShopActive", "DT_Leaveword", "LY_Content", "API_OrderInfo" })
                    sql += " delete from " + t + " where ShopId in " + shops + ";";
                sql += " delete from JC_Shop where CompanyId=@p0;";
            }
            // With no flag equal to 1, nothing runs; any other value, such as 2, counts as 0.
            if (sql != "")
            {
                DbHelper.Execute(sql, CompanyId);
            }
        }
    }
}
