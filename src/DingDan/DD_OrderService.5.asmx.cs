/*
 * Allocates warehouse stock to pending orders, moves orders between shipping and printing states,
 * and builds or undoes merged orders, with all storage done through DD_OrderData. Each method
 * first calls Pages.Login on the session. The two allocation methods take a company lock through
 * BaseService.SyncLock and load the candidate orders and their goods once. For each order line
 * they then walk the stock rows returned for it, filter them by FBA store type, shop and country,
 * and count one unit per usable row. The accepted rows and the lock counts per line are sent with
 * the mean row price and postage to UpdateOrderGoodsLockNew2, once per order, and the lock is
 * released on both the normal and the exception path. The other methods loop over order lists sent
 * by the client, call one data method per order (some choose it by PostState or write a log entry
 * afterwards), and build merged orders from the chosen main order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.Script.Serialization;
using TradeData;
using TradeModel;

namespace TradeManage.DingDan
{
    public partial class DD_OrderService : System.Web.Services.WebService
    {
        /// 锁定所有订单商品     修改  2017.09.12  锁定禁售  批次
        [WebMethod(EnableSession = true)]
        public string AllOrderGoodsLockNew2(int IsError)
        {
            Pages.Login(Session);
            var DD_OrderData = new DD_OrderData();
            // Convert.ToInt32 turns a missing session value into 0, so CompanyId and UserId are 0
            // if the session lacks them.
            var CompanyId = Convert.ToInt32(Session["CompanyId"]);
            var UserId = Convert.ToInt32(Session["UserId"]);
            // The lock key is the company plus the value 2, the same pair given to UnSyncLock at
            // both exits below; a false result returns the busy message before any order is read.
            bool sync_state = BaseService.SyncLock(CompanyId, 2, UserId, DateTime.Now);
            if (sync_state == false)
            {
                return "当前有其他人正在操作库存分配，为保证库存数据准确您暂时无法尝试此操作";
            }
            try
            {
                // This default is used only when GetLevelConfig returns null. With a config list,
                // each item with SortType 1 to 4 adds one column, items with null or other
                // SortType values are skipped, and a.Orderid is always added last as the
                // tiebreaker.
                var sortstr = "orderid desc";
                var levelList = DD_OrderData.GetLevelConfig(CompanyId, 0);
                if (levelList != null)
                {
                    sortstr = "";
                    foreach (var item in levelList)
                    {
                        // Items are handled in list order, so the first configured item becomes
                        // the primary sort key; e.g. SortType 1 then 2 gives "a.OrderLevel
                        // desc,a.OrderDate,a.Orderid", and an empty list gives just "a.Orderid".
                        if (item.SortType == 1 && item.SortType != null)
                        {
                            sortstr += "a.OrderLevel desc,";
                        }
                        else if (item.SortType == 2 && item.SortType != null)
                        {
                            sortstr += "a.OrderDate,";
                        }
                        else if (item.SortType == 3 && item.SortType != null)
                        {
                            sortstr += "d.LevelGrade desc,";
                        }
                        else if (item.SortType == 4 && item.SortType != null)
                        {
                            sortstr += "a.RMBPrice desc,";
                        }
                    }
                    sortstr += "a.Orderid";
                }
                // The built string always ends with a.Orderid, so Trim only strips leading commas.
                // The result is the sort expression for GetLockOrderList, and orders are processed
                // in that sequence, one update per order.
                sortstr = sortstr.Trim(',');
                var orderlist = DD_OrderData.GetLockOrderList(CompanyId, IsError, sortstr);

                // The goods of all candidate orders are loaded in one call and split per order in
                // memory; if this returns null, the FindAll below throws and the catch block
                // releases the lock and returns the exception message.
                var ordergoodslist = DD_OrderData.GetLockOrderGoods(CompanyId, IsError);
                if (orderlist != null)
                {
                    foreach (var ordermd in orderlist)
                    {
                        // Becomes true only when a line is fully covered in this run, and is set
                        // false with a break as soon as a line falls short; the order is updated
                        // only if it is true after the line loop.
                        bool allState = false;   //订单是否全部分配标记
                        var fbaState = 0;
                        // A null IsFba counts as 0, the non-FBA case; values other than 0 and 1
                        // skip both store-type filters below.
                        if (ordermd.IsFba != null)
                        {
                            fbaState = ordermd.IsFba.Value;
                        }
                        // Wrapping the values in commas makes the Contains checks below match
                        // whole entries of a comma-separated list, e.g. ",12," is found in
                        // ",3,12," but not in ",112,". When RevCountry is null, OrderCountry stays
                        // empty, and Contains with an empty string is true, so the country test
                        // passes.
                        var OrderShop = ","+ordermd.ShopId.ToString()+",";       //订单店铺
                        var OrderCountry = "";
                        if (ordermd.RevCountry != null)
                        {
                            OrderCountry = "," + ordermd.RevCountry.ToLower() + ",";               //订单国家
                        }
                        // listOut gets one DT_OrderGoods per covered line, holding only Id and
                        // LockNum; listIn gathers every stock row chosen for those lines, and both
                        // lists go to the data layer together.
                        var listOut = new List<DT_OrderGoods>();         //修改分配库存商品setOut
                        var listIn = new List<HW_GoodsInDetail>();       //修改分配库存仓库存减
                        //--SetOut 修改
                        var ordergoodsmaterlist = ordergoodslist.FindAll(n => n.OrderId == ordermd.OrderId);         //订单商品列表
                        // FindAll returns an empty list, not null, so an order with no goods
                        // leaves allState false and gets no update.
                        if (ordergoodsmaterlist != null)
                        {
                            foreach (var ordergoodsmd in ordergoodsmaterlist)
                            {
                                var listInds = new List<HW_GoodsInDetail>();         //修改分配库存仓详单批次库存减
                                var detailmd = new DT_OrderGoods();
                                detailmd.Id = ordergoodsmd.Id;


                                //--发货仓
                                var goodsinlist = DD_OrderData.GetMateOrderGoodsInListNew(ordermd.OrderId.Value, ordergoodsmd.DetailId.Value);      //订单商品信息总和实际商品的信息
                                // Holds the StoreId of the previous stock row, so the loop can
                                // tell when the rows move on to another store.
                                int TempStore = 0;
                                int LockNum = 0;
                                if (ordergoodsmd.LockNum != null)
                                {
                                    LockNum = ordergoodsmd.LockNum.Value;
                                }
                                var outnum = 0;
                                if (ordergoodsmd.OutNum != null)
                                {
                                    outnum = ordergoodsmd.OutNum.Value;
                                }
                                // waitNum is GoodsNum minus the units already locked, e.g.
                                // GoodsNum 3 with a null LockNum gives 3. A line with waitNum 0
                                // skips the allocation block and adds nothing to either list.
                                var waitNum = ordergoodsmd.GoodsNum.Value - LockNum;       //还需锁定的数量
                                var lockWaitNum = waitNum;
                                if (lockWaitNum != 0)   //还未全部锁定
                                {
                                    allState = false;
                                    // Each stock row counts as one unit, so fewer rows than units
                                    // still owed means the line cannot be met. The break leaves
                                    // the whole line loop of this order with allState false, so
                                    // the next order is tried.
                                    if (goodsinlist == null || goodsinlist.Count < lockWaitNum)  
                                    {
                                        allState = false;    //库存没有全部可使用
                                        break;
                                    }
                                    foreach (var goodsmd in goodsinlist)
                                    {
                                        // When a row's store differs from the previous row's, the
                                        // counters go back to their starting values and listInds
                                        // is emptied. This drops the units gathered so far, so a
                                        // line ends up covered by rows from a single store.
                                        // TempStore is set before the filters, so even a skipped
                                        // row can trigger this reset for the row after it.
                                        if (TempStore > 0)     //已有一个仓库分配过 
                                        {
                                            if (TempStore != goodsmd.StoreId.Value)
                                            {
                                                LockNum = 0;
                                                if (ordergoodsmd.LockNum != null)
                                                {
                                                    LockNum = ordergoodsmd.LockNum.Value;
                                                }
                                                waitNum = ordergoodsmd.GoodsNum.Value - LockNum;       //还需锁定的数量
                                                lockWaitNum = waitNum;
                                                listInds.Clear();
                                            }
                                        }
                                        TempStore = goodsmd.StoreId.Value;
                                        // An FBA order (IsFba 1) can use only rows whose StoreType
                                        // is 2.
                                        if (fbaState == 1)
                                        {
                                            if (goodsmd.StoreType != 2 || goodsmd.StoreType == null)
                                            {
                                                continue;      //FBA订单  只能使用FBA库存
                                            }
                                        }
                                        // For a non-FBA order, a StoreType 2 row is usable only
                                        // when its UseShop list contains the order's shop and its
                                        // lower-cased UseCountry list contains the order's
                                        // country; rows of any other store type pass without these
                                        // checks.
                                        if (fbaState == 0) //非FBA订单  不能使用FBA的库存  使用非FBA的库存也要校验国家和店铺
                                        {
                                            if (goodsmd.StoreType == 2&&goodsmd.StoreType!=null)
                                            {
                                                string UseShop = ","+goodsmd.UseShop+",";
                                                string UseCountry = "," + goodsmd.UseCountry.ToLower() + ",";
                                                if (!UseShop.Contains(OrderShop) || !UseCountry.Contains(OrderCountry))
                                                {
                                                    continue;    //不允许使用FBA库存
                                                }
                                                
                                            }
                                        }
                                        // Each accepted row becomes a HW_GoodsInDetail tied to the
                                        // order line and to batch InId, keeping its price and
                                        // postage for the averages below.
                                        var inDetail = new HW_GoodsInDetail();     //set入库库存 减少用
                                        inDetail.OrderGoodsId = ordergoodsmd.Id;  
                                        inDetail.Price = goodsmd.Price;
                                        inDetail.PostPrice = goodsmd.PostPrice;
                                        inDetail.InId = goodsmd.InId;
                                        listInds.Add(inDetail);

                                        // Example with lockWaitNum 3 and three usable rows: row 1
                                        // gives LockNum 1 and lockWaitNum 2, row 2 gives 2 and 1,
                                        // and row 3 takes the else branch for 3 and 0. LockNum
                                        // then reaches waitNum 3, and the loop stops with three
                                        // rows in listInds.
                                        if (lockWaitNum > 1)
                                        {
                                            LockNum++;
                                            lockWaitNum--;
                                        }
                                        else
                                        {
                                            // On the last unit lockWaitNum is 1, so this adds one,
                                            // as the other branch would, and leaves nothing owed.
                                            LockNum += lockWaitNum;       //足够库存减
                                            lockWaitNum = 0;
                                        }
                                        if (LockNum >= waitNum)  //库存足够
                                        {
                                            allState = true;
                                            break;
                                        }
                                    }
                                    // Running out of rows while still short clears the collected
                                    // rows and listOut and breaks out of the line loop, so a
                                    // partly stocked order gets no update in this method.
                                    if (LockNum < waitNum)   //库存不足
                                    {
                                        allState = false;    //停止加入setOut
                                        listInds.Clear();
                                        listOut.Clear();
                                        break;      //跳出商品循环，仓库的话进入下一订单的商品
                                    }
                                    else
                                    {
                                        // On success the line's rows are copied into the
                                        // order-wide listIn, and the line is queued with LockNum
                                        // set to waitNum, the quantity still owed before this run.
                                        allState = true;      //商品全部足够设置
                                        if (listInds != null)
                                        {
                                            foreach (var item in listInds)
                                            {
                                                listIn.Add(item);         //汇总
                                            }
                                        }

                                        detailmd.LockNum = waitNum;                    //商品足够 set辑入的用
                                        listOut.Add(detailmd);
                                    }
                                }
                            }
                            // Reached with true only when at least one line was covered and no
                            // line fell short; orders whose lines were all already locked leave
                            // allState false.
                            if (allState == true)    //订单商品全部足够分配
                            {
                                //求实际库存价平均值
                                decimal PriceSum = 0;
                                decimal PostPriceSum = 0;
                                if (listIn != null)
                                {
                                    // The averages are taken over every collected row; a null
                                    // Price or PostPrice adds 0 but still counts, so prices 10, 12
                                    // and 14 give 12, while 10 and null give 5.
                                    int countList = listIn.Count;
                                    foreach (var item in listIn)
                                    {
                                        if (item.Price != null)
                                        {
                                            PriceSum += item.Price.Value;
                                        }
                                        if (item.PostPrice != null)
                                        {
                                            PostPriceSum += item.PostPrice.Value;
                                        }
                                    }
                                    PriceSum = PriceSum / countList;
                                    PostPriceSum = PostPriceSum / countList;
                                }
                                //修改仓库库存
                                //--修改商品仓库数量
                                DD_OrderData.UpdateOrderGoodsLockNew2(ordermd.OrderId.Value, 2, PriceSum, PostPriceSum, listOut, listIn);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The lock is released before the exception text is returned as the result, so
                // updates already written for earlier orders stay in place but the lock is not
                // left held.
                BaseService.UnSyncLock(CompanyId, 2, DateTime.Now);
                return ex.Message;
            }
            // The completion message is returned even when no order was updated.
            BaseService.UnSyncLock(CompanyId, 2, DateTime.Now);
            return "分配完成";
        }
        /// <summary>
        /// 锁定所有订单商品     修改  2017.8.23
        /// </summary>
        /// <param name="IsError"></param>
        [WebMethod(EnableSession = true)]
        public string AllOrderGoodsLockForTM(int IsError)
        {
            Pages.Login(Session);
            var DD_OrderData = new DD_OrderData();
            var CompanyId = Convert.ToInt32(Session["CompanyId"]);
            var UserId = Convert.ToInt32(Session["UserId"]);
            bool sync_state = BaseService.SyncLock(CompanyId, 2, UserId, DateTime.Now);
            if (sync_state == false)
            {
                return "当前有其他人正在操作库存分配，为保证库存数据准确您暂时无法尝试此操作";
            }
            try
            {
                // A fixed sort is used here, higher OrderLevel first and then older OrderDate; no
                // level configuration is read.
                var sortstr = "a.OrderLevel desc,a.OrderDate";
                var orderlist = DD_OrderData.GetLockOrderList(CompanyId, IsError, sortstr);

                var ordergoodslist = DD_OrderData.GetLockOrderGoods(CompanyId, IsError);
                if (orderlist != null)
                {
                    // Both lists must be non-null here, so a null goods list ends the method
                    // without error and with the completion message.
                    if (orderlist != null && ordergoodslist != null)
                    {
                        foreach (var ordermd in orderlist)
                        {
                            bool allState = false;   //商品是否全部分配标记
                            // Stays true once any line of the order lacks stock, and decides
                            // between the full update (state 2) and the partial one (state 1) at
                            // the end of the order.
                            bool allBackState = false;   //订单是否有商品库存不足      有不足时不全部分配库存
                            var fbaState = 0;
                            if (ordermd.IsFba != null)
                            {
                                fbaState = ordermd.IsFba.Value;
                            }
                            var OrderShop = "," + ordermd.ShopId.ToString() + ",";       //订单店铺
                            var OrderCountry = "";
                            if (ordermd.RevCountry != null)
                            {
                                OrderCountry = "," + ordermd.RevCountry.ToLower() + ",";               //订单国家
                            }
                            var listOut = new List<DT_OrderGoods>();         //修改分配库存商品setOut
                            var listIn = new List<HW_GoodsInDetail>();       //修改分配库存仓库存减
                            //--SetOut 修改
                            var ordergoodsmaterlist = ordergoodslist.FindAll(n => n.OrderId == ordermd.OrderId);         //订单商品列表
                            if (ordergoodsmaterlist != null)
                            {
                                foreach (var ordergoodsmd in ordergoodsmaterlist)
                                {
                                    // Reset for each line, so after the loop allState reflects
                                    // only the last line; the final check pairs it with
                                    // allBackState to cover every line.
                                    allState = false;
                                    var listInds = new List<HW_GoodsInDetail>();         //修改分配库存仓详单批次库存减
                                    var detailmd = new DT_OrderGoods();
                                    detailmd.Id = ordergoodsmd.Id;


                                    //--发货仓
                                    var goodsinlist = DD_OrderData.GetMateOrderGoodsInListNew(ordermd.OrderId.Value, ordergoodsmd.DetailId.Value);      //订单商品信息总和实际商品的信息
                                    int TempStore = 0;
                                    int LockNum = 0;
                                    if (ordergoodsmd.LockNum != null)
                                    {
                                        LockNum = ordergoodsmd.LockNum.Value;
                                    }
                                    var outnum = 0;
                                    if (ordergoodsmd.OutNum != null)
                                    {
                                        outnum = ordergoodsmd.OutNum.Value;
                                    }
                                    // Here there is no up-front check that enough rows exist;
                                    // every line that has rows goes through the row loop.
                                    var waitNum = ordergoodsmd.GoodsNum.Value - LockNum;       //还需锁定的数量
                                    var lockWaitNum = waitNum;
                                    // A line with no stock rows is marked short and left out of
                                    // listOut, but the loop goes on with the order's next line.
                                    if (goodsinlist == null || goodsinlist.Count == 0)
                                    {
                                        allState = false;
                                        allBackState = true;    //没有可用库存
                                    }
                                    else
                                    {
                                            // Uses the same store reset, FBA and shop/country
                                            // filters, and one-unit-per-row counting as
                                            // AllOrderGoodsLockNew2.
                                            foreach (var goodsmd in goodsinlist)
                                            {
                                                if (TempStore > 0)     //已有一个仓库分配过 
                                                {
                                                    if (TempStore != goodsmd.StoreId.Value)
                                                    {
                                                        LockNum = 0;
                                                        if (ordergoodsmd.LockNum != null)
                                                        {
                                                            LockNum = ordergoodsmd.LockNum.Value;
                                                        }
                                                        waitNum = ordergoodsmd.GoodsNum.Value - LockNum;       //还需锁定的数量
                                                        lockWaitNum = waitNum;
                                                        listInds.Clear();
                                                    }
                                                }
                                                TempStore = goodsmd.StoreId.Value;
                                                if (fbaState == 1)
                                                {
                                                    if (goodsmd.StoreType != 2 || goodsmd.StoreType == null)
                                                    {
                                                        continue;      //FBA订单  只能使用FBA库存
                                                    }
                                                }
                                                if (fbaState == 0) //非FBA订单  不能使用FBA的库存  使用非FBA的库存也要校验国家和店铺
                                                {
                                                    if (goodsmd.StoreType == 2 && goodsmd.StoreType != null)
                                                    {
                                                        string UseShop = "," + goodsmd.UseShop + ",";
                                                        string UseCountry = "," + goodsmd.UseCountry.ToLower() + ",";
                                                        if (!UseShop.Contains(OrderShop) || !UseCountry.Contains(OrderCountry))
                                                        {
                                                            continue;    //不允许使用FBA库存
                                                        }

                                                    }
                                                }
                                                var inDetail = new HW_GoodsInDetail();     //set入库库存 减少用
                                                inDetail.OrderGoodsId = ordergoodsmd.Id;
                                                inDetail.Price = goodsmd.Price;
                                                inDetail.PostPrice = goodsmd.PostPrice;
                                                inDetail.InId = goodsmd.InId;
                                                listInds.Add(inDetail);

                                                if (lockWaitNum > 1)
                                                {
                                                    LockNum++;
                                                    lockWaitNum--;
                                                }
                                                else
                                                {
                                                    LockNum += lockWaitNum;       //足够库存减
                                                    lockWaitNum = 0;
                                                }
                                                if (LockNum >= waitNum)  //库存足够
                                                {
                                                    allState = true;
                                                    break;
                                                }
                                            }
                                            // A shortfall does not drop the rows here: the rows
                                            // gathered from the current store are still added to
                                            // listIn, and the line is still queued.
                                            if (LockNum < waitNum)   //库存不足
                                            {
                                                allState = false;
                                                allBackState = true;
                                            }
                                            else
                                            {
                                                allState = true;      //商品全部足够设置
                                            }
                                            if (listInds != null)
                                            {
                                                foreach (var item in listInds)
                                                {
                                                    listIn.Add(item);         //汇总
                                                }
                                            }
                                            // Sends the number of units covered in this run; with
                                            // waitNum 3 and only two usable rows, lockWaitNum ends
                                            // at 1, so 2 is sent, and a fully covered line sends
                                            // waitNum.
                                            detailmd.LockNum = new int?(waitNum - lockWaitNum);                    //本次分配的数量
                                            listOut.Add(detailmd);
                                    }
                                }

                                //求实际库存价平均值
                                decimal PriceSum = 0;
                                decimal PostPriceSum = 0;
                                if (listIn != null)
                                {
                                    int countList = listIn.Count;
                                    foreach (var item in listIn)
                                    {
                                        if (item.Price != null)
                                        {
                                            PriceSum += item.Price.Value;
                                        }
                                        if (item.PostPrice != null)
                                        {
                                            PostPriceSum += item.PostPrice.Value;
                                        }
                                    }
                                    // When no line gave any row, the sums stay 0 instead of being
                                    // divided by zero.
                                    if (countList > 0)
                                    {
                                        PriceSum = PriceSum / countList;
                                        PostPriceSum = PostPriceSum / countList;
                                    }
                                }
                                // State 2 is sent only when every line was fully covered.
                                // Otherwise, if at least one line was queued, the same call runs
                                // with state 1 so partial allocations are stored, and an order
                                // with nothing queued gets no call.
                                if (allState == true && allBackState != true)    //订单商品全部足够分配
                                {
                                    //修改仓库库存
                                    //--修改商品仓库数量
                                    DD_OrderData.UpdateOrderGoodsLockNew2(ordermd.OrderId.Value, 2, PriceSum, PostPriceSum, listOut, listIn);
                                }
                                else if (listOut.Count > 0)  //部分商品分配库存
                                {
                                    DD_OrderData.UpdateOrderGoodsLockNew2(ordermd.OrderId.Value, 1, PriceSum, PostPriceSum, listOut, listIn);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BaseService.UnSyncLock(CompanyId, 2, DateTime.Now);
                return ex.Message;
            }
            BaseService.UnSyncLock(CompanyId, 2, DateTime.Now);
            return "分配完成";
        }

        /// <summary>
        /// 修改订单优先级
        /// </summary>
        /// <param name="OrderId"></param>
        /// <param name="AddNum"></param>
        [WebMethod(EnableSession = true)]
        public void UpdateOrderLevel(int OrderId, int AddNum)
        {
            Pages.Login(Session);
            var DD_OrderData = new DD_OrderData();
            // OrderId and AddNum are passed on as given; no session company is read here.
            DD_OrderData.UpdateOrderLevel(OrderId, AddNum);
        }

        /// <summary>
        /// 用物料分配库存
        /// </summary>
        /// <param name="OrderId"></param>
        [WebMethod(EnableSession = true)]
        public void UpdateMateGoods(int OrderId)
        {
            Pages.Login(Session);
            var DD_OrderData = new DD_OrderData();
            // UpdateMateGoods2 below differs only in calling UpdateMateGoodsNew2.
            DD_OrderData.UpdateMateGoodsNew(OrderId);
        }
        /// <summary>
        /// 用物料分配库存 ---批次
        /// </summary>
        /// <param name="OrderId"></param>
        [WebMethod(EnableSession = true)]
        public void UpdateMateGoods2(int OrderId)
        {
            Pages.Login(Session);
            var DD_OrderData = new DD_OrderData();
            DD_OrderData.UpdateMateGoodsNew2(OrderId);
        }

        /// <summary>
        /// 批量备货
        /// </summary>
        /// <param name="list"></param>
        [WebMethod(EnableSession = true)]
        public void UpdateMateGoodsList(List<TradeModel.DT_Order> list)
        {
            Pages.Login(Session);
            var DD_OrderData = new DD_OrderData();

            if (list != null)
            {
                foreach (var item in list)
                {
                    // PostState 1 goes to the Post variant, and any other value, including null,
                    // goes to UpdateMateGoodsNew. A null OrderId makes .Value throw, which stops
                    // the batch after the earlier orders were processed.
                    if (item.PostState == 1 && item.PostState != null)//已自发货的订单
                    {
                        DD_OrderData.UpdateMateGoodsNewPost(item.OrderId.Value);
                    }
                    else
                    {
                        DD_OrderData.UpdateMateGoodsNew(item.OrderId.Value);
                    }

                }

            }
        }
        /// <summary>
        /// 批量备货
        /// </summary>
        /// <param name="list"></param>
        [WebMethod(EnableSession = true)]
        public void UpdateMateGoodsListNew(List<TradeModel.DT_Order> list)
        {
            Pages.Login(Session);
            var DD_OrderData = new DD_OrderData();

            if (list != null)
            {
                foreach (var item in list)
                {
                    // Routes the same way as UpdateMateGoodsList, but to the data methods with the
                    // 2 suffix.
                    if (item.PostState == 1 && item.PostState != null)//已自发货的订单
                    {
                        DD_OrderData.UpdateMateGoodsNewPost2(item.OrderId.Value);
                    }
                    else
                    {
                        DD_OrderData.UpdateMateGoodsNew2(item.OrderId.Value);
                    }

                }

            }
        }

        /// <summary>
        /// 批量更改原始单
        /// </summary>
        /// <param name="list"></param>
        [WebMethod(EnableSession = true)]
        public void UpdateNoPostStateList(List<TradeModel.DT_Order> list)
        {
            Pages.Login(Session);
            var DD_OrderData = new DD_OrderData();

            if (list != null)
            {
                foreach (var item in list)
                {
                    // Every order goes to UpdatePrintStateNew whatever its PostState, unlike
                    // UpdatePrintStateList, which chooses by PostState.
                    DD_OrderData.UpdatePrintStateNew(item.OrderId.Value);
                }
            }
        }

        /// <summary>
        /// 订单修改成未发货状态
        /// </summary>
        /// <param name="list"></param>
        [WebMethod(EnableSession = true)]
        public void UpdateOrderNoPost(List<TradeModel.DT_Order> list)
        {
            Pages.Login(Session);
            var DD_OrderData = new DD_OrderData();

            // Collects the ids as a list with a trailing comma, e.g. orders 5 and 9 give "5,9,",
            // which starts the log text; the log is written even when list is null, with an empty
            // id part.
            var logStr = "";
            if (list != null)
            {
                foreach (var item in list)
                {
                    DD_OrderData.UpdateOrderNoPost(item.OrderId.Value);
                    logStr += item.OrderId.ToString()+",";
                }
            }

            // UserId is read after the updates and used only for the log entry.
            var UserId = Convert.ToInt32(Session["UserId"]);
            Pages.SaveLog(UserId, "订单修改成未发货状态", logStr + "改成未发货状态", 0);
        }

        /// <summary>
        /// 分配后订单修改成未发货状态
        /// </summary>
        /// <param name="list"></param>
        [WebMethod(EnableSession = true)]
        public void UpdateOrderNoPostNew(List<TradeModel.DT_Order> list)
        {
            Pages.Login(Session);
            var DD_OrderData = new DD_OrderData();

            var logStr = "";
            if (list != null)
            {
                foreach (var item in list)
                {
                    // Same flow as UpdateOrderNoPost but through UpdateOrderNoPostNew; the log
                    // title and text are the same, so the log does not show which of the two ran.
                    DD_OrderData.UpdateOrderNoPostNew(item.OrderId.Value);
                    logStr += item.OrderId.ToString() + ",";
                }
            }

            var UserId = Convert.ToInt32(Session["UserId"]);
            Pages.SaveLog(UserId, "订单修改成未发货状态", logStr + "改成未发货状态", 0);
        }

        /// <summary>
        /// 重新打印
        /// </summary>
        /// <param name="list"></param>
        [WebMethod(EnableSession = true)]
        public void UpdatePrintStateList(List<TradeModel.DT_Order> list)
        {
            Pages.Login(Session);
            var DD_OrderData = new DD_OrderData();

            var logStr = "";
            if (list != null)
            {
                foreach (var item in list)
                {
                    // Orders with PostState 1 go to UpdatePrintStateNew and the rest to
                    // UpdatePrintState; every id is logged either way.
                    if (item.PostState == 1 && item.PostState != null)//已自发货的订单
                    {
                        DD_OrderData.UpdatePrintStateNew(item.OrderId.Value);
                    }
                    else
                    {
                        DD_OrderData.UpdatePrintState(item.OrderId.Value);
                    }
                    logStr += item.OrderId.ToString() + ",";
                }
            }

            var UserId = Convert.ToInt32(Session["UserId"]);
            Pages.SaveLog(UserId, "订单修改成未打印状态", logStr + "改成未打印状态", 0);
        }

        /// <summary>
        /// 获取可合并订单数据
        /// </summary>
        [WebMethod(EnableSession = true)]
        public List<DT_HBOrder> GetCanHBOrderList()
        {
            Pages.Login(Session);
            var DD_OrderData = new DD_OrderData();
            var CompanyId = Convert.ToInt32(Session["CompanyId"]);
            // The window starts at midnight 60 days before today, since it comes from
            // DateTime.Today, so the time of the call does not shift it.
            var time = DateTime.Today.AddDays(-60);  //取  今天减60天
            List<DT_HBOrder> list = DD_OrderData.GetCanHBOrder(CompanyId, time);
            return list;
        }

        /// <summary>
        /// 获取可合并订单数据
        /// </summary>
        [WebMethod(EnableSession = true)]
        public List<DT_HBOrder> GetCanHBOrderListForTM()
        {
            Pages.Login(Session);
            var DD_OrderData = new DD_OrderData();
            var CompanyId = Convert.ToInt32(Session["CompanyId"]);
            var time = DateTime.Today.AddDays(-60);  //取  今天减60天
            // Uses the same 60-day window and session company as GetCanHBOrderList, but the ForTM
            // query.
            List<DT_HBOrder> list = DD_OrderData.GetCanHBOrderForTM(CompanyId, time);
            return list;
        }

        /// <summary>
        /// 获取当前合并订单
        /// </summary>
        [WebMethod(EnableSession = true)]
        public List<DT_HBOrder> GetNowHBOrderList()
        {
            Pages.Login(Session);
            var DD_OrderData = new DD_OrderData();
            var CompanyId = Convert.ToInt32(Session["CompanyId"]);
            var time = DateTime.Today.AddDays(-60);  //取  今天减60天
            // Uses the same 60-day window to read the merges that exist now.
            List<DT_HBOrder> list = DD_OrderData.GetNowHBOrder(CompanyId, time);
            return list;
        }

        /// <summary>
        /// 获取当前合并订单
        /// </summary>
        [WebMethod(EnableSession = true)]
        public List<DT_HBOrder> GetNowHBOrderListForTM()
        {
            Pages.Login(Session);
            var DD_OrderData = new DD_OrderData();
            var CompanyId = Convert.ToInt32(Session["CompanyId"]);
            var time = DateTime.Today.AddDays(-60);  //取  今天减60天
            List<DT_HBOrder> list = DD_OrderData.GetNowHBOrderForTM(CompanyId, time);
            return list;
        }

        /// <summary>
        /// 获取某订单的合并数据
        /// </summary>
        [WebMethod(EnableSession = true)]
        public List<DT_HBOrder> GetHBOrder(int OrderId)
        {
            Pages.Login(Session);
            var DD_OrderData = new DD_OrderData();
            var CompanyId = Convert.ToInt32(Session["CompanyId"]);
            // The id is passed to the data layer as its decimal string.
            List<DT_HBOrder> list = DD_OrderData.GetHBOrder(OrderId.ToString());
            return list;
        }

        /// <summary>
        /// 获取没被合并的订单数据
        /// </summary>
        [WebMethod(EnableSession = true)]
        public List<DT_HBOrder> GetNoHBOrder(string PlatOrderCode, string RevName)
        {
            Pages.Login(Session);
            var DD_OrderData = new DD_OrderData();
            var CompanyId = Convert.ToInt32(Session["CompanyId"]);
            // Filters by the session company and the two search strings as given.
            List<DT_HBOrder> list = DD_OrderData.GetNoHBOrder(CompanyId, PlatOrderCode, RevName);
            return list;
        }

        /// <summary>
        /// 合并订单保存
        /// </summary>
        [WebMethod(EnableSession = true)]
        public void SaveHBOrder(int OId, List<DT_HBOrder> list)
        {
            Pages.Login(Session);
            var CompanyId = Convert.ToInt32(Session["CompanyId"]);
            var DD_OrderData = new DD_OrderData();
            // A null or empty list does nothing, and no merged record is created.
            if (list != null && list.Count > 0)
            {
                var OrderCode = "";
                var MaxOrderId = 0;
                var MaxOrderLevel = 0;
                // MinTime starts 10 days ahead so any real OrderDate is earlier. MaxOrderLevel
                // starts at 0, so an order with a null or negative level is never chosen as the
                // main order.
                var MinTime = DateTime.Today.AddDays(10);
                var hbmd = new DT_HBOrder();
                hbmd.OrderId = 0;
                hbmd.GoodsName = "合并货物";
                int GoodsNum = 0;
                decimal TotalPrice = 0;
                for (int i = 0; i < list.Count(); i++)
                {
                    // With OId 0 the main order is chosen: the highest OrderLevel wins, and a tie
                    // goes to the earlier OrderDate. Example: levels 2, 5 and 5 dated days 3, 5
                    // and 1 pick the third order.
                    if (OId == 0)
                    {
                        if (list[i].OrderLevel > MaxOrderLevel)
                        {
                            OrderCode = list[i].PlatOrderCode;
                            MaxOrderId = list[i].OrderId.Value;
                            MaxOrderLevel = list[i].OrderLevel.Value;
                            MinTime = list[i].OrderDate.Value;
                        }
                        else if (list[i].OrderLevel == MaxOrderLevel)
                        {
                            if (list[i].OrderDate.Value < MinTime)
                            {
                                OrderCode = list[i].PlatOrderCode;
                                MaxOrderId = list[i].OrderId.Value;
                                MinTime = list[i].OrderDate.Value;
                            }
                        }
                    }
                    else
                    {
                        // With a given OId, only the code of the entry whose OrderId matches is
                        // taken; if none matches, OrderCode stays empty and the merged code is
                        // just "H".
                        if (list[i].OrderId.Value == OId)
                        {
                            OrderCode = list[i].PlatOrderCode;
                        }
                    }
                    // Quantities and totals of all entries are summed whichever order is the main
                    // one; a null GoodsNum or TotalPrice throws on .Value.
                    GoodsNum += list[i].GoodsNum.Value;
                    TotalPrice += list[i].TotalPrice.Value;
                }
                hbmd.GoodsNum = GoodsNum;
                hbmd.TotalPrice = TotalPrice;
                // The merged record's PlatOrderCode is the main order's code with an H prefix.
                hbmd.PlatOrderCode = "H" + OrderCode;
                if (OId > 0)
                {
                    // A positive OId overrides the loop's choice; with OId 0, MaxOrderId is the
                    // order picked in the loop, or 0 if none qualified.
                    MaxOrderId = OId;
                }
                // The merged record is saved first, and its returned id, as a string, is then
                // written against each member order through HBOrder.
                var HbOrderId = DD_OrderData.SaveHBOrder(hbmd, MaxOrderId);
                for (int i = 0; i < list.Count(); i++)
                {
                    DD_OrderData.HBOrder(list[i].OrderId.Value, HbOrderId.ToString());
                }
            }
        }
        /// <summary>
        /// 合并订单保存
        /// </summary>
        [WebMethod(EnableSession = true)]
        public void SaveHBOrderForTM(int OId, List<DT_HBOrder> list)
        {
            Pages.Login(Session);
            var CompanyId = Convert.ToInt32(Session["CompanyId"]);
            var DD_OrderData = new DD_OrderData();
            if (list != null && list.Count > 0)
            {
                var rd = new Random();
                // The code is "M", the current time as twelve digits in yyMMddHHmmss, and a
                // Random.Next(11, 99) value from 11 to 98, giving a 15-character code shared by
                // all members.
                var TMOrderCode = "M" + DateTime.Now.ToString("yyMMddHHmmss") + rd.Next(11, 99).ToString();
                int Substate = 0;
                // With OId 0 the first entry gets Substate 1 and the rest get 0; otherwise the
                // entry whose OrderId equals OId gets 1, and if none matches every entry gets 0.
                if (OId == 0)
                {
                    for (int i = 0; i < list.Count(); i++)
                    {
                        if (i == 0)
                        {
                            Substate = 1;
                        }
                        else
                        {
                            Substate = 0;
                        }
                        // Every member gets the same TMOrderCode; no combined record with summed
                        // totals is built here, unlike SaveHBOrder.
                        DD_OrderData.HBOrderForTM(list[i].OrderId.Value, TMOrderCode, Substate);
                    }
                }
                else
                {
                    for (int i = 0; i < list.Count(); i++)
                    {
                        if (list[i].OrderId.Value == OId)
                        {
                            Substate = 1;
                        }
                        else
                        {
                            Substate = 0;
                        }
                        DD_OrderData.HBOrderForTM(list[i].OrderId.Value, TMOrderCode, Substate);
                    }
                }
            }
        }

        /// <summary>
        /// 取消合并订单  只删除当前合并登记数据
        /// </summary>
        [WebMethod(EnableSession = true)]
        public void DeleteHBOrder(int OrderId)
        {
            Pages.Login(Session);
            var DD_OrderData = new DD_OrderData();
            // Passes the OrderId to the same CancelHBOrder data call that CancelHBOrder below
            // makes with a HbOrderId.
            DD_OrderData.CancelHBOrder(OrderId);
        }

        /// <summary>
        /// 取消合并订单  同时删除对应合并订单数据
        /// </summary>
        [WebMethod(EnableSession = true)]
        public void CancelHBOrder(int HbOrderId)
        {
            Pages.Login(Session);
            var CompanyId = Convert.ToInt32(Session["CompanyId"]);
            var DD_OrderData = new DD_OrderData();
            DD_OrderData.CancelHBOrder(HbOrderId);
        }
        /// <summary>
        /// 取消合并订单  同时删除对应合并订单数据
        /// </summary>
        [WebMethod(EnableSession = true)]
        public void CancelHBOrderForTM(string JoinOrderCode)
        {
            Pages.Login(Session);
            var CompanyId = Convert.ToInt32(Session["CompanyId"]);
            var DD_OrderData = new DD_OrderData();
            // ForTM merges are identified by the shared code string rather than by a merged-record
            // id.
            DD_OrderData.CancelHBOrderForTM(JoinOrderCode);
        }

        /// <summary>
        /// 添加合并订单保存
        /// </summary>
        [WebMethod(EnableSession = true)]
        public void SaveAddHBOrder(int HbOrderId, List<DT_HBOrder> list)
        {
            Pages.Login(Session);
            var CompanyId = Convert.ToInt32(Session["CompanyId"]);
            var DD_OrderData = new DD_OrderData();
            // A null list does nothing; an empty list makes no calls.
            if (list != null)
            {
                for (int i = 0; i < list.Count(); i++)
                {
                    // Each added order sends a DT_HBOrder whose OrderId is the existing merged id,
                    // carrying only that order's own quantity and total, before the order is
                    // tagged with the same id.
                    var md = new DT_HBOrder();
                    md.OrderId = HbOrderId;
                    md.GoodsNum = list[i].GoodsNum.Value;
                    md.TotalPrice = list[i].TotalPrice.Value;
                    DD_OrderData.SaveAddHBOrder(md);
                    DD_OrderData.HBOrder(list[i].OrderId.Value, HbOrderId.ToString());
                }
            }
        }

    }
}
