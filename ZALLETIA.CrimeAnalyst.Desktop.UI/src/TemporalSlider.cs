/*
 * Runs a date-range selection on one map layer in ArcMap. TemporalSliderDefaults holds the
 * slider's settings (layer name, field names, date range strings, interval) and converts them to
 * and from an ArcObjects property set. In CreateSelection, CASliderDateTimeSelection uses those
 * settings to find the named layer and to resolve the configured date and time fields through
 * SetupSearchConditions. It then gives DateTimeSelection a cursor over every row and an empty ID
 * selection set to fill. Finally it applies the filled set as the layer's selection and redraws
 * it. The second SetupSearchConditions overload resolves only the fields and flags, without
 * parsing the analysis dates.
 */
using System;
using System.Windows.Forms;

using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;

using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Tools;

namespace ZALLETIA.CrimeAnalyst.Desktop.UI
{
    /// <summary>
    /// Settings for one temporal slider selection; the field names are looked up through
    /// CAUtility.FindFieldByAlias, and the analysis range strings are parsed with DateTime.Parse.
    /// </summary>
    public struct TemporalSliderDefaults
    {
        public string Layer;
        /// <summary>
        /// When false, SetupSearchConditions treats the date and the time as separate fields, and
        /// its seperateDateTime flag is the negation of this value.
        /// </summary>
        public bool DateFormatStamp;
        /// <summary>
        /// When false, an end date field is looked up as well; when both this and DateFormatStamp
        /// are false, the from and to time fields are looked up too.
        /// </summary>
        public bool DateRecordingSingle;
        public string StartDateFld;
        public string EndDateFld;
        public string FromTimeFld;
        public string ToTimeFld;
        public string StartDateRange;
        public string EndDateRange;
        /// <summary>
        /// Parsed into the lower search bound by the first SetupSearchConditions overload; null
        /// leaves the bound at DateTime.MinValue.
        /// </summary>
        public string AnalysisStartDateRange;
        /// <summary>
        /// Parsed into the upper search bound; null leaves the bound at DateTime.MaxValue.
        /// </summary>
        public string AnalysisEndDateRange;
        public int IntervalUsed;

        /// <summary>
        /// Reads the same twelve keys that GetPropertySet writes and casts each value; a value
        /// stored with another type makes the cast throw, and a null under DateFormatStamp,
        /// DateRecordingSingle or IntervalUsed cannot be unboxed to a value type.
        /// </summary>
        public TemporalSliderDefaults(IPropertySet propSet)
        {
            this.Layer = (string)propSet.GetProperty("Layer");
            this.DateFormatStamp = (bool)propSet.GetProperty("DateFormatStamp");
            this.DateRecordingSingle = (bool)propSet.GetProperty("DateRecordingSingle");
            this.StartDateFld = (string)propSet.GetProperty("StartDateFld");
            this.EndDateFld = (string)propSet.GetProperty("EndDateFld");
            this.FromTimeFld = (string)propSet.GetProperty("FromTimeFld");
            this.ToTimeFld = (string)propSet.GetProperty("ToTimeFld");
            this.StartDateRange = (string)propSet.GetProperty("StartDateRange");
            this.EndDateRange = (string)propSet.GetProperty("EndDateRange");
            this.AnalysisStartDateRange = (string)propSet.GetProperty("AnalysisStartDateRange");
            this.AnalysisEndDateRange = (string)propSet.GetProperty("AnalysisEndDateRange");
            this.IntervalUsed = (int)propSet.GetProperty("IntervalUsed");
        }

        public IPropertySet GetPropertySet()
        {
            // Writes the same twelve key names the constructor reads, so a saved set can be read
            // back into a struct with the same field values.
            IPropertySet propSet = (IPropertySet)new PropertySetClass();

            propSet.SetProperty("Layer", this.Layer);
            propSet.SetProperty("DateFormatStamp", this.DateFormatStamp);
            propSet.SetProperty("DateRecordingSingle", this.DateRecordingSingle);
            propSet.SetProperty("StartDateFld", this.StartDateFld);
            propSet.SetProperty("EndDateFld", this.EndDateFld);
            propSet.SetProperty("FromTimeFld", this.FromTimeFld);
            propSet.SetProperty("ToTimeFld", this.ToTimeFld);
            propSet.SetProperty("StartDateRange", this.StartDateRange);
            propSet.SetProperty("EndDateRange", this.EndDateRange);
            propSet.SetProperty("AnalysisStartDateRange", this.AnalysisStartDateRange);
            propSet.SetProperty("AnalysisEndDateRange", this.AnalysisEndDateRange);
            propSet.SetProperty("IntervalUsed", this.IntervalUsed);

            return propSet;
        }
    }

