namespace ZALLETIA.CrimeAnalyst.Geoprocessing
{
	partial class CAGPDateFormat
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CAGPDateFormat));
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
            this.Name = "CAGPDateFormat";
            this.grpStoredAs1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

		#endregion

		private System.Windows.Forms.GroupBox grpStoredAs1;
		private System.Windows.Forms.Label lblStartEnd;
		private System.Windows.Forms.Label lblSingleDate;
		private System.Windows.Forms.RadioButton radSingleDate;
		private System.Windows.Forms.RadioButton radStartEnd;
		private System.Windows.Forms.ToolTip toolTip;
	}
}
