/*
 * Provides a geoprocessing parameter editor control that lets the user pick up to three field
 * names from the parameter's coded value domain, each paired with a checkbox, and stores them as a
 * value table of (string, boolean) records. The host calls Initialize first, which fills the combo
 * boxes from the domain and restores any saved records. It then calls Refresh whenever the
 * parameter may have changed, and Uninitialize to drop the editor and table. Every combo or
 * checkbox change funnels into SetEditor, which rebuilds the whole table from the controls and
 * pushes it back through the editor. The _initialising flag, shared by Initialize and SetEditor,
 * stops those writes while controls are being filled in code.
 */
#pragma warning disable 1591

namespace ZALLETIA.CrimeAnalyst.Geoprocessing.UI {
    using System;
    using Microsoft.CSharp;
    using System.ComponentModel;
    using System.Drawing;
    using System.Data;
    using System.Linq;
    using System.Windows.Forms;

    using ESRI.ArcGIS.Geodatabase;
    using ESRI.ArcGIS.Geoprocessing;
    using ESRI.ArcGIS.Geometry;
    using ESRI.ArcGIS.esriSystem;
    using ZALLETIA.CrimeAnalyst.Core;
    using ZALLETIA.CrimeAnalyst.Configuration;

    /// <summary>
    /// Exposed to COM under a fixed ProgId and GUID with no generated class interface, so the host
    /// reaches it through IMdElementCtrl and its base control.
    /// </summary>
    [System.Runtime.InteropServices.ProgId("CrimeAnalyst.CAGPFieldsSelection")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.Guid("B0725310-5386-4c5a-BE9C-576CB7357D27")]
    public class CAGPFieldsSelection : System.Windows.Forms.UserControl, ESRI.ArcGIS.GeoprocessingUI.IMdElementCtrl {
        
        /// <summary>
        /// Resource section holding the DontUse and Field strings that the combo boxes compare
        /// against and display.
        /// </summary>
        private const string c_resources = "Geoprocessing";
        /// <summary>
        /// Resource section passed to CAUtility.SetToolTipAndCaptions in the constructor.
        /// </summary>
        private const string c_resourcesUI = "Repeat";
        private CAResourceManager _resourceManager = CAResourceManager.Instance;

        // Private variables
        private ESRI.ArcGIS.GeoprocessingUI.IMdElementEditor _editor;
        /// <summary>
        /// Parameter value being edited; null until Initialize unpacks it and after Uninitialize,
        /// and SetEditor does nothing while it is null.
        /// </summary>
        private IGPValueTable _valueTable;
        private string _paramName;
        /// <summary>
        /// Re-entrancy guard: assigning Font or Height inside their change handlers raises the same
        /// event again, and this flag makes that nested call a no-op.
        /// </summary>
        private bool restoringControlParameters_ = false;
        private System.Drawing.Font thisFont_;
        private int thisHeight_;
        /// <summary>
        /// True while Initialize fills and restores the controls, so the SelectedIndexChanged and
        /// CheckedChanged events those assignments raise do not overwrite the saved value with
        /// half-restored selections.
        /// </summary>
        private bool _initialising = false;

        // Designer variables
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblExcludeNulls;
        private System.Windows.Forms.CheckBox chkNull3;
        private System.Windows.Forms.CheckBox chkNull2;
        private System.Windows.Forms.CheckBox chkNull1;
        private System.Windows.Forms.ComboBox cboMultpleField3;
        private System.Windows.Forms.GroupBox grpMultipleFields;
        private System.Windows.Forms.Label lblMultipleField3;
        private System.Windows.Forms.ComboBox cboMultpleField2;
        private System.Windows.Forms.Label lblMultipleField2;
        private System.Windows.Forms.ComboBox cboMultpleField1;
        private System.Windows.Forms.Label lblMultipleField1;
        private System.Windows.Forms.ToolTip toolTip;

        public CAGPFieldsSelection() {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            System.Windows.Forms.UserControl thisControl = this;
            CAUtility.SetToolTipAndCaptions(c_resourcesUI, ref thisControl, ref toolTip);
            // Captured after the designer and caption setup, so these are the values the handlers
            // below restore.
            thisFont_ = this.Font;
            thisHeight_ = this.Height;
            this.SizeChanged += new EventHandler(CAGPFieldsSelection_SizeChanged);
            this.FontChanged += new EventHandler(CAGPFieldsSelection_FontChanged);
        }

