using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace agent_troubleshooting_tool
{
    /// <summary>
    /// Shows a scan result table in a detail page's grid, or the page's text when the table is
    /// empty.
    /// </summary>
    static class PageTables
    {
        /// <param name="columns">pairs of table column and header; the first column is the table's key</param>
        public static void ShowTable(DataGrid grid, TextBlock emptyText, scanDataTable table, string emptyMessage, params string[] columns)
        {
            grid.IsReadOnly = true;
            grid.AutoGenerateColumns = false;
            for (int i = 0; i + 1 < columns.Length; i += 2)
            {
                grid.Columns.Add(new DataGridTextColumn { Header = columns[i + 1], Binding = new Binding("[" + columns[i] + "]") });
            }
            global_data.RemoveDuplicateRows(table, columns[0]);
            lock (table)
            {
                grid.ItemsSource = table.Copy().DefaultView;
            }
            bool isEmpty = table.Rows.Count == 0;
            grid.Visibility = isEmpty ? Visibility.Collapsed : Visibility.Visible;
            if (isEmpty && emptyText != null)
            {
                emptyText.Text = emptyMessage;
                emptyText.Visibility = Visibility.Visible;
            }
        }
    }
}
