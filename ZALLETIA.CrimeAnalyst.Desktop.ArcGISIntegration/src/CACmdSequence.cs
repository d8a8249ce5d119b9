/*
 * Adds an ArcMap command that opens the sequence form as a modal dialog, passing the application
 * by reference along with the settings kept from the previous run. The click does not run the
 * duplicate layer name check first. The message, caption, tooltip and icon come from the Sequence
 * resource table, while Name is read from the CrimeAnalyst table under the plain Name key. Enabled
 * requires the extension found by its class ID to be an enabled CAExtension with ToolsEnabled set.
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
    /// COM class ID under which the host creates and registers this command.
    /// </summary>
    [Guid("7c2807fd-7d8d-4fe7-8f9e-e7fd16f5a778")]
    [ClassInterface(ClassInterfaceType.None)]
    public class CACmdSequence : ICommand
    {
        /// <summary>
        /// Resource table for this command's icon, message, caption and tooltip, but not its Name.
        /// </summary>
        private const string c_resources = "Sequence";
        IApplication m_app = null;
        /// <summary>
        /// Defaults the form reported when last closed, passed into the next form so settings
        /// persist between clicks on this object.
        /// </summary>
        private SequenceDefaults m_defaults;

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

        public CACmdSequence()
        {
          
        }

        ~CACmdSequence()
        {
            m_app = null;
        }

        /// <summary>
        /// m_app is passed by ref, so the form's constructor can replace the application reference
        /// held here. Defaults is read after the dialog closes and before Dispose.
        /// </summary>
        public void OnClick()
        {
            frmCASequence form = new frmCASequence(ref m_app, m_defaults);
            form.ShowDialog();
            m_defaults = form.Defaults;
            form.Dispose();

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
        /// Must run before OnClick and Enabled, which both use m_app; the hard cast throws for a
        /// hook that is not an IApplication.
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
            get { return 2061; }
        }

        public string Name
        {
            get
            {
                return (string)_resourceManager.GetResource("CrimeAnalyst", "Name");
            }
        }

        public bool Checked
        {
            get { return false; }
        }

        /// <summary>
        /// A released COM wrapper gives false with no message. Any other exception shows an error
        /// box and still gives false, since retVal is only set true on the success branch.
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
                // The help file path is installPath\Help\<Helpfile resource>; a rooted resource
                // value makes Path.Combine ignore the folder part.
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
