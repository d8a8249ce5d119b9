/*
 * Exposes an ArcMap command that opens the About dialog modally. ArcMap passes its application
 * object to OnCreate, which stores it in m_app. Enabled then uses it to look up the extension by
 * class ID. The caption, tooltip, message, name, category and help file name are read from the
 * shared resource manager's "CrimeAnalyst" group on every property read. The COM register and
 * unregister hooks hand the registry key to MxCommands so the command is filed under the ArcMap
 * commands category.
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
	/// <summary>
	/// The COM class ID the command is registered under; changing it makes this a different COM
	/// class.
	/// </summary>
	[Guid("91f9c861-d096-4c00-97e1-60cc2fd18d36")]
	[ClassInterface(ClassInterfaceType.None)]
	public class CACmdAbout: ESRI.ArcGIS.SystemUI.ICommand
	{

		/// <summary>
		/// Stays null until OnCreate runs; Enabled dereferences it, so a read before OnCreate
		/// throws, lands in the general catch, shows the error box and yields false.
		/// </summary>
		private ESRI.ArcGIS.Framework.IApplication m_app = null;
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

		/// <summary>
		/// The process-wide resource manager instance; every text property looks up its string here
		/// at call time.
		/// </summary>
		private CAResourceManager _resourceManager = CAResourceManager.Instance;
		#region Constructor & Destructor.
		public CACmdAbout()
		{
		}

		/// <summary>
		/// The finalizer only drops the application reference; it releases nothing else.
		/// </summary>
		~CACmdAbout()
		{
			m_app = null;
		}
		#endregion
		
		public void OnClick()
		{
			frmCAAbout fAbout = new frmCAAbout();
			// ShowDialog blocks until the user closes the dialog, and a form shown this way is not
			// disposed on close, hence the explicit Dispose.
			fAbout.ShowDialog();
			fAbout.Dispose(); 
		}

		public String Message
		{
			get
			{
				return (string)_resourceManager.GetResource("CrimeAnalyst","About_Message");
			}
		}

		public int Bitmap
		{
			get
			{
				// Zero supplies no image, so ArcMap shows the command by caption only.
				return 0;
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
				return (string)_resourceManager.GetResource("CrimeAnalyst","About_Caption");
			}
		}

		public String Tooltip
		{
			get
			{
				return (string)_resourceManager.GetResource("CrimeAnalyst","About_Tooltip");
			}
		}

		public int HelpContextID
		{
			get
			{
				return 0;
			}
		}

		public String Name
		{
			get
			{
				return (string)_resourceManager.GetResource("CrimeAnalyst","About_Name");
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
				// Unlike the analysis commands, this test ignores ToolsEnabled and accepts any
				// extension state other than disabled.
				IExtensionConfig pExtConfig = null;
				bool pEnabled = false;
				
				try
				{					
					/// Get the Extension
					// {e40b6cd1-e7d0-442a-bb4c-d481914401c9}CrimeAnalyst Extension
			
					UID pUID = new UIDClass();
					// The same extension class ID is used by every command's Enabled check.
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
						if (pExtConfig.State != esriExtensionState.esriESDisabled)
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
					// If a call fails before pEnabled is set, the message box shows the resource
					// error text, the short title and the exception, and pEnabled is still false
					// when returned.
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
				// The path is built as install folder, then "Help", then the resource file name,
				// e.g. install path D:\App gives D:\App\Help\<Helpfile>.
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
