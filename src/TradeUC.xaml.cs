/*
 * Drives the trade panel. Picking a symbol sets the stake step and asks the symbol view model for
 * its risk ranges, then shows the symbol's price and picture; picking a range resets the stake to
 * that range's minimum. The stake lives in the shared TradeMethodVM.TradeMoney, and the plus and
 * minus buttons, the key filter and ValidateMoney keep it rounded to the step and inside MINMONEY
 * and MAXMONEY. Up and down clicks open one reused order window showing the matching direction,
 * while double clicks in INOROUT mode place the order at once. Order results raised by
 * UserCenterVM are shown in a WinException box.
 */
using Torvavan.Common;
using Torvavan.Models;
using Torvavan.Models.DBModels;
using Torvavan.TradeEngine.Model;
using Torvavan.ViewModel;
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using static Torvavan.ViewModel.UserCenterViewModel;

namespace ObtaRio
{
    /// <summary>
    /// TradeUC.xaml 的交互逻辑
    /// </summary>
    public partial class TradeUC : UserControl
    {
        /// <summary>
        /// Order window kept between clicks so later orders reuse it; StandardShow replaces it when
        /// Activate fails.
        /// </summary>
        private WinOrderTrade winorder;

        #region 金额
        /// <summary>
        /// 可交易起始金额【12.25】最小投注金额,在查询品种大类的时候会换成相应值
        /// </summary>
        private int MINMONEY
        {
            get
            {
                return this.MinPos;
            }
        }

        /// <summary>
        /// Minimum and maximum stake of the chosen risk range, set in cbSymbolType_Selected; both
        /// stay 0 until a range is picked.
        /// </summary>
        private int MinPos { get; set; }
        /// <summary>
        /// 最大可投注金额
        /// </summary>
        private decimal MAXMONEY
        {
            get
            {

                // Caps the maximum stake at the account balance: with MaxPos 5000 and a balance of
                // 1200.5 this returns 1200.5, with a balance of 8000 it returns 5000.
                if (this.MaxPos > ViewModelLocator.Instance.UserVM.UserAccount.balance)
                    return ViewModelLocator.Instance.UserVM.UserAccount.balance;
                return this.MaxPos;
            }
        }
        /// <summary>
        /// 每次变化的金额数
        /// </summary>
        private int STEPVALUE = 100;

        private int MaxPos { get; set; }

        /// <summary>
        /// 交易金额
        /// </summary>
        private int TRADEMONEY
        {
            get
            {
                // The stake is held in the shared view model, so anything else reading TradeMoney
                // sees each change made here.
                return ViewModelLocator.Instance.TradeMethodVM.TradeMoney;
            }
            set
            {
                ViewModelLocator.Instance.TradeMethodVM.TradeMoney = value;
            }
        }
        #endregion

        public TradeUC()
        {
            this.InitializeComponent();
            // Removing before adding keeps this instance's handler attached once, so one order
            // result shows one message box.
            ViewModelLocator.Instance.UserCenterVM.OnOrderDefeatEvent -= UserCenterVM_OnOrderDefeatEvent;
            ViewModelLocator.Instance.UserCenterVM.OnOrderDefeatEvent += UserCenterVM_OnOrderDefeatEvent;
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ViewModelLocator.Instance.SymbolVM.QuerySymbols();
        }


