/*
 * Login window that remembers the last account and the agreement choice in LoginCache.xml, next to
 * the executable. The constructor makes sure the file and its Account and IsAgreement nodes exist.
 * Window_Loaded reads those nodes back into the checkboxes. LoginBtn_Click checks the input,
 * subscribes to the user view model's login event and starts the login on a background task, but
 * only once the agreement box is ticked. It writes both nodes back afterwards. Uvm_OnLoginEvent
 * moves the result onto the UI thread, where it either opens MainWindow and closes this window or
 * shows the failure message.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Torvavan.ViewModel;
using Torvavan.Common;
using System.Reflection;
using System.IO;
using System.Windows.Input;
using Torvavan.TradeEngine.Model;
using System.Windows.Controls;
using System.Text.RegularExpressions;

namespace ObtaRio
{
    /// <summary>
    /// WinLogin.xaml 的交互逻辑
    /// </summary>
    public partial class WinLogin : Window
    {
        /// <summary>
        /// Static, so every instance shares it; each constructor sets it again before any read.
        /// </summary>
        static string filePath;

        public WinLogin()
        {
            filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LoginCache.xml");
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            try
            {
                //创建Xml文件和缓存节点
                XmlHelper.CreateXml(filePath);
                // The nodes start out empty, and Window_Loaded turns an empty value into an
                // unchecked box for both settings.
                if (!XmlHelper.IsExitXmlNode(filePath, "Account"))
                {
                    XmlHelper.AddXmlNode(filePath, "Account", string.Empty);
                }
                if (!XmlHelper.IsExitXmlNode(filePath, "IsAgreement"))
                {
                    XmlHelper.AddXmlNode(filePath, "IsAgreement", string.Empty);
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
                username.Text = XmlHelper.ReadXmlNodeValue(filePath, "Account");
                string isAgreement = XmlHelper.ReadXmlNodeValue(filePath, "IsAgreement");
                // There is no separate remember flag: the box is ticked exactly when a saved
                // account exists.
                if (!string.IsNullOrEmpty(username.Text))
                {
                    isRecord.IsChecked = true;
                }
                else
                {
                    isRecord.IsChecked = false;
                }
                bool isagree;
                // TryParse accepts "True" or "False" in any case; the empty initial value, or the
                // empty string saved from a null IsChecked, fails and leaves the box unchecked.
                if (bool.TryParse(isAgreement, out isagree))
                {
                    this.isAgreement.IsChecked = isagree;
                }
                else
                {
                    this.isAgreement.IsChecked = false;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(MethodInfo.GetCurrentMethod().Name, ex);
            }
        }
        /// <summary>
        /// 窗体拖动事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, hence the guard.
            if (e.ButtonState == MouseButtonState.Pressed)
                DragMove();
        }

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoginBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(username.Text) || string.IsNullOrEmpty(psw.Password))
                {
                    WinException.ShowMessage("账号或者密码不能为空!", "温馨提示", MessageBoxButton.OK);
                    return;
                }
                // The account must be 11 digits: a 1, then 3, 5 or 8, then nine more digits. For
                // example, 15000000000 passes, and 12000000000 or a 10-digit number is rejected.
                if (!Regex.IsMatch(username.Text, @"^1[358]\d{9}$"))
                {
                    WinException.ShowMessage("请正确输入手机号!", "温馨提示", MessageBoxButton.OK);
                    return;
                }

                var uvm = ViewModelLocator.Instance.UserVM;
                // Removing the handler before adding it keeps it attached only once, however many
                // times the button is clicked.
                uvm.OnLoginEvent -= Uvm_OnLoginEvent;
                uvm.OnLoginEvent += Uvm_OnLoginEvent;
                if (isAgreement.IsChecked == true)
                {
                    // The values are copied out on the UI thread because the controls can't be
                    // read from the background task.
                    string loginName = username.Text;
                    string password = psw.Password;
                    loadingWait.Start();
                    Task.Factory.StartNew(() =>
                    {
                        uvm.Login(loginName, password);
                    });
                }
                else
                {
                    // Answering Yes only ticks the box; the login itself starts on the next click.
                    if (WinException.ShowMessage("您必须同意《我们的条款》才能登录交易，您确定同意吗？", "阅读确认", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        isAgreement.IsChecked = true;
                    }
                    else
                    {
                        isAgreement.IsChecked = false;
                    }
                }

                // Both nodes are written after every click that passes validation, even when no
                // login was started; the last argument is true when the remember box is not
                // ticked.
                XmlHelper.ChangedXml(filePath, "Account", username.Text, isRecord.IsChecked != true);
                XmlHelper.ChangedXml(filePath, "IsAgreement", isAgreement.IsChecked.ToString(), isRecord.IsChecked != true);
            }
            catch (Exception ex)
            {
                Logger.Error(MethodInfo.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// May be raised off the UI thread, so every UI change goes through Dispatcher.Invoke.
        /// </summary>
        private void Uvm_OnLoginEvent(ServiceResult<user> result)
        {
            try
            {
                Task.Factory.StartNew(() =>
                {
                    // A null result falls through to the failure branch, which shows a generic
                    // message.
                    if (result != null && result.Success)
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            MainWindow winshow = new MainWindow();
                            winshow.Show();
                            loadingWait.Stop();
                            this.Close();
                        }));
                        return;
                    }

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        loadingWait.Stop();
                        WinException.ShowMessage(result != null ? result.Msg : "登录失败，请重新登录！", "登录失败");
                    }));
                });
            }
            catch (Exception ex)
            {
                Logger.Error(MethodInfo.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// 关闭窗体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
            // Kill ends the process at once, so the normal application shutdown does not run.
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// 协议条款
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WinAgreement winag = new WinAgreement();
                winag.Show();
                // Both radio buttons feed the same handler: agree on Click and disagree on
                // Checked. The handlers are never removed.
                winag.agree.Click += Agree_Checked;
                winag.disagree.Checked += Agree_Checked;
            }
            catch (Exception ex)
            {
                Logger.Error(MethodInfo.GetCurrentMethod().Name, ex);
            }

        }
        private void Agree_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The RadioButton is found through e.Source; one named agree copies its own state,
                // and any other one clears the box.
                var o = e.Source as RadioButton;
                if (o != null)
                {
                    if (o.Name == "agree")
                    {
                        this.isAgreement.IsChecked = o.IsChecked;
                    }
                    else
                    {
                        this.isAgreement.IsChecked = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(MethodInfo.GetCurrentMethod().Name, ex);
            }
        }
        private void isRecord_Checked(object sender, RoutedEventArgs e)
        {
            XmlHelper.ChangedXml(filePath, "Account", username.Text, isRecord.IsChecked != true);
        }

        /// <summary>
        /// 免责声明
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void isAgreement_Click(object sender, RoutedEventArgs e)
        {
            XmlHelper.ChangedXml(filePath, "IsAgreement", isAgreement.IsChecked.ToString(), isRecord.IsChecked != true);
        }

        /// <summary>
        /// 注册
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RegistBtn_Click(object sender, RoutedEventArgs e)
        {
            ConfigHelper.GetURL("RG");
        }


        private void psw_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Passing nulls is fine because LoginBtn_Click never reads its sender or event
                // arguments.
                LoginBtn_Click(null, null);
            }
        }

        private void ForgetPWD_Click(object sender, RoutedEventArgs e)
        {
            // 官网链接
            ConfigHelper.GetURL("FP");
        }
    }
}
