/*
 * After Start, polls the service for quotes once a second and refreshes the selected quote on each
 * poll; the polls run on thread-pool timer threads, so PropertyChanged arrives off the UI thread.
 */
using System.Collections.Generic;
using System.Threading;
using Torvavan.Common;
using Torvavan.Models;

namespace Torvavan.ViewModel
{
    /// <summary>
    /// 行情：登录后轮询，选中的行情随之更新
    /// </summary>
    public class QuotationViewModel : ViewModelBase
    {
        /// <summary>
        /// 轮询间隔（毫秒）
        /// </summary>
        private const int PollInterval = 1000;

        private Timer pollTimer;

        private List<QuotationModel> quotations;
        public List<QuotationModel> Quotations
        {
            get { return quotations; }
            set { Set(ref quotations, value); }
        }

        private QuotationModel selectedQuotation;
        public QuotationModel SelectedQuotation
        {
            get { return selectedQuotation; }
            set { Set(ref selectedQuotation, value); }
        }

        private string selectedQuotationImg;
        public string SelectedQuotationImg
        {
            get { return selectedQuotationImg; }
            set { Set(ref selectedQuotationImg, value); }
        }

        /// <summary>
        /// 先取一次行情（主窗口打开时即有价格），再定时轮询
        /// </summary>
        public void Start()
        {
            QueryQuotations();
            // Due time and period are both one second, so timed polls begin a second after the
            // immediate query; a slow call can overlap the next tick.
            pollTimer = new Timer(o => QueryQuotations(), null, PollInterval, PollInterval);
        }

        public void Stop()
        {
            // Clearing the field makes a second Stop harmless.
            pollTimer?.Dispose();
            pollTimer = null;
        }

        /// <summary>
        /// 取一次行情，并把选中的行情换成其品种的最新价
        /// </summary>
        public void QueryQuotations()
        {
            var list = ServiceClient.CallData<List<QuotationModel>>("quotations", new { });
            Quotations = list;
            var selected = SelectedQuotation;
            if (selected != null && list != null)
            {
                // A failed poll yields null, which empties Quotations but keeps the selection.
                // Otherwise the selection is set on every poll, even to the same object, and
                // CandleChart treats each such change as a new tick.
                SelectedQuotation = list.Find(q => q.StockCode == selected.StockCode) ?? selected;
            }
        }
    }
}
