/*
 * Small window utilities: reading the screen work area and dragging a window with the mouse.
 */
using System.Windows;
using System.Windows.Input;

namespace Torvavan.Common
{
    /// <summary>
    /// 窗口
    /// </summary>
    public static class WindowHelper
    {
        /// <summary>
        /// 屏幕工作区（不含任务栏）
        /// </summary>
        public static Rect GetWorkSpace()
        {
            return SystemParameters.WorkArea;
        }

        /// <summary>
        /// 按住左键时拖动窗口
        /// </summary>
        public static void DragMove(object sender, MouseButtonEventArgs e, Window win)
        {
            // Window.DragMove throws unless the left button is down, so the method checks for that
            // first.
            if (win != null && e.LeftButton == MouseButtonState.Pressed)
            {
                win.DragMove();
            }
        }
    }
}
