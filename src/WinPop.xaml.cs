/*
 * Plain pop-up window that can be moved by dragging with the left mouse button held.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ObtaRio
{
    /// <summary>
    /// WinPop.xaml 的交互逻辑
    /// </summary>
    public partial class WinPop : Window
    {
        public WinPop()
        {
            InitializeComponent();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
    }
}
