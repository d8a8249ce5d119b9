namespace ZALLETIA.Products.Platform.Forms
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Base wizard form with Back, Next, Finish, Cancel buttons, wizard pages control and a side help panel
    /// </summary>
    public class WizardBase : FormBase
    {
        /// <summary>
        /// Cancel button
        /// </summary>
        protected Button Cancel;

        /// <summary>
        /// Help button
        /// </summary>
        protected Button Help;

        /// <summary>
        /// Finish button
        /// </summary>
        protected Button Finished;

        /// <summary>
        /// Next button
        /// </summary>
        protected Button Next;

        /// <summary>
        /// Back button
        /// </summary>
        protected Button Back;

        /// <summary>
        /// Wizard pages control
        /// </summary>
        protected Wizard Wizard;

        /// <summary>
        /// Side list of wizard pages
        /// </summary>
        protected WizardPageList WizardPageList;

        /// <summary>
        /// Panel holding the navigation buttons
        /// </summary>
        protected Panel NavigationPanel;

        /// <summary>
        /// Side help provider of the wizard
        /// </summary>
        protected SideHelpProvider wizardHelp;

        private IContainer components;
        /// <summary>
        /// Starts true, so the buttons follow the wizard's page availability until navigation is
        /// disabled.
        /// </summary>
        private bool m_NavigationEnabled = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="WizardBase"/> class.
        /// </summary>
        protected WizardBase()
        {
            this.InitializeComponent();
        }

        #region Navigation
        /// <summary>
        /// Navigation Enabled
        /// </summary>
        protected bool NavigationEnabled
        {
            get
            {
                return this.m_NavigationEnabled;
            }

            private set
            {
                this.m_NavigationEnabled = value;                
                // The side list is disabled too, so pages can't be reached by clicking the list
                // while navigation is off.
                this.WizardPageList.Enabled = value;
                // When navigation is turned back on, Next and Back follow page availability rather
                // than being enabled without condition.
                this.Next.Enabled = value ? this.Wizard.IsNextPageAvailable : false;
                this.Back.Enabled = value ? this.Wizard.IsPrevPageAvailable : false;
            }
        }

        /// <summary>
        /// Disable all wizard enclosure navigation 
        /// </summary>
        protected void DisableNavigation()
        {
            // With no arguments, Cancel stays usable and Finish is disabled.
            this.DisableNavigation(false, true);
        }

        /// <summary>
        /// Disable wizard enclosure navigation 
        /// </summary>
        /// <param name="disableCancel">disable (true) / enable (false) Cancel button</param>
        protected void DisableNavigation(bool disableCancel)
        {
            this.DisableNavigation(disableCancel, true);
        }

        /// <summary>
        /// Disable wizard enclosure navigation 
        /// </summary>
        /// <param name="disableCancel">disable (true) / enable (false) Cancel button</param>
        /// <param name="disableFinish">disable (true) / enable (false) Finish button</param>
        protected virtual void DisableNavigation(bool disableCancel, bool disableFinish)
        {
            // This runs first, so Next, Back and the side list are off before the Cancel and
            // Finish settings are applied.
            this.NavigationEnabled = false;

            if (disableCancel)
            {
                this.Cancel.Enabled = false;
                // The form's close button follows Cancel, so the dialog can't be dismissed another
                // way while Cancel is off.
                this.CloseButton.Enabled = false;
            }

            if (disableFinish)
            {
                this.Finished.Enabled = false;
            }
        }

        /// <summary>
        /// Enable enclosure navigation 
        /// </summary>
        /// <param name="enableCancel">enable (true) / disable (false) Cancel button</param>
        /// <param name="enableFinish">enable (true) / disable (false) Finish button</param>
        protected virtual void EnableNavigation(bool enableCancel, bool enableFinish)
        {
            this.NavigationEnabled = true;

            if (enableCancel)
            {
                this.Cancel.Enabled = true;
                this.CloseButton.Enabled = true;
            }

            if (enableFinish)
            {
                this.Finished.Enabled = true;
            }
        }

        /// <summary>
        /// Keeps navigation controls disabled while navigation is disabled
        /// </summary>
        /// <param name="sender">The object sender</param>
        /// <param name="e">Event arguments</param>
        private void NavigationControls_EnabledChanged(object sender, EventArgs e)
        {
            Control senderControl = sender as Control;
            // Whatever re-enables a watched control while navigation is off gets undone right
            // away. Only Finish, Next, Back and the side list are hooked to this handler.
            if (senderControl != null && !this.m_NavigationEnabled && senderControl.Enabled)
            {
                // Setting Enabled to false raises EnabledChanged again, but that call finds the
                // control disabled and does nothing.
                senderControl.Enabled = false;
            }
        }        
        #endregion

        #region dispose
        /// <summary>
        /// Dispose of resources
        /// </summary>
        /// <param name="disposing">
        /// Should resources be disposed
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(WizardBase));
            this.NavigationPanel = new Panel();
            this.Help = new Button();
            this.Finished = new Button();
            this.Next = new Button();
            this.Back = new Button();
            this.Cancel = new Button();
            this.Wizard = new Wizard();
            this.WizardPageList = new WizardPageList();
            this.wizardHelp = new SideHelpProvider();
            this.ContentPanel.SuspendLayout();
            this.NavigationPanel.SuspendLayout();
            this.SuspendLayout();

            // ContentPanel
            this.ContentPanel.Controls.Add(this.Wizard);
            this.ContentPanel.Controls.Add(this.WizardPageList);
            this.ContentPanel.Controls.Add(this.NavigationPanel);
            resources.ApplyResources(this.ContentPanel, "ContentPanel");

            // CloseButton
            resources.ApplyResources(this.CloseButton, "CloseButton");

            // NavigationPanel
            this.NavigationPanel.Controls.Add(this.Help);
            this.NavigationPanel.Controls.Add(this.Finished);
            this.NavigationPanel.Controls.Add(this.Next);
            this.NavigationPanel.Controls.Add(this.Back);
            this.NavigationPanel.Controls.Add(this.Cancel);
            resources.ApplyResources(this.NavigationPanel, "NavigationPanel");
            this.NavigationPanel.Name = "NavigationPanel";

            // Help
            resources.ApplyResources(this.Help, "Help");
            this.Help.Name = "Help";
            this.Help.UseVisualStyleBackColor = true;

            // Finished
            resources.ApplyResources(this.Finished, "Finished");
            this.Finished.Name = "Finished";
            this.Finished.UseVisualStyleBackColor = true;
            this.Finished.EnabledChanged += new EventHandler(this.NavigationControls_EnabledChanged);

            // Next
            resources.ApplyResources(this.Next, "Next");
            this.Next.Name = "Next";
            this.Next.UseVisualStyleBackColor = true;
            this.Next.EnabledChanged += new EventHandler(this.NavigationControls_EnabledChanged);

            // Back
            resources.ApplyResources(this.Back, "Back");
            this.Back.Name = "Back";
            this.Back.UseVisualStyleBackColor = true;
            this.Back.EnabledChanged += new EventHandler(this.NavigationControls_EnabledChanged);

            // Cancel
            resources.ApplyResources(this.Cancel, "Cancel");
            this.Cancel.Name = "Cancel";
            this.Cancel.UseVisualStyleBackColor = true;

            // Wizard
            this.Wizard.BackButton = null;
            this.Wizard.BackColor = SystemColors.Control;
            this.Wizard.BuddyList = this.WizardPageList;
            this.Wizard.CurrentPage = null;
            resources.ApplyResources(this.Wizard, "Wizard");
            this.Wizard.Name = "Wizard";
            this.Wizard.NextButton = null;

            // WizardPageList
            this.WizardPageList.BackColor = SystemColors.Control;
            this.WizardPageList.Divider = true;
            this.WizardPageList.DividerColor = SystemColors.ControlDark;
            resources.ApplyResources(this.WizardPageList, "WizardPageList");
            this.WizardPageList.Name = "WizardPageList";
            this.WizardPageList.RedirectionColor = Color.CadetBlue;
            this.WizardPageList.EnabledChanged += new EventHandler(this.NavigationControls_EnabledChanged);

            // wizardHelp
            this.wizardHelp.DesignTimeHelpConfigFile = null;
            this.wizardHelp.HelpButton = this.Help;
            this.wizardHelp.HelpConfig = null;
            this.wizardHelp.HelpItemName = null;
            this.wizardHelp.ParentForm = this;

            // WizardBase
            resources.ApplyResources(this, "$this");
            this.Name = "WizardBase";
            this.ContentPanel.ResumeLayout(false);
            this.NavigationPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
