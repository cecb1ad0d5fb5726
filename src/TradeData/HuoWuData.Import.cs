/*
 * Imports spreadsheet rows into the goods catalogue and keeps product comparison data.
 * ExcelSaveGoods runs one row through ordered find-or-create steps: up to three sort levels, then
 * the goods by code, then the detail by SKU1, then a new stock lot when a quantity is given. Each
 * step passes its id to the next, and the lot goes through SaveGoodsInInnerIn, which also raises
 * the stored stock. The comparison methods keep a compare header, its product details and their
 * sale records, delete children before parents, and summarise records per day.
 */
using System;
using System.Collections.Generic;
using NetLibrary.Data;
using TradeModel;

namespace TradeData
{
    /// <summary>Excel 导入货物，和商品对比</summary>
    public partial class HuoWuData
    {
        /// <summary>导入一行：分类、货物、规格没有的建上，有入库数量时放进库位(按编码找)</summary>
        public void ExcelSaveGoods(HW_GoodsExcelModel model)
        {
            int sortId = 0;
            string sortName = "";
            string[] names = { model.SortName1, model.SortName2, model.SortName3 };
            string[] codes = { model.EnglishCode1, model.EnglishCode2, model.EnglishCode3 };
            // The chain stops at the first empty name. With names A, B and an empty third, only
            // two levels are used. If the first name is empty, sortId stays 0 and sortName stays
            // empty for the goods.
            for (int i = 0; i < 3 && !string.IsNullOrEmpty(names[i]); i++)
            {
                int parentId = sortId;
                // Each level is looked up under the previous level's id. Coalesce lets a top-level
                // sort with a null ParentId match parentId 0, and no matching row gives 0.
                sortId = Convert.ToInt32(DbHelper.Scalar("select SortId from HW_GoodsSort where CompanyId=@p0 and coalesce(ParentId,0)=@p1 and SortName=@p2 order by SortId limit 1", model.CompanyId, parentId, names[i]) ?? 0);
                if (sortId == 0)
                {
                    // A new level takes Layer i+1 and an upper-cased English code; a null code
                    // becomes empty.
                    sortId = SaveGoodsSort(new HW_GoodsSortModel { CompanyId = model.CompanyId, ParentId = parentId, SortName = names[i], SortCode = codes[i], EnglishCode = (codes[i] ?? "").ToUpper(), Layer = i + 1, SortNo = "001" });
                }
                sortName = names[i];
            }
            // Only active goods (State 1) count as a match. New goods start with GoodsNum 0 and
            // use the row price for both InPrice and NowPrice.
            int goodsId = Convert.ToInt32(DbHelper.Scalar("select GoodsId from HW_GoodsInfo where CompanyId=@p0 and GoodsCode=@p1 and State=1 order by GoodsId limit 1", model.CompanyId, model.GoodsCode) ?? 0);
            if (goodsId == 0)
            {
                goodsId = SaveGoodsInfo(new HW_Goods { CompanyId = model.CompanyId, SortId = sortId, SortName = sortName, GoodsCode = model.GoodsCode, GoodsName = model.GoodsName, InPrice = model.Price, NowPrice = model.Price,
                    PostPrice = model.PostPrice, Weight = model.Weight, Solid = 1, GoodsNum = 0, State = 1, InDate = DateTime.Now });
            }
            // Details are matched by SKU1 within this goods only. A new detail starts with every
            // counter at 0.
            int detailId = Convert.ToInt32(DbHelper.Scalar("select DetailId from HW_GoodsDetail where GoodsId=@p0 and SKU1=@p1 order by DetailId limit 1", goodsId, model.SKU1) ?? 0);
            if (detailId == 0)
            {
                detailId = SaveGoodsDetail(new HW_GoodsDetail { GoodsId = goodsId, TypeCode = model.TypeCode, TypeDesc = model.TypeDesc, SKU1 = model.SKU1, SKU2 = model.SKU2, SKU3 = model.SKU3, SKU4 = model.SKU4,
                    Price = model.Price, PostPrice = model.PostPrice, Weight = model.Weight, Solid = 1, GoodsNum = 0, GoodsInNum = 0, GoodsLockNum = 0, GoodsOutNum = 0, GoodsPlanNum = 0 });
            }
            // Stock is added only for a positive quantity. An unknown position code leaves pos
            // null, so the lot is stored with store and position 0.
            if (model.GoodsNum > 0)
            {
                CK_StorePostion pos = CK_HouseData.PostionByCode(model.CompanyId, model.Postion ?? "");
                SaveGoodsInInnerIn(new HW_GoodsInRK { DetailId = detailId, StoreId = pos?.StoreId, PostionId = pos?.PostionId, InNum = model.GoodsNum, Price = model.Price, InUserId = model.InUserId });
            }
        }

