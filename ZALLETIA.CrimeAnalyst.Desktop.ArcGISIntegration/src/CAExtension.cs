using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.SystemUI;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Desktop.UI;
using System.IO;
using ZALLETIA.CrimeAnalyst.Geoprocessing;
using System.Drawing;
using ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration;
namespace ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration
{
    /// <summary>
    /// Summary description for CrimeAnalystExtenions.
    /// The CAExtensions class provides the main controller and interface with ArcGIS.
    /// It sets up all the relevant UID's to create the CA menus, control their state and set up event handlers and listeners
    /// to react to ArcGIS events. AddRemoveMenu disables the main menu if for whatever reason the licence check fails
    /// </summary>
    /// 

    ///  <summary>
    ///  Required GUID for classes with ComClassAttribute. DO NOT MODIFY the contents
    ///  within the o the class ID.
    ///  </summary>
    [Guid("e40b6cd1-e7d0-442a-bb4c-d481914401c9")]
    [ClassInterface(ClassInterfaceType.None)]
    public partial class CAExtension : IExtension, IExtensionConfig, IPersistVariant
    {

        #region class fields
        //Constants
        private const string _loggingConfig = "ca_logging.config";        
        
        //Resources
        private const string c_resources = "CrimeAnalyst";
        private esriExtensionState m_extensionState;
        private IDocumentEvents_NewDocumentEventHandler newDocE;
        private IDocumentEvents_OpenDocumentEventHandler openDocE;
        private IActiveViewEvents_AfterDrawEventHandler afterDrawE;
        private IDocumentEvents_CloseDocumentEventHandler closeDocE;
        private MxDocument mxDocument;
        private IMxDocument mxDoc;
        private IApplication m_application;
        private Map map;
        private bool m_initialised;
        private bool m_toolsEnabled = true;
        #endregion
        #region Com Registration Function(s)
        [ComRegisterFunction()]
        [ComVisible(false)]
        private static void Reg(string regKey)
        {
            //Setup IExtension interface in the ESRI.ArcGIS.ADF.CATID.MxExtension category ID
            MxExtension.Register(regKey);
        }

        [ComUnregisterFunction()]
        [ComVisible(false)]
        private static void Unreg(string regKey)
        { 
            // Remove IExtension interface from the ESRI.ArcGIS.ADF.CATID.MxExtension category ID
            MxExtension.Unregister(regKey);
        }
        #endregion

        #region class members
        //Application settings and licencing
        private string m_aboutComments;
        private string m_aboutCopyrights;
        private string m_aboutName;
        private string m_aboutReleaseDate;
        private string m_aboutTechNotes;
        private string m_aboutTrademarks;
        private string m_aboutURL;
        private string m_aboutHelpfile;
        private string m_extName;
        private string m_productName;
        private string m_description;
       
        private CALicence m_licence;
        private CAResourceManager _resourceManager = CAResourceManager.Instance;
        private CAApplicationSettings m_appSettings;
        #endregion