        private void cbSymbolItem_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            try
            {
                // A sender that is not a ComboBox throws and is logged below; a cleared selection
                // returns before anything changes.
                symbols symbol = (symbols)(sender as ComboBox).SelectedItem;
                if (symbol == null)
                {
                    return;
                }
                // The symbol's investBase becomes the step used by the plus and minus buttons and
                // by the rounding in ValidateMoney.
                this.STEPVALUE = symbol.investBase;
                // Risk ranges are requested for this symbol and the current user's type.
                ViewModelLocator.Instance.SymbolVM.QueryRiskGroupInc(symbol.symbolID.ToString(), ViewModelLocator.Instance.UserVM.User.type.ToString());
                this.UpdateCurrentPriceTxt(sender);

                #region 根据品种动态更改图片

                var tempdir = AppDomain.CurrentDomain.BaseDirectory;
                // A symbol named gold looks for GOLD.png under Resource\Imgs\ProductsImgs in the
                // program folder; DEFAULT.png is the fallback, and if that is missing too the
                // picture path is cleared.
                var name = symbol.symbolName.ToUpper() + ".png";
                var rpath = @"Resource\Imgs\ProductsImgs\";
                var path = Path.Combine(tempdir, rpath, name);
                if (!File.Exists(path))
                {
                    name = "DEFAULT.png";
                    path = Path.Combine(tempdir, rpath, name);
                }

                if (File.Exists(path))
                {
                    ViewModelLocator.Instance.QuotationVM.SelectedQuotationImg = path;
                }
                else
                {
                    ViewModelLocator.Instance.QuotationVM.SelectedQuotationImg = "";
                }

                #endregion                

            }
            catch (Exception ex)
            {
                Logger.Error(MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        private void cbSymbolType_Selected(object sender, RoutedEventArgs e)
        {
            try
            {
                risk_group_inc item = (risk_group_inc)(sender as ComboBox).SelectedItem;
                // A null selection throws here and is only logged, so the previous range and stake
                // stay in force.
                this.MinPos = Convert.ToInt32(item.minPos);
                this.MaxPos = Convert.ToInt32(item.maxPos);
                // Each range change resets the stake to the new range's minimum.
                this.TRADEMONEY = this.MINMONEY;
            }
            catch (Exception ex)
            {
                Logger.Error(MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        private void SumMoney(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Empty, non-numeric or oversized text, or a step of 0, throws out of
                // ValidateMoney; the total box then shows 0.
                ValidateMoney();
            }
            catch (Exception ex)
            {
                Logger.Error(MethodBase.GetCurrentMethod().Name, ex);
                this.txtAllMoney.Text = "0";
            }
        }

        private void ValidateMoney()
        {
            // Rounds down to a multiple of the step, then clamps to the range: with step 100,
            // minimum 200 and maximum 1000, input 450 becomes 400, 150 becomes 200 and 1730
            // becomes 1000.
            Int64 inValue = Convert.ToInt64(this.txtMoney.Text);

            inValue = inValue / this.STEPVALUE * this.STEPVALUE;
            if (inValue < this.MINMONEY)
            {
                inValue = this.MINMONEY;
                this.SetTxtMoney(this.MINMONEY);
            }
            else if (inValue > this.MAXMONEY)
            {
                // The decimal maximum is rounded down, so the stake never passes the balance. A
                // balance of 1250.60 becomes 1250, which need not be a multiple of the step.
                inValue = Convert.ToInt32(Math.Floor(this.MAXMONEY));
                this.SetTxtMoney(inValue);
            }
            // Skips the write when the validated amount already equals the stored stake.
            if (inValue != TRADEMONEY)
            {
                this.SetTxtMoney(inValue);
            }
        }

        private void reducebtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // One step down, never below the minimum: step 100, minimum 200 and stake 250 give
                // 200.
                int tempMoney = this.TRADEMONEY;
                tempMoney -= this.STEPVALUE;
                if (tempMoney < this.MINMONEY)
                {
                    tempMoney = this.MINMONEY;
                }
                this.SetTxtMoney(tempMoney);
            }
            catch (Exception ex)
            {
                Logger.Error(MethodBase.GetCurrentMethod().Name, ex);
                // Any failure falls back to the range minimum.
                this.SetTxtMoney(this.MINMONEY);
            }
        }

        private void addbtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // One step up, capped at the floor of MAXMONEY: stake 800, step 100 and a balance
                // of 850.5 under a range maximum of 1000 give 850.
                Int64 temp = this.TRADEMONEY;
                temp += this.STEPVALUE;
                if (temp > this.MAXMONEY)
                {
                    temp = Convert.ToInt32(Math.Floor(this.MAXMONEY));
                }

                this.SetTxtMoney(temp);

            }
            catch (Exception ex)
            {
                Logger.Error(MethodBase.GetCurrentMethod().Name, ex);
                this.SetTxtMoney(this.MINMONEY);

            }
        }

        private void txtMoney_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Lets through only digits from either row or the keypad, Backspace, Delete and the
            // left and right arrows, and only with no modifier held, so Shift+digit or Ctrl+V are
            // swallowed.
            if ((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) ||
                (e.Key >= Key.D0 && e.Key <= Key.D9) ||
                e.Key == Key.Back || e.Key == Key.Delete || e.Key == Key.Left || e.Key == Key.Right)
            {
                if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
                {
                    e.Handled = true;
                    return;
                }
            }
            else
            {
                e.Handled = true;
                return;
            }
        }

        private void SetTxtMoney(object obj)
        {
            // Takes any value whose text parses as an int; null gives 0, and an Int64 past the int
            // range throws into the caller's catch.
            int inValue = obj == null ? 0 : int.Parse(obj.ToString());
            this.TRADEMONEY = inValue;

        }

