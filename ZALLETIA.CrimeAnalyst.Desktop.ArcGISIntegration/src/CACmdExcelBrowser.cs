/*
 * Adds an Excel worksheet table to the current map as a standalone table after the user picks it
 * in a browse dialog. The host calls OnCreate first, and the application object it passes is kept
 * in m_app, because Enabled and OnClick both need it. Every display property reads a localized
 * string or bitmap from the shared CAResourceManager. If that lookup fails, the property shows a
 * missing-resource message and returns an empty string or zero, so the command still loads.
 * OnClick opens the chosen dataset through its name object, adds it with CAUtility, and releases
 * the COM objects it got along the way.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;
using ZALLETIA.CrimeAnalyst.Core;

namespace ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration
{
	/// <summary>
	/// ClassInterfaceType.None makes COM clients see only the ICommand interface. The ProgId and
	/// Guid fix the identity under which the command is registered, so changing them makes it a
	/// different command to the host.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[ProgId("CrimeAnalyst.CACmdExcelBrowser")]
    [Guid("C4A65549-DDF4-4b68-B11B-371A638D2D04")]
    public class CACmdExcelBrowser : ESRI.ArcGIS.SystemUI.ICommand
	{
		/// <summary>
		/// Host application, assigned in OnCreate and null until then.
		/// </summary>
		private IApplication m_app = null;

		#region COM Registration Function(s)
		/// <summary>
		/// Runs during COM registration and adds this class to the command category the host reads
		/// when it loads commands; Unreg removes it again.
		/// </summary>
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

		public CACmdExcelBrowser()
		{
		}

		/// <summary>
		/// The finalizer only drops the managed reference and does not release the COM object
		/// behind it.
		/// </summary>
		~CACmdExcelBrowser()
		{
            m_app = null;
        }

		#endregion

		#region ICommand Members

        /// <summary>
        /// A field initializer, so it runs at construction and every property below can use it,
        /// even before OnCreate.
        /// </summary>
        CAResourceManager _resourceManager = CAResourceManager.Instance; 

		public int Bitmap
		{
			get
			{
                try
                {
                    // ConvertBitmapToInt turns the resource bitmap into the integer form that
                    // ICommand.Bitmap returns.
                    return CAUtility.ConvertBitmapToInt((Bitmap)_resourceManager.GetResource("CrimeAnalyst", "ExcelBrowser_Bitmap"));
                }
                catch
                {
                    // Fills the MissingResource template with the failing key, here
                    // ExcelBrowser_Bitmap. Returning 0 afterwards leaves the button without an
                    // image.
                    MessageBox.Show(string.Format((string)
                        _resourceManager.GetResource("CrimeAnalyst", "MissingResource"), "ExcelBrowser_Bitmap"),
                        (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    return 0;
                }
			}
		}

		public string Caption
		{
			get
            {
                try
                {
                    return(string)
                        _resourceManager.GetResource("CrimeAnalyst", "ExcelBrowser_Caption");
                }
                catch
                {
                    MessageBox.Show(string.Format((string)
                        _resourceManager.GetResource("CrimeAnalyst", "MissingResource"), "ExcelBrowser_Caption"),
                        (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    return "";
                }
			}
		}

		public string Category
		{
			get
            {
                try
                {
                    // Every command in this document uses the same Ext_Category key, which keeps
                    // them grouped together in the host's command list.
                    return(string)_resourceManager.GetResource("CrimeAnalyst", "Ext_Category"); 
                }
                catch
                {
                    MessageBox.Show(string.Format((string)
                        _resourceManager.GetResource("CrimeAnalyst", "MissingResource"), "Ext_Category"),
                        (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    return "";
                }
			}
		}

		public bool Checked
		{
			get
			{
				// The command is never shown as a toggled state.
				return false;
			}
		}

		/// <summary>
		/// The host polls this property to grey the button out or enable it. The extension is
		/// looked up again on every call.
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

					// For example, an extension that is found with State esriESEnabled but
					// ToolsEnabled false falls through to the final return false. Only both
					// conditions being true enables the button.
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
					// This exception is expected when the extension's COM object is no longer
					// usable, so it disables the button without a message.
					return false;
				}
				catch (System.Exception ex)
				{
                    // Any other failure, including m_app still being null, is shown to the user,
                    // and the getter then reaches the final return false.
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
		/// A fixed topic ID inside the file that HelpFile returns.
		/// </summary>
		public int HelpContextID
		{
			get
			{
				//return zero if you have no context sensitive help. Otherwise return a valid context ID
                return 3007;
			}
		}

		public string HelpFile
		{
			get
			{
                //Add in location of Crime Analyst Help file
                //Includes work-around for preserving 32-bit program files directory on a 64-bit OS.
                try
                {
                    // For an install path P the result is P\Help\ followed by the Helpfile
                    // resource value. This catch also covers failures in GetInstallPath, even
                    // though the message names only Helpfile.
                    string installPath = CAUtility.GetInstallPath();
                    string resDir = Path.Combine(installPath, "Help");
				    string resFile = Path.Combine(resDir, (string)_resourceManager.GetResource("CrimeAnalyst", "Helpfile"));
				    return resFile;
                }
                catch
                {
                    MessageBox.Show(string.Format((string)
                        _resourceManager.GetResource("CrimeAnalyst", "MissingResource"), "Helpfile"),
                        (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    return "";
                }
			}
		}

		public string Message
		{
			get
			{
                try
                {
                    return (string)_resourceManager.GetResource("CrimeAnalyst", "ExcelBrowser_Message");
                }
                catch
                {
                    MessageBox.Show(string.Format((string)
                        _resourceManager.GetResource("CrimeAnalyst", "MissingResource"), "ExcelBrowser_Message"),
                        (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    return "";
                }
			}
		}

		public string Name
		{
			get
			{
                try
                {
                    return (string)_resourceManager.GetResource("CrimeAnalyst", "ExcelBrowser_Name"); 
                }
                catch
                {
                    MessageBox.Show(string.Format((string)
                        _resourceManager.GetResource("CrimeAnalyst", "MissingResource"), "ExcelBrowser_Name"),
                        (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    return "";
                }
			}
		}

		/// <summary>
		/// The locals are declared before the try block so that the finally block can release
		/// whichever of them were assigned before a failure.
		/// </summary>
		public void OnClick()
		{
			IGxObject pGXObject = null;
			IGxDataset pGXDataset = null;
			IName pName = null;
			ITable  pTable = null;
			IStandaloneTable pStandaloneTable = null;
			
			try
			{
				// The dialog is owned by the host window. A null result adds nothing and goes
				// straight to the finally block.
				pGXObject = CAUtility.BrowseToExcelTable(m_app.hWnd, "");
				if ( pGXObject != null )
				{
					// A selection that is not an IGxDataset throws InvalidCastException, which the
					// catch below reports.
					pGXDataset = (IGxDataset)pGXObject;
					pName = (IName)pGXDataset.DatasetName;
					// DatasetName is opened through IName, and the result must be a table, or the
					// cast throws.
					pTable = (ITable)pName.Open();
                    // The dataset's own name becomes the table's name in the map. The returned
                    // table is kept only so that it can be released below.
                    pStandaloneTable = CrimeAnalyst.Core.CAUtility.AddStandaloneTable(pTable, m_app, pGXDataset.DatasetName.Name);
				}
			}
			catch(System.Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
			}
			finally
			{
				// pGXObject is not listed because it is the same managed object as pGXDataset, so
				// releasing one covers both.
				CAUtility.ReleaseComObjects(new object[]{pGXDataset, pName, pTable, pStandaloneTable});
				pGXObject =  null;
				pGXDataset = null;
				pName = null;
				pTable = null;
				pStandaloneTable = null;
			}
		}

		/// <summary>
		/// Throws InvalidCastException if the hook is not an IApplication.
		/// </summary>
		public void OnCreate(object hook)
		{
			m_app = (IApplication)hook;
		}

		public string Tooltip
		{
			get
			{
                try
                {
                    return (string)_resourceManager.GetResource("CrimeAnalyst", "ExcelBrowser_Tooltip"); 
                }
                catch
                {
                    MessageBox.Show(string.Format((string)
                        _resourceManager.GetResource("CrimeAnalyst", "MissingResource"), "ExcelBrowser_Tooltip"),
                        (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    return "";
                }
			}
		}

		#endregion
	}
}
