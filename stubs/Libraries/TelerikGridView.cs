/*
 * Stands in for Telerik UI for WPF, grid part: RadGridView / GridViewDataControl is a WPF DataGrid that
 * exports its rows as ExcelML (SpreadsheetML 2003 XML), raising InitializingExcelMLStyles, ElementExporting
 * and ElementExported as it writes; GridViewDataColumn is a text column bound through DataMemberBinding,
 * and filter descriptors of columns narrow Items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Threading;
using Telerik.Windows.Controls.GridView;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.GridView")]

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Here RadGridView is a WPF DataGrid with an ExcelML export and predicate filters; Telerik's
    /// RadGridView is its own control, not a WPF DataGrid, and offers grouping, column footers and
    /// a filtering UI that this stub leaves out.
    /// </summary>
    public class RadGridView : GridViewDataControl { }

    public class GridViewDataColumn : DataGridTextColumn
    {
        internal GridViewDataControl Owner { get; set; }

        public Binding DataMemberBinding
        {
            get { return Binding as Binding; }
            set { Binding = value; }
        }

        /// <summary>Removes the filter descriptors of this column from the grid.</summary>
        public void ClearFilters()
        {
            var filters = Owner?.FilterDescriptors;
            if (filters == null) return;
            for (int i = filters.Count - 1; i >= 0; i--)
                if (filters[i].Column == this) filters.RemoveAt(i);
        }
    }

    /// <summary>
    /// Telerik's ExportFormat also offers Csv, Html and Text; this stub knows only ExcelML, and
    /// Export writes ExcelML without reading Format.
    /// </summary>
    public enum ExportFormat { ExcelML }

    public enum ExportElement { HeaderRow, HeaderCell, Row, Cell }

    public class GridViewExportOptions
    {
        public ExportFormat Format { get; set; }
        public Encoding Encoding { get; set; } = Encoding.UTF8;
        public bool ShowColumnHeaders { get; set; } = true;
        // The DataGrid has no footers or groups, so these write nothing.
        public bool ShowColumnFooters { get; set; }
        public bool ShowGroupFooters { get; set; }
    }

    public class GridViewExcelMLVisualExportParameters
    {
        /// <summary>Id of an ExcelMLStyle given to the exported row or cell.</summary>
        public string StyleId { get; set; }
    }

    public class GridViewElementExportingEventArgs : EventArgs
    {
        public GridViewElementExportingEventArgs(ExportElement element, object value, object context)
        {
            Element = element;
            Value = value;
            Context = context;
        }

        public ExportElement Element { get; }
        /// <summary>The row's item for rows, the cell value (replaceable) for cells.</summary>
        public object Value { get; set; }
        public object Context { get; }
        public object VisualParameters { get; } = new GridViewExcelMLVisualExportParameters();
    }

    public class GridViewElementExportedEventArgs : EventArgs
    {
        public GridViewElementExportedEventArgs(ExportElement element, object context, TextWriter writer)
        {
            Element = element;
            Context = context;
            Writer = writer;
        }

        public ExportElement Element { get; }
        /// <summary>The row's item (null for the header row).</summary>
        public object Context { get; }
        /// <summary>Writes raw ExcelML after the element.</summary>
        public TextWriter Writer { get; }
    }
}

namespace Telerik.Windows.Controls.GridView
{
    public enum MergedCellsDirection { None, Horizontal, Vertical }

    public class GridViewDataControl : DataGrid
    {
        public GridViewDataControl()
        {
            CanUserAddRows = false; // Items holds the data items only
            Columns = new GridViewColumnCollection(this);
            FilterDescriptors = new FilterDescriptorCollection(this);
        }

        /// <summary>The declared GridViewDataColumns (auto-generated columns stay in the DataGrid's own list).</summary>
        public new GridViewColumnCollection Columns { get; }

        public FilterDescriptorCollection FilterDescriptors { get; }

        public event EventHandler<ExcelMLStylesEventArgs> InitializingExcelMLStyles;
        public event EventHandler<GridViewElementExportingEventArgs> ElementExporting;
        public event EventHandler<GridViewElementExportedEventArgs> ElementExported;

        /// <summary>
        /// Writes the rows to the stream once the dispatcher is idle, then closes the stream if asked and calls back.
        /// </summary>
        public void ExportAsync(Stream stream, Action callback, GridViewExportOptions options, bool shouldDisposeStream)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                try { Export(stream, options); }
                finally { if (shouldDisposeStream) stream.Dispose(); }
                callback?.Invoke();
            }));
        }

        public void Export(Stream stream, GridViewExportOptions options)
        {
            var styles = new ExcelMLStylesEventArgs();
            InitializingExcelMLStyles?.Invoke(this, styles);
            List<DataGridColumn> columns = base.Columns.Where(c => c.Visibility == Visibility.Visible).OrderBy(c => c.DisplayIndex).ToList();
            using (var writer = new StreamWriter(stream, options.Encoding ?? Encoding.UTF8, 4096, true))
            {
                writer.Write($"<?xml version=\"1.0\" encoding=\"{writer.Encoding.WebName}\"?>\r\n<?mso-application progid=\"Excel.Sheet\"?>\r\n");
                writer.Write("<Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\">\r\n<Styles>");
                foreach (ExcelMLStyle style in styles.Styles) style.Write(writer);
                writer.Write("</Styles>\r\n<Worksheet ss:Name=\"Sheet1\"><Table>\r\n");
                if (options.ShowColumnHeaders)
                    WriteRow(writer, ExportElement.HeaderRow, ExportElement.HeaderCell, null, columns.Select(c => c.Header));
                foreach (object item in Items)
                {
                    if (item != CollectionView.NewItemPlaceholder)
                        WriteRow(writer, ExportElement.Row, ExportElement.Cell, item, columns.Select(c => c.OnCopyingCellClipboardContent(item)));
                }
                writer.Write("</Table></Worksheet>\r\n</Workbook>");
            }
        }

        private void WriteRow(TextWriter writer, ExportElement rowElement, ExportElement cellElement, object item, IEnumerable<object> values)
        {
            var row = new GridViewElementExportingEventArgs(rowElement, item, item);
            ElementExporting?.Invoke(this, row);
            writer.Write("<Row" + StyleAttribute(row) + ">");
            foreach (object cellValue in values)
            {
                var cell = new GridViewElementExportingEventArgs(cellElement, cellValue, item);
                ElementExporting?.Invoke(this, cell);
                object value = cell.Value;
                bool number = value is int || value is long || value is short || value is byte || value is double || value is float || value is decimal;
                string text = number ? Convert.ToString(value, CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.CurrentCulture);
                writer.Write($"<Cell{StyleAttribute(cell)}><Data ss:Type=\"{(number ? "Number" : "String")}\">{SecurityElement.Escape(text ?? "")}</Data></Cell>");
                ElementExported?.Invoke(this, new GridViewElementExportedEventArgs(cellElement, item, writer));
            }
            writer.Write("</Row>\r\n");
            ElementExported?.Invoke(this, new GridViewElementExportedEventArgs(rowElement, item, writer));
        }

        private static string StyleAttribute(GridViewElementExportingEventArgs e)
        {
            string id = (e.VisualParameters as GridViewExcelMLVisualExportParameters)?.StyleId;
            return id == null ? "" : $" ss:StyleID=\"{SecurityElement.Escape(id)}\"";
        }
    }

    public class GridViewColumnCollection : Collection<GridViewDataColumn>
    {
        private readonly GridViewDataControl owner;

        internal GridViewColumnCollection(GridViewDataControl owner) { this.owner = owner; }

        protected override void InsertItem(int index, GridViewDataColumn column)
        {
            base.InsertItem(index, column);
            column.Owner = owner;
            ((DataGrid)owner).Columns.Insert(Math.Min(index, ((DataGrid)owner).Columns.Count), column);
        }

        protected override void RemoveItem(int index)
        {
            ((DataGrid)owner).Columns.Remove(this[index]);
            this[index].Owner = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            while (Count > 0) RemoveItem(Count - 1);
        }

        protected override void SetItem(int index, GridViewDataColumn column)
        {
            RemoveItem(index);
            InsertItem(index, column);
        }
    }

    /// <summary>A filter of one column: items for which Predicate is false are hidden.</summary>
    public class FilterDescriptor
    {
        /// <summary>
        /// Telerik's FilterDescriptor names a member, an operator and a value; this stub's
        /// descriptor carries a column and a Predicate instead, and the grid keeps an item only
        /// when every descriptor's predicate returns true.
        /// </summary>
        public GridViewDataColumn Column { get; set; }
        public Predicate<object> Predicate { get; set; }
    }

    public class FilterDescriptorCollection : Collection<FilterDescriptor>
    {
        private readonly GridViewDataControl owner;
        private int suspended;

        internal FilterDescriptorCollection(GridViewDataControl owner) { this.owner = owner; }

        /// <summary>Holds back refiltering until ResumeNotifications.</summary>
        public void SuspendNotifications() => suspended++;

        public void ResumeNotifications()
        {
            if (suspended > 0) suspended--;
            Refilter();
        }

        protected override void InsertItem(int index, FilterDescriptor item) { base.InsertItem(index, item); Refilter(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); Refilter(); }
        protected override void SetItem(int index, FilterDescriptor item) { base.SetItem(index, item); Refilter(); }
        protected override void ClearItems() { base.ClearItems(); Refilter(); }

        private void Refilter()
        {
            if (suspended > 0) return;
            List<FilterDescriptor> filters = this.ToList();
            owner.Items.Filter = filters.Count == 0 ? null : (Predicate<object>)(o => filters.All(f => f.Predicate(o)));
        }
    }

    public enum ExcelMLHorizontalAlignment { Automatic, Left, Center, Right }

    public enum ExcelMLVerticalAlignment { Automatic, Top, Center, Bottom }

    public class ExcelMLStylesEventArgs : EventArgs
    {
        public Collection<ExcelMLStyle> Styles { get; } = new Collection<ExcelMLStyle>();
    }

    public class ExcelMLStyle
    {
        public ExcelMLStyle(string id) { Id = id; }

        public string Id { get; }
        public ExcelMLAlignment Alignment { get; } = new ExcelMLAlignment();
        public ExcelMLFont Font { get; } = new ExcelMLFont();

        internal void Write(TextWriter writer)
        {
            writer.Write($"<Style ss:ID=\"{SecurityElement.Escape(Id)}\"><Alignment");
            if (Alignment.Horizontal != ExcelMLHorizontalAlignment.Automatic) writer.Write($" ss:Horizontal=\"{Alignment.Horizontal}\"");
            if (Alignment.Vertical != ExcelMLVerticalAlignment.Automatic) writer.Write($" ss:Vertical=\"{Alignment.Vertical}\"");
            writer.Write("/><Font");
            if (Font.Size > 0) writer.Write($" ss:Size=\"{Font.Size.ToString(CultureInfo.InvariantCulture)}\"");
            if (Font.Bold) writer.Write(" ss:Bold=\"1\"");
            writer.Write("/></Style>");
        }
    }

    public class ExcelMLAlignment
    {
        public ExcelMLHorizontalAlignment Horizontal { get; set; }
        public ExcelMLVerticalAlignment Vertical { get; set; }
    }

    public class ExcelMLFont
    {
        public double Size { get; set; }
        public bool Bold { get; set; }
    }
}
