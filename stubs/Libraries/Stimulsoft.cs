/*
 * Stands in for Stimulsoft Reports.Wpf: StiReport loads the .mrt template, fills each data band with the
 * rows of the registered DataSet table its DataSourceName names (the header band's texts are the columns,
 * each {Source.Path} of a data text is resolved on the row), and shows it in a plain window (title,
 * description, one DataGrid per data band) with buttons to print (Stimulsoft.Report.Print) and to save
 * the tables as CSV (Stimulsoft.Report.Export). The rest of the layout is not read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml.Linq;
using Microsoft.Win32;

namespace Stimulsoft.Report
{
    public class StiReport
    {
        public string ReportName { get; set; }
        public string ReportAlias { get; set; }
        public string ReportDescription { get; set; }
        /// <summary>The template file named by Load.</summary>
        public string ReportFile { get; private set; }
        private XDocument template;
        private readonly List<DataTable> data = new List<DataTable>();
        private static readonly Regex Expression = new Regex(@"\{([^}]*)\}");

        /// <summary>Reads the template; a missing file throws (FileNotFoundException), as the report library does.</summary>
        public void Load(string path)
        {
            ReportFile = path;
            template = XDocument.Load(path);
        }

        public void RegData(DataSet dataSet)
        {
            if (dataSet != null) data.AddRange(dataSet.Tables.Cast<DataTable>());
        }

        /// <summary>
        /// One table of texts per data band of the template: a column per text of the band, captioned with the
        /// text in the same position of the header band before it, and a row per row of the registered table
        /// named by the band's DataSourceName.
        /// </summary>
        public List<DataTable> Tables
        {
            get
            {
                var tables = new List<DataTable>();
                foreach (XElement band in template.Descendants().Where(e => (string)e.Attribute("type") == "DataBand"))
                {
                    string source = (string)band.Element("DataSourceName");
                    List<string> headers = Texts(band.ElementsBeforeSelf().LastOrDefault(e => (string)e.Attribute("type") == "HeaderBand"));
                    List<string> cells = Texts(band);
                    var table = new DataTable(source);
                    for (int i = 0; i < cells.Count; i++)
                        table.Columns.Add().Caption = i < headers.Count ? headers[i] : "";
                    DataTable rows = data.FirstOrDefault(t => t.TableName == source);
                    if (rows != null)
                        foreach (DataRow row in rows.Rows)
                            table.Rows.Add(cells.Select(text => Resolve(text, source, row)).ToArray());
                    tables.Add(table);
                }
                return tables;
            }
        }

        private static List<string> Texts(XElement band) =>
            band?.Element("Components").Elements().Where(e => (string)e.Attribute("type") == "Text").Select(e => (string)e.Element("Text")).ToList() ?? new List<string>();

        /// <summary>Replaces each {Source.Column.Property...} by the row's column value and the properties read from it.</summary>
        private static string Resolve(string text, string source, DataRow row) => Expression.Replace(text, m =>
        {
            string[] path = m.Groups[1].Value.Split('.');
            object value = path.Length > 1 && path[0] == source && row.Table.Columns.Contains(path[1]) ? row[path[1]] : null;
            for (int i = 2; i < path.Length && value != null && value != DBNull.Value; i++)
                value = value.GetType().GetProperty(path[i])?.GetValue(value);
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        });

        public void ShowWithWpf() => CreateWindow(true).ShowDialog();

        public void DesignWithWpf() => CreateWindow(false).ShowDialog();

        private Window CreateWindow(bool readOnly)
        {
            var print = new Button { Content = "打印", Padding = new Thickness(12, 2, 12, 2) };
            var save = new Button { Content = "导出", Padding = new Thickness(12, 2, 12, 2), Margin = new Thickness(8, 0, 0, 0) };
            print.Click += (s, e) => Print.StiPrinter.Print(this);
            save.Click += (s, e) =>
            {
                var dialog = new SaveFileDialog { FileName = ReportName ?? "report", DefaultExt = "csv", Filter = "CSV (*.csv)|*.csv" };
                if (dialog.ShowDialog() == true)
                    using (Stream stream = dialog.OpenFile()) Export.StiCsvExport.Export(this, stream);
            };
            var panel = new DockPanel { Margin = new Thickness(8) };
            var top = new StackPanel();
            top.Children.Add(new StackPanel { Orientation = Orientation.Horizontal, Children = { print, save } });
            top.Children.Add(new TextBlock { Text = ReportDescription ?? "", Margin = new Thickness(0, 8, 0, 8) });
            DockPanel.SetDock(top, Dock.Top);
            panel.Children.Add(top);
            var tabs = new TabControl();
            foreach (DataTable table in Tables)
            {
                var grid = new DataGrid { ItemsSource = table.DefaultView, IsReadOnly = readOnly };
                grid.AutoGeneratingColumn += (s, e) => e.Column.Header = table.Columns[e.PropertyName].Caption;
                tabs.Items.Add(new TabItem { Header = table.TableName, Content = grid });
            }
            panel.Children.Add(tabs);
            return new Window { Title = ReportAlias ?? ReportName ?? "", Content = panel, Width = 900, Height = 600, Owner = Application.Current?.MainWindow?.IsVisible == true ? Application.Current.MainWindow : null };
        }
    }
}

namespace Stimulsoft.Report.Print
{
    public static class StiPrinter
    {
        /// <summary>Asks for a printer and prints the report's tables as a paged document.</summary>
        public static void Print(StiReport report)
        {
            var dialog = new PrintDialog();
            if (dialog.ShowDialog() != true) return;
            var doc = new FlowDocument { PageWidth = dialog.PrintableAreaWidth, PageHeight = dialog.PrintableAreaHeight, ColumnWidth = double.MaxValue, FontSize = 11 };
            doc.Blocks.Add(new Paragraph(new Run(report.ReportName ?? "")) { FontSize = 16, FontWeight = FontWeights.Bold });
            doc.Blocks.Add(new Paragraph(new Run(report.ReportDescription ?? "")));
            foreach (DataTable table in report.Tables)
            {
                var grid = new Table { CellSpacing = 0 };
                var rows = new TableRowGroup();
                rows.Rows.Add(Row(table.Columns.Cast<DataColumn>().Select(c => c.Caption), FontWeights.Bold));
                foreach (DataRow row in table.Rows)
                    rows.Rows.Add(Row(row.ItemArray.Select(v => v?.ToString()), FontWeights.Normal));
                grid.RowGroups.Add(rows);
                doc.Blocks.Add(grid);
            }
            dialog.PrintDocument(((IDocumentPaginatorSource)doc).DocumentPaginator, report.ReportName ?? "");
        }

        private static TableRow Row(IEnumerable<string> values, FontWeight weight)
        {
            var row = new TableRow { FontWeight = weight };
            foreach (string value in values)
                row.Cells.Add(new TableCell(new Paragraph(new Run(value ?? ""))) { BorderBrush = System.Windows.Media.Brushes.Gray, BorderThickness = new Thickness(0.5), Padding = new Thickness(2) });
            return row;
        }
    }
}

namespace Stimulsoft.Report.Export
{
    public static class StiCsvExport
    {
        /// <summary>Writes each table of the report as CSV (UTF-8 with BOM, header line first).</summary>
        public static void Export(StiReport report, Stream stream)
        {
            using (var writer = new StreamWriter(stream, new UTF8Encoding(true)))
            {
                foreach (DataTable table in report.Tables)
                {
                    writer.WriteLine(string.Join(",", table.Columns.Cast<DataColumn>().Select(c => Quote(c.Caption))));
                    foreach (DataRow row in table.Rows)
                        writer.WriteLine(string.Join(",", row.ItemArray.Select(v => Quote(System.Convert.ToString(v, CultureInfo.CurrentCulture)))));
                    writer.WriteLine();
                }
            }
        }

        private static string Quote(string value) => "\"" + (value ?? "").Replace("\"", "\"\"") + "\"";
    }
}
