/*
 * Base control that edits one boolean geoprocessing parameter through two radio buttons in a group
 * box, with option 1 standing for true and option 2 for false. Derived classes set the group and
 * button labels and the default choice through set-only properties. Initialize unpacks the stored
 * boolean and checks the matching button. After that, each CheckedChanged writes the boolean back
 * through the editor and applies it. Refresh only mirrors the editor's enabled state, and font and
 * height are held at their design-time values.
 */
using System;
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

namespace ZALLETIA.CrimeAnalyst.Geoprocessing.UI
{
    /// <summary>
    /// Base class for boolean parameters that are shown as radio buttons
    /// </summary>
    public class CAGPDualRadioButtonBase : UserControl, IMdElementCtrl
    {
        IMdElementEditor _editor;
        /// <summary>
        /// The value object unpacked in Initialize; rad_CheckedChanged changes it in place and
        /// hands the same object back to the editor.
        /// </summary>
        IGPBoolean _gpBool = null;
        string _paramName;
        /// <summary>
        /// True while a handler restores font or height, so the change event raised by the restore
        /// is ignored instead of recursing.
        /// </summary>
        bool restoringControlParameters_;
        Font thisFont_;
        int thisHeight_;
        private IContainer components = null;
        private GroupBox grpRadios;
        private RadioButton radOption1;
        private RadioButton radOption2;

        /// <summary>
        /// settings for the radio buttons
        /// </summary>
        protected string Option1Text
        {
            set
            {
                radOption1.Text = value;
            }
        }
        protected string Option2Text
        {
            set
            {
                radOption2.Text = value;
            }
        }
        protected string GroupText
        {
            set
            {
                grpRadios.Text = value;
            }
        }
        /// <summary>
        /// Both buttons sit in grpRadios, so checking one unchecks the other. Once the control is
        /// initialised, a change made here also writes the value through rad_CheckedChanged.
        /// </summary>
        protected bool OptionChecked
        {
            set
            {
                if (value)
                    radOption1.Checked = true;
                else
                    radOption2.Checked = true;
            }
        }

        protected CAResourceManager _resourceManager = CAResourceManager.Instance;
        public CAGPDualRadioButtonBase()
        {
            InitializeComponent();
            thisFont_ = this.Font;
            // The font and height that the change handlers restore are captured after
            // InitializeComponent has applied the resources.
            thisHeight_ = this.Height;
            this.SizeChanged += new EventHandler(CAGPDualRadioButtonBase_SizeChanged);
            this.FontChanged += new EventHandler(CAGPDualRadioButtonBase_FontChanged);
        }

        void CAGPDualRadioButtonBase_FontChanged(object sender, EventArgs e)
        {
            // reset to defaults (fixed at design time)
            if (!restoringControlParameters_)
            {
                restoringControlParameters_ = true;
                this.Font = thisFont_;
                restoringControlParameters_ = false;
            }
        }

        void CAGPDualRadioButtonBase_SizeChanged(object sender, EventArgs e)
        {
            // prevent the height from going zero
            // this seems to happen in the label execution template and is an ESRI bug
            if (!restoringControlParameters_)
            {
                // Only height is restored; width is left to the host. Example: a height of 0 goes
                // back to the value captured in the constructor.
                if (this.Height <= 0)
                {
                    restoringControlParameters_ = true;
                    this.Height = thisHeight_;
                    restoringControlParameters_ = false;
                }
            }
        }
        /// <summary>
        /// radio change handler
        /// </summary>
        private void rad_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Both buttons share this handler, and it reads only radOption1, so an event from
                // either button writes the same value.
                if (_paramName != null) // possible to fire this when initialising
                {
                    //Set the Boolean based on the radio button
                    if (radOption1.Checked)
                        _gpBool.Value = true;
                    else
                        _gpBool.Value = false;

                    // The value is committed at once with ApplyChanges; a failure goes to a
                    // message box instead of the host.
                    _editor.SetValue(_paramName, (ESRI.ArcGIS.Geodatabase.IGPValue)_gpBool);
                    _editor.ApplyChanges();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                    _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }

        #region IElementControl Members

        /// <summary>
        /// Virtual so derived controls can extend setup. _paramName and _gpBool are set before a
        /// button is checked, so a check that changes state here runs rad_CheckedChanged and writes
        /// the value straight back.
        /// </summary>
        public virtual void Initialize(IMdElementEditor editor, string propname, string dependencies)
        {
            try
            {
                _editor = editor;
                _paramName = propname;
                IGPUtilities gpUtilities = new GPUtilitiesClass();
                // Get the current value of the Boolean 
                _gpBool = (IGPBoolean)gpUtilities.UnpackGPValue(editor.GetValue(propname));

                // Update the radio buttons based on the boolean value
                if (_gpBool.Value)
                    radOption1.Checked = true;
                else
                    radOption2.Checked = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                    _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }

        void IMdElementCtrl.Uninitialize()
        {
            // Clears what Initialize set; rad_CheckedChanged and Refresh use these fields, so they
            // need a fresh Initialize before running again.
            _editor = null;
            _gpBool = null;
        }

        void IMdElementCtrl.Refresh()
        {
            try
            {
                // Only the enabled state is synced; the selected button is not re-read from the
                // editor.
                Enabled = _editor.GetEnabled(_paramName);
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

        /// <summary>
        /// radOption1 starts checked, meaning true, and its handler is attached after that
        /// assignment, so the handler does not fire during construction.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CAGPDualRadioButtonBase));
            this.grpRadios = new GroupBox();
            this.radOption1 = new RadioButton();
            this.radOption2 = new RadioButton();
            this.grpRadios.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpRadios
            // 
            resources.ApplyResources(this.grpRadios, "grpRadios");
            this.grpRadios.Controls.Add(this.radOption1);
            this.grpRadios.Controls.Add(this.radOption2);
            this.grpRadios.Name = "grpRadios";
            this.grpRadios.TabStop = false;
            // 
            // radOption1
            // 
            resources.ApplyResources(this.radOption1, "radOption1");
            this.radOption1.Checked = true;
            this.radOption1.Name = "radOption1";
            this.radOption1.TabStop = true;
            this.radOption1.CheckedChanged += new EventHandler(this.rad_CheckedChanged);
            // 
            // radOption2
            // 
            resources.ApplyResources(this.radOption2, "radOption2");
            this.radOption2.Name = "radOption2";
            this.radOption2.CheckedChanged += new EventHandler(this.rad_CheckedChanged);
            // 
            // CAGPDualRadioButtonBase
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.grpRadios);
            this.Name = "CAGPDualRadioButtonBase";
            this.grpRadios.ResumeLayout(false);
            this.grpRadios.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
