/*
 * Hosts a check box and a date picker as the editor control for one date parameter of a
 * geoprocessing tool dialog. The host calls Initialize to hand over the editor and parameter name,
 * and the stored value is unpacked into the picker. Refresh then mirrors the editor's enabled
 * state, and Uninitialize drops the references. Ticking the box enables the picker, and each tick
 * or date change runs SetEditor, which writes the picked date or an emptied value back through the
 * editor and applies it. Two change handlers share a reentrancy flag to pin the font and height to
 * their design-time values.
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
using ESRI.ArcGIS.esriSystem;
using ZALLETIA.CrimeAnalyst.Core;


namespace ZALLETIA.CrimeAnalyst.Geoprocessing.UI
{
    /// <summary>
    /// The fixed Guid and ProgId identify this class when it is registered for COM, so the host can
    /// create the control by ProgId.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None), Guid("5CA0C196-F0DC-4e78-AFD0-ADF36E5D9021"), ProgId("CrimeAnalyst.CAGPCalendar")]
    public class CAGPCalendar : UserControl, IMdElementCtrl
    {
        private const string c_resources = "Geoprocessing";
        CAResourceManager _resourceManager = CAResourceManager.Instance;
        IMdElementEditor _editor;
        /// <summary>
        /// Holds the value last unpacked or written; SetEditor replaces it with a fresh object when
        /// a date is picked and empties it in place when the box is unticked.
        /// </summary>
        IGPDate _gpDate = new GPDateClass();
        string _paramName;
        /// <summary>
        /// True while a handler restores font or height, so the change event raised by that restore
        /// is ignored instead of recursing.
        /// </summary>
        bool restoringControlParameters_;
        Font thisFont_;
        int thisHeight_;
        private IContainer components = null;
        private DateTimePicker dtpDate;
        private CheckBox chk;

        public CAGPCalendar()
        {
            InitializeComponent();
            // These are captured after InitializeComponent has applied the resources, so the
            // handlers restore the designed font and height.
            thisFont_ = this.Font;
            thisHeight_ = this.Height;
            this.SizeChanged += new EventHandler(CAGPCalendar_SizeChanged);
            this.FontChanged += new EventHandler(CAGPCalendar_FontChanged);

            // Overwrites the designer's value with today at midnight; _paramName is still null
            // here, so ValueChanged writes nothing to an editor.
            dtpDate.Value = DateTime.Now.Date;
        }

        void CAGPCalendar_FontChanged(object sender, EventArgs e)
        {
            // reset to defaults (fixed at design time)
            if (!restoringControlParameters_)
            {
                restoringControlParameters_ = true;
                this.Font = thisFont_;
                restoringControlParameters_ = false;
            }
        }

        void CAGPCalendar_SizeChanged(object sender, EventArgs e)
        {
            // prevent the height (but not width) from going zero
            // this seems to happen in the label execution template and is an ESRI bug
            if (!restoringControlParameters_)
            {
                // Only a non-positive height is restored, and width changes pass through. Example:
                // the host sets Height to 0, and the handler puts back the height captured in the
                // constructor.
                if (this.Height <= 0)
                {
                    restoringControlParameters_ = true;
                    this.Height = thisHeight_;
                    restoringControlParameters_ = false;
                }
            }
        }
        /// <summary>
        /// check box handler
        /// </summary>
        private void chk_CheckedChanged(object sender, EventArgs e)
        {
            // SetEditor reads the picker's Enabled state to choose between writing the date and
            // writing an empty value.
            dtpDate.Enabled = chk.Checked;
            SetEditor();
        }

        private void dtpDate_ValueChanged(object sender, EventArgs e)
        {
            // Skips changes made before Initialize, such as the constructor's default date,
            // because there is no editor yet.
            if (_paramName != null)
                SetEditor();
        }

        private void SetEditor()
        {

            try
            {
                // set date value
                if (dtpDate.Enabled)
                {
                    // A new GPDate is built for each write, which leaves the object previously
                    // handed to the editor unchanged.
                    _gpDate = new GPDateClass();
                    _gpDate.Value = dtpDate.Value;
                }
                else
                {
                    ((IGPValue)_gpDate).Empty();
                }


                // SetValue stores the value and ApplyChanges commits it; a failure is shown in a
                // message box instead of being thrown to the host.
                _editor.SetValue(_paramName, (ESRI.ArcGIS.Geodatabase.IGPValue)_gpDate);
                _editor.ApplyChanges();
            }
            catch (Exception ex)
            {
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                    _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }


        }
        #region IElementControl Members

        void IMdElementCtrl.Initialize(IMdElementEditor editor, string propname, string dependencies)
        {
            IGPUtilities gpUtilities = new GPUtilitiesClass();
            try
            {
                _editor = editor;
                _paramName = propname;
                // Get the current value of the date
                _gpDate = (IGPDate)gpUtilities.UnpackGPValue(editor.GetValue(propname));

                // A value counts as set only when its text is non-empty. That text is parsed with
                // DateTime.Parse under the current culture, and the box is ticked; otherwise the
                // picker keeps today's date.
                if (_gpDate.Value != null && !String.IsNullOrEmpty(_gpDate.Value.ToString()))
                {
                    // we have a valid date
                    dtpDate.Value = DateTime.Parse(_gpDate.Value.ToString());
                    chk.Checked = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                    _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }

        void IMdElementCtrl.Uninitialize()
        {
            // Refresh and SetEditor both use _editor, so they need a fresh Initialize before they
            // run again.
            _editor = null;
            _gpDate = null;
        }

        void IMdElementCtrl.Refresh()
        {
            try
            {
                // When the editor disables the parameter, the box is unticked, which through
                // chk_CheckedChanged disables the picker and writes an empty value.
                Enabled = _editor.GetEnabled(_paramName);
                if (!Enabled)
                {
                    chk.Checked = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                    _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CAGPCalendar));
            this.dtpDate = new DateTimePicker();
            this.chk = new CheckBox();
            this.SuspendLayout();
            // 
            // dtpDate
            // 
            resources.ApplyResources(this.dtpDate, "dtpDate");
            this.dtpDate.Name = "dtpDate";
            this.dtpDate.Value = new DateTime(2004, 11, 19, 13, 8, 50, 621);
            this.dtpDate.ValueChanged += new EventHandler(this.dtpDate_ValueChanged);
            // 
            // chk
            // 
            resources.ApplyResources(this.chk, "chk");
            this.chk.Name = "chk";
            this.chk.UseVisualStyleBackColor = true;
            this.chk.CheckedChanged += new EventHandler(this.chk_CheckedChanged);
            // 
            // CAGPCalendar
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.chk);
            this.Controls.Add(this.dtpDate);
            this.Name = "CAGPCalendar";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
