// Stand-in for Excel's Windows, Window and Range objects as code reaches them late-bound:
// Window.ActiveCell and Window.RangeSelection, Range.Address(RowAbsolute, ColumnAbsolute,
// ReferenceStyle), Range.Range(Cell1, Cell2) (relative to the range), Range.Value and
// Range.NumberFormat, over a worksheet of a real .xlsx read with ClosedXML.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using ClosedXML.Excel;

namespace Excel
{
    /// <summary>The windows of a workbook, 1-based.</summary>
    public class Windows
    {
        private readonly List<Window> m_items = new List<Window>();

        internal Windows(Workbook parent)
        {
            Parent = parent;
        }

        public Workbook Parent { get; }

        public int Count => m_items.Count;

        public Window this[object index]
        {
            get
            {
                int i = Convert.ToInt32(index);
                if (i < 1 || i > m_items.Count) throw new ArgumentOutOfRangeException(nameof(index));
                return m_items[i - 1];
            }
        }

        internal void Add(Window window) => m_items.Add(window);
    }

    /// <summary>A workbook window showing one sheet with a selection on it.</summary>
    public class Window
    {
        internal Window(Workbook parent, Range selection)
        {
            Parent = parent;
            RangeSelection = selection;
        }

        public Workbook Parent { get; }

        /// <summary>The selected range.</summary>
        public Range RangeSelection { get; }

        /// <summary>The active cell: the first cell of the selection.</summary>
        public Range ActiveCell
        {
            get
            {
                Range.Area first = RangeSelection.Areas[0];
                return new Range(RangeSelection.Worksheet, new List<Range.Area> { new Range.Area(first.Top, first.Left, first.Top, first.Left) });
            }
        }
    }

    /// <summary>
    /// The address part of a range. It is a base class of Range only because an indexed property
    /// (a property with arguments, as Address and Range are reached late-bound) takes the one name
    /// its class gives all indexers.
    /// </summary>
    public abstract class RangeAddress
    {
        internal const int MaxRows = 1048576, MaxColumns = 16384;
        private const int xlA1 = 1, xlR1C1 = -4150;

        /// <summary>A rectangle of cells, 1-based and inclusive.</summary>
        public struct Area
        {
            public readonly int Top, Left, Bottom, Right;

            public Area(int top, int left, int bottom, int right)
            {
                Top = Math.Min(top, bottom);
                Bottom = Math.Max(top, bottom);
                Left = Math.Min(left, right);
                Right = Math.Max(left, right);
            }
        }

        internal RangeAddress(List<Area> areas)
        {
            Areas = areas;
        }

        internal List<Area> Areas { get; }

        /// <summary>
        /// Address(RowAbsolute, ColumnAbsolute, ReferenceStyle): the areas' references joined by
        /// commas, e.g. "$A$2:$D$20" or, in xlR1C1 style, "R2C1:R20C4"; whole columns and rows as
        /// "$A:$D"/"C1:C4" and "$2:$5"/"R2:R5". A missing argument takes Excel's default
        /// (absolute, xlA1); the defaults let Mono's binder take Missing.Value for them.
        /// </summary>
        [IndexerName("Address")]
        public string this[object rowAbsolute = null, object columnAbsolute = null, object referenceStyle = null]
        {
            get
            {
                bool rowAbs = IsMissing(rowAbsolute) || Convert.ToBoolean(rowAbsolute);
                bool colAbs = IsMissing(columnAbsolute) || Convert.ToBoolean(columnAbsolute);
                int style = IsMissing(referenceStyle) ? xlA1 : Convert.ToInt32(referenceStyle);
                if (style != xlA1 && style != xlR1C1) throw new ArgumentException("Unknown reference style.", nameof(referenceStyle));
                return string.Join(",", Areas.Select(a => Format(a, rowAbs, colAbs, style == xlR1C1)));
            }
        }

        internal static bool IsMissing(object value) => value == null || value is Missing;

        private static string Format(Area a, bool rowAbs, bool colAbs, bool r1c1)
        {
            Func<int, string> row = r => r1c1 ? "R" + (rowAbs ? r.ToString() : Offset(r)) : (rowAbs ? "$" : "") + r;
            Func<int, string> col = c => r1c1 ? "C" + (colAbs ? c.ToString() : Offset(c)) : (colAbs ? "$" : "") + ColumnName(c);
            Func<string, string, string> span = (first, last) => first == last && r1c1 ? first : first + ":" + last;
            if (a.Left == 1 && a.Right == MaxColumns) return span(row(a.Top), row(a.Bottom));
            if (a.Top == 1 && a.Bottom == MaxRows) return span(col(a.Left), col(a.Right));
            string topLeft = r1c1 ? row(a.Top) + col(a.Left) : col(a.Left) + row(a.Top);
            string bottomRight = r1c1 ? row(a.Bottom) + col(a.Right) : col(a.Right) + row(a.Bottom);
            return a.Top == a.Bottom && a.Left == a.Right ? topLeft : topLeft + ":" + bottomRight;
        }

