/*
 * Asks where to save, then builds the whole workbook as one string before writing it: FindGrids
 * collects grids depth-first in visual-tree order, each grid becomes the next SheetN through
 * AppendRow, and every sheet gets the orientation from isPortrait.
 */
using Microsoft.Win32;
using PatrolClient.ViewModel;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PatrolClient.Utils
{
    /// <summary>
    /// Exports the tables inside a view that is not itself a grid (e.g. a chart screen with its
    /// data table): every DataGrid in the control's visual tree becomes one worksheet of an Excel
    /// XML spreadsheet (.xls), columns and cell texts as the grid shows them.
    /// </summary>
    public static class ExcelExporter
    {
        public static void Export(Control control, string fileName, bool isPortrait)
        {
            var dialog = new SaveFileDialog
            {
                FileName = fileName,
                DefaultExt = "xls",
                Filter = "Excel files (*.xls)|*.xls|All files (*.*)|*.*",
            };
            // A cancelled or closed dialog ends the export with nothing written and no status
            // message.
            if (dialog.ShowDialog() != true)
            {
                return;
            }

            var xml = new StringBuilder();
            xml.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?><?mso-application progid=\"Excel.Sheet\"?>");
            xml.Append("<Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" xmlns:x=\"urn:schemas-microsoft-com:office:excel\" xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\">");
            var grids = FindGrids(control).ToList();
            // The g == 0 clause makes at least one sheet, so a control without grids still yields
            // one empty Sheet1.
            for (int g = 0; g < grids.Count || g == 0; g++)
            {
                xml.Append($"<Worksheet ss:Name=\"Sheet{g + 1}\"><Table>");
                if (g < grids.Count)
                {
                    // Hidden columns are left out and the rest follow DisplayIndex, so columns the
                    // user dragged export in their new order.
                    var columns = grids[g].Columns.Where(c => c.Visibility == Visibility.Visible).OrderBy(c => c.DisplayIndex).ToList();
                    AppendRow(xml, columns.Select(c => c.Header));
                    // The placeholder row for adding items is skipped, so it never becomes an
                    // empty data row.
                    foreach (var item in grids[g].Items.Cast<object>().Where(i => i != CollectionViewNewItem))
                    {
                        // Each cell takes the value the column would copy to the clipboard for
                        // this item.
                        AppendRow(xml, columns.Select(c => c.OnCopyingCellClipboardContent(item)));
                    }
                }
                xml.Append("</Table><WorksheetOptions xmlns=\"urn:schemas-microsoft-com:office:excel\"><PageSetup>");
                xml.Append($"<Layout x:Orientation=\"{(isPortrait ? "Portrait" : "Landscape")}\"/></PageSetup></WorksheetOptions></Worksheet>");
            }
            xml.Append("</Workbook>");
            // UTF-8 without a byte order mark, matching the XML declaration.
            File.WriteAllText(dialog.FileName, xml.ToString(), new UTF8Encoding(false));
            AppStatusViewModel.Instance.ShowInfo($"导出成功: {dialog.FileName}");
        }

        private static readonly object CollectionViewNewItem = System.Windows.Data.CollectionView.NewItemPlaceholder;

        private static void AppendRow(StringBuilder xml, IEnumerable<object> cells)
        {
            xml.Append("<Row>");
            foreach (var cell in cells)
            {
                // Every cell is typed String, so numbers are stored as text; Escape turns
                // characters such as < and & into entities.
                xml.Append($"<Cell><Data ss:Type=\"String\">{SecurityElement.Escape(cell?.ToString() ?? "")}</Data></Cell>");
            }
            xml.Append("</Row>");
        }

        private static IEnumerable<DataGrid> FindGrids(DependencyObject parent)
        {
            // A grid ends the search along its branch: grids nested inside it are not returned as
            // separate sheets.
            if (parent is DataGrid grid)
            {
                yield return grid;
                yield break;
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                foreach (var child in FindGrids(VisualTreeHelper.GetChild(parent, i)))
                {
                    yield return child;
                }
            }
        }
    }
}
