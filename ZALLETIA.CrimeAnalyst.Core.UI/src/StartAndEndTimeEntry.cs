/*
 * A user control with two up-down time pickers, one for a start time and one for a finish time of
 * day. A ValueChanged on either picker raises TimeChanged. The properties read each picker's time
 * of day as a TimeSpan or as hh:mm text, or set a picker from text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ZALLETIA.CrimeAnalyst.Core.UI
{
    #region Control CAStartAndEndTimeEntry
    /// <summary>
    /// Summary description for StartAndEndTimeEntry.
    /// </summary>
    public class StartAndEndTimeEntry : UserControl
    {
        #region Class Private Members
        private const string c_resources = "CoreUI";
        private System.ComponentModel.IContainer components;
        private DateTimePicker dateTimePickerFinish;
        private DateTimePicker dateTimePickerStart;
        private Label lblFinishTime;
        private Label lblStartTime;
        private ToolTip toolTip;
        #endregion
        #region Class Event Handlers
        /// <summary>
        /// Raised with the picker that changed as sender, not this control. Setting StartTimeText
        /// or FinishTimeText to a different time also raises it.
        /// </summary>
        public event EventHandler TimeChanged;
        #endregion Class Event Handlers
        #region Control Event Handling
        private void dateTime_ValueChanged(object sender, System.EventArgs e)
        {
            if (TimeChanged != null)
                TimeChanged.Invoke(sender, e);
        }
        #endregion Control Event Handling
        #region Class Public Properties
        /// <summary>
        /// Returns Start time as a timespan
        /// </summary>
        public TimeSpan StartTime
        {
            // Only the time-of-day part of the picker's DateTime is returned, so the result runs
            // from 00:00 up to just under 24:00.
            get { return this.dateTimePickerStart.Value.TimeOfDay; }
        }
        /// <summary>
        /// Returns finish time as a time span
        /// </summary>
        public TimeSpan FinishTime
        {
            get { return this.dateTimePickerFinish.Value.TimeOfDay; }
        }
        /// <summary>
        /// Returns and sets Start time as a string
        /// </summary>
        public string StartTimeText
        {
            get
            {
                TimeSpan time = this.dateTimePickerStart.Value.TimeOfDay;
                // TotalHours of a time of day is below 24, so the cast gives the hour 0-23, and
                // seconds are dropped. For example, 09:05:30 gives "09:05".
                return string.Format("{0:00}:{1:00}", (int)time.TotalHours, time.Minutes);
            }
            set
            {
                // The picker parses the string into its Value, and the getter reads that Value
                // back as hh:mm.
                this.dateTimePickerStart.Text = value;
            }
        }
        /// <summary>
        /// Returns and sets finish time as a string
        /// </summary>
        public string FinishTimeText
        {
            get
            {
                TimeSpan time = this.dateTimePickerFinish.Value.TimeOfDay;
                return string.Format("{0:00}:{1:00}", (int)time.TotalHours, time.Minutes);
            }
            set
            {
                // Parsed by the finish picker in the same way as StartTimeText.
                this.dateTimePickerFinish.Text = value;
            }
        }
        #endregion Class Public Properties
        public StartAndEndTimeEntry()
        {
            // This call is required by the Win Form Designer.
            InitializeComponent();
            UserControl control = this;
            CAUtility.SetToolTipAndCaptions(c_resources, ref control, ref toolTip);
        }
        /// <summary>
        /// Reapplies the same captions and tooltips as the constructor.
        /// </summary>
        private void CAResourceManager_CurrentUICultureChanged()
        {
            UserControl control = this;
            CAUtility.SetToolTipAndCaptions(c_resources, ref control, ref toolTip);
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StartAndEndTimeEntry));
            this.dateTimePickerFinish = new System.Windows.Forms.DateTimePicker();
            this.dateTimePickerStart = new System.Windows.Forms.DateTimePicker();
            this.lblFinishTime = new System.Windows.Forms.Label();
            this.lblStartTime = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // dateTimePickerFinish
            // 
            resources.ApplyResources(this.dateTimePickerFinish, "dateTimePickerFinish");
            this.dateTimePickerFinish.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimePickerFinish.Name = "dateTimePickerFinish";
            this.dateTimePickerFinish.ShowUpDown = true;
            this.dateTimePickerFinish.ValueChanged += new System.EventHandler(this.dateTime_ValueChanged);
            // 
            // dateTimePickerStart
            // 
            resources.ApplyResources(this.dateTimePickerStart, "dateTimePickerStart");
            this.dateTimePickerStart.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimePickerStart.Name = "dateTimePickerStart";
            this.dateTimePickerStart.ShowUpDown = true;
            this.dateTimePickerStart.ValueChanged += new System.EventHandler(this.dateTime_ValueChanged);
            // 
            // lblFinishTime
            // 
            resources.ApplyResources(this.lblFinishTime, "lblFinishTime");
            this.lblFinishTime.Name = "lblFinishTime";
            // 
            // lblStartTime
            // 
            resources.ApplyResources(this.lblStartTime, "lblStartTime");
            this.lblStartTime.Name = "lblStartTime";
            this.toolTip.ShowAlways = true;
            // 
            // CAStartAndEndTimeEntry
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblFinishTime);
            this.Controls.Add(this.dateTimePickerFinish);
            this.Controls.Add(this.dateTimePickerStart);
            this.Controls.Add(this.lblStartTime);
            this.Name = "StartAndEndTimeEntry";
            this.ResumeLayout(false);
        }
        #endregion
    }
    #endregion Control CAStartAndEndTimeEntry
}