        #region class constructor
        public CAExtension()
        {
            try
            {
                m_appSettings = new CAApplicationSettings();

                //This won't be saved at the moment but can be modified to offer options to update the language.
                m_appSettings.LoadAppSettings();
                // The UI culture changes only when a language is stored and differs from the
                // current one; an empty value keeps the thread culture.
                if (!string.IsNullOrEmpty(m_appSettings.CurrLanguage) && m_appSettings.CurrLanguage != System.Threading.Thread.CurrentThread.CurrentUICulture.Name)
                {
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(m_appSettings.CurrLanguage);
                }

                m_aboutComments = _resourceManager.GetResource(c_resources, "AboutComments");
                m_aboutCopyrights = _resourceManager.GetResource(c_resources, "AboutCopyrights");
                m_aboutCopyrights = m_aboutCopyrights.Replace("2012", DateTime.Now.Year.ToString());
                m_aboutName = _resourceManager.GetResource(c_resources, "AboutName");
                m_aboutReleaseDate = _resourceManager.GetResource(c_resources, "AboutReleaseDate");
                m_aboutTechNotes = _resourceManager.GetResource(c_resources, "AboutTechNotes");
                m_aboutTrademarks = _resourceManager.GetResource(c_resources, "AboutTrademarks");
                m_aboutURL = _resourceManager.GetResource(c_resources, "AboutURL");
                m_aboutHelpfile = _resourceManager.GetResource(c_resources, "AboutHelpfile");
                m_extName = _resourceManager.GetResource(c_resources, "Title");
                m_productName = _resourceManager.GetResource(c_resources, "Title");
                m_description = _resourceManager.GetResource(c_resources, "Description");

              
            }
            catch (Exception ex)
            {
                MessageBox.Show(_resourceManager.GetResource(c_resources, "ErrorMessage") + ' ' +
               _resourceManager.GetResource(c_resources, "ShortTitle") + ".\n"
               + ex.ToString(), _resourceManager.GetResource(c_resources, "ShortTitle"));
            }


        }
        #endregion
        #region IExtension Events
        public void Shutdown()
        {

            //calling GC.Collect here interferes with ArcMap.

            map = null;
            mxDocument = null;
            mxDoc = null;
            m_application = null;
            
        }

        /// <summary>
        ///  Returns the name of the extension.
        /// </summary>
        public string Name
        {
            get
            { return m_extName; }
        }
        #endregion
        #region IExtensionConfig Members

        /// <summary>
        ///  Startup is called at ArcMap startup after OnCreate.  This is the first point where you should attempt to
        ///  access the ArcObjects.  Typically this is done to obtain references to key interfaces from the running
        ///  application.
        /// </summary>
        /// <param name="initializationData">
        ///  Contains a reference to the running ArcMap application .
        /// </param>
        public void Startup(ref object initializationData)
        {
            try
            {
                //Set up by getting all the required references from ArcGIS
                m_application = (IApplication)initializationData;
                mxDoc = (IMxDocument)m_application.Document;
                mxDocument = (MxDocument)m_application.Document;
                // Startup must cast the document to both IMxDocument and MxDocument; a failure is
                // shown and the state stays at its default.
                map = (Map)mxDoc.FocusMap;
                
                // The events are wired before the extension is marked enabled.
                SetupEvents();
                m_extensionState = esriExtensionState.esriESEnabled;

            }
            catch (Exception ex)
            {
                MessageBox.Show(_resourceManager.GetResource(c_resources, "ErrorMessage") + ' ' +
                _resourceManager.GetResource(c_resources, "ShortTitle") + ".\n"
                + ex.ToString(), _resourceManager.GetResource(c_resources, "ShortTitle"));
            }
        }

