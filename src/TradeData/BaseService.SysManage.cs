/*
 * Maintains per-company settings: currencies, notices and their recipients, sender addresses,
 * invitation codes, suppliers and the goods they supply, and shop marketing data. Most methods are
 * single DbHelper calls. Paged lists hand a caller-built RefParameterCollection to QueryPage,
 * which fills {where}, sorts by OrderBy and reports the total through RowCount. The ForTM methods
 * other than UpdateSupplierForTM forward unchanged to their plain counterparts. Supplier and goods
 * searches use substring like matches, so an empty search text matches every row.
 */
using System;
using System.Collections.Generic;
using NetLibrary.Data;
using TradeModel;

namespace TradeData
{
    /// <summary>货币、通知、寄件地址、邀请码、供应商、店铺营销数据</summary>
    public partial class BaseService
    {
        public List<JC_Money> GetMoneyList(int CompanyID)
        {
            return DbHelper.Query<JC_Money>("select * from JC_Money where CompanyId=@p0 order by Id", CompanyID);
        }

        public int SaveMoney(JC_Money model)
        {
            return DbHelper.Save(model, "JC_Money", "Id");
        }

        public void DeleteMoney(int Id)
        {
            DbHelper.Execute("delete from JC_Money where Id=@p0", Id);
        }

        public int SaveNotice(TZ_Notice model)
        {
            return DbHelper.Save(model, "TZ_Notice", "Id");
        }

        public void DeleteNoticeRece(int NoticeId)
        {
            // Removes all recipients of one notice and keeps the notice itself.
            DbHelper.Execute("delete from TZ_NoticeRece where NoticeId=@p0", NoticeId);
        }

        public int SaveNoticeRece(TZ_NoticeRece model)
        {
            return DbHelper.Save(model, "TZ_NoticeRece", "Id");
        }

        public TZ_Notice GetNoticeModel(int Id)
        {
            return DbHelper.First<TZ_Notice>("select * from TZ_Notice where Id=@p0", Id);
        }

        public List<TZ_NoticeRece> GetNoticeReceList(int NoticeId)
        {
            return DbHelper.Query<TZ_NoticeRece>("select * from TZ_NoticeRece where NoticeId=@p0 order by Id", NoticeId);
        }

        public void DeleteNotice(int Id)
        {
            // Recipients are deleted before the notice in the same call, so no recipient row is
            // left pointing at a removed notice.
            DbHelper.Execute("delete from TZ_NoticeRece where NoticeId=@p0; delete from TZ_Notice where Id=@p0", Id);
        }

        public List<TZ_Notice> GetListTZ_Notice(int CompanyId, RefParameterCollection where, int PageIndex, int PageSize, string OrderBy, out int RowCount)
        {
            // The company test sits in front of {where}, so caller conditions can only narrow
            // results within the company. CompanyId is passed as @p0 after the out argument.
            return DbHelper.QueryPage<TZ_Notice>("select a.* from TZ_Notice a where a.CompayId=@p0 and {where}", where, OrderBy, PageIndex, PageSize, out RowCount, CompanyId);
        }

        public int SavePostAddress(JC_PostAddress model)
        {
            return DbHelper.Save(model, "JC_PostAddress", "Id");
        }

        public void DeletePostAddress(int Id)
        {
            DbHelper.Execute("delete from JC_PostAddress where Id=@p0", Id);
        }

        public List<JC_PostAddress> GetPostAddressList(int CompanyId)
        {
            return DbHelper.Query<JC_PostAddress>("select * from JC_PostAddress where CompanyId=@p0 order by Id", CompanyId);
        }

        public int SaveFriendCode(JC_FriendCode model)
        {
            return DbHelper.Save(model, "JC_FriendCode", "Id");
        }

        public List<JC_FriendCode> GetListJC_FriendCode(RefParameterCollection where, int PageIndex, int PageSize, string OrderBy, out int RowCount)
        {
            return DbHelper.QueryPage<JC_FriendCode>("select a.* from JC_FriendCode a where {where}", where, OrderBy, PageIndex, PageSize, out RowCount);
        }

        public void DeleteFriendCode(int Id)
        {
            DbHelper.Execute("delete from JC_FriendCode where Id=@p0", Id);
        }

        /// <summary>邀请码的备注</summary>
        public void SetFriendCode(string Remark, int Id)
        {
            // Only Remark changes.
            DbHelper.Execute("update JC_FriendCode set Remark=@p0 where Id=@p1", Remark, Id);
        }

        const string SupplierGoodsFilter = " and (@p1='' or a.SupplierId in (select s.SupplierId from JC_SupplierGoods s join HW_GoodsInfo g on g.GoodsId=s.GoodsId where g.GoodsCode like '%' || @p1 || '%' or g.GoodsName like '%' || @p1 || '%'))";

        /// <summary>公司的供应商；Goods 不空时只要供应这种货物(编号或名称)的</summary>
        public List<JC_Supplier> GetListJC_Supplier(int CompanyId, string Goods, RefParameterCollection where, int PageIndex, int PageSize, string OrderBy, out int RowCount)
        {
            // A null Goods becomes empty, which switches the filter off. CompanyId is @p0 and
            // Goods is @p1, matching the parameters in SupplierGoodsFilter.
            return DbHelper.QueryPage<JC_Supplier>("select a.* from JC_Supplier a where a.CompanyId=@p0 and {where}" + SupplierGoodsFilter, where, OrderBy, PageIndex, PageSize, out RowCount, CompanyId, Goods ?? "");
        }

