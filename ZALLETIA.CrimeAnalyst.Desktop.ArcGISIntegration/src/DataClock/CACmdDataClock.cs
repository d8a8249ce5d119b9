/*
 * Opens the data clock dialog after CAUtility checks the map's layer names. m_defaults carries the
 * dialog's last settings from one click to the next: each new form receives the current value, and
 * the field takes the form's Defaults once the form closes. These settings live only as long as
 * this command object. Errors in OnClick are shown in a message box. Enabled sits at the end of
 * the file and follows the same extension rule as the other analysis commands.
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
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Desktop.UI.DataClock;

namespace ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration.DataClock
{
    [Guid("ebcc6307-d5fc-4e5b-b813-5cbe345f35e9")]
	[ClassInterface(ClassInterfaceType.None)]
	public class CACmdDataClock : ICommand
	{
		#region Constants

		/// <summary>
		/// Resource set name that only Bitmap uses.
		/// </summary>
		private const string c_resources = "DataClock";

		#endregion

		#region Class Fields
		
		//ArcGIS
		private IApplication m_app;

        //Globalisation & recent settings
        CAResourceManager _resourceManager = CAResourceManager.Instance;

        /// <summary>
        /// Starts at the field's default value, so the first dialog opened gets no earlier
        /// settings.
        /// </summary>
        private DataClockDefaults m_defaults;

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

		public CACmdDataClock()
		{
		}

		~CACmdDataClock()
		{
            m_app = null;
        }

		#endregion

		#region ICommand Members

		public int Bitmap
		{
			get
			{
				// The bitmap comes from the DataClock set, while every text property reads from
				// CrimeAnalyst.
				return CAUtility.ConvertBitmapToInt((Bitmap)_resourceManager.GetResource(c_resources, "Function"));
			}
		}

		public string Caption
		{
			get
			{
				return (string)_resourceManager.GetResource("CrimeAnalyst", "DataClock_Caption");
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
                return 2057;
			}
		}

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
                return (string)_resourceManager.GetResource("CrimeAnalyst", "DataClock_Message");
            }
		}

		public string Name
		{
			get
			{
                return (string)_resourceManager.GetResource("CrimeAnalyst", "DataClock_Name");        
			}
		}

		public string Tooltip
		{
			get
			{
                return (string)_resourceManager.GetResource("CrimeAnalyst", "DataClock_Tooltip");    
			}
		}
		public void OnClick()
		{
			try
			{
				// The application is passed by ref, so the call may replace the stored reference
				// before the form receives it.
				CAUtility.CheckForDuplicateLayerNames(ref m_app);
                frmCADataClock frmCADataClock = new frmCADataClock(m_app, m_defaults);
                frmCADataClock.ShowDialog();
                // Defaults is read however the dialog was closed, so settings from a cancelled
                // dialog are kept too. It is read before Dispose so that the value is taken while
                // the form is still intact.
                m_defaults = frmCADataClock.Defaults;
                frmCADataClock.Dispose();

			}
			catch (System.Exception ex)
			{
				// The error text joins ErrorMessage, ShortTitle and the full exception text.
				System.Windows.Forms.MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }

		public void OnCreate(object hook)
		{
			m_app = (IApplication)hook;
		}
		#endregion

		#region Extension Disabled Code

		/// <summary>
		/// The extension is looked up fresh on every poll, so switching it off takes effect on the
		/// next poll.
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

					// For example, State esriESEnabled with ToolsEnabled false reaches the final
					// return false in this block.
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
					// An invalid COM object disables the command without a message, while other
					// failures below are reported first.
					return false;
				}
				catch (System.Exception ex)
				{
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
	}
}
