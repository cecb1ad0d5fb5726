/*
 * Builds order statistics by filling SQL templates with string.Format and passing positional @pN
 * values. The count query groups company orders by shop or platform and by day or month, giving a
 * count and a USD total. The turnover query sums CNY totals, locked-lot costs and postage, and the
 * profit queries list shipped goods lines together with their purchase costs. Every template keeps
 * only orders with State 1 or 2, and each date range is half-open (>= start, < end).
 */
using System;
using System.Collections.Generic;
using NetLibrary.Data;
using TradeModel;

namespace TradeData
{
    /// <summary>订单统计：订单数和金额、营业额、销售利润；统计的是正常和已发货的订单(State 1、2)</summary>
    public partial class DD_OrderData
    {
        /// <summary>按店铺(PlatType 1，Ids 是店铺 id 的逗号列表)或平台(其他，Ids 是平台)和 {1} 计公司的订单数 Num、美元金额 Price；
        /// 结果的 PlatId 是店铺或平台；{0} 是店铺或平台的列，{2} 是时间条件，{3} 是多出的分组</summary>
        const string CountSql = @"select {0} as PlatId{1}, count(*)::int as Num, coalesce(sum(dbo.MoneyUSDChange(a.TotalPrice, a.MoneyCode, a.CompanyId)),0) as Price
            from DT_OrderInfo a where a.CompanyId=@p0 and a.State>0 and a.State<3 and {0}=any(string_to_array(@p1, ',')::int[]) and {2} group by 1{3}";
        /// <summary>
        /// DayKey is shared by the count and turnover queries. ThisYear ends with the month
        /// expression so callers can append either an =any list test or a between test after it.
        /// </summary>
        const string DayKey = "to_char(a.OrderDate,'YYYY-MM-DD') as OrderDate", Day = ", " + DayKey, DayRange = "a.OrderDate>=@p2 and a.OrderDate<@p3",
            Month = ", extract(month from a.OrderDate)::int as MonthId", ThisYear = "extract(year from a.OrderDate)=extract(year from now()) and extract(month from a.OrderDate)::int";

        static List<T> Count<T>(int PlatType, string Ids, int CompanyId, string key, string when, params object[] range) where T : new()
        {
            List<object> args = new List<object> { CompanyId, Ids ?? "" };
            args.AddRange(range);
            // A non-empty key adds ", 2" to the grouping. Example: shops by day gives "select
            // a.ShopId as PlatId, to_char(...) as OrderDate, ... group by 1, 2". For a quarter,
            // key is "" and grouping is only by PlatId. A null Ids becomes "", which parses to an
            // empty array and matches no orders.
            return DbHelper.Query<T>(string.Format(CountSql, PlatType == 1 ? "a.ShopId" : "a.PlatId", key, when, key == "" ? "" : ", 2"), args.ToArray());
        }

        /// <summary>首页：SDate 到 EDate 前每天的订单数</summary>
        public List<DT_CountListFromDay> GetDefaultCountListFromDay(int PlatType, string Ids, DateTime? SDate, DateTime EDate, int CompanyId)
        {
            return GetCountListFromDay(PlatType, Ids, SDate, EDate, CompanyId);
        }

        /// <summary>SDate 到 EDate 前每天的订单数和美元金额</summary>
        public List<DT_CountListFromDay> GetCountListFromDay(int PlatType, string Ids, DateTime? SDate, DateTime EDate, int CompanyId)
        {
            // SDate and EDate become @p2 and @p3. Unlike the scan list, EDate is not moved a day,
            // so the EDate day itself is excluded.
            return Count<DT_CountListFromDay>(PlatType, Ids, CompanyId, Day, DayRange, SDate, EDate);
        }

        public List<DT_CountListFromDay> GetCountPriceFromDay(int PlatType, string Ids, DateTime? SDate, DateTime EDate, int CompanyId)
        {
            return GetCountListFromDay(PlatType, Ids, SDate, EDate, CompanyId);
        }

