/*
 * Data access for shipping. It covers company shipping services in JC_ExpressPost, carrier
 * templates in JC_Express, imported tracking numbers in JC_ExpressCode, fee templates with weight
 * bands in JC_PostFee and JC_PostFeeDetail, and countries in JC_Country. A service row points at
 * its carrier template through ExpressID, and the ServiceExpress query merges the two so that a
 * service can be read as a JC_Express whose ExpressID is the service's own id. Tracking numbers
 * come in through ImportExpressCode, which skips codes already stored, and go out through
 * GetInnerExpressCode, which claims one unused code per call. Deleting a service also removes the
 * shop links to it.
 */
using System.Collections.Generic;
using NetLibrary.Data;
using TradeModel;

namespace TradeData
{
    /// <summary>物流服务和物流商模板</summary>
    public partial class JC_ExpressService
    {
        public static int SaveExpressPost(JC_ExpressPost model)
        {
            return DbHelper.Save(model, "JC_ExpressPost", "ExpressPostID");
        }

        public static void UpdateExpressAddr(int ExpressPostID, int AddrId)
        {
            DbHelper.Execute("update JC_ExpressPost set AddrId=@p1 where ExpressPostID=@p0", ExpressPostID, AddrId);
        }

        public static void DeleteExpress(int ExpressPostID)
        {
            // The shop links in JC_ShopExpress are deleted first, so shops keep no entry for the
            // removed service.
            DbHelper.Execute("delete from JC_ShopExpress where ExpressPostID=@p0; delete from JC_ExpressPost where ExpressPostID=@p0", ExpressPostID);
        }

        /// <summary>公司的物流服务；LogisticsId 为 0 时全部，IsAddr 为 1 时只要已设寄件地址的</summary>
        public static List<JC_ExpressPost> GetListJC_Express(int CompanyID, int LogisticsId, int IsAddr)
        {
            // A LogisticsId of 0 means any carrier. An IsAddr of 1 keeps only rows whose AddrId is
            // above 0, with NULL counted as 0; any other IsAddr value keeps every row.
            return DbHelper.Query<JC_ExpressPost>("select * from JC_ExpressPost where CompanyId=@p0 and (@p1=0 or ExpressID=@p1) and (@p2<>1 or coalesce(AddrId,0)>0) order by ExpressPostID", CompanyID, LogisticsId, IsAddr);
        }

        public List<JC_ExpressType> GetExpressTypeList()
        {
            return DbHelper.Query<JC_ExpressType>("select * from JC_ExpressType order by Id");
        }

        public List<JC_Express> GetExpressTemp(int LogisticsId)
        {
            return DbHelper.Query<JC_Express>("select * from JC_Express where (@p0=0 or LogisticsId=@p0) order by ExpressID", LogisticsId);
        }

        /// <summary>物流服务 @p0(公司 @p1，0 不限)：ExpressID 是它的 ExpressPostID，名称是它的，打印模板是物流商的，寄件地址是它的 AddrId</summary>
        internal const string ServiceExpress = @"select p.ExpressPostID as ExpressID, e.LogisticsId, p.Name, e.PrintTemplateName, e.PrintTemplateName2, e.Remark, p.AddrId as DefaultAddr
            from JC_ExpressPost p left join JC_Express e on e.ExpressID=p.ExpressID where p.ExpressPostID=@p0 and (@p1=0 or p.CompanyId=@p1)";

        public JC_Express GetExpressModel(int PostId)
        {
            // Passing 0 as the company parameter turns off the company check in ServiceExpress, so
            // the service is found by its ExpressPostID alone, whatever company owns it.
            return DbHelper.First<JC_Express>(ServiceExpress, PostId, 0);
        }

        /// <summary>公司的物流服务，DefaultAddr 是它的寄件地址，LogisticsName 是物流商的名称</summary>
        public JC_ExpressPost GetExpressModel(int CompanyId, int PostId)
        {
            // Unlike the one-argument overload, this matches only when the service belongs to
            // CompanyId. The left join leaves LogisticsName null when no carrier template matches
            // ExpressID.
            return DbHelper.First<JC_ExpressPost>("select p.*, p.AddrId as DefaultAddr, e.Name as LogisticsName from JC_ExpressPost p left join JC_Express e on e.ExpressID=p.ExpressID where p.ExpressPostID=@p1 and p.CompanyId=@p0", CompanyId, PostId);
        }

