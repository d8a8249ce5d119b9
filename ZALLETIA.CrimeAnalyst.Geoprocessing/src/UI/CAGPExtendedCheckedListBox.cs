/*
 * Adds "select all" and "select none" buttons to the inherited checked-list editor for a
 * geoprocessing parameter. Each button sets every item's check state while the list's ItemCheck
 * handler is detached, then calls SetEditor to rewrite the parameter's value table in one pass.
 * The base class supplies the list, the editor and the parameter name, and it must have set them
 * before either button is clicked. Errors in either button handler are shown in a message box
 * built from resource strings.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.GeoprocessingUI;

using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Core.UI;
using ZALLETIA.CrimeAnalyst.Configuration;


namespace ZALLETIA.CrimeAnalyst.Geoprocessing.UI
{
    /// <summary>
    /// Custom control to OffenceTypes list based on IGPMdInputEditor3 interface for the Repeat Victimisation tool.
    /// Extended this class to allow "Select all"/"Select none" buttons and also to allow clearing off
    /// results of editor based on checked items 
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("E4007DE9-69BB-4f56-B16E-1D148522ECE3")]
    [ProgId("CrimeAnalyst.CAGPExtendedCheckedListBox")] 
    public class CAGPExtendedCheckedListBox : CAGPCheckedListBox
    {
        #region Constants / Private Variables
        /// <summary>
        /// Resource group whose strings CAUtility.SetToolTipAndCaptions uses for this control's
        /// captions and tooltips.
        /// </summary>
        private const string c_resources = "Geoprocessing";
        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btnSelectAll;
        private System.Windows.Forms.Button btnSelectNone;
        private System.Windows.Forms.ToolTip toolTip;

        /// <summary>
        /// Initialises a new instance of the <see cref="CAGPExtendedCheckedListBox">CAGPExtendedCheckedListBox</see> class.
        /// </summary>
        public CAGPExtendedCheckedListBox()
        {
            InitializeComponent();

            UserControl ctrl = this;
            // This runs after InitializeComponent so the buttons and toolTip already exist. The
            // local ctrl is needed because a ref argument must be a variable, not this.
            CAUtility.SetToolTipAndCaptions(c_resources, ref ctrl, ref toolTip);
        }

        #region Event Handlers
        private void btnSelectAll_Click(object sender, EventArgs e)
        {
            try
            {
                // The handler is detached so that checking each item does not fire
                // checkedListBox_ItemCheck once per item. SetEditor then writes the table once.
                checkedListBox.ItemCheck -= new ItemCheckEventHandler(checkedListBox_ItemCheck);
                for (int i = 0; i < checkedListBox.Items.Count; i++)
                {
                    checkedListBox.SetItemChecked(i, true);
                }
                // The handler is reattached before SetEditor runs, so later single-item clicks
                // update the editor again.
                checkedListBox.ItemCheck += new ItemCheckEventHandler(checkedListBox_ItemCheck);

                //Fills editor values with all items
                SetEditor(true);

            }
            catch (Exception ex)
            {
                // The message joins the error text, the short title and the full exception. The
                // short title is also used as the caption.
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage").ToString() + " " +
                                _resourceManager.GetResource("CrimeAnalyst", "ShortTitle").ToString() + ".\n" + ex.ToString()
                               , _resourceManager.GetResource("CrimeAnalyst", "ShortTitle").ToString());
            }
        }

        private void btnSelectNone_Click(object sender, EventArgs e)
        {
            try
            {
                // The handler is detached here for the same reason as in btnSelectAll_Click, this
                // time while unchecking.
                checkedListBox.ItemCheck -= new ItemCheckEventHandler(checkedListBox_ItemCheck);
                for (int i = 0; i < checkedListBox.Items.Count; i++)
                {
                    checkedListBox.SetItemChecked(i, false);
                }
                checkedListBox.ItemCheck += new ItemCheckEventHandler(checkedListBox_ItemCheck);

                //Clears off editor values
                SetEditor(false);
            }
            catch (Exception ex)
            {
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage").ToString() + " " +
                                _resourceManager.GetResource("CrimeAnalyst", "ShortTitle").ToString() + ".\n" + ex.ToString()
                               , _resourceManager.GetResource("CrimeAnalyst", "ShortTitle").ToString());
            }
        }

        /// <summary>
        /// When allSelected is true, the table is filled from the currently checked items. When it
        /// is false, the table is emptied. Either way the result is written back to the editor.
        /// </summary>
        private void SetEditor(bool allSelected)
        {
            IGPValueTable table = null;
            try
            {
                // The parameter's value is unpacked to its IGPValueTable; anything else makes the
                // cast throw, and the calling button handler reports it.
                table = (IGPValueTable)new GPUtilitiesClass().UnpackGPValue(_editor.GetValue(_paramName));

                //Remove any values from table first
                while (table.RecordCount > 0)
                {
                    // Removing index 0 repeatedly clears the table, because each removal shifts
                    // the remaining records down. For example, 3 records need three removals.
                    table.RemoveRecord(0);
                }

                if (allSelected)
                {
                    // Each checked item is cast to string, so a non-string item throws. Every item
                    // becomes a record whose single field is a GPString.
                    foreach (string item in checkedListBox.CheckedItems)
                    {
                        IGPString newItem = new GPStringClass();
                        newItem.Value = item;
                        IArray iArray = new ArrayClass();
                        iArray.Add(newItem);
                        table.AddRecord(iArray);
                    }
                }
                else
                {
                    //set table back to empty as tempoarary measure
                    ((IGPValue)table).Empty();
                }
                // SetValue stores the rebuilt table under the parameter name, and ApplyChanges
                // then commits it.
                _editor.SetValue(_paramName, (IGPValue)table);
                _editor.ApplyChanges();
            }
            finally
            {
                table = null;
            }
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components owns the toolTip, so it is disposed only on an explicit Dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// The three SetChildIndex calls at index 0 leave btnSelectAll frontmost, then
        /// btnSelectNone, then checkedListBox.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CAGPExtendedCheckedListBox));
            this.btnSelectAll = new System.Windows.Forms.Button();
            this.btnSelectNone = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // checkedListBox
            // 
            resources.ApplyResources(this.checkedListBox, "checkedListBox");
            // 
            // btnSelectAll
            // 
            resources.ApplyResources(this.btnSelectAll, "btnSelectAll");
            this.btnSelectAll.Name = "btnSelectAll";
            this.btnSelectAll.UseVisualStyleBackColor = true;
            this.btnSelectAll.Click += new System.EventHandler(this.btnSelectAll_Click);
            // 
            // btnSelectNone
            // 
            resources.ApplyResources(this.btnSelectNone, "btnSelectNone");
            this.btnSelectNone.Name = "btnSelectNone";
            this.btnSelectNone.UseVisualStyleBackColor = true;
            this.btnSelectNone.Click += new System.EventHandler(this.btnSelectNone_Click);
            // 
            // toolTip
            // 
            this.toolTip.ShowAlways = true;
            // 
            // CAGPExtendedCheckedListBox
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.btnSelectAll);
            this.Controls.Add(this.btnSelectNone);
            this.Name = "CAGPExtendedCheckedListBox";
            this.Controls.SetChildIndex(this.checkedListBox, 0);
            this.Controls.SetChildIndex(this.btnSelectNone, 0);
            this.Controls.SetChildIndex(this.btnSelectAll, 0);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
