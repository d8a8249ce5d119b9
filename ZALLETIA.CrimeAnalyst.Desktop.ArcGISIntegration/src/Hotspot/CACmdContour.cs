/*
 * Exposes an ArcMap command that opens the contour form modelessly and keeps one instance of it
 * for reuse. OnCreate stores the application object. The first click runs the duplicate layer-name
 * check, then creates and shows the form; later clicks only re-show or activate it. Enabled
 * requires the concrete extension to be present and enabled with ToolsEnabled set. All display
 * text and the bitmap come from the "Contour" resource group, except the category and help file,
 * which come from "CrimeAnalyst".
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.ADF.CATIDs;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Desktop.UI;

namespace ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration.Hotspot
{
	[Guid("9394cc9f-8ce4-4977-8da9-934b670f90e3")]
	[ClassInterface(ClassInterfaceType.None)]
	public class CACmdContour: ESRI.ArcGIS.SystemUI.ICommand
	{
		#region Constants
		/// <summary>
		/// The resource group for this command's bitmap, caption, message, name and tooltip.
		/// </summary>
		private const string c_resources = "Contour";
		#endregion
		#region Class Data
		
		private IApplication m_app = null;
		/// <summary>
		/// Null until the first click; from then on the same form is reused across clicks.
		/// </summary>
		private frmCAContour m_frm = null;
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
		public CACmdContour()
		{
		}

		~CACmdContour()
		{
			// If the form is still up and about, force it to close.
			if (m_frm != null)
			{
				// Unlike the other commands' finalizers, this one disposes a form that was created
				// before dropping the references.
				m_frm.Dispose();
			}
			m_app = null;
			m_frm = null;
		}

		#endregion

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
						//Test whether the extension is enabled and the tools are enabled.
						if (pCAExtensionInstance.State == esriExtensionState.esriESEnabled &&
							pCAExtensionInstance.ToolsEnabled)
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

		public void OnCreate(Object hook)
		{
			m_app = (IApplication)hook;
		}

		public void OnClick()
		{
			if (m_frm == null)
			{
				// The layer-name check runs only when the form is first created; re-showing a
				// hidden form skips it.
				CAUtility.CheckForDuplicateLayerNames(ref m_app);
				m_frm = new frmCAContour(m_app);
				m_frm.Show();
			}
			else if (m_frm.Visible == false)
			{
				m_frm.Visible = true;
			}		
			
			// Activate runs in all cases so the form comes to the front.
			m_frm.Activate();

		}

		public int Bitmap
		{
			get
			{
				// This call passes an extra true argument to the converter, which the other
				// commands do not.
				return CAUtility.ConvertBitmapToInt((Bitmap)_resourceManager.GetResource(c_resources,"Function"),true);
			}
		}

		public string Caption
		{
			get
			{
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

		public int HelpContextID
		{
			get
			{
				// The help topic number opened in HelpFile for this command.
				return 3006;
			}
		}

		public string HelpFile
		{
			get
			{
				string instPath = CrimeAnalyst.Core.CAUtility.GetInstallPath();
				string folderPath = System.IO.Path.Combine(instPath, "Help");
				// This resolves to <install folder>\Help\<Helpfile resource>, the same file all
				// the commands share.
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
				return (string)_resourceManager.GetResource(c_resources,"Tooltip");
			}
		}
	}
}
