/*
 * User-center window with a Frame that moves between the info, fund, flow, order and customer
 * pages. The static FunInClicked keeps one shared instance, reuses it while it is open and opens
 * it on the fund page. Every instance closes when the application's main window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Torvavan.ViewModel;
using Torvavan.Common;
using System.Reflection;

namespace ObtaRio
{
    /// <summary>
    /// WinUserCenter.xaml 的交互逻辑
    /// </summary>
    public partial class WinUserCenter : Window
    {
        /// <summary>
        /// Set only by FunInClicked; windows created elsewhere are not tracked here.
        /// </summary>
        static WinUserCenter win;
        public WinUserCenter()
        {
            InitializeComponent();
            // Closes together with the application's main window, and lets go of it once closed.
            var main = Application.Current.MainWindow;
            main.Closing += MainWindow_Closing;
            Closed += (s, e) => main.Closing -= MainWindow_Closing;
        }

        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.Close();
        }


        /// <summary>
        /// 跳转事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserMsg_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var obj = e.Source as Button;
                if (obj == null) return;
                // The frame_fundInOut panel is hidden on every page change, and a button name not
                // listed falls back to the user info page.
                frame_fundInOut.Visibility = Visibility.Collapsed;
                switch (obj.Name)
                {
                    case "UserMsg": frame.Navigate(new Uri(@"UserUC/PgUserCenter/PgUserInfo.xaml", UriKind.Relative)); break;
                    case "FundInAndOut": frame.Navigate(new Uri(@"UserUC/PgUserCenter/PgFundInAndOut.xaml", UriKind.Relative)); break;
                    case "FundFlow": frame.Navigate(new Uri(@"UserUC/PgUserCenter/PgFundFlow.xaml", UriKind.Relative)); break;
                    case "OrderQuery": frame.Navigate(new Uri(@"UserUC/PgUserCenter/PgOrderQuery.xaml", UriKind.Relative)); break;
                    case "MyCustomer": frame.Navigate(new Uri(@"UserUC/PgUserCenter/PgMyCustomers.xaml", UriKind.Relative)); break;
                    default: frame.Navigate(new Uri(@"UserUC/PgUserCenter/PgUserInfo.xaml", UriKind.Relative)); break;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(MethodInfo.GetCurrentMethod().Name, ex);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!this.IsLoaded)
                    return;
                // The window is capped at the work area, and its width is 70% of it; a
                // 1920-pixel-wide work area gives a 1344-pixel window.
                this.MaxWidth = WindowHelper.GetWorkSpace().Width;
                this.MaxHeight = WindowHelper.GetWorkSpace().Height;
                this.Width = WindowHelper.GetWorkSpace().Width * 0.7;

                frame.Navigate(new Uri(@"UserUC/PgUserCenter/PgUserInfo.xaml", UriKind.Relative));
            }
            catch (Exception ex)
            {
                Logger.Error(MethodInfo.GetCurrentMethod().Name, ex);
            }
        }

        private void Title_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Checks the live button state rather than the event's changed button; DragMove throws
            // unless the left button is down.
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }

        /// <summary>
        /// 公共方法  UC中跳转到出入金页面事件
        /// </summary>
        public static void FunInClicked()
        {
            try
            {
                // Activate returning false means the window was closed, so a fresh one is
                // created; an open one is brought forward and reused.
                if (win == null || !win.Activate())
                {
                    win = new WinUserCenter();
                }
                else
                {
                    win.Activate();
                }
                win.Show();
                // The fund page is loaded whether the window was just created or reused.
                win.frame.Navigate(new Uri(@"UserUC/PgUserCenter/PgFundInAndOut.xaml", UriKind.Relative));
            }
            catch (Exception ex)
            {

                Logger.Error(MethodInfo.GetCurrentMethod().Name, ex);
            }
        }

    }
}