        private void UpdateCurrentPriceTxt(object sender)
        {
            var combox = sender as ComboBox;
            if (combox != null)
            {
                var symbol = combox.SelectedItem as symbols;
                if (symbol != null)
                {
                    // Uses the first quotation whose StockName equals the symbol's cnName; with no
                    // match the price text keeps its old value.
                    var quotations = ViewModelLocator.Instance.QuotationVM.Quotations;
                    if (quotations != null)
                    {
                        for (int i = 0; i < quotations.Count; i++)
                        {
                            if (quotations[i].StockName==symbol.cnName)
                            {
                                this.currentPriceTxt.Text = quotations[i].CurrentPrice.ToString();
                                // The selected quotation is set from a thread-pool task as a new
                                // QuotationModel carrying the matched price, code and name.
                                Task.Run(() =>
                                {
                                    ViewModelLocator.Instance.QuotationVM.SelectedQuotation = new QuotationModel()
                                    {
                                        CurrentPrice = quotations[i].CurrentPrice,
                                        StockCode = quotations[i].StockCode,
                                        StockName = quotations[i].StockName
                                    };
                                });


                                break;
                            }
                        }
                    }
                }
            }
        }
        private void orderup_Click(object sender, RoutedEventArgs e)
        {
            // 1 marks an up order and -1 a down order; both go through StandardShow.
            Order(1);
        }
        private void UserCenterVM_OnOrderDefeatEvent(ServiceResult<string> res)
        {
            // A null result is shown as a generic failure; otherwise the title follows Success and
            // the body is the result's Msg.
            if (res != null)
            {
                if (res.Success)
                {
                    WinException.ShowMessage(res.Msg, "下单成功", MessageBoxButton.OK, Application.Current.MainWindow);

                }
                else
                {
                    WinException.ShowMessage(res.Msg, "下单失败", MessageBoxButton.OK, Application.Current.MainWindow);
                }
            }
            else
            {
                WinException.ShowMessage("系统错误", "下单失败", MessageBoxButton.OK, Application.Current.MainWindow);
            }

        }

        private void orderdown_Click(object sender, RoutedEventArgs e)
        {
            Order(-1);
        }

        private void Order(int position)
        {
            this.StandardShow(position);
        }

        private void StandardShow(int position)
        {
            // A new window is made when none exists yet or Activate returns false; otherwise the
            // existing one is brought forward.
            if (winorder == null || !winorder.Activate())
            {
                winorder = new WinOrderTrade();
            }
            else
            {
                winorder.Activate();
            }

            winorder.Owner = Application.Current.MainWindow;
            // Only position 1 shows the up panel; any other value shows the down panel.
            if (position == 1)
            {
                winorder.up.Visibility = Visibility.Visible;
                winorder.down.Visibility = Visibility.Collapsed;
            }
            else
            {
                winorder.up.Visibility = Visibility.Collapsed;
                winorder.down.Visibility = Visibility.Visible;
            }
            // Shown non-modally, so the trade panel stays usable while the order window is open.
            winorder.Show();
        }

        private void orderup_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            int position = 1;
            // Standard mode opens the order window, INOROUT places the order straight away through
            // UserCenterVM, and any other mode ignores the double click.
            if (ViewModelLocator.Instance.TradeMethodVM.SelectedTradeMode.Methods == TradeMethods.Standard)
            {
                this.StandardShow(position);
            }
            else if (ViewModelLocator.Instance.TradeMethodVM.SelectedTradeMode.Methods == TradeMethods.INOROUT)
            {
                ViewModelLocator.Instance.UserCenterVM.PlaceOrder(position);
            }
        }

        private void orderdown_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            int position = -1;
            // Same dispatch as the up double click, with position -1.
            if (ViewModelLocator.Instance.TradeMethodVM.SelectedTradeMode.Methods == TradeMethods.Standard)
            {
                this.StandardShow(position);
            }
            else if (ViewModelLocator.Instance.TradeMethodVM.SelectedTradeMode.Methods == TradeMethods.INOROUT)
            {
                ViewModelLocator.Instance.UserCenterVM.PlaceOrder(position);
            }
        }

        private void cbSymbolItem_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            // Selecting the first item once a source arrives raises SelectionChanged, which loads
            // that symbol's ranges, price and picture.
            if (cb.ItemsSource != null)
            {
                cb.SelectedIndex = 0;
            }
        }

        private void txtMoney_LostFocus(object sender, RoutedEventArgs e)
        {
            // Reruns stake validation when the box loses focus; the null arguments are never read
            // by SumMoney.
            SumMoney(null, null);
        }
    }
}
