/*
 * Handles the deposit and withdrawal buttons of the user centre. Each button checks the amount
 * typed, then asks the user view model for a deposit or withdrawal URL on a background task. It
 * then returns to the UI thread to open that URL or to show a failure message. Withdrawal also
 * checks the amount against the limit shown in runOutMoney and needs the password, which is sent
 * with the request. Errors thrown while checking the input are logged rather than shown.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Torvavan.ViewModel;
using System.Diagnostics;
using System.Reflection;
using Torvavan.Common;

namespace ObtaRio.UserUC.PgUserCenter
{
    /// <summary>
    /// PgFundInAndOut.xaml 的交互逻辑
    /// </summary>
    public partial class PgFundInAndOut : Page
    {
        public PgFundInAndOut()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //点击时生成URL
                double iMoney = 0;
                // Rejects text that does not parse as a number and any amount of zero or less, so
                // QueryPayUrl only receives positive amounts; for example "abc" and "-5" both stop
                // here with the same message.
                if (!double.TryParse(txtInMoney.Text, out iMoney) || iMoney <= 0)
                {
                    WinException.ShowMessage("请输入正确的金额!", "温馨提示", MessageBoxButton.OK, null, true, false);
                    return;
                }
                Task.Factory.StartNew(() =>
                    {
                        // Runs off the UI thread so the URL request does not block the page. The
                        // amount is formatted again from the parsed double rather than taken from
                        // the typed text, so "100.50" is sent without its trailing zero.
                        string URL = ViewModelLocator.Instance.UserVM.QueryPayUrl(iMoney.ToString());
                        // Dispatcher.Invoke brings the result back to the UI thread, where the
                        // message box has to be shown.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            // A null or empty URL counts as a failed request.
                            if (!string.IsNullOrEmpty(URL))
                            {
                                Process.Start(new ProcessStartInfo(URL));
                            }
                            else
                            {
                                WinException.ShowMessage("生成入金链接失败，请稍后再试!", "温馨提示", MessageBoxButton.OK, null, true, false);
                            }
                        }));
                    });
            }
            catch (Exception ex)
            {
                Logger.Error(MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {

                string outMoney = txtOutMoney.Text;
                double iMoney = 0;
                if (!double.TryParse(outMoney,out iMoney))
                {
                    WinException.ShowMessage("请输入正确的金额!", "温馨提示", MessageBoxButton.OK, null, true, false);
                    return;
                }
                // Zero passes the parse check but ends the click silently, without any message.
                if (iMoney==0)
                {
                    return;
                }
                // The withdrawal limit is read back from the page's display text with the currency
                // sign removed. For example "¥500" gives 500, so an input of 600, or of -1, is
                // reported as over the limit.
                string withMoney = runOutMoney.Text.Replace("¥", "");
                if (iMoney > Convert.ToDouble(withMoney) || iMoney < 0)
                {
                    WinException.ShowMessage("金额超出限制!", "温馨提示", MessageBoxButton.OK, null, true, false);
                    return;
                }
                string psw = txtPsw.Password;
                if (string.IsNullOrEmpty(psw))
                {
                    WinException.ShowMessage("请输入正确的密码!", "温馨提示", MessageBoxButton.OK, null, true, false);
                    return;
                }
                // The password box is cleared before the request starts; the captured psw local
                // still carries the value into the task.
                txtPsw.Password = "";
                Task.Factory.StartNew(() =>
                {
                    // Sends the amount as the raw typed text, unlike the deposit path, which sends
                    // the parsed number.
                    string URL = ViewModelLocator.Instance.UserVM.QueryWithdrawURL(psw, outMoney);
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        if (!string.IsNullOrEmpty(URL))
                        {
                            Process.Start(new ProcessStartInfo(URL));
                        }
                        else
                        {
                            WinException.ShowMessage("生成出金链接失败，请稍后再试!", "温馨提示", MessageBoxButton.OK, null, true, false);
                        }
                    }));
                });

            }
            catch (Exception ex)
            {
                Logger.Error(MethodBase.GetCurrentMethod().Name, ex);
            }
        }

      
    }
}
