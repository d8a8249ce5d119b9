/*
 * Edits the temporal slider defaults held in a TemporalSliderDefaults object: the date range goes
 * to a DateRange control and the interval code to three DataInterval radio buttons, and on OK the
 * chosen values are written back to the same object, which TSDefaults exposes. The constructor
 * sets captions and first values, and Load applies the defaults again and checks that the
 * configured layer is in the map. The date range control's AnalyseData event reads every row of
 * that layer, finds the earliest and latest dates, and loads them into the pickers. Closing with
 * OK runs ValidateChildren, and the designer disables AutoValidate, so this is the point where the
 * range check runs.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.AxSHDocVw;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.CatalogUI;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.GeoDatabaseUI;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.CartoUI;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Framework;

namespace ZALLETIA.CrimeAnalyst.Desktop.UI
{
    public partial class frmCATemporalSliderSliderConfig : System.Windows.Forms.Form
    {
        private const string c_resources = "TemporalSlider";
        private const string c_helpTopic = "TS_Slider_Config";
        /// <summary>
        /// Both cursor codes are passed to IMouseCursor.SetCursor in AnalyseData: the first while
        /// rows are read, the second once the range is found.
        /// </summary>
        private const int c_hourglassCursor = 2;
        private const int c_defaultCursor = 0;

        /// <summary>
        /// Size of the dialog in its fixed layout, taken in the constructor after
        /// InitializeComponent, so hiding help restores it even after the user resized the help
        /// view.
        /// </summary>
        private int _formSizeWidth;
        private int _formSizeHeight;

        private IApplication _app;
        private CAApplicationSettings _AppSettings;
        private TemporalSliderDefaults _TSDefaults;

        private CASliderDateTimeSelection _dtSel;
        private CAResourceManager _resourceManager = CAResourceManager.Instance;

        /// <summary>
        /// Gets or sets the Defaults of TemporalSlider configuration parameters.
        /// </summary>
        public TemporalSliderDefaults TSDefaults
        {
            get { return _TSDefaults; }
            set { _TSDefaults = value; }
        }

        /// <summary>
        /// Any exception after InitializeComponent is shown in a message box and not thrown again,
        /// so the dialog is still created, with whatever values were set before the failure.
        /// </summary>
        public frmCATemporalSliderSliderConfig(IApplication pApplication, TemporalSliderDefaults tSDefaults)
        {
            InitializeComponent();
            _app = pApplication;
            try
            {
                _AppSettings = new CAApplicationSettings();
                _AppSettings.LoadAppSettings();

                //Store the Defaults in the class
                _TSDefaults = tSDefaults;

                //Storing the width and height of the form earlier to be used when the help button is hidden or revealed
                _formSizeHeight = this.Height;
                _formSizeWidth = this.Width;

                //Set captions
                this.Text = (string)_resourceManager.GetResource(c_resources, "TempSliderSliderConfigForm_Name");
                btnOK.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "OK");
                btnCancel.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "Cancel");
                this.Icon = (Icon)_resourceManager.GetResource(c_resources, "FunctionIcon");
                picBranding.Image = (Image)_resourceManager.GetBranding();

                //Hide the Help panel
                this.axWebBrowser.Visible = false;
                this.btnShowHelp.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "ShowHelp");

                //Set tooltips
                System.Windows.Forms.Form thisForm = this;
                CAUtility.SetToolTipAndCaptions(c_resources, ref thisForm, ref toolTip);

                //Set Date Range
                this.ccDateRange.dtpStartDate1.Value = DateTime.Parse(_TSDefaults.StartDateRange);
                // The stored strings are read with DateTime.Parse in the current culture and are
                // written elsewhere in this class with ToShortDateString, so they parse back as
                // long as the culture does not change between the two.
                this.ccDateRange.dtpEndDate1.Value = DateTime.Parse(_TSDefaults.EndDateRange);

                //Set Interval
                this.ccDataInterval.radDaily1.Checked = true;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle").ToString());
            }

        }

        #region form events

        /// <summary>
        /// Shows or hides the help view by comparing the button text with the localized ShowHelp
        /// string, so the button caption holds the toggle state. Showing help widens the form by
        /// 288 pixels and makes it sizable. Hiding restores both width and height, because the user
        /// may have resized the form meanwhile.
        /// </summary>
        private void btnShowHelp_Click(object sender, EventArgs e)
        {
            try
            {
                if (btnShowHelp.Text == (string)_resourceManager.GetResource("CrimeAnalyst", "ShowHelp"))
                {
                    //set text
                    btnShowHelp.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "HideHelp");

                    //Stretch and show the Browser Control
                    this.axWebBrowser.Visible = true;
                    this.Width += 288;
                    this.FormBorderStyle = FormBorderStyle.Sizable;


                    //Load and display the webpage
                    ShowHelp(true);
                }
                else
                {
                    //set Text
                    btnShowHelp.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "ShowHelp");

                    //Hide the Browser Control and Resize the form
                    this.axWebBrowser.Visible = false;
                    this.Width = _formSizeWidth;
                    this.Height = _formSizeHeight;
                    this.FormBorderStyle = FormBorderStyle.FixedDialog;
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle").ToString());
            }
        }

        /// <summary>
        /// The designer gives this button DialogResult.Cancel, which closes the dialog. It also
        /// sets CausesValidation to false, and FormClosing skips validation when the result is not
        /// OK, so an invalid range never blocks Cancel.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            return;
        }

        /// <summary>
        /// Load sets the controls from the defaults again, replacing what the constructor set. That
        /// constructor forced Daily; here the interval code decides.
        /// </summary>
        private void frmCATemporalSliderSliderConfig_Load(object sender, EventArgs e)
        {
            try
            {

                //  Date Range
                ccDateRange.dtpStartDate1.Value = DateTime.Parse(this._TSDefaults.StartDateRange);
                ccDateRange.dtpEndDate1.Value = DateTime.Parse(this._TSDefaults.EndDateRange);

                //  Interval
                this.ccDataInterval.radDaily1.Checked = false;
                this.ccDataInterval.radWeekly1.Checked = false;
                this.ccDataInterval.radMonthly1.Checked = false;
                // Codes map 0 to daily, 1 to weekly and 2 to monthly. Any other value leaves all
                // three buttons unchecked, since all three were cleared first.
                if (this._TSDefaults.IntervalUsed == 0) { this.ccDataInterval.radDaily1.Checked = true; }
                else if (this._TSDefaults.IntervalUsed == 1) { this.ccDataInterval.radWeekly1.Checked = true; }
                else if (this._TSDefaults.IntervalUsed == 2) { this.ccDataInterval.radMonthly1.Checked = true; }

                // Test to see if layer exists
                IFeatureLayer pFeatureLayer = (IFeatureLayer)(CAUtility.ReturnLayerFromMap(this._TSDefaults.Layer, ref this._app));
                // A missing layer only shows a message; the dialog still opens with the defaults
                // loaded.
                if (pFeatureLayer == null)
                {
                    System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource(c_resources, "LayerNotFound"),(string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    return;
                }

                
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle").ToString());
            }

        }
        #endregion

        #region private methods
        /// <summary>
        /// Navigate takes its optional COM arguments by reference, so one null object is passed in
        /// all four slots. With show false it navigates to an empty string instead of the help page
        /// for c_helpTopic.
        /// </summary>
        private void ShowHelp(bool show)
        {
            object arg = null;
            if (show == true) axWebBrowser.Navigate(CAUtility.GetPanelHelpPage(c_helpTopic), ref arg, ref arg, ref arg, ref arg);
            else axWebBrowser.Navigate("", ref arg, ref arg, ref arg, ref arg);
        }

        #endregion

        /// <summary>
        /// Writes back to the defaults object when the button is clicked, which happens before
        /// FormClosing runs validation. If no radio button is checked, IntervalUsed keeps its old
        /// value.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            //Settings for Date Range
            _TSDefaults.StartDateRange = this.ccDateRange.dtpStartDate1.Value.ToShortDateString();
            _TSDefaults.EndDateRange = this.ccDateRange.dtpEndDate1.Value.ToShortDateString();

            //Settings for intervals
            if (this.ccDataInterval.radDaily1.Checked) { _TSDefaults.IntervalUsed = 0; }
            else if (this.ccDataInterval.radWeekly1.Checked) { _TSDefaults.IntervalUsed = 1; }
            else if (this.ccDataInterval.radMonthly1.Checked) { _TSDefaults.IntervalUsed = 2; }
        }        

        /// <summary>
        /// Handles the date range control's request to read the range from the data. AnalyseData
        /// stores its result in the defaults object as strings, so on success the pickers are
        /// refreshed by parsing those strings back.
        /// </summary>
        private void ccDateRange_AnalyseData(object sender, EventArgs e)
        {
            try
            {


                // Test to see if layer exists
                IFeatureLayer pFeatureLayer = (IFeatureLayer)(CAUtility.ReturnLayerFromMap(this._TSDefaults.Layer, ref this._app));
                if (pFeatureLayer == null)
                {
                    System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource(c_resources, "LayerNotFound"), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    return;
                }

                if (AnalyseData(pFeatureLayer))
                {
                    ccDateRange.dtpStartDate1.Value = DateTime.Parse(this._TSDefaults.StartDateRange);
                    ccDateRange.dtpEndDate1.Value = DateTime.Parse(this._TSDefaults.EndDateRange);
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource(c_resources, "ErrorAnalysing"), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    return;
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle").ToString());
            }
        }

        /// <summary>
        /// Returns false if search conditions cannot be set up or if no row gives a usable date; on
        /// true, the start and end range and the analysis start and end range are all set to the
        /// same minimum and maximum.
        /// </summary>
        private System.Boolean AnalyseData(IFeatureLayer fLayer)
        {
            IMouseCursor pMousePointer = new MouseCursorClass();
            ICursor pCursor;
            IQueryFilter pQFilter = new QueryFilterClass();

            DateFieldIndexes pDateIndexes;
            DateFieldTypes pDateFieldTypes;
            DateSearchParameters pDateSearchParameters;

            // Sentinels are crossed: the running maximum starts at the lowest date a picker
            // accepts and the running minimum at the highest, so the first real date replaces
            // both.
            System.DateTime fromDateMax = DateTimePicker.MinimumDateTime;
            System.DateTime fromDateMin = DateTimePicker.MaximumDateTime;

            IDisplayTable pDisplayTable;
            System.Boolean result;

            //dates and times
            DateFormatIndexes pDateFormatIdxes;
            IRow pRow;
            System.DateTime fromDate = DateTime.Now;

            //Temporal Slider specific configuration
            CASliderDateTimeSelection tSlider = new CASliderDateTimeSelection(_AppSettings, _app, _TSDefaults);
            IFeatureClass pFClass = fLayer.FeatureClass;
            IFields pFields = pFClass.Fields;
            // The layer is cast to ITableFields and IDisplayTable, so fields and rows come from
            // the layer's display table rather than straight from the feature class.
            ITableFields pTableFields = (ITableFields)fLayer;

            // Show pointer

            pMousePointer.SetCursor(c_hourglassCursor);
            
            // setup project-feature class-table fields
            result = tSlider.SetupSearchConditions(pTableFields, out pDateIndexes, out pDateFieldTypes, out pDateSearchParameters);
            if (result == false) 
            {
                return false;
            }

            // Exctract Data
            pDisplayTable = (IDisplayTable)fLayer;
            // The query filter has no where clause, so every row is returned. The second argument
            // asks for a recycling cursor, which may reuse one row object between NextRow calls,
            // so each row is read before the next call.
            pCursor = pDisplayTable.SearchDisplayTable(pQFilter, true);

            // return all date formats
            pDateFormatIdxes = new DateFormatIndexes();
            // All three format indexes start at -1 and are passed by ref for every row, so
            // GetRecordValues can change them and the changes carry over to later rows.
            pDateFormatIdxes.dateFormatIndex = -1;
            pDateFormatIdxes.dateTimeFormatIndex = -1;
            pDateFormatIdxes.timeFormatIndex = -1;

            // Aggregate Data
            pRow = pCursor.NextRow();
            while (pRow != null)
            {
                DateTimeRecordValues pRecordValues;
                // Rows for which GetRecordValues returns false are skipped and do not affect the
                // range.
                if (CADateTimeUtility.GetRecordValues(ref pRow, ref _AppSettings, pDateFieldTypes, pDateIndexes, pDateSearchParameters, ref pDateFormatIdxes, out pRecordValues) == true)
                {
                    if (pRecordValues.fromDateNotNull) 
                    {
                        fromDate = pRecordValues.fromDate;
                        if (fromDate > fromDateMax)
                        {
                            fromDateMax = fromDate;
                        }
                        if (fromDate < fromDateMin)
                        {
                            fromDateMin = fromDate;
                        }
                    }
                    // A record's to-date counts toward both ends, like its from-date. For example,
                    // if the earliest from-date is on day 3 and one record's to-date is on day 40,
                    // later than any from-date, the range runs from day 3 to day 40.
                    if (pRecordValues.toDateNotNull)
                    {
                        fromDate = pRecordValues.toDate;
                        if (fromDate > fromDateMax)
                        {
                            fromDateMax = fromDate;
                        }
                        if (fromDate < fromDateMin)
                        {
                            fromDateMin = fromDate;
                        }
                    }
                }
                pRow = pCursor.NextRow();
            }

            // Either sentinel still in place means no row gave a non-null date, so there is no
            // range to report.
            if (fromDateMin == DateTimePicker.MaximumDateTime || fromDateMax == DateTimePicker.MinimumDateTime)
            {
                return false;
            }
                                            
            _TSDefaults.StartDateRange = fromDateMin.ToShortDateString();
            _TSDefaults.EndDateRange = fromDateMax.ToShortDateString();

            _TSDefaults.AnalysisStartDateRange = fromDateMin.ToShortDateString();
            _TSDefaults.AnalysisEndDateRange = fromDateMax.ToShortDateString();

            pMousePointer.SetCursor(c_defaultCursor);

            return true;
        }        

        /// <summary>
        /// The end date must fall on a later calendar day than the start date; times are ignored
        /// and the same day fails. Setting Cancel makes ValidateChildren return false, so
        /// FormClosing keeps the form open.
        /// </summary>
        private void ccDateRange_Validating(object sender, CancelEventArgs e)
        {
            System.DateTime endingDate = this.ccDateRange.dtpEndDate1.Value;
            if (endingDate.Date <= this.ccDateRange.dtpStartDate1.Value.Date)
            {
                System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource(c_resources, "ConfigRangeError"), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                e.Cancel = true;
            }
        }


        #region formClosing event

        /// <summary>
        /// Validation runs only for an OK close. The designer disables AutoValidate, so this
        /// explicit ValidateChildren call is what runs the Validating handlers.
        /// </summary>
        private void frmCATemporalSliderSliderConfig_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.DialogResult != DialogResult.OK) return;
            if (!this.ValidateChildren()) e.Cancel = true;
        }

        #endregion


    }
}
