/*
 * Groups four drop-down lists, cboStartDate, cboEndDate, cboStartTime and cboEndTime, with their
 * labels, and exposes each control to the host through properties. The control adds no items
 * itself; the host fills the lists and reads the selections. Every list uses DropDownList with
 * Sorted on, so a user can only pick an existing item, and items show in sorted text order rather
 * than insertion order. The constructor loads localized text and hooks a SizeChanged guard that
 * restores the starting height after a collapse to zero or less.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using System.ComponentModel;

namespace ZALLETIA.CrimeAnalyst.Core.UI
{
	/// <summary>
	/// Summary description for DateTimeFields.
	/// </summary>
    [ProgId("CrimeAnalyst.DateTimeFields")]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("3FBEE577-6E1E-40e9-9559-1BECFCA06B33")]
    public class DateTimeFields : UserControl
	{
		// For CAResourceManager
		private const string c_resources = "TemporalSlider";

		#region Private members

		private bool m_restoringControlParameters;
		private Font m_thisFont;
		private int m_thisHeight;

		// Required designer variable.
		private IContainer components = null;
		private GroupBox grpFields;
        private Label lblEndDate;
        private Label lblStartDate;
        private ToolTip toolTip;
		/// <summary>
		/// Because the lists are sorted by item text, numbers held as strings sort as text, so "10"
		/// comes before "9", and SelectedIndex follows the sorted order.
		/// </summary>
		private ComboBox cboEndDate;
		private ComboBox cboStartDate;
		private ComboBox cboEndTime;
		private Label lblEndTime;
		private ComboBox cboStartTime;
		private Label lblStartTime;

		#endregion

        /// <summary>
        /// The setter only changes which ComboBox the field refers to; the list shown in the group
        /// stays the same.
        /// </summary>
        public ComboBox cboStartDate1
        {
            get { return cboStartDate; }
            set { cboStartDate = value; }
        }
        public ComboBox cboEndDate1
        {
            get { return cboEndDate; }
            set { cboEndDate = value; }
        }
        public ComboBox cboStartTime1
        {
            get { return cboStartTime; }
            set { cboStartTime = value; }
        }
        public ComboBox cboEndTime1
        {
            get { return cboEndTime; }
            set { cboEndTime = value; }
        }
        /// <summary>
        /// Read-only access to the labels lets the host change their Text or Visible without
        /// replacing them.
        /// </summary>
        public Label lblEndTime1
        {
            get { return lblEndTime; }
        }
        public Label lblStartTime1
        {
            get { return lblStartTime; }
        }
        public Label lblStartDate1
        {
            get { return lblStartDate; }
        }
        public Label lblEndDate1
        {
            get { return lblEndDate; }
        }

        private bool _boolval = true;

		public DateTimeFields()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
            UserControl thisControl = this;

            // The local exists because ref needs a variable and this cannot be passed by ref.
            CAUtility.SetToolTipAndCaptions(c_resources, ref thisControl, ref toolTip);

			// Save the original state of the form.
			m_thisFont			= this.Font;
			m_thisHeight	= this.Height;

            // Subscribed after the height snapshot, so a restore always has a value to write back.
            this.SizeChanged += new EventHandler(CAGPDateRange_SizeChanged);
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
				// For example, a height of 0 with a saved height of 120 is reset to 120; the flag
				// makes the SizeChanged raised by that write skip this branch.
				if (this.Height <= 0)
				{
					m_restoringControlParameters	= true;
					this.Height						= m_thisHeight;
					m_restoringControlParameters = false;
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DateTimeFields));
            this.grpFields = new System.Windows.Forms.GroupBox();
            this.cboEndTime = new System.Windows.Forms.ComboBox();
            this.lblEndTime = new System.Windows.Forms.Label();
            this.cboStartTime = new System.Windows.Forms.ComboBox();
            this.lblStartTime = new System.Windows.Forms.Label();
            this.cboEndDate = new System.Windows.Forms.ComboBox();
            this.cboStartDate = new System.Windows.Forms.ComboBox();
            this.lblEndDate = new System.Windows.Forms.Label();
            this.lblStartDate = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.grpFields.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpFields
            // 
            this.grpFields.Controls.Add(this.cboEndTime);
            this.grpFields.Controls.Add(this.lblEndTime);
            this.grpFields.Controls.Add(this.cboStartTime);
            this.grpFields.Controls.Add(this.lblStartTime);
            this.grpFields.Controls.Add(this.cboEndDate);
            this.grpFields.Controls.Add(this.cboStartDate);
            this.grpFields.Controls.Add(this.lblEndDate);
            this.grpFields.Controls.Add(this.lblStartDate);
            resources.ApplyResources(this.grpFields, "grpFields");
            this.grpFields.Name = "grpFields";
            this.grpFields.TabStop = false;
            // 
            // cboEndTime
            // 
            this.cboEndTime.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cboEndTime, "cboEndTime");
            this.cboEndTime.Name = "cboEndTime";
            this.cboEndTime.Sorted = true;
            // 
            // lblEndTime
            // 
            resources.ApplyResources(this.lblEndTime, "lblEndTime");
            this.lblEndTime.Name = "lblEndTime";
            // 
            // cboStartTime
            // 
            this.cboStartTime.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cboStartTime, "cboStartTime");
            this.cboStartTime.Name = "cboStartTime";
            this.cboStartTime.Sorted = true;
            // 
            // lblStartTime
            // 
            resources.ApplyResources(this.lblStartTime, "lblStartTime");
            this.lblStartTime.Name = "lblStartTime";
            // 
            // cboEndDate
            // 
            this.cboEndDate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cboEndDate, "cboEndDate");
            this.cboEndDate.Name = "cboEndDate";
            this.cboEndDate.Sorted = true;
            // 
            // cboStartDate
            // 
            this.cboStartDate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cboStartDate, "cboStartDate");
            this.cboStartDate.Name = "cboStartDate";
            this.cboStartDate.Sorted = true;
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
            // DateTimeFields
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grpFields);
            this.Name = "DateTimeFields";
            this.grpFields.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

     }
}
