/*
 * A user control for a geoprocessing tool dialog that edits one string parameter through three
 * radio buttons: the position of the checked button picks the code at that position in the
 * parameter's coded value domain. Initialize stores the editor and domain and checks the button
 * whose code text matches the current value. Only after that does it set the parameter name, which
 * rad_CheckedChanged needs before it writes anything back. Each later check sets the chosen code
 * on the editor and applies it. Font changes are undone and a non-positive height is restored,
 * both to values captured in the constructor, and a shared flag keeps the handlers from reacting
 * to their own resets.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.GeoprocessingUI;
using ESRI.ArcGIS.Geoprocessing;
using ZALLETIA.CrimeAnalyst.Core;

namespace ZALLETIA.CrimeAnalyst.Geoprocessing.UI
{
    /// <summary>
    /// Three radio buttons editing a GPString parameter whose coded value domain has three codes:
    /// option n selects the domain's value n. The captions are set by the derived control.
    /// </summary>
    public class CAGPTripleRadioButtonBase : UserControl, IMdElementCtrl
    {
        IMdElementEditor _editor;
        IGPCodedValueDomain _domain;
        string _paramName;
        /// <summary>
        /// True while a handler restores the font or height, so the change event raised by that
        /// restore returns without acting.
        /// </summary>
        bool restoringControlParameters_;
        Font thisFont_;
        int thisHeight_;
        private IContainer components = null;
        private GroupBox grpRadios;
        private RadioButton radOption1;
        private RadioButton radOption2;
        private RadioButton radOption3;

        /// <summary>
        /// The caption setters are write-only. A derived constructor can call them because the base
        /// constructor has already created the buttons and the group box.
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
        protected string Option3Text
        {
            set
            {
                radOption3.Text = value;
            }
        }
        protected string GroupText
        {
            set
            {
                grpRadios.Text = value;
            }
        }

        protected CAResourceManager _resourceManager = CAResourceManager.Instance;
        public CAGPTripleRadioButtonBase()
        {
            InitializeComponent();
            // These capture the font and height as the designer code left them; the handlers below
            // restore these values.
            thisFont_ = this.Font;
            thisHeight_ = this.Height;
            this.SizeChanged += new EventHandler(CAGPTripleRadioButtonBase_SizeChanged);
            this.FontChanged += new EventHandler(CAGPTripleRadioButtonBase_FontChanged);
        }

        void CAGPTripleRadioButtonBase_FontChanged(object sender, EventArgs e)
        {
            // reset to defaults (fixed at design time)
            if (!restoringControlParameters_)
            {
                restoringControlParameters_ = true;
                this.Font = thisFont_;
                restoringControlParameters_ = false;
            }
        }

        void CAGPTripleRadioButtonBase_SizeChanged(object sender, EventArgs e)
        {
            // prevent the height from going zero
            if (!restoringControlParameters_)
            {
                // Only a height of zero or less is undone; any other resize is kept.
                if (this.Height <= 0)
                {
                    restoringControlParameters_ = true;
                    this.Height = thisHeight_;
                    restoringControlParameters_ = false;
                }
            }
        }

        private void rad_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Only the button being checked writes the value, so a switch writes it once.
                RadioButton rad = (RadioButton)sender;
                // This writes nothing until Initialize has finished and set _paramName, so its own
                // check of a button, or the designer's default check of option 1, is not written
                // back. Uninitialize clears _domain, which stops writes after it.
                if (_paramName != null && _domain != null && rad.Checked)
                {
                    // Option 1 maps to code 0, option 2 to code 1, and any other sender to code 2.
                    // For example, checking radOption3 writes _domain.get_Value(2).
                    int index = rad == radOption1 ? 0 : (rad == radOption2 ? 1 : 2);
                    _editor.SetValue(_paramName, _domain.get_Value(index));
                    _editor.ApplyChanges();
                }
            }
            catch (Exception ex)
            {
                // Failures are shown to the user with the full exception text and are not
                // rethrown.
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                    _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }

        #region IElementControl Members

        /// <summary>
        /// Overrides must call this, since _editor, _paramName and _domain are set only here.
        /// </summary>
        public virtual void Initialize(IMdElementEditor editor, string propname, string dependencies)
        {
            try
            {
                _editor = editor;
                // If the domain is not a coded value domain, the cast throws before _paramName is
                // set. The catch then shows the error, and the control never writes the parameter.
                _domain = (IGPCodedValueDomain)editor.GetDomain(propname);
                IGPUtilities gpUtilities = new GPUtilitiesClass();
                IGPValue value = gpUtilities.UnpackGPValue(editor.GetValue(propname));

                // The button of the code matching the current value is checked; the first one
                // when none matches.
                RadioButton[] radios = { radOption1, radOption2, radOption3 };
                int index = 0;
                // The loop is bounded by both the code count and the three buttons, so codes past
                // the third are never selected. With codes "A", "B", "C" and a current value "B",
                // index ends at 1 and radOption2 is checked.
                for (int i = 0; i < _domain.CodeCount && i < radios.Length; i++)
                {
                    if (_domain.get_Value(i).GetAsText() == value.GetAsText())
                        index = i;
                }
                radios[index].Checked = true;
                // This is set last so that the CheckedChanged raised by the line above is ignored.
                _paramName = propname;
            }
            catch (Exception ex)
            {
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                    _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }

        void IMdElementCtrl.Uninitialize()
        {
            _editor = null;
            _domain = null;
        }

        void IMdElementCtrl.Refresh()
        {
            try
            {
                // The whole control follows the editor's enabled state for this parameter.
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

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CAGPTripleRadioButtonBase));
            this.grpRadios = new GroupBox();
            this.radOption1 = new RadioButton();
            this.radOption2 = new RadioButton();
            this.radOption3 = new RadioButton();
            this.grpRadios.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpRadios
            // 
            resources.ApplyResources(this.grpRadios, "grpRadios");
            this.grpRadios.Controls.Add(this.radOption1);
            this.grpRadios.Controls.Add(this.radOption2);
            this.grpRadios.Controls.Add(this.radOption3);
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
            // radOption3
            // 
            resources.ApplyResources(this.radOption3, "radOption3");
            this.radOption3.Name = "radOption3";
            this.radOption3.CheckedChanged += new EventHandler(this.rad_CheckedChanged);
            // 
            // CAGPTripleRadioButtonBase
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.grpRadios);
            this.Name = "CAGPTripleRadioButtonBase";
            this.grpRadios.ResumeLayout(false);
            this.grpRadios.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
