// Stand-in for the org.in2bits.MyXls library, which no registry serves: only the members that
// FrmMain.SaveDataToExcel calls, writing a real .xls through NPOI's HSSF.
using System;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;

namespace org.in2bits.MyXls
{
    public enum HorizontalAlignments { Centered = HorizontalAlignment.Center }

    public enum VerticalAlignments { Centered = VerticalAlignment.Center }

    public class XlsDocument
    {
        internal HSSFWorkbook book = new HSSFWorkbook();
        public string FileName;
        public Workbook Workbook;

        public XlsDocument()
        {
            Workbook = new Workbook(this);
        }

        public XF NewXF()
        {
            return new XF(this);
        }

        /// <summary>
        /// Writes FileName into the working directory.
        /// </summary>
        public void Save()
        {
            using (FileStream fs = File.Create(FileName))
            {
                book.Write(fs);
            }
        }
    }

    public class Workbook
    {
        public Worksheets Worksheets;

        internal Workbook(XlsDocument doc)
        {
            Worksheets = new Worksheets(doc);
        }
    }

    public class Worksheets
    {
        private XlsDocument doc;

        internal Worksheets(XlsDocument doc)
        {
            this.doc = doc;
        }

        public Worksheet AddNamed(string name)
        {
            return new Worksheet(doc.book.CreateSheet(name));
        }
    }

    public class Worksheet
    {
        internal ISheet sheet;
        public Cells Cells;

        internal Worksheet(ISheet sheet)
        {
            this.sheet = sheet;
            Cells = new Cells(sheet);
        }

        public void AddColumnInfo(ColumnInfo info)
        {
            for (int i = info.ColumnIndexStart; i <= info.ColumnIndexEnd; i++)
            {
                sheet.SetColumnWidth(i, info.Width);
            }
        }
    }

    /// <summary>
    /// Rows and columns count from 1.
    /// </summary>
    public class Cells
    {
        private ISheet sheet;

        internal Cells(ISheet sheet)
        {
            this.sheet = sheet;
        }

        public void AddValueCellXF(int row, int column, object value, XF xf)
        {
            IRow r = sheet.GetRow(row - 1) ?? sheet.CreateRow(row - 1);
            ICell cell = r.CreateCell(column - 1);
            if (value is string)
            {
                cell.SetCellValue((string)value);
            }
            else
            {
                cell.SetCellValue(Convert.ToDouble(value));
            }
            cell.CellStyle = xf.Style();
        }
    }

    /// <summary>
    /// Column indexes count from 0; Width is in 1/256 of a character.
    /// </summary>
    public class ColumnInfo
    {
        public int ColumnIndexStart;
        public int ColumnIndexEnd;
        public int Width;

        public ColumnInfo(XlsDocument doc, Worksheet sheet)
        {
        }
    }

    public class Font
    {
        public short Height;
        public short ColorIndex;
    }

    /// <summary>
    /// A cell format; its NPOI style is made at its first use, so set it before adding cells.
    /// </summary>
    public class XF
    {
        private XlsDocument doc;
        private ICellStyle style;
        public HorizontalAlignments HorizontalAlignment;
        public VerticalAlignments VerticalAlignment;
        public short Pattern;
        public bool UseBorder;
        public short TopLineStyle;
        public short BottomLineStyle;
        public short LeftLineStyle;
        public short RightLineStyle;
        public Font Font = new Font();

        internal XF(XlsDocument doc)
        {
            this.doc = doc;
        }

        internal ICellStyle Style()
        {
            if (style == null)
            {
                style = doc.book.CreateCellStyle();
                style.Alignment = (HorizontalAlignment)HorizontalAlignment;
                style.VerticalAlignment = (VerticalAlignment)VerticalAlignment;
                style.FillPattern = (FillPattern)Pattern;
                style.FillForegroundColor = HSSFColor.White.Index;
                if (UseBorder)
                {
                    style.BorderTop = (BorderStyle)TopLineStyle;
                    style.BorderBottom = (BorderStyle)BottomLineStyle;
                    style.BorderLeft = (BorderStyle)LeftLineStyle;
                    style.BorderRight = (BorderStyle)RightLineStyle;
                }
                IFont font = doc.book.CreateFont();
                font.FontHeight = Font.Height;
                font.Color = Font.ColorIndex;
                style.SetFont(font);
            }
            return style;
        }
    }
}
