/*
 * Confirmation dialog for placing an order. The direction is read from which arrow is showing. On
 * confirm it closes itself, then hands the direction to the user-center view model.
 */
using Torvavan.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ObtaRio
{
    /// <summary>
    /// WinOrderTrade.xaml 的交互逻辑
    /// </summary>
    public partial class WinOrderTrade : Window
    {
        public WinOrderTrade()
        {
            InitializeComponent();
        }

        private void CancleBtn_Click(object sender, RoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }
        private void ConfirmBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // When the up arrow is collapsed the order is short (-1); otherwise it stays long
                // (1).
                int buyOrSell = 1; // 1=做多 -1=做空
                // The window closes before PlaceOrder runs, so a failure in the order call is only
                // logged, after the dialog is gone.
                this.Close();
                if (up.Visibility == Visibility.Collapsed)
                {
                    buyOrSell = -1;
                }
                ViewModelLocator.Instance.UserCenterVM.PlaceOrder(buyOrSell);
            }
            catch (Exception ex)
            {
                Torvavan.Common.Logger.Error(System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
                DragMove();
        }
    }
}
