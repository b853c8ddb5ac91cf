/*
 * Shows an agreement text in a draggable window. When the text box loads, the file named by the
 * Agreement app setting is read from Resource\Txts in the program folder, in an encoding chosen
 * from its first two bytes. The two radio buttons are kept mutually exclusive, and the button
 * closes the window.
 */
using Torvavan.Common;
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace ObtaRio
{
    /// <summary>
    /// WinAgreement.xaml 的交互逻辑
    /// </summary>
    public partial class WinAgreement : Window
    {
        public WinAgreement()
        {
            InitializeComponent();
        }

        private void TextBox_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                string tempDic = AppDomain.CurrentDomain.BaseDirectory;
                string rPath = @"Resource\Txts\";
                // A missing Agreement setting makes Trim throw; the error is logged and the box
                // stays empty, just as it does when the file is absent.
                string tempFile = ConfigurationManager.AppSettings["Agreement"].Trim();
                string path = Path.Combine(tempDic, rPath, tempFile);
                if (File.Exists(path))
                {
                    using (StreamReader sr = new StreamReader(path, GetFileEncodeType(path)))
                    {
                        // Reads line by line until Peek reports no further character, appending
                        // each line plus \n, so the text ends with a newline.
                        while (sr.Peek() > 0)
                        {
                            this.textAgree.Text += sr.ReadLine() + "\n";
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.Error(MethodBase.GetCurrentMethod().Name, ex);
            }

        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Checked can fire while the window is still being built; the IsLoaded check skips
                // those calls.
                if (!this.IsLoaded)
                {
                    return;
                }
                // Whichever button is now checked clears the other; agree is tested first.
                if (this.agree.IsChecked == true)
                {
                    this.disagree.IsChecked = false;
                }
                if (this.disagree.IsChecked == true)
                {
                    this.agree.IsChecked = false;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(MethodBase.GetCurrentMethod().Name, ex);
            }

        }

        //拖动窗口
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            //拖拽窗口
            if (e.ButtonState == MouseButtonState.Pressed) { this.DragMove(); }
        }
        private Encoding GetFileEncodeType(string file)
        {
            try
            {
                FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read);
                BinaryReader br = new BinaryReader(fs);
                // Only the first two bytes are read: EF BB gives UTF-8, FE FF big-endian UTF-16
                // and FF FE little-endian UTF-16; anything else, including any first byte below
                // 0xEF, uses Encoding.Default.
                Byte[] buffer = br.ReadBytes(2);
                br.Close();
                fs.Close();
                if (buffer[0] >= 0xEF)
                {
                    if (buffer[0] == 0xEF && buffer[1] == 0xBB)
                    {
                        return Encoding.UTF8;
                    }
                    else if (buffer[0] == 0xFE && buffer[1] == 0xFF)
                    {
                        return Encoding.BigEndianUnicode;
                    }
                    else if (buffer[0] == 0xFF && buffer[1] == 0xFE)
                    {
                        return Encoding.Unicode;
                    }
                    else
                    {
                        return Encoding.Default;
                    }
                }
                else
                {
                    return Encoding.Default;
                }
            }
            catch (Exception ex)
            {
                // A file that cannot be opened, or one shorter than two bytes, fails here and also
                // falls back to Encoding.Default.
                Logger.Error(MethodBase.GetCurrentMethod().Name, ex);
                return Encoding.Default;
            }

        }
    }
}
