// Stand-in for the ArcObjects property sheet (ESRI.ArcGIS.Framework ComPropertySheet): EditProperties
// shows the objects of the set in a plain modal property grid; the edits are made on the objects
// themselves and the sheet answers true when OK is pressed.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.Framework
{
    public partial interface IComPropertySheet
    {
        string Title { get; set; }
        void AddCategoryID(UID categoryID);
        void ClearCategoryIDs();
        bool CanEdit(ISet objects);
        bool EditProperties(ISet objects, int hParentWindow);
    }

    public partial class ComPropertySheetClass : StandInObject, IComPropertySheet
    {
        private readonly List<UID> m_categories = new List<UID>();
        public string Title { get; set; } = "Properties";
        public void AddCategoryID(UID categoryID) { m_categories.Add(categoryID); }
        public void ClearCategoryIDs() { m_categories.Clear(); }
        /// <summary>
        /// Any set with at least one object answers true here, whereas the ArcObjects sheet answers
        /// true only when a property page from the added categories applies to the objects.
        /// </summary>
        public bool CanEdit(ISet objects) { return objects != null && objects.Count > 0; }

        public bool EditProperties(ISet objects, int hParentWindow)
        {
            if (!CanEdit(objects)) return false;
            List<object> items = new List<object>();
            objects.Reset();
            for (object o = objects.Next(); o != null; o = objects.Next()) items.Add(o);
            // The added categories and hParentWindow go unused: a property grid stands in for the
            // pages ArcObjects loads from those categories.
            using (Form f = new Form { Text = Title, ClientSize = new Size(360, 400), StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false, MinimizeBox = false, MaximizeBox = false })
            {
                PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObjects = items.ToArray() };
                Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 36 };
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(196, 6), Size = new Size(75, 23) };
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(277, 6), Size = new Size(75, 23) };
                buttons.Controls.Add(ok);
                buttons.Controls.Add(cancel);
                f.Controls.Add(grid);
                f.Controls.Add(buttons);
                f.AcceptButton = ok;
                f.CancelButton = cancel;
                return f.ShowDialog() == DialogResult.OK;
            }
        }
    }
}
