/*
 * ArcMap command that shows or hides the temporal slider dockable window. OnCreate looks the
 * window up through the application's dockable window manager, using the CLSID of
 * CATemporalSliderDockWin, and keeps it in _dockWin. OnClick flips its visibility and Checked
 * reports it, so the button appears pressed while the window is shown. Enabled asks the
 * CAExtension, found by its CLSID, whether it is enabled and has its tools enabled. Texts come
 * from the "CrimeAnalyst" resources and the bitmap from the "TemporalSlider" section.
 */
using System;
using ZALLETIA.CrimeAnalyst.Desktop.UI;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.esriSystem;
using ZALLETIA.CrimeAnalyst.Core;

namespace ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration.TemporalSlider
{
    /// <summary>
    /// This GUID is the CLSID that CAToolbar lists at position 15.
    /// </summary>
    [Guid("2B7FAB26-8FF5-492a-9CA8-464519370E5F")]
    [ProgId("CrimeAnalyst.CACmdToggleTemporalslider")]
    [ClassInterface(ClassInterfaceType.None)]
    public class CACmdToggleTemporalslider : ESRI.ArcGIS.SystemUI.ICommand
    {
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

        private const string c_resources = "TemporalSlider";
        private CAResourceManager _resourceManager = CAResourceManager.Instance;
        #region Member Variables
        /// <summary>
        /// Both fields are set in OnCreate. When the hook is not an ArcMap application, _dockWin
        /// stays null, and OnClick's catch then reports the resulting exception.
        /// </summary>
        private IApplication _app;
        private IDockableWindow _dockWin;
        #endregion

        #region Constructor, Destructor

        public CACmdToggleTemporalslider()
        {
        }

        ~CACmdToggleTemporalslider()
        {
            _dockWin = null;
            _app = null;
        }

        #endregion

        #region ICommand Members

        public void OnClick()
        {
            IWindowPosition pos = null;
            try
            {
                // Calls Show(true) when the window is hidden and Show(false) when it is visible.
                _dockWin.Show(!_dockWin.IsVisible());
                pos = (IWindowPosition)_dockWin;
                // The width is set to 250 after every toggle, including when the window is being
                // hidden.
                pos.Width = 250;
            }
            catch (Exception exc)
            {
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") as string + " " +
                    _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") as string + ".\n" + exc.ToString(),
                   _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") as string);
            }
            finally
            {
                pos = null;
            }

        }

        public string Message
        {
            get
            {
                return (_resourceManager.GetResource("CrimeAnalyst", "ToggleTemporalSlider_Message") as string);
            }
        }

        public int Bitmap
        {
            // A direct cast, so a resource that is not a Bitmap throws InvalidCastException.
            // CAUtility.ConvertBitmapToInt turns the bitmap into the int form that ArcMap expects.
            get { return CAUtility.ConvertBitmapToInt((System.Drawing.Bitmap)_resourceManager.GetResource(c_resources, "Function")); }
        }

        public void OnCreate(object hook)
        {
            IDockableWindowManager docWinMgr = null;
            UID id = null;

            try
            { 
                if (hook is IMxApplication)
                {
                    _app = hook as IApplication;
                    docWinMgr = (IDockableWindowManager)_app;
                    id = new UIDClass();
                    // Same GUID as the Guid attribute of CATemporalSliderDockWin.
                    id.Value = "{D486FDA5-1661-4438-921D-E5B7AB550186}";
                    _dockWin = docWinMgr.GetDockableWindow(id);
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") as string + " " +
                    _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") as string + ".\n" + exc.ToString(),
                   _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") as string);
            }
            finally
            {
                docWinMgr = null;
                id = null;
            }
        }

        public string Caption
        {
            get { return (_resourceManager.GetResource("CrimeAnalyst", "ToggleTemporalSlider_Caption") as string); }
        }

        public string Tooltip
        {
            get
            {
                return (_resourceManager.GetResource("CrimeAnalyst", "ToggleTemporalSlider_Tooltip") as string);
            }
        }

        public int HelpContextID
        {
            get { return 3008; }
        }

        public string Name
        {
            get
            {
                return (_resourceManager.GetResource("CrimeAnalyst", "ToggleTemporalSlider_Name") as string);
            }
        }

        public bool Checked
        {
            get
            {
                // Polled by ArcMap to draw the button's pressed state.
                return _dockWin.IsVisible();
            }
        }

        /// <summary>
        /// Returns true only when the extension is found, its state is esriESEnabled, and
        /// ToolsEnabled is true.
        /// </summary>
        public bool Enabled
        {
            get
            {
                CAExtension theExt = null;
                bool done = false;

                try
                {
                    #region Check Extenstion Status

                    UID extId = new UIDClass();
                    extId.Value = "{e40b6cd1-e7d0-442a-bb4c-d481914401c9}";
                    // A direct cast, so a found extension that is not a CAExtension throws. The
                    // general catch below then shows a message, and the result is false.
                    theExt = (CAExtension)_app.FindExtensionByCLSID(extId);


                    if (theExt == null)
                    {
                        done = false;
                    }
                    else if (theExt.State == esriExtensionState.esriESEnabled && theExt.ToolsEnabled == true)
                    {
                        done = true;
                    }
                    else
                    {
                        done = false;
                    }

                    #endregion
                }
                catch (InvalidComObjectException)
                {
                    return false;
                }
                catch (Exception exc)
                {
                    MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") as string + " " +
                        _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") as string + ".\n" + exc.ToString(), 
                        _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") as string);
                }
                finally
                {
                    theExt = null;
                }

                return done;

            }
        }

        public string HelpFile
        {
            get
            {
                string strInstallLocation = CAUtility.GetInstallPath();
                string helpFolderLocation = System.IO.Path.Combine(strInstallLocation, "Help");
                string helpPath = System.IO.Path.Combine(helpFolderLocation, (_resourceManager.GetResource("CrimeAnalyst", "Helpfile") as string));
                return helpPath;
            }
        }

        public string Category
        {
            get
            {
                return (_resourceManager.GetResource("CrimeAnalyst", "Ext_Category") as string);
            }
        }
        #endregion

    }
}