        /// <summary>
        /// Sets whether the main extension is enabled or not
        /// </summary>
        public esriExtensionState State
        {
            get
            {
                try
                {
                    //make sure current licence has the required modules in order to enable the main menu
                    if (m_extensionState == esriExtensionState.esriESEnabled)
                    {
                        if (m_licence != null)
                        {
                            m_toolsEnabled = m_licence.IsCALicenced;
                        }
                        else
                        { m_toolsEnabled = false; }
                    }
                    else
                    {
                        m_toolsEnabled = false;
                    }
                  
                }

                catch (Exception ex)
                {
                   
                    MessageBox.Show(_resourceManager.GetResource(c_resources, "ErrorMessage") + ' ' +
                    _resourceManager.GetResource(c_resources, "ShortTitle") + ".\n"
                    + ex.ToString(), _resourceManager.GetResource(c_resources, "ShortTitle"));
                   
                }
                return m_extensionState;
            }

            set
            {
                // An existing licence that does not cover the product forces the state to
                // unavailable, whatever value was requested.
                if (m_licence != null)
                {
                    if (!m_licence.IsCALicenced)
                    {
                        m_extensionState = esriExtensionState.esriESUnavailable;
                        
                    }
                    else
                    {
                        m_extensionState = value;
                    }
                }
                else /*The license doesn't exist yet, which is typcially the case at intial load up, but the licence will be 
                        instantiated prior to menus been added*/
                {
                   m_extensionState = value;
                }

                AppRef pApp = m_application as AppRef;
                // The menu is updated from the newly set state, so this call must come after the
                // assignments above.
                AddRemoveCAMenu();
                
                //If the extension state is not enabled then we need to close the saved queries dockable window
                if (State != esriExtensionState.esriESEnabled)
                {

                    IDockableWindowManager pDockableWindowManager;
                    UID pTemporalSliderUID;
                    IDockableWindow pWindow;
                    try
                    {

                        pDockableWindowManager = ((IDockableWindowManager)m_application);
                        pTemporalSliderUID = new UIDClass();
                        // The saved queries window's class GUID, matching the one on
                        // CADockWinQuery; it must change if that class GUID does.
                        pTemporalSliderUID.Value = "{117a4fbd-47de-40c1-8b66-d3da38967299}";
                        pWindow = pDockableWindowManager.GetDockableWindow(pTemporalSliderUID);
                        if (pWindow != null)
                            if (pWindow.IsVisible())
                                pWindow.Show(false);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(_resourceManager.GetResource(c_resources, "ErrorMessage") + ' ' +
                        _resourceManager.GetResource(c_resources, "ShortTitle") + ".\n"
                        + ex.ToString(), _resourceManager.GetResource(c_resources, "ShortTitle"));
                    }
                    finally
                    {
                        pDockableWindowManager = null;
                        pWindow = null;
                        pTemporalSliderUID = null;


                    }
                }

            }//end of set
        }

      
        /// <summary>
        /// Returns a short description of the extension.  If no 
        /// description is necessary return an empty string.
        /// For example - Returning "Spell Checker" would make "Spell Checker"
        /// appear in the Extension dialog. Returning an empty string will
        /// make nothing appear in the Extension dialog.
        /// </summary>
        public string Description
        {
            get { return m_description; }
        }

        /// <summary>
        /// Returns the name of the product the extension extends to.
        /// </summary>
        public string ProductName
        {
            get { return m_productName; }
        }
        #endregion

        #region Event Handler Functions
        private void OnCloseDoc()
        {
            // On close the menu is always removed, whatever the extension state.
            RemoveCAMenu();
        }

        private void OnNewOpenDoc()
        {
            try
            {
                if (m_licence != null)
                {
                    m_toolsEnabled = m_licence.IsCALicenced;
                }

                // Hooks the events again only when the application has switched to a different
                // document object, so the same document never gets the handlers twice.
                if (mxDocument != m_application.Document)
                {
                    mxDocument = (MxDocument)m_application.Document;
                    mxDocument.NewDocument += newDocE;
                    mxDocument.OpenDocument += openDocE;
                    ((IActiveViewEvents_Event)mxDocument).AfterDraw += afterDrawE;
                    mxDocument.CloseDocument += closeDocE;
                }
                
                // The crime toolbox is added on every new or open document.
                GPUtility.AddCrimeToolBox(ref m_application);
                AddRemoveCAMenu();
                
            }
            catch (Exception ex)
            {
                MessageBox.Show(_resourceManager.GetResource(c_resources, "ErrorAddMenu") + ' ' + ex.ToString(), _resourceManager.GetResource(c_resources, "ShortTitle"));
            }
         }
        

        /// <summary>
        /// Add Crime Analyst menus after all the other menus are set - this hopefully ensures that the 
        /// Crime Analyst menus come at the end of the main menu bar
        /// </summary>
        /// <param name="display"></param>
        /// <param name="drawPhase"></param>
        private void OnAfterDraw(IDisplay display, esriViewDrawPhase drawPhase)
        {
            // m_initialised is set before the call, so the menu is added on the first draw only,
            // even if that call throws.
            if (!(m_initialised))
            {
                try
                {
                    m_initialised = true;
                    AddRemoveCAMenu();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(_resourceManager.GetResource(c_resources, "ErrorMessage") + ' ' +
                    _resourceManager.GetResource(c_resources, "ShortTitle") + ".\n"
                    + ex.ToString(), _resourceManager.GetResource(c_resources, "ShortTitle"));
                }

            }
        }
        #endregion

