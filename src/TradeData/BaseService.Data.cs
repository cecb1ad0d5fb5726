/*
 * Thin data-access methods over DbHelper for check settings, shops, resources, dashboard figures,
 * express services, countries, notices, message templates and online shipping templates. Each
 * method runs one query or save, and most are scoped by CompanyId. List filters use the form (@p=0
 * or column=@p), so passing 0 drops that filter. Save methods hand DbHelper.Save the table and its
 * key column name and return its int result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using NetLibrary.Data;
using TradeModel;

namespace TradeData
{
    /// <summary>审核设置、店铺、资源、首页、物流、国家、通知、留言、线上发货模板</summary>
    public partial class BaseService
    {
        public void DeleteCheckConfig(string CheckType, int CompanyId)
        {
            // Removes every step of this check type for the company at once, not a single StepNo.
            DbHelper.Execute("delete from SP_CheckConfig where CheckType=@p0 and CompanyId=@p1", CheckType, CompanyId);
        }

        public int SaveCheckConfig(SP_CheckConfig model)
        {
            return DbHelper.Save(model, "SP_CheckConfig", "Id");
        }

        public SP_CheckConfig GetCheckConfig(int CompanyId, string CheckType, int StepNo)
        {
            // A step is identified by company, check type and StepNo together.
            return DbHelper.First<SP_CheckConfig>("select * from SP_CheckConfig where CompanyId=@p0 and CheckType=@p1 and StepNo=@p2", CompanyId, CheckType, StepNo);
        }

        public List<JC_Shop> GetShopList(int CompanyId, int PlatType)
        {
            // PlatType 0 lists shops of every platform. Any other value keeps only that platform;
            // for example, PlatType=2 returns only shops whose PlatType is 2.
            return DbHelper.Query<JC_Shop>("select * from JC_Shop where CompanyId=@p0 and (@p1=0 or PlatType=@p1) order by ShopId", CompanyId, PlatType);
        }

        public List<JC_Shop> GetDeptShopList(int CompanyId, int PlatType, int DeptId)
        {
            // DeptId follows the same rule: 0 means every department.
            return DbHelper.Query<JC_Shop>("select * from JC_Shop where CompanyId=@p0 and (@p1=0 or PlatType=@p1) and (@p2=0 or DeptId=@p2) order by ShopId", CompanyId, PlatType, DeptId);
        }

        public List<JC_Shop> GetAllShopList(int CompanyId)
        {
            // Passing 0 as PlatType is what makes this return all shops of the company.
            return GetShopList(CompanyId, 0);
        }

        public int SaveResource(JC_Resource model)
        {
            return DbHelper.Save(model, "JC_Resource", "id");
        }

        /// <summary>逗号分隔的 id 对应的资源</summary>
        public List<JC_Resource> GetListJC_Resource(string Ids)
        {
            return GetResourceList(Ids);
        }

        public List<JC_Resource> GetResourceList(string Ids)
        {
            // Leading and trailing commas are stripped first, so ",3,5," becomes "3,5". A null,
            // empty or commas-only string returns an empty list without querying.
            if (string.IsNullOrEmpty(Ids?.Trim(','))) return new List<JC_Resource>();
            RefParameterCollection where = new RefParameterCollection();
            where.Add("id", "in", Ids.Trim(','), DbType.String);
            // The parameter collection fills {where} with an "in" condition on id.
            return DbHelper.Query<JC_Resource>("select * from JC_Resource where {where} order by id", where);
        }

        /// <summary>某天(默认今天)的订单数和金额</summary>
        public DT_DefaultData GetDefaultData(int CompanyId, DateTime? st)
        {
            // Only the date part is used, so any time of day maps to a window from that day's
            // midnight to the next midnight.
            DateTime day = (st ?? DateTime.Today).Date;
            // The upper bound is exclusive. coalesce makes TotalPrice 0 instead of null on a day
            // with no orders, and count(*) already gives 0.
            return DbHelper.First<DT_DefaultData>("select count(*) as OrderNum, coalesce(sum(TotalPrice),0) as TotalPrice from DT_OrderInfo where CompanyId=@p0 and OrderDate>=@p1 and OrderDate<@p2", CompanyId, day, day.AddDays(1));
        }

        public DefaultReadNum GetDefaultUnRead(int CompanyId, int UserId)
        {
            // Notices count only when addressed to the user within the company. The pop-up message
            // count filters by user alone, not by company.
            return DbHelper.First<DefaultReadNum>(@"select (select count(*) from TZ_NoticeRece r join TZ_Notice n on n.Id=r.NoticeId where n.CompayId=@p0 and r.ReceId=@p1 and r.IsRead=0) as NoticeNum,
                (select count(*) from JC_OpenMess where UserId=@p1 and IsRead=0) as MessNum", CompanyId, UserId);
        }

        /// <summary>公司的物流方式(LogisticsId 为 0 时全部)；Id 和 ExpressID 都是物流方式的 id，带它的物流的打印模板</summary>
        public List<JC_ExpressDetail> GetExpressPostList(int CompanyId, int LogisticsId)
        {
            // The left join keeps services with no matching JC_Express row, leaving
            // PrintTemplateName null. LogisticsId filters on the carrier's ExpressID, not on the
            // service id.
            return DbHelper.Query<JC_ExpressDetail>(@"select p.ExpressPostID as Id, p.ExpressPostID as ExpressID, p.Name, e.PrintTemplateName from JC_ExpressPost p
                left join JC_Express e on e.ExpressID=p.ExpressID where p.CompanyId=@p0 and (@p1=0 or p.ExpressID=@p1) order by p.ExpressPostID", CompanyId, LogisticsId);
        }

        /// <summary>速卖通的线上物流服务</summary>
        public List<NetLibrary.OnlineTrade.logisticsService> GetOnlineLogisticsList()
        {
            // Not scoped to a company: every caller gets the same list, ordered by
            // logisticsServiceId.
            return DbHelper.Query<NetLibrary.OnlineTrade.logisticsService>("select * from JC_OnlineLogistics order by logisticsServiceId");
        }

        /// <summary>系统的和公司自己的国家</summary>
        public List<JC_Country> GetCountryList(int CompanyId)
        {
            // Rows with CompanyId 0 are system-wide and appear for every company, mixed with the
            // company's own rows in Code order.
            return DbHelper.Query<JC_Country>("select * from JC_Country where CompanyId in (0, @p0) order by Code", CompanyId);
        }

        public List<TZ_Notice> GetNoticeList(int CompanyId)
        {
            // Newest InDate comes first, and Id breaks ties between notices with the same InDate.
            return DbHelper.Query<TZ_Notice>("select * from TZ_Notice where CompayId=@p0 order by InDate desc, Id desc", CompanyId);
        }

        public List<LY_Templete> GetLY_TempleteList(int CompanyId)
        {
            return DbHelper.Query<LY_Templete>("select * from LY_Templete where CompanyId=@p0 order by Id", CompanyId);
        }

        public LY_Templete GetTempleteModel(int Id)
        {
            return DbHelper.First<LY_Templete>("select * from LY_Templete where Id=@p0", Id);
        }

        public int SaveLY_Templete(LY_Templete model)
        {
            return DbHelper.Save(model, "LY_Templete", "Id");
        }

        public void DeleteTemplete(int Id)
        {
            DbHelper.Execute("delete from LY_Templete where Id=@p0", Id);
        }

        public int SaveLY_Content(LY_Content model)
        {
            return DbHelper.Save(model, "LY_Content", "Id");
        }

        public List<JC_AliFaceImg> GetAliFaceImgList()
        {
            return DbHelper.Query<JC_AliFaceImg>("select * from JC_AliFaceImg order by Id");
        }

        public JC_CompanyUse GetCompanyUseModel(int CompanyId)
        {
            // Each figure is a separate count. A company with no users, shops or orders gets
            // zeros, and CompanyId is echoed from the argument.
            return DbHelper.First<JC_CompanyUse>(@"select @p0 as CompanyId, (select count(*) from JC_UserInfo where CompanyId=@p0) as UserNum,
                (select count(*) from JC_Shop where CompanyId=@p0) as ShopNum, (select count(*) from DT_OrderInfo where CompanyId=@p0) as OrderNum", CompanyId);
        }

        public int SaveOnlineTemp(JC_OnlineTemp model)
        {
            return DbHelper.Save(model, "JC_OnlineTemp", "Id");
        }

        public List<JC_OnlineTemp> GetOnlineTempList(int CompanyId)
        {
            return DbHelper.Query<JC_OnlineTemp>("select * from JC_OnlineTemp where CompanyId=@p0 order by Id", CompanyId);
        }

        public JC_OnlineTemp GetOnlineTempModel(int Id)
        {
            return DbHelper.First<JC_OnlineTemp>("select * from JC_OnlineTemp where Id=@p0", Id);
        }

        public void DeleteOnlineTemp(int Id)
        {
            DbHelper.Execute("delete from JC_OnlineTemp where Id=@p0", Id);
        }

        public List<JC_InnerExpress> GetInnerPostList()
        {
            return DbHelper.Query<JC_InnerExpress>("select * from JC_InnerExpress order by Id");
        }
    }
}
