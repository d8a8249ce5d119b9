// Stand-in for ArcObjects esriDataSourcesOleDB ExcelWorkspaceFactory: an Excel workbook (.xlsx, read
// with ClosedXML) opened as a read-only workspace whose tables are its worksheets, named "<sheet>$"
// as the Excel workspace names them. Row 1 of a sheet's used range gives the field names (a blank
// heading gives F<column>, as the OLE DB provider does); a column whose cells below it are all numbers
// is Double, all dates Date, anything else String. The sheets are read into the workspace's
// in-memory tables the first time the workbook is opened in the process; nothing is written back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.DataSourcesOleDB
{
    [System.Runtime.InteropServices.ProgId("esriDataSourcesOleDB.ExcelWorkspaceFactory.1")]
    public partial class ExcelWorkspaceFactoryClass : WorkspaceFactoryBase
    {
        private static readonly HashSet<IWorkspace> s_read = new HashSet<IWorkspace>();

        internal override WorkspaceKind Kind { get { return WorkspaceKind.InMemory; } }
        internal override string ProgId { get { return "esriDataSourcesOleDB.ExcelWorkspaceFactory.1"; } }
        public override string get_WorkspaceDescription(bool plural) { return plural ? "Excel Workbooks" : "Excel Workbook"; }

        public override bool IsWorkspace(string fileName)
        {
            string p = WorkspaceClass.LocalPath(fileName);
            return File.Exists(p) && p.EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Opens the workbook, reading its sheets on the first open.</summary>
        public override IWorkspace OpenFromFile(string fileName, int hWnd)
        {
            IWorkspace ws = base.OpenFromFile(fileName, hWnd);
            lock (s_read)
            {
                if (s_read.Add(ws)) Read((IFeatureWorkspace)ws, WorkspaceClass.LocalPath(fileName));
            }
            return ws;
        }

        private static void Read(IFeatureWorkspace ws, string path)
        {
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (XLWorkbook book = new XLWorkbook(stream))
            {
                foreach (IXLWorksheet sheet in book.Worksheets)
                {
                    IXLRange used = sheet.RangeUsed();
                    int columns = used == null ? 0 : used.ColumnCount();
                    int rows = used == null ? 0 : used.RowCount();
                    IFieldsEdit fields = new FieldsClass();
                    List<string> names = new List<string>();
                    for (int c = 1; c <= columns; c++)
                    {
                        string name = used.Cell(1, c).GetFormattedString().Trim();
                        if (name.Length == 0 || names.Contains(name, StringComparer.OrdinalIgnoreCase)) name = "F" + c;
                        names.Add(name);
                        List<XLCellValue> values = Enumerable.Range(2, Math.Max(rows - 1, 0)).Select(r => used.Cell(r, c).Value).Where(v => !v.IsBlank).ToList();
                        esriFieldType type = values.Count > 0 && values.All(v => v.IsNumber) ? esriFieldType.esriFieldTypeDouble
                            : values.Count > 0 && values.All(v => v.IsDateTime) ? esriFieldType.esriFieldTypeDate : esriFieldType.esriFieldTypeString;
                        fields.AddField(new FieldClass { Name = name, Type = type, Length = type == esriFieldType.esriFieldTypeString ? 255 : 0 });
                    }
                    ITable table = ws.CreateTable(sheet.Name + "$", (IFields)fields, null, null, "");
                    for (int r = 2; r <= rows; r++)
                    {
                        IRow row = table.CreateRow();
                        for (int c = 1; c <= columns; c++)
                        {
                            IXLCell cell = used.Cell(r, c);
                            if (cell.Value.IsBlank) continue;
                            IField field = fields.get_Field(c - 1);
                            row.set_Value(c - 1, field.Type == esriFieldType.esriFieldTypeDouble ? (object)cell.Value.GetNumber()
                                : field.Type == esriFieldType.esriFieldTypeDate ? cell.Value.GetDateTime() : cell.GetFormattedString(CultureInfo.CurrentCulture));
                        }
                        row.Store();
                    }
                }
            }
        }
    }
}
