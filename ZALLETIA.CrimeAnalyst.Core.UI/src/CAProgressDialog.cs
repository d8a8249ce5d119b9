/*
 * Shows a progress bar, a message label and an optional cancel button for a long-running task, and
 * lets that task poll for cancellation. The caller sets the range through ProgressorMaxRange,
 * which marshals to the UI thread. It advances with Step or UpdateProgressBarMessage and calls
 * CheckCancel between units of work. A true isFinished, or a cancel that CheckCancel detects,
 * closes the form from code. The flags _cancelClicked and _closingFromCode are shared with the
 * FormClosing handler, which decides whether a close request goes through.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;
namespace ZALLETIA.CrimeAnalyst.Core.UI
{
	/// <summary>
	/// Summary description : Form that shows progress on the user's analysis tasks.
	/// </summary>

    [ComVisible(false)]
    public class CAProgressDialog
        : System.Windows.Forms.Form
	{
		
		#region private members

		/// <summary>
		/// Set by the cancel button and by every close that FormClosing allows, and never reset, so
		/// once true every later CheckCancel returns false.
		/// </summary>
		private bool _cancelClicked;

		/// <summary>
		/// When true, a changed label also runs Application.DoEvents so the new text paints at once
		/// instead of waiting for the message loop.
		/// </summary>
		private bool _isCompleting;

		/// <summary>
		/// Set when the dialog closes itself after a finished update.
		/// </summary>
		private bool _closingFromCode;

		// Required designer variable.
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnCancel;

		#endregion
		
		public bool IsCompleting
		{
			set { _isCompleting = value; }
		}

        /// <summary>
        /// Invoke runs DoSetRange on the thread that created the form and blocks until it returns,
        /// so a worker thread can set the maximum; the window handle must already exist.
        /// </summary>
        public int ProgressorMaxRange
        {
            set 
            {
                RangeInvoker DoSetValueInvoker = new RangeInvoker(DoSetRange);
                object[] objectArgs = new object[1] { value };
                this.Invoke(DoSetValueInvoker, objectArgs);
                
            }
        }

        private void DoSetRange(int maximum)
        {
            progressBar.Maximum = maximum;
        }

		/// <summary>
		/// PerformStep adds progressBar.Step, which InitializeComponent sets to 1, so a maximum of
		/// 50 fills after 50 calls; this touches the control directly and so belongs on the UI
		/// thread.
		/// </summary>
		public void Step()
		{
            //just post a step
            progressBar.PerformStep();
		}

		public void Message(string message)
		{
			if( label1.Text != message )
			{
				label1.Text = message;

				//only refresh if complete to speed up progress
				if( _isCompleting )
                {
					Application.DoEvents();
                }
            }
		}

        public void UpdateProgressBarMessage(string message, bool isFinished)
        {
            if (label1.Text != message)
            {
                label1.Text = message;

                //only refresh if complete to speed up progress
                if (_isCompleting)
                {
                    Application.DoEvents();
                }
            }

            // _closingFromCode must be set before Close, because FormClosing checks it to let the
            // form close even when the cancel button is hidden.
            if (isFinished)
            {
                _closingFromCode = true;
                this.Close();
            }
            else
            {
                Step();
            }
        }

		/// <summary>
		/// Returns true while no cancel has been recorded; on a cancel it shows the localized
		/// cancelled text and closes the form, and repeats that on each later call.
		/// </summary>
		public bool CheckCancel()
		{
			bool ret = ! _cancelClicked;

			if( ret == false )
				UpdateProgressBarMessage( (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ProgressCancelled"), true);

			return ret;
		}

        /// <summary>
        /// With hideCancel true the button is hidden, and FormClosing then refuses every close not
        /// started by UpdateProgressBarMessage; Owner keeps the dialog tied to parent.
        /// </summary>
        public CAProgressDialog(string title, int initalMax, bool marquee, Form parent, bool hideCancel)
        {
            InitializeComponent();
            this.Text = title;
            if (marquee == true)
            { this.progressBar.Style = ProgressBarStyle.Marquee; }
            else
            { this.progressBar.Style = ProgressBarStyle.Continuous; }

            btnCancel.Visible = !hideCancel;
            progressBar.Maximum = initalMax;
            Owner = parent;
            btnCancel.Text = (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "Cancel");
        }
        public CAProgressDialog(string title, int initalMax, bool marquee, Form parent)
            : this(title, initalMax, marquee, parent, false) { }

        public CAProgressDialog(string title, int initalMax, Form parent)
            : this(title, initalMax, false, parent, false) { }

		#region private methods

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			_cancelClicked = true;
		}

		/// <summary>
		/// With the button hidden, only a code close passes; any close that passes counts as a
		/// cancel, so closing from the title bar is reported by the next CheckCancel.
		/// </summary>
		private void CAProgressDialog_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			if( ! btnCancel.Visible && ! _closingFromCode )
				e.Cancel = true;
			else
				_cancelClicked = true;
		}

		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CAProgressDialog));
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.label1 = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // progressBar
            // 
            resources.ApplyResources(this.progressBar, "progressBar");
            this.progressBar.Name = "progressBar";
            this.progressBar.Step = 1;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // CAProgressDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.progressBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "CAProgressDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CAProgressDialog_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

        #region RangeInvoker Definition

        //need to invoke from a background thread
        public delegate void RangeInvoker(int maximum);
        #endregion
    }
}
