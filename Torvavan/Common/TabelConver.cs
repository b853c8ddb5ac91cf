namespace Torvavan.Common
{
    /// <summary>
    /// 界面代码与库表文字的转换
    /// </summary>
    public static class TabelConver
    {
        /// <summary>
        /// 方向：1 做多 call，-1 做空 put
        /// </summary>
        public static string ConvertPosition(int position)
        {
            switch (position)
            {
                case 1: return "call";
                case -1: return "put";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// 订单状态：0 持仓 open，1 win，2 loss
        /// </summary>
        public static string ConvertOrderStatus(int status)
        {
            switch (status)
            {
                case 0: return "open";
                case 1: return "win";
                case 2: return "loss";
                default: return string.Empty;
            }
        }
    }
}