    public class CASliderDateTimeSelection
    {
        /// <summary>
        /// Resource section for this class's messages; the dialog titles come from the CrimeAnalyst
        /// section instead.
        /// </summary>
        private const string c_resources = "TemporalSlider";
        private CAApplicationSettings _appSettings = null;
        private IApplication _app = null;
        /// <summary>
        /// Copy of the settings taken at construction; because the struct is a value type, later
        /// changes to the caller's variable do not reach this object.
        /// </summary>
        private TemporalSliderDefaults _TSDefaults;
        private CAResourceManager _resourceManager = CAResourceManager.Instance;

        //constructor
        public CASliderDateTimeSelection(CAApplicationSettings appSettings, IApplication app, TemporalSliderDefaults tsDefaults)
        {
            // Stores the settings and the application only; the layer and its fields are not
            // looked up until CreateSelection runs.
            _appSettings = appSettings;
            _app = app;
            _TSDefaults = tsDefaults;       
        }

        //destructor
        ~CASliderDateTimeSelection()
        {
            // Finalizer that drops the references to the application and settings when the object
            // is collected.
            _app = null;
            _appSettings = null;
        }

        //This function is fired by the Command.
        public void CreateSelection()
        {
            // The cursor is changed first and the finally block restores it, so it is reset on the
            // early returns for a missing layer or a bad date range and when an exception escapes.
            IMouseCursor pMouseCursor = new MouseCursorClass();

            try
            {
                //Change the cursor
                pMouseCursor.SetCursor(2);

                IMxDocument pMxDoc = (IMxDocument)_app.Document;
                IActiveView pActiveView = pMxDoc.ActiveView;

                IFeatureLayer pFeatLyr = null;
                // Looks the layer up by the name in the settings; when none is found the user gets
                // a message and no selection is made.
                pFeatLyr = (IFeatureLayer)CAUtility.ReturnLayerFromMap(_TSDefaults.Layer, ref _app);
                if (pFeatLyr == null)
                {
                    MessageBox.Show((string)_resourceManager.GetResource(c_resources, "LayerNotFound"),
                                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    return;
                }

                IDisplayTable pDisplayTable = (IDisplayTable)pFeatLyr;
                // A null filter returns every row of the display table, and DateTimeSelection
                // scans this cursor to decide which rows to select; the true argument asks for a
                // recycling cursor, whose row object is reused on each fetch.
                ICursor pOrigFeatCursor = (ICursor)pDisplayTable.SearchDisplayTable(null, true);
                IFeatureSelection pFeatSelection = (IFeatureSelection)pFeatLyr;

                //Create a new query filter.
                IQueryFilter pQFilter = new QueryFilterClass();
                // An object ID of -1 combined with esriSelectionOptionEmpty gives an empty ID-set
                // selection tied to the display table, which DateTimeSelection then fills.
                pQFilter.WhereClause = pDisplayTable.DisplayTable.OIDFieldName + " = " + "-1";

                //Start from an empty selection set
                ISelectionSet pSelectionSet = pDisplayTable.SelectDisplayTable(pQFilter, esriSelectionType.esriSelectionTypeIDSet,
                    esriSelectionOption.esriSelectionOptionEmpty, null);

                ITableFields pTableFields = (ITableFields)pFeatLyr;
                DateFieldTypes fieldTypes;
                DateFieldIndexes fieldIndexes;
                DateSearchParameters searchParams;
                DateSearchValues searchValues;

                // set up the search conditions
                bool ret = SetupSearchConditions(pTableFields, out fieldIndexes, out fieldTypes, out searchParams, out searchValues);
                // False means the dates cannot be used, because the from date is later than the to
                // date; the user has already seen a message, so the method just leaves.
                if (!ret)  // there is something wrong - eg. different date range
                    return;

                //Crime analyst code
                DateTimeSelection pDateTimeSelection = new DateTimeSelection(_appSettings);
                // The selection set is passed by ref and filled with the rows that match the field
                // indexes, field types, flags and bounds set up above.
                pDateTimeSelection.GetSelectionDateTime(pOrigFeatCursor, ref pSelectionSet, fieldTypes, fieldIndexes, searchParams, searchValues);

                ISelectionSet selection = pSelectionSet;
                // The selection phase is refreshed both before and after the selection is
                // replaced, so the old highlight is cleared and the new one drawn;
                // SelectionChanged then notifies listeners of the layer's selection.
                pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeoSelection, null, null);
                pFeatSelection.SelectionSet = selection;
                pFeatSelection.SelectionChanged();
                pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeoSelection, null, null);

                // Updates the table of contents so it shows the new selection.
                pMxDoc.UpdateContents();

            }
            finally
            {
                //Change the cursor back to a pointer
                pMouseCursor.SetCursor(0);
            }
        }

