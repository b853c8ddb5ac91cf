/*
 * Holds the order amount and the chosen order mode, and offers exactly two modes, standard and
 * quick, each naming a UserCenterViewModel.TradeMethods value.
 */
using System.Collections.Generic;
using static Torvavan.ViewModel.UserCenterViewModel;

namespace Torvavan.ViewModel
{
    /// <summary>
    /// 下单方式
    /// </summary>
    public class TradeMode
    {
        public string Name { get; set; }
        public TradeMethods Methods { get; set; }
    }

    /// <summary>
    /// 下单金额和下单方式
    /// </summary>
    public class TradeMethodViewModel : ViewModelBase
    {
        private int tradeMoney;
        /// <summary>
        /// PlaceOrder sends this as money when it places an order.
        /// </summary>
        public int TradeMoney
        {
            get { return tradeMoney; }
            set { Set(ref tradeMoney, value); }
        }

        public List<TradeMode> TradeModes { get; } = new List<TradeMode>
        {
            new TradeMode { Name = "标准下单", Methods = TradeMethods.Standard },
            new TradeMode { Name = "快速下单", Methods = TradeMethods.INOROUT }
        };

        private TradeMode selectedTradeMode;
        public TradeMode SelectedTradeMode
        {
            get { return selectedTradeMode; }
            set { Set(ref selectedTradeMode, value); }
        }

        public TradeMethodViewModel()
        {
            // Sets the field directly, so no PropertyChanged fires; standard mode is the default
            // before any view binds.
            selectedTradeMode = TradeModes[0];
        }
    }
}
