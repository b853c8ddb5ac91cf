/*
 * Drives ordering through the symbol, trade-method and user-centre view models in the order the
 * trading screens do. The sequence is: load symbols, pick one, load its option groups for the
 * user's type, pick the first group, set the stake and place the order. The tests check /order's
 * outcomes (the debit, the min/max range, a short balance), the option groups per symbol and user
 * type, and quote polling.
 */
using System.Linq;
using Torvavan.Models;
using Torvavan.TradeEngine.Model;
using Xunit;

namespace Torvavan.Tests
{
    /// <summary>
    /// Through the view models as TradeUC and WinOrderTrade drive them.
    /// </summary>
    public class TradeTests : ServerTests
    {
        public TradeTests(ServerFixture server) : base(server) { }

        /// <summary>
        /// symbolIndex indexes the list the server returns ordered by symbolID. The result is
        /// caught from OnOrderDefeatEvent, which the first test expects to fire for a successful
        /// order too.
        /// </summary>
        private static ServiceResult<string> Order(int symbolIndex, int stake, int position)
        {
            var symbolVM = Vm.SymbolVM;
            symbolVM.QuerySymbols();
            symbolVM.SelectedSymbol = symbolVM.Symbols[symbolIndex];
            // The server filters groups by symbol and user type, so a user must be logged in
            // before this runs.
            symbolVM.QueryRiskGroupInc(symbolVM.SelectedSymbol.symbolID.ToString(), Vm.UserVM.User.type.ToString());
            symbolVM.SelectedRiskGroupInc = symbolVM.RiskGroupIncs[0];
            Vm.TradeMethodVM.TradeMoney = stake;
            ServiceResult<string> raised = null;
            Vm.UserCenterVM.OnOrderDefeatEvent += r => raised = r;
            Vm.UserCenterVM.PlaceOrder(position);
            return raised;
        }

        [Fact]
        public void OrderSucceedsAndLowersTheBalance()
        {
            Login(Customer);
            var result = Order(0, 300, -1);

            Assert.True(result.Success, result.Msg);
            // Debit's UPDATE subtracts the stake only while the balance covers it: 5000 − 300 =
            // 4700.
            Assert.Equal(4700m, Vm.UserVM.UserAccount.balance);
            // Position −1 is expected back as "put", and the first group of the first symbol as
            // option type "60".
            Vm.UserCenterVM.QueryOrderByHistory(1, 20, $"where userid = {Vm.UserID} and status = 'open'", "desc");
            var order = Vm.UserCenterVM.OrderList[0];
            Assert.Equal(("黄金", "60", "put", 300m), (order.cnName, order.type, order.position, order.money));
        }

        [Fact]
        public void StakeOverTheBalanceOrUnderTheMinimumIsRefused()
        {
            Login(Loner);

            // 2000 is inside the 100–5000 range, so the range check passes. It then reaches Debit,
            // whose balance >= 2000 test fails against 1000.
            var overBalance = Order(0, 2000, 1);
            Assert.False(overBalance.Success);
            Assert.Equal("余额不足", overBalance.Msg);

            // 50 is below the minimum of 100, so the range check fails before Debit runs, and the
            // balance stays 1000.
            var underMinimum = Order(0, 50, 1);
            Assert.False(underMinimum.Success);
            Assert.Equal("下单金额须在100到5000之间", underMinimum.Msg);
            Assert.Equal(1000m, Vm.UserVM.UserAccount.balance);
        }

        [Fact]
        public void OptionGroupsFollowTheProductAndTheUserType()
        {
            var symbolVM = Vm.SymbolVM;
            symbolVM.QueryRiskGroupInc("1", "0");
            Assert.Equal(new[] { "60", "300" }, symbolVM.RiskGroupIncs.Select(g => g.optionType));
            symbolVM.QueryRiskGroupInc("2", "0");
            Assert.Equal((50m, 3000m), (symbolVM.RiskGroupIncs.Single().minPos, symbolVM.RiskGroupIncs.Single().maxPos));
            // User type 1 gets a different group list, here with a higher maximum than the type 0
            // groups.
            var agentGroup = symbolVM.GetRiskGroupInc("1", "1").Single();
            Assert.Equal(("60", 20000m), (agentGroup.optionType, agentGroup.maxPos));
        }

        [Fact]
        public void QuotesArePolledAfterLoginAndTheSelectedQuoteFollows()
        {
            var quotationVM = Vm.QuotationVM;
            Login(Customer);
            // Stopping the poll leaves the explicit QueryQuotations call as the only price change.
            quotationVM.Stop();
            var first = quotationVM.Quotations[0];
            // The selection is a separate copy, not the list item, so the last assert checks that
            // the view model carries the new price into it.
            quotationVM.SelectedQuotation = new QuotationModel { StockCode = first.StockCode, StockName = first.StockName, CurrentPrice = first.CurrentPrice };

            // Each /quotations call moves every price by 0.02% to 0.1% before reading the prices,
            // so the refreshed price is expected to differ.
            quotationVM.QueryQuotations();

            Assert.NotEqual(first.CurrentPrice, quotationVM.Quotations[0].CurrentPrice);
            Assert.Equal("黄金", quotationVM.SelectedQuotation.StockName);
            Assert.Equal(quotationVM.Quotations[0].CurrentPrice, quotationVM.SelectedQuotation.CurrentPrice);
        }
    }
}
