/*
 * Implements a data clock selection tool. A mouse press on the page layout control that hosts the
 * clock picks clock segments, either the one under the cursor or all those inside a dragged rubber
 * envelope. Each segment's label becomes a date or time search value, the dialog's crime records
 * are scanned for rows matching any of them, and the matching object IDs are written into the
 * crime layer's selection. OnCreate must run first, because every mouse handler reads the layout
 * control stored there, and that control's parent must be the frmCADataClockShow dialog, which
 * supplies the feature layer, prior selection, clock style and field settings. OnMouseDown drives
 * the work: it calls SetupSearchValues to build the search values and then GetRecordsToSelect to
 * scan the table, and the shift value decides whether earlier segment picks are kept and whether
 * matches are filtered against the dialog's existing selection.
 */
using System;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Framework;

using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using ZALLETIA.CrimeAnalyst.Tools;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Tools.DataClock;

namespace ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration.Dataclock
{
    /// <summary>
    /// Summary description for Select.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None),
    Guid("1f46b27e-2838-4a72-80ab-51e2868926a9")]
    public class CAToolDCFeatureSelect : ICommand, ITool
    {

        /// <summary>
        /// Resource set name passed to the resource manager for this tool's caption, message,
        /// tooltip and name strings.
        /// </summary>
        private const string c_resources = "DataClock";
        /// <summary>
        /// Field name searched for on the clock segment layer's fields after the layer check.
        /// </summary>
        private const string c_timeField = "Time_ID";
        #region COM Registration Function(s)
        /// <summary>
        /// Adds the class to the ArcMap commands component category when the assembly is registered
        /// for COM; Unreg removes it again.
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

        // A reference to our page layout control
        private AxPageLayoutControl m_pageLayout = null;
        /// <summary>
        /// Shared resource manager instance used for every user-visible string, including the error
        /// dialogs.
        /// </summary>
        private CAResourceManager _resourceManager = CAResourceManager.Instance;

        public CAToolDCFeatureSelect()
        {
        }
        /// <summary>
        /// The finalizer only drops the reference to the layout control; it releases no COM objects
        /// itself.
        /// </summary>
        ~CAToolDCFeatureSelect()
        {
            m_pageLayout = null;
        }

        #region Overridden Class Methods

        /// <summary>
        /// Occurs when this command is clicked.
        /// </summary>
        public void OnClick()
        {
        }

        /// <summary>
        /// Message 
        /// </summary>
        public string Message
        {
            get
            {
                return _resourceManager.GetResource(c_resources, "FeatSelect_Message");
            }
        }

        /// <summary>
        /// Bitmap 
        /// </summary>
        public int Bitmap
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Called when this command is created, retrieves a reference to the map
        /// </summary>
        /// <param name="hook">Object that references the current control
        /// (ie. AxMapControl or AxPageLayoutControl)</param>
        public void OnCreate(object hook)
        {
            // Only a page layout control is accepted. With any other hook the user is told the
            // tool is unavailable and m_pageLayout stays null, while OnMouseDown relies on it
            // being set.
            if (hook is AxPageLayoutControl)
            {// Get a reference to our Active View from our hook object
                m_pageLayout = (AxPageLayoutControl)hook;
            }
            else
            {
                MessageBox.Show(_resourceManager.GetResource(c_resources, "DCFeatSelect_Available"), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }

        /// <summary>
        /// Caption
        /// </summary>
        public string Caption
        {
            get
            {
                return _resourceManager.GetResource(c_resources, "DCFeatSelect_Caption");
            }

        }

        /// <summary>
        /// Tool Tip
        /// </summary>
        public string Tooltip
        {
            get
            {
                return _resourceManager.GetResource(c_resources, "DCFeatSelect_Tooltip");
            }
        }

        /// <summary>
        /// Help context ID
        /// </summary>
        public int HelpContextID
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Name 
        /// </summary>
        public string Name
        {
            get
            {
                return _resourceManager.GetResource(c_resources, "DCFeatSelect_Name");
            }

        }

        /// <summary>
        /// Checked
        /// </summary>
        public bool Checked
        {
            get
            {
                return false;
            }

        }

        /// <summary>
        /// Enabled
        /// </summary>
        public bool Enabled
        {
            get
            {
                // Always enabled, so the tool can be chosen whenever the layout is shown.
                return true;
            }

        }

        /// <summary>
        /// Help file
        /// </summary>
        public string HelpFile
        {
            get
            {
                return _resourceManager.GetResource("CrimeAnalyst", "Helpfile");
            }

        }

        /// <summary>
        /// Current category
        /// </summary>
        public string Category
        {
            get
            {
                return _resourceManager.GetResource("CrimeAnalyst", "Ext_Category");
            }
        }

        #endregion

        #region Overriden Class Events

        /// <summary>
        /// Draws a rubber envelope and selects features from the current layer that fall with the envelope.
        /// </summary>
        /// <param name="button"></param>
        /// <param name="shift"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void OnMouseDown(int button, int shift, int x, int y)
        {

            // Locals are declared outside the try so the finally block can release and clear them
            // on every path, including the early returns.
            IFeature identDataClock_Feature = null;
            IFeatureLayer lyr;
            IFeatureSelection lyr_featSel = null;
            IFeatureSelection crimeDatesFeatSel = null;
            IMouseCursor mouseCursor = new MouseCursorClass();
            IWorkspace scratchWorkspace = null;
            IScratchWorkspaceFactory2 scratchWorkspaceFactory = null;
            ISelectionSet lyrSelectSet = null, lyrSelectSet_new = null;
            IFeatureLayer crimeDatesLyr;
            IDisplayTable displayTable = null;
            ISelectionSet results = null;
            IRubberBand r_rubberBand;
            IEnvelope r_env;
            DateSearchParameters searchParams = new DateSearchParameters();
            DateFormatIndexes dateFormatIndexes = new DateFormatIndexes();
            IGeoFeatureLayer featLyr;
            frmCADataClockShow dlg;
            CAApplicationSettings setting;
            IEnumIDs enumIDs = null;
            ArrayList alSelectedItems = new ArrayList();
            List<int> removeIDs;
            int[] IDs = null;

            try
            {
                // Identify shift key.
                bool add = ((shift == 1) | (shift == 3));
                // Shift values 1 and 3 set add, and 2 and 3 set addToSelection; any other value,
                // such as 0 or 4, leaves both false. For example, shift 3 keeps earlier segment
                // picks and also skips the filtering against the dialog's selection further down.
                bool addToSelection = ((shift == 2) | (shift == 3));

                // Retrieve the full set of records to perform our check on.
                dlg = (frmCADataClockShow)m_pageLayout.Parent;
                // The layout control's parent is cast to the data clock dialog; if the control is
                // hosted anywhere else, the cast throws and the error box is shown.
                setting = dlg.AppSettings;
                // Layer 0 of the layout's focus map is taken as the clock segment layer, and its
                // selection records which segments have been picked.
                crimeDatesLyr = (IFeatureLayer)m_pageLayout.ActiveView.FocusMap.get_Layer(0);
                crimeDatesFeatSel = (IFeatureSelection)crimeDatesLyr;
                ArrayList prevSelectedFeatures = new ArrayList();
                // Without addToSelection the old segment selection is cleared, so only the new
                // pick counts.
                if (!addToSelection)
                {
                    m_pageLayout.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeoSelection, null, null);
                    crimeDatesFeatSel.Clear();
                }
                else
                {
                    // Store off previously selected features if adding to the selection
                    enumIDs = crimeDatesFeatSel.SelectionSet.IDs;
                    // IEnumIDs.Next returns -1 once the IDs run out, which ends the loop. Each ID
                    // is fetched back as a feature so its segment label can be read later.
                    int lyrID = enumIDs.Next();
                    while (lyrID != -1)
                    {
                        prevSelectedFeatures.Add(crimeDatesLyr.FeatureClass.GetFeature(lyrID));
                        lyrID = enumIDs.Next();
                    }
                }

                // Draw an identification rectangle using a RubberEnvelope	
                r_rubberBand = new RubberEnvelopeClass();
                // TrackNew blocks while the user drags and then returns the envelope. A plain
                // click without dragging yields an empty envelope, which is how a point click is
                // told apart from a box.
                r_env = (IEnvelope)r_rubberBand.TrackNew(m_pageLayout.ActiveView.ScreenDisplay, null);

                // Identify the Clicked feature.
                ArrayList arr;
                if (r_env.IsEmpty)
                {//user hasn't drawn a rectangle
                    arr = new ArrayList();
                    // Point click: at most one segment is added, and none if the click misses the
                    // clock.
                    identDataClock_Feature = CAUtility.IdentifySegementOnDataClock(ref m_pageLayout, x, y, true);
                    if (identDataClock_Feature != null)
                        arr.Add(identDataClock_Feature);
                }
                else // user have drawn a rectangle ...
                {
                    arr = CAUtility.IdentifySegementOnDataClock(ref m_pageLayout, ref r_env, true);
                }

                // Earlier picks are appended after the new ones, so with addToSelection the search
                // covers old and new segments together. A segment picked twice simply appears
                // twice, which changes nothing because matching stops at the first hit.
                arr.AddRange(prevSelectedFeatures);

                scratchWorkspaceFactory = new ScratchWorkspaceFactoryClass();
                // The scratch workspace holds the snapshot selection sets created below.
                scratchWorkspace = scratchWorkspaceFactory.DefaultScratchWorkspace;

                // We've selected something,
                // Run through the dates that are attached to the view and search for
                // any dates that fall with the specified time within each day.
                if (arr.Count > 0)
                {
                    // Set global selection on current crime dates layer.
                    lyr = dlg.FeatureLayer;
                    // The crime layer and its current selection come from the dialog, not from the
                    // layout. lyrSelectSet may be null, and in that case the intersection step
                    // below is skipped.
                    lyr_featSel = (IFeatureSelection)lyr;

                    // Get Selection Set
                    lyrSelectSet = dlg.SelectionSet;


                    // The layer must still exist, otherwise we need to make a new one.
                    // This can occur if the user (a) deletes the active layer or 
                    // (b) changes the selection parameters in the configuration dialog box and then clicks 
                    // the Crime Dates button.
                    ILayer baseLayer = (ILayer)lyr;
                    // It is the dialog's own map, not the layout's, that is checked for the crime
                    // layer.
                    IMap activeMap = dlg.ActiveView.FocusMap;

                    // Check that the layer used for searching still exists
                    if (!CAUtility.CheckLayerExists(ref baseLayer, ref activeMap))
                    {
                        // If the layer doesn't exists, ask the user if they want to use the most recently used crime
                        // layer.  This is not possible if the user has changed the selection columns, but is casn be doing
                        // if the user has deleted the layer.  If not then return out of this function.
                        if (MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst2", "OrigLyrRemoved"), _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"),
                            MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
                        {
                            // On Yes, the stored layer object is reconnected through
                            // IDataLayer.Connect and added back to the dialog's map before the
                            // search continues. On No, the method returns and the finally block
                            // still runs.
                            IDataLayer dataLayer = (IDataLayer)baseLayer;
                            dataLayer.Connect(null);
                            activeMap.AddLayer(baseLayer);
                        }
                        else
                        {
                            return;
                        }
                    }


                    // The clock segment layer is looked up again from the layout after the layer
                    // check.
                    crimeDatesLyr = (IFeatureLayer)m_pageLayout.ActiveView.FocusMap.get_Layer(0);
                    int timeFldInd = crimeDatesLyr.FeatureClass.Fields.FindField(c_timeField);

                    // Check the style of clock we are using so we can figure out which method to use in the searching
                    // of the database.
                    DataClockStyle baseDCStyle = (DataClockStyle)dlg.SelectedDCStyle;
                    // Year clocks search by date range only; every other style searches by time of
                    // day and day of week. In both branches all format indexes start at -1 and are
                    // passed by ref to the record reader.
                    if (baseDCStyle == DataClockStyle.Year)
                    {
                        // setup year clock default search:
                        searchParams.checkByDate = true;
                        searchParams.checkByDateTimes = false;
                        searchParams.checkByTime = false;
                        searchParams.checkByWeek = false;

                        searchParams.rangeDate = true;

                        searchParams.seperateDateTime = dlg.SeparateDate;

                        dateFormatIndexes.dateFormatIndex = -1;
                        dateFormatIndexes.dateTimeFormatIndex = -1;
                        dateFormatIndexes.timeFormatIndex = -1;
                    }

                    else
                    {
                        // setup date clock default search:
                        searchParams.checkByDate = false;
                        searchParams.checkByDateTimes = false;
                        searchParams.checkByTime = true;
                        searchParams.checkByWeek = true;

                        searchParams.rangeDate = false;

                        searchParams.seperateDateTime = dlg.SeparateDate;

                        dateFormatIndexes.dateFormatIndex = -1;
                        dateFormatIndexes.dateTimeFormatIndex = -1;
                        dateFormatIndexes.timeFormatIndex = -1;
                    }

                    displayTable = (IDisplayTable)lyr;
                    // A null filter with the Empty option gives an empty snapshot selection set in
                    // the scratch workspace, which will collect the matched IDs.
                    results = displayTable.SelectDisplayTable(null, esriSelectionType.esriSelectionTypeSnapshot, esriSelectionOption.esriSelectionOptionEmpty,
                        scratchWorkspace);

                    if (results.Count != 0)
                    {
                        // The difference of a set with itself is empty, so results always starts
                        // empty even if the call above returned rows.
                        results.Combine(results, esriSetOperation.esriSetDifference, out lyrSelectSet_new);
                        results = lyrSelectSet_new;
                        lyrSelectSet_new = null;
                    }

                    // Segment labels become search values. Null means a label could not be parsed
                    // and the user has already seen the error, so the crime layer's selection is
                    // left untouched.
                    DateSearchValues[] searchArray = SetupSearchValues(arr, dlg.SelectedDCStyle);
                    if (searchArray == null) return;
                    mouseCursor.SetCursor(2);
                    // Scans every row of the crime layer's display table, which is the costly
                    // step.
                    alSelectedItems = GetRecordsToSelect(displayTable, dlg, searchParams, dateFormatIndexes, searchArray);


                    if (alSelectedItems.Count > 0)
                    {
                        IDs = (int[])alSelectedItems.ToArray(typeof(int));
                        // AddList takes a count and the first array element by ref, which is how
                        // an int array is handed to this COM method.
                        results.AddList(alSelectedItems.Count, ref IDs[0]);
                        // When add is false and the dialog holds a prior selection, the new
                        // selection is the intersection of that selection with the matched IDs;
                        // otherwise it is all the matched IDs.
                        if ((!add) & (lyrSelectSet != null))
                        {
                            // Filter the results to include only ones previously selected
                            lyrSelectSet_new = lyrSelectSet.Select(null, esriSelectionType.esriSelectionTypeSnapshot, esriSelectionOption.esriSelectionOptionNormal, scratchWorkspace);

                            // A new snapshot selection is built from the dialog's set, and
                            // unmatched IDs are removed from it. For example, a prior selection
                            // {4, 7, 9} and matches {7, 9, 12} leave {7, 9}; 12 is dropped because
                            // it was not selected before.
                            enumIDs = lyrSelectSet_new.IDs;
                            removeIDs = new List<int>();
                            // The loop is bounded by Count and calls Next once per pass, so each
                            // ID in the snapshot is visited once.
                            for (int i = 0; i < lyrSelectSet_new.Count; i++)
                            {
                                int featID = enumIDs.Next();
                                // ArrayList.Contains is a linear scan, so this check costs up to
                                // the number of matches for each selected ID.
                                if (!alSelectedItems.Contains(featID))
                                    removeIDs.Add(featID);
                            }

                            if (removeIDs.Count > 0)
                            {
                                IDs = removeIDs.ToArray();
                                lyrSelectSet_new.RemoveList(IDs.Length, ref IDs[0]);
                            }
                            enumIDs = null;
                        }
                        else
                        {
                            lyrSelectSet_new = results;
                        }
                    }
                    else
                    {
                        // With no matches, the empty results set becomes the selection, so the
                        // crime layer ends with nothing selected.
                        lyrSelectSet_new = results;
                    }
                    dlg.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeoSelection, null, null);
                    // Put these values in the layer selection					
                    featLyr = lyr as IGeoFeatureLayer;
                    // When the layer's display feature class is a relationship query table, the
                    // selection is cleared and the features are added one by one by ID instead of
                    // assigning the set directly.
                    if (featLyr != null && featLyr.DisplayFeatureClass is IRelQueryTable)
                    {
                        lyr_featSel.Clear();
                        enumIDs = lyrSelectSet_new.IDs;
                        for (int i = 0; i < lyrSelectSet_new.Count; i++)
                        {
                            int featID = enumIDs.Next();
                            lyr_featSel.Add(lyr.FeatureClass.GetFeature(featID));
                        }
                        enumIDs = null;
                    }
                    else
                    {
                        // Otherwise the prepared set replaces the layer's selection in a single
                        // assignment.
                        lyr_featSel.SelectionSet = lyrSelectSet_new;
                    }

                    // The geo-selection phase is redrawn both before and after the change, so the
                    // old and the new selections are repainted.
                    dlg.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeoSelection, null, null);
                }
                // The layout is redrawn even when nothing was picked, so a cleared segment
                // selection disappears from the clock.
                m_pageLayout.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeoSelection, null, null);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
                    _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                    _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                // COM objects created or fetched here are released whether the method completed,
                // returned early or threw; entries may still be null if their step never ran.
                CAUtility.ReleaseComObjects(new object[] { scratchWorkspaceFactory, scratchWorkspace, displayTable,
                                    lyrSelectSet_new, crimeDatesFeatSel, enumIDs });
                // The remaining references are cleared; only those in the list above are released.
                identDataClock_Feature = null;
                lyr = null;
                lyr_featSel = null;
                crimeDatesFeatSel = null;
                mouseCursor = null;
                displayTable = null;
                scratchWorkspace = null;
                scratchWorkspaceFactory = null;
                lyrSelectSet = null;
                crimeDatesLyr = null;
                r_rubberBand = null;
                r_env = null;
                lyrSelectSet_new = null;
                results = null;
                featLyr = null;
            }
        }

        public void OnMouseUp(int button, int shift, int x, int y)
        {

        }

        public void OnKeyDown(int keyCode, int shift)
        {
        }

        public void OnKeyUp(int keyCode, int shift)
        {
        }

        public void OnMouseMove(int button, int shift, int x, int y)
        {
        }

        // Cursor
        public int Cursor
        {
            get
            {
                // The tool shows the standard arrow cursor, with its handle passed as an int as
                // ITool requires.
                return System.Windows.Forms.Cursors.Arrow.Handle.ToInt32();
            }
        }

        public bool OnContextMenu(int x, int y)
        {
            return false;
        }

        /// <summary>
        ///  DeActivate
        /// </summary>
        public bool Deactivate()
        {
            // Returning true lets the framework switch to another tool at any time.
            return true;
        }

        /// <summary>
        /// Refresh
        /// </summary>
        /// <param name="hdc"></param>
        public void Refresh(int hdc)
        {
        }

        /// <summary>
        /// OnDbClick
        /// </summary>
        public void OnDblClick()
        {
        }



        #endregion

        
        /// <summary>
        /// Return the IDs of the records in the display table that match
        /// any of the given search values.
        /// </summary>
        /// <returns>Set of feature IDs.</returns>
        private ArrayList GetRecordsToSelect(IDisplayTable dispTab, frmCADataClockShow frm, DateSearchParameters searchParams, 
            DateFormatIndexes dateFormatIndexes, DateSearchValues[] searchArray)
        {   
            // A recycling cursor reuses the same row object on every NextRow, so only the OID is
            // kept from each row, never the row itself.
            ICursor cur = dispTab.SearchDisplayTable(null, true);
            IRow row = cur.NextRow();

            CAApplicationSettings appSetting = frm.AppSettings;
            ArrayList oids = new ArrayList();
            DateTimeRecordValues retv;
            while (row != null)
            {
                // Rows whose date and time values cannot be read are skipped.
                if (CADateTimeUtility.GetRecordValues(ref row, ref appSetting, frm.FieldTypes, frm.FieldIndexes, searchParams, ref dateFormatIndexes, out retv))
                {
                    // The flag tells the adjustment whether the dialog has no to-date field, which
                    // is marked by index -1.
                    CADateTimeUtility.AdjustFor24HourSpread(ref retv, frm.FieldIndexes.toDateFieldInd == -1);
                    // A row passes if either end of its date range is null, or if its start is not
                    // later than its end. Rows with both dates set and the start after the end are
                    // dropped.
                    if (!(retv.fromDateNotNull && retv.toDateNotNull) || (retv.fromDateTime.CompareTo(retv.toDateTime) <= 0))
                    {
                        // Each row is tested against the search values until one matches, and
                        // break stops further tests, so each matching row adds its OID once.
                        DataClockStyle dcStyle = frm.SelectedDCStyle;
                        if (dcStyle == DataClockStyle.Year)
                        {
                            foreach (DateSearchValues dsv in searchArray)
                            {
                                if (CADateTimeUtility.CheckDayOfYear(retv, dsv))
                                {
                                    oids.Add(row.OID);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            foreach (DateSearchValues dsv in searchArray)
                            {
                                if (CADateTimeUtility.CheckTimeWindowOnDays(retv, searchParams, dsv))
                                {
                                    oids.Add(row.OID);
                                    break;
                                }
                            }
                        }
                    }
                }
                row = cur.NextRow();
            }
            // The cursor and the last row are released once the scan reaches the end, at which
            // point row is null.
            CAUtility.ReleaseComObjects(new object[] { row, cur });
            return oids;
        }
        /// <summary>
        /// Turns each picked segment feature into one DateSearchValues, in list order, by reading
        /// the string in field index 2 and splitting it on '-'. The array has one entry per list
        /// item, and an empty list gives an empty array.
        /// </summary>
        private DateSearchValues[] SetupSearchValues(ArrayList arrayList, DataClockStyle dataClockStyle)
        {
            IFeature feature = null;
            DateSearchValues searchParams = new DateSearchValues();
            try
            {
                DateSearchValues[] array = new DateSearchValues[arrayList.Count];
                for (int i = 0; i <= arrayList.Count - 1; i++)
                {
                    feature = (IFeature)arrayList[i];
                    // The value is cast directly to string, so a null or non-text value throws and
                    // is handled by the catch.
                    string seg = (string)feature.get_Value(2);
                    string[] arr = seg.Split('-');

                    searchParams = new DateSearchValues();
                    DataClockStyle style = dataClockStyle;
                    switch (style)
                    {

                        // Year clock: the first part is the day of the month and the second is the
                        // month, so the label "14-3" gives day 14 and month 3.
                        case DataClockStyle.Year:
                            searchParams.day = Convert.ToInt32(arr[0]);
                            searchParams.month = Convert.ToInt32(arr[1]);
                            break;

                        default:
                            // Other styles: the first part is the hour and the second is a day
                            // number. The label "9-2" gives a window from 09:00:00 to 09:59:59 on
                            // the single weekday that ConvertNumberToDay maps 2 to, converted to a
                            // .NET DayOfWeek.
                            int hour = Convert.ToInt32(arr[0]);
                            int day = Convert.ToInt32(arr[1]);
                            searchParams.searchFromTime = new TimeSpan(hour, 0, 0);
                            searchParams.searchToTime = new TimeSpan(hour, 59, 59);
                            List<DayOfWeek> days = new List<DayOfWeek>(1);
                            days.Add(CADateTimeUtility.ConvertDayToNetDayOfWeek(CADateTimeUtility.ConvertNumberToDay(day)));
                            searchParams.searchDays = days;
                            break;

                    }
                    array[i] = searchParams;
                }

                return array;
            }
            catch (System.Exception ex)
            {
                // A parse failure, such as a label with fewer than two parts or non-numeric text,
                // is reported here and null is returned, which makes OnMouseDown stop before the
                // crime layer's selection is changed.
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
                    _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                    _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));

                return null;
            }
            finally
            {
                feature = null;
            }
        }
        
    }
}
