/*
 * Opens the hotspot dialog, but only after a chain of checks passes: unique layer names, the map's
 * spatial reference, loadable application settings, and a default raster folder that is set and
 * exists. A failing check returns before any form is created. m_defaults carries the dialog's
 * settings between clicks, as in the other dialog commands. OnClick has no try/catch, so
 * exceptions reach the host. Enabled follows the shared extension rule.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.esriSystem;
using ZALLETIA.CrimeAnalyst.Desktop.UI;
using ZALLETIA.CrimeAnalyst.Core;

namespace ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration.Hotspot
{
    [Guid("8fbb5b12-5e68-4a5f-aba7-5bdb6ea8ff76")]
	[ClassInterface(ClassInterfaceType.None)]
	public class CACmdHotspot : ICommand
	{
		#region Constants

		/// <summary>
		/// Resource set for the bitmap and for the two raster-folder messages.
		/// </summary>
		private const string c_resources = "Hotspot";

		#endregion

		#region Class Fields

		//ArcGIS
		private IApplication m_app;

        //Globalisation & recent settings
        CAResourceManager _resourceManager = CAResourceManager.Instance;

        /// <summary>
        /// Given to each new dialog and replaced by the form's Defaults once it closes.
        /// </summary>
        private HotspotDefaults m_defaults;

		#endregion

		#region COM Registration Function(s)
		[ComRegisterFunction()]
		private static void Reg(string regKey)
		{
			MxCommands.Register(regKey);
		}

		[ComUnregisterFunction()]
		private static void Unreg(string regKey)
		{
			MxCommands.Unregister(regKey);
		}
		#endregion

		#region Constructor & Destructor

		public CACmdHotspot()
		{
		}

		~CACmdHotspot()
		{
			m_app = null;
		}

		#endregion

		#region Extension Disabled Code

		/// <summary>
		/// Enabled only when the extension is found, its State is esriESEnabled and ToolsEnabled is
		/// true. Any other result returns false.
		/// </summary>
		public bool Enabled
		{
			get
			{
				CAExtension extension = null;

				try 
				{
					UID uid = new UIDClass();
					uid.Value = "{e40b6cd1-e7d0-442a-bb4c-d481914401c9}";

					//Attempt to retrieve the specified extension from the hook's collection
					extension = (CAExtension)m_app.FindExtensionByCLSID (uid);

					if (extension == null)
                    {
                        return false;
                    }
                    else if (extension.State == esriExtensionState.esriESEnabled && extension.ToolsEnabled)
                    {
                        return true;
                    }
                    return false;
                }
				catch (System.Runtime.InteropServices.InvalidComObjectException)
				{
					return false;
				}
				catch (System.Exception ex)
				{
                    // A null m_app, before OnCreate runs, is reported here, and the getter then
                    // returns false.
                    System.Windows.Forms.MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                        (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
				}
				finally
				{
					extension = null;
				}
				return false;
			}
		}
		#endregion

		#region ICommand Members

		public void OnCreate(object hook)
		{
			m_app = (IApplication)hook;
		}

		public void OnClick()
		{

            // Runs before the spatial reference check and receives m_app by ref, so the call may
            // replace the stored reference.
            CAUtility.CheckForDuplicateLayerNames(ref m_app);
            // If the check fails, the method returns before settings are loaded or any form is
            // created.
            if (!CAUtility.CheckForMapSR(m_app))
            {
                return;
            }

			// A new settings object is loaded on every click, so changes to the stored settings
			// show up the next time the command runs.
			CAApplicationSettings appSettings = new CAApplicationSettings();

			// If loading fails, this method returns without a message of its own.
			if (!appSettings.LoadAppSettings())
			{
				return;
			}

            // This runs before Directory.Exists, which also returns false for null or empty paths,
            // so an unset folder gets its own EmptyRasterDir message.
            if(string.IsNullOrEmpty(appSettings.DefaultRasterLocation))
            {
                MessageBox.Show((string)_resourceManager.GetResource(c_resources, "EmptyRasterDir"),
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                
                return;
            }

            // Directory.Exists also returns false when the path cannot be accessed, so the
            // DefaultRasterDirectory message covers that case as well.
            if(!Directory.Exists(appSettings.DefaultRasterLocation))
			{
                MessageBox.Show((string)_resourceManager.GetResource(c_resources, "DefaultRasterDirectory"),
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));

			    return;
			}

            frmCAHotspot frmCAHotspot = new frmCAHotspot (m_app, m_defaults);
            frmCAHotspot.ShowDialog();
            // Settings are kept however the dialog was closed, and they are read before Dispose.
            m_defaults = frmCAHotspot.Defaults;
			frmCAHotspot.Dispose();
			
			// This runs even after a cancelled dialog.
			m_app.RefreshWindow(); //Make sure all new data shows
        }

		public int Bitmap
		{
			get
			{
                // Of the commands shown, this is the only Bitmap call that passes the extra true
                // argument to ConvertBitmapToInt.
                return CAUtility.ConvertBitmapToInt((Bitmap)_resourceManager.GetResource(c_resources, "Function"), true);
			}
		}

		public string Caption
		{
			get
			{
                return (string)_resourceManager.GetResource("CrimeAnalyst", "Hotspot_Caption");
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
			get
			{
				return false;
			}
		}

		public int HelpContextID
		{
			get
			{
				//return zero if you have no context sensitive help. Otherwise return a valid context ID
                return 2052;
			}
		}

		/// <summary>
		/// The help path is built as install path, then Help, then the Helpfile resource value,
		/// with no catch, so any failure propagates.
		/// </summary>
		public string HelpFile
		{
			get
			{
				//Add in location of Crime Analyst Help file
                //Includes work-around for preserving 32-bit program files directory on a 64-bit OS.
                string installPath = CAUtility.GetInstallPath();
                string resDir = Path.Combine(installPath, "Help");
				string resFile = Path.Combine(resDir, (string)_resourceManager.GetResource("CrimeAnalyst", "Helpfile"));
				return resFile;
			}
		}

		public string Message
		{
			get
			{
                return (string)_resourceManager.GetResource("CrimeAnalyst", "Hotspot_Message"); 
			}
		}

		public string Name
		{
			get
			{
              return (string)_resourceManager.GetResource("CrimeAnalyst", "Hotspot_Name"); 
			}
		}

		public string Tooltip
		{
			get
			{
                return (string)_resourceManager.GetResource("CrimeAnalyst", "Hotspot_Tooltip"); 
			}
		}

		#endregion
	}
}
