/*
 * Adds an ArcMap command that checks the map for duplicate layer names and then opens the journey
 * form as a modal dialog. The form's last Defaults are carried into the next opening. The host
 * calls OnCreate with the application, reads Enabled, and calls OnClick, so OnCreate must run
 * first because both Enabled and OnClick use the stored application. Enabled is true only when the
 * extension found by its class ID is a CAExtension that is enabled and has ToolsEnabled set. The
 * icon comes from the Journey resource table and all texts from the shared CrimeAnalyst table.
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
    /// <summary>
    /// The fixed GUID is the COM class ID under which the host creates and registers this command.
    /// </summary>
    [Guid("c3ed82ed-07d0-424d-8dd9-e42401ee020b")]
    [ClassInterface(ClassInterfaceType.None)]
    public class CACmdJourneyCrime : ICommand
    {
        /// <summary>
        /// Resource table used only for the icon; captions and messages are read from the
        /// CrimeAnalyst table under Journey_ keys.
        /// </summary>
        private const string c_resources = "Journey";
        IApplication m_app = null;
        /// <summary>
        /// Settings reported by the form when it last closed, passed to the next form so that
        /// choices survive between clicks for the life of this object.
        /// </summary>
        private JourneyDefaults m_defaults;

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

        public CACmdJourneyCrime()
        {
        }

        ~CACmdJourneyCrime()
        {
            m_app = null;
        }
        public void OnCreate(object hook)
        {
            m_app = (IApplication)hook;
        }

        /// <summary>
        /// The duplicate-name check runs before the form is built, and ShowDialog blocks until the
        /// user closes it. Defaults is read after the dialog closes and before Dispose, so the next
        /// click starts from this run's settings.
        /// </summary>
        public void OnClick()
        {
            CAUtility.CheckForDuplicateLayerNames(
                ref m_app);

            frmCAJourneyCrime form = new frmCAJourneyCrime(m_app, m_defaults);
            form.ShowDialog();
            m_defaults = form.Defaults;
            form.Dispose();
        }

        /// <summary>
        /// A released COM wrapper gives false with no message. Any other failure, such as OnCreate
        /// not having run or a found extension that is not a CAExtension, shows an error box and
        /// also gives false, because retVal is only set true after the last check passes.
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
                return (string)_resourceManager.GetResource("CrimeAnalyst", "Journey_Caption");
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
            get { return 2053; }
        }
        /// <summary>
        /// Builds installPath\Help\&lt;Helpfile resource&gt;; if the resource value is a rooted
        /// path, Path.Combine returns it unchanged and the install path is dropped.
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
        public string Message
        {
            get
            {
                return (string)_resourceManager.GetResource("CrimeAnalyst", "Journey_Message");
            }
        }
        public string Name
        {
            get
            {
                return (string)_resourceManager.GetResource("CrimeAnalyst", "Journey_Name");
            }
        }
        public string Tooltip
        {
            get
            {
                return (string)_resourceManager.GetResource("CrimeAnalyst", "Journey_Tooltip");
            }
        }
    }

}