        #region Create/Delete CA Menus and Toobar


        /// <summary>
        ///  Adds/Removes the CA Menu from the menu bar
        /// </summary>
        private void AddRemoveCAMenu()
        {
            UID pMenuBarUID, pCAMenuBarUID;
            ICommandItem pCAMenuBar = null;
            ICommandItem pMainMenu;
            ICommandBar pMain;

            try
            {
                try
                {
                    pMenuBarUID = new UIDClass();
                    pMenuBarUID.Value = "esriArcMapUI.MxMenuBar";
                    //Note: the name of our CA menu is set from its registered UID
                    pCAMenuBarUID = new UIDClass();
                    pCAMenuBarUID.Value = "ZALLETIA.CrimeAnalyst.CAMenu";

                    long i;
                    long j = 0;
                    try
                    {

                        pMainMenu = null;

                        // Repeats the lookup until the main menu bar is found, up to 1000000
                        // attempts; j then counts those attempts and is tested below to tell
                        // success from exhaustion.
                        for (; pMainMenu == null & j < 1000000; ++j)
                        {
                            //This is (potentially) a problem area that might be better dealt with by 
                            //calling Automation after the menu items are created or at a later time...
                            pMainMenu = m_application.Document.CommandBars.Find(pMenuBarUID, false, true);

                        }

                    }
                    catch (Exception)
                    {
                        // An exception during the lookup leaves the menu unchanged and skips
                        // creating the licence below.
                        return;
                    }
                    // j reaches 1000000 only when every attempt returned null.
                    if (j >= 1000000)
                        throw new Exception(_resourceManager.GetResource(c_resources, "ErrorFindMainToolbar"));

                    pMain = (ICommandBar)pMainMenu;
                    // Inserts before the last existing item; with 8 items on the bar, i is 7.
                    i = pMain.Count - 1;
                    
                    //Add or remove the menu item
                    pCAMenuBar = pMain.Find(pCAMenuBarUID, false);
                    // Adding happens only when the state is enabled and removal only when it is
                    // disabled, so the unavailable state leaves the bar as it is.
                    if (pCAMenuBar == null)
                    {
                        if (m_extensionState == esriExtensionState.esriESEnabled)
                        {
                            try
                            {
                                object index = i;
                                pCAMenuBar = pMain.Add(pCAMenuBarUID, ref index);
                                pMainMenu.Refresh();
                                pCAMenuBar.Refresh();
                            }
                            catch (Exception)
                            {
                                // Returning here skips creating m_licence, so State keeps treating
                                // the licence as missing.
                                return;
                            }
                        }
                    }
                    else
                    {
                        if (m_extensionState == esriExtensionState.esriESDisabled)
                        {
                            pCAMenuBar.Delete();
                            pMainMenu.Refresh();
                        }
                    }
                   
                    // The licence is created only after the menu pass succeeds, and again on every
                    // call; the State setter relies on it being in place before menus are added.
                    m_licence = new CALicence();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(_resourceManager.GetResource(c_resources, "ErrorAddMenu") + ' ' + ex.ToString(), _resourceManager.GetResource(c_resources, "ShortTitle"));
                    return;
                }
            }
            finally
            {
                pMenuBarUID = null;
                pCAMenuBarUID = null;
                pCAMenuBar = null;
                pMainMenu = null;
                pMain = null;
            }
                
        }
        
