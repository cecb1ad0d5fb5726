/*
 * Maintains shops in JC_Shop, together with their user links in JC_ShopUser and their allowed
 * shipping services in JC_ShopExpress. Shop user links carry an SType, and the list and replace
 * methods here read and write only rows with SType 'A'. Shipping choices are shown as every
 * service of the company, with the shop's link Id filled in only where the shop uses that service.
 * They are saved by deleting all of the shop's links and inserting the chosen ones. Deleting a
 * shop clears both link tables before the shop row.
 */
using System;
using System.Collections.Generic;
using NetLibrary.Data;
using TradeModel;

namespace TradeData
{
    /// <summary>店铺、店铺人员和店铺可用的物流</summary>
    public partial class JC_ShopService
    {
        public static JC_Shop GetModel(int ShopId)
        {
            return DbHelper.First<JC_Shop>("select * from JC_Shop where ShopId=@p0", ShopId);
        }

        /// <summary>这个平台的店铺(所有公司的)</summary>
        public static List<JC_Shop> GetListShop(int PlatType)
        {
            return DbHelper.Query<JC_Shop>("select * from JC_Shop where PlatType=@p0 order by ShopId", PlatType);
        }

        public static int Save(JC_Shop model)
        {
            return DbHelper.Save(model, "JC_Shop", "ShopId");
        }

        public static int SaveShop(JC_Shop model)
        {
            // Saves exactly as Save does.
            return Save(model);
        }

        public static void Delete(int ShopId)
        {
            DbHelper.Execute("delete from JC_ShopUser where ShopId=@p0; delete from JC_ShopExpress where ShopId=@p0; delete from JC_Shop where ShopId=@p0", ShopId);
        }

        public static List<JC_Shop> GetListJC_Shop(RefParameterCollection where, int PageIndex, int PageSize, string OrderBy, out int RowCount)
        {
            return DbHelper.QueryPage<JC_Shop>("select * from JC_Shop where {where}", where, OrderBy, PageIndex, PageSize, out RowCount);
        }

        public static List<JC_Shop> GetListJC_ShopForTM(RefParameterCollection where, int PageIndex, int PageSize, string OrderBy, out int RowCount)
        {
            return DbHelper.QueryPage<JC_Shop>("select a.* from JC_Shop a where {where}", where, OrderBy, PageIndex, PageSize, out RowCount);
        }

        public static List<API_Country> GetList_API_Country(int PlatType)
        {
            return DbHelper.Query<API_Country>("select * from API_Country where PlatType=@p0 order by Code", PlatType);
        }

        /// <summary>公司里叫这个姓名的人员 id，没有时为 0</summary>
        public static int IsShopUser(int CompanyId, string Name)
        {
            // When several users share the name, the lowest UserId wins. When no row matches and
            // the scalar is null, ?? 0 makes the result 0.
            return Convert.ToInt32(DbHelper.Scalar("select UserId from JC_UserInfo where CompanyId=@p0 and Name=@p1 order by UserId limit 1", CompanyId, Name) ?? 0);
        }

        public static void DeleteShopUser(int ShopId)
        {
            DbHelper.Execute("delete from JC_ShopUser where ShopId=@p0", ShopId);
        }

        public static int SaveShopUser(JC_ShopUser model)
        {
            return DbHelper.Save(model, "JC_ShopUser", "Id");
        }

        /// <summary>店铺授权人(Id 人员 id，Name 姓名)</summary>
        public static List<BaseModel> GetListShopUser(int ShopId)
        {
            // Id holds the user id, not the link row's Id, so the list has the shape that
            // SaveShopUser(ShopId, list) takes.
            return DbHelper.Query<BaseModel>("select u.UserId as Id, u.Name from JC_ShopUser s join JC_UserInfo u on u.UserId=s.UserId where s.ShopId=@p0 and s.SType='A' order by u.UserId", ShopId);
        }

        /// <summary>店铺授权人换成 ListModel</summary>
        public static void SaveShopUser(int ShopId, List<BaseModel> ListModel)
        {
            // Only links with SType 'A' are replaced; links of any other SType stay in place. A
            // null list just removes the 'A' links.
            DbHelper.Execute("delete from JC_ShopUser where ShopId=@p0 and SType='A'", ShopId);
            foreach (BaseModel item in ListModel ?? new List<BaseModel>())
            {
                SaveShopUser(new JC_ShopUser { ShopId = ShopId, UserId = item.Id, SType = "A" });
            }
        }

        /// <summary>公司的物流服务，店铺选用的带上 Id</summary>
        public static List<JC_ShopExpress> GetListShopExpress(int CompanyID, int ShopId)
        {
            // The left join keeps every service of the company. s.Id is null where the shop has
            // not chosen the service, which tells chosen rows apart from unchosen ones. CompanyId
            // and ShopId are echoed from the arguments.
            return DbHelper.Query<JC_ShopExpress>(@"select s.Id, @p0 as CompanyId, @p1 as ShopId, p.ExpressPostID, p.Name from JC_ExpressPost p
                left join JC_ShopExpress s on s.ExpressPostID=p.ExpressPostID and s.ShopId=@p1 where p.CompanyId=@p0 order by p.ExpressPostID", CompanyID, ShopId);
        }

        public static void SaveShopExpress(int CompanyID, int ShopId, List<JC_ShopExpress> ListModel)
        {
            // This is a delete-then-insert replace. Only ExpressPostID is read from each item;
            // CompanyId and ShopId come from the arguments.
            DbHelper.Execute("delete from JC_ShopExpress where ShopId=@p0", ShopId);
            foreach (JC_ShopExpress item in ListModel ?? new List<JC_ShopExpress>())
            {
                DbHelper.Execute("insert into JC_ShopExpress (CompanyId, ShopId, ExpressPostID) values (@p0, @p1, @p2)", CompanyID, ShopId, item.ExpressPostID);
            }
        }
    }
}
