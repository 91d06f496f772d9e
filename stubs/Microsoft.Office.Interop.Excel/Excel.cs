// Stand-in for Excel and its automation objects (Microsoft.Office.Interop.Excel), which need Excel
// itself. Only the members the program calls are here; the workbooks are NPOI HSSF workbooks and
// SaveAs writes a real .xls file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlFileFormat
    {
        xlWorkbookNormal = -4143
    }

    public enum XlSaveAsAccessMode
    {
        xlNoChange = 1
    }

    public class ApplicationClass
    {
        private readonly Workbooks workbooks;

        public ApplicationClass()
        {
            workbooks = new Workbooks(this);
        }

        internal Workbook ActiveWorkbook { get; set; }

        public Workbooks Workbooks
        {
            get { return workbooks; }
        }

        public bool Visible { get; set; }

        public bool DisplayAlerts { get; set; }

        /// <summary>
        /// All the cells of the active workbook's active sheet.
        /// </summary>
        public Range Cells
        {
            get { return new Range(ActiveWorkbook.ActiveWorksheet, 1, 1, 65536, 256); }
        }

        public Range get_Range(object Cell1, object Cell2)
        {
            Range first = (Range)Cell1;
            Range last = (Range)Cell2;
            return new Range(first.Sheet,
                Math.Min(first.FirstRow, last.FirstRow), Math.Min(first.FirstColumn, last.FirstColumn),
                Math.Max(first.LastRow, last.LastRow), Math.Max(first.LastColumn, last.LastColumn));
        }

        public void Quit()
        {
            ActiveWorkbook = null;
        }
    }

    public class Workbooks
    {
        private readonly ApplicationClass app;

        internal Workbooks(ApplicationClass app)
        {
            this.app = app;
        }

        /// <summary>
        /// A new workbook holds Sheet1, Sheet2 and Sheet3, with Sheet1 active.
        /// </summary>
        public Workbook Add(object Template)
        {
            HSSFWorkbook book = new HSSFWorkbook();
            for (int i = 1; i <= 3; i++)
            {
                book.CreateSheet("Sheet" + i);
            }
            app.ActiveWorkbook = new Workbook(book);
            return app.ActiveWorkbook;
        }
    }

    public class Workbook
    {
        internal readonly HSSFWorkbook Book;
        private readonly Dictionary<short, ICellStyle> fills = new Dictionary<short, ICellStyle>();

        internal Workbook(HSSFWorkbook book)
        {
            Book = book;
        }

        public Sheets Sheets
        {
            get { return new Sheets(this); }
        }

        public object ActiveSheet
        {
            get { return ActiveWorksheet; }
        }

        internal Worksheet ActiveWorksheet
        {
            get { return new Worksheet(this, Book.GetSheetAt(Book.ActiveSheetIndex)); }
        }

        /// <summary>
        /// One solid fill style for each palette colour, shared by the cells filled with it.
        /// </summary>
        internal ICellStyle FillStyle(short colorIndex)
        {
            ICellStyle style;
            if (!fills.TryGetValue(colorIndex, out style))
            {
                style = Book.CreateCellStyle();
                style.FillForegroundColor = colorIndex;
                style.FillPattern = FillPattern.SolidForeground;
                fills[colorIndex] = style;
            }
            return style;
        }

        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage, object TextVisualLayout)
        {
            using (FileStream fs = new FileStream((string)Filename, FileMode.Create, FileAccess.Write))
            {
                Book.Write(fs);
            }
        }

        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            Book.Close();
        }
    }

    public class Sheets
    {
        private readonly Workbook workbook;

        internal Sheets(Workbook workbook)
        {
            this.workbook = workbook;
        }

        /// <summary>
        /// A sheet by name, or by its 1-based position. A missing one fails as Excel's does.
        /// </summary>
        public object this[object Index]
        {
            get
            {
                ISheet sheet = Index is string
                    ? workbook.Book.GetSheet((string)Index)
                    : workbook.Book.GetSheetAt(Convert.ToInt32(Index) - 1);
                if (sheet == null)
                {
                    throw new COMException("Invalid index.", unchecked((int)0x8002000B));
                }
                return new Worksheet(workbook, sheet);
            }
        }
    }

    public class Worksheet
    {
        internal readonly Workbook Workbook;
        internal readonly ISheet Sheet;

        internal Worksheet(Workbook workbook, ISheet sheet)
        {
            Workbook = workbook;
            Sheet = sheet;
        }

        public void Delete()
        {
            Workbook.Book.RemoveSheetAt(Workbook.Book.GetSheetIndex(Sheet));
        }

        internal ICell Cell(int row, int column)
        {
            IRow sheetRow = Sheet.GetRow(row - 1) ?? Sheet.CreateRow(row - 1);
            return sheetRow.GetCell(column - 1) ?? sheetRow.CreateCell(column - 1);
        }
    }

    /// <summary>
    /// A block of cells, rows and columns 1-based as in Excel.
    /// </summary>
    public class Range
    {
        internal readonly Worksheet Sheet;
        internal readonly int FirstRow, FirstColumn, LastRow, LastColumn;

        internal Range(Worksheet sheet, int firstRow, int firstColumn, int lastRow, int lastColumn)
        {
            Sheet = sheet;
            FirstRow = firstRow;
            FirstColumn = firstColumn;
            LastRow = lastRow;
            LastColumn = lastColumn;
        }

        /// <summary>
        /// Reads as the cell at that position in the range; setting it sets the cell's value. A
        /// string starting with an apostrophe is stored as text without it, and null empties the
        /// cell.
        /// </summary>
        public object this[object RowIndex, object ColumnIndex]
        {
            get
            {
                int row = FirstRow + Convert.ToInt32(RowIndex) - 1;
                int column = FirstColumn + Convert.ToInt32(ColumnIndex) - 1;
                return new Range(Sheet, row, column, row, column);
            }
            set
            {
                Range target = (Range)this[RowIndex, ColumnIndex];
                ICell cell = Sheet.Cell(target.FirstRow, target.FirstColumn);
                if (value == null)
                {
                    cell.SetCellType(CellType.Blank);
                    return;
                }
                string text = value.ToString();
                cell.SetCellValue(text.StartsWith("'") ? text.Substring(1) : text);
            }
        }

        public Interior Interior
        {
            get { return new Interior(this); }
        }
    }

    public class Interior
    {
        private readonly Range range;
        private object color;

        internal Interior(Range range)
        {
            this.range = range;
        }

        /// <summary>
        /// 0xBBGGRR. Fills the range with the nearest colour of the workbook's palette.
        /// </summary>
        public object Color
        {
            get { return color; }
            set
            {
                color = value;
                int rgb = Convert.ToInt32(value);
                HSSFPalette palette = range.Sheet.Workbook.Book.GetCustomPalette();
                short index = palette.FindSimilarColor((byte)(rgb & 0xFF), (byte)((rgb >> 8) & 0xFF), (byte)((rgb >> 16) & 0xFF)).Indexed;
                ICellStyle style = range.Sheet.Workbook.FillStyle(index);
                for (int row = range.FirstRow; row <= range.LastRow; row++)
                {
                    for (int column = range.FirstColumn; column <= range.LastColumn; column++)
                    {
                        range.Sheet.Cell(row, column).CellStyle = style;
                    }
                }
            }
        }
    }
}
