/*
 * Gives every column of a DataGrid an equal share of its width, and ignores senders that are not
 * grids.
 */
using System.Windows.Controls;

namespace Torvavan.Common
{
    /// <summary>
    /// 表格
    /// </summary>
    public static class DataGridHelper
    {
        /// <summary>
        /// 各列等分表格宽度
        /// </summary>
        public static void SetColumnsWidth(object sender)
        {
            var grid = sender as DataGrid;
            if (grid == null)
            {
                return;
            }
            foreach (var column in grid.Columns)
            {
                // Each column gets one star, so with four columns each takes a quarter of the
                // width.
                column.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            }
        }
    }
}