        public void ExcelSaveGoodsNew(HW_GoodsExcelModel model)
        {
            ExcelSaveGoods(model);
        }

        public List<CP_ProductCompare> GetListCP_ProductCompare(RefParameterCollection where, int PageIndex, int PageSize, string OrderBy, out int RowCount)
        {
            return DbHelper.QueryPage<CP_ProductCompare>("select a.* from CP_ProductCompare a where {where}", where, OrderBy, PageIndex, PageSize, out RowCount);
        }

        public int SaveProductCompare(CP_ProductCompare model)
        {
            // A null IsUse becomes 1, which is the value GetCompareUseNum counts.
            model.IsUse = model.IsUse ?? 1;
            return DbHelper.Save(model, "CP_ProductCompare", "Id");
        }

        public int SaveProductCompareDetail(CP_ProductCompareDetail model)
        {
            return DbHelper.Save(model, "CP_ProductCompareDetail", "Id");
        }

        /// <summary>对比里同一个产品存了几次的，只留最后存的(和它的成交记录)</summary>
        public void DeleteCompareDetail(int CompareId)
        {
            // Example: compare 3 holds details 5 and 8 for product 7; detail 5 has a later row, so
            // it is removed. Records are deleted first because their subquery finds them through
            // the detail rows that the second statement removes.
            DbHelper.Execute(@"delete from CP_ProductCompareRecord where DetailId in (select Id from CP_ProductCompareDetail d where CompareId=@p0 and exists (select 1 from CP_ProductCompareDetail n where n.CompareId=d.CompareId and n.ProductId=d.ProductId and n.Id>d.Id));
                delete from CP_ProductCompareDetail d where CompareId=@p0 and exists (select 1 from CP_ProductCompareDetail n where n.CompareId=d.CompareId and n.ProductId=d.ProductId and n.Id>d.Id)", CompareId);
        }

        public List<CP_ProductCompareDetail> GetCompareDetailList(int CompareId)
        {
            return DbHelper.Query<CP_ProductCompareDetail>("select * from CP_ProductCompareDetail where CompareId=@p0 order by Id", CompareId);
        }

        public void DeleteProductCompare(int Id)
        {
            // The order is records, then details, then the header, so each subquery still sees the
            // details it selects from.
            DbHelper.Execute(@"delete from CP_ProductCompareRecord where DetailId in (select Id from CP_ProductCompareDetail where CompareId=@p0);
                delete from CP_ProductCompareDetail where CompareId=@p0; delete from CP_ProductCompare where Id=@p0", Id);
        }

        /// <summary>公司在用的对比数</summary>
        public int GetCompareUseNum(int CompanyId)
        {
            return Convert.ToInt32(DbHelper.Scalar("select count(*) from CP_ProductCompare where CompanyId=@p0 and IsUse=1", CompanyId));
        }

        /// <summary>存一条成交记录；已有(同一产品的同一 rid)时返回 0</summary>
        public int SaveProductCompareRecord(CP_ProductCompareRecord model)
        {
            // Returns 1 after saving, not the new row id.
            if (Convert.ToInt32(DbHelper.Scalar("select count(*) from CP_ProductCompareRecord where DetailId=@p0 and rid=@p1", model.DetailId, model.rid)) > 0) return 0;
            DbHelper.Save(model, "CP_ProductCompareRecord", "Id");
            return 1;
        }

        /// <summary>对比产品(逗号分隔的 id)每天的销量和价格</summary>
        public List<CP_ProductCount> GetProductCount(string Ids, DateTime SDate, DateTime EDate)
        {
            // Null or empty ids return an empty list without querying.
            if (string.IsNullOrEmpty(Ids)) return new List<CP_ProductCount>();
            RefParameterCollection where = new RefParameterCollection();
            where.Add("DetailId", "in", Ids, System.Data.DbType.String);
            // Groups by detail and calendar day. The end bound is the day after EDate, so EDate
            // counts in full, and equal dates cover one whole day.
            return DbHelper.Query<CP_ProductCount>(@"select DetailId, to_char(date, 'YYYY-MM-DD') as Countdate, sum(quantity)::int as Num, avg(price) as AvgPrice, max(price) as MaxPrice, min(price) as MinPrice
                from CP_ProductCompareRecord where {where} and date>=@p0 and date<@p1 group by DetailId, to_char(date, 'YYYY-MM-DD')", where, SDate.Date, EDate.Date.AddDays(1));
        }
    }
}
