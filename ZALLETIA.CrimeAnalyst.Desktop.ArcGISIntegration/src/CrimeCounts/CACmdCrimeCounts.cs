/*
 * Exposes an ArcMap command that opens the crime counts form modally and carries the user's
 * settings from one click to the next. Each click first runs the duplicate layer-name check with
 * the application object stored by OnCreate. It then builds a new form from the saved defaults
 * and, after the dialog closes, stores the form's Defaults for the next click. Enabled requires
 * the concrete extension to be enabled with ToolsEnabled set. The bitmap comes from the
 * "CrimeCounts" resource group, and all text comes from "CrimeAnalyst".
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.CartoUI;
using ESRI.ArcGIS.SystemUI;
using ZALLETIA.CrimeAnalyst.Desktop.UI.CrimeCounts;
using ZALLETIA.CrimeAnalyst.Core;

namespace ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration.CrimeCounts
{
	[Guid("4869c7db-37bf-4da3-99ac-66803bc5c7c0")]
	[ClassInterface(ClassInterfaceType.None)]
	public class CACmdCrimeCounts: ESRI.ArcGIS.SystemUI.ICommand
	{
		#region Constants
		/// <summary>
		/// The resource group read only by Bitmap.
		/// </summary>
		private const string c_resources = "CrimeCounts";
		#endregion
		#region Class Data
		/// <summary>
		/// Set by OnCreate and used by Enabled, the layer-name check and the form.
		/// </summary>
		private IApplication m_app = null;
		#endregion
		#region Nerdy Registration stuff.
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
		#region Constructor & Destructor
		public CACmdCrimeCounts()
		{
		}

		~CACmdCrimeCounts()
		{
			// The finalizer clears only the application reference; m_defaults is left as is.
			m_app = null;
		}
		#endregion
		/// <summary>
		/// Empty (all fields unset) on the first click. After that it holds whatever the last dialog returned in
		/// Defaults.
		/// </summary>
		private CrimeCountsDefaults m_defaults;
		public int Bitmap
		{
			get
			{
				return CAUtility.ConvertBitmapToInt((Bitmap)_resourceManager.GetResource(c_resources,"Function"));
			}
		}

		public string Caption
		{
			get
			{
				return (string)_resourceManager.GetResource("CrimeAnalyst","CrimeCounts_Caption");
			}
		}

		public string Category
		{
			get
			{
				return (string)_resourceManager.GetResource("CrimeAnalyst","Ext_Category");
			}
		}
		
		public bool Checked
		{
			get
			{
				return false;
			}
		}

		public bool Enabled
		{
			get
			{
				CAExtension pCAExtensionInstance = null;
				Boolean pEnabled = false;
				
				try
				{					
					/// Get the Extension
					// {e40b6cd1-e7d0-442a-bb4c-d481914401c9}CrimeAnalyst Extension
			
					UID pUID = new UIDClass();
					pUID.Value = "{e40b6cd1-e7d0-442a-bb4c-d481914401c9}";    
					//Cast to IExntensionConfig
					pCAExtensionInstance = (CAExtension)m_app.FindExtensionByCLSID(pUID);
					//Test whether the extension exists
					if (pCAExtensionInstance == null)
					{  
						pEnabled = false;
					}
					else
					{
						//Test whether the extension is enabled
						if (pCAExtensionInstance.State == esriExtensionState.esriESEnabled && 
							pCAExtensionInstance.ToolsEnabled )
						{  
							pEnabled = true;
						}
						else
						{  
							pEnabled = false;
						}
					}
				}
				catch(System.Runtime.InteropServices.InvalidComObjectException)
				{
					//pThe CrimeAnalyst extension is being uninstalled and was cached. Disable the menu entries.
					return false;
				}
				catch(Exception ex)
				{
					MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst","ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst","ShortTitle") + ".\n" + ex.ToString() ,(string)_resourceManager.GetResource("CrimeAnalyst","ShortTitle"));
				}
				finally
				{
					pCAExtensionInstance = null;
				}
			
				return pEnabled;
			}
		}

		public int HelpContextID
		{
			get
			{
				// The help topic number used with HelpFile.
				return 2058;
			}
		}

		public string HelpFile
		{
			get
			{
				string instPath = CrimeAnalyst.Core.CAUtility.GetInstallPath();
				string folderPath = System.IO.Path.Combine(instPath, "Help");
				string helpFile = System.IO.Path.Combine(folderPath, (string)_resourceManager.GetResource("CrimeAnalyst","Helpfile"));
				return helpFile;
			}
		}

		public string Message
		{
			get
			{
				return (string)_resourceManager.GetResource("CrimeAnalyst","CrimeCounts_Message");
			}
		}

		public string Name
		{
			get
			{
				return (string)_resourceManager.GetResource("CrimeAnalyst","CrimeCounts_Name");
			}
		}

		public string Tooltip
		{
			get
			{
				return (string)_resourceManager.GetResource("CrimeAnalyst","CrimeCounts_Tooltip");
			}
		}
        public void OnClick()
        {
            // m_app is passed by reference, so this check may replace it before the form is built
            // from it.
            CAUtility.CheckForDuplicateLayerNames(ref m_app);
            // A new form is built on every click and seeded with the defaults saved from the
            // previous one.
            frmCACrimeCounts frm = new frmCACrimeCounts(m_app, m_defaults);
            frm.ShowDialog();
            // No dialog result is checked, so whatever the form reports when it closes becomes the
            // starting point for the next click. The read comes before Dispose.
            m_defaults = frm.Defaults;
            frm.Dispose();
        }

		public void OnCreate(Object hook)
		{
			// ArcMap supplies the application as the hook object; a hook of another type makes
			// this cast throw.
			m_app = (IApplication)hook;
		}
	}
}
