/*
 * Hosts three radio buttons, radDaily, radWeekly and radMonthly, in one group, and hands the
 * buttons themselves to a host form through read-only properties. The constructor applies captions
 * and tooltips from the "TemporalSlider" resource set, then records the font and height that
 * result. The SizeChanged handler puts that height back whenever the control is sized to zero or
 * less. m_restoringControlParameters keeps the restoring write from re-entering the handler.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace ZALLETIA.CrimeAnalyst.Core.UI
{
	/// <summary>
	/// Summary description for DataInterval.
	/// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("0690A3CA-5E09-4757-B7AB-FE3E6C04745B")]
    [ProgId("CrimeAnalyst.DateFormat")]
    public class DataInterval : UserControl
	{
		// For CAResourceManager
		private const string c_resources = "TemporalSlider";

		#region Private members

		/// <summary>
		/// True only while a handler writes a saved value back, so the SizeChanged raised by that
		/// write is ignored.
		/// </summary>
		private bool m_restoringControlParameters;
		private Font m_thisFont;
		/// <summary>
		/// Captured after resources were applied; this is the height restored after a collapse.
		/// </summary>
		private int m_thisHeight;

		// Required designer variable.
		private IContainer components = null;
        private GroupBox grpInterval;
        private ToolTip toolTip;
		private RadioButton radMonthly;
		private RadioButton radWeekly;
		private RadioButton radDaily;

		#endregion

        /// <summary>
        /// Callers get the live RadioButton and can read or set Checked directly; the designer
        /// checks none of the three, so all start unchecked.
        /// </summary>
        public RadioButton radDaily1
        {
            get { return radDaily; }
        }
        public RadioButton radWeekly1
        {
            get { return radWeekly; }
        }
        public RadioButton radMonthly1
        {
            get { return radMonthly; }
        }

		public DataInterval()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
            UserControl thisControl = this;

            // A local is needed because ref arguments must be variables and this cannot be passed
            // by ref.
            CAUtility.SetToolTipAndCaptions(c_resources, ref thisControl, ref toolTip);

			// Save the original state of the form.
			m_thisFont			= this.Font;
			m_thisHeight	= this.Height;

			// Subscribed only after the snapshot, so the saved height exists before any restore
			// can run.
			this.SizeChanged += new EventHandler(CAGPDataInterval_SizeChanged);
		}

        ~DataInterval()
        {
            this.SizeChanged -= new EventHandler(CAGPDataInterval_SizeChanged);

        }
        
        /// <summary>
		/// Prevents the form controls from changing with the UserControl.
		/// </summary>
		private void CAGPDataInterval_FontChanged(object sender, EventArgs e)
		{
			if (!m_restoringControlParameters)
			{
				m_restoringControlParameters	= true;
				this.Font					= m_thisFont;
				m_restoringControlParameters	= false;
			}
		}

		/// <summary>
		/// Prevents the form controls from changing with the UserControl.
		/// </summary>
		private void CAGPDataInterval_SizeChanged(object sender, EventArgs e)
		{
			if (!m_restoringControlParameters)
			{
				// For example, if the host sets Height to 0 and the saved height is 60, the
				// handler writes 60 back.
				if (this.Height <= 0)
				{
					m_restoringControlParameters	= true;
					this.Height						= m_thisHeight;
					m_restoringControlParameters	= false;
				}
			}
		}

        # region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataInterval));
            this.grpInterval = new System.Windows.Forms.GroupBox();
            this.radMonthly = new System.Windows.Forms.RadioButton();
            this.radWeekly = new System.Windows.Forms.RadioButton();
            this.radDaily = new System.Windows.Forms.RadioButton();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.grpInterval.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpInterval
            // 
            resources.ApplyResources(this.grpInterval, "grpInterval");
            this.grpInterval.Controls.Add(this.radMonthly);
            this.grpInterval.Controls.Add(this.radWeekly);
            this.grpInterval.Controls.Add(this.radDaily);
            this.grpInterval.Name = "grpInterval";
            this.grpInterval.TabStop = false;
            // 
            // radMonthly
            // 
            resources.ApplyResources(this.radMonthly, "radMonthly");
            this.radMonthly.Name = "radMonthly";
            this.radMonthly.TabStop = true;
            this.radMonthly.UseVisualStyleBackColor = true;
            // 
            // radWeekly
            // 
            resources.ApplyResources(this.radWeekly, "radWeekly");
            this.radWeekly.Name = "radWeekly";
            this.radWeekly.TabStop = true;
            this.radWeekly.UseVisualStyleBackColor = true;
            // 
            // radDaily
            // 
            resources.ApplyResources(this.radDaily, "radDaily");
            this.radDaily.Name = "radDaily";
            this.radDaily.TabStop = true;
            this.radDaily.UseVisualStyleBackColor = true;
            // 
            // DataInterval
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grpInterval);
            this.Name = "DataInterval";
            this.grpInterval.ResumeLayout(false);
            this.grpInterval.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

    }
}
