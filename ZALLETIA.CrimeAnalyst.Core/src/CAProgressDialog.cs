using System;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace ZALLETIA.CrimeAnalyst.Core
{
    /// <summary>
    /// ProgressDialog 
    /// </summary>
    [ComVisible(false)]
    [Obsolete("This class has been superceeded by CAProgressDialog in Core.UI namespace")]
    public class CAProgressDialog
    {

        private ITrackCancel m_trackCancel; // ITrackCancel object to track cancelling of a process)
        private IProgressDialog2 m_progressDialog; // Progress/cancel dialog object
        private IStepProgressor m_stepProgressor; // Step progress object
        private int m_maxRange; // Maximum number of steps the progress bar will take

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="title">The form title</param>
        /// <param name="initialMax">The number of steps the progress bar will take</param>
        /// <param name="frm">The parent form for the progress bar.  Comment out this argument for the component to be used without a parent progress bar.</param>
        /// <param name="showCancel">Whether the cancel button is enabled</param>
        public CAProgressDialog(string title, int initialMax, Form frm, bool showCancel)
        {
            IProgressDialogFactory progFactory = null;

            // With a null parent form no dialog, tracker or progressor is created, and the members
            // below then leave the progress display alone.
            if (frm != null)
            {
                m_trackCancel = new CancelTrackerClass();
                m_trackCancel.Reset();
                progFactory = new ProgressDialogFactoryClass();
                m_progressDialog = (IProgressDialog2)progFactory.Create(m_trackCancel, frm.Handle.ToInt32());
                m_progressDialog.CancelEnabled = showCancel;
                m_progressDialog.Animation = esriProgressAnimationTypes.esriProgressAnimationGlobe;
                m_trackCancel.CancelOnClick = false;
                m_trackCancel.CancelOnKeyPress = false;
                // This runs before the step progressor is assigned below, so the tracker receives
                // a null progressor here.
                m_trackCancel.Progressor = (IProgressor) m_stepProgressor;
                // CheckTime limits how often the tracker polls for a cancel message.
                m_trackCancel.CheckTime = 5; // only check for a Cancel message every 5 seconds at most
                m_stepProgressor = (IStepProgressor)m_progressDialog;
                // Steps run from 1 to initialMax in increments of 1; with initialMax 10, ten Step
                // calls fill the bar.
                m_stepProgressor.MinRange = 1;
                m_stepProgressor.StepValue = 1;
                m_stepProgressor.MaxRange = initialMax;
                m_maxRange = initialMax;
                m_progressDialog.Title = title;
                m_progressDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="title">The form title</param>
        /// <param name="initialMax">The number of steps the progress bar will take</param>
        /// <param name="frm">The parent form for the progress bar.  Comment out this argument for the component to be used without a parent progress bar.</param>
        public CAProgressDialog(string title, int initialMax, Form frm)
        {
            IProgressDialogFactory progFactory = null;
            if (frm != null)
            {
                m_trackCancel = new CancelTrackerClass();
                m_trackCancel.Reset();
                progFactory = new ProgressDialogFactoryClass();
                m_progressDialog = (IProgressDialog2)progFactory.Create(m_trackCancel, frm.Handle.ToInt32());
                m_progressDialog.CancelEnabled = true;
                m_progressDialog.Animation = esriProgressAnimationTypes.esriProgressAnimationGlobe;
                m_stepProgressor = (IStepProgressor)m_progressDialog;
                m_stepProgressor.MinRange = 1;
                m_stepProgressor.StepValue = 1;
                m_stepProgressor.MaxRange = initialMax;
                m_trackCancel.CancelOnClick = false;
                m_trackCancel.CancelOnKeyPress = false;
                m_maxRange = initialMax;
                m_progressDialog.Title = title;
                m_progressDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~CAProgressDialog()
        {
            m_progressDialog = null;
            m_stepProgressor = null;
            m_trackCancel = null;
        }

        /// <summary>
        /// Updates the message in the progress dialog with new text
        /// </summary>
        /// <param name="message">The text to display in the progress dialog.  If null or empty, the existing message is kept.</param>
        /// <param name="isFinished">Whether or not the call is the last process</param>
        public void UpdateProgressBarMessage(string message, bool isFinished)
        {
            if (m_stepProgressor == null)
            {
                return;
            }
            // A null or empty message keeps whatever text the progressor already shows.
            string messageToDisplay = string.Empty;
            if (message == null || message.Length == 0)
            {
                messageToDisplay = m_stepProgressor.Message;
            }
            else
            {
                messageToDisplay = message;
            }
            if (isFinished)
            {
                // Raising MinRange to the maximum before setting Position forces the bar to read
                // full even if fewer steps were taken.
                m_stepProgressor.MinRange = m_maxRange;
                m_stepProgressor.Position = m_maxRange;
                m_stepProgressor.Message = messageToDisplay;
                m_progressDialog.HideDialog();
                m_stepProgressor.Hide();
            }
            else
            {
                m_stepProgressor.Message = messageToDisplay;
                m_stepProgressor.Step();
            }
        }

        /// <summary>
        /// Determine if the process has been cancelled
        /// </summary>
        /// <returns>Whether or not to cancel the process.</returns>
        public bool CheckCancel()
        {
            if (m_trackCancel == null)
            {
                return true;
            }
            // Continue returns false once the user has cancelled; the dialog is then closed with
            // the cancelled message, and false is returned so the caller stops.
            bool bContinue = m_trackCancel.Continue();
            if (!bContinue)
            {
                UpdateProgressBarMessage((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "ProgressCancelled"), true);
            }
            return bContinue;
        }
        /// <summary>
        /// Gets and sets the number of steps the progress bar will display
        /// </summary>
        public int ProgressorMaxRange
        {
            get
            {
                return m_stepProgressor != null ? m_stepProgressor.MaxRange : m_maxRange;
            }
            set
            {
                // Position is reset to 0, below the MinRange of 1, so the bar restarts empty for
                // the new range.
                m_maxRange = value;
                if (m_stepProgressor == null)
                {
                    return;
                }
                m_stepProgressor.MaxRange = value;
                m_stepProgressor.Position = 0;
            }
        }

        public void Step()
        {
            // Failures are swallowed so a closed or missing dialog never interrupts the running
            // process.
            try
            {
                this.m_stepProgressor.Step();
            }
            catch (Exception)
            {
            }
        }

        public void Message(string message)
        {
            try
            {
                this.m_stepProgressor.Message = message;
            }
            catch (Exception)
            { 
            }
        }


    }
}
