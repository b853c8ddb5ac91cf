/*
 * Opens a popup of order modes and writes the clicked item's TradeMode into the
 * TradeMethodViewModel that must be this control's DataContext; clicking an item does not close
 * the popup here.
 */
using System.Windows;
using System.Windows.Controls;
using Torvavan.ViewModel;

namespace ObtaRio
{
    /// <summary>
    /// 下单方式菜单
    /// </summary>
    public partial class PopMenu : UserControl
    {
        public PopMenu()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Popup.IsOpen = true;
        }

        /// <summary>
        /// 选中下单方式；菜单由 MainWindow.MenuItem_Click 关闭
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            ((TradeMethodViewModel)DataContext).SelectedTradeMode = (TradeMode)((MenuItem)sender).DataContext;
        }
    }
}
