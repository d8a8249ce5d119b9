/*
 * Adds an ArcMap command that shows or hides a dockable query window and appears pressed while
 * that window is visible. OnCreate looks the window up once by its UID through the application's
 * dockable window manager, and only when the hook is an ArcMap application. OnClick and Checked
 * then work on that stored window. Each click flips the window's visibility and sets its width to
 * 250. Enabled is true only when the extension found by its class ID is an enabled CAExtension
 * with ToolsEnabled set.
 */
using System;
using System.Windows.Forms;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.esriSystem;
using System.Runtime.InteropServices;
using ZALLETIA.CrimeAnalyst.Core;

namespace ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration.QueryManager
{
    [Guid("08bf6250-ad6d-444b-9284-64dc0b4df32e")]
    [ClassInterface(ClassInterfaceType.None)]
    public class CACmdToggleQuery : ICommand
    {
        /// <summary>
        /// Resource table used only for the icon; texts come from ToggleQuery_ keys in the
        /// CrimeAnalyst table.
        /// </summary>
        private const string c_resources = "Queries";
        IApplication m_app = null;
        /// <summary>
        /// Set by OnCreate and read by OnClick and Checked; stays null when the hook is not an
        /// IMxApplication.
        /// </summary>
        IDockableWindow m_dockWin = null;

        #region COM Registration Function(s)
        [ComRegisterFunction()]
        static void Reg(string regKey)
        {
            MxCommands.Register(regKey);
        }

        [ComUnregisterFunction()]
        static void Unreg(string regKey)
        {
            MxCommands.Unregister(regKey);
        }
        #endregion

        private CAResourceManager _resourceManager = CAResourceManager.Instance;

        public CACmdToggleQuery()
        {
        }

        ~CACmdToggleQuery()
        {
            
            m_dockWin = null;
            m_app = null;

        }

        public void OnClick()
        {
            try
            {
               
                // Passing the negation of the current state toggles it: a visible window is hidden
                // and a hidden one is shown.
                m_dockWin.Show(!m_dockWin.IsVisible());
                // The width of 250 is applied through IWindowPosition on every click, whether the
                // window was just shown or just hidden.
                ESRI.ArcGIS.Framework.IWindowPosition pos = (ESRI.ArcGIS.Framework.IWindowPosition)m_dockWin;
                pos.Width = 250;
                
            }
            catch (Exception ex)
            {
                // Errors, including a null window when OnCreate found none, are shown in a message
                // box rather than passed to the host.
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage")
                    + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle")
                    + ".\n" + ex.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }

        public string Message
        {
            get
            {
                return (string)_resourceManager.GetResource("CrimeAnalyst", "ToggleQuery_Message");
            }
        }

        public int Bitmap
        {
            get
            {
                return CAUtility.ConvertBitmapToInt((System.Drawing.Bitmap)_resourceManager.GetResource(c_resources, "Function"));
            }
        }
        public void OnCreate(object hook)
        {
            try
            {
                // Only an ArcMap application is accepted; for any other hook, m_app and m_dockWin
                // are left null.
                if (hook is IMxApplication)
                {
                    m_app = hook as IApplication;

                    // The application object is cast to IDockableWindowManager; if it does not
                    // implement that interface, the cast throws into the catch below.
                    IDockableWindowManager win = (IDockableWindowManager)m_app;

                    UID id = new UIDClass();
                    id.Value = "{117a4fbd-47de-40c1-8b66-d3da38967299}";
                    // Fetched once here and kept, so every later click toggles the same window.
                    m_dockWin = win.GetDockableWindow(id);

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage")
                    + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle")
                    + ".\n" + ex.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }

        public string Caption
        {
            get
            {
                return (string)_resourceManager.GetResource("CrimeAnalyst", "ToggleQuery_Caption");
            }
        }

        public string Tooltip
        {
            get
            {
                return (string)_resourceManager.GetResource("CrimeAnalyst", "ToggleQuery_Tooltip");
            }
        }

        public int HelpContextID
        {
            get { return 2059; }
        }

        public string Name
        {
            get
            {
                return (string)_resourceManager.GetResource("CrimeAnalyst", "ToggleQuery_Name");
            }
        }

        /// <summary>
        /// Reports the dockable window's current visibility, so the button shows as pressed exactly
        /// while the window is open.
        /// </summary>
        public bool Checked
        {
            get 
            {
                return m_dockWin.IsVisible();
            }

        }

        /// <summary>
        /// A released COM wrapper gives false silently. Other errors, including a null m_app left
        /// by a non-ArcMap hook, show a message and also give false.
        /// </summary>
        public bool Enabled
        {
            get
            {
                CAExtension extension = null;
                bool retVal = false;
                try
                {
                    
                    UID id = new UIDClass();
                    id.Value = "{e40b6cd1-e7d0-442a-bb4c-d481914401c9}";
                    extension = (CAExtension)m_app.FindExtensionByCLSID(id);
                    if (extension == null)
                    {
                        retVal = false;
                    }
                    else if ((extension.State == esriExtensionState.esriESEnabled)
                        && extension.ToolsEnabled)

                    {
                        retVal = true;
                    }
                    else
                    {
                        retVal = false;
                    }
                }
                catch (System.Runtime.InteropServices.InvalidComObjectException)
                {
                    
                    return false;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage")
                        + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle")
                        + ".\n" + ex.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                }
                finally
                {
                    extension = null;
                }
                return retVal;
            }

        }
        public string HelpFile
        {
            get
            {
                string installPath = CAUtility.GetInstallPath();
                string helpPath = System.IO.Path.Combine(installPath, "Help");
                // Gives installPath\Help\<Helpfile resource>; a rooted resource value replaces the
                // whole path.
                string helpFile = System.IO.Path.Combine(helpPath, (string)_resourceManager.GetResource("CrimeAnalyst", "Helpfile"));
                return helpFile;
            }
        }

        public string Category
        {
            get
            {
                return (string)_resourceManager.GetResource("CrimeAnalyst", "Ext_Category");
            }
        }

    }

}
