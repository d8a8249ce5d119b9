using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ClosedXML.Excel;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using Xunit;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration;
using ZALLETIA.CrimeAnalyst.Desktop.UI;
using ZALLETIA.CrimeAnalyst.Tools.Excel;

namespace ZALLETIA.Tests
{
    /// <summary>Import from Excel: the running workbook's selection through frmCAExcelImport into a table on the map.</summary>
    public class ExcelImportTests : IDisposable
    {
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "xl" + Guid.NewGuid().ToString("N"));
        private readonly Dictionary<string, string> m_env = new Dictionary<string, string>();
        private readonly Timer m_answer = new Timer { Interval = 100 };
        private string[] m_report;
        private bool m_formShown;

        public ExcelImportTests()
        {
            TestSetup.Init();
            Directory.CreateDirectory(m_dir);
            TestSetup.UseTempProfile(m_dir, m_env);
            new CAApplicationSettings { DefaultDirectory = m_dir }.SaveAppSettings();
            // "Show the errors?" is answered Yes; the report is read and closed.
            m_answer.Tick += (s, e) =>
            {
                foreach (Form modal in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    if (modal is frmCAShowReport) m_report = modal.Controls.OfType<TextBox>().Single().Lines;
                    m_formShown |= modal is frmCAExcelImport;
                    modal.DialogResult = modal is frmCAShowReport ? DialogResult.OK : DialogResult.Yes;
                }
            };
            m_answer.Start();
        }

        public void Dispose()
        {
            m_answer.Dispose();
            if (Excel.ExcelApplication.Running != null) Excel.ExcelApplication.Running.Quit();
            foreach (KeyValuePair<string, string> v in m_env) Environment.SetEnvironmentVariable(v.Key, v.Value);
            try { Directory.Delete(m_dir, true); } catch (IOException) { }
        }

        /// <summary>Text, integer ("0") and two-decimal ("0.00") columns; the second data row's count is not a number.
        /// A spacing of 2 leaves a blank row after each data row.</summary>
        private void OpenWorkbook(string selection = "A1:C4", int spacing = 1)
        {
            string path = Path.Combine(m_dir, "crimes.xlsx");
            using (XLWorkbook book = new XLWorkbook())
            {
                IXLWorksheet sheet = book.AddWorksheet("Crimes");
                object[,] cells = { { "Offence", "Count", "Value" }, { "BURGLARY", 3, 12.5 }, { "THEFT", "n/a", 3.25 }, { "ROBBERY", 7, 0.75 } };
                for (int r = 0; r < 4; r++)
                    for (int c = 0; c < 3; c++)
                        sheet.Cell(r == 0 ? 1 : 2 + (r - 1) * spacing, c + 1).Value = XLCellValue.FromObject(cells[r, c]);
                sheet.Range(2, 2, 2 + 2 * spacing, 2).Style.NumberFormat.Format = "0";
                sheet.Range(2, 3, 2 + 2 * spacing, 3).Style.NumberFormat.Format = "0.00";
                book.SaveAs(path);
            }
            Excel.ExcelApplication.Open(path, "Crimes", selection);
        }

        private static object Field(object o, string name) { return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o); }

        /// <summary>Preview of every data row; the shipped template renames Offence and Value (2 decimals); the bad row is reported and left out.
        /// Offence set to 5 characters wide keeps the first 5 of a longer text.</summary>
        [Fact]
        public void FormImportsTheSelectionIntoATableOnTheMapAndReportsTheBadRow()
        {
            OpenWorkbook();
            MxApplicationClass app = new MxApplicationClass();
            using (frmCAExcelImport form = new frmCAExcelImport(app))
            {
                Assert.True(form.ShowOK);
                Assert.Equal(3, ((DataTable)Field(form, "m_sampleTable")).Rows.Count);
                ComboBox templates = (ComboBox)Field(form, "cboTemplate");
                templates.SelectedItem = "CrimeRecords";
                ((DataTable)Field(form, "m_dataTable")).Rows[0][3] = 5;
                form.GetType().GetMethod("btnImport_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
            }
            IStandaloneTableCollection tables = (IStandaloneTableCollection)((IMxDocument)app.Document).FocusMap;
            Assert.Equal(1, tables.StandaloneTableCount);
            ITable table = tables.get_StandaloneTable(0).Table;
            IFields fields = table.Fields;
            Assert.Equal(new[] { "OFFENCE String 0", "Count Integer 0", "VALUE Double 2" }, Enumerable.Range(1, fields.FieldCount - 1).Select(i => fields.get_Field(i).Name + " " + fields.get_Field(i).Type.ToString().Substring(13) + " " + fields.get_Field(i).Scale));
            List<string> rows = new List<string>();
            ICursor cursor = table.Search(null, false);
            for (IRow r = cursor.NextRow(); r != null; r = cursor.NextRow()) rows.Add(r.get_Value(1) + " " + r.get_Value(2) + " " + r.get_Value(3));
            Assert.Equal(new[] { "BURGL 3 12.5", "ROBBE 7 0.75" }, rows);
            Assert.Equal(3, m_report.Length);   // rows 2 and 4 cut, row 3 bad
            Assert.Contains(" 3:", m_report[1]);
        }

        /// <summary>Whole columns selected, so the length is unknown: a single blank row between data rows is passed
        /// over, and two in a row end the import.</summary>
        [Fact]
        public void WholeColumnsImportPastSingleBlankRows()
        {
            OpenWorkbook("A:C", 2);
            MxApplicationClass app = new MxApplicationClass();
            using (frmCAExcelImport form = new frmCAExcelImport(app))
                form.GetType().GetMethod("btnImport_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
            ITable table = ((IStandaloneTableCollection)((IMxDocument)app.Document).FocusMap).get_StandaloneTable(0).Table;
            List<string> rows = new List<string>();
            ICursor cursor = table.Search(null, false);
            for (IRow r = cursor.NextRow(); r != null; r = cursor.NextRow()) rows.Add(r.get_Value(1) + " " + r.get_Value(2));
            Assert.Equal(new[] { "BURGLARY 3", "ROBBERY 7" }, rows);
        }

        /// <summary>The started example's Customize menu offers Import from Excel (on no bar); running it opens its form.</summary>
        [Fact]
        public void CustomizeMenuOfTheExampleRunsImportFromExcel()
        {
            OpenWorkbook();
            MxApplicationClass app = ArcMapHost.Host.Setup();
            ArcMapHost.Host.Start(app);
            CommandItemClass customize = (CommandItemClass)app.Document.CommandBars.Find("esriArcMapUI.MxCustomizeMenu", false, true);
            customize.Items.Single(i => i.Command is CACmdImportFromExcel).Command.OnClick();   // as a click does once a licence enables it
            Assert.True(m_formShown);
        }

        /// <summary>The wrapper's own preview holds every data row of the selection (the last one was left out).</summary>
        [Fact]
        public void WrapperPreviewHoldsTheLastDataRow()
        {
            OpenWorkbook();
            CAApplicationSettings settings = new CAApplicationSettings { DefaultXCoordFields = new ArrayList(), DefaultYCoordFields = new ArrayList() };
            using (ExcelWorkbookWrapper wrapper = ExcelWorkbookFactory.OpenExcelWorkbook(ref settings))
            {
                DataTable names = new DataTable();
                names.Columns.Add();
                names.Columns.Add();
                foreach (ExcelField f in wrapper.GetFields()) names.Rows.Add(f.skip, f.name);
                Assert.Equal("ROBBERY", wrapper.LoadSampleData((int)wrapper.RowCount, 3, ref names).Rows[2][0]);
            }
        }
    }
}
