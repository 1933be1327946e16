/*
 * Stands in for Aspose.Cells: a Workbook opened from an ExcelML (SpreadsheetML 2003 XML) file, as the grid
 * export writes it, whose cells, column widths, row heights and pictures can be changed and which saves as
 * .xlsx. Rows and columns are counted from 0, sizes in pixels. The work is handed to ClosedXML.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ClosedXML.Excel;
using ClosedXML.Excel.Drawings;

namespace Aspose.Cells
{
    public enum SaveFormat { Xlsx }

    public class Workbook : IDisposable
    {
        private static readonly XNamespace ss = "urn:schemas-microsoft-com:office:spreadsheet";
        private readonly XLWorkbook book = new XLWorkbook();
        private readonly Dictionary<string, XElement> styles;

        /// <summary>
        /// This reads only an ExcelML (SpreadsheetML 2003 XML) file, while Aspose.Cells' Workbook
        /// also opens binary and Open XML workbooks.
        /// </summary>
        public Workbook(string file)
        {
            XElement root = XDocument.Load(file).Root;
            styles = (root.Element(ss + "Styles")?.Elements(ss + "Style") ?? Enumerable.Empty<XElement>())
                .ToDictionary(s => (string)s.Attribute(ss + "ID"));
            var sheets = new List<Worksheet>();
            foreach (XElement sheetElement in root.Elements(ss + "Worksheet"))
            {
                IXLWorksheet sheet = book.AddWorksheet((string)sheetElement.Attribute(ss + "Name") ?? "Sheet" + (sheets.Count + 1));
                int row = 0;
                foreach (XElement rowElement in sheetElement.Element(ss + "Table")?.Elements(ss + "Row") ?? Enumerable.Empty<XElement>())
                {
                    row = (int?)rowElement.Attribute(ss + "Index") ?? row + 1;
                    ApplyStyle(sheet.Row(row).Style, rowElement);
                    int column = 0;
                    foreach (XElement cellElement in rowElement.Elements(ss + "Cell"))
                    {
                        column = (int?)cellElement.Attribute(ss + "Index") ?? column + 1;
                        IXLCell cell = sheet.Cell(row, column);
                        XElement data = cellElement.Element(ss + "Data");
                        if (data != null)
                        {
                            if ((string)data.Attribute(ss + "Type") == "Number" && double.TryParse(data.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
                                cell.Value = number;
                            else
                                cell.Value = data.Value;
                        }
                        ApplyStyle(cell.Style, cellElement);
                    }
                }
                sheets.Add(new Worksheet(sheet));
            }
            Worksheets = sheets;
        }

        /// <summary>
        /// Indexed by position only; Aspose's WorksheetCollection can also be indexed by sheet
        /// name.
        /// </summary>
        public IReadOnlyList<Worksheet> Worksheets { get; }

        /// <summary>
        /// The format argument is ignored and the file is always written as .xlsx, while Aspose
        /// writes the format asked for.
        /// </summary>
        public void Save(string file, SaveFormat format)
        {
            // Saved through a stream: ClosedXML refuses file names that do not end in .xlsx.
            using (FileStream stream = File.Create(file)) book.SaveAs(stream);
        }

        public void Dispose() => book.Dispose();

        /// <summary>
        /// Only horizontal and vertical alignment, font size and bold are carried over from a
        /// style. Aspose loads the rest of the style as well, such as borders, fills and number
        /// formats.
        /// </summary>
        private void ApplyStyle(IXLStyle style, XElement element)
        {
            string id = (string)element.Attribute(ss + "StyleID");
            if (id == null || !styles.TryGetValue(id, out XElement definition)) return;
            XElement alignment = definition.Element(ss + "Alignment"), font = definition.Element(ss + "Font");
            if (Enum.TryParse((string)alignment?.Attribute(ss + "Horizontal"), out XLAlignmentHorizontalValues horizontal))
                style.Alignment.Horizontal = horizontal;
            if (Enum.TryParse((string)alignment?.Attribute(ss + "Vertical"), out XLAlignmentVerticalValues vertical))
                style.Alignment.Vertical = vertical;
            if (double.TryParse((string)font?.Attribute(ss + "Size"), NumberStyles.Float, CultureInfo.InvariantCulture, out double size))
                style.Font.FontSize = size;
            if ((string)font?.Attribute(ss + "Bold") == "1")
                style.Font.Bold = true;
        }
    }

    public class Worksheet
    {
        internal Worksheet(IXLWorksheet sheet)
        {
            Cells = new Cells(sheet);
            Pictures = new PictureCollection(sheet);
        }

        public Cells Cells { get; }
        public PictureCollection Pictures { get; }
    }

    public class Cells
    {
        // Column width in characters of the default font: pixels = width * 7 + 5.
        private const double CharPixels = 7, PaddingPixels = 5;
        private readonly IXLWorksheet sheet;

        internal Cells(IXLWorksheet sheet) { this.sheet = sheet; }

        public Cell this[int row, int column] => new Cell(sheet.Cell(row + 1, column + 1), row, column);

        public int GetColumnWidthPixel(int column) => (int)Math.Round(sheet.Column(column + 1).Width * CharPixels + PaddingPixels);

        public void SetColumnWidthPixel(int column, int pixels) => sheet.Column(column + 1).Width = Math.Max(0, (pixels - PaddingPixels) / CharPixels);

        // Row height in points: 3 points are 4 pixels.
        public int GetRowHeightPixel(int row) => (int)Math.Round(sheet.Row(row + 1).Height * 4 / 3);

        public void SetRowHeightPixel(int row, int pixels) => sheet.Row(row + 1).Height = pixels * 3 / 4.0;
    }

    public class Cell
    {
        private readonly IXLCell cell;

        internal Cell(IXLCell cell, int row, int column)
        {
            this.cell = cell;
            Row = row;
            Column = column;
        }

        public int Row { get; }
        public int Column { get; }

        public void PutValue(string value) => cell.Value = value;
    }

    public class PictureCollection
    {
        private readonly IXLWorksheet sheet;
        private readonly List<Picture> pictures = new List<Picture>();

        internal PictureCollection(IXLWorksheet sheet) { this.sheet = sheet; }

        public Picture this[int index] => pictures[index];

        /// <summary>Adds the image in the stream (read from its start) at the top left of the cell; returns its index.</summary>
        public int Add(int upperLeftRow, int upperLeftColumn, Stream stream)
        {
            var copy = new MemoryStream();
            stream.Position = 0;
            stream.CopyTo(copy);
            copy.Position = 0;
            pictures.Add(new Picture(sheet.AddPicture(copy), sheet.Cell(upperLeftRow + 1, upperLeftColumn + 1)));
            return pictures.Count - 1;
        }
    }

    public class Picture
    {
        private readonly IXLPicture picture;
        private readonly IXLCell cell;
        private int top;

        internal Picture(IXLPicture picture, IXLCell cell)
        {
            this.picture = picture;
            this.cell = cell;
            picture.MoveTo(cell, 0, 0);
        }

        /// <summary>Offset in pixels from the top of the picture's cell.</summary>
        public int Top
        {
            get { return top; }
            set { top = value; picture.MoveTo(cell, 0, value); }
        }

        public int Width
        {
            get { return picture.Width; }
            set { picture.Width = value; }
        }

        public int Height
        {
            get { return picture.Height; }
            set { picture.Height = value; }
        }
    }
}
