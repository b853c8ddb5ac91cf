/*
 * Plain data shapes for a quote, an option tier and an integer-keyed text pair; none of them holds
 * logic.
 */
namespace Torvavan.Models
{
    /// <summary>
    /// 行情：StockCode 品种代码，StockName 品种中文名
    /// </summary>
    public class QuotationModel
    {
        public string StockCode { get; set; }
        public string StockName { get; set; }
        /// <summary>
        /// CandleChart reads this as the price of each new tick.
        /// </summary>
        public decimal CurrentPrice { get; set; }
    }
}

namespace Torvavan.Models.DBModels
{
    /// <summary>
    /// 期权档位：optionType 为秒数
    /// </summary>
    public class risk_group_inc
    {
        /// <summary>
        /// PlaceOrder sends this as riskGroupIncID when it places an order.
        /// </summary>
        public int riskGroupIncID { get; set; }
        public string optionType { get; set; }
        public decimal minPos { get; set; }
        public decimal maxPos { get; set; }
    }
}

namespace Torvavan.Models.UserModels
{
    public class KeyValueEntity
    {
        public int Key { get; set; }
        public string Value { get; set; }
    }
}
