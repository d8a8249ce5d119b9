/*
 * Offers two radio buttons, radSingleEvent and radSepDateTime, in one group, with radSingleEvent
 * checked at start. The two bool properties read and write the buttons' Checked state directly. A
 * CheckedChanged from either button runs rad_CheckedChanged, which re-raises RadCheckedChanged
 * with the button as sender. An exception from a subscriber is caught there and shown in a message
 * box. As in the other controls, the constructor loads localized text and a SizeChanged guard
 * restores the saved height after a collapse to zero or less.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using System.ComponentModel;

namespace ZALLETIA.CrimeAnalyst.Core.UI
{
    /// <summary>
    /// Summary description for DateRecording.
    /// </summary>
    [ProgId("CrimeAnalyst.DateRecording")]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("5B765BF7-D837-48f5-839C-4B8618E5A221")]
    public class DateRecording : UserControl
    {
        // For CAResourceManager
        private const string c_resources = "TemporalSlider";
        private bool _boolval = false;
        #region Private members

        private bool m_restoringControlParameters;
        private Font m_thisFont;
        private int m_thisHeight;

        // Required designer variable.
        private IContainer components = null;
        private GroupBox grpRecordedAs1;
        private Label lblSepDateTime;
        private Label lblSingleEvent;
        private RadioButton radSepDateTime;
        private RadioButton radSingleEvent;
        private ToolTip toolTip;

        #endregion
        /// <summary>
        /// One click raises this twice, once for the button losing its check and once for the
        /// button gaining it, so subscribers should read the current state rather than count
        /// events.
        /// </summary>
        public event EventHandler RadCheckedChanged;
        /// <summary>
        /// Setting true unchecks the other button in the group; setting false leaves neither
        /// checked, and both cases raise RadCheckedChanged.
        /// </summary>
        public bool radSingleEventChecked
        {
            get { return radSingleEvent.Checked; }
            set { radSingleEvent.Checked = value; }
        }
        public bool radSepDateTimeChecked
        {
            get { return radSepDateTime.Checked; }
            set { radSepDateTime.Checked = value; }
        }

        public DateRecording()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            UserControl thisControl = this;

            // ref needs a variable, so this is passed through a local.
            CAUtility.SetToolTipAndCaptions(c_resources, ref thisControl, ref toolTip);

            // Save the original state of the form.
            m_thisFont = this.Font;
            m_thisHeight = this.Height;

            // Hooked after the snapshot so the saved height exists before any restore.
            this.SizeChanged += new EventHandler(CAGPDateRecording_SizeChanged);
        }

        /// <summary>
        /// Prevents the form controls from changing with the UserControl.
        /// </summary>
        private void CAGPDateRecording_FontChanged(object sender, EventArgs e)
        {
            if (!m_restoringControlParameters)
            {
                m_restoringControlParameters = true;
                this.Font = m_thisFont;
                m_restoringControlParameters = false;
            }
        }

        /// <summary>
        /// Prevents the form controls from changing with the UserControl.
        /// </summary>
        private void CAGPDateRecording_SizeChanged(object sender, EventArgs e)
        {
            if (!m_restoringControlParameters)
            {
                // For example, with a saved height of 70, a height of 0 becomes 70 again, and the
                // flag keeps that write from re-entering.
                if (this.Height <= 0)
                {
                    m_restoringControlParameters = true;
                    this.Height = m_thisHeight;
                    m_restoringControlParameters = false;
                }
            }
        }

        /// <summary>
        /// Shared by both buttons; in InitializeComponent radSingleEvent is checked before this
        /// handler is attached, so construction raises nothing.
        /// </summary>
        private void rad_CheckedChanged(object sender, EventArgs e)
        {

            // Subscribers run synchronously inside this try, so their exceptions land here and are
            // shown as text rather than rethrown; the check change itself stays.
            try
            {
                if (radSingleEvent.Checked == true)
                    _boolval = true;
                else
                    _boolval = false;

                RaiseRadCheckedChanged(sender, e);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        private void RaiseRadCheckedChanged(object sender, EventArgs e)
        {
            // Without subscribers the event field is null, and this test avoids calling it.
            if (RadCheckedChanged != null)
            {
                RadCheckedChanged(sender, e);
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DateRecording));
            this.grpRecordedAs1 = new System.Windows.Forms.GroupBox();
            this.lblSepDateTime = new System.Windows.Forms.Label();
            this.lblSingleEvent = new System.Windows.Forms.Label();
            this.radSepDateTime = new System.Windows.Forms.RadioButton();
            this.radSingleEvent = new System.Windows.Forms.RadioButton();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.grpRecordedAs1.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpRecordedAs1
            // 
            this.grpRecordedAs1.Controls.Add(this.lblSepDateTime);
            this.grpRecordedAs1.Controls.Add(this.lblSingleEvent);
            this.grpRecordedAs1.Controls.Add(this.radSepDateTime);
            this.grpRecordedAs1.Controls.Add(this.radSingleEvent);
            resources.ApplyResources(this.grpRecordedAs1, "grpRecordedAs1");
            this.grpRecordedAs1.Name = "grpRecordedAs1";
            this.grpRecordedAs1.TabStop = false;
            // 
            // lblSepDateTime
            // 
            resources.ApplyResources(this.lblSepDateTime, "lblSepDateTime");
            this.lblSepDateTime.Name = "lblSepDateTime";
            // 
            // lblSingleEvent
            // 
            resources.ApplyResources(this.lblSingleEvent, "lblSingleEvent");
            this.lblSingleEvent.Name = "lblSingleEvent";
            // 
            // radSepDateTime
            // 
            resources.ApplyResources(this.radSepDateTime, "radSepDateTime");
            this.radSepDateTime.Name = "radSepDateTime";
            this.radSepDateTime.CheckedChanged += new System.EventHandler(this.rad_CheckedChanged);
            // 
            // radSingleEvent
            // 
            this.radSingleEvent.Checked = true;
            resources.ApplyResources(this.radSingleEvent, "radSingleEvent");
            this.radSingleEvent.Name = "radSingleEvent";
            this.radSingleEvent.TabStop = true;
            this.radSingleEvent.CheckedChanged += new System.EventHandler(this.rad_CheckedChanged);
            // 
            // DateRecording
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grpRecordedAs1);
            this.Name = "DateRecording";
            this.grpRecordedAs1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

    }
}
