/*
 * Exposes an ArcMap command that opens the crime counts configuration dialog modally, passing it
 * the application object stored by OnCreate. Enabled requires the concrete CAExtension to be
 * present, its state to be exactly enabled and ToolsEnabled to be set. Unlike the other commands,
 * the click handler is wrapped in a try/catch that reports failures in a message box. Caption,
 * message, name and bitmap are read from the "CCConfig" resource group. Tooltip, category and help
 * file come from the "CrimeAnalyst" group.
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
using ESRI.ArcGIS.Geodatabase;
using ZALLETIA.CrimeAnalyst.Desktop.UI.CrimeCounts;
using ZALLETIA.CrimeAnalyst.Core;

namespace ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration.CrimeCounts
{
	[Guid("f406bf70-1cff-4ae4-9f1f-964940e083f2")]
	[ClassInterface(ClassInterfaceType.None)]
	public class CACmdCCConfiguration: ESRI.ArcGIS.SystemUI.ICommand
	{
		#region Constants
		/// <summary>
		/// The resource group for this command's bitmap, caption, message and name.
		/// </summary>
		private const string c_resources = "CCConfig";
		#endregion
		#region Class Data
		/// <summary>
		/// Holds the application object from OnCreate; it is passed to the dialog on each click.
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
		public CACmdCCConfiguration()
		{
		}

		~CACmdCCConfiguration()
		{
			// The finalizer only clears the reference.
			m_app = null;
		}

		#endregion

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
				// The caption comes from the command's own group, not from a "CrimeAnalyst" key as
				// in the top-level commands.
				return (string)_resourceManager.GetResource(c_resources,"Caption");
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
				// The help topic number looked up in HelpFile.
				return 2060;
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
				return (string)_resourceManager.GetResource(c_resources,"Message");
			}
		}

		public string Name
		{
			get
			{
				return (string)_resourceManager.GetResource(c_resources,"Name");
			}
		}

		public string Tooltip
		{
			get
			{
				// The tooltip key is read from the "CrimeAnalyst" group, while caption, message
				// and name come from c_resources.
				return (string)_resourceManager.GetResource("CrimeAnalyst","Tooltip");
			}
		}
		
		public void OnClick()
		{
			// Any exception from building or showing the form is shown in an error box instead of
			// propagating to ArcMap.
			try
			{
				frmCACrimeCountsConfiguration fConfig = new frmCACrimeCountsConfiguration(m_app);	
				fConfig.ShowDialog();
				// Dispose runs only when ShowDialog returns normally; if an exception is thrown,
				// control jumps to the catch first.
				fConfig.Dispose();
			}
			catch(Exception ex)
			{
				MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst","ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst","ShortTitle") + ".\n" + ex.ToString() ,(string)_resourceManager.GetResource("CrimeAnalyst","ShortTitle"));
			}	
		}

		public void OnCreate(Object hook)
		{
			m_app = (IApplication)hook;
		}
	}
}
