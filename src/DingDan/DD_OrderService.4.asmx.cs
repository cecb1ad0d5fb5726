/*
 * Allocates stock from inbound stock rows to order goods lines and writes the resulting locks
 * through DD_OrderData, as session-enabled web methods. Each method reads the company and user
 * from the session and takes a company-wide sync lock with code 2. It then builds an ORDER BY
 * string from the company's level configuration, loads the candidate orders and their goods lines,
 * and walks each line through the stock rows the data layer matches to it. PartOrderGoodsLock and
 * PartOrderGoodsLockNew work on a caller-given id list and can write partial locks.
 * AllOrderGoodsLockNew covers every listed order and writes an order only when no line falls
 * short. The lock is released on both the normal and the exception path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using System.Web;
using System.Web.Services;
using TradeModel;
using TradeData;
using System.Data.SqlClient;
using System.Globalization;
namespace TradeManage.DingDan
{
    public partial class DD_OrderService : System.Web.Services.WebService
    {
        /// <summary>
        /// Allocates stock to the goods lines of the orders named in OrderIds, taking from each
        /// stock row as much as its GoodsNum allows and keeping each line within one store. Each
        /// order is written with status 2 when complete, or status 1 with whatever partial locks
        /// were found.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string PartOrderGoodsLock(int IsError, string OrderIds)
        {
            // Runs before any session value is read. CompanyId and UserId are then converted with
            // Convert.ToInt32, which gives 0 for a null entry.
            Pages.Login(Session);
            DD_OrderData xa_orderdal = new DD_OrderData();
            int vcompanyid = Convert.ToInt32(Session["CompanyId"]);
            int UserId = Convert.ToInt32(Session["UserId"]);

            // Only one allocation run per company at a time. When SyncLock refuses, the method
            // returns a busy message string instead of throwing, and nothing is read or written.
            // The lock is taken outside the try, so the catch only runs once the lock is held.
            bool SysLock = BaseService.SyncLock(vcompanyid, 2, UserId, DateTime.Now);
            if (!SysLock)
            {
                return "当前有其他人正在操作库存分配，为保证库存数据准确您暂时无法尝试此操作";
            }
            try
            {
                // Default ordering, used only when GetLevelConfig returns null. A non-null config
                // replaces it with the configured keys in config order.
                string sortstr = "orderid desc";
                List<DT_LevelConfig> leveconfig = xa_orderdal.GetLevelConfig(vcompanyid, 0);
                if (leveconfig != null)
                {
                    sortstr = "";
                    foreach (DT_LevelConfig levmd in leveconfig)
                    {
                        // SortType values other than 1 to 4, including null, append nothing.
                        if (levmd.SortType == 1 && levmd.SortType != null)
                        {
                            sortstr += "a.OrderLevel desc,";
                        }
                        else if (levmd.SortType == 2 && levmd.SortType != null)
                        {
                            sortstr += "a.OrderDate,";
                        }
                        else if (levmd.SortType == 3 && levmd.SortType != null)
                        {
                            sortstr += "d.LevelGrade desc,";
                        }
                        else if (levmd.SortType == 4 && levmd.SortType != null)
                        {
                            sortstr += "a.RMBPrice desc,";
                        }

                    }
                    // a.Orderid always closes a configured list as the final tie-breaker. Example:
                    // SortType 2 then 1 gives "a.OrderDate,a.OrderLevel desc,a.Orderid", and an
                    // empty but non-null config gives just "a.Orderid".
                    sortstr += "a.Orderid";
                }
                // Strips a leading or trailing comma. The strings built here end with a.Orderid,
                // so it leaves them unchanged.
                sortstr = sortstr.Trim(',');
                // Normalises the caller's ids before they reach both queries. A non-numeric id
                // throws here and is reported through the catch.
                string orderIdList = ToOrderIdList(OrderIds);
                // Orders are handled in the returned order, and each order's locks are written
                // before the next order's stock rows are fetched. That makes sortstr the order in
                // which orders get first pick of stock.
                List<DT_Order> orderlist = xa_orderdal.GetLockPartOrderList(vcompanyid, orderIdList, IsError, sortstr);
                // All goods lines for the selected orders are loaded once and split per order in
                // memory.
                List<DT_OrderGoods> orderGoodslist = xa_orderdal.GetLockPartOrderGoods(vcompanyid, orderIdList, IsError);
                if (orderlist != null)
                {
                    // Starts true and is set false whenever a goods line finds no stock rows or
                    // ends short. At the write it decides between status 2 and 1.
                    bool Allcheck = true;
                    foreach (DT_Order ordermd in orderlist)
                    {
                        bool ischeck = false;
                        int vIsFba = 0;
                        if (ordermd.IsFba != null) { vIsFba = ordermd.IsFba.Value; }
                        // The shop id and country are wrapped in commas so the Contains checks
                        // against UseShop and UseCountry match whole list entries: ",1," is not
                        // found in ",12,31,". A null RevCountry leaves country empty, and an empty
                        // string is contained in every string, so such orders pass the country
                        // check for any shared store.
                        string shopstr = "," + ordermd.ShopId.ToString() + ",";
                        string country = "";
                        if (ordermd.RevCountry != null) { country = "," + ordermd.RevCountry.ToLower() + ","; }
                        // updateordergood gets one row per goods line holding its newly locked
                        // quantity. lockData gathers the per-stock-row allocations for the whole
                        // order, which feed both the average price and the write.
                        List<DT_OrderGoods> updateordergood = new List<DT_OrderGoods>();
                        List<DT_OrderGoodsOutList> lockData = new List<DT_OrderGoodsOutList>();
                        // Picks this order's lines from the preloaded list by OrderId. An order
                        // with no lines is skipped without a write.
                        List<DT_OrderGoods> goodslist = orderGoodslist.FindAll(n => n.OrderId == ordermd.OrderId);
                        if (goodslist != null && goodslist.Count > 0)
                        {
                            foreach (DT_OrderGoods goodsmd in goodslist)
                            {
                                ischeck = false;
                                List<DT_OrderGoodsOutList> successdets = new List<DT_OrderGoodsOutList>();
                                DT_OrderGoods upgoods = new DT_OrderGoods();
                                upgoods.Id = goodsmd.Id;
                                // Candidate stock rows are queried per goods line. A null result
                                // marks the order incomplete and adds no update row for the line.
                                List<HW_GoodsLockInList> ingoods = xa_orderdal.GetMateOrderGoodsInList(ordermd.OrderId.Value, goodsmd.DetailId.Value);
                                int storeid = 0;

                                // lockcount starts from the quantity already locked and grows by
                                // each amount taken. buycount is what remains to lock, and
                                // vbuycount counts down what is still unallocated. Example with
                                // nothing locked yet: GoodsNum 5 gives buycount 5, and stock rows
                                // of 3 then 4 in one store take 3 (vbuycount 2), then 2 (vbuycount
                                // 0), and stop.
                                int lockcount = 0;
                                if (goodsmd.LockNum != null) { lockcount = goodsmd.LockNum.Value; }
                                int outcount = 0;
                                if (goodsmd.OutNum != null) { outcount = goodsmd.OutNum.Value; }
                                int buycount = goodsmd.GoodsNum.Value - lockcount;
                                int vbuycount = buycount;
                                if (ingoods == null)
                                {
                                    ischeck = false;
                                    Allcheck = false;
                                }
                                else
                                {
                                    foreach (HW_GoodsLockInList ins in ingoods)
                                    {
                                        // Allocation stays within one store. When StoreId differs
                                        // from the previous row's, the counters return to their
                                        // starting values and the rows taken so far are dropped,
                                        // so only what was taken since the last store change
                                        // survives. The reset and the storeid update come before
                                        // the FBA filter, so skipped rows also count as a store
                                        // change.
                                        if (storeid > 0 && storeid != ins.StoreId.Value)
                                        {
                                            lockcount = 0;
                                            if (goodsmd.LockNum != null) { lockcount = goodsmd.LockNum.Value; }
                                            vbuycount = buycount;
                                            successdets.Clear();
                                        }
                                        storeid = ins.StoreId.Value;
                                        // Orders with IsFba 1 only use StoreType 2 stock. Orders
                                        // with IsFba 0 may use StoreType 2 stock only when its
                                        // UseShop list holds the order's shop and its UseCountry
                                        // list holds the receiving country, compared in lower
                                        // case. Other store types pass, and IsFba values other
                                        // than 0 and 1 skip both filters.
                                        if (vIsFba == 1) { if (ins.StoreType != 2) { continue; } }
                                        if (vIsFba == 0)
                                        {
                                            if (ins.StoreType == 2) { string usestore = "," + ins.UseShop + ","; string usecountry = "," + ins.UseCountry.ToLower() + ","; if (!usestore.Contains(shopstr) || !usecountry.Contains(country)) { continue; } }
                                        }
                                        {
                                            DT_OrderGoodsOutList upin = new DT_OrderGoodsOutList();
                                            upin.OrderGoodsId = goodsmd.Id;
                                            upin.OrderId = ordermd.OrderId.Value;

                                            // Each eligible row gives the smaller of its GoodsNum
                                            // and vbuycount, so no row is over-drawn and the line
                                            // never gets more than it still needs.
                                            if (vbuycount > ins.GoodsNum.Value)
                                            {
                                                upin.LockNum = ins.GoodsNum.Value;
                                            }
                                            else
                                            {
                                                upin.LockNum = vbuycount;
                                            }
                                            upin.Price = ins.Price;
                                            upin.PostPrice = ins.PostPrice;
                                            upin.InId = ins.InId;

                                            successdets.Add(upin);
                                            //赛选发货数量
                                            if (vbuycount > ins.GoodsNum.Value)
                                            {
                                                lockcount += ins.GoodsNum.Value;
                                                vbuycount = vbuycount - ins.GoodsNum.Value;
                                            }
                                            else
                                            {
                                                lockcount += vbuycount;
                                                vbuycount = 0;
                                            }
                                            // Stops scanning once the target is reached, so later
                                            // rows, even in other stores, are left untouched.
                                            if (lockcount >= buycount) { ischeck = true; break; }
                                        }
                                    }
                                    // A shortfall discards nothing: the partial allocations from
                                    // the current store are still added to lockData and written,
                                    // and only the flags record that the line is short.
                                    if (lockcount < buycount)
                                    {
                                        Allcheck = false;
                                        ischeck = false;
                                    }
                                    else { ischeck = true; }
                                    if (successdets != null)
                                    {
                                        foreach (DT_OrderGoodsOutList outin in successdets)
                                        {
                                            lockData.Add(outin);
                                        }
                                    }
                                    // Newly locked quantity is buycount minus what is still
                                    // unallocated. In the earlier example it is 5 - 0 = 5; with
                                    // only 3 available it would be 5 - 2 = 3.
                                    upgoods.LockNum = buycount - vbuycount;
                                    updateordergood.Add(upgoods);
                                }
                            }
                            decimal newprice = 0;
                            decimal newfprice = 0;

                            //获取当前价
                            if (lockData != null)
                            {
                                // Quantity-weighted average over every allocation of the order: 3
                                // at 10 and 2 at 15 give (30 + 30) / 5 = 12. A null Price or
                                // PostPrice adds nothing to the sum, but its quantity still counts
                                // in the divisor. With no locked quantity both stay 0.
                                int count = 0;
                                foreach (DT_OrderGoodsOutList outin in lockData)
                                {
                                    count += outin.LockNum.Value;
                                    if (outin.Price != null)
                                    {
                                        newprice = newprice + outin.Price.Value * outin.LockNum.Value;
                                    }
                                    if (outin.PostPrice != null)
                                    {
                                        newfprice = newfprice + outin.PostPrice.Value * outin.LockNum.Value;
                                    }
                                }
                                if (count > 0)
                                {
                                    newprice = newprice / count;
                                    newfprice = newfprice / count;
                                }
                            }
                            // ischeck is reset for each goods line, so here it reflects the last
                            // line checked. Status 2 is passed only when that line was covered and
                            // Allcheck is still true. Otherwise status 1 is passed if any line
                            // produced an update row. An order whose lines all lacked stock rows
                            // is not written.
                            if (ischeck && Allcheck != false)
                            {
                                xa_orderdal.UpdateOrderGoodsLockNew(ordermd.OrderId.Value, 2, newprice, newfprice, updateordergood, lockData);
                            }
                            else if (updateordergood.Count > 0)
                            {
                                xa_orderdal.UpdateOrderGoodsLockNew(ordermd.OrderId.Value, 1, newprice, newfprice, updateordergood, lockData);
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception, including a bad id or a data-layer failure, releases the company
                // lock and returns the exception message as the result string. Writes already made
                // for earlier orders are not undone by this method.
                BaseService.UnSyncLock(vcompanyid, 2, DateTime.Now);
                return ex.Message;
            }
            // The success path releases the same lock and returns a fixed completion message.
            // Callers tell the outcomes apart only by the returned string.
            BaseService.UnSyncLock(vcompanyid, 2, DateTime.Now);
            return "分配完成";
        }

        /// <summary>
        /// Allocates stock for every order the data layer lists for the company and IsError, all or
        /// nothing per order. A line with no stock rows, or one that falls short, abandons the
        /// order. A covered order has each line locked for its full remaining quantity with status
        /// 2. Session handling, locking and sorting match PartOrderGoodsLock.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string AllOrderGoodsLockNew(int IsError)
        {
            Pages.Login(Session);
            DD_OrderData xa_orderdal = new DD_OrderData();
            int vcompanyid = Convert.ToInt32(Session["CompanyId"]);
            int UserId = Convert.ToInt32(Session["UserId"]);
            // Same company-wide lock code 2 as the partial methods, so a full run and a partial
            // run can never overlap for one company.
            bool SysLock = BaseService.SyncLock(vcompanyid, 2, UserId, DateTime.Now);
            if (!SysLock)
            {
                return "当前有其他人正在操作库存分配，为保证库存数据准确您暂时无法尝试此操作";
            }
            try
            {
                string sortstr = "orderid desc";
                List<DT_LevelConfig> leveconfig = xa_orderdal.GetLevelConfig(vcompanyid, 0);
                if (leveconfig != null)
                {
                    sortstr = "";
                    foreach (DT_LevelConfig levmd in leveconfig)
                    {
                        if (levmd.SortType == 1 && levmd.SortType != null)
                        {
                            sortstr += "a.OrderLevel desc,";
                        }
                        else if (levmd.SortType == 2 && levmd.SortType != null)
                        {
                            sortstr += "a.OrderDate,";
                        }
                        else if (levmd.SortType == 3 && levmd.SortType != null)
                        {
                            sortstr += "d.LevelGrade desc,";
                        }
                        else if (levmd.SortType == 4 && levmd.SortType != null)
                        {
                            sortstr += "a.RMBPrice desc,";
                        }

                    }
                    sortstr += "a.Orderid";
                }
                sortstr = sortstr.Trim(',');
                // No id filter here: orders and goods come from the company-wide lock queries.
                List<DT_Order> orderlist = xa_orderdal.GetLockOrderList(vcompanyid, IsError, sortstr);
                List<DT_OrderGoods> orderGoodslist = xa_orderdal.GetLockOrderGoods(vcompanyid, IsError);
                if (orderlist != null)
                {
                    foreach (DT_Order ordermd in orderlist)
                    {
                        bool ischeck = false;
                        int vIsFba = 0;
                        if (ordermd.IsFba != null) { vIsFba = ordermd.IsFba.Value; }
                        string shopstr = "," + ordermd.ShopId.ToString() + ",";
                        string country = "";
                        if (ordermd.RevCountry != null) { country = "," + ordermd.RevCountry.ToLower() + ","; }
                        List<DT_OrderGoods> updateordergood = new List<DT_OrderGoods>();
                        List<DT_OrderGoodsOutList> lockData = new List<DT_OrderGoodsOutList>();
                        List<DT_OrderGoods> goodslist = orderGoodslist.FindAll(n => n.OrderId == ordermd.OrderId);
                        if (goodslist != null && goodslist.Count > 0)
                        {
                            foreach (DT_OrderGoods goodsmd in goodslist)
                            {
                                ischeck = false;
                                List<DT_OrderGoodsOutList> successdets = new List<DT_OrderGoodsOutList>();
                                DT_OrderGoods upgoods = new DT_OrderGoods();
                                upgoods.Id = goodsmd.Id;
                                List<HW_GoodsLockInList> ingoods = xa_orderdal.GetMateOrderGoodsInList(ordermd.OrderId.Value, goodsmd.DetailId.Value);
                                int storeid = 0;

                                int lockcount = 0;
                                if (goodsmd.LockNum != null) { lockcount = goodsmd.LockNum.Value; }
                                int outcount = 0;
                                if (goodsmd.OutNum != null) { outcount = goodsmd.OutNum.Value; }
                                // buycount is what remains to lock. When it is 0 the line is
                                // skipped: it adds no update row and leaves ischeck false for this
                                // line.
                                int buycount = goodsmd.GoodsNum.Value - lockcount;
                                int vbuycount = buycount;
                                if (vbuycount != 0)
                                {
                                    if (ingoods == null)
                                    {
                                        ischeck = false;
                                        // break leaves the goods loop, not the order loop. With
                                        // ischeck false the order is not written and the run moves
                                        // on to the next order.
                                        break;
                                    }
                                    // Same store grouping, FBA filter and per-row take of
                                    // min(GoodsNum, vbuycount) as in PartOrderGoodsLock.
                                    foreach (HW_GoodsLockInList ins in ingoods)
                                    {

                                        if (storeid > 0 && storeid != ins.StoreId.Value)
                                        {
                                            lockcount = 0;
                                            if (goodsmd.LockNum != null) { lockcount = goodsmd.LockNum.Value; }
                                            vbuycount = buycount;
                                            successdets.Clear();
                                        }
                                        storeid = ins.StoreId.Value;
                                        if (vIsFba == 1) { if (ins.StoreType != 2) { continue; } }
                                        if (vIsFba == 0)
                                        {
                                            if (ins.StoreType == 2) { string usestore = "," + ins.UseShop + ","; string usecountry = "," + ins.UseCountry.ToLower() + ","; if (!usestore.Contains(shopstr) || !usecountry.Contains(country)) { continue; } }
                                        }
                                        {
                                            DT_OrderGoodsOutList upin = new DT_OrderGoodsOutList();
                                            upin.OrderGoodsId = goodsmd.Id;
                                            upin.OrderId = ordermd.OrderId.Value;

                                            if (vbuycount > ins.GoodsNum.Value)
                                            {
                                                upin.LockNum = ins.GoodsNum.Value;
                                            }
                                            else
                                            {
                                                upin.LockNum = vbuycount;
                                            }
                                            upin.Price = ins.Price;
                                            upin.PostPrice = ins.PostPrice;
                                            upin.InId = ins.InId;

                                            successdets.Add(upin);
                                            //赛选发货数量
                                            if (vbuycount > ins.GoodsNum.Value)
                                            {
                                                lockcount += ins.GoodsNum.Value;
                                                vbuycount = vbuycount - ins.GoodsNum.Value;
                                            }
                                            else
                                            {
                                                lockcount += vbuycount;
                                                vbuycount = 0;
                                            }
                                            if (lockcount >= buycount) { ischeck = true; break; }
                                        }
                                    }
                                    // A shortfall abandons the whole order. Pending update rows
                                    // are cleared and the goods loop ends, so earlier covered
                                    // lines of the same order are not written either.
                                    if (lockcount < buycount)
                                    {
                                        ischeck = false;
                                        successdets.Clear();
                                        updateordergood.Clear();
                                        break;

                                    }
                                    else
                                    {
                                        ischeck = true;
                                        if (successdets != null)
                                        {
                                            foreach (DT_OrderGoodsOutList outin in successdets)
                                            {

                                                lockData.Add(outin);
                                            }
                                        }
                                        // A covered line is recorded as locking its whole
                                        // remaining buycount, since this branch is only reached
                                        // once lockcount has reached it.
                                        upgoods.LockNum = buycount;
                                        updateordergood.Add(upgoods);

                                    }

                                }
                            }
                            // True only when the goods loop ended without a shortfall or
                            // missing-stock break and its last line was covered.
                            if (ischeck)
                            {
                                decimal newprice = 0;
                                decimal newfprice = 0;
                                //获取当前价
                                if (lockData != null)
                                {
                                    int count = 0;
                                    foreach (DT_OrderGoodsOutList outin in lockData)
                                    {
                                        count += outin.LockNum.Value;
                                        if (outin.Price != null)
                                        {
                                            newprice = newprice + outin.Price.Value * outin.LockNum.Value;
                                        }
                                        if (outin.PostPrice != null)
                                        {
                                            newfprice = newfprice + outin.PostPrice.Value * outin.LockNum.Value;
                                        }
                                    }
                                    // Same quantity-weighted average of Price and PostPrice as in
                                    // PartOrderGoodsLock.
                                    newprice = newprice / count;
                                    newfprice = newfprice / count;
                                }

                                // Always status 2, since only fully covered orders reach this
                                // write.
                                xa_orderdal.UpdateOrderGoodsLockNew(ordermd.OrderId.Value, 2, newprice, newfprice, updateordergood, lockData);
                            }

                        }
                    }

                }
            }
            catch (Exception ex)
            {
                BaseService.UnSyncLock(vcompanyid, 2, DateTime.Now);
                return ex.Message;
            }
            BaseService.UnSyncLock(vcompanyid, 2, DateTime.Now);
            return "分配完成";
        }

        /// <summary>
        /// Partial allocation for the orders in OrderIds that reads stock rows from
        /// GetMateOrderGoodsInListNew and takes a single unit from each eligible row. The
        /// allocations are HW_GoodsInDetail rows, written through UpdateOrderGoodsLockNew2 with
        /// status 2 or 1.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string PartOrderGoodsLockNew(int IsError, string OrderIds)
        {
            Pages.Login(Session);
            DD_OrderData xa_orderdal = new DD_OrderData();
            int vcompanyid = Convert.ToInt32(Session["CompanyId"]);
            int UserId = Convert.ToInt32(Session["UserId"]);

            bool SysLock = BaseService.SyncLock(vcompanyid, 2, UserId, DateTime.Now);
            if (!SysLock)
            {
                return "当前有其他人正在操作库存分配，为保证库存数据准确您暂时无法尝试此操作";
            }
            try
            {
                string sortstr = "orderid desc";
                List<DT_LevelConfig> leveconfig = xa_orderdal.GetLevelConfig(vcompanyid, 0);
                if (leveconfig != null)
                {
                    sortstr = "";
                    foreach (DT_LevelConfig levmd in leveconfig)
                    {
                        if (levmd.SortType == 1 && levmd.SortType != null)
                        {
                            sortstr += "a.OrderLevel desc,";
                        }
                        else if (levmd.SortType == 2 && levmd.SortType != null)
                        {
                            sortstr += "a.OrderDate,";
                        }
                        else if (levmd.SortType == 3 && levmd.SortType != null)
                        {
                            sortstr += "d.LevelGrade desc,";
                        }
                        else if (levmd.SortType == 4 && levmd.SortType != null)
                        {
                            sortstr += "a.RMBPrice desc,";
                        }

                    }
                    sortstr += "a.Orderid";
                }
                sortstr = sortstr.Trim(',');
                string orderIdList = ToOrderIdList(OrderIds);
                List<DT_Order> orderlist = xa_orderdal.GetLockPartOrderList(vcompanyid, orderIdList, IsError, sortstr);
                List<DT_OrderGoods> orderGoodslist = xa_orderdal.GetLockPartOrderGoods(vcompanyid, orderIdList, IsError);
                // Both lists must be present before any order is processed. Otherwise the run ends
                // with the completion message and no writes.
                if (orderlist != null && orderGoodslist != null)
                {
                    foreach (DT_Order ordermd in orderlist)
                    {
                        // Completeness flag for this order only. A shortfall in one order does not
                        // change the status passed for the next.
                        bool Allcheck = true;
                        bool ischeck = false;
                        int vIsFba = 0;
                        if (ordermd.IsFba != null) { vIsFba = ordermd.IsFba.Value; }
                        string shopstr = "," + ordermd.ShopId.ToString() + ",";
                        string country = "";
                        if (ordermd.RevCountry != null) { country = "," + ordermd.RevCountry.ToLower() + ","; }
                        List<DT_OrderGoods> updateordergood = new List<DT_OrderGoods>();
                        List<HW_GoodsInDetail> lockData = new List<HW_GoodsInDetail>();
                        List<DT_OrderGoods> goodslist = orderGoodslist.FindAll(n => n.OrderId == ordermd.OrderId);
                        if (goodslist != null && goodslist.Count > 0)
                        {
                            foreach (DT_OrderGoods goodsmd in goodslist)
                            {
                                ischeck = false;

                                List<HW_GoodsInDetail> successdets = new List<HW_GoodsInDetail>();
                                DT_OrderGoods upgoods = new DT_OrderGoods();
                                upgoods.Id = goodsmd.Id;
                                // Rows from this query are consumed one unit per row, not by their
                                // GoodsNum.
                                List<HW_GoodsLockInList> ingoods = xa_orderdal.GetMateOrderGoodsInListNew(ordermd.OrderId.Value, goodsmd.DetailId.Value);
                                int storeid = 0;
                                int lockcount = 0;
                                if (goodsmd.LockNum != null) { lockcount = goodsmd.LockNum.Value; }
                                int outcount = 0;
                                if (goodsmd.OutNum != null) { outcount = goodsmd.OutNum.Value; }
                                int buycount = goodsmd.GoodsNum.Value - lockcount;
                                int vbuycount = buycount;
                                // No stock rows, whether null or empty: the order becomes
                                // incomplete and this line adds no update row.
                                if (ingoods == null || ingoods.Count == 0)
                                {
                                    ischeck = false;
                                    Allcheck = false;
                                }
                                else
                                {
                                    foreach (HW_GoodsLockInList ins in ingoods)
                                    {
                                        if (storeid > 0 && storeid != ins.StoreId.Value)
                                        {
                                            lockcount = 0;
                                            if (goodsmd.LockNum != null) { lockcount = goodsmd.LockNum.Value; }
                                            // Recomputes buycount from the same fields on a store
                                            // change, which gives the value it had at the start of
                                            // the line.
                                            buycount = goodsmd.GoodsNum.Value - lockcount;
                                            vbuycount = buycount;
                                            successdets.Clear();
                                        }
                                        storeid = ins.StoreId.Value;
                                        if (vIsFba == 1) { if (ins.StoreType != 2) { continue; } }
                                        if (vIsFba == 0)
                                        {
                                            if (ins.StoreType == 2) { string usestore = "," + ins.UseShop + ","; string usecountry = "," + ins.UseCountry.ToLower() + ","; if (!usestore.Contains(shopstr) || !usecountry.Contains(country)) { continue; } }
                                        }
                                        {
                                            // Each allocation records only the goods line, prices
                                            // and InId. It carries no quantity, because each row
                                            // stands for one unit.
                                            HW_GoodsInDetail upin = new HW_GoodsInDetail();
                                            upin.OrderGoodsId = goodsmd.Id;
                                            upin.Price = ins.Price;
                                            upin.PostPrice = ins.PostPrice;
                                            upin.InId = ins.InId;
                                            successdets.Add(upin);


                                            // Takes one unit per eligible row, or nothing once
                                            // vbuycount is 0. Example with nothing locked yet:
                                            // buycount 3 and four eligible rows in one store reach
                                            // lockcount 1, 2 and 3, stop at the third row, and
                                            // leave the fourth untouched.
                                            if (vbuycount > 1)
                                            {
                                                lockcount = lockcount + 1;
                                                vbuycount = vbuycount - 1;
                                            }
                                            else
                                            {
                                                lockcount += vbuycount;
                                                vbuycount = 0;
                                            }
                                            if (lockcount >= buycount) { ischeck = true; break; }
                                        }
                                    }
                                    // As in PartOrderGoodsLock, a short line keeps its partial
                                    // allocations and only the flags are cleared.
                                    if (lockcount < buycount)
                                    {
                                        Allcheck = false;
                                        ischeck = false;
                                    }
                                    else { ischeck = true; }
                                    if (successdets != null)
                                    {
                                        foreach (HW_GoodsInDetail outin in successdets)
                                        {
                                            lockData.Add(outin);
                                        }
                                    }
                                    // Newly locked units for the line. With buycount 3 and only
                                    // two eligible rows it is 3 - 1 = 2.
                                    upgoods.LockNum = buycount - vbuycount;
                                    updateordergood.Add(upgoods);
                                }
                            }
                            decimal newprice = 0;
                            decimal newfprice = 0;
                            //获取当前价
                            if (lockData != null)
                            {
                                // Plain average over the allocation rows, since each row is one
                                // unit: prices 10, 10 and 16 give 36 / 3 = 12. A null price adds
                                // nothing but still counts in the divisor. With no rows both stay
                                // 0.
                                int count = lockData.Count;
                                foreach (HW_GoodsInDetail outin in lockData)
                                {
                                    if (outin.Price != null)
                                    {
                                        newprice = newprice + outin.Price.Value;
                                    }
                                    if (outin.PostPrice != null)
                                    {
                                        newfprice = newfprice + outin.PostPrice.Value;
                                    }
                                }
                                if (count > 0)
                                {
                                    newprice = newprice / count;
                                    newfprice = newfprice / count;
                                }
                            }

                            // Status 2 when the last line checked was covered and no line of this
                            // order fell short. Otherwise status 1 if any line produced an update
                            // row. No write when no line had stock rows.
                            if (ischeck && Allcheck != false)
                            {
                                xa_orderdal.UpdateOrderGoodsLockNew2(ordermd.OrderId.Value, 2, newprice, newfprice, updateordergood, lockData);
                            }
                            else if (updateordergood.Count > 0)
                            {
                                xa_orderdal.UpdateOrderGoodsLockNew2(ordermd.OrderId.Value, 1, newprice, newfprice, updateordergood, lockData);
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Releases the lock and returns the exception message. Earlier orders' writes
                // remain as made.
                BaseService.UnSyncLock(vcompanyid, 2, DateTime.Now);
                return ex.Message;
            }
            BaseService.UnSyncLock(vcompanyid, 2, DateTime.Now);
            return "分配完成";
        }

        /// <summary>
        /// Rebuilds the caller's comma-separated ids. Entries are trimmed, empty ones dropped, and
        /// each one parsed as a long in the invariant culture and printed back, so the result holds
        /// only digits, minus signs and commas. Example: " 12, ,7 ,+3" gives "12,7,3", and null or
        /// blank input gives an empty string. A non-integer entry throws FormatException, and a
        /// value beyond long range throws OverflowException.
        /// </summary>
        private static string ToOrderIdList(string ids)
        {
            List<string> parts = new List<string>();
            foreach (string part in (ids ?? "").Split(','))
            {
                string p = part.Trim();
                if (p.Length == 0) { continue; }
                parts.Add(long.Parse(p, NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
            }
            return string.Join(",", parts);
        }
    }
}
