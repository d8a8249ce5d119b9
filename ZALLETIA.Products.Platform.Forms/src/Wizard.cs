namespace ZALLETIA.Products.Platform.Forms
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;

    /// <summary>
    /// This class provides the functionality for wizardUserControl class. This represents
    /// the user control in the Wizard with all the pages in the <b>WizardPages</b>.
    /// The pages are displayed with the Next/Back buttons from the wizard pages.<br></br>
    /// This class is a container for other user controls.
    /// <seealso cref="WizardPage"/>.
    /// </summary>
    [ToolboxItem(true)]
    [ToolboxBitmap(typeof(Wizard), "Wizard")]
    [Designer(typeof(WizardDesigner))]
    public class Wizard : UserControl
    {
        /// <summary>
        /// Only one page is current at a time; the CurrentPage setter shows it and hides every
        /// other page in the collection.
        /// </summary>
        private WizardPage currentPage;
        private WizardPageCollection wizardPages;
        private WizardPageList buddyList;
        private Button m_BackButton;
        private Button m_NextButton;
        private Container components;

        /// <summary>
        /// Initializes a new instance of the <see cref="Wizard"/> class.
        /// </summary>
        public Wizard()
        {
            this.InitializeComponent();
            // The page collection is given this wizard, so it exists before any control events can
            // arrive.
            this.wizardPages = new WizardPageCollection(this);
            // Adding or removing child controls keeps the page collection and the side list in
            // step with the Controls collection.
            this.ControlAdded += this.Wizard_ControlAdded;
            this.ControlRemoved += this.Wizard_ControlRemoved;
	    }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.Name = "Wizard";
            this.Size = new Size(256, 232);
            this.Paint += new PaintEventHandler(this.Wizard_Paint);
        }

        /// <summary>
        /// Display rectangle where pages are located
        /// </summary>
        public override Rectangle DisplayRectangle
        {
            get
            {
                // Without a side list, pages are inset 5 pixels on every side; a 256 by 232 wizard
                // gives a 246 by 222 area at (5, 5).
                Rectangle r = new Rectangle(5, 5, Width - 10, Height - 10);
                if (BuddyList != null)
                {
                    // With a side list, the page starts flush at the left edge so it meets the
                    // list, and only the right side keeps its 5 pixel margin.
                    r = new Rectangle(0, 5, Width - 5, Height - 10);
                }

                return r;
            }
        }

        #region OnPageChanged
        /// <summary>
        /// OnPageChanged event handler. 
        /// </summary>
        /// <remarks>
        /// This is raised when the current <b>Wizard Page</b> has been changed.
        /// </remarks>
        public event OnPageChangedHandler OnPageChanged;
        #endregion

        #region methods
        /// <summary>
        /// Update the user interface enebling/disabling buddy controls
        /// </summary>
        public void UpdateBuddyControls()
        {
            if (NextButton != null)
            {
                NextButton.Enabled = this.IsNextPageAvailable;
            }

            if (BackButton != null)
            {
                BackButton.Enabled = this.IsPrevPageAvailable;
            }

            if (BuddyList != null)
            {
                BuddyList.Refresh();
            }
        }
        #endregion

        #region events

        /// <summary>
        /// Handles the Wizard.OnVisibleChanged event.
        /// </summary>
        /// <param name="e">Wizard.OnVisibleChanged event's aurgument.</param>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
        }

        /// <summary>
        /// Handles the Wizard.OnPaint event.
        /// </summary>
        /// <param name="e">Wizard.OnPaint event's aurgument.</param>
        protected override void OnPaint(PaintEventArgs e)
        {                  
            base.OnPaint (e);            
            // Painting is also where a first page gets chosen: if no page is current, or the
            // current page has lost its current flag, the first page is selected.
            if (this.WizardPages.Count > 0 &&
                (this.CurrentPage == null || !this.CurrentPage.IsCurrent))
            {               
                // Going through the CurrentPage setter raises BeforePageLeave, updates the buttons
                // and raises OnPageChanged, even when this happens during a paint.
                this.CurrentPage = this.WizardPages[0];
            }

            // Draw a shadow for the page
            Rectangle r;
            if (this.BuddyList != null)
            {
                // The border is shifted one pixel left so that its left edge falls outside the
                // control and joins the side list.
                r = new Rectangle(-1, 4, Width - 4, Height - 9);
                // The wide translucent line and the thin line over it draw a soft shadow under the
                // bottom of the page.
                e.Graphics.DrawLine(new Pen(Color.FromArgb(96, SystemColors.ControlDark), 3), 0, Height - 4, Width - 5, Height - 4);
                e.Graphics.DrawLine(new Pen(Color.FromArgb(96, SystemColors.ControlDark), 1), 0, Height - 4, Width - 5, Height - 4);
                // The right shadow starts lower than the bottom shadow ends, which tapers it at
                // its top corner.
                e.Graphics.DrawLine(new Pen(Color.FromArgb(96, SystemColors.ControlDark), 3), Width - 4, 10, Width - 4, Height - 5);
                e.Graphics.DrawLine(new Pen(Color.FromArgb(96, SystemColors.ControlDark), 1), Width - 4, 8, Width - 4, Height - 4);
                e.Graphics.DrawRectangle(Pens.DarkOliveGreen, r);                
            }
            else 
            {
                r = new Rectangle(4, 4, Width - 8, Height - 8);
            }                                        
        }

        /// <summary>
        /// Wizard Pages list container
        /// </summary>
        [Editor(typeof(CollectionEditor), typeof(UITypeEditor))]
        [Category("Wizard")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public WizardPageCollection WizardPages
        {
            get { return this.wizardPages; }
        }

        /// <summary>
        /// Next page buddy navigational button control
        /// </summary>
        public Button NextButton
        {
            get
            {
                return this.m_NextButton;
            }

            set
            {
                // Re-assigning the same button is ignored, so the click handler is never hooked
                // twice on one button.
                if (this.m_NextButton != value)
                {
                    if (this.m_NextButton != null)
                    {
                        // The old button is unhooked first, so a replaced button no longer moves
                        // the wizard.
                        this.m_NextButton.Click -= this.m_NextButton_Click;
                    }

                    this.m_NextButton = value;
                    if (this.m_NextButton != null)
                    {
                        this.m_NextButton.Click += this.m_NextButton_Click;
                    }
                }
            }
        }

        /// <summary>
        /// Previous page buddy navigational button control
        /// </summary>
        public Button BackButton
        {
            get
            {
                return this.m_BackButton;
            }

            set
            {
                if (this.m_BackButton != value)
                {
                    if (this.m_BackButton != null)
                    {
                        this.m_BackButton.Click -= this.m_BackButton_Click;
                    }

                    this.m_BackButton = value;
                    if (this.m_BackButton != null)
                    {
                        this.m_BackButton.Click += this.m_BackButton_Click;
                    }
                }
            }
        }

        /// <summary>
        /// Current wizard page
        /// </summary>
        [Category("Wizard")]
        [ImmutableObject(false)]
        public WizardPage CurrentPage
        {
            get { return this.currentPage; }

            set
            {
                bool changePage = true;
                // BeforePageLeave is raised only when a visible page is being left for a non-null
                // page, so clearing the page or starting from an empty wizard can't be cancelled.
                if (this.CurrentPage != null && this.CurrentPage.Visible && value != null)
                {
                    BeforePageLeaveEventArgs e = new BeforePageLeaveEventArgs(value);
                    this.CurrentPage.OnBeforePageLeave(e);
                    // A handler can set Cancel to keep the current page; nothing below runs then,
                    // and no page-changed event is raised.
                    changePage = !e.Cancel;
                }

                if (changePage)
                {
                    this.currentPage = value;
                    // Under Mono, hiding a page repaints the wizard at once, and OnPaint goes back to
                    // the first page unless the new page is already flagged current; so flag it first.
                    if (value != null)
                    {
                        value.IsCurrent = true;
                    }

                    // Visibility and the current flag are set together on every page so IsCurrent
                    // and Visible agree. A value that is not in the collection leaves every page
                    // hidden.
                    for (int i = 0; i < this.wizardPages.Count; i++)
                    {
                        bool visible = this.wizardPages[i] == this.currentPage;
                        this.wizardPages[i].Visible = visible;
                        this.wizardPages[i].IsCurrent = visible;
                    }

                    // Buttons are refreshed after the move because availability depends on the new
                    // current page.
                    this.UpdateBuddyControls();

                    OnPageChangedHandler eventHandler = this.OnPageChanged;
                    if (eventHandler != null)
                    {
                        eventHandler(this, new EventArgs());
                    }
                }
            }
        }

        /// <summary>
        /// Wizard Pages list buddy control
        /// </summary>
        [ImmutableObject(false)]
        [Category("Wizard")]
        public WizardPageList BuddyList
        {
            get { return this.buddyList; }
            
            set
            {
                // The old list is detached before the new one is linked, so one list is never
                // buddied to two wizards.
                if (this.buddyList != null)
                {
                    this.buddyList.Buddy = null;
                }

                this.buddyList = value;

                if (this.buddyList != null)
                {
                    this.buddyList.Buddy = this;
                    this.UpdateBuddyList();
                }
            }
        }
        #endregion

        #region Internal

        /// <summary>
        /// Makes sure the userControl page is removed when it is removed from the
        /// collection of controls.
        /// </summary>
        /// <param name="sender">The object sender</param>
        /// <param name="e">Control event arguments</param>
        private void Wizard_ControlRemoved(object sender, ControlEventArgs e)
        {
            // The removed control is unregistered from the collection, and the wizard then goes
            // back to its first page, whichever page was removed.
            this.wizardPages.UnRegisterPage(e.Control as WizardPage);
            if (this.WizardPages.Count > 0)
            {
                this.CurrentPage = this.WizardPages[0];
            }
            else
            {
                this.CurrentPage = null;
            }

            // The side list is refreshed after the current page changes, so it shows the page that
            // is now current.
            this.UpdateBuddyList();
        }

        private void UpdateBuddyList()
        {
        }

        private void Wizard_Paint(object sender, PaintEventArgs e)
        {
            // The dashed outline is drawn only in the designer, so an empty wizard can still be
            // seen and selected there.
            if (DesignMode)
            {
                Pen p = new Pen(SystemColors.ControlDark);
                p.DashStyle = DashStyle.Dash;
                e.Graphics.DrawRectangle(p, 0, 0, Width - 1, Height - 1);
            }
        }

        private void DrawPageBorder(Graphics graphics)
        {
            // DrawBorder for the open page
            Rectangle r, rShadow;
            GraphicsPath b, s;
            Rectangle rr = this.DisplayRectangle;
            r = new Rectangle(rr.Location, this.DisplayRectangle.Size);
            // The border sits 2 pixels outside the page area, and its 3 pixel shadow is offset by
            // one pixel down and to the right.
            r.Inflate(2, 2);
            b = new GraphicsPath();
            b.AddRectangle(r);
            s = new GraphicsPath();
            rShadow = r;
            rShadow.Offset(1, 1);
            s.AddRectangle(rShadow);
            graphics.DrawPath(new Pen(SystemColors.GrayText, 3), s);
            graphics.DrawPath(SystemPens.ControlDarkDark, b);
        }

        private bool ValidateOrder()
        {
            if (this.wizardPages == null)
            {
                return true;
            }

            for (int i = 0; i < this.Controls.Count; i++)
            {
                // The order counts as valid only when each child control is at the same index as
                // its page. It assumes the collection holds at least as many items as Controls.
                if (this.Controls[i] != this.wizardPages[i])
                {
                    return false;
                }
            }

            return true;
        }

        private void UpdateOrder()
        {
            for (int i = 0; i < this.wizardPages.Count; i++)
            {
                if (this.Controls.Contains(this.wizardPages[i]))
                {
                    // Pages are brought to the front in collection order, so the last page ends up
                    // frontmost and the z-order follows the collection.
                    this.wizardPages[i].BringToFront();
                }
            }
        }

        /// <summary>
        /// Is previous page available
        /// </summary>
        public bool IsPrevPageAvailable
        {
            get
            {
                bool availability = false;
                WizardPage page = this.GetPrevPage();
                // A page that exists but reports that it is not available counts the same as
                // having no page.
                if (page != null && page.IsAvailable)
                {
                    availability = true;
                }

                return availability;
            }
        }

        /// <summary>
        /// Is next page available
        /// </summary>
        public bool IsNextPageAvailable
        {
            get
            {
                bool availability = false;
                WizardPage page = this.GetNextPage();
                if (page != null && page.IsAvailable)
                {
                    availability = true;
                }

                return availability;
            }
        }

        /// <summary>
        /// <b>Next</b> wizard page
        /// </summary>
        /// <returns>the next page</returns>
        public WizardPage GetNextPage()
        {
            if (this.WizardPages == null || this.CurrentPage == null)
            {
                return null;
            }

            // The page may redirect this through its QueryNextPage handler, so the result need not
            // be the next item in the collection.
            WizardPage nextPage = this.CurrentPage.GetNextPage(this.wizardPages);
            return nextPage;
        }

        /// <summary>
        /// <b>Previous</b> wizard page
        /// </summary>
        /// <returns>the previous page</returns>
        public WizardPage GetPrevPage()
        {
            if (this.WizardPages == null || this.CurrentPage == null)
            {
                return null;
            }

            WizardPage prevPage = this.CurrentPage.GetPrevPage(this.wizardPages);
            return prevPage;
        }

        /// <summary>
        /// Do wizard pages move to next position
        /// </summary>
        /// <returns>boolean result if next was available</returns>
        public bool Next()
        {
            WizardPage page = this.GetNextPage();
            // Both checks are repeated here because Next can be called directly, not only through
            // the button.
            if (page == null || !page.IsAvailable)
            {
                return false;
            }

            // The move can still be cancelled by BeforePageLeave in the setter, yet true is
            // returned anyway.
            this.CurrentPage = page;
            return true;
        }

        /// <summary>
        /// Do wizard pages move to previous position
        /// </summary>
        /// <returns>boolean result if previous was available</returns>
        public bool Prev()
        {
            WizardPage page = this.GetPrevPage();
            if (page == null || !page.IsAvailable)
            {
                return false;
            }

            this.CurrentPage = page;
            return true;
        }

        private void m_NextButton_Click(object sender, EventArgs e)
        {
            // The check is made again at click time because availability can change after the
            // button was enabled.
            if (this.IsNextPageAvailable)
            {
                this.Next();
            }
        }

        private void m_BackButton_Click(object sender, EventArgs e)
        {
            if (this.IsPrevPageAvailable)
            {
                this.Prev();
            }
        }

        /// <summary>
        /// Add parent to page ensure correct docking of page 
        /// </summary>
        /// <param name="sender">The object sender</param>
        /// <param name="e">Control event arguments</param>
        private void Wizard_ControlAdded(object sender, ControlEventArgs e)
        {                        
            // Adding a page control does not register it here; the designer's orphaned-page action
            // is how such pages are added to the collection.
            this.UpdateBuddyList();            
        }        
        #endregion
    }
}