        /// <summary>比利时小包、德邮也用导入的快递单号</summary>
        public string GetGZExpressCodeBP(int CompanyId, int PostId)
        {
            // This uses the same claim-and-mark statement as GetInnerExpressCode, so each call
            // uses up one imported number.
            return GetInnerExpressCode(CompanyId, PostId);
        }

        /// <summary>公司的(第一个)寄件地址</summary>
        public JC_PostAddress GetSendAddress(int CompanyId)
        {
            // Among several addresses, the one with the lowest Id counts as the company's first.
            return DbHelper.First<JC_PostAddress>("select * from JC_PostAddress where CompanyId=@p0 order by Id limit 1", CompanyId);
        }

        public List<ShippingMethods> GetShippingMethods()
        {
            return DbHelper.Query<ShippingMethods>("select * from JC_ShippingMethods order by Id");
        }

        /// <summary>物流服务的重量限制(克)，没设时 0</summary>
        public static int GetExpressWeight(int PostId)
        {
            // max wrapped in coalesce turns both a missing service and a NULL LimitWeight into 0
            // rather than a null scalar.
            return System.Convert.ToInt32(DbHelper.Scalar("select coalesce(max(LimitWeight),0) from JC_ExpressPost where ExpressPostID=@p0", PostId));
        }

