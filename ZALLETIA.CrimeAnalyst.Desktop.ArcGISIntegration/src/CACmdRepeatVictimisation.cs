/*
 * Adds an ArcMap command that checks for duplicate layer names and then opens the repeat
 * victimisation form modally. The settings the form reports on close are passed back into the next
 * form. OnCreate stores the application, which both Enabled and OnClick depend on, so the host
 * must call it first. Enabled requires the extension found by its class ID to be a CAExtension
 * that is enabled and has ToolsEnabled set. Only the icon comes from the Repeat resource table;
 * all texts use Repeat_ keys in the CrimeAnalyst table.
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
    /// COM class ID the host uses to create and register this command.
    /// </summary>
    [Guid("7bbffb00-eff0-47a4-b0b7-8597dd76e712")]
    [ClassInterface(ClassInterfaceType.None)]
    public class CACmdRepeatVictimisation : ICommand
    {
        /// <summary>
        /// Resource table used only for the icon; texts come from the CrimeAnalyst table.
        /// </summary>
        private const string c_resources = "Repeat";
        IApplication m_app = null;
        /// <summary>
        /// Last Defaults returned by the form, handed to the next one so a user's choices persist
        /// across clicks on this command object.
        /// </summary>
        private RepeatDefaults m_defaults;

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

        public CACmdRepeatVictimisation()
        {
        }

        ~CACmdRepeatVictimisation()
        {
            m_app = null;
        }

        public string Caption
        {
            get
            {
                return (string)_resourceManager.GetResource("CrimeAnalyst", "Repeat_Caption");
            }
        }

        public int Bitmap
        {
            get
            {
                // The image stored under Function in the Repeat table is passed through
                // CAUtility.ConvertBitmapToInt to give the int this property returns.
                return CAUtility.ConvertBitmapToInt((System.Drawing.Bitmap)_resourceManager.GetResource(c_resources, "Function"));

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
        /// <summary>
        /// A released COM wrapper gives false with no message. Other exceptions, including a null
        /// m_app or a found extension that is not a CAExtension, show an error box and still give
        /// false, since retVal is only set true on the success branch.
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
                // If the Helpfile resource is a rooted path, Path.Combine returns it as is and the
                // install path is ignored.
                string helpFile = System.IO.Path.Combine(helpPath, (string)_resourceManager.GetResource("CrimeAnalyst", "Helpfile"));
                return helpFile;
            }
        }

        public string Message
        {
            get
            {
                return (string)_resourceManager.GetResource("CrimeAnalyst", "Repeat_Message");
            }
        }
        public int HelpContextID
        {
            get { return 2054; }
        }
        public string Tooltip
        {
            get
            {
                return (string)_resourceManager.GetResource("CrimeAnalyst", "Repeat_Tooltip");
            }
        }
        public string Name
        {
            get
            {
                return (string)_resourceManager.GetResource("CrimeAnalyst", "Repeat_Name");
            }
        }
        /// <summary>
        /// The duplicate-name check runs before the form exists, and ShowDialog blocks until it
        /// closes. Defaults must be read before Dispose so the next click starts from this run's
        /// settings.
        /// </summary>
        public void OnClick()
        {
            CAUtility.CheckForDuplicateLayerNames(
                ref m_app);

            frmCARepeatVictimisation form = new frmCARepeatVictimisation(m_app, m_defaults);
            form.ShowDialog();
            m_defaults = form.Defaults;
            form.Dispose();
        }

        /// <summary>
        /// A hard cast: a hook that is not an IApplication throws here rather than leaving m_app
        /// null.
        /// </summary>
        public void OnCreate(object hook)
        {
            m_app = (IApplication)hook;
        }

    }

}