        private void RemoveCAMenu()
        {
            UID pMenuBarUID, pCAMenuBarUID;
            ICommandItem pCAMenuBar = null;
            ICommandItem pMainMenu;
            ICommandBar pMain;
            try
            {
                try
                {
                    pMenuBarUID = new UIDClass();
                    pMenuBarUID.Value = "esriArcMapUI.MxMenuBar";
                    pCAMenuBarUID = new UIDClass();
                    pCAMenuBarUID.Value = "ZALLETIA.CrimeAnalyst.CAMenu";

                    pMainMenu = m_application.Document.CommandBars.Find(pMenuBarUID, false, true);
                    pMain = (ICommandBar)pMainMenu;
                    long i = pMain.Count;
                   
                    //Add or remove the menu item
                    pCAMenuBar = pMain.Find(pCAMenuBarUID, false);
                    if (pCAMenuBar != null)
                    {
                        pCAMenuBar.Delete();
                        pMainMenu.Refresh();
                    }

                }
                catch (Exception ex)
                {
                    MessageBox.Show(_resourceManager.GetResource(c_resources, "ErrorRemoveMenu") + ' ' + ex.ToString(), _resourceManager.GetResource(c_resources, "ShortTitle"));
                    return;
                }
            }
            finally
            {
                pMenuBarUID = null;
                pCAMenuBarUID = null;
                pCAMenuBar = null;
                pMainMenu = null;
                pMain = null;
            }
        }
        #endregion

        #region Properties
        public bool ToolsEnabled
        {
            get { return m_toolsEnabled; }
        }
        #endregion

        #region IPersist Members
        UID IPersistVariant.ID
        {
            get
            {
                UID pUID = new UID();
                // The persistence ID is the class GUID in braces, so renaming the GUID orphans
                // settings stored in existing map documents.
                pUID.Value = GetType().GUID.ToString("B");
                return pUID;
            }
        }

        void IPersistVariant.Load(IVariantStream Stream)
        {
            //restore the most recent temporal slider settings
            IDockableWindowManager pDockableWindowManager;
            UID pTemporalSliderUID;
            IDockableWindow pWindow;
           
            ucCATemporalSlider pTSForm;
            IPropertySet pPropertySet;

            //Load the saved temporal slider settings
            pTemporalSliderUID = new UID();
            pTemporalSliderUID.Value = "{D486FDA5-1661-4438-921D-E5B7AB550186}";
            pDockableWindowManager = (IDockableWindowManager)m_application;
            pWindow = pDockableWindowManager.GetDockableWindow(pTemporalSliderUID);
            // Throws if the temporal slider window is not registered; Load has no guard for that.
            pTSForm = (ucCATemporalSlider)pWindow.UserData;

            // Reads the single property set written by Save; the reads must stay in the same order
            // as the writes.
            pPropertySet = (IPropertySet)Stream.Read();
            System.Runtime.InteropServices.Marshal.ReleaseComObject(Stream);
           
            // With no stored settings the slider keeps its current defaults.
            if (pPropertySet != null)
                pTSForm.TSDefaults = new TemporalSliderDefaults(pPropertySet);
        }

        void IPersistVariant.Save(IVariantStream Stream)
        {
            //Save the temporal slider settings
            IDockableWindowManager pDockableWindowManager;
            UID pTemporalSliderUID;
            IDockableWindow pWindow;
            ucCATemporalSlider pTSForm;
            pTemporalSliderUID = new UIDClass();
            pTemporalSliderUID.Value = "{D486FDA5-1661-4438-921D-E5B7AB550186}";
            pDockableWindowManager = (IDockableWindowManager)m_application;
            pWindow = pDockableWindowManager.GetDockableWindow(pTemporalSliderUID);
            pTSForm = (ucCATemporalSlider)pWindow.UserData;
           
            // Writes exactly one property set; Load reads it back in the same order.
            Stream.Write(pTSForm.TSDefaults.GetPropertySet());
            System.Runtime.InteropServices.Marshal.ReleaseComObject(Stream);
        }
        #endregion
    }

    ///  <summary>
    ///  Required GUID for classes with ComClassAttribute. DO NOT MODIFY the contents
    ///  within the o the class ID.
    ///  </summary>
    [ClassInterface(ClassInterfaceType.None), ProgId("ZALLETIA.CrimeAnalyst.CALabelMenu"), Guid("7ebea178-3d1a-4010-93ec-58da46851791")]
    public class CALabelMenu : IMenuDef
    {

