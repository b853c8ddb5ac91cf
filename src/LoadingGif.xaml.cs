/*
 * A wait indicator that Start shows and Stop hides, and Stop also frees the layout space it took.
 */
using System.Windows;
using System.Windows.Controls;

namespace ObtaRio
{
    /// <summary>
    /// 等待提示
    /// </summary>
    public partial class LoadingGif : UserControl
    {
        public LoadingGif()
        {
            InitializeComponent();
        }

        public void Start()
        {
            Visibility = Visibility.Visible;
        }

        public void Stop()
        {
            Visibility = Visibility.Collapsed;
        }
    }
}
