namespace ZALLETIA.CrimeAnalyst.Geoprocessing.UI
{
	partial class CAGPDayOfTheWeek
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CAGPDayOfTheWeek));
            this.chkDayOfWeek = new System.Windows.Forms.CheckBox();
            this.selectByDayOfTheWeek = new ZALLETIA.CrimeAnalyst.Core.UI.SelectByDayOfTheWeek();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // chkDayOfWeek
            // 
            resources.ApplyResources(this.chkDayOfWeek, "chkDayOfWeek");
            this.chkDayOfWeek.Name = "chkDayOfWeek";
            this.chkDayOfWeek.UseVisualStyleBackColor = true;
            this.chkDayOfWeek.CheckedChanged += new System.EventHandler(this.chkDayOfWeek_CheckedChanged);
            // 
            // selectByDayOfTheWeek
            // 
            resources.ApplyResources(this.selectByDayOfTheWeek, "selectByDayOfTheWeek");
            this.selectByDayOfTheWeek.Name = "selectByDayOfTheWeek";
            this.selectByDayOfTheWeek.DaysCheckedChanged += new System.EventHandler(this.selectByDayOfTheWeek_DaysCheckedChanged);
            // 
            // toolTip
            // 
            this.toolTip.ShowAlways = true;
            // 
            // CAGPDayOfTheWeek
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.selectByDayOfTheWeek);
            this.Controls.Add(this.chkDayOfWeek);
            this.Name = "CAGPDayOfTheWeek";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

		#endregion

		private System.Windows.Forms.CheckBox chkDayOfWeek;
		private ZALLETIA.CrimeAnalyst.Core.UI.SelectByDayOfTheWeek selectByDayOfTheWeek;
		private System.Windows.Forms.ToolTip toolTip;
	}
}
