/*
 * Opens the user center window at its fund in and out page, reusing the window while Activate
 * succeeds.
 */
using System.Windows;
using System.Windows.Controls;

namespace ObtaRio
{
    /// <summary>
    /// UserInfo.xaml 的交互逻辑
    /// </summary>
    public partial class UserInfo : UserControl
    {
        private WinUserCenter winuser;

        public UserInfo()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (winuser == null || !winuser.Activate())
            {
                winuser = new WinUserCenter();
            }
            else
            {
                winuser.Activate();
            }
            // Shown modally, topmost and owned by the main window, with the fund frame made
            // visible before it navigates to PgFundInAndOut.
            winuser.Topmost = true;
            winuser.Owner = Application.Current.MainWindow;
            winuser.frame_fundInOut.Visibility = Visibility.Visible;
            winuser.frame_fundInOut.Navigate(new System.Uri("UserUC/PgUserCenter/PgFundInAndOut.xaml", System.UriKind.Relative));
            winuser.ShowDialog();
        }
    }
}
