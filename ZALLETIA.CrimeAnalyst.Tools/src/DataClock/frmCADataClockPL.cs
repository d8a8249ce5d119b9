/*
 * Windows form whose only child is an ESRI page layout ActiveX control, sized and configured from
 * the form's resource file, including the control's saved OcxState.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace ZALLETIA.CrimeAnalyst.Tools.DataClock
{
	public class frmCADataClockPL : System.Windows.Forms.Form
	{
		#region Members

		private System.ComponentModel.IContainer components = null;
		private ESRI.ArcGIS.Controls.AxPageLayoutControl axPageLayoutControl;

		#endregion

		#region Public Methods

		public frmCADataClockPL()
		{
			InitializeComponent();
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Disposes the designer container only on an explicit Dispose, not from a finalizer;
			// base.Dispose runs in both cases.
			if (disposing && (components != null))
			{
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCADataClockPL));
			this.axPageLayoutControl = new ESRI.ArcGIS.Controls.AxPageLayoutControl();
			((System.ComponentModel.ISupportInitialize)(this.axPageLayoutControl)).BeginInit();
			this.SuspendLayout();
			// 
			// axPageLayoutControl
			// 
			resources.ApplyResources(this.axPageLayoutControl, "axPageLayoutControl");
			this.axPageLayoutControl.Name = "axPageLayoutControl";
			this.axPageLayoutControl.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axPageLayoutControl.OcxState")));
			// 
			// frmCADataClockPL
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.axPageLayoutControl);
			this.Name = "frmCADataClockPL";
			((System.ComponentModel.ISupportInitialize)(this.axPageLayoutControl)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
