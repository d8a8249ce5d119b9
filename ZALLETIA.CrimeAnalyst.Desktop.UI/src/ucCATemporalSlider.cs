/*
 * Lets the user choose a date window inside a configured date range and, optionally, turns that
 * window into a map selection. The range track bar and the two date pickers show the same window:
 * slider positions are whole-day offsets from TemporalSliderDefaults.StartDateRange, and
 * ApplySlider turns them back into the short-date strings AnalysisStartDateRange and
 * AnalysisEndDateRange. The shared _TSDefaults object is set up in Load, replaced by the two
 * configuration dialogs or the TSDefaults setter, and re-checked against the map by
 * ValidateSettings before the controls are enabled. The _pauseDTP and _userInteractingWithDTPicker
 * flags stop the pickers and the slider from feeding each other partial values, and stop a
 * selection from being built while a calendar dropdown is open.
 */
using System;
using System.Windows.Forms;
using DevExpress;
using ZALLETIA.Products.Platform.Forms;
using ESRI.ArcGIS;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Geodatabase;
using ZALLETIA.CrimeAnalyst.Configuration;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Core.SMRouting;
using ZALLETIA.CrimeAnalyst.Core.UI;
using ZALLETIA.CrimeAnalyst.Tools;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Carto;

namespace ZALLETIA.CrimeAnalyst.Desktop.UI
{
    public partial class ucCATemporalSlider : UserControl
    {
        /// <summary>
        /// Resource section used for this control's captions and tooltips; the rangeTracker tooltip
        /// key is its control name plus "TT".
        /// </summary>
        private const string c_resources = "TemporalSlider";

        /// <summary>
        /// Loaded in ucCATemporalSlider_Load and passed to every CASliderDateTimeSelection that
        /// ApplySlider builds.
        /// </summary>
        CAApplicationSettings _AppSettings = new CAApplicationSettings();
        CAResourceManager _resourceManager = CAResourceManager.Instance;

        IApplication _app;
        TemporalSliderDefaults _TSDefaults;
        /// <summary>
        /// Setting this replaces the whole defaults object and runs UpdateControl, which unchecks
        /// the apply box and, if the settings validate, enables the controls and resyncs the slider
        /// and pickers. The getter returns the live object that ApplySlider writes the analysis
        /// dates into.
        /// </summary>
        public TemporalSliderDefaults TSDefaults
        {
            set { _TSDefaults = value; UpdateControl(); }
            get { return _TSDefaults; }
        }

        /// <summary>
        /// Taken from the document's focus map when the control is constructed; the cast throws if
        /// that map does not implement IActiveViewEvents_Event, and the constructor's catch then
        /// reports it.
        /// </summary>
        IActiveViewEvents_Event _mapEvent;
        /// <summary>
        /// Delegate fields typed for the focus map's active-view events and the document's events.
        /// </summary>
        IActiveViewEvents_ItemAddedEventHandler dItemAddedE;
        IActiveViewEvents_ItemDeletedEventHandler dItemDeletedE;
        IDocumentEvents_ActiveViewChangedEventHandler dActiveViewChangedE;
        IDocumentEvents_BeforeCloseDocumentEventHandler dBeforeCloseE;
        IActiveViewEvents_ContentsChangedEventHandler dContentsChangedE;

        /// <summary>
        /// True from a picker's DropDown until its CloseUp; while it is true, ApplySlider still
        /// updates the analysis dates but does not build a selection.
        /// </summary>
        bool _userInteractingWithDTPicker;
        /// <summary>
        /// Raised only inside UpdateRange while the pickers' bounds and values are rebuilt, so
        /// their ValueChanged handlers do not push half-set dates into the slider.
        /// </summary>
        bool _pauseDTP;

