// Stand-in for a running Excel (the Application → Workbooks → Workbook → Windows → Window →
// Range object model) as code reaches it late-bound through the Running Object Table. A
// workbook is a real .xlsx read with ClosedXML; ExcelApplication.Open opens one in the running
// application with a selection made on one of its sheets, and registers both in the table as
// Excel does: the workbook under a file moniker (its path), the application under an item
// moniker (its CLSID). Nothing is written back to the file.
using System;
using System.Collections.Generic;
using System.IO;
using ClosedXML.Excel;

namespace Excel
{
    /// <summary>The running Excel application.</summary>
    public class ExcelApplication
    {
        private const string c_applicationClsid = "{00024500-0000-0000-C000-000000000046}";
        private static readonly object s_lock = new object();
        private static ExcelApplication s_running;

        private readonly Workbooks m_workbooks;
        private int m_cookie;

        private ExcelApplication()
        {
            m_workbooks = new Workbooks(this);
        }

        /// <summary>The running application, or null when none runs.</summary>
        public static ExcelApplication Running
        {
            get { lock (s_lock) return s_running; }
        }

        /// <summary>
        /// Opens the .xlsx at path in the running application (starting one when none runs), shows
        /// the given sheet (by name; null for the first) in the workbook's window and selects
        /// range there (an A1 reference such as "A1:D20", "A:D", "2:5" or several areas joined by
        /// commas; the active cell is the first cell of the first area).
        /// </summary>
        public static Workbook Open(string path, string sheet, string range)
        {
            lock (s_lock)
            {
                if (s_running == null)
                {
                    s_running = new ExcelApplication();
                    s_running.m_cookie = RunningObjectTable.Instance.Register(0, s_running, Moniker.Item(c_applicationClsid));
                }
                // As in Excel, two open workbooks cannot share a name.
                if (s_running.m_workbooks.Contains(Path.GetFileName(path)))
                    throw new InvalidOperationException("A workbook named " + Path.GetFileName(path) + " is already open.");
                Workbook workbook = new Workbook(s_running, Path.GetFullPath(path), sheet, range);
                s_running.m_workbooks.Add(workbook);
                return workbook;
            }
        }

        public ExcelApplication Application => this;

        public Workbooks Workbooks => m_workbooks;

        /// <summary>Closes every workbook and leaves the Running Object Table.</summary>
        public void Quit()
        {
            lock (s_lock)
            {
                while (m_workbooks.Count > 0) m_workbooks[1].Close();
                if (m_cookie != 0) RunningObjectTable.Instance.Revoke(m_cookie);
                m_cookie = 0;
                if (s_running == this) s_running = null;
            }
        }
    }

    /// <summary>The open workbooks, 1-based as Excel's collections are.</summary>
    public class Workbooks
    {
        private readonly List<Workbook> m_items = new List<Workbook>();

        internal Workbooks(ExcelApplication application)
        {
            Application = application;
        }

        public ExcelApplication Application { get; }

        public int Count
        {
            get { lock (m_items) return m_items.Count; }
        }

        /// <summary>By 1-based position or by name.</summary>
        public Workbook this[object index]
        {
            get
            {
                lock (m_items)
                {
                    if (index is string name)
                        return m_items.Find(w => string.Equals(w.Name, name, StringComparison.OrdinalIgnoreCase))
                            ?? throw new ArgumentException("No workbook named " + name + ".");
                    int i = Convert.ToInt32(index);
                    if (i < 1 || i > m_items.Count) throw new ArgumentOutOfRangeException(nameof(index));
                    return m_items[i - 1];
                }
            }
        }

        internal bool Contains(string name)
        {
            lock (m_items) return m_items.Exists(w => string.Equals(w.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        internal void Add(Workbook workbook)
        {
            lock (m_items) m_items.Add(workbook);
        }

        internal void Remove(Workbook workbook)
        {
            lock (m_items) m_items.Remove(workbook);
        }
    }

    /// <summary>An open workbook with one window.</summary>
    public class Workbook
    {
        private readonly XLWorkbook m_book;
        private int m_cookie;

        internal Workbook(ExcelApplication application, string fullName, string sheet, string range)
        {
            Application = application;
            FullName = fullName;
            List<Range.Area> selection = Range.Parse(range);
            m_book = new XLWorkbook(fullName);
            IXLWorksheet worksheet;
            try
            {
                worksheet = sheet == null ? m_book.Worksheet(1) : m_book.Worksheet(sheet);
            }
            catch
            {
                m_book.Dispose();
                throw;
            }
            Windows = new Windows(this);
            Windows.Add(new Window(this, new Range(worksheet, selection)));
            m_cookie = RunningObjectTable.Instance.Register(0, this, Moniker.File(fullName));
        }

        public ExcelApplication Application { get; }

        public string FullName { get; }

        public string Name => Path.GetFileName(FullName);

        public Windows Windows { get; }

        /// <summary>Closes the workbook: it leaves the application and the Running Object Table.</summary>
        public void Close()
        {
            if (m_cookie == 0) return;
            RunningObjectTable.Instance.Revoke(m_cookie);
            m_cookie = 0;
            Application.Workbooks.Remove(this);
            m_book.Dispose();
        }
    }
}