        #region Component Category Registration [Do Not Remove]
        [ComRegisterFunction()]
        [ComVisible(false)]
        private static void Reg(string regKey)
        {
            //Register and unregister the menu so that it appears as a menu item below the view menu.  
            //This means that it takes the functionality from MxCommandBars and not MxCommands (which puts it at the bottom of the main application window)
            MxCommandBars.Register(regKey);
        }

        [ComUnregisterFunction()]
        [ComVisible(false)]
        private static void Unreg(string regKey)
        {
            //Register and unregister the menu so that it appears as a menu item below the view menu.  
            //This means that it takes the functionality from MxCommandBars and not MxCommands (which puts it at the bottom of the main application window)
            MxCommandBars.Unregister(regKey);
        }
        #endregion

        #region class constructor
        public CALabelMenu()
        {
        }
        private CAResourceManager _resourceManager = CAResourceManager.Instance;
        #endregion
        #region IMenuDef Implementations
        /// <summary>
        /// Positions from 0 to 3 must match ItemCount; any other pos leaves itemDef unset.
        /// </summary>
        public void GetItemInfo(int pos, IItemDef itemDef)
        {
            switch (pos)
            {
                case 0:
                    itemDef.Group = false;
                    itemDef.ID = "{4cb1dc81-47f5-4ca3-8993-6bc302a60b9c}";
                    break;
                case 1:
                    itemDef.Group = false;
                    itemDef.ID = "{f406bf70-1cff-4ae4-9f1f-964940e083f2}"; //Label Features
                    break;
                case 2:
                    itemDef.Group = true;
                    itemDef.ID = "{f8ec245a-2c9b-4a67-a4c9-1ea796787ff2}"; //Enable Interactive Labelling
                    break;
                case 3:
                    itemDef.Group = true;
                    itemDef.ID = "{91f9c861-d096-4c00-97e1-60cc2fd18d36}"; //Options
                    break;
            }


        }

        public string Caption
        {
            get { return _resourceManager.GetResource("CrimeAnalyst", "LabelMenuCaption"); }
        }

        public string Name
        {
            get { return _resourceManager.GetResource("CrimeAnalyst", "LabelMenuName"); }
        }

        public int ItemCount
        {
            // Must equal the number of cases in GetItemInfo.
            get { return 4; }
        }

        #endregion
    }

    /// <summary>
    /// This menu draws up the crime analyst menu items in ArcGIS
    /// </summary>
    /// 

    ///  <summary>
    ///  Required GUID for classes with ComClassAttribute. DO NOT MODIFY the contents
    ///  within the o the class ID.
    ///  </summary>
    [Guid("39ac7247-5ec3-4808-8df1-6a112c81b48d")]
    [ProgId("ZALLETIA.CrimeAnalyst.CAMenu")]
    [ClassInterface(ClassInterfaceType.None)]
    public class CAMenu : IMenuDef, IRootLevelMenu
    {
        #region Component Category Registration [Do Not Remove]
        [ComRegisterFunction()]
        [ComVisible(false)]
        private static void Reg(string regKey)
        {
            //Register and unregister the menu so that it appears as a menu item below the view menu.  
            //This means that it takes the functionality from MxCommandBars and not MxCommands (which puts it at the bottom of the main application window)
            MxCommandBars.Register(regKey);
        }

        [ComUnregisterFunction()]
        [ComVisible(false)]
        private static void Unreg(string regKey)
        {
            //Register and unregister the menu so that it appears as a menu item below the view menu.  
            //This means that it takes the functionality from MxCommandBars and not MxCommands (which puts it at the bottom of the main application window)
            MxCommandBars.Unregister(regKey);
        }
        #endregion
      
