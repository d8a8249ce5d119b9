// Stand-in for the part of the ArcObjects GxDialog that browses into an Excel workbook: where only
// Excel tables may be chosen, a chosen workbook is opened (DataSourcesOleDB.ExcelWorkspaceFactory)
// and one of its sheet tables is the object chosen: the only one, or the one picked from a list.
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.DataSourcesOleDB;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.CatalogUI
{
    public partial class GxDialogClass
    {
        /// <summary>The catalog object for a file chosen to open; null when the choice inside it is cancelled.</summary>
        private IGxObject Chosen(string path, int parentWindow)
        {
            GxObjectClass file = GxObjectClass.ForPath(path);
            if (!(ObjectFilter is GxFilterExcelTablesClass))
            {
                return file;
            }
            IWorkspace ws = new ExcelWorkspaceFactoryClass().OpenFromFile(path, 0);
            List<IDatasetName> sheets = new List<IDatasetName>();
            IEnumDatasetName names = ws.get_DatasetNames(esriDatasetType.esriDTTable);
            for (IDatasetName n = names.Next(); n != null; n = names.Next())
            {
                sheets.Add(n);
            }
            int chosen = sheets.Count == 1 ? 0 : PickSheet(file.Name, sheets, parentWindow);
            if (chosen < 0)
            {
                return null;
            }
            IDatasetName sheet = sheets[chosen];
            return new GxObjectClass { Name = sheet.Name, FullName = Path.Combine(path, sheet.Name), Category = "Excel Table", InternalObjectName = (IName)sheet, Parent = file };
        }

        private static int PickSheet(string workbook, List<IDatasetName> sheets, int parentWindow)
        {
            using (Form box = new Form { Text = workbook, ClientSize = new Size(260, 220), FormBorderStyle = FormBorderStyle.FixedDialog, MinimizeBox = false, MaximizeBox = false, ShowInTaskbar = false, StartPosition = FormStartPosition.CenterParent })
            {
                ListBox list = new ListBox { Bounds = new Rectangle(12, 12, 236, 160) };
                sheets.ForEach(s => list.Items.Add(s.Name));
                list.SelectedIndex = sheets.Count > 0 ? 0 : -1;
                Button ok = new Button { Text = "Add", DialogResult = DialogResult.OK, Bounds = new Rectangle(92, 184, 75, 25) };
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(173, 184, 75, 25) };
                list.DoubleClick += (s, e) => box.DialogResult = DialogResult.OK;
                box.Controls.AddRange(new Control[] { list, ok, cancel });
                box.AcceptButton = ok;
                box.CancelButton = cancel;
                return box.ShowDialog(Owner(parentWindow)) == DialogResult.OK ? list.SelectedIndex : -1;
            }
        }
    }
}
