/*
 * Gives the Wizard control a design-time verb that registers orphaned pages, meaning WizardPage
 * children that are on the wizard but missing from its WizardPages collection. Verbs builds the
 * verb list on first access. Invoking the verb runs FixOrphanedPages, which walks the designed
 * control's children, adds each orphaned page and reports every step in a message box.
 */
namespace ZALLETIA.Products.Platform.Forms
{
    using System;
    using System.ComponentModel.Design;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;

    /// <summary>
    /// Modifications to wizard - located from right mouse click on control
    /// </summary>
    public class WizardDesigner : ControlDesigner
    {
        /// <summary>
        /// Created lazily by Verbs and then reused, so the verb list is built only once per
        /// designer instance.
        /// </summary>
        private DesignerVerbCollection actions;

        /// <summary>
        /// Initializes a new instance of the <see cref="WizardDesigner"/> class.
        /// </summary>
        public WizardDesigner()
            : base()
        {
        }

        /// <summary>
        /// Get designer verbs
        /// </summary>
        public override DesignerVerbCollection Verbs
        {
            get
            {
                if (actions == null)
                {
                    // The label comes from resources, and choosing the verb calls
                    // FixOrphanedPages.
                    actions = new DesignerVerbCollection();
                    // Add the first verb
                    actions.Add(new DesignerVerb(Properties.Resources.WizardDesigner_FixOrphanedPagesVerb, new EventHandler(this.FixOrphanedPages)));
                }

                return actions;
            }
        }

        /// <summary>
        /// Fixes the orphaned pages by adding them to the wizard
        /// </summary>
        /// <param name="sender">The object sender</param>
        /// <param name="e">Event arguments</param>
        private void FixOrphanedPages(object sender, EventArgs e)
        {
            try
            {
                if (this.Control.Controls != null)
                {
                    // The Wizard type check sits inside this loop. A designed control that is not
                    // a Wizard therefore shows its message once per child, and a control with no
                    // children shows nothing at all.
                    foreach (Control c in this.Control.Controls)
                    {
                        if (this.Control is Wizard)
                        {
                            if ((this.Control as Wizard).WizardPages != null)
                            {
                                if (c is WizardPage)
                                {
                                    // An index of -1 means the page is a child control of the
                                    // wizard but is not in its page collection, so only such pages
                                    // are added and announced.
                                    if ((this.Control as Wizard).WizardPages.GetItemIndex(c as WizardPage) == -1)
                                    {
                                        (this.Control as Wizard).WizardPages.Add(c as WizardPage);
                                        MessageBox.Show(string.Format("{0} {1}", Properties.Resources.WizardDesigner_FixedOrphanedPageMessage, (c as WizardPage).Text));
                                    }
                                }
                                else
                                {
                                    // Each child that is not a WizardPage raises its own message,
                                    // and the loop then moves on to the next child.
                                    MessageBox.Show(Properties.Resources.WizardDesigner_ControlNotWizardPageMessage);
                                }
                            }
                            else
                            {
                                MessageBox.Show(Properties.Resources.WizardDesigner_UnableToAccessWizardPagesMessage);
                            }
                        }
                        else if (this.Control != null)
                        {
                            MessageBox.Show(string.Format("{0}\r\n{1}\r\n", Properties.Resources.WizardDesigner_ControlIsWizardIsFalseMessage, this.Control.GetType().FullName));
                        }
                        else
                        {
                            MessageBox.Show(string.Format("{0}\r\n{1}", Properties.Resources.WizardDesigner_ControlIsWizardIsFalseMessage, Properties.Resources.WizardDesigner_NullMessage));
                        }
                    }
                }
                else
                {
                    MessageBox.Show(Properties.Resources.WizardDesigner_UnableToAccessControlsMessage);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception stops the walk and is shown as its message, source and stack
                // trace. Pages added before the failure stay added.
                MessageBox.Show(ex.Message + "\r\n" + ex.Source + "\r\n" + ex.StackTrace);
            }
        }
    }
}
