/*
 * Runs two separate order-history searches: the user's own orders, and the orders of customers
 * whose direct agent is the user. Each search has its own filter controls, cached WHERE clause,
 * 1-based page counter, page-count text and paging buttons, and the paging buttons reuse the
 * cached clause. The search buttons clear the cache so GetSql or GetSql_customer rebuilds it from
 * the current filters. On load both symbol combos get the symbol list headed by an "all" entry,
 * and picking a symbol fills the matching risk-group combo. Queries go to the UserCenterViewModel
 * in the DataContext, 20 rows per page, with "desc" as the sort argument.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Reflection;
using Torvavan.Common;
using Torvavan.ViewModel;
using Torvavan.TradeEngine.Model;
using Torvavan.Models;
using Torvavan.Models.DBModels;

namespace ObtaRio.UserUC.PgUserCenter
{
    /// <summary>
    /// PgOrderQuery.xaml 的交互逻辑
    /// </summary>
    public partial class PgOrderQuery : Page
    {
        /// <summary>
        /// Rows per page for both searches.
        /// </summary>
        public static int pageSize { get { return 20; } }
        public PgOrderQuery()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // 品种下拉框：全部（-100）加上各品种
                var symbolVM = ViewModelLocator.Instance.SymbolVM;
                // Symbols are fetched only if the view model has none yet; if the fetch leaves the
                // list null, each combo still gets the "all" entry on its own.
                if (symbolVM.Symbols == null)
                {
                    symbolVM.QuerySymbols();
                }
                // Each combo gets its own copy of the list, so inserting the "all" entry changes
                // neither SymbolVM.Symbols nor the other combo's list.
                foreach (var cb in new[] { cbSymbol, cbSymbol_Customer })
                {
                    var items = new List<symbols>(symbolVM.Symbols ?? new List<symbols>());
                    // symbolID -100 is the value that GetSql and GetSql_customer read as no symbol
                    // filter.
                    items.Insert(0, new symbols { symbolID = -100, cnName = "全部" });
                    cb.ItemsSource = items;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// Page and cached WHERE clause of the own-orders search; an empty clause makes GetSql
        /// rebuild it.
        /// </summary>
        int page = 1;
        string SqlWhere = string.Empty;
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Starts a fresh own-orders search from page 1 using the filters as they are now.
            SqlWhere = "";
            page = 1;
            Search(page);
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Total pages come from runPageCount; empty text counts as zero and blocks all paging.
            int allPage = string.IsNullOrEmpty(runPageCount.Text) ? 0 : int.Parse(runPageCount.Text);
            if (allPage == 0 || page == 1)
            {
                return;
            }
            page = 1;
            Search(page);
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            int allPage = string.IsNullOrEmpty(runPageCount.Text) ? 0 : int.Parse(runPageCount.Text);
            if (allPage == 0 || page == 1)
            {
                return;
            }
            page--;
            Search(page);
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            int allPage = string.IsNullOrEmpty(runPageCount.Text) ? 0 : int.Parse(runPageCount.Text);
            // Next stops at the last page; for example, with 3 pages and page 3 showing, nothing
            // happens.
            if (allPage == 0 || page == allPage)
            {
                return;
            }

            page++;
            Search(page);
        }

        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            int allPage = string.IsNullOrEmpty(runPageCount.Text) ? 0 : int.Parse(runPageCount.Text);
            if (allPage == 0 || page == allPage)
            {
                return;
            }
            page = allPage;
            Search(page);
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Shared by both symbol combos. As in Search, the task only posts the work back to
                // the UI thread, where the selected symbol is read.
                Task.Factory.StartNew(() =>
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                           //处理品种 档位
                            ComboBox cb = sender as ComboBox;
                            symbols symbol = (symbols)cb.SelectedItem;
                            // Risk groups depend on the chosen symbol and the logged-in user's
                            // type, both passed as strings. A null result becomes an empty list so
                            // the "all" entry can still be added.
                            List<risk_group_inc> riskGroups = ViewModelLocator.Instance.SymbolVM.GetRiskGroupInc(symbol.symbolID.ToString(), ViewModelLocator.Instance.UserVM.User.type.ToString());
                            if (riskGroups==null)
                            {
                                riskGroups = new List<risk_group_inc>();
                            }
                            // riskGroupIncID -100 with optionType "-100" is the "all" entry, which
                            // the -100 checks in both GetSql methods test for.
                            riskGroups.Insert(0, new risk_group_inc { riskGroupIncID = -100, optionType = "-100" });
                            // The sender's Name decides which type combo is refilled: cbSymbol
                            // feeds the own-orders filter, and any other sender feeds the customer
                            // filter.
                            if (cb.Name == "cbSymbol")
                            {
                                cbSymbolType.ItemsSource = riskGroups;
                            }
                            else {
                                cbSymbolType_Customer.ItemsSource = riskGroups;
                            }
                        }));
                    });
            }
            catch (Exception ex)
            {
                Logger.Error(MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        private void Search(int page)
        {
            try
            {
                Task.Factory.StartNew(() =>
                {
                    // Posting back to the UI thread lets GetSql read the controls; the query runs
                    // only when the DataContext is a UserCenterViewModel.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        string sqlWhere = GetSql();
                        if (this.DataContext is UserCenterViewModel vm)
                        {
                            vm.QueryOrderByHistory(page, pageSize, sqlWhere, "desc");
                        }
                    }));
                });
            }
            catch (Exception ex)
            {
                Logger.Error(MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        private string GetSql()
        {
            if (string.IsNullOrEmpty(SqlWhere))
            {
                int symbol = Convert.ToInt32(cbSymbol.SelectedValue);
                // The type filter is read as a string, compared with "-100" and quoted in the
                // clause. The customer version converts it to int and leaves it unquoted.
                string symbolType = Convert.ToString(cbSymbolType.SelectedValue);
                int position = Convert.ToInt32(cbPosition.SelectedValue);
                int profit = Convert.ToInt32(cbProfit.SelectedValue);
                string startTime = dpStartTime.SelectedDate.HasValue ? dpStartTime.SelectedDate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) : "";
                // A start date counts from its midnight and an end date up to 23:59:59, so both
                // chosen days fall inside the openTime range.
                string endTime = dpEndTime.SelectedDate.HasValue ? dpEndTime.SelectedDate.Value.ToString("yyyy-MM-dd 23:59:59", System.Globalization.CultureInfo.InvariantCulture) : "";
                // Own orders only. For example, UserID 42 with symbol 3, every other combo at -100
                // and no dates gives: where userid = 42 and symbolid = 3.
                SqlWhere = string.Format("where userid = {0}", ViewModelLocator.Instance.UserID);
                if (symbol != -100)
                {
                  SqlWhere = string.Format("{0} and symbolid = {1}", SqlWhere, symbol);
                }
                if (symbolType != "-100")
                {
                    SqlWhere = string.Format("{0} and type = '{1}'", SqlWhere, symbolType);
                }
                if (position != -100)
                {
                    // Position and status combo values are converted by TabelConver before being
                    // written as quoted text.
                    SqlWhere = string.Format("{0} and position = '{1}'", SqlWhere, TabelConver.ConvertPosition(position));
                }
                if (profit != -100)
                {
                    SqlWhere = string.Format("{0} and status = '{1}'", SqlWhere, TabelConver.ConvertOrderStatus(profit));
                }
                if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
                {
                    SqlWhere = string.Format("{0} and openTime between '{1}' and '{2}'", SqlWhere, startTime, endTime);
                }
                else if (!string.IsNullOrEmpty(startTime))
                {
                    SqlWhere = string.Format("{0} and openTime>='{1}'", SqlWhere, startTime);
                }
                else if (!string.IsNullOrEmpty(endTime))
                {
                    SqlWhere = string.Format("{0} and openTime<='{1}'", SqlWhere, endTime);
                }
            }
            return SqlWhere;
        }

        private void DataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            DataGridHelper.SetColumnsWidth(sender);
        }

        private void DataGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            DataGridHelper.SetColumnsWidth(sender);
        }

        private void Search_customer(int page)
        {
            try
            {
                Task.Factory.StartNew(() =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Uses the customer clause cache, which is separate from SqlWhere, so each
                        // search keeps its own filters.
                        string sqlWhere = GetSql_customer();
                        if (this.DataContext is UserCenterViewModel vm)
                        {
                            vm.QueryMyCustomerOrderByHistory(page, pageSize, sqlWhere, "desc");
                        }
                    }));
                });
            }
            catch (Exception ex)
            {
                Logger.Error(MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        private string GetSql_customer()
        {
            if (string.IsNullOrEmpty(SqlWhere_customer))
            {
                int symbol = Convert.ToInt32(cbSymbol_Customer.SelectedValue);
                // The customer type filter is converted to int, so its -100 check and the unquoted
                // value follow the numeric form.
                int symbolType = Convert.ToInt32( cbSymbolType_Customer.SelectedValue);
                int position = Convert.ToInt32(cbPosition_Customer.SelectedValue);
                int profit = Convert.ToInt32(cbProfit_Customer.SelectedValue);
                string startTime = dpStartTime_Customer.SelectedDate.HasValue ? dpStartTime_Customer.SelectedDate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) : "";
                string endTime = dpEndTime_Customer.SelectedDate.HasValue ? dpEndTime_Customer.SelectedDate.Value.ToString("yyyy-MM-dd 23:59:59", System.Globalization.CultureInfo.InvariantCulture) : "";
                // Matches orders of users whose direct agent is the current user and leaves out
                // the user's own orders.
                SqlWhere_customer = string.Format("where directAgentID = {0} and userid != {0}", ViewModelLocator.Instance.UserID);
                if (symbol != -100)
                {
                    SqlWhere_customer = string.Format("{0} and symbolid = {1}", SqlWhere_customer, symbol);
                }
                if (symbolType != -100)
                {
                    SqlWhere_customer = string.Format("{0} and type = {1}", SqlWhere_customer, symbolType);
                }
                if (position != -100)
                {
                    SqlWhere_customer = string.Format("{0} and position = '{1}'", SqlWhere_customer, TabelConver.ConvertPosition(position));
                }
                if (profit != -100)
                {
                    SqlWhere_customer = string.Format("{0} and status = '{1}'", SqlWhere_customer, TabelConver.ConvertOrderStatus(profit));
                }
                if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
                {
                    SqlWhere_customer = string.Format("{0} and openTime between '{1}' and '{2}'", SqlWhere_customer, startTime, endTime);
                }
                else if (!string.IsNullOrEmpty(startTime))
                {
                    SqlWhere_customer = string.Format("{0} and openTime>='{1}'", SqlWhere_customer, startTime);
                }
                else if (!string.IsNullOrEmpty(endTime))
                {
                    SqlWhere_customer = string.Format("{0} and openTime<='{1}'", SqlWhere_customer, endTime);
                }
            }
            return SqlWhere_customer;
        }

        /// <summary>
        /// Page and cached clause of the customer-orders search, kept apart from page and SqlWhere
        /// so the two searches page independently.
        /// </summary>
        int page_customer = 1;
        string SqlWhere_customer = string.Empty;
        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            // Starts a fresh customer-orders search from page 1 with the current customer filters.
            SqlWhere_customer = "";
            page_customer = 1;
            Search_customer(page_customer);
        }

        private void Button_Click_6(object sender, RoutedEventArgs e)
        {
            // Customer paging reads its own page count from runPageCount_Customer; empty text
            // counts as zero and blocks paging.
            int allPage = string.IsNullOrEmpty(runPageCount_Customer.Text) ? 0 : int.Parse(runPageCount_Customer.Text);
            if (allPage == 0 || page_customer == 1)
            {
                return;
            }
            page_customer = 1;
            Search_customer(page_customer);
        }

        private void Button_Click_7(object sender, RoutedEventArgs e)
        {
            int allPage = string.IsNullOrEmpty(runPageCount_Customer.Text) ? 0 : int.Parse(runPageCount_Customer.Text);
            if (allPage == 0 || page_customer == 1)
            {
                return;
            }
            page_customer--;
            Search_customer(page_customer);
        }

        private void Button_Click_8(object sender, RoutedEventArgs e)
        {
            int allPage = string.IsNullOrEmpty(runPageCount_Customer.Text) ? 0 : int.Parse(runPageCount_Customer.Text);
            // Next stops at the customer panel's last page, just as on the own-orders panel.
            if (allPage == 0 || page_customer == allPage)
            {
                return;
            }
            page_customer++;
            Search_customer(page_customer);
        }

        private void Button_Click_9(object sender, RoutedEventArgs e)
        {
            int allPage = string.IsNullOrEmpty(runPageCount_Customer.Text) ? 0 : int.Parse(runPageCount_Customer.Text);
            if (allPage == 0 || page_customer == allPage)
            {
                return;
            }
            page_customer = allPage;
            Search_customer(page_customer);
        }

        private void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Shared row numbering for both grids; a sender that is not a DataGrid is ignored.
            var dg = sender as DataGrid;
            if (dg==null)
            {
                return;
            }

            int count = 0;
            // Rows get a number only when the grid is bound to a List<view_orderlist>, and only
            // for indexes inside that list; other rows keep their header unchanged.
            if (dg.ItemsSource is List<view_orderlist> orders)
            {
                count = orders.Count;

                if (e.Row.GetIndex() < count)
                {
                    // Numbers are 1-based and restart on each page.
                    e.Row.Header = e.Row.GetIndex() + 1;
                }
            }
            
        }
    }
}
