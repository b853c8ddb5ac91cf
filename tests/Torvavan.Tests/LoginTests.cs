/*
 * Drives the user view model against the in-process trade server. A good login raises OnLoginEvent
 * and fills the user ID, type and balance. A wrong password or unknown account carries the /login
 * handler's message. A second login writes a new token over the first, so the first session's
 * heartbeat fails. LoginCacheTests separately exercises the XmlHelper file that keeps the
 * remembered account and the terms tick.
 */
using System.IO;
using Torvavan.Common;
using Torvavan.Common.Scms.WCFScmsSerivce;
using Torvavan.Model;
using Torvavan.TradeEngine.Model;
using Torvavan.ViewModel;
using Xunit;

namespace Torvavan.Tests
{
    public class LoginTests : ServerTests
    {
        public LoginTests(ServerFixture server) : base(server) { }

        [Fact]
        public void LoginFillsUserAndAccount()
        {
            // The asserts read raised right after Login returns, so they expect OnLoginEvent to
            // have fired by then; otherwise raised.Success throws on null.
            ServiceResult<user> raised = null;
            Vm.UserVM.OnLoginEvent += r => raised = r;
            Vm.UserVM.Login(Customer, "123456");

            Assert.True(raised.Success);
            Assert.Equal(2, Vm.UserID);
            Assert.Equal(0, Vm.UserVM.User.type);
            Assert.Equal(5000m, Vm.UserVM.UserAccount.balance);
        }

        [Fact]
        public void WrongPasswordAndUnknownAccountFailWithTheServersMessage()
        {
            ServiceResult<user> raised = null;
            Vm.UserVM.OnLoginEvent += r => raised = r;

            // The same handler is reused, so raised is overwritten on each call. A known name
            // whose SHA2 hash does not match gives the wrong-password message; an unknown name
            // finds no row and gives the no-account message.
            Vm.UserVM.Login(Customer, "654321");
            Assert.False(raised.Success);
            Assert.Equal("密码错误", raised.Msg);

            Vm.UserVM.Login("13900000009", "123456");
            Assert.False(raised.Success);
            Assert.Equal("账号不存在", raised.Msg);
            // The view models are fresh for each test and both logins failed, so User is expected
            // never to have been set.
            Assert.Null(Vm.UserVM.User);
        }

        [Fact]
        public void SecondLoginEndsTheFirstSession()
        {
            var first = Vm.UserVM;
            first.Login(Customer, "123456");
            ServiceFeedBackEventArgs raised = null;
            // Attached after the login, so only the heartbeats below can set raised.
            first.OnSingleLogin += (s, e) => raised = (ServiceFeedBackEventArgs)e;

            // The token from this login is still in the users table, so /heartbeat finds its row
            // and no event is expected.
            first.Heartbeat();
            Assert.Null(raised);

            // Reset makes Vm hand out new view models while first keeps its own token; the new
            // login's UPDATE replaces that token, so first's next heartbeat finds no row.
            ViewModelLocator.Reset();
            Login(Customer);
            first.Heartbeat();

            Assert.Equal("您的账号已在别处登录，请重新登录！", ((JsonMsg)raised.FeedBack).Msg);
            bool secondEnded = false;
            Vm.UserVM.OnSingleLogin += (s, e) => secondEnded = true;
            // The new view model holds the current token, so its heartbeat must not report a
            // second login.
            Vm.UserVM.Heartbeat();
            Assert.False(secondEnded);
        }
    }

    public class LoginCacheTests
    {
        [Fact]
        public void RememberedAccountAndTermsTickAreKeptAndCleared()
        {
            // A random file name keeps each run from reading an earlier run's cache.
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // As WinLogin's constructor prepares the cache
            XmlHelper.CreateXml(file);
            Assert.False(XmlHelper.IsExitXmlNode(file, "Account"));
            XmlHelper.AddXmlNode(file, "Account", string.Empty);
            XmlHelper.AddXmlNode(file, "IsAgreement", string.Empty);

            XmlHelper.ChangedXml(file, "Account", "13800000002", false);
            XmlHelper.ChangedXml(file, "IsAgreement", true.ToString(), false);
            // Called again on an existing file; the reads below expect the saved values to survive
            // it.
            XmlHelper.CreateXml(file);
            Assert.Equal("13800000002", XmlHelper.ReadXmlNodeValue(file, "Account"));
            Assert.Equal("True", XmlHelper.ReadXmlNodeValue(file, "IsAgreement"));

            // With the last argument true, the asserts expect the node to stay but its value to be
            // emptied.
            XmlHelper.ChangedXml(file, "Account", "13800000002", true);
            Assert.True(XmlHelper.IsExitXmlNode(file, "Account"));
            Assert.Equal(string.Empty, XmlHelper.ReadXmlNodeValue(file, "Account"));
            File.Delete(file);
        }
    }
}
