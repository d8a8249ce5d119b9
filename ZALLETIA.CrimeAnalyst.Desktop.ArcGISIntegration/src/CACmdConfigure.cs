/*
 * Exposes an ArcMap command that opens the configuration dialog modally. OnCreate stores the
 * application object, and the click handler passes it by reference to the dialog. Enabled looks
 * the extension up by class ID through IExtensionConfig. It enables the command for any state
 * other than disabled and does not check ToolsEnabled, so configuration stays reachable when the
 * analysis tools are off. Text comes from the "CrimeAnalyst" resource group, and the bitmap comes
 * from "Configuration".
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.ADF.CATIDs;
using ZALLETIA.CrimeAnalyst.Desktop.UI;
using ZALLETIA.CrimeAnalyst.Core;

namespace ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration
{
	[Guid("4cb1dc81-47f5-4ca3-8993-6bc302a60b9c")]
	[ClassInterface(ClassInterfaceType.None)]
	public class CACmdConfigure: ESRI.ArcGIS.SystemUI.ICommand
	{
		#region Constants
		/// <summary>
		/// The resource group read only by Bitmap.
		/// </summary>
		private const string c_resources = "Configuration";
		#endregion
		#region Class Data
		/// <summary>
		/// Set by OnCreate; reading Enabled or clicking before OnCreate would hit a null reference.
		/// </summary>
		private ESRI.ArcGIS.Framework.IApplication m_app = null;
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
		public CACmdConfigure()
		{
		}

		~CACmdConfigure()
		{
			// The finalizer only clears the reference.
			m_app = null;
		}

		#endregion

		public void OnClick()
		{
			// m_app is passed by reference, so the dialog may replace the application object this
			// command holds.
			frmConfig	fConfig = new frmConfig(ref m_app);
			fConfig.ShowDialog();
			// ShowDialog has returned by this point, so the modal form is disposed here because
			// closing it did not.
			fConfig.Dispose();
		}

		public String Message
		{
			get
			{
				return (string)_resourceManager.GetResource("CrimeAnalyst","Configure_Message");
			}
		}

		public int Bitmap
		{
			get
			{
				// The bitmap resource is turned into the integer handle that ICommand.Bitmap
				// returns.
				return CAUtility.ConvertBitmapToInt((Bitmap)_resourceManager.GetResource(c_resources,"Function"));
			}
		}
		
		public void OnCreate(Object hook)
		{
			m_app = (IApplication)hook;
		}

		public String Caption
		{
			get
			{
				return (string)_resourceManager.GetResource("CrimeAnalyst","Configure_Caption");
			}
		}

		public String Tooltip
		{
			get
			{
				return (string)_resourceManager.GetResource("CrimeAnalyst","Configure_Tooltip");
			}
		}

		public int HelpContextID
		{
			get
			{
				// The help topic number used together with HelpFile.
				return 2062;
			}
		}

		public String Name
		{
			get
			{
				return (string)_resourceManager.GetResource("CrimeAnalyst","Configure_Name");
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
				// Only the IExtensionConfig interface is needed here, because the test reads State
				// alone.
				IExtensionConfig pExtConfig = null;
				bool pEnabled = false;
				
				try
				{					
					/// Get the Extension
					// {e40b6cd1-e7d0-442a-bb4c-d481914401c9}CrimeAnalyst Extension
			
					UID pUID = new UIDClass();
					pUID.Value = "{e40b6cd1-e7d0-442a-bb4c-d481914401c9}";    
					//Cast to IExntensionConfig
					pExtConfig = (IExtensionConfig)m_app.FindExtensionByCLSID(pUID);
					//Test whether the extension exists
					if (pExtConfig == null)
					{  
						pEnabled = false;
					}
					else
					{
						//Test whether the extension is enabled
						if (pExtConfig.State != esriExtensionState.esriESDisabled )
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
					// On any other failure the error box is shown and the still-false pEnabled is
					// returned.
					MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst","ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst","ShortTitle") + ".\n" + ex.ToString() ,(string)_resourceManager.GetResource("CrimeAnalyst","ShortTitle"));
				}
				finally
				{
					pExtConfig = null;
				}

				return pEnabled;
			}
		}

		public String HelpFile
		{
			get
			{
				// This resolves to <install folder>\Help\<Helpfile resource>, the same file the
				// other commands use.
				string instPath = CrimeAnalyst.Core.CAUtility.GetInstallPath();
				string folderPath = System.IO.Path.Combine(instPath, "Help");
				string helpFile = System.IO.Path.Combine(folderPath, (string)_resourceManager.GetResource("CrimeAnalyst","Helpfile"));
				return helpFile;
			}
		}

		public String Category
		{
			get
			{
				return (string)_resourceManager.GetResource("CrimeAnalyst","Ext_Category");
			}
		}
	}
}