        /// <summary>今年的几个月(Months 逗号列表)各月的订单数和美元金额</summary>
        public List<DT_CountListFromMonth> GetCountListFromMonth(int PlatType, string Ids, string Months, int CompanyId)
        {
            // Example: Months "1,2,3" keeps this year's orders from those months, one row per shop
            // or platform and month.
            return Count<DT_CountListFromMonth>(PlatType, Ids, CompanyId, Month, ThisYear + "=any(string_to_array(@p2, ',')::int[])", Months ?? "");
        }

        public List<DT_CountListFromMonth> GetCountPriceFromMonth(int PlatType, string Ids, string Months, int CompanyId)
        {
            return GetCountListFromMonth(PlatType, Ids, Months, CompanyId);
        }

        /// <summary>今年 SMonth 到 EMonth 月(一季)的订单数和美元金额</summary>
        public List<DT_CountListFromMonth> GetCountListFromQuarter(int PlatType, string Ids, int SMonth, int EMonth, int CompanyId)
        {
            // between is inclusive, so SMonth 4 and EMonth 6 cover April to June. No month column
            // is produced.
            return Count<DT_CountListFromMonth>(PlatType, Ids, CompanyId, "", ThisYear + " between @p2 and @p3", SMonth, EMonth);
        }

        public List<DT_CountListFromMonth> GetCountPriceFromQuarter(int PlatType, string Ids, int SMonth, int EMonth, int CompanyId)
        {
            return GetCountListFromQuarter(PlatType, Ids, SMonth, EMonth, CompanyId);
        }

        /// <summary>营业额：人民币金额 TotalPrice，货物成本 GoodsFee(锁定的各批库存的进价和国内运费)，运费 PostFee；PlatId、ShopId 为 0 时不限；
        /// {0} 是时间的列，{1} 时间条件，{2} 分组</summary>
        const string PriceSql = @"select {0} coalesce(sum(dbo.MoneyChange(a.TotalPrice, a.MoneyCode, a.CompanyId)),0) as TotalPrice,
            coalesce(sum((select sum((coalesce(o.Price,0)+coalesce(o.PostPrice,0))*coalesce(o.LockNum,0)) from DT_OrderGoodsOutList o where o.OrderId=a.OrderId)),0) as GoodsFee,
            coalesce(sum(b.PostFee),0) as PostFee from DT_OrderInfo a left join DT_OrderXXInfo b on b.OrderId=a.OrderId
            where a.State>0 and a.State<3 and (@p0=0 or a.PlatId=@p0) and (@p1=0 or a.ShopId=@p1) and {1} {2}";

        /// <summary>SDate 到 EDate 前每天的营业额</summary>
        public List<DT_CountPrice> GetDTPriceFromDay(int PlatId, int ShopId, DateTime? SDate, DateTime EDate)
        {
            // DayKey plus a comma becomes the first column, so "group by 1" groups by day.
            // Parameters run @p0 PlatId, @p1 ShopId, @p2 SDate, @p3 EDate.
            return DbHelper.Query<DT_CountPrice>(string.Format(PriceSql, DayKey + ",", DayRange, "group by 1"), PlatId, ShopId, SDate, EDate);
        }

        /// <summary>今年的几个月(Months 逗号列表)各月的营业额，DayId 是月</summary>
        public List<DT_CountPrice> GetDTPriceFromMonth(int PlatId, int ShopId, string Months)
        {
            return DbHelper.Query<DT_CountPrice>(string.Format(PriceSql, "extract(month from a.OrderDate)::int as DayId,", ThisYear + "=any(string_to_array(@p2, ',')::int[])", "group by 1"), PlatId, ShopId, Months ?? "");
        }

        /// <summary>今年 SMonth 到 EMonth 月(一季)的营业额，总是一行</summary>
        public List<DT_CountPrice> GetDTPriceFromQuarter(int PlatId, int ShopId, int SMonth, int EMonth)
        {
            // With no group by, the sums form one aggregate row even when no order matches, and
            // coalesce turns it into zeros.
            return DbHelper.Query<DT_CountPrice>(string.Format(PriceSql, "", ThisYear + " between @p2 and @p3", ""), PlatId, ShopId, SMonth, EMonth);
        }

