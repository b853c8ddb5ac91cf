/*
 * Runs the application's main window: title-bar dragging, the minimize/maximize/restore/close
 * buttons, a live clock, a user-center dialog and a few menu actions. The constructor registers
 * the window as the application's main window and subscribes to the user view model's single-login
 * event. When that event fires, its arguments are stored in result, a message box is shown and the
 * window closes. Window_Closed then reads result to choose between opening a fresh login window
 * and killing the process. Window_Loaded sizes and centers the window, starts the clock timer and
 * finally raises OnFormLoaded.
 */
using Torvavan.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Torvavan.ViewModel;
using Torvavan.Model;
using System.Windows.Media.Animation;
using Torvavan.Common.Scms.WCFScmsSerivce;
using System.Windows.Threading;
using System.Diagnostics;
using System.Reflection;
using ObtaRio.UserUC.PgUserCenter;


namespace ObtaRio
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Raised as the last step of Window_Loaded, after sizing, centering and timer start, so
        /// subscribers see the window already laid out.
        /// </summary>
        public delegate void FormLoaded();
        public event FormLoaded OnFormLoaded;

        /// <summary>
        /// Stays null unless the single-login event arrives. Window_Closed uses null versus
        /// non-null to decide whether the app returns to login or the process ends.
        /// </summary>
        private ServiceFeedBackEventArgs result = null;

        public MainWindow()
        {
            InitializeComponent();
            Application.Current.MainWindow = this;

            // The handler moves its work onto the UI thread through the Dispatcher itself, so the
            // event can be raised from any thread.
            ViewModelLocator.Instance.UserVM.OnSingleLogin += UserVM_OnSingleLogin;
        }

        private void UserVM_OnSingleLogin(object sender, EventArgs e)
        {
            try
            {
                // If the args are not ServiceFeedBackEventArgs, the cast throws before the
                // assignment, result stays null, and the exception is only logged.
                result = (ServiceFeedBackEventArgs)e;
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // The message box is modal, so Close runs only after the user dismisses it.
                    // That Close reaches Window_Closed with result set, which leads back to the
                    // login window.
                    WinException.ShowMessage(((JsonMsg)result.FeedBack).Msg, "温馨提示", MessageBoxButton.OK, this, true, false);
                    this.Close();
                }));              
            }
            catch (Exception ex)
            {
                Logger.Error(MethodInfo.GetCurrentMethod().Name, ex);
            }
        }

        #region 窗口拖动
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    // Dragging a maximized window first restores it to the normal size. Top is set
                    // to the pointer's Y minus 10 so the bar stays under the cursor; a click at
                    // Y=15 gives Top=5.
                    if (WindowState == WindowState.Maximized)
                    {
                        WindowState = System.Windows.WindowState.Normal;
                        NormalSize(this);
                        Top = e.GetPosition(this).Y - 10.0;
                    }

                    // DragMove only works while the left button is held, which the enclosing check
                    // ensures. It returns once the button is released.
                    DragMove();
                }

                // On the second click of a double-click, the drag branch above also runs first.
                // The toggle happens after DragMove returns.
                if (e.ClickCount == 2)
                {
                    switch (WindowState)
                    {
                        case WindowState.Normal:
                            SystemCommands.MaximizeWindow(this);
                            // Pins the maximized window to the top-left corner of the screen.
                            this.Top = 0.0;
                            this.Left = 0.0;
                            btnRes.Visibility = Visibility.Visible;
                            btnMax.Visibility = Visibility.Hidden;
                            break;
                        case WindowState.Maximized:
                            SystemCommands.RestoreWindow(this);
                            btnRes.Visibility = Visibility.Hidden;
                            btnMax.Visibility = Visibility.Visible;
                            NormalSize(this);
                            break;
                    }
                        
                       
                }
            }
            catch (Exception ex)
            {
                Logger.Error(MethodInfo.GetCurrentMethod().Name , ex);
            }
        }
        #endregion

        #region 标题栏按钮
        //窗口按钮
        private void WinBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The clicked button's Name selects the action. Sources that are not buttons, or
                // names not listed below, do nothing.
                Button bt = e.Source as Button;
                if (bt == null)
                { return; }
                switch (bt.Name)
                {
                    case "btnMin":
                        SystemCommands.MinimizeWindow(this);
                        break;
                    case "btnMax":
                        SystemCommands.MaximizeWindow(this);
                        btnRes.Visibility = Visibility.Visible;
                        btnMax.Visibility = Visibility.Hidden;
                        break;
                    case "btnRes":
                        SystemCommands.RestoreWindow(this);
                        btnRes.Visibility = Visibility.Hidden;
                        btnMax.Visibility = Visibility.Visible;
                        NormalSize(this);
                        break;                   
                    case "btnClose":

                        // The window closes only on Yes. With result still null, Window_Closed
                        // then kills the process.
                        if (WinException.ShowMessage("确定退出？", "温馨提示", MessageBoxButton.YesNo, this, true, false) == MessageBoxResult.Yes)
                        {
                            SystemCommands.CloseWindow(this);
                        }

                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(MethodInfo.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// Kept between clicks so an existing user-center window can be reused.
        /// </summary>
        WinUserCenter winusercenter;       

        private void UserCenter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A new window is created when none exists or when Activate reports it could not
                // be activated; otherwise the cached one is activated.
                if (winusercenter == null || !winusercenter.Activate())
                {
                    winusercenter = new WinUserCenter();      
                }
                else
                {
                    winusercenter.Activate();
                }
                winusercenter.Topmost = true;
                winusercenter.Owner = this;
                // Modal with this window as owner, so this handler blocks until the user center
                // closes.
                winusercenter.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger.Error(MethodInfo.GetCurrentMethod().Name, ex);
            }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            tradeways.Popup.IsOpen = false;
        }


        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var listBox = sender as ListBox;

                if (listBox != null)
                {
                    int index = listBox.SelectedIndex;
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
                // The size cap is the work area plus 7 in each dimension, e.g. a 1920×1040 work
                // area gives 1927×1047.
                this.MaxWidth = WindowHelper.GetWorkSpace().Width + 7;
                this.MaxHeight = WindowHelper.GetWorkSpace().Height + 7;

                NormalSize(this);

                // Centers the window in the work area: with a width of 1920 and the normal width
                // of 1536, left = (1920−1536)/2 = 192.
                double left = (WindowHelper.GetWorkSpace().Width - this.Width) / 2.0;
                double top = (WindowHelper.GetWorkSpace().Height - this.Height) / 2.0;

                if (this.Top != top || this.Left != left)
                {
                    this.Top = top;
                    this.Left = left;
                }

                // The date is written once at load; the timer below refreshes only the time text.
                text_date.Text = DateTime.Now.ToString("yyyy-MM-dd");
                showTimer = new DispatcherTimer();
                // Ticking every 750 ms, faster than once a second, keeps the seconds display from
                // skipping a value.
                showTimer.Interval = TimeSpan.FromMilliseconds(750);
                showTimer.Tick += (obj,ex)=>
                {
                    text_Time.Text = DateTime.Now.ToString("HH:mm:ss");
                };
                showTimer.Start();

                // The null check covers the case where nobody has subscribed.
                if (OnFormLoaded != null)
                {
                    OnFormLoaded();
                }

            }
            catch (Exception ex)
            {
                Logger.Error(MethodInfo.GetCurrentMethod().Name, ex);
            }
        }

        private void NormalSize(Window win)
        {
            // Normal size is 80% of the work-area width and 70% of its height. Window_Loaded,
            // drag-restore, double-click restore and btnRes all reuse it.
            win.Width = WindowHelper.GetWorkSpace().Width * 0.8;
            win.Height = WindowHelper.GetWorkSpace().Height * 0.7;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            showTimer.Stop();
            // A set result means closing came from single login. The view models are cleaned up
            // and reset before a new login window opens in the same process. Otherwise the process
            // is terminated at once.
            if (result != null)
            {
                ViewModelLocator.Cleanup();
                ViewModelLocator.Reset();
                new WinLogin().Show();
            }                 
            else
                Process.GetCurrentProcess().Kill();
        }
        #endregion

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {

        }




        /// <summary>
        /// Created and started in Window_Loaded and stopped in Window_Closed; its tick updates
        /// text_Time.
        /// </summary>
        private DispatcherTimer showTimer;


        private void MenuItem_Click_GW(object sender, RoutedEventArgs e)
        {
            // Passes the fixed key "GW" to ConfigHelper.GetURL. MenuItem_Click_News does the same
            // with "News".
            ConfigHelper.GetURL("GW");
        }

        private void Window_Activated(object sender, EventArgs e)
        {
          
        }

        private void MenuItem_Click_News(object sender, RoutedEventArgs e)
        {
            ConfigHelper.GetURL("News");
        }

        private void focusline_Click(object sender, RoutedEventArgs e)
        {
            // Passes a default Point, which is (0,0), to the chart's focus-line routine.
            candleChart.UserControl_FocusLine(new Point());
        }
    }
}