        /// <summary>取一个公司为这个物流服务导入的、还没用的快递单号，记为已用；没有时空</summary>
        public string GetInnerExpressCode(int CompanyId, int PostId)
        {
            // The subquery picks the unused code with the lowest Id for the company, with
            // ExpressID equal to PostId. FOR UPDATE SKIP LOCKED makes concurrent callers pass over
            // a row that another transaction holds, so they take the next code instead of the same
            // one. UPDATE ... RETURNING then gives back that PostCode. When no unused code exists,
            // nothing is updated, the scalar is null and Convert.ToString returns an empty string.
            return System.Convert.ToString(DbHelper.Scalar(@"update JC_ExpressCode set IsUse=1 where Id=(select Id from JC_ExpressCode where CompanyId=@p0 and ExpressID=@p1 and IsUse=0 order by Id limit 1 for update skip locked)
                returning PostCode", CompanyId, PostId));
        }
    }

    /// <summary>导入的快递单号</summary>
    public partial class JC_ExpressCodeService
    {
        /// <summary>导入快递单号，已有的跳过</summary>
        public static void ImportExpressCode(int CompanyId, int ExpressId, List<string> list)
        {
            foreach (string code in list)
            {
                // Blank or whitespace-only entries are skipped, and every other code is trimmed
                // before use, so " A1 " and "A1" are stored as the same code.
                if (code.Trim() == "") continue;
                // The insert ... where not exists makes a code already stored for this company and
                // ExpressID a no-op, whether that code is used or not. New codes start with IsUse
                // 0 and the current time.
                DbHelper.Execute("insert into JC_ExpressCode (CompanyId, ExpressID, PostCode, IsUse, InDate) select @p0, @p1, @p2, 0, now() where not exists (select 1 from JC_ExpressCode where CompanyId=@p0 and ExpressID=@p1 and PostCode=@p2)", CompanyId, ExpressId, code.Trim());
            }
        }

        public static void Delete(int Id)
        {
            DbHelper.Execute("delete from JC_ExpressCode where Id=@p0", Id);
        }

        /// <summary>公司的物流服务和它们的运费折扣 OffNum(实际运费 = 运费 × OffNum)</summary>
        public List<JC_ExpressPost> GetExpressOff(int CompanyId)
        {
            return DbHelper.Query<JC_ExpressPost>("select * from JC_ExpressPost where CompanyId=@p0 order by ExpressPostID", CompanyId);
        }

        public void UpdateExpressOff(int ExpressPostID, decimal OffNum)
        {
            DbHelper.Execute("update JC_ExpressPost set OffNum=@p1 where ExpressPostID=@p0", ExpressPostID, OffNum);
        }

        public static List<JC_ExpressCode> GetListJC_ExpressCode(RefParameterCollection where, int PageIndex, int PageSize, string OrderBy, out int RowCount)
        {
            return DbHelper.QueryPage<JC_ExpressCode>("select a.* from JC_ExpressCode a where {where}", where, OrderBy, PageIndex, PageSize, out RowCount);
        }
    }

    /// <summary>物流费用模板</summary>
    public partial class JC_PostFeeService
    {
        /// <summary>保存模板和它的重量区间</summary>
        public static void Save(JC_PostFee model)
        {
            // The header is saved first because the id it returns becomes each detail's PostFeeId.
            // Details missing from DetailList are not removed here; they go through
            // DeletePostFeeDetail.
            int Id = DbHelper.Save(model, "JC_PostFee", "Id");
            foreach (JC_PostFeeDetail item in model.DetailList ?? new List<JC_PostFeeDetail>())
            {
                item.PostFeeId = Id;
                DbHelper.Save(item, "JC_PostFeeDetail", "Id");
            }
        }

        public static void DeletePostFeeDetail(int Id)
        {
            DbHelper.Execute("delete from JC_PostFeeDetail where Id=@p0", Id);
        }

        /// <summary>物流服务的费用模板和重量区间</summary>
        public static JC_PostFee GetModel(int ExpressID)
        {
            // If a service has several templates, only the one with the lowest Id is used. Its
            // weight bands come back sorted by the starting weight SWeight, then by Id.
            JC_PostFee model = DbHelper.First<JC_PostFee>("select * from JC_PostFee where ExpressID=@p0 order by Id limit 1", ExpressID);
            if (model != null)
            {
                model.DetailList = DbHelper.Query<JC_PostFeeDetail>("select * from JC_PostFeeDetail where PostFeeId=@p0 order by SWeight, Id", model.Id);
            }
            return model;
        }

        public static List<JC_PostFee> GetListJC_PostFee(RefParameterCollection where, int PageIndex, int PageSize, string OrderBy, out int RowCount)
        {
            // The join lets the caller's where clause filter on service columns through alias a
            // and on template columns through alias b. Only the template columns are returned.
            return DbHelper.QueryPage<JC_PostFee>("select b.* from JC_ExpressPost a join JC_PostFee b on b.ExpressID=a.ExpressPostID where {where}", where, OrderBy, PageIndex, PageSize, out RowCount);
        }
    }

    /// <summary>国家</summary>
    public partial class JC_CountryService
    {
        public static int Save(JC_Country model)
        {
            return DbHelper.Save(model, "JC_Country", "Id");
        }

        public static void Delete(int Id)
        {
            DbHelper.Execute("delete from JC_Country where Id=@p0", Id);
        }

        public static List<JC_Country> GetListJC_Country(RefParameterCollection where, int PageIndex, int PageSize, string OrderBy, out int RowCount)
        {
            return DbHelper.QueryPage<JC_Country>("select a.* from JC_Country a where {where}", where, OrderBy, PageIndex, PageSize, out RowCount);
        }

        /// <summary>公司里别的国家已用这个名称时为 true</summary>
        public static bool CheckName(int Id, int CompanyID, string Name)
        {
            // Names must be unique within a company. The row with the given Id is left out, so
            // re-saving a country under its own name is not reported as a clash.
            return System.Convert.ToInt32(DbHelper.Scalar("select count(*) from JC_Country where Name=@p2 and CompanyId=@p1 and Id<>@p0", Id, CompanyID, Name)) > 0;
        }

        public static bool CheckCode(int Id, int CompanyID, string Code)
        {
            return System.Convert.ToInt32(DbHelper.Scalar("select count(*) from JC_Country where Code=@p2 and CompanyId=@p1 and Id<>@p0", Id, CompanyID, Code)) > 0;
        }
    }
}
