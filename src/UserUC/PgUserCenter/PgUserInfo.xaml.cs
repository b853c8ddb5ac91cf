/*
 * A WPF Page whose constructor only loads its XAML-defined content through InitializeComponent.
 */
using System.Windows.Controls;

namespace ObtaRio.UserUC.PgUserCenter
{
    /// <summary>
    /// PgUserInfo.xaml 的交互逻辑：个人信息
    /// </summary>
    public partial class PgUserInfo : Page
    {
        public PgUserInfo()
        {
            InitializeComponent();
        }
    }
}
