/*
 * Dockable window definition that hosts the temporal slider user control inside ArcMap. ArcMap
 * calls OnCreate with the application. OnCreate builds the ucCATemporalSlider control, keeps the
 * current document and calls SetupEvents. ChildHWND then gives ArcMap the control's window handle,
 * and UserData exposes the control object itself. OnNewOpenDoc hides and reshows a visible control
 * on every document change after the first.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Desktop.UI;

namespace ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration.TemporalSlider
{
    [Guid("D486FDA5-1661-4438-921D-E5B7AB550186")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("CrimeAnalyst.CATemporalSliderDockWin")]
    public partial class CATemporalSliderDockWin : ESRI.ArcGIS.Framework.IDockableWindowDef
    {
        #region COM Registration Function(s)
        [ComRegisterFunction()]
        private static void Reg(string regKey)
        {
            MxDockableWindows.Register(regKey);
        }

        [ComUnregisterFunction()]
        private static void Unreg(string regKey)
        {
            MxDockableWindows.Unregister(regKey);
        }
        #endregion

        #region Member Variables
        private CAResourceManager _resourceManager = CAResourceManager.Instance;
        private IApplication _app;
        private ucCATemporalSlider _dockWinForm;
        private MxDocument _mxDocument;
        /// <summary>
        /// Handlers of the document's new-document and open-document event types.
        /// </summary>
        private IDocumentEvents_NewDocumentEventHandler DNewDocE;
        private IDocumentEvents_OpenDocumentEventHandler DOpenDocE;
        /// <summary>
        /// True until the first call to OnNewOpenDoc, which only clears it.
        /// </summary>
        private bool _first = true;
        #endregion

        #region Constructor, Destructor

        public CATemporalSliderDockWin()
        {
        }

        ~CATemporalSliderDockWin()
        {
            _dockWinForm = null;
            _mxDocument = null;
            _app = null;
        }
        #endregion

        #region IDockableWindowDef Members
        public int ChildHWND
        {
            // Valid only after OnCreate has created the control. Reading Handle creates the
            // control's window if it does not exist yet.
            get { return _dockWinForm.Handle.ToInt32(); }
        }

        public void OnCreate(object hook)
        {
            try
            {
                // A direct cast, so a hook that is not an IApplication throws. The catch shows the
                // error, and _dockWinForm stays null.
                _app = (IApplication)hook;
                _dockWinForm = new ucCATemporalSlider(_app);
                // The as-cast gives null when the document is not an MxDocument.
                _mxDocument = _app.Document as ESRI.ArcGIS.ArcMapUI.MxDocument;

                SetupEvents();
                
            }
            catch (Exception exc)
            {
                 MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") as string + " " +
                    _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") as string + ".\n" + exc.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") as string);
            }
        }

        /// <summary>
        /// Only drops the references; the control is not disposed here.
        /// </summary>
        public void OnDestroy()
        {
            try
            {
                _dockWinForm = null;
                _app = null;
            }
            catch (Exception)
            {
            }
        }

        public string Caption
        {
            get { return (_resourceManager.GetResource("CrimeAnalyst", "TemporalSliderDockWin_Caption") as string); }
        }

        public string Name
        {
            get { return (_resourceManager.GetResource("CrimeAnalyst", "TemporalSliderDockWin_Name") as string); }
        }

        public object UserData
        {
            get { return _dockWinForm; }
        }

        /// <summary>
        /// Used to set the docked window to not visible and then visible if
        /// a document is either created or opened.  This fixed a redraw issue 
        /// with the checkboxes.         
        /// </summary>
        private void OnNewOpenDoc()
        {
            // The first call just clears _first. Later calls hide and reshow the control only when
            // it is visible. For example, at the first document event nothing is toggled; at the
            // second, with the slider shown, Visible goes false and then true.
            if (!_first && _dockWinForm.Visible)
            {
                _dockWinForm.Visible = false;
                _dockWinForm.Visible = true;
            }
            else
            {
                _first = false;
            }
        }
        #endregion
    }
}