        // A relative R1C1 reference is counted from the sheet's first cell.
        private static string Offset(int n) => n == 1 ? "" : "[" + (n - 1) + "]";

        internal static string ColumnName(int column)
        {
            StringBuilder name = new StringBuilder();
            for (; column > 0; column = (column - 1) / 26) name.Insert(0, (char)('A' + (column - 1) % 26));
            return name.ToString();
        }

        private static readonly Regex s_reference = new Regex(@"^\$?([A-Za-z]{0,3})\$?([0-9]*)$");

        /// <summary>Reads an A1 reference ("B2", "$A$1:$D$20", "A:D", "2:5", "A1:B2,D4").</summary>
        internal static List<Area> Parse(string reference)
        {
            List<Area> areas = new List<Area>();
            foreach (string part in reference.Split(','))
            {
                string[] ends = part.Trim().Split(':');
                if (ends.Length > 2) throw new ArgumentException("Bad reference: " + reference);
                int r1, c1, r2, c2;
                ParseCell(ends[0], reference, out r1, out c1);
                if (ends.Length == 1)
                {
                    if (r1 == 0 || c1 == 0) throw new ArgumentException("Bad reference: " + reference);
                    r2 = r1;
                    c2 = c1;
                }
                else
                {
                    ParseCell(ends[1], reference, out r2, out c2);
                    if ((r1 == 0) != (r2 == 0) || (c1 == 0) != (c2 == 0)) throw new ArgumentException("Bad reference: " + reference);
                }
                if (r1 == 0) { r1 = 1; r2 = MaxRows; }      // whole columns
                if (c1 == 0) { c1 = 1; c2 = MaxColumns; }   // whole rows
                areas.Add(new Area(r1, c1, r2, c2));
            }
            return areas;
        }

        private static void ParseCell(string text, string reference, out int row, out int column)
        {
            Match match = s_reference.Match(text.Trim());
            if (!match.Success || match.Groups[1].Length + match.Groups[2].Length == 0)
                throw new ArgumentException("Bad reference: " + reference);
            column = 0;
            foreach (char c in match.Groups[1].Value.ToUpperInvariant()) column = column * 26 + (c - 'A' + 1);
            row = match.Groups[2].Length > 0 ? int.Parse(match.Groups[2].Value) : 0;
            if (row > MaxRows || column > MaxColumns) throw new ArgumentException("Bad reference: " + reference);
        }
    }

    /// <summary>One or more areas of cells on a worksheet.</summary>
    public class Range : RangeAddress
    {
        // Number formats Excel builds in, by id (ECMA-376 18.8.30), as Excel shows them in en-US.
        private static readonly Dictionary<int, string> s_builtInFormats = new Dictionary<int, string>
        {
            { 0, "General" }, { 1, "0" }, { 2, "0.00" }, { 3, "#,##0" }, { 4, "#,##0.00" }, { 9, "0%" }, { 10, "0.00%" },
            { 11, "0.00E+00" }, { 12, "# ?/?" }, { 13, "# ??/??" }, { 14, "m/d/yyyy" }, { 15, "d-mmm-yy" }, { 16, "d-mmm" },
            { 17, "mmm-yy" }, { 18, "h:mm AM/PM" }, { 19, "h:mm:ss AM/PM" }, { 20, "h:mm" }, { 21, "h:mm:ss" },
            { 22, "m/d/yyyy h:mm" }, { 37, "#,##0 ;(#,##0)" }, { 38, "#,##0 ;[Red](#,##0)" }, { 39, "#,##0.00;(#,##0.00)" },
            { 40, "#,##0.00;[Red](#,##0.00)" }, { 45, "mm:ss" }, { 46, "[h]:mm:ss" }, { 47, "mmss.0" }, { 48, "##0.0E+0" }, { 49, "@" }
        };

        internal Range(IXLWorksheet worksheet, List<Area> areas) : base(areas)
        {
            Worksheet = worksheet;
        }

        internal IXLWorksheet Worksheet { get; }

