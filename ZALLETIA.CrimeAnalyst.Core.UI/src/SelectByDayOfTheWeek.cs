/*
 * A user control with seven day check boxes plus Weekday and Weekend boxes that act as tri-state
 * summaries. Clicking a summary box checks or clears its member days. Clicking a day recomputes
 * its summary as Checked, Unchecked or Indeterminate, and both paths end by raising
 * DaysCheckedChanged. SetCheckedDays matches incoming text against localized day names cached in
 * the constructor, and GetCheckedDays turns the checked boxes back into DayOfWeek values through
 * CADateTimeUtility.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ZALLETIA.CrimeAnalyst.Core.UI
{
    #region Control CASelectByDayOfTheWeek
    /// <summary>
    /// Summary description for SelectByDayOfTheWeek.
    /// </summary>
    public class SelectByDayOfTheWeek : UserControl
    {
        #region Class Private Members
        /// <summary>
        /// SetCheckedDays compares its input against these cached names. Because they are readonly,
        /// they are read once in the constructor and never refreshed.
        /// </summary>
        protected readonly string _mondayText;
        protected readonly string _tuesdayText;
        protected readonly string _wednesdayText;
        protected readonly string _thursdayText;
        protected readonly string _fridayText;
        protected readonly string _saturdayText;
        protected readonly string _sundayText;
        private const string c_resources = "CoreUI";
        private System.ComponentModel.IContainer components;
        private CheckBox chkSunday;
        private CheckBox chkSaturday;
        private CheckBox chkFriday;
        private CheckBox chkThursday;
        private CheckBox chkWednesday;
        private CheckBox chkTuesday;
        private CheckBox chkMonday;
        private CheckBox chkWeekend;
        private CheckBox chkWeekday;
        private ToolTip toolTip;
        private CAResourceManager _resourceManager = CAResourceManager.Instance;
        #endregion
        #region Class Event Handlers
        /// <summary>
        /// Raised after a user click on any day or summary box, with the clicked check box as
        /// sender.
        /// </summary>
        public event EventHandler DaysCheckedChanged;
        #endregion Class Event Handlers
        public SelectByDayOfTheWeek()
        {
            InitializeComponent();
            UserControl control = this;
            CAUtility.SetToolTipAndCaptions(c_resources, ref control, ref toolTip);
            // All seven names come from the "CrimeAnalyst2" resource set, not from the c_resources
            // set that is used for captions.
            _mondayText = (string)_resourceManager.GetResource("CrimeAnalyst2", "Monday");
            _tuesdayText = (string)_resourceManager.GetResource("CrimeAnalyst2", "Tuesday");
            _wednesdayText = (string)_resourceManager.GetResource("CrimeAnalyst2", "Wednesday");
            _thursdayText = (string)_resourceManager.GetResource("CrimeAnalyst2", "Thursday");
            _fridayText = (string)_resourceManager.GetResource("CrimeAnalyst2", "Friday");
            _saturdayText = (string)_resourceManager.GetResource("CrimeAnalyst2", "Saturday");
            _sundayText = (string)_resourceManager.GetResource("CrimeAnalyst2", "Sunday");
        }
        #region Class Public Methods
        /// <summary>
        /// Builds the list in a fixed Monday-to-Sunday order. Each checked day's resource name is
        /// looked up again at call time and converted with CADateTimeUtility. With nothing checked,
        /// the list is empty. For example, if Friday and Sunday are checked, the list has two items
        /// with Friday first.
        /// </summary>
        public List<DayOfWeek> GetCheckedDays()
        {
            List<DayOfWeek> daysList = new List<DayOfWeek>();
            if (chkMonday.Checked)
                daysList.Add(CADateTimeUtility.ConvertDayToNetDayOfWeek((string)_resourceManager.GetResource("CrimeAnalyst2", "Monday")));
            if (chkTuesday.Checked)
                daysList.Add(CADateTimeUtility.ConvertDayToNetDayOfWeek((string)_resourceManager.GetResource("CrimeAnalyst2", "Tuesday")));
            if (chkWednesday.Checked)
                daysList.Add(CADateTimeUtility.ConvertDayToNetDayOfWeek((string)_resourceManager.GetResource("CrimeAnalyst2", "Wednesday")));
            if (chkThursday.Checked)
                daysList.Add(CADateTimeUtility.ConvertDayToNetDayOfWeek((string)_resourceManager.GetResource("CrimeAnalyst2", "Thursday")));
            if (chkFriday.Checked)
                daysList.Add(CADateTimeUtility.ConvertDayToNetDayOfWeek((string)_resourceManager.GetResource("CrimeAnalyst2", "Friday")));
            if (chkSaturday.Checked)
                daysList.Add(CADateTimeUtility.ConvertDayToNetDayOfWeek((string)_resourceManager.GetResource("CrimeAnalyst2", "Saturday")));
            if (chkSunday.Checked)
                daysList.Add(CADateTimeUtility.ConvertDayToNetDayOfWeek((string)_resourceManager.GetResource("CrimeAnalyst2", "Sunday")));
            return daysList;
        }

        /// <summary>
        /// This method only ever checks boxes. Days already checked stay checked, and strings that
        /// match none of the cached names are skipped. The foreach casts each item to string, so a
        /// non-string entry throws InvalidCastException. Setting Checked in code does not raise
        /// Click, so the summary boxes are recomputed below and DaysCheckedChanged is not raised.
        /// </summary>
        public void SetCheckedDays(System.Collections.ArrayList days)
        {
            foreach (string day in days)
            {
                if (day == _mondayText)
                    chkMonday.Checked = true;
                else if (day == _tuesdayText)
                    chkTuesday.Checked = true;
                else if (day == _wednesdayText)
                    chkWednesday.Checked = true;
                else if (day == _thursdayText)
                    chkThursday.Checked = true;
                else if (day == _fridayText)
                    chkFriday.Checked = true;
                else if (day == _saturdayText)
                    chkSaturday.Checked = true;
                else if (day == _sundayText)
                    chkSunday.Checked = true;
            }
            // Every box is read because the code uses & rather than &&. The result is Checked when
            // all five weekdays are set, Unchecked when none are, and Indeterminate otherwise. For
            // example, Monday and Wednesday alone give Indeterminate.
            if (((chkMonday.Checked == true) & (chkTuesday.Checked == true) & (chkWednesday.Checked == true) & (chkThursday.Checked == true) & (chkFriday.Checked == true)))
                chkWeekday.CheckState = CheckState.Checked;
            else if (((chkMonday.Checked == false) & (chkTuesday.Checked == false) & (chkWednesday.Checked == false) & (chkThursday.Checked == false) & (chkFriday.Checked == false)))
                chkWeekday.CheckState = CheckState.Unchecked;
            else
                chkWeekday.CheckState = CheckState.Indeterminate;
            // The same rule applies to Saturday and Sunday: both checked gives Checked, neither
            // gives Unchecked, and just one gives Indeterminate.
            if (((chkSaturday.Checked == true) & (chkSunday.Checked == true)))
                chkWeekend.CheckState = CheckState.Checked;
            else if (((chkSaturday.Checked == false) & (chkSunday.Checked == false)))
                chkWeekend.CheckState = CheckState.Unchecked;
            else
                chkWeekend.CheckState = CheckState.Indeterminate;
        }
        #endregion Class Public Methods
        #region Private / Protected / Internal / Static & Dynamic Methods
        /// <summary>
        /// Repeats the constructor's caption setup. The cached day-name fields are not refreshed
        /// here.
        /// </summary>
        private void CAResourceManager_CurrentUICultureChanged()
        {
            UserControl control = this;
            CAUtility.SetToolTipAndCaptions(c_resources, ref control, ref toolTip);
        }
        #endregion Private / Protected / Internal / Static & Dynamic Methods
        #region Events
        /// <summary>
        /// Reads the Weekday box's state after the click has toggled it. Checked sets Monday
        /// through Friday, Unchecked clears them, and Indeterminate leaves them as they are. The
        /// event is raised in every case.
        /// </summary>
        private void chkWeekday_Click(object sender, System.EventArgs e)
        {
            if (((CheckBox)sender).CheckState == CheckState.Checked)
            {
                this.chkMonday.Checked = true;
                this.chkTuesday.Checked = true;
                this.chkWednesday.Checked = true;
                this.chkThursday.Checked = true;
                this.chkFriday.Checked = true;
            }
            else if (((CheckBox)sender).CheckState == CheckState.Unchecked)
            {
                this.chkMonday.Checked = false;
                this.chkTuesday.Checked = false;
                this.chkWednesday.Checked = false;
                this.chkThursday.Checked = false;
                this.chkFriday.Checked = false;
            }
            RaiseDateChanged(sender, e);
        }

        /// <summary>
        /// Mirrors chkWeekday_Click for Saturday and Sunday.
        /// </summary>
        private void chkWeekend_Click(object sender, System.EventArgs e)
        {
            if (((CheckBox)sender).CheckState == CheckState.Checked)
            {
                this.chkSaturday.Checked = true;
                this.chkSunday.Checked = true;
            }
            else if (((CheckBox)sender).CheckState == CheckState.Unchecked)
            {
                this.chkSaturday.Checked = false;
                this.chkSunday.Checked = false;
            }
            RaiseDateChanged(sender, e);
        }

        /// <summary>
        /// Shared by the five weekday boxes. After one of them is toggled, the Weekday summary is
        /// recomputed from all five so it stays consistent with them.
        /// </summary>
        private void weekday_Click(object sender, System.EventArgs e)
        {
            if (((this.chkMonday.Checked == true) & (this.chkTuesday.Checked == true) & (this.chkWednesday.Checked == true) & (this.chkThursday.Checked == true) & (this.chkFriday.Checked == true)))
                this.chkWeekday.CheckState = CheckState.Checked;
            else if (((this.chkMonday.Checked == false) & (this.chkTuesday.Checked == false) & (this.chkWednesday.Checked == false) & (this.chkThursday.Checked == false) & (this.chkFriday.Checked == false)))
                this.chkWeekday.CheckState = CheckState.Unchecked;
            else
                this.chkWeekday.CheckState = CheckState.Indeterminate;
            RaiseDateChanged(sender, e);
        }

        /// <summary>
        /// Shared by Saturday and Sunday, and recomputes the Weekend summary by the same rule.
        /// </summary>
        private void weekend_Click(object sender, System.EventArgs e)
        {
            if (((this.chkSaturday.Checked == true) & (this.chkSunday.Checked == true)))
                this.chkWeekend.CheckState = CheckState.Checked;
            else if (((this.chkSaturday.Checked == false) & (this.chkSunday.Checked == false)))
                this.chkWeekend.CheckState = CheckState.Unchecked;
            else
                this.chkWeekend.CheckState = CheckState.Indeterminate;
            RaiseDateChanged(sender, e);
        }

        /// <summary>
        /// Raises DaysCheckedChanged, and does nothing when no handler is attached.
        /// </summary>
        private void RaiseDateChanged(object sender, EventArgs e)
        {
            if (DaysCheckedChanged != null)
                DaysCheckedChanged.Invoke(sender, e);
        }

        #endregion Events
        #region Windows Form Designer Generated Code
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectByDayOfTheWeek));
            this.chkSunday = new System.Windows.Forms.CheckBox();
            this.chkSaturday = new System.Windows.Forms.CheckBox();
            this.chkFriday = new System.Windows.Forms.CheckBox();
            this.chkThursday = new System.Windows.Forms.CheckBox();
            this.chkWednesday = new System.Windows.Forms.CheckBox();
            this.chkTuesday = new System.Windows.Forms.CheckBox();
            this.chkMonday = new System.Windows.Forms.CheckBox();
            this.chkWeekend = new System.Windows.Forms.CheckBox();
            this.chkWeekday = new System.Windows.Forms.CheckBox();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // chkSunday
            // 
            resources.ApplyResources(this.chkSunday, "chkSunday");
            this.chkSunday.Name = "chkSunday";
            this.chkSunday.Tag = "0";
            this.chkSunday.Click += new System.EventHandler(this.weekend_Click);
            // 
            // chkSaturday
            // 
            resources.ApplyResources(this.chkSaturday, "chkSaturday");
            this.chkSaturday.Name = "chkSaturday";
            this.chkSaturday.Tag = "6";
            this.chkSaturday.Click += new System.EventHandler(this.weekend_Click);
            // 
            // chkFriday
            // 
            resources.ApplyResources(this.chkFriday, "chkFriday");
            this.chkFriday.Name = "chkFriday";
            this.chkFriday.Tag = "5";
            this.chkFriday.Click += new System.EventHandler(this.weekday_Click);
            // 
            // chkThursday
            // 
            resources.ApplyResources(this.chkThursday, "chkThursday");
            this.chkThursday.Name = "chkThursday";
            this.chkThursday.Tag = "4";
            this.chkThursday.Click += new System.EventHandler(this.weekday_Click);
            // 
            // chkWednesday
            // 
            resources.ApplyResources(this.chkWednesday, "chkWednesday");
            this.chkWednesday.Name = "chkWednesday";
            this.chkWednesday.Tag = "3";
            this.chkWednesday.Click += new System.EventHandler(this.weekday_Click);
            // 
            // chkTuesday
            // 
            resources.ApplyResources(this.chkTuesday, "chkTuesday");
            this.chkTuesday.Name = "chkTuesday";
            this.chkTuesday.Tag = "2";
            this.chkTuesday.Click += new System.EventHandler(this.weekday_Click);
            // 
            // chkMonday
            // 
            resources.ApplyResources(this.chkMonday, "chkMonday");
            this.chkMonday.Name = "chkMonday";
            this.chkMonday.Tag = "1";
            this.chkMonday.Click += new System.EventHandler(this.weekday_Click);
            // 
            // chkWeekend
            // 
            resources.ApplyResources(this.chkWeekend, "chkWeekend");
            this.chkWeekend.Name = "chkWeekend";
            this.chkWeekend.Click += new System.EventHandler(this.chkWeekend_Click);
            // 
            // chkWeekday
            // 
            resources.ApplyResources(this.chkWeekday, "chkWeekday");
            this.chkWeekday.Name = "chkWeekday";
            this.chkWeekday.Click += new System.EventHandler(this.chkWeekday_Click);
            this.toolTip.ShowAlways = true;
            // 
            // CASelectByDayOfTheWeek
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chkSunday);
            this.Controls.Add(this.chkSaturday);
            this.Controls.Add(this.chkFriday);
            this.Controls.Add(this.chkThursday);
            this.Controls.Add(this.chkWednesday);
            this.Controls.Add(this.chkTuesday);
            this.Controls.Add(this.chkMonday);
            this.Controls.Add(this.chkWeekend);
            this.Controls.Add(this.chkWeekday);
            this.Name = "SelectByDayOfTheWeek";
            this.ResumeLayout(false);
        }
        #endregion
    }
    #endregion Control CASelectByDayOfTheWeek
}
