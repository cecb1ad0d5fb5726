/*
 * Result rows for the order statistics pages: chart series, month and quarter labels, pivot-table
 * cells, per-shop daily and monthly totals, turnover and cost totals, sales-profit lines with a
 * text twin, and report column definitions. None of these classes computes anything. The sums,
 * currency amounts and colour rules described in the summaries are worked out by the code that
 * fills or reads these objects.
 */
using System;

namespace TradeModel
{
    /// <summary>统计图的一条数据(店铺)</summary>
    [Serializable]
    public class DT_OrderCountContent
    {
        /// <summary>
        /// Id and DateValue are non-nullable ints, so an unset value reads 0.
        /// </summary>
        public int Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>统计的月份或季度：DateValue 是今年的第几月(季)</summary>
    [Serializable]
    public class DT_OrderCountDate
    {
        public string DateName { get; set; }
        public int DateValue { get; set; }
    }

    /// <summary>统计表的一格：ShopId 是行，DayId 是列(Data1…)</summary>
    [Serializable]
    public class DT_OrderCount1
    {
        public int? ShopId { get; set; }
        /// <summary>
        /// Example: ShopId 4, DayId "Data3" and Data 12.5 put 12.5 in shop 4's row under column
        /// Data3. DayId is text, so it must match the column name exactly.
        /// </summary>
        public string DayId { get; set; }
        public decimal? Data { get; set; }
    }

    /// <summary>店铺(PlatId 是店铺 id)一天(yyyy-MM-dd)的订单数和美元金额</summary>
    [Serializable]
    public class DT_CountListFromDay
    {
        public int? PlatId { get; set; }
        public string OrderDate { get; set; }
        public int? Num { get; set; }
        public decimal? Price { get; set; }
    }

    /// <summary>店铺(PlatId 是店铺 id)一个月(或一季，MonthId 空)的订单数和美元金额</summary>
    [Serializable]
    public class DT_CountListFromMonth
    {
        public int? PlatId { get; set; }
        /// <summary>
        /// A null MonthId marks a quarter row, so grouping code must keep null apart from real
        /// month values.
        /// </summary>
        public int? MonthId { get; set; }
        public int? Num { get; set; }
        public decimal? Price { get; set; }
    }

    /// <summary>一天(OrderDate)、一月(DayId)或一季的营业额(人民币)、货物成本(含国内运费)和运费</summary>
    [Serializable]
    public class DT_CountPrice
    {
        public string OrderDate { get; set; }
        /// <summary>
        /// DayId is int? here but a string in DT_OrderCount1, so it must be converted before the
        /// two are matched.
        /// </summary>
        public int? DayId { get; set; }
        public decimal? TotalPrice { get; set; }
        public decimal? GoodsFee { get; set; }
        public decimal? PostFee { get; set; }
    }

    /// <summary>销售利润的一行(订单的一个货物，Id 是 DT_OrderGoods.Id)；PostFee 是打折后的运费，FactMoney 是人民币金额减运费</summary>
    [Serializable]
    public class TJ_SaleMoeny
    {
        public int? Id { get; set; }
        public DateTime? PostDate { get; set; }
        public string PlatOrderCode { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
        public string CountryName { get; set; }
        public string TypeDesc { get; set; }
        public decimal? TotalPrice { get; set; }
        public decimal? MoneyRate { get; set; }
        public decimal? OffNum { get; set; }
        public int? GoodsNum { get; set; }
        public string TrackCode { get; set; }
        public decimal? TotalWeight { get; set; }
        public decimal? PostFee { get; set; }
        public string ErrorInfo { get; set; }
        public string PostName { get; set; }
        /// <summary>
        /// Example: a yuan amount of 65 and a PostFee of 20 give a FactMoney of 45. The class only
        /// stores this value and does not recompute it when PostFee changes.
        /// </summary>
        public decimal? FactMoney { get; set; }
    }

    /// <summary>销售利润表的一行(文字)</summary>
    [Serializable]
    public class TJ_SaleMoenyString
    {
        /// <summary>
        /// A text twin of TJ_SaleMoeny without Id, adding GoodsFee, PersonMoney and GNPostFee,
        /// which the numeric class lacks.
        /// </summary>
        public string PostDate { get; set; }
        public string PlatOrderCode { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
        public string CountryName { get; set; }
        public string TypeDesc { get; set; }
        public string TotalPrice { get; set; }
        public string MoneyRate { get; set; }
        public string OffNum { get; set; }
        public string GoodsNum { get; set; }
        public string TrackCode { get; set; }
        public string TotalWeight { get; set; }
        public string PostFee { get; set; }
        public string GoodsFee { get; set; }
        public string PersonMoney { get; set; }
        public string GNPostFee { get; set; }
        public string FactMoney { get; set; }
        public string ErrorInfo { get; set; }
        public string PostName { get; set; }
    }

    /// <summary>统计报表</summary>
    [Serializable]
    public class JC_Report
    {
        public int? ReportId { get; set; }
        public string ReportName { get; set; }
    }

    /// <summary>报表的列：ColValue 是查询结果的列，ColType str、int、dec(int、dec 可合计 IsSum)、date1(日期)、date2(日期时间)；
    /// 值符合条件(ContionType "=" 等于 SValue，">" 在 SValue、EValue 之间，">=" 含两端)时显示为 ColColor；IsExcel 为 1 时导出到 Excel</summary>
    [Serializable]
    public class JC_RepoartCols
    {
        public int? Id { get; set; }
        public int? ReportId { get; set; }
        public int? SortNo { get; set; }
        public string ColName { get; set; }
        public string ColValue { get; set; }
        public string ColType { get; set; }
        public int? IsSum { get; set; }
        public int? IsExcel { get; set; }
        public string ContionType { get; set; }
        /// <summary>
        /// Example: with ColType int, ContionType "&gt;", SValue 10 and EValue 20, a value of 15 is
        /// shown in ColColor and 10 is not; with "&gt;=" both are. SValue and EValue are strings,
        /// so they are parsed by ColType before comparing.
        /// </summary>
        public string SValue { get; set; }
        public string EValue { get; set; }
        public string ColColor { get; set; }
    }
}
