/*
 * Adds an ArcMap command that checks the map for duplicate layer names and then opens the raster
 * calculator form as a modal dialog. Each successful click builds a new form from the stored
 * application and waits for it to close. The form is then closed, disposed and forgotten, so
 * nothing carries over between runs. Enabled is true only when the extension found by its class ID
 * is a CAExtension in the enabled state with ToolsEnabled set. The icon, caption, message, tooltip
 * and name come from the RasterCalculator resource table; the category and help file name come
 * from the shared CrimeAnalyst table.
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
    [Guid("3bfe2dc3-fcec-4bdb-8799-338924fe61b7")]
    [ClassInterface(ClassInterfaceType.None)]
    public class CACmdRasterCalc : ICommand
    {
        /// <summary>
        /// Resource table for this command's icon, caption, message, tooltip and name.
        /// </summary>
        private const string c_resources = "RasterCalculator";
        IApplication m_app = null;
        /// <summary>
        /// Holds the form only while OnClick runs; a click that ends without an exception leaves it
        /// null again.
        /// </summary>
        private frmCARasterCalculator m_frm;

        #region COM Registration Function(s)
        /// <summary>
        /// Run at COM registration: MxCommands.Register adds the class to the ArcMap commands
        /// component category so it can be placed on toolbars, and Unreg removes it again.
        /// </summary>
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

        public CACmdRasterCalc()
        {
        }

        ~CACmdRasterCalc()
        {
            m_app = null;
        }
        /// <summary>
        /// ShowDialog blocks until the user closes the form. Close, Dispose and the reset to null
        /// follow, so the next click takes the m_frm == null branch and builds a fresh form.
        /// </summary>
        public void OnClick()
        {
            try
            {
                if (m_frm == null)
                {
                    CAUtility.CheckForDuplicateLayerNames(
                        ref m_app);
                    m_frm = new frmCARasterCalculator(m_app);

                    m_frm.ShowDialog();

                }
                else
                {
                    if (!m_frm.Visible)
                    {
                        m_frm.Visible = true;
                    }
                }

                m_frm.Close();

                m_frm.Dispose();
                m_frm = null;
            }
            catch (Exception ex)
            {
                // Errors from the check, the form or its disposal are shown with the full
                // exception text; if one is thrown before the reset, m_frm still refers to the
                // earlier form.
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage")
                    + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle")
                    + ".\n" + ex.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }

        }
        public string Message
        {
            get
            {
                return (string)_resourceManager.GetResource(c_resources, "Message");
            }
        }

        public int Bitmap
        {
            get
            {
                return CAUtility.ConvertBitmapToInt((System.Drawing.Bitmap)_resourceManager.GetResource(c_resources, "Function"));
            }
        }

        /// <summary>
        /// Must run before OnClick or Enabled, since both read m_app; the hard cast throws if the
        /// hook is not an IApplication.
        /// </summary>
        public void OnCreate(object hook)
        {
            m_app = (IApplication)hook;
            
        }

        public string Caption
        {
            get
            {
                return (string)_resourceManager.GetResource(c_resources, "Caption");
            }
        }

        public string Tooltip
        {
            get
            {
                return (string)_resourceManager.GetResource(c_resources, "Tooltip");
            }
        }

        public int HelpContextID
        {
            get { return 2063; }
        }

        public string Name
        {
            get
            {
                return (string)_resourceManager.GetResource(c_resources, "Name");
            }
        }

        public bool Checked
        {
            get { return false; }
        }

        /// <summary>
        /// The host reads this to decide whether the button can be used. A released COM wrapper
        /// gives false silently; any other error shows a message and also gives false, because
        /// retVal has not yet been set true.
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
        /// <summary>
        /// Resolves to installPath\Help\&lt;Helpfile resource&gt;, the same help file each command
        /// here points at.
        /// </summary>
        public string HelpFile
        {
            get
            {
                string installPath = CAUtility.GetInstallPath();
                string helpPath = System.IO.Path.Combine(installPath, "Help");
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
