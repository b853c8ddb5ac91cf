/*
 * Builds one-minute candles for the selected quote from the ticks QuotationViewModel publishes.
 * Each SelectedQuotation change is passed to the UI thread, where it is merged into the current
 * minute's candle or starts a new one, and then the canvas is redrawn; switching symbols discards
 * the history. A crosshair is toggled from outside and follows the mouse.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Torvavan.Models;
using Torvavan.ViewModel;

namespace ObtaRio
{
    /// <summary>
    /// 选中品种的 K 线：把收到的行情按分钟合成蜡烛（涨红跌绿），十字线跟随鼠标
    /// </summary>
    public partial class CandleChart : UserControl
    {
        /// <summary>
        /// One candle: the start of its minute and its open, high, low and close prices.
        /// </summary>
        private class Candle
        {
            public DateTime Time;
            public decimal Open, High, Low, Close;
        }

        /// <summary>
        /// 每根蜡烛的时长
        /// </summary>
        private static readonly TimeSpan Period = TimeSpan.FromMinutes(1);
        private const double BodyWidth = 8, Step = 10;

        private readonly List<Candle> candles = new List<Candle>();
        private readonly QuotationViewModel quotationVM = ViewModelLocator.Instance.QuotationVM;
        private string stockCode;
        private bool focusOn;

        public CandleChart()
        {
            InitializeComponent();
            quotationVM.PropertyChanged += QuotationVM_PropertyChanged;
        }

        private void QuotationVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(QuotationViewModel.SelectedQuotation))
            {
                var quote = quotationVM.SelectedQuotation;
                // The quote is read here on the publishing thread and handed to the UI thread,
                // since canvas elements can only be touched there.
                Dispatcher.BeginInvoke(new Action(() => AddQuote(quote)));
            }
        }

        private void AddQuote(QuotationModel quote)
        {
            if (quote == null)
            {
                return;
            }
            // 换了品种就重新开始
            if (quote.StockCode != stockCode)
            {
                // stockCode starts null, so the first quote always lands here.
                stockCode = quote.StockCode;
                candles.Clear();
            }
            // Floors the local arrival time to the period, so 10:15:42.7 becomes 10:15:00 and
            // every tick in that minute shares one candle; the quote itself carries no time.
            var time = new DateTime(DateTime.Now.Ticks / Period.Ticks * Period.Ticks);
            decimal price = quote.CurrentPrice;
            var last = candles.LastOrDefault();
            if (last == null || last.Time != time)
            {
                candles.Add(new Candle { Time = time, Open = price, High = price, Low = price, Close = price });
            }
            else
            {
                last.High = Math.Max(last.High, price);
                last.Low = Math.Min(last.Low, price);
                last.Close = price;
            }
            Draw();
        }

        private void Draw()
        {
            canvas.Children.Clear();
            double height = canvas.ActualHeight;
            // Keeps only the newest candles that fit at 10 pixels each; for example, a 305-pixel
            // canvas shows the last 30.
            var shown = candles.Skip(Math.Max(0, candles.Count - (int)(canvas.ActualWidth / Step))).ToList();
            // At 10 pixels of height or less there is no room between the 5-pixel margins.
            if (shown.Count == 0 || height <= 10)
            {
                return;
            }
            decimal high = shown.Max(c => c.High), low = shown.Min(c => c.Low);
            // A flat range uses 1 to avoid dividing by zero; every price then equals high and maps
            // to y 5.
            double range = high == low ? 1 : (double)(high - low);
            // Maps high to y 5 and low to height minus 5; for example, a height of 110 puts low at
            // 105.
            Func<decimal, double> y = price => (double)(high - price) / range * (height - 10) + 5;
            for (int i = 0; i < shown.Count; i++)
            {
                var candle = shown[i];
                var brush = candle.Close >= candle.Open ? Brushes.Red : Brushes.LimeGreen;
                double x = i * Step;
                canvas.Children.Add(new Line { X1 = x + BodyWidth / 2, X2 = x + BodyWidth / 2, Y1 = y(candle.High), Y2 = y(candle.Low), Stroke = brush });
                // A body is at least 1 pixel tall, so a candle whose open equals its close still
                // shows.
                var body = new Rectangle { Width = BodyWidth, Height = Math.Max(1, Math.Abs(y(candle.Open) - y(candle.Close))), Fill = brush };
                Canvas.SetLeft(body, x);
                Canvas.SetTop(body, Math.Min(y(candle.Open), y(candle.Close)));
                canvas.Children.Add(body);
            }
        }

        private void canvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Draw();
        }

        /// <summary>
        /// 显示或隐藏十字线，从 point 处开始
        /// </summary>
        public void UserControl_FocusLine(Point point)
        {
            focusOn = !focusOn;
            MoveFocusLine(point);
            // The lines are positioned before they are shown, so they never appear at a stale
            // spot.
            hLine.Visibility = vLine.Visibility = focusOn ? Visibility.Visible : Visibility.Collapsed;
        }

        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (focusOn)
            {
                MoveFocusLine(e.GetPosition(canvas));
            }
        }

        private void MoveFocusLine(Point point)
        {
            // The lines span the control's own size, while mouse positions are taken relative to
            // the canvas.
            hLine.X2 = ActualWidth;
            hLine.Y1 = hLine.Y2 = point.Y;
            vLine.X1 = vLine.X2 = point.X;
            vLine.Y2 = ActualHeight;
        }
    }
}
