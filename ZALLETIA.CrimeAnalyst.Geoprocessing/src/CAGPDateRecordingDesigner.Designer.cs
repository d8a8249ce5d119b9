namespace ZALLETIA.CrimeAnalyst.Geoprocessing
{
	partial class CAGPDateRecording
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CAGPDateRecording));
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
            // CAGPDateRecording
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grpRecordedAs1);
            this.Name = "CAGPDateRecording";
            this.grpRecordedAs1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

		#endregion

		private System.Windows.Forms.GroupBox grpRecordedAs1;
		private System.Windows.Forms.Label lblSepDateTime;
		private System.Windows.Forms.Label lblSingleEvent;
		private System.Windows.Forms.RadioButton radSepDateTime;
		private System.Windows.Forms.RadioButton radSingleEvent;
		private System.Windows.Forms.ToolTip toolTip;
	}
}
