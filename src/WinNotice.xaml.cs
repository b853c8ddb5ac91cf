/*
 * Notice popup whose title, receiver, content, author and time are plain properties for the window
 * to show. These properties send no change notification. Its button closes the window.
 */
using System.Windows;
using System.Windows.Controls;

namespace ObtaRio
{
    /// <summary>
    /// WinNotice.xaml 的交互逻辑
    /// </summary>
    public partial class WinNotice : Window
    {
        public string NoticeTitle { get; set; }
        public string Receiver{ get; set; }
        public string NoticeContent { get; set; }
        public string AutorName { get; set; }
        public string CreatTime { get; set; }

        public WinNotice()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }

    }
}