        /// <summary> 
        /// Disables tampering with default control font
        /// </summary>
        private void CAGPFieldsSelection_FontChanged(object sender, System.EventArgs e)
        {
            if (restoringControlParameters_ == false)
            {
                // Any font change is reverted to the captured font; the flag keeps the FontChanged
                // raised by the reset from recursing.
                restoringControlParameters_ = true;
                this.Font = thisFont_;
                restoringControlParameters_ = false;
            }
        }

        /// <summary>
        /// Disables tampering with default control Height
        /// </summary>
        private void CAGPFieldsSelection_SizeChanged(object sender, System.EventArgs e)
        {
            if (restoringControlParameters_ == false)
            {
                // Only a collapsed height of zero or less is undone; width changes and positive
                // heights are kept.
                if (this.Height <= 0)
                {
                    restoringControlParameters_ = true;
                    this.Height = thisHeight_;
                    restoringControlParameters_ = false;
                }
            }

        }
        
        /// <summary>
        /// Shared SelectedIndexChanged handler of all three combo boxes, also called directly by
        /// Initialize with null arguments. The third field and its checkbox are usable only while
        /// the second combo is not on the DontUse text; choosing DontUse in combo 2 disables combo
        /// 3, and SetEditor then leaves out any third record.
        /// </summary>
        private void CAGPCombo_SelectedIndexChanged(object sender, System.EventArgs e)
        {
             
            if (!(cboMultpleField2.Text == ((string)_resourceManager.GetResource(c_resources, "DontUse"))))
            {
                cboMultpleField3.Enabled = true;
                chkNull3.Enabled = true;
            }
            else
            {
                cboMultpleField3.Enabled = false;
                chkNull3.Enabled = false;
            }
            SetEditor();
        }

