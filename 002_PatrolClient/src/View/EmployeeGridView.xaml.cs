/*
 * Per-patroller count grid; print and export both act on its CountGrid element.
 */
using PatrolClient.Print;
using PatrolClient.Utils;
using System;
using System.Windows.Controls;

namespace PatrolClient.View
{
    /// <summary>
    /// 按巡检员统计的表格
    /// </summary>
    public partial class EmployeeGridView : UserControl
    {
        public EmployeeGridView()
        {
            InitializeComponent();
        }

        public void PrintView()
        {
            Printer.PrintVisual(CountGrid);
        }

        public void ExportExcel()
        {
            // The export name is the chart menu text, a fixed label, then a timestamp down to
            // seconds, in portrait layout.
            ExcelExporter.Export(CountGrid, $"{LanLoader.Load(LanKey.MenuQueryChart)}_巡检员_{DateTime.Now:yyyyMMdd-HHmmss}", isPortrait: true);
        }
    }
}