        /// <summary>
        /// Resolves the configured date and time fields in the layer and builds the search flags
        /// and bounds; it returns false only when the parsed from date is later than the to date. A
        /// field index of -1 means the field is either not used or not found, and each type flag is
        /// true only for a found field of date type.
        /// </summary>
        public bool SetupSearchConditions(ITableFields fields, out DateFieldIndexes dateFieldIndexes, out DateFieldTypes dateFieldTypes, out DateSearchParameters searchParams,
                                            out DateSearchValues searchValues)
        {
            bool weekselected = false;
            DateTime fromdate = DateTime.MinValue; // from date
            DateTime todate = DateTime.MaxValue; // to date

            string datefield;
            string toDateField;
            bool isDateRecordingSingle = !_TSDefaults.DateFormatStamp;
            bool isDisplayToDate = !_TSDefaults.DateRecordingSingle;
            string fromtimefield;
            // Time fields are used only when the date is not a stamp and an end date is recorded,
            // which means both DateFormatStamp and DateRecordingSingle are false; any other pair
            // gives false.
            bool isDateStampSeperate = ((!_TSDefaults.DateFormatStamp) && (!_TSDefaults.DateRecordingSingle));
            string totimefield;
            
            //set search date
            datefield = _TSDefaults.StartDateFld;
            toDateField = _TSDefaults.EndDateFld;
            fromtimefield = _TSDefaults.FromTimeFld;
            totimefield = _TSDefaults.ToTimeFld;

            bool searchbydate = true; //search by date using date/dates
            // DateTime.Parse uses the current culture and throws FormatException for text it
            // cannot read; only a null string keeps the open default bound.
            if (_TSDefaults.AnalysisStartDateRange != null)
                fromdate = DateTime.Parse(_TSDefaults.AnalysisStartDateRange); // search from
            if (_TSDefaults.AnalysisEndDateRange != null)
                todate = DateTime.Parse(_TSDefaults.AnalysisEndDateRange); // search to

            bool searchbyasdates = false; // search by dates
            bool searchbytime = false;
            bool rangedate = true; // date range
            bool seperatedatetime = (!_TSDefaults.DateFormatStamp); // search by separate date time

            //Date info
            dateFieldIndexes = new DateFieldIndexes();
            dateFieldTypes = new DateFieldTypes();
            searchParams = new DateSearchParameters();
            searchValues = new DateSearchValues();

            dateFieldTypes.dateFieldFD = false;
            dateFieldTypes.dateFieldTD = false;
            dateFieldTypes.dateFieldFT = false;
            dateFieldTypes.dateFieldTT = false;

            dateFieldIndexes.fromTimeFieldInd = -1;
            dateFieldIndexes.toTimeFieldInd = -1;
            dateFieldIndexes.toDateFieldInd = -1;

            // The from date field is always looked up; the end date field is looked up only when
            // dates are recorded as a range, otherwise its index stays -1.
            dateFieldIndexes.fromDateFieldInd = CAUtility.FindFieldByAlias(fields, datefield);
            if (isDisplayToDate)
            {
                dateFieldIndexes.toDateFieldInd = CAUtility.FindFieldByAlias(fields, toDateField);
            }
            else
            {
                dateFieldIndexes.toDateFieldInd = -1;
            }

            // The index is checked before get_Field, so a missing field (index -1) is never read;
            // a found field of another type leaves the flag false.
            if (dateFieldIndexes.fromDateFieldInd != -1
                    && fields.get_Field(dateFieldIndexes.fromDateFieldInd).Type == esriFieldType.esriFieldTypeDate)
            {
                dateFieldTypes.dateFieldFD = true;
            }
            if (dateFieldIndexes.toDateFieldInd != -1
                    && fields.get_Field(dateFieldIndexes.toDateFieldInd).Type == esriFieldType.esriFieldTypeDate)
            {
                dateFieldTypes.dateFieldTD = true;
            }

            //Time
            if (isDateStampSeperate)
            {
                // With a date stamp or a single recorded date, both time indexes stay -1 and both
                // time type flags stay false.
                dateFieldIndexes.fromTimeFieldInd = CAUtility.FindFieldByAlias(fields, fromtimefield);
            }
            else
            {
                dateFieldIndexes.fromTimeFieldInd = -1;
            }

            if (isDateStampSeperate)
            {
                dateFieldIndexes.toTimeFieldInd = CAUtility.FindFieldByAlias(fields, totimefield);
            }
            else
            {
                dateFieldIndexes.toTimeFieldInd = -1;
            }

            if (dateFieldIndexes.fromTimeFieldInd != -1
                    && fields.get_Field(dateFieldIndexes.fromTimeFieldInd).Type == esriFieldType.esriFieldTypeDate)
            {
                dateFieldTypes.dateFieldFT = true;
            }
            if (dateFieldIndexes.toTimeFieldInd != -1
                    && fields.get_Field(dateFieldIndexes.toTimeFieldInd).Type == esriFieldType.esriFieldTypeDate)
            {
                dateFieldTypes.dateFieldTT = true;
            }


            //Get search values
            if (searchbydate) // search by date
            {
                searchValues.searchFromDate = fromdate;
                // With rangedate true, the upper bound is the parsed end date rather than a copy
                // of the from date.
                if (rangedate) // search between date
                {
                    searchValues.searchToDate = todate;

                    // Worked example: when neither analysis string is set, from is
                    // DateTime.MinValue and to is DateTime.MaxValue, so CompareTo returns a
                    // negative number and the check passes; only a start that parses later than
                    // the end returns false.
                    if (searchValues.searchFromDate.CompareTo(searchValues.searchToDate) > 0)
                    {
                        System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource(c_resources, "GreaterDateError"), 
                                                            (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                        return false;
                    }
                }
                else
                {
                    // Single-date case: both bounds fall on the from date.
                    searchValues.searchToDate = searchValues.searchFromDate;

                }

                //convert from crime analyst format to arcgis format
                searchValues.searchFromDateComb = new DateTime(searchValues.searchFromDate.Year, searchValues.searchFromDate.Month,
                                                            searchValues.searchFromDate.Day, searchValues.searchFromTime.Hours,
                                                            searchValues.searchFromTime.Minutes, 0);


                // Like the from bound above, this takes year, month and day from the date and
                // hours and minutes from the time value, with seconds set to 0; this method never
                // assigns searchFromTime or searchToTime, so the time parts are whatever the new
                // DateSearchValues holds.
                searchValues.searchToDateComb = new DateTime(searchValues.searchToDate.Year, searchValues.searchToDate.Month,
                                                            searchValues.searchToDate.Day, searchValues.searchToTime.Hours,
                                                            searchValues.searchToTime.Minutes, 0);
                
            }

            // These flags tell DateTimeSelection to search by date range, with date and time in
            // separate fields when DateFormatStamp is false; the week, by-dates and by-time
            // searches are switched off.
            searchParams.checkByDate = searchbydate;
            searchParams.checkByDateTimes = searchbyasdates;
            searchParams.checkByTime = searchbytime;
            searchParams.checkByWeek = weekselected;
            searchParams.rangeDate = rangedate;
            searchParams.seperateDateTime = seperatedatetime;
            return true;
        }

        //Overload that sets up the search conditions without search values
         public bool SetupSearchConditions(ITableFields fields, 
                                                out DateFieldIndexes dateFieldIndexes, 
                                                out DateFieldTypes dateFieldTypes,
                                                out DateSearchParameters searchParams)
        {                
            // Does the same field and flag resolution as the overload above, for callers that need
            // only the indexes, types and parameters; no analysis dates are parsed, so it never
            // fails on dates and always returns true.
            bool weekselected = false;

            string datefield;
            string toDateField;
            bool isDateRecordingSingle = !_TSDefaults.DateFormatStamp;
            bool isDisplayToDate = !_TSDefaults.DateRecordingSingle;
            string fromtimefield;
            bool isDateStampSeperate = ((!_TSDefaults.DateFormatStamp) && (!_TSDefaults.DateRecordingSingle));
            string totimefield;
            
            //set search date
            datefield = _TSDefaults.StartDateFld;
            toDateField = _TSDefaults.EndDateFld;
            fromtimefield = _TSDefaults.FromTimeFld;
            totimefield = _TSDefaults.ToTimeFld;

            bool searchbydate = true; //search by date using date/dates
           
            bool searchbyasdates = false; // search by dates
            bool searchbytime = false;
            bool rangedate = true; // date range
            bool seperatedatetime = (!_TSDefaults.DateFormatStamp); // search by separate date time

            //Date info
            dateFieldIndexes = new DateFieldIndexes();
            dateFieldTypes = new DateFieldTypes();
            searchParams = new DateSearchParameters();

            dateFieldTypes.dateFieldFD = false;
            dateFieldTypes.dateFieldTD = false;
            dateFieldTypes.dateFieldFT = false;
            dateFieldTypes.dateFieldTT = false;

            dateFieldIndexes.fromTimeFieldInd = -1;
            dateFieldIndexes.toTimeFieldInd = -1;
            dateFieldIndexes.toDateFieldInd = -1;

            // The field lookup follows the same rules as the first overload: the from date is
            // always looked up, and the end date only when a range is recorded.
            dateFieldIndexes.fromDateFieldInd = CAUtility.FindFieldByAlias(fields, datefield);
            if (isDisplayToDate)
            {
                dateFieldIndexes.toDateFieldInd = CAUtility.FindFieldByAlias(fields, toDateField);
            }
            else
            {
                dateFieldIndexes.toDateFieldInd = -1;
            }

            if (dateFieldIndexes.fromDateFieldInd != -1
                    && fields.get_Field(dateFieldIndexes.fromDateFieldInd).Type == esriFieldType.esriFieldTypeDate)
            {
                dateFieldTypes.dateFieldFD = true;
            }
            if (dateFieldIndexes.toDateFieldInd != -1
                    && fields.get_Field(dateFieldIndexes.toDateFieldInd).Type == esriFieldType.esriFieldTypeDate)
            {
                dateFieldTypes.dateFieldTD = true;
            }

            //Time
            if (isDateStampSeperate)
            {
                // Time fields are looked up only under the same condition as above: no date stamp
                // and a recorded end date.
                dateFieldIndexes.fromTimeFieldInd = CAUtility.FindFieldByAlias(fields, fromtimefield);
            }
            else
            {
                dateFieldIndexes.fromTimeFieldInd = -1;
            }

            if (isDateStampSeperate)
            {
                dateFieldIndexes.toTimeFieldInd = CAUtility.FindFieldByAlias(fields, totimefield);
            }
            else
            {
                dateFieldIndexes.toTimeFieldInd = -1;
            }

            if (dateFieldIndexes.fromTimeFieldInd != -1
                    && fields.get_Field(dateFieldIndexes.fromTimeFieldInd).Type == esriFieldType.esriFieldTypeDate)
            {
                dateFieldTypes.dateFieldFT = true;
            }
            if (dateFieldIndexes.toTimeFieldInd != -1
                    && fields.get_Field(dateFieldIndexes.toTimeFieldInd).Type == esriFieldType.esriFieldTypeDate)
            {
                dateFieldTypes.dateFieldTT = true;
            }
        
            // These flag values match those of the first overload, so both overloads describe the
            // same kind of search.
            searchParams.checkByDate = searchbydate;
            searchParams.checkByDateTimes = searchbyasdates;
            searchParams.checkByTime = searchbytime;
            searchParams.checkByWeek = weekselected;
            searchParams.rangeDate = rangedate;
            searchParams.seperateDateTime = seperatedatetime;
            return true;
        }
    }
}