        /// <summary>
        /// Rebuilds the parameter value from scratch: existing records are removed and the value
        /// emptied, then one record of field name and checkbox state is appended per used combo, in
        /// order 1, 2, 3. For example, field A with its box checked and combo 2 on DontUse gives
        /// the single record (A, true).
        /// </summary>
        private void SetEditor()
        {
            try
            {
                IGPBoolean inclusiveNulls1 = new GPBoolean();
                IGPBoolean inclusiveNulls2 = new GPBoolean();
                IGPBoolean inclusiveNulls3 = new GPBoolean();

                IGPString gpstring1 = new GPString();
                IGPString gpstring2 = new GPString();
                IGPString gpstring3 = new GPString();

                IArray gpArray1 = new ESRI.ArcGIS.esriSystem.ArrayClass();
                IArray gpArray2 = new ESRI.ArcGIS.esriSystem.ArrayClass();
                IArray gpArray3 = new ESRI.ArcGIS.esriSystem.ArrayClass();

                // Both operands are evaluated; the table is only touched outside initialisation
                // and once a value table exists.
                if (!_initialising & _valueTable != null)
                {
                    while (_valueTable.RecordCount > 0)
                        _valueTable.RemoveRecord(0);
                
                    ((IGPValue)_valueTable).Empty();

                    if (cboMultpleField1.Text != ((string)_resourceManager.GetResource(c_resources, "DontUse")))
                    {
                        gpstring1.Value = cboMultpleField1.Text;
                        gpArray1.Add(gpstring1);
                        inclusiveNulls1.Value = chkNull1.Checked;
                        gpArray1.Add(inclusiveNulls1);
                        _valueTable.AddRecord(gpArray1);
                    }

                    if (cboMultpleField2.Text != ((string)_resourceManager.GetResource(c_resources, "DontUse")))
                    {
                        gpstring2.Value = cboMultpleField2.Text;
                        gpArray2.Add(gpstring2);
                        inclusiveNulls2.Value = chkNull2.Checked;
                        gpArray2.Add(inclusiveNulls2);
                        _valueTable.AddRecord(gpArray2);
                    }

                    // The third record also needs a non-empty text and a used second field,
                    // matching the enablement set in CAGPCombo_SelectedIndexChanged, so a third
                    // field never appears without a second.
                    if (cboMultpleField3.Text != ((string)_resourceManager.GetResource(c_resources, "DontUse"))
                        && cboMultpleField3.Text != ""
                        && cboMultpleField2.Text != ((string)_resourceManager.GetResource(c_resources, "DontUse")))
                    {
                        gpstring3.Value = cboMultpleField3.Text;
                        gpArray3.Add(gpstring3);
                        inclusiveNulls3.Value = chkNull3.Checked;
                        gpArray3.Add(inclusiveNulls3);
                        _valueTable.AddRecord(gpArray3);
                    }

                    // Stores the table under the parameter name and commits it through the editor.
                    _editor.SetValue(_paramName, (IGPValue)_valueTable);
                    _editor.ApplyChanges();

                }
            }
            catch (Exception ex)
            {
                // A failure while building or storing the value is shown in a message box with the
                // exception text instead of reaching the host.
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " "
                        + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n"
                        + ex.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }

        #region IMdElementCtrl Members

        /// <summary>
        /// Called by the host before Refresh. Fills the combo boxes from the first member of the
        /// composite domain, restores selections from up to three existing records, then writes the
        /// result back.
        /// </summary>
        public void Initialize(ESRI.ArcGIS.GeoprocessingUI.IMdElementEditor editor, string propname, string dependencies)
        {

            IGPUtilities gpUtilities = new GPUtilities();
            
            try
            {
                _editor = editor;
                _paramName = propname;

                IGPCompositeDomain domain = (IGPCompositeDomain)_editor.GetDomain(_paramName);

                // Set before the combos are filled, because assigning SelectedIndex below raises
                // SelectedIndexChanged and would otherwise reach SetEditor.
                _initialising = true;

                if (domain != null)
                {
                    IGPCodedValueDomain codedValueDomain = (IGPCodedValueDomain)domain.get_Domain(0);

                    cboMultpleField1.Items.Clear();
                    cboMultpleField2.Items.Clear();
                    cboMultpleField3.Items.Clear();

                    for (int i = 0; i < codedValueDomain.CodeCount; i++)
                    {
                        // Combo 1 skips the domain's first code name, so it offers one item fewer
                        // than combos 2 and 3, which list every code.
                        if (i > 0)
                            cboMultpleField1.Items.Add(codedValueDomain.get_Name(i));
                        cboMultpleField2.Items.Add(codedValueDomain.get_Name(i));
                        cboMultpleField3.Items.Add(codedValueDomain.get_Name(i));
                    }

                    if (cboMultpleField1.Items.Count > 0)
                        cboMultpleField1.SelectedIndex = 0;

                    if (cboMultpleField2.Items.Count > 0)
                        cboMultpleField2.SelectedIndex = 0;

                    if (cboMultpleField3.Items.Count > 0)
                        cboMultpleField3.SelectedIndex = 0;

                }

                // Records are read by position: element 0 is the field name string and element 1
                // the checkbox boolean, the same layout SetEditor writes. Records beyond the third
                // are ignored.
                _valueTable = (IGPValueTable)gpUtilities.UnpackGPValue(editor.GetValue(propname));
                if (_valueTable != null)
                {
                    if (_valueTable.RecordCount > 0)
                    {
                        IGPString stringElement = (IGPString)_valueTable.GetRecord(0).get_Element(0);
                        // The combos are drop-down lists, so setting Text selects the item with
                        // that name when it is in the list.
                        cboMultpleField1.Text = stringElement.Value;

                        IGPBoolean booleanElement = (IGPBoolean)_valueTable.GetRecord(0).get_Element(1);
                        chkNull1.Checked = booleanElement.Value;

                        if (_valueTable.RecordCount > 1)
                        {
                            stringElement = (IGPString)_valueTable.GetRecord(1).get_Element(0);
                            cboMultpleField2.Text = stringElement.Value;

                            booleanElement = (IGPBoolean)_valueTable.GetRecord(1).get_Element(1);
                            chkNull2.Checked = booleanElement.Value;
                        }

                        if (_valueTable.RecordCount > 2)
                        {
                            stringElement = (IGPString)_valueTable.GetRecord(2).get_Element(0);
                            cboMultpleField3.Text = stringElement.Value;

                            booleanElement = (IGPBoolean)_valueTable.GetRecord(2).get_Element(1);
                            chkNull3.Checked = booleanElement.Value;
                        }
                    }
                }
                // Cleared before the direct handler call so that the call updates the third
                // field's enablement and writes the restored selections back through SetEditor.
                _initialising = false;
                CAGPCombo_SelectedIndexChanged(null, null);
            }
            catch (Exception ex)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " "
                        + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n"
                        + ex.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }


        }


