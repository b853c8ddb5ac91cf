/*
 * Searches the customers whose direct agent is the logged-in user and pages through the results 20
 * rows at a time. The search button builds a WHERE clause from the name, phone, user-type and
 * registration-date filters and caches it in SqlWhere. The first, previous, next and last buttons
 * reuse that cached clause with a new page number, so paging keeps the filters of the last search
 * even after the inputs change. The query itself goes to the UserCenterViewModel in the
 * DataContext. The total page count that the paging buttons check is read back from runPageCount.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Reflection;
using Torvavan.Common;
using Torvavan.ViewModel;

namespace ObtaRio.UserUC.PgUserCenter
{
    /// <summary>
    /// PgMyCustomers.xaml 的交互逻辑
    /// </summary>
    public partial class PgMyCustomers : Page
    {
        /// <summary>
        /// Current 1-based page; each paging button changes it before calling Search.
        /// </summary>
        int page = 1;
        public static int pageSize { get { return 20; } }
        /// <summary>
        /// Cached WHERE clause; an empty value makes GetSql rebuild it from the inputs.
        /// </summary>
        string SqlWhere = string.Empty;
        public PgMyCustomers()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the cache forces GetSql to read the current filters, and the results
            // restart at page 1.
            SqlWhere = "";
            page = 1;
            Search(page);
        }

        private void Search(int page)
        {
            try
            {
                Task.Factory.StartNew(() =>
                {
                    // The background task only posts the work back to the UI thread, so GetSql
                    // reads the controls and the view-model query starts there. Nothing runs if
                    // the DataContext is not a UserCenterViewModel.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        string sqlWhere = GetSql();
                        if (this.DataContext is UserCenterViewModel vm)
                        {
                            vm.QueryMyCustomer(sqlWhere, page, pageSize);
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
                string loginname = txtName.Text;
                string phone = txtPhone.Text;
                // The user-type combo must hold a KeyValueEntity as its SelectedValue; key -1
                // means all types and adds no condition.
                int state = ((Torvavan.Models.UserModels.KeyValueEntity)cbUserType.SelectedValue).Key;
                string startTime = dpStartTime.SelectedDate.HasValue ? dpStartTime.SelectedDate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) : "";
                // The end date carries 23:59:59 so registrations made at any time on that day are
                // included, while the start date alone means midnight.
                string endTime = dpEndTime.SelectedDate.HasValue ? dpEndTime.SelectedDate.Value.ToString("yyyy-MM-dd 23:59:59", System.Globalization.CultureInfo.InvariantCulture) : "";
                // Matches customers whose direct agent is the current user and leaves out the
                // user's own row. For example, UserID 42 with name o'neil gives: where
                // directagentid = 42 and userid != 42 and loginname='o''neil'.
                SqlWhere = string.Format("where directagentid = {0} and userid != {0}", ViewModelLocator.Instance.UserID);
                if (!string.IsNullOrEmpty(loginname))
                {
                    // Single quotes are doubled so the typed text stays inside the SQL string
                    // literal.
                    SqlWhere = string.Format("{0} and loginname='{1}'", SqlWhere, loginname.Replace("'", "''"));
                }
                if (!string.IsNullOrEmpty(phone))
                {
                    SqlWhere = string.Format("{0} and mobile='{1}'", SqlWhere, phone.Replace("'", "''"));
                }
                if (state != -1)
                {
                    SqlWhere = string.Format("{0} and usertype={1}", SqlWhere, state);
                }
                // With both dates a between range is used, with only one an open-ended bound, and
                // with neither no date condition.
                if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
                {
                    SqlWhere = string.Format("{0} and regtime between '{1}' and '{2}'", SqlWhere, startTime, endTime);
                }
                else if (!string.IsNullOrEmpty(startTime))
                {
                    SqlWhere = string.Format("{0} and regtime>='{1}'", SqlWhere, startTime);
                }
                else if (!string.IsNullOrEmpty(endTime))
                {
                    SqlWhere = string.Format("{0} and regtime<='{1}'", SqlWhere, endTime);
                }
            }
            return SqlWhere;
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // runPageCount holds the total page count shown for the last result; empty text counts
            // as zero pages and blocks all paging.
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
            // Next stops at the last page; for example, with 5 pages and page 5 showing, the click
            // does nothing.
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

        private void pageMyCustomer_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        private void DataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // Column widths are recalculated when the grid loads and again on each resize.
            DataGridHelper.SetColumnsWidth(sender);
        }

        private void DataGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            DataGridHelper.SetColumnsWidth(sender);
        }

        private void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Row numbers come from the index within the grid, so each page starts again at 1.
            e.Row.Header = e.Row.GetIndex() + 1;
        }
    }
}
