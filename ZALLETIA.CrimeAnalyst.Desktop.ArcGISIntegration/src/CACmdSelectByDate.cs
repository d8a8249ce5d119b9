/*
 * Adds an ArcMap command that opens the date selection form as a modeless window, so the user can
 * keep working in the map while it is open. The first click checks for duplicate layer names and
 * creates the form. Later clicks reuse the same form and make it visible again if it is hidden,
 * and every click that does not throw brings it to the front. The form is kept for the life of
 * this command object and disposed in its finalizer. Enabled is true only when the extension found
 * by its class ID is an enabled CAExtension with ToolsEnabled set.
 */
using System;
using System.Windows.Forms;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.esriSystem;

using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Desktop.UI;
using System.Runtime.InteropServices;

namespace ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration
{
    [Guid("00b64988-855d-4f02-b064-2c98132ab47a")]
    [ClassInterface(ClassInterfaceType.None)]
    public class CACmdSelectByDate : ICommand
    {
        /// <summary>
        /// Resource table used only for the icon; texts come from DateSelect_ keys in the
        /// CrimeAnalyst table.
        /// </summary>
        private const string c_resources = "SelectByDate";
        IApplication m_app = null;
        /// <summary>
        /// Created on the first click and kept, so later clicks reuse it instead of opening a
        /// second window.
        /// </summary>
        private frmCASelectDate m_frm;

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

        public CACmdSelectByDate()
        {
        }

        /// <summary>
        /// Releases the form that OnClick keeps alive across clicks; nothing else in this class
        /// disposes it.
        /// </summary>
        ~CACmdSelectByDate()
        {
            if (m_frm != null)
            {
                
                m_frm.Dispose();
            }
            
            m_app = null;
            m_frm = null;

        }
        public void OnCreate(object hook)
        {
            // m_app is read by Enabled and by the first OnClick, so this must be called before
            // either; a hook that is not an IApplication throws.
            m_app = (IApplication)hook;

        }

        public void OnClick()
        {
            try
            {
                
                // Duplicate layer names are checked only when the form is first created, not on
                // later clicks that reuse it.
                if (m_frm == null)
                {
                    CAUtility.CheckForDuplicateLayerNames(
                        ref m_app);
                    m_frm = new frmCASelectDate(m_app);

                    
                    
                    m_frm.Show();  //don't show as modal so that can click onto map
                }
                else
                {
                    if (!m_frm.Visible)
                    {
                        m_frm.Visible = true;
                        
                    }
                }
                // Runs after both branches, so a form that is already open behind other windows is
                // brought to the front and focused.
                m_frm.Activate();
            }
            catch (Exception ex)
            {
                // Any exception, including one caused by a null m_app, is shown with its full text
                // instead of reaching the host.
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage")
                    + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle")
                    + ".\n" + ex.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }


        }

        public int Bitmap
        {
            get
            {
                return CAUtility.ConvertBitmapToInt((System.Drawing.Bitmap)_resourceManager.GetResource(c_resources, "Function"));

            }
        }
        public string Caption
        {
            get
            {
                return (string)_resourceManager.GetResource("CrimeAnalyst", "DateSelect_Caption");
            }
        }
        public string Category
        {
            get
            {
                return (string)_resourceManager.GetResource("CrimeAnalyst", "Ext_Category");
            }
        }
        public bool Checked
        {
            get { return false; }
        }
        public int HelpContextID
        {
            get { return 2056; }
        }
        public string HelpFile
        {
            get
            {
                string installPath = CAUtility.GetInstallPath();
                string helpPath = System.IO.Path.Combine(installPath, "Help");
                // Combines installPath\Help with the Helpfile resource; a rooted resource value
                // replaces the whole path.
                string helpFile = System.IO.Path.Combine(helpPath, (string)_resourceManager.GetResource("CrimeAnalyst", "Helpfile"));
                return helpFile;
            }
        }
        public string Message
        {
            get
            {
                return (string)_resourceManager.GetResource("CrimeAnalyst", "DateSelect_Message");
            }
        }
        public string Name
        {
            get
            {
                return (string)_resourceManager.GetResource("CrimeAnalyst", "DateSelect_Name");
            }
        }
        public string Tooltip
        {
            get
            {
                return (string)_resourceManager.GetResource("CrimeAnalyst", "DateSelect_Tooltip");
            }
        }

        /// <summary>
        /// A released COM wrapper gives false silently. Any other error shows a message and also
        /// gives false, because retVal is set true only after the state and ToolsEnabled checks
        /// pass.
        /// </summary>
        public bool Enabled
        {
            get
            {
                CAExtension extension=null;
                bool retVal = false;
                
                try
                {
                    
                    UID id = new UIDClass();
                    id.Value="{e40b6cd1-e7d0-442a-bb4c-d481914401c9}";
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
    }

}
