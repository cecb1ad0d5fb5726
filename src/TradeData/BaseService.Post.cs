/*
 * Looks up shipping data: sender addresses, countries, express services and their print templates,
 * fee segments by country, post-code rules, currencies and online service names. The shared
 * FeeDetails query selects a service's fee segments, and a segment with an empty Country applies
 * to every country. GetExpressGroupNew, GetPostFeeDetailList and IsExpress each append their own
 * tail to it. Country matching there ignores case and ignores spaces in the stored list.
 */
using System.Collections.Generic;
using NetLibrary.Data;
using TradeModel;

namespace TradeData
{
    /// <summary>寄件地址、国家、物流服务的打印模板和分区、邮资、汇率(见 schema.sql 的 JC_PostFeeDetail、JC_PostCodeRule)</summary>
    public partial class BaseService
    {
        public JC_PostAddress GetAddressModel(int Id)
        {
            return DbHelper.First<JC_PostAddress>("select * from JC_PostAddress where Id=@p0", Id);
        }

        /// <summary>国家代码、英文名或中文名对上的国家(系统的在前)；CountryName 是中文名</summary>
        public DT_Country GetCountryCode(string RevCountry)
        {
            // The input is trimmed, and null becomes empty. Code and English name match ignoring
            // case, while the Chinese name must match exactly. Ordering by CompanyId puts system
            // rows (0) before the company's own.
            return DbHelper.First<DT_Country>("select Code, Name as CountryName from JC_Country where upper(Code)=upper(@p0) or upper(EnglishName)=upper(@p0) or Name=@p0 order by CompanyId, Id limit 1", (RevCountry ?? "").Trim());
        }

        /// <summary>公司的物流服务(ExpressID 是它的 ExpressPostID)和它的物流商的打印模板、寄件地址</summary>
        public JC_Express GetExpressModel(int PostId, int CompanyId)
        {
            return DbHelper.First<JC_Express>(JC_ExpressService.ServiceExpress, PostId, CompanyId);
        }

        /// <summary>物流服务(公司 @p0，0 不限 @p1)适用于国家 @p2 的邮资段</summary>
        const string FeeDetails = @"select d.* from JC_PostFeeDetail d join JC_PostFee f on f.Id=d.PostFeeId join JC_ExpressPost p on p.ExpressPostID=f.ExpressID
            where f.ExpressID=@p1 and (@p0=0 or p.CompanyId=@p0) and (coalesce(d.Country,'')='' or ',' || upper(replace(d.Country,' ','')) || ',' like '%,' || upper(@p2) || ',%') ";

        /// <summary>国家在物流服务的分区，列出了国家的段在前；没有时 null</summary>
        public JC_PostFeeDetail GetExpressGroupNew(int PostId, string CountryCode)
        {
            // Only segments with a non-empty Groups count. Because false sorts before true,
            // segments that list the country come ahead of catch-all ones, and lighter SWeight
            // comes next. For example, Country "us, ca" is compared as ",US,CA," against "%,US,%".
            // CompanyId is passed as 0, so the service id alone selects the service.
            return DbHelper.First<JC_PostFeeDetail>(FeeDetails + "and coalesce(d.Groups,'')<>'' order by coalesce(d.Country,'')='', d.SWeight, d.Id limit 1", 0, PostId, CountryCode ?? "");
        }

        public string GetExpressGroup(int PostId, string CountryCode)
        {
            JC_PostFeeDetail model = GetExpressGroupNew(PostId, CountryCode);
            // Returns an empty string, not null, when no segment has a group.
            return model == null ? "" : model.Groups;
        }

        public List<JC_PostCodeRule> GetPostCodeRule(string CountryCode)
        {
            return DbHelper.Query<JC_PostCodeRule>("select * from JC_PostCodeRule where CountryCode=@p0 order by Id", CountryCode ?? "");
        }

        /// <summary>公司物流服务的邮资模板和它的各段</summary>
        public JC_PostFee GetPostFeeModel(int CompanyId, int PostId)
        {
            // Checks that the service belongs to the company before loading its fee template.
            // Another company's PostId gives null.
            bool mine = System.Convert.ToInt32(DbHelper.Scalar("select count(*) from JC_ExpressPost where ExpressPostID=@p1 and CompanyId=@p0", CompanyId, PostId)) > 0;
            return mine ? JC_PostFeeService.GetModel(PostId) : null;
        }

        public List<JC_PostFeeDetail> GetPostFeeDetailList(int CompanyId, int PostId, string Country)
        {
            // Ordered by starting weight, so segments come back as ascending weight bands.
            return DbHelper.Query<JC_PostFeeDetail>(FeeDetails + "order by d.SWeight, d.Id", CompanyId, PostId, Country ?? "");
        }

        /// <summary>公司的货币，MRate 是汇率</summary>
        public JC_Money GetMoneyModel(int CompanyId, string MoneyCode)
        {
            // MoneyRate is also exposed as MRate. If the same code appears twice, the lowest Id
            // wins.
            return DbHelper.First<JC_Money>("select *, MoneyRate as MRate from JC_Money where CompanyId=@p0 and MoneyCode=@p1 order by Id limit 1", CompanyId, MoneyCode);
        }

        /// <summary>订单选的速卖通线上物流服务(声明发货用它的名称)</summary>
        public string GetOnlineServiceName(int OrderId)
        {
            // Convert.ToString turns a missing row or null value into an empty string.
            return System.Convert.ToString(DbHelper.Scalar("select OnlinePostId from DT_OrderXXInfo where OrderId=@p0", OrderId));
        }

        /// <summary>存平台的物流服务为物流商，EName(服务名)已有的不再加</summary>
        public void SaveExpress(JC_Express model)
        {
            // Duplicates are checked on EName only, so a carrier whose service name already exists
            // is not added, even under a different Name.
            DbHelper.Execute("insert into JC_Express (Name, EName, Remark) select @p0, @p1, @p2 where not exists (select 1 from JC_Express where EName=@p1)", model.Name, model.EName, model.Remark);
        }

        /// <summary>公司的物流服务发得到这个国家时大于 0：它没有邮资表，或邮资表有这个国家</summary>
        public int IsExpress(int CompanyId, int PostId, string RevCountry, string CountryCode)
        {
            // The service must belong to the company. If it has no fee segments at all, it ships
            // anywhere; otherwise a segment must list CountryCode or be open to all countries.
            return System.Convert.ToInt32(DbHelper.Scalar(@"select count(*) from JC_ExpressPost x where x.ExpressPostID=@p1 and x.CompanyId=@p0
                and (not exists (select 1 from JC_PostFee f join JC_PostFeeDetail d on d.PostFeeId=f.Id where f.ExpressID=@p1) or exists (" + FeeDetails + "))", CompanyId, PostId, CountryCode ?? ""));
        }
    }
}
