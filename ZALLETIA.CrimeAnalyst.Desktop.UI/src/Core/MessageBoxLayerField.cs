/*
 * A modal dialog that returns a layer or table name, a field alias and a "selected only" flag
 * through the static Show. The constructor builds the controls by hand and fills the layer list
 * with CAUtility. It then runs the layer handler once, so the field list and button states match
 * the first entry. Changing the layer rebuilds the field list and the selection box. Changing the
 * field re-enables or disables OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ZALLETIA.CrimeAnalyst.Core
{
    /// <summary>
    /// A prompt that asks for a layer (or standalone table) of the map, one of its fields (by
    /// alias) and whether only the selected records are used.
    /// </summary>
    public class MessageBoxLayerField : Form
    {
        private Label lblPrompt;
        private Label lblLayer;
        private Label lblField;
        private ComboBox cboLayer;
        private ComboBox cboField;
        private CheckBox chkSelected;
        private Button btnOK;
        private Button btnCancel;
        /// <summary>
        /// This is the application used for every layer and table lookup by name.
        /// </summary>
        private IApplication m_app;

        private MessageBoxLayerField(bool plusTables, string prompt, string caption, string layerLabel, string fieldLabel, Icon icon, IApplication app)
        {
            m_app = app;
            lblPrompt = new Label();
            lblLayer = new Label();
            lblField = new Label();
            cboLayer = new ComboBox();
            cboField = new ComboBox();
            chkSelected = new CheckBox();
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();
            lblPrompt.Location = new Point(12, 9);
            lblPrompt.Size = new Size(330, 32);
            lblPrompt.Text = prompt;
            lblLayer.Location = new Point(12, 50);
            lblLayer.Size = new Size(70, 21);
            lblLayer.Text = layerLabel;
            cboLayer.Location = new Point(88, 47);
            cboLayer.Size = new Size(254, 21);
            cboLayer.DropDownStyle = ComboBoxStyle.DropDownList;
            lblField.Location = new Point(12, 79);
            lblField.Size = new Size(70, 21);
            lblField.Text = fieldLabel;
            cboField.Location = new Point(88, 76);
            cboField.Size = new Size(254, 21);
            cboField.DropDownStyle = ComboBoxStyle.DropDownList;
            chkSelected.Location = new Point(88, 104);
            chkSelected.Size = new Size(254, 21);
            chkSelected.Text = "Use selected records only";
            btnOK.Location = new Point(186, 134);
            btnOK.Size = new Size(75, 23);
            btnOK.Text = "OK";
            btnOK.DialogResult = DialogResult.OK;
            btnCancel.Location = new Point(267, 134);
            btnCancel.Size = new Size(75, 23);
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            ClientSize = new Size(354, 169);
            Controls.AddRange(new Control[] { lblPrompt, lblLayer, cboLayer, lblField, cboField, chkSelected, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            Text = caption;
            if (icon != null) Icon = icon;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);

            // The handlers are attached before the layer list is filled, so a selection the fill
            // makes is handled too.
            cboLayer.SelectedIndexChanged += new EventHandler(cboLayer_SelectedIndexChanged);
            cboField.SelectedIndexChanged += new EventHandler(cboField_SelectedIndexChanged);
            CAUtility.PopulateComboWithFLayers(cboLayer, m_app, esriGeometryType.esriGeometryAny, false, plusTables);
            // This explicit call sets the field list and OK for whatever the layer list holds
            // after filling. For an empty list it leaves OK disabled.
            cboLayer_SelectedIndexChanged(cboLayer, EventArgs.Empty);
        }

        /// <summary>
        /// Fills the field list (aliases of the basic fields) and the "selected only" box for the
        /// chosen layer or table.
        /// </summary>
        private void cboLayer_SelectedIndexChanged(object sender, EventArgs e)
        {
            cboField.Items.Clear();
            chkSelected.Checked = false;
            chkSelected.Enabled = false;
            // With no layer, OK is disabled and the field list stays empty.
            if (cboLayer.Text == "") { btnOK.Enabled = false; return; }

            ITableFields fields;
            ISelectionSet selection;
            // A name that resolves to a feature layer uses that layer's fields and selection.
            // Anything else is looked up as a standalone table with the same name.
            ILayer layer = CAUtility.ReturnLayerFromMap(cboLayer.Text, ref m_app);
            if (layer is IFeatureLayer)
            {
                fields = (ITableFields)layer;
                selection = ((IFeatureSelection)layer).SelectionSet;
            }
            else
            {
                IStandaloneTable table = CAUtility.ReturnTableFromMap(cboLayer.Text, ref m_app);
                fields = (ITableFields)table;
                selection = ((ITableSelection)table).SelectionSet;
            }
            for (int i = 0; i < fields.FieldCount; i++)
            {
                // Only fields that IsBasicFieldType accepts with (false, true) are listed. Their
                // aliases are shown, so Show returns an alias, not a field name.
                if (CADataUtility.IsBasicFieldType(fields.get_Field(i).Type, false, true))
                    cboField.Items.Add(fields.get_FieldInfo(i).Alias);
            }
            // Items.Clear reset the index to -1, so selecting item 0 raises the field event. With
            // no items it is not raised, and the call at 323 covers that case.
            if (cboField.Items.Count > 0) cboField.SelectedIndex = 0;
            // The box is enabled and pre-checked only when the selection holds at least one
            // record. For example, 5 selected records gives enabled and checked, while 0 gives
            // disabled and unchecked.
            chkSelected.Enabled = selection != null && selection.Count > 0;
            chkSelected.Checked = chkSelected.Enabled;
            cboField_SelectedIndexChanged(cboField, EventArgs.Empty);
        }

        private void cboField_SelectedIndexChanged(object sender, EventArgs e)
        {
            // OK needs both a layer and a field. For example, a layer whose fields are all
            // non-basic keeps OK disabled.
            btnOK.Enabled = cboLayer.Text != "" && cboField.Text != "";
        }

        /// <summary>
        /// Asks for a layer (plus the standalone tables when plusTables is set), a field and
        /// "selected only". Returns true when OK was pressed.
        /// </summary>
        public static bool Show(bool plusTables, string prompt, string caption, string layerLabel, string fieldLabel, Icon icon,
            ref IApplication app, out string layerName, out string fieldName, out bool selectedOnly)
        {
            using (MessageBoxLayerField box = new MessageBoxLayerField(plusTables, prompt, caption, layerLabel, fieldLabel, icon, app))
            {
                // The outputs are read before the using block disposes the form. They are set even
                // when the dialog was cancelled, so callers must check the return value.
                bool ok = box.ShowDialog() == DialogResult.OK;
                layerName = box.cboLayer.Text;
                fieldName = box.cboField.Text;
                // Enabled is checked as well, so a box that was disabled never reports true.
                selectedOnly = box.chkSelected.Enabled && box.chkSelected.Checked;
                return ok;
            }
        }
    }
}
