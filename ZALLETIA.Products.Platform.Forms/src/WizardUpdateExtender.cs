using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;

namespace ZALLETIA.Products.Platform.Forms
{
    /// <summary>
    /// The designer shows UpdateOnEvent on every Control for which CanExtend is true. It reads and
    /// writes the value through GetUpdateOnEvent and SetUpdateOnEvent.
    /// </summary>
    [ProvideProperty("UpdateOnEvent", typeof(Control))]
    public class WizardUpdateExtender : Component, IExtenderProvider
    {

        #region Class Level Declarations

        // Declare a private instance of the Component Designer Generated Container
        private System.ComponentModel.IContainer components;

        // Declare a Private Dictionary for our controls that we are extending
        private Dictionary<Control, WizardUpdateEvents> m_EventsDictionary = new Dictionary<Control, WizardUpdateEvents>();

        // Declare a local copy of the Wizard
        private Wizard m_Wizard;
        #endregion



        #region Constructors

        /// <summary>
        /// Default Constructor
        /// </summary>
        public WizardUpdateExtender()
        {
            // This call is required by the Windows.Forms Component Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Constructor that adds this component to the given container.
        /// </summary>
        /// <param name="container">Container to add this component to.</param>
        public WizardUpdateExtender(System.ComponentModel.IContainer container)
        {
            // Add the container to the component collection.
            container.Add(this);
            //
            // Required for Windows.Forms Component Designer support
            //
            InitializeComponent();
        }

        #endregion



        #region Public Properties

        /// <summary>
        /// Public property to get and set the Wizard Control
        /// </summary>
        public Wizard Wizard
        {
            get
            {   
                return m_Wizard;
            }
            set
            {
                m_Wizard = value;
            }
        }
        #endregion



        #region IExtenderProvider Interface Implementation


        /// <summary>
        /// Determines if the extender provider can extend the given object.
        /// </summary>
        /// <param name="extendee">The object to be extended.</param>
        /// <returns>True if the extender provider can extend the given object.</returns>
        public bool CanExtend(object extendee)
        {
            bool bResult = false;
            Control oControl = extendee as Control;
            if (oControl != null)
            {
                // Just to double check its not a wizard button we are extending!
                if (!(oControl is Button) && !(oControl is Button))
                {
                    // Walks every ancestor, so a control nested inside a panel on a page also
                    // qualifies.
                    for (Control oParent = oControl.Parent; oParent != null; oParent = oParent.Parent)
                    {
                        if (oParent is WizardPage)
                        {
                            bResult = true;
                            break;
                        }
                    }
                }
            }
            return bResult;
        }


        /// <summary>
        /// Sets the "UpdateOnEvent" property.
        /// </summary>
        /// <param name="extendee">The extender provider object to set the property on.</param>
        /// <param name="value">The events on which the wizard is to be updated.</param>
        public void SetUpdateOnEvent(object extendee, WizardUpdateEvents value)
        {
            Control oControl = extendee as Control;
            if (oControl != null)
            {
                if (value != WizardUpdateEvents.None)
                {
                    // The stored value is reduced to events the control actually has, so the
                    // property shows only those.
                    if (m_EventsDictionary.ContainsKey(oControl))
                        m_EventsDictionary[oControl] = CleanWizardUpdateEvents(oControl, value);
                    else
                        m_EventsDictionary.Add(oControl, CleanWizardUpdateEvents(oControl, value));

                    // Register this control/event when not in design mode
                    if (!DesignMode)
                        RegisterControlForEvents(oControl, value);
                }
                else
                {
                    // Setting None removes the entry, so the dictionary never holds None. An
                    // unknown control reads back as None.
                    if (m_EventsDictionary.ContainsKey(oControl))
                        m_EventsDictionary.Remove(oControl);
                }
            }


        }

        /// <summary>
        /// Gets the "UpdateOnEvent" property.
        /// </summary>
        /// <param name="extendee">The extender provider to get the property from it.</param>
        /// <returns>The events on which the wizard is to be updated.</returns>
        public WizardUpdateEvents GetUpdateOnEvent(object extendee)
        {
            WizardUpdateEvents bResult = WizardUpdateEvents.None;
            Control oControl = extendee as Control;
            if (oControl != null)
            {
                if (m_EventsDictionary.ContainsKey(oControl))
                    bResult = m_EventsDictionary[oControl];

            }
            return bResult;
        }


        /// <summary>
        /// This method will clean any following WizardUpdateEvents combined events
        /// dependant upon the control being extended
        /// </summary>
        private WizardUpdateEvents CleanWizardUpdateEvents(Control control, WizardUpdateEvents value)
        {
            // Some bizarre enum'ing required to break the WizardUpdateEvents into its component
            // parts then re-create them dependant upon the control type we are extending

            WizardUpdateEvents wuee = WizardUpdateEvents.None;
            // Enum member names equal event names. A composite member joins them with '_'.
            // TextChanged_SelectedIndexChanged splits into two names, and each name is kept only
            // if the control's type exposes that event. For example, a ComboBox keeps both, while
            // a TextBox keeps TextChanged.
            Type tExtended = control.GetType();

            string[] sEvents = value.ToString().Split('_');
            foreach (string strEvent in sEvents)
            {
                System.Reflection.EventInfo oEI = tExtended.GetEvent(strEvent);
                if (oEI != null)
                {
                    wuee = wuee | (WizardUpdateEvents)Enum.Parse(value.GetType(), strEvent);
                }
            }

            return wuee;

        }

        /// <summary>
        /// This method will connect up the "Control_Changed" event handler
        /// to the passed control dependant upon the WizardUpdateEvents enum.
        /// </summary>
        private void RegisterControlForEvents(Control control, WizardUpdateEvents value)
        {
            if (value != WizardUpdateEvents.None)
            {
                Type tExtended = control.GetType();
                string[] sEvents = value.ToString().Split('_');
                foreach (string strEvent in sEvents)
                {
                    System.Reflection.EventInfo oEI = tExtended.GetEvent(strEvent);
                    if (oEI != null)
                    {
                        // Binds by name to the private Control_Changed. The event's handler type
                        // must accept (object, EventArgs), as EventHandler does.
                        oEI.AddEventHandler(control, Delegate.CreateDelegate(oEI.EventHandlerType, this, "Control_Changed"));
                    }
                }
            }
        }


        /// <summary>
        /// Handles a change in an extended control by updating the wizard's buddy controls.
        /// </summary>
        private void Control_Changed(object sender, EventArgs e)
        {
            // Does nothing until a Wizard is assigned.
            if (this.Wizard != null)
                this.Wizard.UpdateBuddyControls();
        }
        #endregion

        #region Component Designer Generated Code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }


        #endregion
    }
}
