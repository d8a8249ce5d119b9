namespace ZALLETIA.Products.Platform.Forms
{
    using System;
    using ZALLETIA.Products.Platform.ProgressReporting;
    using ZALLETIA.Products.Platform.Forms.Properties;

    /// <summary>
    /// Item to be listed in a ProgressList control
    /// </summary>
    public class ProgressListItem
    {
        #region Constructors

        /// <summary>
        /// Parameterless constructor for ProgressListItem - assigns default
        /// value to text property.
        /// </summary>
        public ProgressListItem()
        {
        }

        /// <summary>
        /// Initializes a new instance of the ProgressListItem class to the
        /// specified text.
        /// </summary>
        /// <param name="textInit">New value for the text property.</param>
        public ProgressListItem(string textInit)
        {
            // This writes the field rather than the Text property, so a null argument stays null
            // and no OnTextChanged is raised during construction.
            this.text = textInit;
        }

        /// <summary>
        /// Initializes a new instance of the ProgressListItem class to the
        /// specified text, and specifies whether the progress message should
        /// be displayed when the item status is changed to progressing.
        /// </summary>
        /// <param name="textInit">New value for the text property.</param>
        /// <param name="showProgressMessageInit">
        /// Determines whether the progress message should be displayed when
        /// the item status is changed to progressing.
        /// </param>
        public ProgressListItem(string textInit, bool showProgressMessageInit)
        {
            this.text = textInit;
            this.showProgressMessage = showProgressMessageInit;
        }
        #endregion Constructors

        #region Events

        /// <summary>
        /// An OnProgressChangedHandler is called when the progress of the
        /// ProgressListItem object is adjusted - uses
        /// OnProgressChangedEvenArgs.
        /// </summary>
        public event OnProgressChangedHandler OnProgressChanged;

        /// <summary>
        /// An OnTextChanedHandler is called when the text property of the
        /// ProgressListItem object is changed.
        /// </summary>
        public event OnTextChangedHandler OnTextChanged;

        #endregion Events

        #region Getters & Setters
        /// <summary>
        /// Amount of progress in percent.
        /// </summary>
        private int percentComplete;
        /// <summary>
        /// Text displayed on ProgressListItem.
        /// </summary>
        private string text = Resources.ProgressListItem_ProcessText;
        /// <summary>
        /// Status of ProgressListItem
        /// </summary>
        private ProgressListItemStatus status;
        /// <summary>
        /// Determines whether the progress message should be displayed when
        /// the item status is changed to progressing.
        /// </summary>
        private bool showProgressMessage;

        /// <summary>
        /// Gets or sets the text displayed on ProgressListItem - changing the
        /// text calls the OnTextChangedHandler.
        /// </summary>
        /// <value>Text to be set.</value>
        public string Text
        {
            get
            {
				return text;
            }
            set
            {
                // Null is stored as an empty string, so the getter never returns null after a set.
                // The event fires on every set, even when the text is unchanged.
                if (value != null)
                {
                    this.text = value;
                }
                else
                {
                    this.text = string.Empty;
                }

                // Only raise the event if it is listened for.
                OnTextChangedHandler onTextChangedEvent = this.OnTextChanged;
                if (onTextChangedEvent != null)
                {
                    // Fire the event handler passing its own information as
                    // an event transfer object.
                    onTextChangedEvent(this, EventArgs.Empty);
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the amount of progress in percent - calls the
        /// OnProgressChangedHandler. Sets status to correct display status for
        /// the percent complete passed.
        /// </summary>
        /// <value>Percentage of completion to set.</value>
        public int PercentComplete
        {
            get
            {
                return percentComplete;
            }
            set
            {
                // Only 0 to 100 is allowed.
                if (value > -1 && value <= 100)
                {
                    percentComplete = value;
                    
                    // set the status of the ListItem to the correct display
                    if (value == 0)
                    {
                        // Going to 0 reports only through Status, so a listener hears
                        // OnTextChanged (if the status changed) but never OnProgressChanged.
                        Status = ProgressListItemStatus.Pending;
                    }
                    else if (value == 100)
                    {
                        // Status is set before the progress event, so OnProgressChanged handlers
                        // already see Complete.
                        Status = ProgressListItemStatus.Complete;
                        
                        // Only raise the event if it is listened for.
                        OnProgressChangedHandler onProgressChangedEvent =
                        this.OnProgressChanged;
                        if (onProgressChangedEvent != null)
                        {
                            // Fire the event handler passing its own
                            // information as an event transfer object.
                            onProgressChangedEvent(this, EventArgs.Empty);
                        }
                    }
                    else
                    {
                        // The first value between 1 and 99 only switches the status and raises
                        // OnTextChanged. OnProgressChanged fires from the second such value on,
                        // e.g. 0 → 30 raises text-changed, then 30 → 60 raises progress-changed.
                        if (Status != ProgressListItemStatus.Progressing)
                        {
                            Status = ProgressListItemStatus.Progressing;
                        }
                        else
                        {
                            // Only raise the event if it is listened for.
                            OnProgressChangedHandler onProgressChangedEvent =
                            this.OnProgressChanged;
                            if (onProgressChangedEvent != null)
                            {
                                // Fire the event handler passing its own
                                // information as an event transfer object.
                                onProgressChangedEvent(this, EventArgs.Empty);
                            }
                        }
                    }
                }
                else
                {
                    // A value outside 0..100 stores 0 but leaves Status as it was and raises no
                    // event, e.g. 150 while Progressing leaves a Progressing item at 0 percent.
                    percentComplete = 0;
                }
            }
        }

        /// <summary>
        /// Gets or sets the status of the ProgressListItem - calls the
        /// OnTextChangedHandler if changed.
        /// </summary>
        /// <value>ListItem status to set.</value>
        public ProgressListItemStatus Status
        {
            get
            {
                return status;
            }
            set
            {
                if (status != value)
                {
                    status = value;

                    // Only raise the event if it is listened for.
                    OnTextChangedHandler onTextChangedEvent = this.OnTextChanged;
                    // This runs before the percent is forced to 100 or 0 below, so handlers still
                    // read the old PercentComplete.
                    if (onTextChangedEvent != null)
                    {
                        // Fire the event handler passing its own information
                        // as an event transfer object.
                        onTextChangedEvent(this, EventArgs.Empty);
                    }

                    // Only Complete and Pending pin the percent. Cancelled, Error and Progressing
                    // keep whatever value was last reported.
                    if (status == ProgressListItemStatus.Complete)
                    {
                        if (percentComplete != 100)
                        {
                            // The field is written, not the PercentComplete property, so the
                            // property setter does not run and set Status again. No progress event
                            // is raised here.
                            percentComplete = 100;
                        }
                    }
                    else if (status == ProgressListItemStatus.Pending)
                    {
                        if (percentComplete != 0)
                        {
                            percentComplete = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raises the Status Changed event
        /// </summary>
        /// <param name="e">
        /// A System.EventArgs that contains the event data.
        /// </param>
        protected void OnStatusChanged(EventArgs e)
        {
            // Make a temporary copy of the event to avoid possibility of
            // a race condition if the last subscriber unsubscribes
            // immediately after the null check and before the event is raised.
            EventHandler handler = StatusChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public event EventHandler StatusChanged;
        #endregion Getters & Setters

        #region TaskReports
        private TaskReport m_TaskReport;

        public TaskReport TaskReport
        {
            get { return m_TaskReport; }
            set {
                // Stop listening to the report being replaced so it can no longer change this
                // item's status or percent.
                if (m_TaskReport != null && m_TaskReport != value)
                {
                    // Removing with a new delegate works because delegates compare equal when they
                    // wrap the same method on the same instance.
                    m_TaskReport.StatusChanged -= new EventHandler(
                        m_TaskReport_StatusChanged);
                    ProgressTaskReport progressTaskReport =
                        m_TaskReport as ProgressTaskReport;
                    if (progressTaskReport != null)
                    {
                        progressTaskReport.PercentChanged -= new EventHandler(
                            progressTaskReport_PercentChanged);
                    }
                }

                m_TaskReport = value;

                if (m_TaskReport != null)
                {
                    m_TaskReport.StatusChanged += new EventHandler(
                        m_TaskReport_StatusChanged);
                    ProgressTaskReport progressTaskReport =
                        m_TaskReport as ProgressTaskReport;
                    // Only a ProgressTaskReport supplies percentages. Other reports drive the
                    // status alone.
                    if (progressTaskReport != null)
                    {
                        progressTaskReport.PercentChanged +=
                            new EventHandler(progressTaskReport_PercentChanged);
                    }
                }
            }
        }

        private void progressTaskReport_PercentChanged(
            object sender, EventArgs e)
        {
            // This reads the current report rather than the sender, so the current report's
            // Percent is what gets applied.
            ProgressTaskReport progressTaskReport =
                m_TaskReport as ProgressTaskReport;
            if (progressTaskReport != null)
            {
                // If Percent holds a fraction, the cast drops it, e.g. 99.9 gives 99, so the item
                // reaches Complete only at exactly 100 or through a Completed status. Values
                // outside 0..100 reset the percent to 0 through the property setter.
                PercentComplete = (int)progressTaskReport.Percent;
            }
        }

        private void m_TaskReport_StatusChanged(object sender, EventArgs e)
        {
            // Several task states collapse into one item state: Executing and Running both show as
            // Progressing, and Stopped and None both show as Cancelled. Any status not listed
            // leaves the item unchanged.
            switch (m_TaskReport.Status)
            {
                case TaskStatus.Cancelled:
                    Status = ProgressListItemStatus.Cancelled;
                    break;
                case TaskStatus.Completed:
                    // Complete also forces the percent to 100 through the Status setter, without
                    // an OnProgressChanged event.
                    Status = ProgressListItemStatus.Complete;
                    break;
                case TaskStatus.Error:
                    Status = ProgressListItemStatus.Error;
                    break;
                case TaskStatus.Executing:
                    Status = ProgressListItemStatus.Progressing;
                    break;
                case TaskStatus.Pending:
                    Status = ProgressListItemStatus.Pending;
                    break;
                case TaskStatus.Running:
                    Status = ProgressListItemStatus.Progressing;
                    break;
                case TaskStatus.Stopped:
                    Status = ProgressListItemStatus.Cancelled;
                    break;
                case TaskStatus.None:
                    Status = ProgressListItemStatus.Cancelled;
                    break;
            }
        }
        #endregion TaskReports
    }
}
