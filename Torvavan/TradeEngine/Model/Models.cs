/*
 * Shapes that service replies are decoded into: ServiceResult wraps every reply, PageResult
 * carries one page of a list query, and the lowercase classes hold user, account, symbol, order
 * and fund-flow rows.
 */
using System;
using System.Collections.Generic;

namespace Torvavan.TradeEngine.Model
{
    /// <summary>
    /// 服务端调用结果
    /// </summary>
    public class ServiceResult<T>
    {
        /// <summary>
        /// Callers read Data only when this is true; otherwise Msg carries the server's reason,
        /// which CallData logs.
        /// </summary>
        public bool Success { get; set; }
        public string Msg { get; set; }
        public T Data { get; set; }
    }

    /// <summary>
    /// 分页查询结果
    /// </summary>
    public class PageResult<T>
    {
        public List<T> Rows { get; set; }
        /// <summary>
        /// Total number of pages, which the user-center queries store beside Rows for paging.
        /// </summary>
        public int PageCount { get; set; }
    }

    /// <summary>
    /// 用户：type 0 客户，1 代理；token 为本次登录的会话
    /// </summary>
    public class user
    {
        public int userID { get; set; }
        public string loginName { get; set; }
        public string mobile { get; set; }
        public int type { get; set; }
        public DateTime regtime { get; set; }
        /// <summary>
        /// Sent back with the heartbeat, order, pay and withdraw calls to identify this login.
        /// </summary>
        public string token { get; set; }
    }

    /// <summary>
    /// 资金账户
    /// </summary>
    public class account
    {
        public int userID { get; set; }
        public decimal balance { get; set; }
    }

    /// <summary>
    /// 品种：investBase 为下单金额的步长
    /// </summary>
    public class symbols
    {
        public int symbolID { get; set; }
        public string symbolName { get; set; }
        public string cnName { get; set; }
        public int investBase { get; set; }
    }

    /// <summary>
    /// 订单
    /// </summary>
    public class view_orderlist
    {
        public int orderID { get; set; }
        public int userID { get; set; }
        public string loginName { get; set; }
        public string cnName { get; set; }
        public string type { get; set; }
        public string position { get; set; }
        public decimal money { get; set; }
        public decimal openPrice { get; set; }
        public DateTime openTime { get; set; }
        public string status { get; set; }
    }

    /// <summary>
    /// 资金流水：type 1 入金，2 出金，3 下单；changeTime 为 unix 秒
    /// </summary>
    public class view_capitalflow
    {
        public int flowID { get; set; }
        public int userID { get; set; }
        public string loginName { get; set; }
        public int type { get; set; }
        public decimal money { get; set; }
        public decimal balance { get; set; }
        /// <summary>
        /// Seconds since the Unix epoch; for example, 86400 is one day after the epoch start, and
        /// DateTimeOffset.FromUnixTimeSeconds converts it.
        /// </summary>
        public long changeTime { get; set; }
    }
}
