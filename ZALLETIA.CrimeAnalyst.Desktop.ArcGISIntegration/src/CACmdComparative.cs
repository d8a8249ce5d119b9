/*
 * Exposes an ArcMap command that opens the comparative analysis form modelessly and keeps that one
 * form for later clicks. OnCreate stores the application object, which is used for the layer-name
 * check, the form and the extension lookup. Enabled casts the found extension to the concrete
 * CAExtension class. The command is enabled only when the extension's state is exactly enabled and
 * its ToolsEnabled flag is set. Display text comes from the "CrimeAnalyst" resource group, and
 * only the bitmap comes from the "Comparative" group.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.CartoUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.ADF.CATIDs;
using ZALLETIA.CrimeAnalyst.Desktop.UI;
using ZALLETIA.CrimeAnalyst.Core;


namespace ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration
{
	[Guid("aa7a0327-3aac-4032-bd74-0a4ac5971116")]
	[ClassInterface(ClassInterfaceType.None)]
	public class CACmdComparative: ESRI.ArcGIS.SystemUI.ICommand
	{
		#region Constants
		/// <summary>
		/// The resource group used only for the command's bitmap; all text keys use the
		/// "CrimeAnalyst" group.
		/// </summary>
		private const string c_resources = "Comparative";
		#endregion
		#region Class Data
		
		private ESRI.ArcGIS.Framework.IApplication m_app = null;
		/// <summary>
		/// Null until the first click; after that the same form instance is reused and is never
		/// recreated by this class.
		/// </summary>
		private frmCAComparative m_frm = null;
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
		#region Constructor & Destructor.
		public CACmdComparative()
		{
		}

		~CACmdComparative()
		{
			// The finalizer only nulls references; it does not dispose the form.
			m_frm = null;
			m_app = null;
		}
		#endregion
		
		public int Bitmap
		{
			get
			{
				// The bitmap resource is converted to the integer handle ArcMap expects from
				// ICommand.Bitmap.
				return CAUtility.ConvertBitmapToInt((Bitmap)_resourceManager.GetResource(c_resources,"Function"));
			}
		}

		public string Caption
		{
			get
			{
				return (string)_resourceManager.GetResource("CrimeAnalyst","Comparative_Caption");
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
				// The topic number opened in HelpFile when help is requested for this command.
				return 2055;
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
				return (string)_resourceManager.GetResource("CrimeAnalyst","Comparative_Message");
			}
		}

		public string Name
		{
			get
			{
				return (string)_resourceManager.GetResource("CrimeAnalyst","Comparative_Name");
			}
		}

		public string Tooltip
		{
			get
			{
				return (string)_resourceManager.GetResource("CrimeAnalyst","Comparative_Tooltip");
			}
		}
		
		public void OnClick()
		{
			// Runs on every click, before the form is created or re-shown; m_app is passed by
			// reference, so the call may reassign this field.
			CAUtility.CheckForDuplicateLayerNames(ref m_app);

			// There are three cases: the first click creates and shows the form, a hidden form is
			// made visible, and a visible form is left as is.
			if (m_frm == null)
			{
				m_frm = new frmCAComparative(m_app);
				m_frm.Show();
			}
			else if (m_frm.Visible == false)
			{
				m_frm.Visible = true;
			}		
			
			// Activate runs in all three cases so the form comes to the front even if it was
			// already open behind the map.
			m_frm.Activate();

		}

		public void OnCreate(Object hook)
		{
			m_app = (IApplication)hook;
		}
	}
}
