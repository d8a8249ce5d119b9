using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.ADF.CATIDs;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Desktop.UI.QueryManager;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;


namespace ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration.QueryManager
{
    /// <summary>
    /// Provides the Run Saved Queries dockable window.
    /// </summary>
    /// 

    ///  <summary>
    ///  Required GUID for classes with ComClassAttribute. DO NOT MODIFY the contents
    ///  within the o the class ID.
    ///  </summary>
    [Guid("117a4fbd-47de-40c1-8b66-d3da38967299")]
    [ClassInterface(ClassInterfaceType.None)]
    public partial class CADockWinQuery : IDockableWindowDef
    {
        #region class members

        private IApplication m_app;
        private ucCAQueryWindow m_dockWinForm;
        private MxDocument m_mxDocument;
        private IDocumentEvents_NewDocumentEventHandler DNewDocE;
        private IDocumentEvents_OpenDocumentEventHandler DOpenDocE;
        private CAResourceManager _resourceManager = CAResourceManager.Instance;
        private bool m_first = true;

        #endregion

        #region COM Registration Function(s)
        /// <summary>
        /// Registers under the dockable windows category so the window is listed as a dockable
        /// window rather than as a command.
        /// </summary>
        [ComRegisterFunction()]
        [ComVisible(false)]
        private static void Reg(string regKey)
        {
            //Register and unregister the dockable window so that it appears as a menu item below the view menu.  
            //This means that it takes the functionality from MxDockableWindows and not MxCommands (which puts it at the bottom of the main application window)
            MxDockableWindows.Register(regKey);
        }

        [ComUnregisterFunction()]
        [ComVisible(false)]
        private static void Unreg(string regKey)
        {
            //Register and unregister the dockable window so that it appears as a menu item below the view menu.  
            //This means that it takes the functionality from MxDockableWindows and not MxCommands (which puts it at the bottom of the main application window)
            MxDockableWindows.Unregister(regKey);
        }
        #endregion

        #region class constructor
        public CADockWinQuery()
        {
        }
        #endregion

        /// <summary>
        /// Destructor. 
        /// </summary>
        ~CADockWinQuery()
        {
            // dock window clean up
            m_dockWinForm = null;
            // The finalizer runs on the finalizer thread, so it only clears references and does
            // not touch COM objects.
            m_mxDocument = null;
            m_app = null;
        }

        #region IDockableWindowDef Members

        /// <summary>
        ///  This is called after CreateChildWindow and can be used to do the main initialze routines. 
        ///  The CreateChildWindow is where the form is created and in CreateChildWindow you are 
        ///  denied access to the several of the properties 
        ///  such as ParentWindow since those are not initialized yet. 
        ///  In this routine all those properties can be accessed.
        /// </summary>
        /// <param name="hook">
        /// A hook to the running application.  This is set internally it refers to the App.
        /// </param>
        public void OnCreate(object hook)
        {
            // A failure here is shown to the user and not rethrown, so m_dockWinForm may stay null
            // and ChildHWND would then throw.
            try
            {
                //Get the hook to the running application.
                m_app = (IApplication)hook;
                //Set up the dock window form.
                m_dockWinForm = new ucCAQueryWindow(m_app);
                //Get a reference to the current mxdocument (used to determine if the dock window 
                //needs to be updated to reflect the datasets in an opened map.
                m_mxDocument = (m_app.Document as IMxDocument) as MxDocument;

                //Set up event handlers so that when a map is opened the dock window updates to reflect the new datasets.
                SetupEvents();
            }
            catch (Exception ex)
            {                
                MessageBox.Show(_resourceManager.GetResource ("CrimeAnalyst", "ErrorMessage") + ' ' +
                                _resourceManager.GetResource ("CrimeAnalyst", "ShortTitle")  + ".\n"
                               + ex.ToString(), _resourceManager.GetResource ("CrimeAnalyst", "ShortTitle") );
            }
        }

        /// <summary>
        /// This is called when the instance of the dockable window is being destroyed. Use this
        /// method to clean up all references.
        /// </summary>
        public void OnDestroy()
        {
            try
            {
                // Only the references are dropped; the form itself is not disposed here.
                m_dockWinForm = null;               
                m_app = null;
            }
            catch
            {
               
            }
        }

        /// <summary>
        /// Returns the title of the dockable window.
        /// </summary>
        public string Caption
        {
            get
            {
                return _resourceManager.GetResource ("CrimeAnalyst", "RunSavedQueries_Caption");
            }
        }

        /// <summary>
        /// This should return the name of the dockable window. This name must be a fully qualified name.  It is used
        /// to uniquely identify a dockable window.
        /// </summary>
        public string Name
        {
            get
            {
                // Identifies the window uniquely, so this resource value must stay stable between
                // releases.
                return _resourceManager.GetResource ("CrimeAnalyst", "RunSavedQueries_Name");
            }
        }
      
        /// <summary>
        /// Returns a user defined object that can be persisted. This object is accessible from the
        /// IDockableWindow interface.  For example to re-establish communications between
        /// the dockable window and the UI. 
        /// This value you can retrieve from the IDockableWindow interface.
        /// </summary>
        public object UserData
        {
            get
            {
                // Returns the query window control itself, so callers can cast UserData back to
                // ucCAQueryWindow; null before OnCreate.
                return m_dockWinForm;
            }
        }
        #endregion

        #region Event handler for when a new map is opened
        private void OnNewOpenDoc()
        {
            // The first new or open event after creation only clears m_first; on later ones a
            // visible window is hidden and shown again so it reflects the datasets of the newly
            // opened map.
            if (!m_first && m_dockWinForm.Visible)
            {
                m_dockWinForm.Visible = false;
                m_dockWinForm.Visible = true;
            }
            else
                m_first = false;
        }

        #endregion

        #region Properties
        public int ChildHWND
        {
            get
            {
                // Throws if read before OnCreate has set m_dockWinForm, or after OnDestroy has
                // cleared it.
                return m_dockWinForm.Handle.ToInt32();
            }
        }
        #endregion
    }
}