        /// <summary>公司 SDate 到 EDate 前发货的订单的货物(g)，ShopIds 店铺 id 的逗号列表(空时全部)；a 订单，b 收件人，d 规格，i 货物，e 物流服务；{0} 是多出的 join</summary>
        const string SaleLines = @" from DT_OrderGoods g join DT_OrderInfo a on a.OrderId=g.OrderId join DT_OrderXXInfo b on b.OrderId=a.OrderId
            left join HW_GoodsDetail d on d.DetailId=g.DetailId left join HW_GoodsInfo i on i.GoodsId=d.GoodsId left join JC_ExpressPost e on e.ExpressPostID=b.Post {0}
            where a.CompanyId=@p0 and a.State>0 and a.State<3 and a.PostDate>=@p1 and a.PostDate<@p2 and (@p3='' or a.ShopId=any(string_to_array(@p3, ',')::int[]))";

        /// <summary>销售利润的货物，同一订单的挨着；PostFee 是打了物流服务折扣(OffNum)的运费，FactMoney 是订单的人民币金额减它</summary>
        public List<TJ_SaleMoeny> GetOrderSaleMoney(DateTime? SDate, DateTime EDate, string ShopIds, int CompanyId)
        {
            // The lateral f computes the discounted postage once, so PostName's fee and FactMoney
            // use the same value. Example: PostFee 20 with OffNum 0.85 gives 17.00, and a null
            // OffNum counts as 1. Each goods line repeats its order's totals. MoneyRate takes the
            // lowest-Id rate row for the company and currency.
            return DbHelper.Query<TJ_SaleMoeny>(@"select g.Id, a.PostDate, a.PlatOrderCode, coalesce(i.GoodsCode, g.GoodsSKU) as GoodsCode, coalesce(i.GoodsName, g.GoodsName) as GoodsName,
                b.CountryName, d.TypeDesc, coalesce(a.TotalPrice,0) as TotalPrice, (select MoneyRate from JC_Money where CompanyId=a.CompanyId and MoneyCode=a.MoneyCode order by Id limit 1) as MoneyRate,
                e.OffNum, coalesce(g.GoodsNum,0) as GoodsNum, b.TrackCode, coalesce(b.TotalWeight,0) as TotalWeight, b.ErrorInfo, e.Name as PostName, f.PostFee,
                dbo.MoneyChange(coalesce(a.TotalPrice,0), a.MoneyCode, a.CompanyId) - f.PostFee as FactMoney"
                + string.Format(SaleLines, "cross join lateral (select round(coalesce(b.PostFee,0)*coalesce(e.OffNum,1),2) as PostFee) f") + " order by a.PostDate, a.PlatOrderCode, g.Id",
                CompanyId, SDate, EDate, ShopIds ?? "");
        }

        /// <summary>销售利润的货物(Id)的单件进价和国内运费：规格的</summary>
        public List<HW_GoodsInList> GetBuyMoney(DateTime? SDate, DateTime EDate, string ShopIds, int CompanyId)
        {
            // Uses the current price and domestic postage on the detail, so lines without a detail
            // get nulls.
            return DbHelper.Query<HW_GoodsInList>("select g.Id, d.Price, d.PostPrice" + string.Format(SaleLines, ""), CompanyId, SDate, EDate, ShopIds ?? "");
        }

        /// <summary>销售利润的货物(Id)的单件进价和国内运费：它锁定的各批库存的(按件数平均)</summary>
        public List<HW_GoodsInList> GetBuyMoneyNew(DateTime? SDate, DateTime EDate, string ShopIds, int CompanyId)
        {
            // Weighted by locked count. Example: lots at 10 with 2 locked and 13 with 1 locked
            // give (20+13)/3 = 11.0000. nullif turns a zero total into null instead of a division
            // error, and the left join on true keeps lines with no locked lots, with null prices.
            return DbHelper.Query<HW_GoodsInList>(@"select g.Id, o.Price, o.PostPrice" + string.Format(SaleLines, @"left join lateral (select round(sum(Price*LockNum)/nullif(sum(LockNum),0),4) as Price,
                round(sum(PostPrice*LockNum)/nullif(sum(LockNum),0),4) as PostPrice from DT_OrderGoodsOutList where OrderGoodsId=g.Id) o on true"), CompanyId, SDate, EDate, ShopIds ?? "");
        }
    }
}