        public List<JC_Supplier> GetListJC_SupplierForTM(int CompanyId, string Goods, RefParameterCollection where, int PageIndex, int PageSize, string OrderBy, out int RowCount)
        {
            return GetListJC_Supplier(CompanyId, Goods, where, PageIndex, PageSize, OrderBy, out RowCount);
        }

        /// <summary>供应商供应的货物，带供应价</summary>
        public List<HW_Goods> GetSupplierGoodsList(int SupplierId)
        {
            // An empty name matches every goods row, so this lists all goods of the supplier.
            return GetSupplierGoods(SupplierId, "");
        }

        public List<JC_Supplier> GetSupplierList(int CompanyId)
        {
            return DbHelper.Query<JC_Supplier>("select * from JC_Supplier where CompanyId=@p0 order by SupplierId", CompanyId);
        }

        /// <summary>按名称找供应商；GoodsId 大于 0 时只要供应这种货物的</summary>
        public List<JC_Supplier> GetSupplierListFromName(int CompanyId, string Name, int GoodsId)
        {
            // A null Name becomes empty, which matches every supplier name.
            return DbHelper.Query<JC_Supplier>("select * from JC_Supplier a where a.CompanyId=@p0 and a.SupplierName like '%' || @p1 || '%' and (@p2=0 or a.SupplierId in (select SupplierId from JC_SupplierGoods where GoodsId=@p2)) order by a.SupplierId", CompanyId, Name ?? "", GoodsId);
        }

        public List<JC_Supplier> GetSupplierListFromGoods(int CompanyId, int GoodsId)
        {
            // Unlike GetSupplierListFromName, this requires a JC_SupplierGoods link and has no
            // name filter.
            return DbHelper.Query<JC_Supplier>("select a.* from JC_Supplier a join JC_SupplierGoods s on s.SupplierId=a.SupplierId where a.CompanyId=@p0 and s.GoodsId=@p1 order by a.SupplierId", CompanyId, GoodsId);
        }

        /// <summary>公司按名称或编号找到的货物</summary>
        public List<HW_Goods> GetSupplierGoodsAll(int CompanyId, string GoodsName)
        {
            return DbHelper.Query<HW_Goods>("select * from HW_GoodsInfo where CompanyId=@p0 and (GoodsName like '%' || @p1 || '%' or GoodsCode like '%' || @p1 || '%') order by GoodsId", CompanyId, GoodsName ?? "");
        }

        public List<HW_Goods> GetSupplierGoods(int SupplierId, string GoodsName)
        {
            // GoodsPrice comes from the link row, so the same goods can carry a different price
            // for each supplier.
            return DbHelper.Query<HW_Goods>("select g.*, s.GoodsPrice from HW_GoodsInfo g join JC_SupplierGoods s on s.GoodsId=g.GoodsId where s.SupplierId=@p0 and (g.GoodsName like '%' || @p1 || '%' or g.GoodsCode like '%' || @p1 || '%') order by g.GoodsId", SupplierId, GoodsName ?? "");
        }

        public List<HW_Goods> GetSupplierGoodsAllForTM(int CompanyId, string GoodsName)
        {
            return GetSupplierGoodsAll(CompanyId, GoodsName);
        }

        public List<HW_Goods> GetSupplierGoodsForTM(int SupplierId, string GoodsName)
        {
            return GetSupplierGoods(SupplierId, GoodsName);
        }

        public void DeleteSupplier(int SupplierId)
        {
            // Deletes only the supplier row. Its JC_SupplierGoods links stay, and
            // DeleteSupplierGoods removes those.
            DbHelper.Execute("delete from JC_Supplier where SupplierId=@p0", SupplierId);
        }

        public void DeleteSupplierGoods(int SupplierId)
        {
            DbHelper.Execute("delete from JC_SupplierGoods where SupplierId=@p0", SupplierId);
        }

        public void DeleteSupplierGoodsForTM(int SupplierId)
        {
            DeleteSupplierGoods(SupplierId);
        }

        public void DeleteSupplierFromGoods(int GoodsId)
        {
            // Removes links by goods instead of by supplier.
            DbHelper.Execute("delete from JC_SupplierGoods where GoodsId=@p0", GoodsId);
        }

        public int SaveSupplierGoods(JC_SupplierGoods model)
        {
            return DbHelper.Save(model, "JC_SupplierGoods", "Id");
        }

        public int SaveSupplierGoodsForTM(JC_SupplierGoods model)
        {
            return SaveSupplierGoods(model);
        }

        public int SaveSupplier(JC_Supplier model)
        {
            return DbHelper.Save(model, "JC_Supplier", "SupplierId");
        }

        public int SaveSupplierForTM(JC_Supplier model)
        {
            return SaveSupplier(model);
        }

        /// <summary>只改供应商的采购员</summary>
        public void UpdateSupplierForTM(JC_Supplier model)
        {
            DbHelper.Execute("update JC_Supplier set BuyUserId=@p1, BuyerName=@p2 where SupplierId=@p0", model.SupplierId, model.BuyUserId, model.BuyerName);
        }

        public static int SaveShopData(JC_ShopData model)
        {
            return DbHelper.Save(model, "JC_ShopData", "Id");
        }

        public static void DeleteShopData(int Id)
        {
            DbHelper.Execute("delete from JC_ShopData where Id=@p0", Id);
        }

        public static List<JC_ShopData> GetListJC_ShopData(RefParameterCollection where, int PageIndex, int PageSize, string OrderBy, out int RowCount)
        {
            // No company filter is added here; any scoping must come from the conditions in where.
            return DbHelper.QueryPage<JC_ShopData>("select * from JC_ShopData where {where}", where, OrderBy, PageIndex, PageSize, out RowCount);
        }
    }
}
