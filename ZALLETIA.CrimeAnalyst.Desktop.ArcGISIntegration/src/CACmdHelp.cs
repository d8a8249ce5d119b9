/*
 * Opens the product help from the host window and exposes the usual command properties for it.
 * OnCreate stores the application, and OnClick uses its window handle. Unlike the other commands
 * here, the resource-backed properties have no try/catch, so a failed lookup or cast goes straight
 * to the caller. Enabled also uses a looser rule: it needs only that the extension is not
 * disabled.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.IO;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.esriSystem;
using ZALLETIA.CrimeAnalyst.Core;

namespace ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration
{
    /// <summary>
    /// With no ProgId attribute, COM interop uses the full type name as the ProgId.
    /// </summary>
    [Guid("f8ec245a-2c9b-4a67-a4c9-1ea796787ff2")]
	[ClassInterface(ClassInterfaceType.None)]
	public class CACmdHelp : ESRI.ArcGIS.SystemUI.ICommand
	{
		#region Class Fields

		private IApplication m_app;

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

		public CACmdHelp()
		{
		}

		~CACmdHelp()
		{
            m_app = null;
        }

		#endregion

		#region Public Methods

		public void OnClick()
		{
            // The host window handle makes that window the owner of the help. Calling this before
            // OnCreate throws a NullReferenceException, which is not caught here.
            CAUtility.ShowHelp(m_app.hWnd);
		}

		#endregion

		#region ICommand Members

        CAResourceManager _resourceManager = CAResourceManager.Instance; 

		public string Message
		{
			get
			{
                return (string)_resourceManager.GetResource("CrimeAnalyst", "Help_Message"); 
			}
		}

		public int Bitmap
		{
			get
			{
                // The bitmap comes from the HelpIcon key rather than a Help_ key, and the Bitmap
                // cast throws if the resource holds something else.
                return CAUtility.ConvertBitmapToInt((Bitmap)_resourceManager.GetResource("CrimeAnalyst", "HelpIcon"));
			}
		}

		public void OnCreate(object hook)
		{
			m_app = (IApplication)hook;
		}

		public string Caption
		{
			get
			{
                return (string)_resourceManager.GetResource("CrimeAnalyst", "Help_Caption"); 
			}
		}

		public string Tooltip
		{
			get
			{
                return (string)_resourceManager.GetResource("CrimeAnalyst", "Help_Tooltip"); 
			}
		}

		public int HelpContextID
		{
			get
			{
				//return zero if you have no context sensitive help. Otherwise return a valid context ID
                return 0;
			}
		}

		public string Name
		{
			get
			{
                return (string)_resourceManager.GetResource("CrimeAnalyst", "Help_Name"); 
			}
		}

		public bool Checked
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// The extension is cast to IExtensionConfig instead of CAExtension, so only State is
		/// checked and ToolsEnabled is ignored. Any state other than esriESDisabled enables the
		/// command; for example, esriESUnavailable gives true. Help therefore stays available while
		/// the analysis tools are switched off.
		/// </summary>
		public bool Enabled
		{
			get
            {
                IExtensionConfig extension = null;
				try 
				{
					UID uid = new UIDClass();
					uid.Value = "{e40b6cd1-e7d0-442a-bb4c-d481914401c9}";

					//Attempt to retrieve the specified extension from the hook's collection
					extension = (IExtensionConfig)m_app.FindExtensionByCLSID (uid);

					if (extension == null)
                    {
                        return false;
                    }
                    else if(extension.State != esriExtensionState.esriESDisabled)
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
                    // A null m_app ends up here as well, and the getter then returns false.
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

		/// <summary>
		/// The path is built the same way as in the other commands, but with no catch, so a failure
		/// in GetInstallPath or the resource lookup propagates.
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

		public string Category
		{
			get
			{
                return (string) _resourceManager.GetResource("CrimeAnalyst", "Ext_Category"); 
			}
		}
		#endregion
	}
}