        /// <summary>
        /// Range(Cell1, Cell2): the cells that the A1 reference Cell1 (or the block from Cell1 to
        /// Cell2) names, counted from the first cell of this range, e.g. "B2" of a range starting
        /// at C5 is D6.
        /// </summary>
        [IndexerName("Range")]
        public Range this[object cell1, object cell2 = null]
        {
            get
            {
                List<Area> relative = Parse(cell1.ToString());
                if (!IsMissing(cell2))
                {
                    Area other = Parse(cell2.ToString())[0];
                    relative = new List<Area> { new Area(Math.Min(relative[0].Top, other.Top), Math.Min(relative[0].Left, other.Left), Math.Max(relative[0].Bottom, other.Bottom), Math.Max(relative[0].Right, other.Right)) };
                }
                Area origin = Areas[0];
                List<Area> areas = relative.Select(a => new Area(
                    Shift(a.Top, a.Bottom, origin.Top, MaxRows, true), Shift(a.Left, a.Right, origin.Left, MaxColumns, true),
                    Shift(a.Top, a.Bottom, origin.Top, MaxRows, false), Shift(a.Left, a.Right, origin.Left, MaxColumns, false))).ToList();
                return new Range(Worksheet, areas);
            }
        }

        // Whole rows or columns stay whole; other references move by the origin.
        private static int Shift(int first, int last, int origin, int max, bool start)
        {
            if (first == 1 && last == max) return start ? 1 : max;
            int value = (start ? first : last) + origin - 1;
            if (value > max) throw new ArgumentException("The reference lies outside the sheet.");
            return value;
        }

        /// <summary>
        /// The value of the first cell of a single cell (null when empty, double, string, bool,
        /// DateTime for dates and times, an Int32 error code for errors), or a 1-based
        /// object[rows, columns] of the first area's values.
        /// </summary>
        public object Value
        {
            get
            {
                Area a = Areas[0];
                if (a.Top == a.Bottom && a.Left == a.Right) return ValueOf(Worksheet.Cell(a.Top, a.Left));
                Array values = Array.CreateInstance(typeof(object), new[] { a.Bottom - a.Top + 1, a.Right - a.Left + 1 }, new[] { 1, 1 });
                for (int r = a.Top; r <= a.Bottom; r++)
                    for (int c = a.Left; c <= a.Right; c++)
                        values.SetValue(ValueOf(Worksheet.Cell(r, c)), r - a.Top + 1, c - a.Left + 1);
                return values;
            }
        }

        /// <summary>The number format code of the cells ("General", "0.00", ...); null when they differ.</summary>
        public object NumberFormat
        {
            get
            {
                string format = null;
                foreach (Area a in Areas)
                    for (int r = a.Top; r <= a.Bottom; r++)
                        for (int c = a.Left; c <= a.Right; c++)
                        {
                            string cellFormat = FormatOf(Worksheet.Cell(r, c));
                            if (format != null && format != cellFormat) return null;
                            format = cellFormat;
                        }
                return format;
            }
        }

        private static object ValueOf(IXLCell cell)
        {
            XLCellValue value = cell.HasFormula ? cell.CachedValue : cell.Value;
            switch (value.Type)
            {
                case XLDataType.Blank: return null;
                case XLDataType.Boolean: return value.GetBoolean();
                case XLDataType.Number: return value.GetNumber();
                case XLDataType.Text: return value.GetText();
                case XLDataType.DateTime: return value.GetDateTime();
                case XLDataType.TimeSpan: return DateTime.FromOADate(value.GetTimeSpan().TotalDays);
                default: return ErrorCode(value.GetError());
            }
        }

        // Excel hands an error value over as the Int32 0x800A0000 + its xlErr number.
        private static int ErrorCode(XLError error)
        {
            int xlErr;
            switch (error)
            {
                case XLError.NullValue: xlErr = 2000; break;
                case XLError.DivisionByZero: xlErr = 2007; break;
                case XLError.IncompatibleValue: xlErr = 2015; break;
                case XLError.CellReference: xlErr = 2023; break;
                case XLError.NameNotRecognized: xlErr = 2029; break;
                case XLError.NumberInvalid: xlErr = 2036; break;
                default: xlErr = 2042; break;   // #N/A
            }
            return unchecked((int)0x800A0000) + xlErr;
        }

        private static string FormatOf(IXLCell cell)
        {
            IXLNumberFormat format = cell.Style.NumberFormat;
            if (!string.IsNullOrEmpty(format.Format)) return format.Format;
            return s_builtInFormats.TryGetValue(format.NumberFormatId, out string code) ? code : "General";
        }
    }
}
