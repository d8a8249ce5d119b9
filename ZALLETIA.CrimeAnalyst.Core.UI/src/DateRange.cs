/*
 * Offers start and end DateTimePickers and an analyse button inside one group. A click on the
 * button is passed on to subscribers of AnalyseData, with the button as sender and no check of the
 * chosen dates. Properties expose the pickers and the button so the host reads values straight
 * from the controls. The constructor loads localized captions and tooltips, stores the starting
 * font and height, and hooks a SizeChanged guard that restores the height after a collapse to zero
 * or less.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using System.ComponentModel;
namespace ZALLETIA.CrimeAnalyst.Core.UI
{
	/// <summary>
	/// Summary description for DateRange.
	/// </summary>
    [ProgId("CrimeAnalyst.DateFormat")]
    [Guid("00DCAD96-024C-4bdf-A393-5343368B565D")]
    [ClassInterface(ClassInterfaceType.None)]
    public class DateRange : UserControl
	{
		// For CAResourceManager
		private const string c_resources = "TemporalSlider";

        /// <summary>
        /// Raised only from btnAnalyseData_Click; a start date later than the end date is passed on
        /// unchanged.
        /// </summary>
        public event AnalyseDataHandler AnalyseData;
        public delegate void AnalyseDataHandler(object sender, EventArgs e);

		#region Private members

		private bool m_restoringControlParameters;
		private Font m_thisFont;
		private int m_thisHeight;

		// Required designer variable.
		private IContainer components = null;
		private GroupBox grpRange;
        private Label lblEndDate;
        private Label lblStartDate;
        private ToolTip toolTip;
		private Button btnAnalyseData;
		private DateTimePicker dtpEndDate;
		private DateTimePicker dtpStartDate;

		#endregion

        /// <summary>
        /// Setting this only changes which picker the field refers to; the picker shown in the
        /// group stays the same.
        /// </summary>
        public DateTimePicker dtpStartDate1
        {
            get { return dtpStartDate; }
            set { dtpStartDate = value; }
        }
        public DateTimePicker dtpEndDate1
        {
            get { return dtpEndDate; }
            set { dtpEndDate = value; }
        }
        public Button btnAnalyseData1
        {
            get { return btnAnalyseData; }
        }
        private bool _boolval = true;

		public DateRange()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
            UserControl thisControl = this;

            // The local exists because ref needs a variable and this cannot be passed by ref.
            CAUtility.SetToolTipAndCaptions(c_resources, ref thisControl, ref toolTip);

			// Save the original state of the form.
			m_thisFont		= this.Font;
			m_thisHeight	= this.Height;

            // Hooked after the height snapshot so a restore always has a saved value.
            this.SizeChanged += new EventHandler(CAGPDateRange_SizeChanged);
            // Short format displays the date only, but Value still carries a time of day, so
            // comparisons of whole days need Value.Date.
            dtpStartDate.Format = DateTimePickerFormat.Short;
            dtpEndDate.Format = DateTimePickerFormat.Short;

        }

		/// <summary>
		/// Prevents the form controls from changing with the UserControl.
		/// </summary>
		private void CAGPDateRange_FontChanged(object sender, EventArgs e)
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
		private void CAGPDateRange_SizeChanged(object sender, EventArgs e)
		{
			if (!m_restoringControlParameters)
			{
				// For example, a height set to -5 with a saved height of 90 is put back to 90; the
				// flag stops the write from re-running this check.
				if (this.Height <= 0)
				{
					m_restoringControlParameters	= true;
					this.Height						= m_thisHeight;
					m_restoringControlParameters	= false;
				}
			}
		}

        /// <summary>
        /// The null check keeps a click with no subscribers from throwing; sender is the button,
        /// not this control.
        /// </summary>
        protected void btnAnalyseData_Click(object sender, EventArgs e)
        {
            //Call base event method
            if(AnalyseData != null){
                AnalyseData(sender, e);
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DateRange));
            this.grpRange = new System.Windows.Forms.GroupBox();
            this.dtpEndDate = new System.Windows.Forms.DateTimePicker();
            this.dtpStartDate = new System.Windows.Forms.DateTimePicker();
            this.btnAnalyseData = new System.Windows.Forms.Button();
            this.lblEndDate = new System.Windows.Forms.Label();
            this.lblStartDate = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.grpRange.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpRange
            // 
            resources.ApplyResources(this.grpRange, "grpRange");
            this.grpRange.Controls.Add(this.dtpEndDate);
            this.grpRange.Controls.Add(this.dtpStartDate);
            this.grpRange.Controls.Add(this.btnAnalyseData);
            this.grpRange.Controls.Add(this.lblEndDate);
            this.grpRange.Controls.Add(this.lblStartDate);
            this.grpRange.Name = "grpRange";
            this.grpRange.TabStop = false;
            // 
            // dtpEndDate
            // 
            resources.ApplyResources(this.dtpEndDate, "dtpEndDate");
            this.dtpEndDate.Name = "dtpEndDate";
            // 
            // dtpStartDate
            // 
            resources.ApplyResources(this.dtpStartDate, "dtpStartDate");
            this.dtpStartDate.Name = "dtpStartDate";
            // 
            // btnAnalyseData
            // 
            resources.ApplyResources(this.btnAnalyseData, "btnAnalyseData");
            this.btnAnalyseData.Name = "btnAnalyseData";
            this.btnAnalyseData.UseVisualStyleBackColor = true;
            this.btnAnalyseData.Click += new System.EventHandler(this.btnAnalyseData_Click);
            // 
            // lblEndDate
            // 
            resources.ApplyResources(this.lblEndDate, "lblEndDate");
            this.lblEndDate.Name = "lblEndDate";
            // 
            // lblStartDate
            // 
            resources.ApplyResources(this.lblStartDate, "lblStartDate");
            this.lblStartDate.Name = "lblStartDate";
            // 
            // DateRange
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grpRange);
            this.Name = "DateRange";
            this.grpRange.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

    }
}
