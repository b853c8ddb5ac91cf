/*
 * Shows paged capital-flow records in two lists: one for the current user and one for the
 * customers whose direct agent is that user. Each list keeps its own page number and its own
 * cached where-clause. The search buttons clear the cached clause and go to page 1, so GetSql or
 * GetSql_Customer rebuilds it from the current filter controls. The paging buttons reuse the
 * cached clause and change only the page number. Both Search paths post to the Dispatcher and hand
 * the clause, the page number and pageSize to the UserCenterViewModel found in DataContext. Grid
 * columns are resized on load and resize, and rows are numbered from 1.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Torvavan.ViewModel;
using Torvavan.Common;
using System.Reflection;

namespace ObtaRio.UserUC.PgUserCenter
{
    /// <summary>
    /// PgFundFlow.xaml 的交互逻辑
    /// </summary>
    public partial class PgFundFlow : Page
    {
        /// <summary>
        /// Fixed at 20 rows per page and passed to both the own-flow and customer-flow queries.
        /// </summary>
        public static int pageSize { get { return 20; } }

        /// <summary>
        /// The own-flow list uses page and SqlWhere; the customer list uses page_Customer and
        /// SqlWhere_Customer. An empty clause means it must be rebuilt from the filter controls on
        /// the next query.
        /// </summary>
        private int page = 1;
        private string SqlWhere = "";
        private int page_Customer = 1;
        private string SqlWhere_Customer = "";

        public PgFundFlow()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
           
        }

        /// <summary>
        /// 查询
        /// </summary>
        private void Search(int page)
        {
            try
            {
                // The task only posts back to the Dispatcher, so reading the filter controls and
                // calling the view model both happen on the UI thread. The page argument is
                // captured when Search is called.
                Task.Factory.StartNew(() =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        string strwhere = GetSql();
                        // If DataContext is not a UserCenterViewModel, the search silently does
                        // nothing.
                        if (this.DataContext is UserCenterViewModel vm)
                        {
                            vm.QueryCaptialFlow(strwhere, page, pageSize);
                        }

                    }));
                });
            }
            catch (Exception ex)
            {
                Logger.Error(MethodInfo.GetCurrentMethod().Name, ex);
            }
        }

        private string GetSql()
        {
            // The clause is built only when empty. Changing the filters has no effect until the
            // search button clears SqlWhere.
            if (string.IsNullOrEmpty(SqlWhere))
            {
                // Convert.ToInt32 of a null SelectedValue yields 0. The value -100 adds no type
                // condition; any other value adds type=value.
                int cbCapitalFlowType_Value = Convert.ToInt32(cbCapitalFlowType.SelectedValue);
                string dpStartTime_Value = dpStartTime.SelectedDate.HasValue ? dpStartTime.SelectedDate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) : "";
                // The end date is formatted with 23:59:59, so records from anywhere in the chosen
                // end day are included.
                string dpEndTime_Value = dpEndTime.SelectedDate.HasValue ? dpEndTime.SelectedDate.Value.ToString("yyyy-MM-dd 23:59:59", System.Globalization.CultureInfo.InvariantCulture) : "";

                SqlWhere = string.Format("where userid = {0}", ViewModelLocator.Instance.UserID);

                if (cbCapitalFlowType_Value != -100)
                {
                    SqlWhere = string.Format("{0} and type={1}", SqlWhere, cbCapitalFlowType_Value);
                }

                // With both dates, one parenthesized range is added; with one date, a single
                // bound; with none, no time condition. For example, type 3 plus both dates gives
                // "where userid = N and type=3 and (changeTime >= unix_timestamp('start') and
                // changeTime <= unix_timestamp('end 23:59:59'))".
                if (!string.IsNullOrEmpty(dpStartTime_Value) && !string.IsNullOrEmpty(dpEndTime_Value))
                {
                    SqlWhere = string.Format("{0} and (changeTime >= unix_timestamp('{1}') and changeTime <= unix_timestamp('{2}'))",
                                                         SqlWhere, dpStartTime_Value, dpEndTime_Value);
                }
                else
                {
                    if (!string.IsNullOrEmpty(dpStartTime_Value))
                    {
                        SqlWhere = string.Format("{0} and changeTime>=unix_timestamp('{1}')", SqlWhere, dpStartTime_Value);
                    }

                    if (!string.IsNullOrEmpty(dpEndTime_Value))
                    {
                        SqlWhere = string.Format("{0} and changeTime<=unix_timestamp('{1}')", SqlWhere, dpEndTime_Value);
                    }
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

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the cached clause makes GetSql read the current filter values, and the
            // results start again from page 1.
            SqlWhere = "";
            page = 1;
            Search(page);
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // The page count comes from the runPageCount text, and empty text counts as 0.
            // int.Parse throws FormatException on non-numeric text.
            int pagecount = string.IsNullOrEmpty(runPageCount.Text) ? 0 : int.Parse(runPageCount.Text);
            // Going to the first page does nothing when there are no pages or when page 1 is
            // already shown.
            if (pagecount == 0 || page == 1)
                return;
            else
            {
                page = 1;
                Search(page);
            }
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            int pagecount = string.IsNullOrEmpty(runPageCount.Text) ? 0 : int.Parse(runPageCount.Text);
            if (pagecount == 0 || page == 1)
                return;
            else
            {
                // Going to the previous page stops at 1: from page 3 the query asks for page 2,
                // and on page 1 it returns early.
                page--;
                Search(page);
            }
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            int pagecount = string.IsNullOrEmpty(runPageCount.Text) ? 0 : int.Parse(runPageCount.Text);
            // Going to the next page stops at the count: with 5 pages, page 3 becomes 4, and page
            // 5 returns without a query.
            if (pagecount == 0 || page == pagecount)
                return;
            else
            {
                page++;
                Search(page);
            }
        }

        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            int pagecount = string.IsNullOrEmpty(runPageCount.Text) ? 0 : int.Parse(runPageCount.Text);
            if (pagecount == 0 || page == pagecount)
                return;
            else
            {
                // Jumps straight to the last page unless it is already shown or there are no
                // pages.
                page = pagecount;
                Search(page);
            }
        }

        #region 我客户的资金流水
        private void Search_Customer(int page)
        {
            try
            {
                Task.Factory.StartNew(() =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        string strwhere = GetSql_Customer();
                        if (this.DataContext is UserCenterViewModel vm)
                        {
                            vm.QueryMyCustomerCaptialFlow(strwhere, page, pageSize);
                        }

                    }));
                });
            }
            catch (Exception ex)
            {
                Logger.Error(MethodInfo.GetCurrentMethod().Name, ex);
            }
        }

        private string GetSql_Customer()
        {
            if (string.IsNullOrEmpty(SqlWhere_Customer))
            {
                int cbCapitalFlowType_Value = Convert.ToInt32(cbCapitalFlowType_Customer.SelectedValue);
                string dpStartTime_Value = dpStartTime_Customer.SelectedDate.HasValue ? dpStartTime_Customer.SelectedDate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) : "";
                string dpEndTime_Value = dpEndTime_Customer.SelectedDate.HasValue ? dpEndTime_Customer.SelectedDate.Value.ToString("yyyy-MM-dd 23:59:59", System.Globalization.CultureInfo.InvariantCulture) : "";

                // Selects rows whose direct agent is the current user but excludes that user's own
                // rows, so only customers' flows remain. The type and date rules match GetSql.
                SqlWhere_Customer = string.Format("where directAgentID = {0} and userid != {0}", ViewModelLocator.Instance.UserID);

                if (cbCapitalFlowType_Value != -100)
                {
                    SqlWhere_Customer = string.Format("{0} and type={1}", SqlWhere_Customer, cbCapitalFlowType_Value);
                }

                if (!string.IsNullOrEmpty(dpStartTime_Value) && !string.IsNullOrEmpty(dpEndTime_Value))
                {
                    SqlWhere_Customer = string.Format("{0} and (changeTime >= unix_timestamp('{1}') and changeTime <= unix_timestamp('{2}'))",
                                                         SqlWhere_Customer, dpStartTime_Value, dpEndTime_Value);
                }
                else
                {
                    if (!string.IsNullOrEmpty(dpStartTime_Value))
                    {
                        SqlWhere_Customer = string.Format("{0} and changeTime>=unix_timestamp('{1}')", SqlWhere_Customer, dpStartTime_Value);
                    }

                    if (!string.IsNullOrEmpty(dpEndTime_Value))
                    {
                        SqlWhere_Customer = string.Format("{0} and changeTime<=unix_timestamp('{1}')", SqlWhere_Customer, dpEndTime_Value);
                    }
                }
            }
            return SqlWhere_Customer;
        }

        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            // Clearing the customer clause makes GetSql_Customer read the customer filter controls
            // again.
            SqlWhere_Customer = "";
            page_Customer = 1;
            Search_Customer(page_Customer);
        }

        private void Button_Click_6(object sender, RoutedEventArgs e)
        {
            // The four customer paging handlers mirror the own-flow ones but read
            // runPageCount_Customer and change page_Customer.
            int pagecount = string.IsNullOrEmpty(runPageCount_Customer.Text) ? 0 : int.Parse(runPageCount_Customer.Text);
            if (pagecount == 0 || page_Customer == 1)
                return;
            else
            {
                page_Customer = 1;
                Search_Customer(page_Customer);
            }
        }

        private void Button_Click_7(object sender, RoutedEventArgs e)
        {
            int pagecount = string.IsNullOrEmpty(runPageCount_Customer.Text) ? 0 : int.Parse(runPageCount_Customer.Text);
            if (pagecount == 0 || page_Customer == 1)
                return;
            else
            {
                page_Customer--;
                Search_Customer(page_Customer);
            }
        }

        private void Button_Click_8(object sender, RoutedEventArgs e)
        {
            int pagecount = string.IsNullOrEmpty(runPageCount_Customer.Text) ? 0 : int.Parse(runPageCount_Customer.Text);
            if (pagecount == 0 || page_Customer == pagecount)
                return;
            else
            {
                page_Customer++;
                Search_Customer(page_Customer);
            }
        }

        private void Button_Click_9(object sender, RoutedEventArgs e)
        {
            int pagecount = string.IsNullOrEmpty(runPageCount_Customer.Text) ? 0 : int.Parse(runPageCount_Customer.Text);
            if (pagecount == 0 || page_Customer == pagecount)
                return;
            else
            {
                page_Customer = pagecount;
                Search_Customer(page_Customer);
            }
        }
        #endregion

        private void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // GetIndex is zero-based, so the first row's header shows 1.
            e.Row.Header = e.Row.GetIndex() + 1;
        }
    }
}
