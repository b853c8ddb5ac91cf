/*
 * Places orders and runs the user-center list queries. PlaceOrder gathers its inputs from the
 * other view models through ViewModelLocator.Instance, and each query fills a list property and
 * its page count from one paged service call.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Torvavan.Common;
using Torvavan.TradeEngine.Model;

namespace Torvavan.ViewModel
{
    /// <summary>
    /// 下单和用户中心的查询
    /// </summary>
    public class UserCenterViewModel : ViewModelBase
    {
        /// <summary>
        /// 下单方式：标准（确认后下单），快速（双击直接下单）
        /// </summary>
        public enum TradeMethods { Standard, INOROUT }

        /// <summary>
        /// 下单结果，成功和失败都在调用线程上通知
        /// </summary>
        public event Action<ServiceResult<string>> OnOrderDefeatEvent;

        /// <summary>
        /// 按选中的品种、档位和下单金额下单；position 1 做多，-1 做空
        /// </summary>
        public void PlaceOrder(int position)
        {
            // Stays null when anything below throws, so after any exception handlers receive null
            // instead of a ServiceResult.
            ServiceResult<string> result = null;
            try
            {
                var locator = ViewModelLocator.Instance;
                // Reading token, symbolID or riskGroupIncID throws if there is no user, symbol or
                // tier, and that lands in the catch. Position goes out as text through
                // ConvertPosition: 1 becomes "call", and any value other than 1 or -1 becomes
                // empty.
                result = ServiceClient.Call<string>("order", new
                {
                    locator.UserVM.User.token,
                    locator.SymbolVM.SelectedSymbol.symbolID,
                    locator.SymbolVM.SelectedRiskGroupInc.riskGroupIncID,
                    money = locator.TradeMethodVM.TradeMoney,
                    position = TabelConver.ConvertPosition(position)
                });
                // Refreshes the balance right after the order; this also runs when the server
                // refused the order, since only an exception skips it.
                locator.UserVM.Heartbeat();
            }
            catch (Exception ex)
            {
                Logger.Error(MethodBase.GetCurrentMethod().Name, ex);
            }
            // Handlers get null after an exception, and otherwise the server's result, which may
            // still have Success false.
            OnOrderDefeatEvent?.Invoke(result);
        }

        /// <summary>
        /// Each list and its page count below are replaced together by one query, and only when
        /// that query succeeds; a failed query leaves both at their previous values.
        /// </summary>
        private List<view_orderlist> orderList;
        public List<view_orderlist> OrderList
        {
            get { return orderList; }
            set { Set(ref orderList, value); }
        }

        private int orderPageCount;
        public int OrderPageCount
        {
            get { return orderPageCount; }
            set { Set(ref orderPageCount, value); }
        }

        private List<view_orderlist> myCustomerOrderList;
        public List<view_orderlist> MyCustomerOrderList
        {
            get { return myCustomerOrderList; }
            set { Set(ref myCustomerOrderList, value); }
        }

        private int myCustomerOrderPageCount;
        public int MyCustomerOrderPageCount
        {
            get { return myCustomerOrderPageCount; }
            set { Set(ref myCustomerOrderPageCount, value); }
        }

        private List<view_capitalflow> capitalFlowList;
        public List<view_capitalflow> CapitalFlowList
        {
            get { return capitalFlowList; }
            set { Set(ref capitalFlowList, value); }
        }

        private int capitalFlowPageCount;
        public int CapitalFlowPageCount
        {
            get { return capitalFlowPageCount; }
            set { Set(ref capitalFlowPageCount, value); }
        }

        private List<view_capitalflow> myCustomerCapitalFlowList;
        public List<view_capitalflow> MyCustomerCapitalFlowList
        {
            get { return myCustomerCapitalFlowList; }
            set { Set(ref myCustomerCapitalFlowList, value); }
        }

        private int myCustomerCapitalFlowPageCount;
        public int MyCustomerCapitalFlowPageCount
        {
            get { return myCustomerCapitalFlowPageCount; }
            set { Set(ref myCustomerCapitalFlowPageCount, value); }
        }

        private List<user> myCustomerList;
        public List<user> MyCustomerList
        {
            get { return myCustomerList; }
            set { Set(ref myCustomerList, value); }
        }

        private int myCustomerPageCount;
        public int MyCustomerPageCount
        {
            get { return myCustomerPageCount; }
            set { Set(ref myCustomerPageCount, value); }
        }

        /// <summary>
        /// 我的订单
        /// </summary>
        public void QueryOrderByHistory(int page, int pageSize, string where, string order)
        {
            // The where clause and sort order given by the caller are passed to the service
            // verbatim.
            var result = Query<view_orderlist>("orders", where, page, pageSize, order);
            if (result != null)
            {
                OrderList = result.Rows;
                OrderPageCount = result.PageCount;
            }
        }

        /// <summary>
        /// 我客户的订单
        /// </summary>
        public void QueryMyCustomerOrderByHistory(int page, int pageSize, string where, string order)
        {
            // This sends the same request as QueryOrderByHistory and only fills different
            // properties, so the where clause alone decides whose orders come back.
            var result = Query<view_orderlist>("orders", where, page, pageSize, order);
            if (result != null)
            {
                MyCustomerOrderList = result.Rows;
                MyCustomerOrderPageCount = result.PageCount;
            }
        }

        /// <summary>
        /// 我的资金流水
        /// </summary>
        public void QueryCaptialFlow(string where, int page, int pageSize)
        {
            // The sort order is fixed to "desc" for flows and customers, unlike the order queries.
            var result = Query<view_capitalflow>("flows", where, page, pageSize, "desc");
            if (result != null)
            {
                CapitalFlowList = result.Rows;
                CapitalFlowPageCount = result.PageCount;
            }
        }

        /// <summary>
        /// 我客户的资金流水
        /// </summary>
        public void QueryMyCustomerCaptialFlow(string where, int page, int pageSize)
        {
            // This sends the same request as QueryCaptialFlow; the result goes to the customer
            // properties instead.
            var result = Query<view_capitalflow>("flows", where, page, pageSize, "desc");
            if (result != null)
            {
                MyCustomerCapitalFlowList = result.Rows;
                MyCustomerCapitalFlowPageCount = result.PageCount;
            }
        }

        /// <summary>
        /// 我的客户
        /// </summary>
        public void QueryMyCustomer(string where, int page, int pageSize)
        {
            var result = Query<user>("customers", where, page, pageSize, "desc");
            if (result != null)
            {
                MyCustomerList = result.Rows;
                MyCustomerPageCount = result.PageCount;
            }
        }

        /// <summary>
        /// Wraps the paging arguments into one object whose property names (where, page, pageSize,
        /// order) become the JSON keys; CallData returns null on any failure, which the callers'
        /// null checks catch.
        /// </summary>
        private PageResult<T> Query<T>(string name, string where, int page, int pageSize, string order)
        {
            return ServiceClient.CallData<PageResult<T>>(name, new { where, page, pageSize, order });
        }
    }
}
