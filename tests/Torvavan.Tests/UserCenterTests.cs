/*
 * Runs the user-centre queries with WHERE text built as the pages build it. The /orders, /flows
 * and /customers handlers paste that text into SQL, sort it, apply LIMIT and return the rows with
 * a page count. The tests check the agent's own orders by filter and by page, the customers'
 * orders and flows, customer search, and the deposit and withdrawal round trips.
 */
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Torvavan.Common;
using Xunit;

namespace Torvavan.Tests
{
    /// <summary>
    /// WHERE text is built as the pages' GetSql methods build it.
    /// </summary>
    public class UserCenterTests : ServerTests
    {
        public UserCenterTests(ServerFixture server) : base(server) { }

        /// <summary>
        /// The filter is appended after the userid condition, so it must begin with " and ".
        /// </summary>
        private static int OrderCount(string filter)
        {
            Vm.UserCenterVM.QueryOrderByHistory(1, 20, string.Format("where userid = {0}{1}", Vm.UserID, filter), "desc");
            return Vm.UserCenterVM.OrderList.Count;
        }

        [Fact]
        public void MyOrdersByEachFilterAndByPage()
        {
            Login(Agent);
            Assert.Equal(2, OrderCount(" and symbolid = 1"));
            Assert.Equal(1, OrderCount(" and type = '120'"));
            // TabelConver turns the numeric position and status codes into the text the order view
            // is filtered on.
            Assert.Equal(1, OrderCount(string.Format(" and position = '{0}'", TabelConver.ConvertPosition(-1))));
            Assert.Equal(1, OrderCount(string.Format(" and status = '{0}'", TabelConver.ConvertOrderStatus(0))));
            Assert.Equal(2, OrderCount(" and openTime between '2026-11-01' and '2026-11-15 23:59:59'"));

            var vm = Vm.UserCenterVM;
            // With a page size of 2, a page count of 2 and a single row on page 2, the count must
            // be 3: pageCount = (3 + 2 − 1) / 2 = 2. Page 2 skips (2 − 1) × 2 = 2 rows. Rows come
            // newest first by openTime, so the open order leads.
            vm.QueryOrderByHistory(1, 2, "where userid = 1", "desc");
            Assert.Equal((2, 2), (vm.OrderList.Count, vm.OrderPageCount));
            Assert.Equal("open", vm.OrderList[0].status);
            vm.QueryOrderByHistory(2, 2, "where userid = 1", "desc");
            Assert.Equal("win", vm.OrderList.Single().status);
        }

        [Fact]
        public void AgentSeesItsCustomersOrdersAndNotItsOwn()
        {
            Login(Agent);
            var vm = Vm.UserCenterVM;
            // directAgentID selects the agent's customers, and userid != own drops the agent's own
            // orders. The IDs are sorted here because the server orders by openTime.
            vm.QueryMyCustomerOrderByHistory(1, 20, string.Format("where directAgentID = {0} and userid != {0}", Vm.UserID), "desc");
            Assert.Equal(new[] { 2, 2, 3 }, vm.MyCustomerOrderList.Select(o => o.userID).OrderBy(id => id));
            Assert.Equal(1, vm.MyCustomerOrderPageCount);
        }

        [Fact]
        public void FlowsByTypeAndDateAndMyCustomersFlows()
        {
            Login(Agent);
            var vm = Vm.UserCenterVM;
            // Type 2 is the flow type /withdrawurl passes to Debit; orders use 3 and MarkPaid
            // writes 1.
            vm.QueryCaptialFlow("where userid = 1 and type=2", 1, 20);
            Assert.Equal(600m, vm.CapitalFlowList.Single().money);
            // changeTime is stored as UNIX_TIMESTAMP(), so the bounds are converted with
            // unix_timestamp. The expected order follows the server's sort on changeTime.
            vm.QueryCaptialFlow("where userid = 1 and (changeTime >= unix_timestamp('2026-11-02') and changeTime <= unix_timestamp('2026-11-15 23:59:59'))", 1, 20);
            Assert.Equal(new[] { 200m, 100m }, vm.CapitalFlowList.Select(f => f.money));

            vm.QueryMyCustomerCaptialFlow("where directAgentID = 1 and userid != 1 and type=1", 1, 20);
            Assert.Equal(new[] { 3, 2 }, vm.MyCustomerCapitalFlowList.Select(f => f.userID));
            Assert.Equal(1, vm.MyCustomerCapitalFlowPageCount);
        }