        public CAMenu()
        {
        }
        private CAResourceManager _resourceManager = CAResourceManager.Instance;
        #region IMenuDef Implementations
        /// <summary>
        /// Menu Caption
        /// </summary>
        public string Caption
        {
            get { return _resourceManager.GetResource("CrimeAnalyst", "MenuCaption"); }
        }

        /// <summary>
        /// Menu Name
        /// </summary>
        public string Name
        {
            get { return _resourceManager.GetResource("CrimeAnalyst", "MenuName"); }
        }
        
        /// <summary>
        /// Get string ID values for all commands on this root level menu
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="itemDef"></param>
        public void GetItemInfo(int pos, IItemDef itemDef)
        {
            // Group true starts a new separator group before that item; the order of the cases is
            // the order shown in the menu.
            switch (pos)
            {
                case 0:
                    itemDef.Group = false;
                    // This ID is the CALabelMenu class GUID, so the labelling menu is nested here
                    // as a submenu.
                    itemDef.ID = "{7ebea178-3d1a-4010-93ec-58da46851791}"; //Label Features
                    break;
                case 1:
                    itemDef.Group = true;
                    itemDef.ID = "{C4A65549-DDF4-4b68-B11B-371A638D2D04}"; //Data Manager
                    break;
                case 2:
                    itemDef.Group = false;
                    itemDef.ID = "{55425B75-2CE4-4909-B40A-CFE50FAD1896}"; //Zoom by ID
                    break;
                case 3:
                    itemDef.Group = true;
                    itemDef.ID = "{8fbb5b12-5e68-4a5f-aba7-5bdb6ea8ff76}"; //Data Manager
                    break;
                case 4:
                    itemDef.Group = false;
                    itemDef.ID = "{9394cc9f-8ce4-4977-8da9-934b670f90e3}"; //Create Query...
                    break;
                case 5:
                    itemDef.Group = false;
                    itemDef.ID = "{3bfe2dc3-fcec-4bdb-8799-338924fe61b7}"; //Run Saved Queries...
                    break;
                case 6:
                    itemDef.Group = true;
                    itemDef.ID = "{c3ed82ed-07d0-424d-8dd9-e42401ee020b}"; //Mapping and Analysis ...
                    break;
                case 7:
                    itemDef.Group = false;
                    itemDef.ID = "{7c2807fd-7d8d-4fe7-8f9e-e7fd16f5a778}"; //Create Point File From Simple Search Query...
                    break;
                case 8:
                    itemDef.Group = false;
                    itemDef.ID = "{EBD49657-9124-11D2-A086-0000F8775BF9}";  //Toggle Temporal Slider...
                    break;
                 case 9:
                    itemDef.Group = true;
                    itemDef.ID = "{7bbffb00-eff0-47a4-b0b7-8597dd76e712}"; //Map Startup ...
                    break;
                case 10:
                    itemDef.Group = false;
                    itemDef.ID = "{aa7a0327-3aac-4032-bd74-0a4ac5971116}"; //Create a New Map ...
                    break;
                case 11:
                    itemDef.Group = true;
                    itemDef.ID = "{00b64988-855d-4f02-b064-2c98132ab47a}"; //Generate Symbology
                    break;
                case 12:
                    itemDef.Group = false;
                    itemDef.ID = "{ebcc6307-d5fc-4e5b-b813-5cbe345f35e9}"; //Generate Hot Spot Maps
                    break;
                case 13:
                    itemDef.Group = true;
                    itemDef.ID = "{4869c7db-37bf-4da3-99ac-66803bc5c7c0}";
                    break;
                case 14:
                    itemDef.Group = true;
                    itemDef.ID = "{08bf6250-ad6d-444b-9284-64dc0b4df32e}";
                    break;
                case 15:
                    itemDef.Group = false;
                    itemDef.ID = "{2B7FAB26-8FF5-492a-9CA8-464519370E5F}";
                    break;
            }

        }

        public int ItemCount
        {
            // Must equal the number of cases in GetItemInfo, positions 0 to 15.
            get { return 16; }
        }
        #endregion
    }


}