        /// <summary>
        /// Called by the host to resync with the parameter. Enabled state follows the editor; the
        /// combos are rebuilt only when the domain's code names differ from combo 2's items, judged
        /// first by count and then by membership.
        /// </summary>
        void ESRI.ArcGIS.GeoprocessingUI.IMdElementCtrl.Refresh()
        {
            try
            {

                this.Enabled = _editor.GetEnabled(_paramName);

                IGPCodedValueDomain codedValueDomain;

                IGPCompositeDomain domain = (IGPCompositeDomain)_editor.GetDomain(_paramName);
                if (domain != null)
                {
                    codedValueDomain = (IGPCodedValueDomain)domain.get_Domain(0);
                    bool domainChange = false;
                    // Combo 2 holds every code name, so it is the one compared; a domain of 4
                    // names against 4 items with one name missing still counts as a change.
                    if (codedValueDomain.CodeCount == cboMultpleField2.Items.Count)
                    {
                        for (int i = 0; i < codedValueDomain.CodeCount; i++)
                        {
                            if (!(cboMultpleField2.Items.Contains(codedValueDomain.get_Name(i))))
                            {
                                domainChange = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        domainChange = true;
                    }

                    if (domainChange)
                    {
                        cboMultpleField1.Items.Clear();
                        cboMultpleField2.Items.Clear();
                        cboMultpleField3.Items.Clear();

                        for (int i = 0; i < codedValueDomain.CodeCount; i++)
                        {
                            if (i > 0)
                                cboMultpleField1.Items.Add(codedValueDomain.get_Name(i));

                            cboMultpleField2.Items.Add(codedValueDomain.get_Name(i));
                            cboMultpleField3.Items.Add(codedValueDomain.get_Name(i));
                        }

                        // A changed domain invalidates the stored field names, so the value is
                        // emptied and stored before the selections reset to the first item; those
                        // SelectedIndex assignments raise SelectedIndexChanged, which rebuilds the
                        // table from the new selections.
                        while (_valueTable.RecordCount > 0)
                            _valueTable.RemoveRecord(0);

                        ((IGPValue)_valueTable).Empty();

                        _editor.SetValue(_paramName, (IGPValue)_valueTable);

                        cboMultpleField1.SelectedIndex = 0;
                        cboMultpleField2.SelectedIndex = 0;
                        cboMultpleField3.SelectedIndex = 0;

                    }

                    // Runs on every refresh that has a domain, so the stored value reflects the
                    // current controls.
                    SetEditor();
                }
                else
                {
                    // Without a domain each combo is reduced to the single Field placeholder. The
                    // third row is disabled after the SelectedIndex assignments, because the
                    // handler they raise may have enabled it.
                    cboMultpleField1.Items.Clear();
                    cboMultpleField2.Items.Clear();
                    cboMultpleField3.Items.Clear();
                    cboMultpleField1.Items.Add((string)_resourceManager.GetResource(c_resources, "Field"));
                    cboMultpleField1.SelectedIndex = 0;
                    cboMultpleField2.Items.Add((string)_resourceManager.GetResource(c_resources, "Field"));
                    cboMultpleField2.SelectedIndex = 0;
                    cboMultpleField3.Items.Add((string)_resourceManager.GetResource(c_resources, "Field"));
                    cboMultpleField3.SelectedIndex = 0;
                    cboMultpleField3.Enabled = false;
                    chkNull3.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ErrorMessage") + " "
                + (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle") + ".\n"
                + ex.ToString(), (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle"));
            
            }
        }

        /// <summary>
        /// Drops the references to the editor and value; a later SetEditor call then does nothing
        /// because the table is null.
        /// </summary>
        public void Uninitialize()
        {
            _editor = null;
            _valueTable = null;
        }

        #endregion

        /// <summary>
        /// Shared CheckedChanged handler of all three checkboxes; any toggle rewrites the whole
        /// value.
        /// </summary>
        private void chkNull_CheckedChanged(object sender, EventArgs e)
        {
            SetEditor();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Designer-built layout: all ten child controls sit in one group box, the three combos are
        /// drop-down lists sharing one selection handler, and texts and positions come from the
        /// control's resource file.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CAGPFieldsSelection));
            this.lblExcludeNulls = new System.Windows.Forms.Label();
            this.chkNull3 = new System.Windows.Forms.CheckBox();
            this.chkNull2 = new System.Windows.Forms.CheckBox();
            this.chkNull1 = new System.Windows.Forms.CheckBox();
            this.cboMultpleField3 = new System.Windows.Forms.ComboBox();
            this.grpMultipleFields = new System.Windows.Forms.GroupBox();
            this.lblMultipleField3 = new System.Windows.Forms.Label();
            this.cboMultpleField2 = new System.Windows.Forms.ComboBox();
            this.lblMultipleField2 = new System.Windows.Forms.Label();
            this.cboMultpleField1 = new System.Windows.Forms.ComboBox();
            this.lblMultipleField1 = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.grpMultipleFields.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblExcludeNulls
            // 
            resources.ApplyResources(this.lblExcludeNulls, "lblExcludeNulls");
            this.lblExcludeNulls.Name = "lblExcludeNulls";
            // 
            // chkNull3
            // 
            resources.ApplyResources(this.chkNull3, "chkNull3");
            this.chkNull3.Name = "chkNull3";
            this.chkNull3.CheckedChanged += new System.EventHandler(this.chkNull_CheckedChanged);
            // 
            // chkNull2
            // 
            resources.ApplyResources(this.chkNull2, "chkNull2");
            this.chkNull2.Name = "chkNull2";
            this.chkNull2.CheckedChanged += new System.EventHandler(this.chkNull_CheckedChanged);
            // 
            // chkNull1
            // 
            resources.ApplyResources(this.chkNull1, "chkNull1");
            this.chkNull1.Name = "chkNull1";
            this.chkNull1.CheckedChanged += new System.EventHandler(this.chkNull_CheckedChanged);
            // 
            // cboMultpleField3
            // 
            this.cboMultpleField3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cboMultpleField3, "cboMultpleField3");
            this.cboMultpleField3.Name = "cboMultpleField3";
            this.cboMultpleField3.SelectedIndexChanged += new System.EventHandler(this.CAGPCombo_SelectedIndexChanged);
            // 
            // grpMultipleFields
            // 
            this.grpMultipleFields.Controls.Add(this.lblExcludeNulls);
            this.grpMultipleFields.Controls.Add(this.chkNull3);
            this.grpMultipleFields.Controls.Add(this.chkNull2);
            this.grpMultipleFields.Controls.Add(this.chkNull1);
            this.grpMultipleFields.Controls.Add(this.cboMultpleField3);
            this.grpMultipleFields.Controls.Add(this.lblMultipleField3);
            this.grpMultipleFields.Controls.Add(this.cboMultpleField2);
            this.grpMultipleFields.Controls.Add(this.lblMultipleField2);
            this.grpMultipleFields.Controls.Add(this.cboMultpleField1);
            this.grpMultipleFields.Controls.Add(this.lblMultipleField1);
            resources.ApplyResources(this.grpMultipleFields, "grpMultipleFields");
            this.grpMultipleFields.Name = "grpMultipleFields";
            this.grpMultipleFields.TabStop = false;
            // 
            // lblMultipleField3
            // 
            resources.ApplyResources(this.lblMultipleField3, "lblMultipleField3");
            this.lblMultipleField3.Name = "lblMultipleField3";
            // 
            // cboMultpleField2
            // 
            this.cboMultpleField2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cboMultpleField2, "cboMultpleField2");
            this.cboMultpleField2.Name = "cboMultpleField2";
            this.cboMultpleField2.SelectedIndexChanged += new System.EventHandler(this.CAGPCombo_SelectedIndexChanged);
            // 
            // lblMultipleField2
            // 
            resources.ApplyResources(this.lblMultipleField2, "lblMultipleField2");
            this.lblMultipleField2.Name = "lblMultipleField2";
            // 
            // cboMultpleField1
            // 
            this.cboMultpleField1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cboMultpleField1, "cboMultpleField1");
            this.cboMultpleField1.Name = "cboMultpleField1";
            this.cboMultpleField1.SelectedIndexChanged += new System.EventHandler(this.CAGPCombo_SelectedIndexChanged);
            // 
            // lblMultipleField1
            // 
            resources.ApplyResources(this.lblMultipleField1, "lblMultipleField1");
            this.lblMultipleField1.Name = "lblMultipleField1";
            // 
            // CAGPFieldsSelection
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grpMultipleFields);
            this.Name = "CAGPFieldsSelection";
            this.grpMultipleFields.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

    }
}

#pragma warning restore 1591
