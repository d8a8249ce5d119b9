namespace ZALLETIA.Products.Platform.Forms
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Provides the functionality for wizardPage user control. This is user control for displaying 
    /// Wizard pages.<br></br> Each page can have only one client control. 
    /// Note that only one page is visible at a time and that <b>WizardPage</b>
    /// is a container for the user control.
    /// <seealso cref="Wizard"/>.
    /// </summary>
    [ToolboxItem(false)]
    public class WizardPage : Panel
    {
        /// <summary>
        /// Stored apart from Visible, so the wizard can tell that a page was shown or hidden from
        /// outside.
        /// </summary>
        private bool isCurrent;
        /// <summary>
        /// Set the first time the page becomes current, and stays set until ClearHasBeenVisited is
        /// called.
        /// </summary>
        private bool hasBeenVisited;
        private int index;
        private Container components;

        /// <summary>
        /// Initializes a new instance of the <see cref="WizardPage"/> class.
        /// </summary>
        public WizardPage()
        {
            this.InitializeComponent();
	    }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }                  

        private void InitializeComponent()
        {
            this.BackColor = SystemColors.Control;
            this.Dock = DockStyle.Fill;
        }

        #region Events
        /// <summary>
        /// This event is raised when the Wizard page is about to be displayed
        /// and is used to determine if all pages in the wizard are complete, ie
        /// the following measures can be taken <b>Next</b>.
        /// </summary>
        public event EventHandler<QueryCompleteEventArgs> QueryComplete;

        /// <summary>
        /// This event is raised when the wizard page is about to be shown and
        /// it allows whether the availability can be determined.
        /// </summary>
        public event EventHandler<QueryAvailableEventArgs> QueryAvailable;

        /// <summary>
        /// Is triggered when it is determining the next page in the collection of wizard
        /// pages belonging to the <b>collection</b> in the <b>Wizard class.</b>.
        /// </summary>
        public event EventHandler<QueryNextPageEventArgs> QueryNextPage;

        /// <summary>
        /// Is triggered when it is determining the previous page in the collection of wizard
        /// pages belonging to the <b>collection</b> in the <b>Wizard class.</b>.
        /// </summary>
        public event EventHandler<QueryPrevPageEventArgs> QueryPrevPage;

        /// <summary>
        /// Event is raised before the page is left, this permits the system
        /// to check if anything has changed on the page and so if to request
        /// user feedback i.e. to see if the data has changed a prompt can be
        /// displayed to this effect.
        /// </summary>
        public event EventHandler<BeforePageLeaveEventArgs> BeforePageLeave;
        #endregion

        #region Public properties
        /// <summary>
        /// <b>Text</b> for the page
        /// </summary>
        [Browsable(true)]
        public override string Text
        {
            get { return base.Text; }

            set { base.Text = value; }
        }

        /// <summary>
        /// Page <b>index</b> of this wizard page on the wizard.
        /// </summary>
        [Browsable(false)]
        public int Index
        {
            get { return this.index; }

            internal set
            {
                this.index = value;
            }
        }

        /// <summary>
        /// Page <b>IsBeforeCurrent</b> if the page is before the 
        /// current page. Returns false by default.
        /// </summary>
        [Browsable(false)]
        public bool IsBeforeCurrent
        {
            get
            {
                bool result = false;
                // Any exception while reading the parent or its current page is swallowed, and
                // false is returned.
                try
                {
                    Wizard parentWizard = this.Parent as Wizard;
                    if (parentWizard != null && parentWizard.CurrentPage != null)
                    {
                        // Compares only the stored indexes, not positions in the collection, so it
                        // relies on Index being kept up to date.
                        result = this.Index < parentWizard.CurrentPage.Index;
                    }
                }
                catch
                {
                }

                return result;
            }
        }

        /// <summary>
        /// Determines if all pages in the wizard are complete.
        /// </summary>
        public bool IsCompleted
        {
            get
            {
                // With no QueryComplete handler, a page reports that it is not complete.
                QueryCompleteEventArgs e = new QueryCompleteEventArgs(false);
                EventHandler<QueryCompleteEventArgs> eventHandler = this.QueryComplete;
                if (eventHandler != null)
                {
                    eventHandler(this, e);
                }

                return e.IsComplete;
            }
        }

        /// <summary>
        /// Determines if the wizard page is current page
        /// </summary>
        public bool IsCurrent
        {
            get
            {
                // Reading this property brings Visible back in line with the current flag, so the
                // getter can show or hide the page.
                if (this.isCurrent != this.Visible)
                {
                    this.Visible = this.isCurrent;
                }

                return this.isCurrent;
            }

            internal set
            {
                this.isCurrent = value;
                if (this.isCurrent)
                {
                    this.hasBeenVisited = true;
                }
            }
        }

        /// <summary>
        /// Determines if the wizard page is available.
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                // With no QueryAvailable handler, a page is unavailable, so Next and Back stay off
                // until a handler says otherwise.
                QueryAvailableEventArgs e = new QueryAvailableEventArgs(false);
                EventHandler<QueryAvailableEventArgs> eventHandler = this.QueryAvailable;
                if (eventHandler != null)
                {
                    eventHandler(this, e);
                }

                return e.IsAvailable;
            }
        }

        /// <summary>
        /// Has this wizard page had the focus i.e. the <b>current page</b> of the wizard.
        /// </summary>
        public bool HasBeenVisited
        {
            get { return this.hasBeenVisited; }
        }

        /// <summary>
        /// Clears the <b>HasBeenVisited</b> flag of this wizard page.
        /// </summary>
        public void ClearHasBeenVisited()
        {
            this.hasBeenVisited = false;
        }
        #endregion

        #region Events triggers

        /// <summary>
        /// Determines if the wizard page can be viewed.
        /// </summary>
        /// <param name="e">VisibilityChanged events</param>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
        }
        #endregion

        #region Internal

        /// <summary>
        /// Determines which wizard page comes next.
        /// </summary>
        /// <param name="wizardPageCollection">
        /// Collection of all the related wizard pages.
        /// </param>
        /// <returns>The next page</returns>
        internal WizardPage GetNextPage(WizardPageCollection wizardPageCollection)
        {
            WizardPage nextPage = wizardPageCollection.GetNextItem(this);
            QueryNextPageEventArgs e = new QueryNextPageEventArgs(nextPage);
            EventHandler<QueryNextPageEventArgs> eventHandler = this.QueryNextPage;
            if (eventHandler != null)
            {
                eventHandler(this, e);
                // The handler's answer replaces the default next item, even when it is null; null
                // stops forward navigation.
                nextPage = e.NextPage;
            }

            return nextPage;
        }

        /// <summary>
        /// Determines which wizard page comes prior to this one.
        /// </summary>
        /// <param name="wizardPageCollection">
        /// Collection of all the related wizard pages.
        /// </param>
        /// <returns>The previous page</returns>
        internal WizardPage GetPrevPage(WizardPageCollection wizardPageCollection)
        {
            WizardPage prevPage = wizardPageCollection.GetPrevItem(this);
            QueryPrevPageEventArgs e = new QueryPrevPageEventArgs(prevPage);
            EventHandler<QueryPrevPageEventArgs> eventHandler = this.QueryPrevPage;
            if (eventHandler != null)
            {
                eventHandler(this, e);
                // The handler's answer replaces the default previous item; null stops backward
                // navigation.
                prevPage = e.PrevPage;
            }

            return prevPage;
        }

        /// <summary>
        /// This is raised just before the next page is changed to this page.
        /// </summary>
        /// <param name="e">event args</param>
        internal void OnBeforePageLeave(BeforePageLeaveEventArgs e)
        {
            EventHandler<BeforePageLeaveEventArgs> eventHandler = this.BeforePageLeave;
            if (eventHandler != null)
            {
                // The handler runs before any page visibility changes, so the page it sees is
                // still the current one.
                eventHandler(this, e);
            }
        }

        /// <summary>
        /// Obsolete: set index of wizard page
        /// </summary>
        [Obsolete("Property is obsolete from .NET version 2.0", false)]
        internal int Index_Set
        {            
            set { this.index = value; }            
        }

        /// <summary>
        /// Obsolete: set if current wizard page
        /// </summary>
        [Obsolete("Property is obsolete from .NET version 2.0", true)]
        internal bool IsCurrent_Set
        {
            // Goes through IsCurrent, so setting it to true also marks the page as visited.
            set { this.IsCurrent = value; }
        }
        #endregion
    }
}
