/*
 * Replaces MessageBox.Show with a styled window. ShowMessage keeps a single static window: each
 * call closes the previous one and builds a new one sized to the text. It then adds the buttons
 * for the requested MessageBoxButton and wires them to Button_Click, which stores the matching
 * MessageBoxResult on the static window and closes it. The result is read back after ShowDialog
 * returns; a non-modal call returns before any click and so yields the default None.
 */
using Torvavan.Common;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ObtaRio
{
    /// <summary>
    /// WinException.xaml 的交互逻辑
    /// </summary>
    public partial class WinException : Window
    {
        /// <summary>
        /// Shared by all calls; the click and drag handlers act on this field, not on the window
        /// that raised the event.
        /// </summary>
        static WinException win = null;

        #region 防止字符串过长而导致窗口过大

        /// <summary>
        /// 根据控件字体计算的一个字符占用的宽度
        /// </summary>
        private static double oneFontWidth
        {
            get
            {
                // Fixed width per character used to size the window: 10 characters with a left
                // text margin of 20 give 10 * 18 + 40 = 220.
                return 18;
            }
        }

        #endregion

        /// <summary>
        /// 弹窗的消息内容
        /// </summary>
        public string ExceptionText { get; set; }

        /// <summary>
        /// 弹窗的标题
        /// </summary>
        public string ExceptionTitle { get; set; }

        /// <summary>
        /// 记录hung上的按钮
        /// </summary>
        public IEnumerable<Button> Buttons { get; set; }
        /// <summary>
        /// 自己加载的按钮
        /// </summary>
        public List<Button> LButtons { get; set; }

        /// <summary>
        /// 消息窗口返回值
        /// </summary>
        private MessageBoxResult MsgResult { get; set; }

        public WinException()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 架构MessageBox中的Show方法
        /// </summary>
        /// <param name="text"></param>
        /// <param name="title"></param>
        /// <param name="button">支持以下按钮选择，YESNO  YESNOCANCEL  OK  OKCANCEL</param>
        /// <returns>MessageBoxResult</returns>
        public static MessageBoxResult ShowMessage(string text, string title, MessageBoxButton button = MessageBoxButton.OK, Window owner = null, bool isModalWindow = true, bool isTopmost = false)
        {
            try
            {
                double top = 0, left = 0;
                if (win != null)
                {
                    // Only one box is open at a time; a newer call closes the one already shown.
                    win.Close();
                }
                win = new WinException();
                win.ExceptionText = text;
                win.Title = title;
                win.Topmost = isTopmost;
                win.ExceptionTitle = title;
                win.LButtons = new List<Button>();

                // Width grows linearly with text length; a null text throws here and the call
                // returns None.
                win.Width = text.Length * oneFontWidth + win.text.Margin.Left * 2;

                switch (button)
                {
                    case MessageBoxButton.OK:
                        // The captions set here are the strings Button_Click switches on, so both
                        // places must use the same text.
                        win.LButtons.Add(new Button() { Content = "确定" });
                        break;
                    case MessageBoxButton.OKCancel:
                        win.LButtons.Add(new Button() { Content = "确定" });
                        win.LButtons.Add(new Button() { Content = "取消" });
                        break;
                    case MessageBoxButton.YesNo:
                        win.LButtons.Add(new Button() { Content = "是" });
                        win.LButtons.Add(new Button() { Content = "否" });
                        break;
                    case MessageBoxButton.YesNoCancel:
                        win.LButtons.Add(new Button() { Content = "是" });
                        win.LButtons.Add(new Button() { Content = "否" });
                        win.LButtons.Add(new Button() { Content = "取消" });
                        break;
                }
                // Each button reports back through Button_Click on the new window.
                win.LButtons.ForEach(b => b.Click += win.Button_Click);

                if (owner != null)
                {
                    // Setting Owner can throw; the box is then placed in the middle of the work
                    // area, as when no owner is given.
                    try
                    {
                        win.Owner = owner;
                        win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    }
                    catch (Exception)
                    {
                        win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        top = (WindowHelper.GetWorkSpace().Height - win.Height) / 2;
                        left = (WindowHelper.GetWorkSpace().Width - win.Width) / 2;
                        win.Top = top;
                        win.Left = left;
                    }
                }
                else
                {
                    win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    // Top and Left are worked out from the work-area size so the box sits in its
                    // middle.
                    top = (WindowHelper.GetWorkSpace().Height - win.Height) / 2;
                    left = (WindowHelper.GetWorkSpace().Width - win.Width) / 2;
                    win.Top = top;
                    win.Left = left;
                }
                win.Topmost = true;
                // A later call replaces win; this call answers with its own box.
                var box = win;
                if (isModalWindow)
                {
                    win.ShowDialog();
                }
                else
                {
                    win.Show();
                }

                return box.MsgResult;
            }
            catch (Exception ex)
            {
                Logger.Error(MethodBase.GetCurrentMethod().Name, ex);
            }
            return MessageBoxResult.None;

        }

        /// <summary>
        /// Maps the caption back to a result: 确定 to OK, 是 to Yes, 否 to No and 取消 to Cancel; any
        /// other caption or a sender that is not a Button gives None.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button btn = sender as Button;
                if (btn != null)
                {
                    switch (btn.Content.ToString())
                    {
                        case "确定":
                            win.MsgResult = MessageBoxResult.OK;
                            break;
                        case "是":
                            win.MsgResult = MessageBoxResult.Yes;
                            break;
                        case "否":
                            win.MsgResult = MessageBoxResult.No;
                            break;
                        case "取消":
                            win.MsgResult = MessageBoxResult.Cancel;
                            break;
                        default:
                            win.MsgResult = MessageBoxResult.None;
                            break;
                    }

                }
                else
                {
                    win.MsgResult = MessageBoxResult.None;
                }
                // Closing ends ShowDialog and lets ShowMessage return the stored result.
                SystemCommands.CloseWindow(win);
            }
            catch (Exception ex)
            {
                Logger.Error(MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Dragging is handed to WindowHelper with the static window.
            WindowHelper.DragMove(sender, e, win);
        }
    }
}