        /// <summary>
        /// InitializeComponent runs outside the try, so only failures in the later setup are caught
        /// and shown in a message box; the control is still created after such a failure.
        /// </summary>
        public ucCATemporalSlider(IApplication app)
        {
            InitializeComponent();
            try
            {
                _app = app;
                IMxDocument mxDoc = (IMxDocument)_app.Document;
                _mapEvent = (IActiveViewEvents_Event)mxDoc.FocusMap;

                UserControl thisControl = this;
                CAUtility.SetToolTipAndCaptions(c_resources, ref thisControl, ref toolTip);
                toolTip.SetToolTip(this.rangeTracker, (string)_resourceManager.GetResource(c_resources, this.rangeTracker.Name + "TT"));

                //put the question mark icon on the help button.
                System.Drawing.Bitmap help = (System.Drawing.Bitmap)_resourceManager.GetResource("CrimeAnalyst", "HelpIcon");
                // The colour of the top-left pixel is made transparent, so the icon's background
                // colour does not show on the button.
                help.MakeTransparent(help.GetPixel(0, 0));
                this.btnShowHelp.Image = (System.Drawing.Image)help;
            }
            catch (Exception ex)
            {
                // Every handler reports errors the same way: the localized error text, the product
                // short title and the full exception text, with the short title as caption.
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " "
                       + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                       (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }

        /// <summary>
        /// Opens the data configuration dialog modally with this control as owner. On OK its
        /// defaults replace _TSDefaults. Controls are enabled whenever a layer name is set, without
        /// calling ValidateSettings or UpdateRange.
        /// </summary>
        private void btnDataConfig_Click(object sender, EventArgs e)
        {
            try
            {
                frmCATemporalSliderDataConfig frmDataConfig = new frmCATemporalSliderDataConfig(_app, _TSDefaults);
                DialogResult dr = frmDataConfig.ShowDialog(this);

                if (dr == DialogResult.OK)
                {
                    _TSDefaults = frmDataConfig.TSDefaults;
                    // With an empty layer name the controls keep whatever enabled state they
                    // already had.
                    if (!(string.IsNullOrEmpty(_TSDefaults.Layer)))
                    {
                        chkApplySelection.Enabled = true;
                        panel1.Enabled = true;
                        panel2.Enabled = true;
                        rangeTracker.Enabled = true;
                        btnSliderConfig.Enabled = true;
                        RefreshDockWin();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " "
                       + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                       (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }

        /// <summary>
        /// On OK the new defaults replace _TSDefaults, and UpdateRange rebuilds the slider scale
        /// and pickers for the new dates before the dock window is refreshed.
        /// </summary>
        private void btnSliderConfig_Click(object sender, EventArgs e)
        {
            try
            {

                frmCATemporalSliderSliderConfig frmSliderConfig = new frmCATemporalSliderSliderConfig(_app, _TSDefaults);
                DialogResult dr = frmSliderConfig.ShowDialog();

                if (dr == DialogResult.OK)
                {
                    _TSDefaults = frmSliderConfig.TSDefaults;
                    UpdateRange();
                    RefreshDockWin();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " "
                       + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                       (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }

        /// <summary>
        /// Builds starting defaults with no layer, a six-month outer range around today and a
        /// zero-width analysis window, disables the controls, and then calls SetUpEvents.
        /// </summary>
        private void ucCATemporalSlider_Load(object sender, EventArgs e)
        {
            try
            {
                _AppSettings.LoadAppSettings();

                //Set up initial control
                rangeTracker.Properties.Minimum = 0;
                // Slider maximum is the number of whole days from three months before today to
                // three months after, matching the StartDateRange and EndDateRange set below.
                rangeTracker.Properties.Maximum = DateTime.Today.AddMonths(3).Subtract(DateTime.Today.AddMonths(-3)).Days;
                _TSDefaults = new TemporalSliderDefaults();
                _TSDefaults.Layer = null;
                _TSDefaults.DateFormatStamp = true;
                _TSDefaults.DateRecordingSingle = true;
                _TSDefaults.StartDateFld = null;
                _TSDefaults.EndDateFld = null;
                _TSDefaults.FromTimeFld = null;
                _TSDefaults.ToTimeFld = null;
                _TSDefaults.StartDateRange = DateTime.Today.AddMonths(-3).ToShortDateString();
                _TSDefaults.EndDateRange = DateTime.Today.AddMonths(3).ToShortDateString();
                // Both analysis dates start at the range start, so the initial window has zero
                // width at the left end.
                _TSDefaults.AnalysisStartDateRange = DateTime.Today.AddMonths(-3).ToShortDateString();
                _TSDefaults.AnalysisEndDateRange = DateTime.Today.AddMonths(-3).ToShortDateString();
                _TSDefaults.IntervalUsed = 0;

                rangeTracker.Enabled = false;
                this.panel1.Enabled = false;
                this.panel2.Enabled = false;
                btnSliderConfig.Enabled = false;
                chkApplySelection.Enabled = false;

                // With Layer null, ValidateSettings returns false, so this only unchecks the apply
                // box and the controls stay disabled.
                UpdateControl();

                SetUpEvents();
            }
            catch (Exception ex)
            {
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " "
                       + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                       (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }

        /// <summary>
        /// Only checking the box runs ApplySlider and can build a selection; unchecking runs
        /// nothing here.
        /// </summary>
        private void chkApplySelection_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (chkApplySelection.Checked)
                    ApplySlider();
            }
            catch (Exception ex)
            {
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " "
                       + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                       (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
           
        }

        /// <summary>
        /// ApplySlider first writes the new analysis dates into _TSDefaults; the pickers are then
        /// set from those strings. The start picker is set before the end picker, and each
        /// assignment can run that picker's ValueChanged handler, which clamps it against the other
        /// picker's current value.
        /// </summary>
        private void rangeTracker_EditValueChanged(object sender, EventArgs e)
        {
            try
            {
                ApplySlider();

                dtpStartDate.Value = DateTime.Parse(_TSDefaults.AnalysisStartDateRange);
                dtpEndDate.Value = DateTime.Parse(_TSDefaults.AnalysisEndDateRange);
            }
            catch (Exception ex)
            {
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " "
                       + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                       (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }

        /// <summary>
        /// Keeps the end date from falling before the start date. Assigning the clamped value
        /// raises this handler again with a valid value. The end day offset then replaces only the
        /// slider's upper value.
        /// </summary>
        private void dtpEndDate_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                if (!_pauseDTP)
                {
                    if (dtpEndDate.Value < dtpStartDate.Value)
                        dtpEndDate.Value = dtpStartDate.Value;

                    // Whole days from the range start; if StartDateRange is day D and the end
                    // picker shows D plus 10 days, the slider end becomes 10.
                    int sliderEndValue = dtpEndDate.Value.Subtract(DateTime.Parse(_TSDefaults.StartDateRange)).Days;

                    DevExpress.XtraEditors.Repository.TrackBarRange trackRange = new DevExpress.XtraEditors.Repository.TrackBarRange(rangeTracker.Value.Minimum, sliderEndValue);
                    rangeTracker.Value = trackRange;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " "
                       + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                       (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }

        /// <summary>
        /// Mirror of the end-date handler: clamps the start to the end picker's value, then
        /// replaces only the slider's lower value with the day offset.
        /// </summary>
        private void dtpStartDate_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                if (!_pauseDTP)
                {
                    if (dtpStartDate.Value > dtpEndDate.Value)
                        dtpStartDate.Value = dtpEndDate.Value;

                    int sliderStartValue = dtpStartDate.Value.Subtract(DateTime.Parse(_TSDefaults.StartDateRange)).Days;

                    DevExpress.XtraEditors.Repository.TrackBarRange trackRange = new DevExpress.XtraEditors.Repository.TrackBarRange(sliderStartValue, rangeTracker.Value.Maximum);
                    rangeTracker.Value = trackRange;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " "
                       + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                       (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }

        /// <summary>
        /// Clears the dropdown flag before applying, so the date picked in the calendar can now
        /// build a selection if the apply box is checked.
        /// </summary>
        private void dtp_CloseUp(object sender, EventArgs e)
        {
            try
            {
                _userInteractingWithDTPicker = false;
                ApplySlider();     
            }
            catch (Exception ex)
            {
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " "
                       + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                       (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }

        private void dtp_DropDown(object sender, EventArgs e)
        {
            try
            {
                _userInteractingWithDTPicker = true;    
            }
            catch (Exception ex)
            {
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " "
                       + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                       (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }

        # region [Private Functions]
        /// <summary>
        /// Opens help for this control, passing the application's window handle.
        /// </summary>
        private void btnHelp_Click(object sender, EventArgs e)
        {
            CAUtility.ShowHelp(_app.hWnd, 3009);
        }

        #region [Control setup]

        /// <summary>
        /// Unchecking the apply box comes first, so the UpdateRange call below does not build a
        /// selection through the slider's change event.
        /// </summary>
        private void UpdateControl()
        {
            chkApplySelection.Checked = false;

            if (ValidateSettings())
            {
                chkApplySelection.Enabled = true;
                panel1.Enabled = true;
                panel2.Enabled = true;
                rangeTracker.Enabled = true;
                btnSliderConfig.Enabled = true;

                UpdateRange();
            }
        }

        /// <summary>
        /// Turns the slider's two day offsets into analysis dates. If StartDateRange is day D and
        /// the slider holds (5, 12), the analysis range is D+5 to D+12, stored as short-date
        /// strings. Runs on slider changes, picker close-up and checking the apply box.
        /// </summary>
        public void ApplySlider()
        {
            DateTime rootDT;
            int sliderStart, sliderEnd;
            sliderStart = rangeTracker.Value.Minimum;
            sliderEnd = rangeTracker.Value.Maximum;

            // Dates are stored with ToShortDateString and read back with DateTime.Parse, and both
            // use the current culture.
            rootDT = DateTime.Parse(_TSDefaults.StartDateRange);
            _TSDefaults.AnalysisStartDateRange = rootDT.AddDays(sliderStart).ToShortDateString();
            _TSDefaults.AnalysisEndDateRange = rootDT.AddDays(sliderEnd).ToShortDateString();

            // The selection object is created on every call, but CreateSelection runs only while
            // the box is checked and no picker dropdown is open.
            CASliderDateTimeSelection sliderSelection = new CASliderDateTimeSelection(_AppSettings, _app, _TSDefaults);
            if (chkApplySelection.Checked & !_userInteractingWithDTPicker)
            {
                sliderSelection.CreateSelection();
            }
        }

        # endregion [Control setup]

        /// <summary>
        /// Update the slider and date pickers to the configured date range
        /// </summary>
        private void UpdateRange()
        {
            // move the slider range to match the new dates
            rangeTracker.Properties.Maximum = DateTime.Parse(_TSDefaults.EndDateRange).Subtract(DateTime.Parse(_TSDefaults.StartDateRange)).Days;
            // If analysis dates are outside the new limits, set them to start date
            if (!(DateTime.Parse(_TSDefaults.AnalysisStartDateRange) > DateTime.Parse(_TSDefaults.StartDateRange) &
                    DateTime.Parse(_TSDefaults.AnalysisStartDateRange) < DateTime.Parse(_TSDefaults.EndDateRange)))
            {
                // Any analysis start not strictly between the range start and end, including one
                // equal to either end, is moved to the range start.
                _TSDefaults.AnalysisStartDateRange = DateTime.Parse(_TSDefaults.StartDateRange).ToShortDateString();
            }
            // The analysis end is moved to the range start if it is not strictly inside the range
            // or if it comes before the analysis start; for example, an end equal to EndDateRange
            // becomes the range start.
            if (!(DateTime.Parse(_TSDefaults.AnalysisEndDateRange) > DateTime.Parse(_TSDefaults.StartDateRange) &
                    DateTime.Parse(_TSDefaults.AnalysisEndDateRange) < DateTime.Parse(_TSDefaults.EndDateRange)) ||
                    DateTime.Parse(_TSDefaults.AnalysisEndDateRange) < DateTime.Parse(_TSDefaults.AnalysisStartDateRange))
            {
                _TSDefaults.AnalysisEndDateRange = DateTime.Parse(_TSDefaults.StartDateRange).ToShortDateString();
            }

            // IntervalUsed 0, 1 and 2 give tick spacing of 1, 7 and 30 days; any other value keeps
            // the current tick frequency.
            if (_TSDefaults.IntervalUsed == 0)
                rangeTracker.Properties.TickFrequency = 1;
            else if (_TSDefaults.IntervalUsed == 1)
                rangeTracker.Properties.TickFrequency = 7;
            else if (_TSDefaults.IntervalUsed == 2)
                rangeTracker.Properties.TickFrequency = 30;

            // Handlers are paused while bounds change, because every Value assignment below would
            // otherwise recompute the slider from partial data.
            _pauseDTP = true;

            // MaxDate is widened first so the new MinDate can never be above the old MaxDate,
            // which DateTimePicker rejects with an exception. Value is then moved to the new
            // minimum before the maximum is narrowed, so it stays inside the new bounds.
            dtpStartDate.MaxDate = DateTimePicker.MaximumDateTime;
            dtpStartDate.MinDate = DateTime.Parse(_TSDefaults.StartDateRange);
            dtpStartDate.Value = dtpStartDate.MinDate;
            dtpStartDate.MaxDate = DateTime.Parse(_TSDefaults.EndDateRange);

            dtpEndDate.MaxDate = DateTimePicker.MaximumDateTime;
            dtpEndDate.MinDate = DateTime.Parse(_TSDefaults.StartDateRange);
            dtpEndDate.Value = dtpEndDate.MinDate;
            dtpEndDate.MaxDate = DateTime.Parse(_TSDefaults.EndDateRange);

            // The analysis dates were forced inside the bounds above, so these assignments fit the
            // pickers' new MinDate and MaxDate.
            dtpStartDate.Value = DateTime.Parse(_TSDefaults.AnalysisStartDateRange);
            dtpEndDate.Value = DateTime.Parse(_TSDefaults.AnalysisEndDateRange);
            _pauseDTP = false;

            // Offsets are read back from the pickers after unpausing, so the slider reflects the
            // values the pickers actually accepted.
            int sliderStartValue = dtpStartDate.Value.Subtract(DateTime.Parse(_TSDefaults.StartDateRange)).Days;
            int sliderEndValue = dtpEndDate.Value.Subtract(DateTime.Parse(_TSDefaults.StartDateRange)).Days;

            DevExpress.XtraEditors.Repository.TrackBarRange trackRange = new DevExpress.XtraEditors.Repository.TrackBarRange(sliderStartValue, sliderEndValue);
            // Assigning the range can raise rangeTracker_EditValueChanged, so ApplySlider may run
            // after this and build a selection if the apply box is checked.
            rangeTracker.Value = trackRange;
            
        }

        /// <summary>
        /// Returns true only when the named layer is found in the map as a feature layer and each
        /// required field is found by alias (a negative index means not found). A start date field
        /// is always required. A separate end date field is required when DateRecordingSingle is
        /// false, a from-time field when DateFormatStamp is false, and a to-time field when both
        /// are false.
        /// </summary>
        private bool ValidateSettings()
        {
            if (!(string.IsNullOrEmpty(_TSDefaults.Layer)))
            {
                ILayer lyr = CAUtility.ReturnLayerFromMap(_TSDefaults.Layer, ref _app);
                
                // A layer that is not found or is not a feature layer fails this check and returns
                // false.
                if (lyr is IFeatureLayer)
                {
                    IFeatureLayer pFLayer = (IFeatureLayer)lyr;
                    ITableFields pTFields = (ITableFields)pFLayer;

                    //Learn start date field
                    if (string.IsNullOrEmpty(_TSDefaults.StartDateFld) || CAUtility.FindFieldByAlias(pTFields, _TSDefaults.StartDateFld) < 0)
                        return false;

                    //Learn end date field
                    if (!_TSDefaults.DateRecordingSingle)
                    {
                        if (string.IsNullOrEmpty(_TSDefaults.EndDateFld) || CAUtility.FindFieldByAlias(pTFields, _TSDefaults.EndDateFld) < 0)
                            return false;
                    }

                    //Learn time start date field
                    if (!_TSDefaults.DateFormatStamp)
                    {
                        if (string.IsNullOrEmpty(_TSDefaults.FromTimeFld) || CAUtility.FindFieldByAlias(pTFields, _TSDefaults.FromTimeFld) < 0)
                            return false;
                    }

                    //Learn time end date field
                    if (!_TSDefaults.DateRecordingSingle & !_TSDefaults.DateFormatStamp)
                    {
                        if (string.IsNullOrEmpty(_TSDefaults.ToTimeFld) || CAUtility.FindFieldByAlias(pTFields, _TSDefaults.ToTimeFld) < 0)
                            return false;
                    }

                    return true;
                }
                else
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Finds the dockable window with this fixed UID through the application's window manager,
        /// then hides it and shows it again.
        /// </summary>
        private void RefreshDockWin()
        {
            try
            {
                IDockableWindowManager dockableWindowManager = (IDockableWindowManager)_app;
                ESRI.ArcGIS.esriSystem.UID pDockableWindowID = new ESRI.ArcGIS.esriSystem.UIDClass();
                pDockableWindowID.Value = "{D486FDA5-1661-4438-921D-E5B7AB550186}";

                ESRI.ArcGIS.Framework.IDockableWindow dockableWindow = dockableWindowManager.GetDockableWindow(pDockableWindowID);
                dockableWindow.Show(false);
                dockableWindow.Show(true);

            }
            catch (Exception ex)
            {
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " "
                    + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }
        /// <summary>
        /// The item argument is not used. Controls are only ever disabled here; enabling them again
        /// is left to UpdateControl or the data configuration dialog.
        /// </summary>
        private void OnTOCAddDelete(object item)
        {
            try
            {
                if (!ValidateSettings())
                {
                    chkApplySelection.Enabled = false;
                    panel1.Enabled = false;
                    panel2.Enabled = false;
                    rangeTracker.Enabled = false;
                    btnSliderConfig.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " "
                       + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                       (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }

        /// <summary>
        /// Same check as OnTOCAddDelete: if the settings stop validating, for example because the
        /// configured layer or a field can no longer be found, the slider controls are disabled.
        /// </summary>
        private void OnContentsChanged()
        {
            try
            {
                if (!ValidateSettings())
                {
                    chkApplySelection.Enabled = false;
                    panel1.Enabled = false;
                    panel2.Enabled = false;
                    rangeTracker.Enabled = false;
                    btnSliderConfig.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " "
                       + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                       (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }

        #endregion [Private Functions]
    }
}