        [Fact]
        public void MyCustomersByNamePhoneTypeAndRegistration()
        {
            Login(Agent);
            var vm = Vm.UserCenterVM;
            string mine = "where directagentid = 1 and userid != 1";
            // Joins the login names in the order /customers returns them, which is sorted on
            // regtime.
            string Found(string filter)
            {
                vm.QueryMyCustomer(mine + filter, 1, 20);
                return string.Join(",", vm.MyCustomerList.Select(u => u.loginName));
            }

            Assert.Equal(SubAgent + "," + Customer, Found(""));
            Assert.Equal(Customer, Found(" and loginname='13800000002'"));
            Assert.Equal(SubAgent, Found(" and mobile='15800000003'"));
            Assert.Equal(Customer, Found(" and usertype=0"));
            Assert.Equal(SubAgent, Found(" and regtime between '2026-05-01' and '2026-06-20 23:59:59'"));
        }

        [Fact]
        public async Task DepositIsUnpaidUntilThePaymentServiceConfirmsIt()
        {
            Login(Customer);
            // /payurl inserts an unpaid deposit row and returns the base URL plus "pay/" and its
            // ID. The regex checks that form and captures the ID.
            string url = Vm.UserVM.QueryPayUrl("150.5");
            var match = Regex.Match(url, @"^" + Regex.Escape(Server.BaseUrl) + @"pay/(\d+)$");
            Assert.True(match.Success, url);
            using var http = new HttpClient();
            Assert.Contains("未支付", await http.GetStringAsync(url));
            // The balance is re-read to show that an unpaid deposit leaves it unchanged.
            Vm.UserVM.Heartbeat();
            Assert.Equal(5000m, Vm.UserVM.UserAccount.balance);

            // MarkPaid credits the balance only while paid is 0. It writes the type 1 flow row
            // only when that update hit a row, so 5000 + 150.5 = 5150.5.
            TradeServer.Program.MarkPaid(ServerFixture.Db, int.Parse(match.Groups[1].Value));

            Vm.UserVM.Heartbeat();
            Assert.Equal(5150.5m, Vm.UserVM.UserAccount.balance);
            Assert.Contains("已支付", await http.GetStringAsync(url));
            Vm.UserCenterVM.QueryCaptialFlow("where userid = 2 and type=1", 1, 20);
            Assert.Equal(150.5m, Vm.UserCenterVM.CapitalFlowList[0].money);
        }

        [Fact]
        public void WithdrawalChecksPasswordAndBalance()
        {
            Login(Customer);
            // A wrong password fails before any debit, and 5000.01 fails Debit's balance >= amount
            // test; both are expected to give an empty URL and leave 5000.
            Assert.Equal("", Vm.UserVM.QueryWithdrawURL("654321", "100"));
            Assert.Equal("", Vm.UserVM.QueryWithdrawURL("123456", "5000.01"));
            Assert.Equal(5000m, Vm.UserVM.UserAccount.balance);

            // A valid withdrawal debits at once and returns a withdraw/{id} URL; the balance is
            // expected to drop without a heartbeat.
            Assert.StartsWith(Server.BaseUrl + "withdraw/", Vm.UserVM.QueryWithdrawURL("123456", "100"));
            Assert.Equal(4900m, Vm.UserVM.UserAccount.balance);
        }
    }
}
