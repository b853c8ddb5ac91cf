/*
 * Logs in, then keeps the session alive with a heartbeat every five seconds that refreshes the
 * balance; a failed heartbeat stops the timer and raises OnSingleLogin. Every call after login
 * sends User.token, so a successful Login must come first.
 */
using System;
using System.Reflection;
using System.Threading;
using Torvavan.Common;
using Torvavan.Common.Scms.WCFScmsSerivce;
using Torvavan.Model;
using Torvavan.TradeEngine.Model;

namespace Torvavan.ViewModel
{
    /// <summary>
    /// 登录、心跳、资金账户和出入金链接
    /// </summary>
    public class UserViewModel : ViewModelBase
    {
        /// <summary>
        /// 心跳间隔（毫秒）
        /// </summary>
        private const int HeartbeatInterval = 5000;

        private Timer heartbeatTimer;

        private user user;
        public user User
        {
            get { return user; }
            set { Set(ref user, value); }
        }

        private account userAccount;
        public account UserAccount
        {
            get { return userAccount; }
            set { Set(ref userAccount, value); }
        }

        public event Action<ServiceResult<user>> OnLoginEvent;

        /// <summary>
        /// 同一账号在别处登录
        /// </summary>
        public event EventHandler OnSingleLogin;

        /// <summary>
        /// 登录；成功后取资金账户并开始心跳
        /// </summary>
        public void Login(string loginName, string password)
        {
            ServiceResult<user> result = null;
            try
            {
                result = ServiceClient.Call<user>("login", new { loginName, password });
                if (result.Success)
                {
                    User = result.Data;
                    // The first heartbeat runs at once so UserAccount is filled before
                    // OnLoginEvent fires; the timer then repeats every 5000 ms on a thread-pool
                    // thread.
                    Heartbeat();
                    heartbeatTimer = new Timer(o => Heartbeat(), null, HeartbeatInterval, HeartbeatInterval);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(MethodBase.GetCurrentMethod().Name, ex);
                // Handlers get null after any exception, even one thrown after the service
                // accepted the login.
                result = null;
            }
            OnLoginEvent?.Invoke(result);
        }

        /// <summary>
        /// 心跳：刷新资金账户；会话已被新的登录替换时停止并通知
        /// </summary>
        public void Heartbeat()
        {
            try
            {
                // This runs on the timer thread as well as from PlaceOrder and QueryWithdrawURL,
                // so UserAccount may change off the UI thread.
                var result = ServiceClient.Call<account>("heartbeat", new { User.token });
                if (result.Success)
                {
                    UserAccount = result.Data;
                }
                else
                {
                    // Any reply with Success false, whatever its reason, ends the heartbeat before
                    // subscribers hear of it; the event args carry a JsonMsg holding the server's
                    // Msg.
                    Stop();
                    OnSingleLogin?.Invoke(this, new ServiceFeedBackEventArgs { FeedBack = new JsonMsg { Msg = result.Msg } });
                }
            }
            catch (Exception ex)
            {
                Logger.Error(MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// 停止心跳
        /// </summary>
        public void Stop()
        {
            heartbeatTimer?.Dispose();
            heartbeatTimer = null;
        }

        /// <summary>
        /// 入金链接，失败时为空
        /// </summary>
        public string QueryPayUrl(string money)
        {
            return QueryUrl("payurl", null, money);
        }

        /// <summary>
        /// 出金链接，密码错误或余额不足时为空
        /// </summary>
        public string QueryWithdrawURL(string psw, string money)
        {
            string url = QueryUrl("withdrawurl", psw, money);
            // Refreshes the balance after a withdraw request, whether or not a URL came back.
            Heartbeat();
            return url;
        }

        private string QueryUrl(string name, string password, string money)
        {
            // Null from a failed call becomes an empty string, so callers test for empty;
            // QueryPayUrl sends a null password.
            return ServiceClient.CallData<string>(name, new { User.token, password, money }) ?? string.Empty;
        }
    }
}
