/*
 * A user control that lets the user choose between a single date and a start/end pair through two
 * radio buttons in a group box. Both buttons feed one CheckedChanged handler, which forwards each
 * change to subscribers of RadCheckedChanged, and the two boolean properties read or set the
 * buttons directly. The constructor captures the starting height and font so the size and font
 * handlers can put them back, with a shared flag that stops re-entry.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace ZALLETIA.CrimeAnalyst.Core.UI
{
	/// <summary>
	/// Summary description for CAGPDateFormat.
	/// </summary>
	[Guid("00DCAD96-024C-4bdf-A393-5343368B565D")]
	[ClassInterface(ClassInterfaceType.None)]
	[ProgId("CrimeAnalyst.CAGPDateFormat")]
    public class DateFormat : UserControl
    {
        private bool _boolval = true;
        private const string c_resources = "TemporalSlider";
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox grpStoredAs1;
		private System.Windows.Forms.Label lblStartEnd;
		private System.Windows.Forms.Label lblSingleDate;
		private System.Windows.Forms.RadioButton radSingleDate;
		private System.Windows.Forms.RadioButton radStartEnd;
		private System.Windows.Forms.ToolTip toolTip;
        
		#region Event Listener

        
		/// <summary>
		/// Setting this to true unchecks radStartEnd, since both buttons share the group box;
		/// setting it to false can leave neither button checked.
		/// </summary>
		public bool radSingleDateChecked
		{
			get 
			{
				return this.radSingleDate.Checked;
			}
			set
			{
				this.radSingleDate.Checked = value;
			}
		}

		public bool radStartEndChecked
		{
			get 
			{
				return this.radStartEnd.Checked;
			}
			set
			{
				this.radStartEnd.Checked = value;
            }
		}

		#endregion End Event Listener
		
		public DateFormat()
		{
			// This call is required by the Win Form Designer.
			InitializeComponent();
			// The helper takes the control and the tooltip by reference, so this is first copied
			// into a local.
			UserControl control = this;
			CAUtility.SetToolTipAndCaptions(c_resources, ref control, ref toolTip);
            // These are the values the restore handlers fall back to. They are captured after
            // InitializeComponent, so they include the sizes applied from resources.
            thisFont_ = Font;
            thisHeight_ = Height;
            SizeChanged += new EventHandler(CAGPDateFormat_SizeChanged);
		}

        ~DateFormat()
        {
            SizeChanged -= new EventHandler(CAGPDateFormat_SizeChanged);
        }

        private void CAGPDateFormat_FontChanged(object sender, EventArgs e)
        {
            // The flag stops the Font assignment below from re-entering this handler when that
            // assignment raises FontChanged.
            if (!restoringControlParameters_)
            {
                restoringControlParameters_ = true;
                Font = thisFont_;
                restoringControlParameters_ = false;
            }
        }

        private void CAGPDateFormat_SizeChanged(object sender, EventArgs e)
        {
            // Only a height of zero or less is undone, and any positive resize is kept. For
            // example, a host that sets Height to 0 gets thisHeight_ back.
            if (!restoringControlParameters_ && Height <= 0)
            {
                restoringControlParameters_ = true;
                Height = thisHeight_;
                restoringControlParameters_ = false;
            }
        }

		#region Control Event Handling
		/// <summary>
		/// Both radio buttons use this handler, so one click that moves the selection runs it
		/// twice, once with each button as sender.
		/// </summary>
		private void rad_CheckedChanged(object sender, System.EventArgs e)
		{
            try
            {
                if (this.radSingleDate.Checked)
                {
                    _boolval = true;
                }
                else
                {
                    _boolval = false;
                }
                RaiseRadCheckedChanged(sender, e);
            }
            catch (Exception ex)
            {
                // Exceptions, including those thrown by RadCheckedChanged subscribers, are shown
                // in a message box and do not propagate.
                MessageBox.Show(ex.ToString());
            }
		}
		#endregion  Control Event Handling

        /// <summary>
        /// Event raised when the Radio button Checked state changes.
        /// </summary>
        public event EventHandler RadCheckedChanged;

        private void RaiseRadCheckedChanged(object sender, EventArgs e)
		{
			if (RadCheckedChanged != null)
				RadCheckedChanged.Invoke(sender, e);
		}

        private bool restoringControlParameters_;

        private Font thisFont_;

        private int thisHeight_;

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

        #region Windows Form Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DateFormat));
            this.grpStoredAs1 = new System.Windows.Forms.GroupBox();
            this.lblStartEnd = new System.Windows.Forms.Label();
            this.lblSingleDate = new System.Windows.Forms.Label();
            this.radSingleDate = new System.Windows.Forms.RadioButton();
            this.radStartEnd = new System.Windows.Forms.RadioButton();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.grpStoredAs1.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpStoredAs1
            // 
            this.grpStoredAs1.Controls.Add(this.lblStartEnd);
            this.grpStoredAs1.Controls.Add(this.lblSingleDate);
            this.grpStoredAs1.Controls.Add(this.radSingleDate);
            this.grpStoredAs1.Controls.Add(this.radStartEnd);
            resources.ApplyResources(this.grpStoredAs1, "grpStoredAs1");
            this.grpStoredAs1.Name = "grpStoredAs1";
            this.grpStoredAs1.TabStop = false;
            // 
            // lblStartEnd
            // 
            resources.ApplyResources(this.lblStartEnd, "lblStartEnd");
            this.lblStartEnd.Name = "lblStartEnd";
            // 
            // lblSingleDate
            // 
            resources.ApplyResources(this.lblSingleDate, "lblSingleDate");
            this.lblSingleDate.Name = "lblSingleDate";
            // 
            // radSingleDate
            // 
            this.radSingleDate.Checked = true;
            resources.ApplyResources(this.radSingleDate, "radSingleDate");
            this.radSingleDate.Name = "radSingleDate";
            this.radSingleDate.TabStop = true;
            this.radSingleDate.CheckedChanged += new System.EventHandler(this.rad_CheckedChanged);
            // 
            // radStartEnd
            // 
            resources.ApplyResources(this.radStartEnd, "radStartEnd");
            this.radStartEnd.Name = "radStartEnd";
            this.radStartEnd.CheckedChanged += new System.EventHandler(this.rad_CheckedChanged);
            // 
            // CAGPDateFormat
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grpStoredAs1);
            this.Name = "DateFormat";
            this.grpStoredAs1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }

}
