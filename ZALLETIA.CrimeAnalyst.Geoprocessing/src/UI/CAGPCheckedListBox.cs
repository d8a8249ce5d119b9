/*
 * Shows the coded values of a geoprocessing parameter's domain as a checked list and keeps the
 * parameter's value table in step with the ticks. Initialize fills the list from the domain and
 * ticks the items whose text matches a record in the current table, with _initialising suppressing
 * write-back meanwhile. Each tick or untick goes through checkedListBox_ItemCheck to SetEditor,
 * which adds or removes one single-column record and applies the change. Refresh rebuilds the list
 * when the domain's codes no longer match it, and it then removes every record from the stored
 * table. Font, height and width are held at their design-time values.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.GeoDatabaseUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.CatalogUI;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.GeoprocessingUI;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.DataSourcesRaster;
using ZALLETIA.CrimeAnalyst.Core;
using ESRI.ArcGIS.esriSystem;

namespace ZALLETIA.CrimeAnalyst.Geoprocessing.UI
{
    /// <summary>
    /// Control for output multi-value list boxes such as Output Fields
    /// </summary>
    [ClassInterface(ClassInterfaceType.None), Guid("02BDC7EC-701D-4e7a-863A-2C6C0767AE75"), ProgId("CrimeAnalyst.CAGPCheckedListBox")]
    public class CAGPCheckedListBox : System.Windows.Forms.UserControl, IMdElementCtrl
    {
        #region CA definitions
        private const string c_resources = "Geoprocessing";
        protected CAResourceManager _resourceManager = CAResourceManager.Instance;
        #endregion
        /// <summary>
        /// Set by Initialize. While _paramName is null the control is not initialised, and
        /// ItemCheck writes nothing.
        /// </summary>
        protected IMdElementEditor _editor;
        protected string _paramName;
        bool restoringControlParameters_;
        Font thisFont_;
        int thisHeight_;
        int thisWidth_;
        /// <summary>
        /// True only while Initialize ticks the stored values, so those SetItemChecked calls do not
        /// add records that are already in the table.
        /// </summary>
        bool _initialising;
        private IContainer components = null;
        protected CheckedListBox checkedListBox;

        public CAGPCheckedListBox()
        {
            InitializeComponent();
            thisFont_ = this.Font;
            thisHeight_ = this.Height;
            // Width is captured as well as height, because the size handler restores both.
            thisWidth_ = this.Width;
            this.SizeChanged += new EventHandler(CAGPCheckedListBox_SizeChanged);
            this.FontChanged += new EventHandler(CAGPCheckedListBox_FontChanged);
        }

        void CAGPCheckedListBox_FontChanged(object sender, EventArgs e)
        {
            // reset to defaults (fixed at design time)
            if (!restoringControlParameters_)
            {
                restoringControlParameters_ = true;
                this.Font = thisFont_;
                restoringControlParameters_ = false;
            }
        }

        void CAGPCheckedListBox_SizeChanged(object sender, EventArgs e)
        {
            // prevent the height and width from going zero
            // this seems to happen in the label execution template and is an ESRI bug
            if (!restoringControlParameters_)
            {
                if (this.Height <= 0)
                {
                    restoringControlParameters_ = true;
                    this.Height = thisHeight_;
                    restoringControlParameters_ = false;
                }
                // Height and width are checked separately, so a zero height with a normal width
                // restores only the height.
                if (this.Width <= 0)
                {
                    restoringControlParameters_ = true;
                    this.Width = thisWidth_;
                    restoringControlParameters_ = false;
                }
            }
        }

        protected void checkedListBox_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // ItemCheck is raised before the item's state changes, so SetEditor takes the new
            // state from e.NewValue rather than from the list.
            if ((_paramName != null) & !_initialising)
                SetEditor(e);
        }

        #region IElementControl Members

        public void Initialize(IMdElementEditor editor, string propname, string dependencies)
        {
            IGPCodedValueDomain gpDomain = null;
            IGPUtilities gpUtilities = new GPUtilitiesClass();
            try
            {
                _editor = editor;
                _paramName = propname;

                // set up default value table
                gpDomain = (IGPCodedValueDomain)_editor.GetDomain(propname);
                // The domain is cast directly, so a domain of another kind throws and ends up in
                // the message box; a null domain leaves the list empty.
                if (gpDomain != null)
                {
                    for (int i = 0; i < gpDomain.CodeCount; i++)
                    {
                        // Items are added in domain order as display text, and every later match
                        // against stored values compares this text.
                        checkedListBox.Items.Add(gpDomain.get_Value(i).GetAsText());
                    }
                }

                // get current values and set values
                IGPValueTable valTable = (IGPValueTable)gpUtilities.UnpackGPValue(editor.GetValue(propname));
                // A null or empty table leaves every item unticked.
                if ((valTable != null) && (valTable.RecordCount > 0))
                {
                    _initialising = true;
                    for (int i = 0; i < valTable.RecordCount; i++)
                    {
                        string thisVal = valTable.GetValue(i, 0).GetAsText();
                        // A stored value with no matching item (IndexOf returns -1) is skipped; it
                        // stays in the table but is not shown.
                        int itemIndex = checkedListBox.Items.IndexOf(thisVal);
                        if (itemIndex != -1)
                        {
                            checkedListBox.SetItemChecked(itemIndex, true);
                        }
                    }
                    _initialising = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(CAResourceManager.Instance.GetResource("CrimeAnalyst", "ErrorMessage") + " " + CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                    CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                gpDomain = null;
            }
        }

        public void Uninitialize()
        {
            _editor = null;
        }

        void IMdElementCtrl.Refresh()
        {
            IGPCodedValueDomain gpDomain = null;
            IGPUtilities gpUtilities = new GPUtilitiesClass();
            try
            {
                Enabled = _editor.GetEnabled(_paramName);
                gpDomain = (IGPCodedValueDomain)_editor.GetDomain(_paramName);
                if (gpDomain != null)
                {
                    // compare current codes with codes in list box
                    bool rebuildListBox = false;
                    // Example: domain codes A,B,C against items A,B,C keep the list and its ticks,
                    // while codes A,B,D, or any count other than three, force a rebuild.
                    if (gpDomain.CodeCount == checkedListBox.Items.Count)
                    {
                        for (int i = 0; i < gpDomain.CodeCount; i++)
                        {
                            if (!checkedListBox.Items.Contains(gpDomain.get_Value(i).GetAsText()))
                            {
                                rebuildListBox = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        rebuildListBox = true;
                    }
                    if (rebuildListBox)
                    {
                        // Clearing the items drops all ticks, so nothing shows as selected after a
                        // rebuild.
                        checkedListBox.Items.Clear();
                        for (int i = 0; i < gpDomain.CodeCount; i++)
                        {
                            checkedListBox.Items.Add(gpDomain.get_Value(i).GetAsText());
                        }

                        // To match the cleared ticks, the stored table is emptied by removing
                        // index 0 until no records remain. It is then written back with SetValue,
                        // without ApplyChanges.
                        IGPValueTable valTable = (IGPValueTable)gpUtilities.UnpackGPValue(_editor.GetValue(_paramName));
                        if (valTable != null)
                        {
                            while (valTable.RecordCount > 0)
                            {
                                valTable.RemoveRecord(0);
                            }
                            _editor.SetValue(_paramName, (IGPValue)valTable);
                        }
                    }
                }
                else
                {
                    // no options to set
                    checkedListBox.Items.Clear();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(CAResourceManager.Instance.GetResource("CrimeAnalyst", "ErrorMessage") + " " + CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                    CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                gpDomain = null;
            }
        }
        #endregion

        private void SetEditor(ItemCheckEventArgs e)
        {
            IGPValueTable valTable = null;
            try
            {
                // Get the current value table
                valTable = (IGPValueTable)new GPUtilitiesClass().UnpackGPValue(_editor.GetValue(_paramName));

                // add/delete the thing that has just been clicked
                if (e.NewValue == CheckState.Checked)
                {
                    // add to table
                    // Assign the field name to value in IGPString
                    string fieldName = checkedListBox.Items[e.Index].ToString();
                    // Checking wraps the item text as a GPString in a one-element record; column 0
                    // is the single column that the removal loop below reads.
                    IGPString gpString = new GPStringClass();
                    gpString.Value = fieldName;

                    // Create an IArray
                    // Add the IGPString to it and add it to the value table
                    IArray pRecord = new ArrayClass();
                    pRecord.Add(gpString);
                    valTable.AddRecord(pRecord);
                }
                else
                {
                    // delete from table
                    for (int thisRecord = 0; thisRecord < valTable.RecordCount; thisRecord++)
                    {
                        // Unchecking removes the first record whose column 0 text equals the item
                        // text. The break stops after one match, so a duplicated value loses only
                        // one copy.
                        if (valTable.GetValue(thisRecord, 0).GetAsText() == checkedListBox.Items[e.Index].ToString())
                        {
                            valTable.RemoveRecord(thisRecord);
                            break;
                        }
                    }

                    // clear the accumulated table if it is left empty
                    if (valTable.RecordCount == 0)
                        ((IGPValue)valTable).Empty();
                }

                // Set this value back into the editor
                _editor.SetValue(_paramName, (IGPValue)valTable);
                // Each tick is committed with ApplyChanges. SetEditor has no catch, so an
                // exception here leaves through the ItemCheck event rather than reaching a message
                // box.
                _editor.ApplyChanges();
            }
            finally
            {
                valTable = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// CheckOnClick makes a single click toggle an item, so each click raises ItemCheck and
        /// reaches SetEditor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CAGPCheckedListBox));
            this.checkedListBox = new CheckedListBox();
            this.SuspendLayout();
            // 
            // checkedListBox
            // 
            resources.ApplyResources(this.checkedListBox, "checkedListBox");
            this.checkedListBox.CheckOnClick = true;
            this.checkedListBox.Name = "checkedListBox";
            this.checkedListBox.ItemCheck += new ItemCheckEventHandler(this.checkedListBox_ItemCheck);
            // 
            // CAGPCheckedListBox
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.checkedListBox);
            this.Name = "CAGPCheckedListBox";
            this.ResumeLayout(false);
        }
    }
}
