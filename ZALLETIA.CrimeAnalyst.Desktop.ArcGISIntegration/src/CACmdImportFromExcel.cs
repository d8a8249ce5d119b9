/*
 * Opens the Excel import dialog for the host application. OnCreate stores the application, and
 * OnClick passes it to a new frmCAExcelImport, shows that form modally only when its ShowOK flag
 * is true, and disposes it either way. Enabled requires the extension to be found, enabled and
 * reporting ToolsEnabled. The text properties read from the CrimeAnalyst resource set, while the
 * bitmap comes from the Excel set.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.esriSystem;
using ZALLETIA.CrimeAnalyst.Desktop.UI;
using ZALLETIA.CrimeAnalyst.Core;


namespace ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration
{
	[ClassInterface(ClassInterfaceType.None)]
    [Guid("319164ea-0187-421b-8516-2e41e0cc7721")]
    public class CACmdImportFromExcel : ESRI.ArcGIS.SystemUI.ICommand
	{
		#region Constants

		/// <summary>
		/// Resource set name that only Bitmap uses.
		/// </summary>
		private const string c_resources = "Excel";

		#endregion

		#region Class Fields
		
		private IApplication m_app;

        //Globalisation & recent settings
        CAResourceManager _resourceManager = CAResourceManager.Instance;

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

		public CACmdImportFromExcel()
		{
		}

		~CACmdImportFromExcel()
		{
            m_app = null;
        }

		#endregion

		#region ICommand Members

		public void OnCreate(object hook)
		{
            m_app = (IApplication)hook;
        }

		public void OnClick()
		{
            // ShowOK is read after construction. When it is false, nothing is displayed and the
            // form is simply disposed.
            frmCAExcelImport frmCAExcelImport = new frmCAExcelImport(m_app);
            if (frmCAExcelImport.ShowOK)
            {
                // There is no try/catch around the dialog, so exceptions from the form reach the
                // host.
                frmCAExcelImport.ShowDialog();
            }
            // A form shown with ShowDialog is not disposed when it closes, so this explicit
            // Dispose releases its resources.
            frmCAExcelImport.Dispose();
            frmCAExcelImport = null;
        }

		/// <summary>
		/// For example, a missing extension returns false at the null check, and an enabled
		/// extension with ToolsEnabled false also returns false. Only both conditions together
		/// enable the button.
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
                    // Failures other than an invalid COM object, such as a null m_app, are
                    // reported before the getter falls back to false.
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

		public int Bitmap
		{
			get
			{
				// Uses the Function key from the Excel resource set, not the CrimeAnalyst one.
				return CAUtility.ConvertBitmapToInt((Bitmap)_resourceManager.GetResource(c_resources, "Function"));
			}
		}

		public string Caption
		{
			get
			{
                return (string)_resourceManager.GetResource("CrimeAnalyst", "Excel_Caption");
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
                return 2051;
			}
		}

		/// <summary>
		/// There is no catch here, so a missing Helpfile resource or a failure in GetInstallPath
		/// propagates to the host.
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
                return (string)_resourceManager.GetResource("CrimeAnalyst", "Excel_Message"); 
            }
		}

		public string Name
		{
			get
			{
                return (string)_resourceManager.GetResource("CrimeAnalyst", "Excel_Name"); 
			}
		}

		public string Tooltip
		{
			get
			{
                return (string)_resourceManager.GetResource("CrimeAnalyst", "Excel_Tooltip"); 
			}
		}
		#endregion
	}
}
