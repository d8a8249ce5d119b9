/*
 * Counts the point features that fall inside each polygon of a polygon layer or feature class and
 * writes one output feature or table row per polygon, and separately builds a standard-deviation
 * class-breaks renderer for such counts. A caller picks the destination with one of the two
 * constructors, sets the count settings through the properties, then calls CreateOutputClass,
 * which creates the output dataset and fills in field indexes and names in _carryFields and
 * _outFieldNames. ProcessCrimeCounts then reads those lists to copy polygon attributes and write
 * counts, so it must run after CreateOutputClass. Whether _outNameFC is null decides, throughout,
 * whether the feature class or the table path is used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.CartoUI;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Display;

using ZALLETIA.CrimeAnalyst.Core;

namespace ZALLETIA.CrimeAnalyst.Tools
{
    /// <summary>
    /// Holds the destination settings given to a constructor and the count settings given through
    /// properties; ProcessCrimeCounts relies on _outFeatureClass or _outTable having been set by
    /// CreateOutputClass.
    /// </summary>
    public class CACrimeCountsProcessor : ICACrimeCountsProcessor
    {

        /// <summary>
        /// Names of the control fields added to the output schema and written by
        /// ProcessCrimeCounts, plus the resource group used for progress and label text.
        /// </summary>
        const string c_total = "Total", c_shapeArea = "<Shape_Area>",
            c_unclassified = "No_Class", c_unmatched = "Unmatched",
            c_resources = "CrimeCounts";

        /// <summary>
        /// With _simple left true only Total is written per polygon; when _useSelection is true,
        /// counts are limited to the points layer's current selection, which needs the points input
        /// to be a feature layer because it is cast to IFeatureSelection and queried through its
        /// display table.
        /// </summary>
        bool _useSelection, _simple = true;

        /// <summary>
        /// Index of Shape_Area in the output feature class; it is set only for shapefile
        /// destinations and -1 means no area is written.
        /// </summary>
        int _areaFieldInd = -1;
		
        /// <summary>
        /// Each entry's searchValues text goes verbatim into an SQL IN(...) list, and its
        /// actualName is filled in when the output fields are created.
        /// </summary>
        List<CrimeCountsField> _outFieldNames;
        /// <summary>
        /// Polygon attributes copied to every output row; oldFieldIndex and newFieldName are
        /// assigned when the output fields are created.
        /// </summary>
        List<CarryField> _carryFields;

        /// <summary>
        /// Sum of the Unmatched values over all polygons in the last ProcessCrimeCounts run; it is
        /// reset at the start of each run.
        /// </summary>
        long _totalUnmatched;

        /// <summary>
        /// Inserted as is into the where clauses of both ProcessCrimeCounts and
        /// ShowValuesUnMatched.
        /// </summary>
        string _classificationField;

        /// <summary>
        /// Feature class destination settings; a non-null _outNameFC also routes CreateOutputClass
        /// and ProcessCrimeCounts to the feature class path.
        /// </summary>
        string _workSpacePathFC;
        string _outNameFC;
        int _factoryCode;
        XYDomain _xyDomain;
        CAUtility.CADataTypes _DBTypeFC;
        IFeatureClass _outFeatureClass;

        /// <summary>
        /// Table destination settings, used only when _outNameFC is null, i.e. when the table
        /// constructor was used.
        /// </summary>
        string _workSpacePathTab;
        string _outNameTab;
        CAUtility.CADataTypes _DBTypeTab;
        ITable _outTable;

        object _polygonLayer; // dont use IGeometry as passing in a feature layer = cant do distance op

        string _configKeyword;

        /// <summary>
        /// _bgw is checked first, and _cancelTracker only when no BackgroundWorker is set; with
        /// neither set, the polygon loop cannot be cancelled.
        /// </summary>
        BackgroundWorker _bgw;
        ITrackCancel _cancelTracker;
        /// <summary>
        /// Loaded once by each constructor and sent with every progress report.
        /// </summary>
        string _createMessage;

        CAResourceManager _resourceManager = CAResourceManager.Instance;
		
        public BackgroundWorker Bgw { set { _bgw = value; } }
        public ITrackCancel CancelTracker { set { _cancelTracker = value; } }
        public bool UseSelection { set { _useSelection = value; } }

        /// <summary>
        /// Returns the OutFeatureClass
        /// </summary>
        public IFeatureClass OutFeatureClass { get { return _outFeatureClass; } }

        /// <summary>
        /// Returns the DBTypeFC
        /// </summary>
        public CAUtility.CADataTypes DBTypeFC { get { return _DBTypeFC; } }

        /// <summary>
        /// Returns the OutTable
        /// </summary>
        public ITable OutTable { get { return _outTable; } }

        /// <summary>
        /// Gets the final out fields
        /// </summary>
        public List<CarryField> CarryFields { get { return _carryFields; } }

        /// <summary>
        /// list of out raw fields. UI can set these even if going to simple.
        /// </summary>
        public List<CrimeCountsField> OutFieldNames { set { _outFieldNames = value; } get { return _outFieldNames; } }

        /// <summary>
        /// Returns the count captured for the unmatched fields
        /// </summary>
        public long TotalUnmatched { get { return _totalUnmatched; } }

        /// <summary>
        /// Sets the classification field
        /// </summary>
        public string ClassificationField { set { _classificationField = value; } }
        /// <summary>
        /// Detailed or simple.
        /// </summary>
        public bool Simple { set { _simple = value; } }

        /// <summary>
        /// For feature classes.
        /// </summary>
        public CACrimeCountsProcessor(List<CarryField> carryFields, string workSpacePathFC, string outNameFC, int factoryCode, XYDomain xyDomain, CAUtility.CADataTypes DBTypeFC, string configKeyword, object polygonLayer)
        {
			
        	// Leaves the table settings null; a non-null outNameFC is what later selects the
        	// feature class path.
        	_createMessage = (string)_resourceManager.GetResource(c_resources, "Prog_Processing");
        	
            _carryFields = carryFields;

            _workSpacePathFC = workSpacePathFC;
            _outNameFC = outNameFC;
            _factoryCode = factoryCode;
            _xyDomain = xyDomain;
            _DBTypeFC = DBTypeFC;

            _configKeyword = configKeyword;

            _polygonLayer = polygonLayer;
        }

        /// <summary>
        /// For tables.
        /// </summary>
        public CACrimeCountsProcessor(List<CarryField> carryFields, string workSpacePathTab, string outNameTab, 
            CAUtility.CADataTypes DBTypeTab, string configKeyword, object polygonLayer)
        {
        	
        	// _outNameFC stays null here, so CreateOutputClass and ProcessCrimeCounts both take
        	// the table path.
        	_createMessage = (string)_resourceManager.GetResource(c_resources, "Prog_Processing");
        	
            _carryFields = carryFields;
            _workSpacePathTab = workSpacePathTab;
            _outNameTab = outNameTab;
            _DBTypeTab = DBTypeTab;
            _configKeyword = configKeyword;
            _polygonLayer = polygonLayer;
        }

        /// <summary>
        /// Creates the output class based on carry fields and destination.
        /// </summary>
        public void CreateOutputClass()
        {
            //check whether input is feature class or layer.
            //get the feature class
            object fields;
            // For a layer, the layer's ITableFields is passed on instead of the class's IFields,
            // so carry-field lookups see the layer's own view of its fields; the spatial reference
            // always comes from the underlying feature class.
            ISpatialReference spatRef;
            IFeatureClass fc;
            if (_polygonLayer is IFeatureLayer)
            {
                fields = (ITableFields)_polygonLayer;
                IDisplayTable displayTable = (IDisplayTable)_polygonLayer;
                fc = ((IFeatureLayer)_polygonLayer).FeatureClass;
                spatRef = ((IGeoDataset)fc).SpatialReference;
            }
            else
            {
                fc = (IFeatureClass)_polygonLayer;
                spatRef = ((IGeoDataset)fc).SpatialReference;
                fields = fc.Fields;
            }

            // The spatial index size is derived from the input polygon class and becomes the
            // output's grid size; CreateFieldsForFeatureclass treats -1 as no grid.
            if (_outNameFC != null)
            {
                double spatialIndexSize = CAUtility.FindDefaultSpatialIndexSize(
                    ref fc);
                CreateOutputFeatureClass(fields, spatRef, spatialIndexSize,
                    out _areaFieldInd);
            }
            else
            {
                CreateOutputTable(fields);
            }
        }

        /// <summary>
        /// For each polygon, inserts one row holding the carried attributes, the area (shapefile
        /// only), the per-category, No_Class and Unmatched counts in detailed mode, and Total.
        /// pointsLayer may be a feature layer or feature class. On cancellation the method returns
        /// at the top of the next polygon.
        /// </summary>
        public void ProcessCrimeCounts(object pointsLayer)
        {
            IDisplayTable pointsDisplayTable = null;
            IFeatureClass pointsFeatureClass;
            IFeatureCursor outFeatureCursor = null;
            IFeatureBuffer outFeatureBuffer = null;
            IArea outFeatureArea;
            ICursor outCursor = null;
            IRowBuffer outTableRowBuffer = null;//so all can use same vars...
            IFeature pointFeature;
            ISpatialFilter spatFilt;
            IFeatureCursor polyFeatureCursor;
            IFeatureClass polyLyrFeatClass;
            IWorkspace scratchWorkSpace = null;

            // Reset here so TotalUnmatched reflects only this run.
            _totalUnmatched = 0;

            int totalAll;
            int totalCounted;
            int unmatched;

            bool isPersonalGeogDB = false;

            //create our scratch work space
            if (this._useSelection)
            {
                // Holds the temporary selection sets created by each per-polygon query when
                // counting within the selection.
                scratchWorkSpace = CreateScratchWorkSpace();
            }

            //check whether input is feature class or layer. Get the feature class and OID.
            if (pointsLayer is IFeatureLayer)
            {
                // pointsDisplayTable is assigned only on this branch, and the selection queries
                // below rely on it.
                pointsDisplayTable = (IDisplayTable)pointsLayer;
                pointsFeatureClass = ((IFeatureLayer)pointsLayer).FeatureClass;
                // Personal geodatabase sources are detected by their data source type text, and
                // this changes how semicolons in search values are written.
                isPersonalGeogDB = ((IFeatureLayer)pointsLayer).DataSourceType == 
                    "Personal Geodatabase Feature Class";
            }
            else
            {
                pointsFeatureClass = (IFeatureClass)pointsLayer;
                isPersonalGeogDB = ((IDataset)pointsLayer).Category == "Personal Geodatabase Feature Class";
            }

            //check whether input is feature class or layer. Get the feature class.
            ITableFields polygonFields;
            if (_polygonLayer is IFeatureLayer)
            {
                polygonFields = (ITableFields)_polygonLayer;
                IDisplayTable polyLayerDisplayTable = (IDisplayTable)_polygonLayer;
                polyLyrFeatClass = ((IFeatureLayer)_polygonLayer).FeatureClass;
                // Both cursors are recycling (true), so one row object is reused on each
                // NextFeature; geometry passed to the output buffer and to the filter is therefore
                // taken with ShapeCopy.
                polyFeatureCursor = (IFeatureCursor)polyLayerDisplayTable.SearchDisplayTable(null, true);
            }
            else
            {
                polyLyrFeatClass = (IFeatureClass)_polygonLayer;
                polyFeatureCursor = polyLyrFeatClass.Search(null, true);
                IFields polygonLayerFields = polyFeatureCursor.Fields;
            }
            //
            //Insert cursor for the output class.
            //

            if (_outNameFC != null)
            {
                // Buffered insert cursors (true); rows are inserted from buffers built anew for
                // each polygon.
                outFeatureCursor = _outFeatureClass.Insert(true);
            }
            else
            {
                outCursor = _outTable.Insert(true);
            }

            // Despite its name, pointFeature holds the current polygon from the polygon cursor.
            pointFeature = polyFeatureCursor.NextFeature();
            //configure the query.
            spatFilt = new SpatialFilter();
            // The filter runs against the points, so its geometry field is the point class's shape
            // field; the polygon itself is set as the filter geometry for each iteration.
            spatFilt.GeometryField = pointsFeatureClass.ShapeFieldName;

            //the polygon must contain the points

            spatFilt.SpatialRel = esriSpatialRelEnum.esriSpatialRelContains; 

            //shape field not needed for query
            spatFilt.SubFields = "";

            //Loop through input polygons.
            //Create feature buffer
            while (pointFeature != null)
            {
                // Cancellation is checked once per polygon; progress is always reported as 0
                // percent with the same message.
                if (_bgw != null)
                {
                    if (_bgw.CancellationPending)
                    {
                        return;
                    }
                    _bgw.ReportProgress(0, _createMessage);
                }
                else if (_cancelTracker != null)
                {
                    if (!_cancelTracker.Continue()) 
                    {
                        return;
                    }
                }

                if (_outNameFC != null)
                {
                    outFeatureBuffer = _outFeatureClass.CreateFeatureBuffer();
                    outFeatureBuffer.Shape = pointFeature.ShapeCopy;

                    // Only set for shapefiles, where Shape_Area is a plain field added by
                    // CreateFieldsForFeatureclass.
                    if (this._areaFieldInd != -1)
                    {
                        outFeatureArea = (IArea)pointFeature.Shape; ;
                        outFeatureBuffer.set_Value(this._areaFieldInd, outFeatureArea.Area);
                    }
                }
                else
                {
                    outTableRowBuffer = _outTable.CreateRowBuffer();
                }

                object fieldValue;
                IField inFld;
                IField outFld;

                //Insert the formerly joined fields for the polygons
                foreach(CarryField cF in _carryFields)
                {
                    // oldFieldIndex was resolved during schema creation against the polygon fields
                    // passed to CreateOutputClass.
                    fieldValue = pointFeature.get_Value(cF.oldFieldIndex);
                    if (_outNameFC != null)
                    {
                        //set non-editable field values
                        inFld = outFeatureBuffer.Fields.get_Field(
                            outFeatureBuffer.Fields.FindField(cF.newFieldName));

                        // A non-editable output field is skipped and keeps its default value;
                        // carry fields in the feature class schema were marked editable, so they
                        // pass this check.
                        if (inFld.Editable)
                        {
                            outFeatureBuffer.set_Value(
                                outFeatureBuffer.Fields.FindField(cF.newFieldName), 
                                fieldValue);
                        }
                    }
                    else
                    {
                        //set non-editable field values
                        outFld = outTableRowBuffer.Fields.get_Field(
                            outTableRowBuffer.Fields.FindField(cF.newFieldName));

                        if (outFld.Editable)
                        {
                            outTableRowBuffer.set_Value(
                                outTableRowBuffer.Fields.FindField(cF.newFieldName), 
                                fieldValue);
                        }
                    }
                }

                // Only the geometry changes per polygon; the where clause is changed per category
                // below.
                spatFilt.Geometry = pointFeature.ShapeCopy;

                totalCounted = 0;

                //repeat the query to step through the field list
                int i;
                CrimeCountsField ccF;
                string searchValues;
                if (!_simple)
                {
                    // Detailed mode runs one spatial query per category, e.g. a searchValues of
                    // 'BURGLARY','THEFT' with a classification field CLASS gives CLASS
                    // IN('BURGLARY','THEFT').
                    for (i = 0; i <= _outFieldNames.Count - 1; i++)
                    {
                        ccF = _outFieldNames[i];
                        searchValues = ccF.searchValues;
                        // For personal geodatabases each ';' becomes a quoted concatenation with
                        // chr(59), so the where clause holds no literal semicolon.
                        if (isPersonalGeogDB && searchValues.IndexOf(";") != -1)
                        {
                            searchValues = searchValues.Replace(";", "'&chr(59)&'");
                        }
                        spatFilt.WhereClause = _classificationField +
                            " IN(" + searchValues + ")";

                        if (_useSelection)
                        {
                            // Selects the matching points into an ID set in the scratch workspace,
                            // then intersects it with the layer's current selection; the size of
                            // the intersection is the count.
                            IFeatureSelection fSel = (IFeatureSelection)pointsLayer;
                            ISelectionSet selSet1, newSelSet;
                            selSet1 = pointsDisplayTable.SelectDisplayTable(
                                spatFilt, esriSelectionType.esriSelectionTypeIDSet,
                                esriSelectionOption.esriSelectionOptionNormal,
                                scratchWorkSpace);
                            selSet1.Combine(fSel.SelectionSet,
                                esriSetOperation.esriSetIntersection, out newSelSet);
                            totalAll = newSelSet.Count;
                        }
                        else
                        {
                            // Without a selection the count comes from CAUtility.GetRowCount using
                            // the same filter.
                            totalAll = CAUtility.GetRowCount(pointsLayer,
                                spatFilt);
                        }

                        // Running sum of categorized and unclassified counts, later subtracted
                        // from the polygon total to give Unmatched.
                        totalCounted += totalAll;
                        if (_outNameFC != null)
                        {
                            outFeatureBuffer.set_Value(
                                outFeatureBuffer.Fields.FindField(ccF.actualName),
                                totalAll);
                        }
                        else
                        {
                            outTableRowBuffer.set_Value(
                                outTableRowBuffer.Fields.FindField(ccF.actualName),
                                totalAll);
                        }
                    }

                    //Handle the unclassified records.
                    spatFilt.WhereClause = _classificationField +
                    " IN('',' ') OR " + _classificationField + " IS NULL";
                    // Points whose classification is empty, a single space or null count as
                    // No_Class, and they too are added to totalCounted.
                    if (_useSelection)
                    {
                        IFeatureSelection fSel = (IFeatureSelection)pointsLayer;
                        ISelectionSet selSet1, newSelSet;
                        selSet1 = pointsDisplayTable.SelectDisplayTable(
                            spatFilt, esriSelectionType.esriSelectionTypeIDSet,
                            esriSelectionOption.esriSelectionOptionNormal,
                            scratchWorkSpace);
                        selSet1.Combine(fSel.SelectionSet,
                            esriSetOperation.esriSetIntersection, out newSelSet);
                        totalAll = newSelSet.Count;
                    }
                    else
                    {
                        totalAll = CAUtility.GetRowCount(pointsLayer,
                            spatFilt);
                    }

                    totalCounted += totalAll;
                    if (_outNameFC != null)
                    {
                        outFeatureBuffer.set_Value(
                            outFeatureBuffer.Fields.FindField(c_unclassified),
                            totalAll);
                    }
                    else
                    {
                        outTableRowBuffer.set_Value(
                            outTableRowBuffer.Fields.FindField(c_unclassified),
                            totalAll);
                    }

                    // Cleared so that the next query counts every point in the polygon, whatever
                    // its class.
                    spatFilt.WhereClause = "";
                }

                //Now get all the records falling into the cell.

                ISelectionSet selSet, newSelSet2;
                IFeatureSelection fSel2;

                // In simple mode the where clause was never set and in detailed mode it was just
                // cleared, so this query gives all points inside the polygon.
                if (_useSelection)
                {
                    fSel2 = (IFeatureSelection)pointsLayer;
                    selSet = pointsDisplayTable.SelectDisplayTable(
                        spatFilt, esriSelectionType.esriSelectionTypeSnapshot,
                        esriSelectionOption.esriSelectionOptionNormal,
                        scratchWorkSpace);
                    selSet.Combine(fSel2.SelectionSet,
                        esriSetOperation.esriSetIntersection, out newSelSet2);
                    totalAll = newSelSet2.Count;
                }
                else
                {
                    totalAll = CAUtility.GetRowCount(pointsLayer,
                        spatFilt);
                }

                // Unmatched is the polygon total minus everything counted above, e.g. total 10
                // with categories 4 and 3 and No_Class 1 gives 2; a value listed in two categories
                // is counted twice, which lowers Unmatched and can make it negative.
                if (!_simple)
                {
                    //calc unmatched fields
                    unmatched = totalAll - totalCounted;
                    _totalUnmatched += unmatched;

                    if (_outNameFC != null)
                    {
                        outFeatureBuffer.set_Value(
                            outFeatureBuffer.Fields.FindField(c_unmatched),
                            unmatched);
                    }
                    else
                    {
                        outTableRowBuffer.set_Value(
                            outTableRowBuffer.Fields.FindField(c_unmatched),
                            unmatched);
                    }
                }

                // Total is written in both modes, and the finished buffer is inserted only after
                // every field has been set.
                if (_outNameFC != null)
                {
                    outFeatureBuffer.set_Value(outFeatureBuffer.Fields.FindField(c_total),
                        totalAll);

                    outFeatureCursor.InsertFeature(outFeatureBuffer);
                }
                else
                {
                    outTableRowBuffer.set_Value(outTableRowBuffer.Fields.FindField(c_total),
                        totalAll);

                    outCursor.InsertRow(outTableRowBuffer);
                }

                // Advancing at the end of the loop ensures that each polygon produces exactly one
                // inserted row.
                pointFeature = polyFeatureCursor.NextFeature();
            } //End outer loop

            // Only one of the two insert cursors is created, depending on the destination.
            if (outFeatureCursor != null)
            {
                //Flush the buffer into the output file.
                CAUtility.ReleaseComObject(outFeatureCursor);
            }

            if (outCursor != null)
            {
                //Flush the buffer into the output file.
                CAUtility.ReleaseComObject(outCursor);
            }
        }

        /// <summary>
        /// Returns the distinct classification values of points outside every category list and not
        /// null or blank, i.e. what makes up the Unmatched counts; no spatial filter is applied. A
        /// non-null fSel restricts the search to that selection, otherwise pointsLayer is searched
        /// as a layer or feature class.
        /// </summary>
        public string[] ShowValuesUnMatched(IFeatureSelection fSel, object pointsLayer)
        {
            IQueryFilter qf = null;
            ICursor cursor = null;
            int classificationFieldIndex = -1;
            IDisplayTable table;
            ITableFields fields;
            IFeatureClass fc;

            // Joins every category's searchValues with commas, e.g. 'A','B' and 'C' give
            // 'A','B','C', for a single NOT IN list.
            string s = "";
            for (int i = 0; i <= _outFieldNames.Count - 1; i++)
            {
                CrimeCountsField ccF = _outFieldNames[i];
                string searchValues = ccF.searchValues;
                s = s + searchValues + ",";
            }
            s = s.TrimEnd(new char[] { ',' });

            try
            {
                qf = new QueryFilter();
                qf.WhereClause = _classificationField +
                    " NOT IN(" + s + ") AND " + _classificationField +
                    " IS NOT NULL AND " + _classificationField + " <> ' ' AND " +
                    _classificationField + " <> ''";

                // In each branch the classification field's index is found by alias so
                // GetUniqueValues can read that column from the cursor.
                if (fSel != null)
                {
                    fields = (ITableFields)pointsLayer;
                    classificationFieldIndex = CAUtility.FindFieldByAlias(fields,
                        _classificationField);
                    fSel.SelectionSet.Search(qf, true, out cursor);
                }
                else if (pointsLayer is IFeatureLayer)
                {
                    table = (IDisplayTable)pointsLayer;
                    fields = (ITableFields)pointsLayer;
                    cursor = table.SearchDisplayTable(qf, true);
                    classificationFieldIndex = CAUtility.FindFieldByAlias(fields,
                        _classificationField);
                }
                else
                {
                    fc = (IFeatureClass)pointsLayer;
                    cursor = (ICursor)fc.Search(qf, true);
                    classificationFieldIndex = CAUtility.FindFieldByAlias(fc.Fields,
                        _classificationField);
                }

                ArrayList uniqueCats =
                    CADataUtility.GetUniqueValues(0, cursor, classificationFieldIndex, null);

                // The unique values are copied into a string array for the caller.
                string[] uniqueVals = new string[uniqueCats.Count];
                uniqueCats.CopyTo(uniqueVals);
                return uniqueVals;
            }
            finally
            {
                qf = null;
                cursor = null;
            }
        }

        /// <summary>
        /// Uses the factory's default scratch workspace to hold the selection sets made by
        /// ProcessCrimeCounts.
        /// </summary>
        private static IWorkspace CreateScratchWorkSpace()
        {
            IScratchWorkspaceFactory2 scrWorkSpaceFactory = null;
            scrWorkSpaceFactory = new ScratchWorkspaceFactoryClass();
            return scrWorkSpaceFactory.DefaultScratchWorkspace;
        }

        /// <summary>
        /// Opens the destination workspace, builds the field set, strips .shp from the name (e.g.
        /// counts.shp becomes counts) and creates the feature class, which is kept in
        /// _outFeatureClass.
        /// </summary>
        private void CreateOutputFeatureClass(object polygonLayerFields, 
            ISpatialReference spatRef, double spatialIndexSize, out int areaFieldInd)
        {
            areaFieldInd = -1;

            IWorkspace workspace;
            IFields outFields;
            IDataset dataset;
            IFeatureClass outFeatureClass;
            
            try
            {
                workspace = CAUtility.OpenWorkspace(_workSpacePathFC, _DBTypeFC,
                    out dataset);

                //Create the set of output fields: Output fields of group by operation,
                //User-selected carry fields and control fields.
                outFields = CreateFieldsForFeatureclass(polygonLayerFields, 
                    spatRef, spatialIndexSize);

                if (_outNameFC.IndexOf(".shp") > 0)
                {
                    _outNameFC = _outNameFC.Replace(".shp", "");
                }

                outFeatureClass = CAUtility.CreateNewFeatureClass(
                    (IFeatureWorkspace)workspace, outFields, _outNameFC,
                    esriFeatureType.esriFTSimple, _configKeyword,
                    dataset);

                // Shape_Area exists only in shapefile schemas, so for other destinations
                // areaFieldInd stays -1 and no area is written.
                if (_DBTypeFC == CAUtility.CADataTypes.ShapeFile)
                {
                    areaFieldInd = outFeatureClass.FindField("Shape_Area");
                }
                _outFeatureClass = outFeatureClass;
            }
            finally
            {
                workspace = null;
                dataset = null;
                outFeatureClass = null;
            }
        }

        /// <summary>
        /// Creates the output  fields
        /// </summary>
        public IFields CreateFieldsForFeatureclass(object polygonLayerFields,
            ISpatialReference spatRef, double spatialIndexSize)
        {
            // Adds fields in this order: Shape, OBJECTID, Shape_Area (shapefile only), carry
            // fields, count fields, No_Class and Unmatched (detailed only), Total. As a side
            // effect it stores each carry field's input index and output name, and each count
            // field's actualName, back into the lists that ProcessCrimeCounts reads.
            IFieldsEdit fieldsEdit;
            IField outField;
            IFieldEdit outFieldEdit;
            IFields outFields;

            IField inField;

            IGeometryDef geometryDef;
            IGeometryDefEdit geometryDefEdit;

            string fieldNameStr = "";

            try
            {
                outFields = new FieldsClass();
                fieldsEdit = (IFieldsEdit)outFields;

                // shape field is required
                // geometry definition for the feature class
                outField = new FieldClass();
                outFieldEdit = (IFieldEdit)outField;
                outFieldEdit.Name = "Shape";
                outFieldEdit.Type = esriFieldType.esriFieldTypeGeometry;

                geometryDef = new GeometryDefClass();
                geometryDefEdit = (IGeometryDefEdit)geometryDef;
                geometryDefEdit.GeometryType = esriGeometryType.esriGeometryPolygon;
                geometryDefEdit.SpatialReference = spatRef;

                // -1 means no size was found; otherwise a single grid level with that size is set.
                if (spatialIndexSize != -1)
                {
                    geometryDefEdit.GridCount_2 = 1;
                    geometryDefEdit.set_GridSize(0, spatialIndexSize);
                }

                outFieldEdit.GeometryDef_2 = geometryDef;
                fieldsEdit.AddField(outField);

                // object ID field is required
                outField = new FieldClass();
                outFieldEdit = (IFieldEdit)outField;
                outFieldEdit.Type = esriFieldType.esriFieldTypeOID;
                outFieldEdit.Name = "OBJECTID";
                fieldsEdit.AddField(outField);

                // area field is required
                if (_DBTypeFC == CAUtility.CADataTypes.ShapeFile)
                {
                    outField = new FieldClass();
                    outFieldEdit = (IFieldEdit)outField;
                    outFieldEdit.Type = esriFieldType.esriFieldTypeDouble;
                    outFieldEdit.Name = "Shape_Area";
                    outFieldEdit.Precision = 18;
                    outFieldEdit.Scale = 2;
                    fieldsEdit.AddField(outField);
                }

                // add user selected carry fields fields.
                for (int i = 0; i <= _carryFields.Count - 1; i++)
                {
                    CarryField carryField = _carryFields[i];

                    //find the input field and get properties
                    if (polygonLayerFields is ITableFields)
                    {
                        // The found index is kept in oldFieldIndex and later used to read each
                        // polygon's value.
                        carryField.oldFieldIndex = CAUtility.FindFieldByAlias((ITableFields)polygonLayerFields, carryField.oldFieldName);
                        inField = ((ITableFields)polygonLayerFields).get_Field(carryField.oldFieldIndex);
                    }
                    else
                    {
                        carryField.oldFieldIndex = CAUtility.FindFieldByAlias((IFields)polygonLayerFields, carryField.oldFieldName);
                        inField = ((IFields)polygonLayerFields).get_Field(carryField.oldFieldIndex);
                    }

                    // Cloning keeps the input field's type and other properties; only the name,
                    // and for OIDs the type, are changed.
                    IClone obj1 = (IClone)inField;
                    IClone fieldClone = obj1.Clone();
                    outFieldEdit = (IFieldEdit)fieldClone;

                    // The name after RemoveFieldNamePrefix is made unique against the fields
                    // already added by IncrementField, which receives outFields by ref.
                    fieldNameStr = CAUtility.RemoveFieldNamePrefix(inField.Name, false);
                    //if an Oid field, change to integer
                    if (inField.Type == esriFieldType.esriFieldTypeOID)
                    {
                        fieldNameStr = CAUtility.IncrementField(fieldNameStr + "_",
                           ref outFields, _DBTypeFC);
                        outFieldEdit.Type = esriFieldType.esriFieldTypeInteger;
                    }
                    else
                    {
                        fieldNameStr = CAUtility.IncrementField(fieldNameStr, ref outFields,
                            _DBTypeFC);
                    }

                    outFieldEdit.Name = fieldNameStr;
                    carryField.newFieldName = fieldNameStr;
                    _carryFields[i] = carryField;

                    // Marked editable so the Editable check in ProcessCrimeCounts lets the value
                    // be written.
                    outFieldEdit.Editable = true;
                    fieldsEdit.AddField((IField)fieldClone);
                }
				
                // add user selected fields for count.
                if (_outFieldNames != null)
                {
                    for (int i = 0; i <= _outFieldNames.Count - 1; i++)
                    {
                        CrimeCountsField ccF = _outFieldNames[i];

                        outField = new FieldClass();
                        outFieldEdit = (IFieldEdit)outField;
                        outFieldEdit.Type = esriFieldType.esriFieldTypeDouble;

                        fieldNameStr = CADataUtility.CreateAbbreviatedFieldName("CC", ccF.alias,
                            outFields, _DBTypeFC);
                        outFieldEdit.Name = fieldNameStr;
                        ccF.actualName = fieldNameStr;
                        _outFieldNames[i] = ccF;
                        outFieldEdit.AliasName = ccF.alias;

                        fieldsEdit.AddField(outField);
                    }
                }
				
                //add control fields.
                if (!_simple)
                {
                    outField = new FieldClass();
                    outFieldEdit = (IFieldEdit)outField;
                    outFieldEdit.Type = esriFieldType.esriFieldTypeDouble;
                    outFieldEdit.Name = c_unclassified;
                    fieldsEdit.AddField(outField);

                    outField = new FieldClass();
                    outFieldEdit = (IFieldEdit)outField;
                    outFieldEdit.Type = esriFieldType.esriFieldTypeDouble;
                    outFieldEdit.Name = c_unmatched;
                    fieldsEdit.AddField(outField);
                }

                // Total is added in every mode because ProcessCrimeCounts always writes it.
                outField = new FieldClass();
                outFieldEdit = (IFieldEdit)outField;
                outFieldEdit.Type = esriFieldType.esriFieldTypeDouble;
                outFieldEdit.Name = c_total;
                fieldsEdit.AddField(outField);

                return outFields;
            }
            finally
            {
                outFields = null;
                outField = null;
                outFieldEdit = null;

                geometryDef = null;
                geometryDefEdit = null;

                inField = null;
            }
        }

        /// <summary>
        /// Creates the output  fields
        /// </summary>
        public IFields CreateFieldsForTable(object polygonLayerFields)
        {
            // Same layout as the feature class schema without Shape and Shape_Area; carry fields
            // here are not forced editable, so the Editable check in ProcessCrimeCounts depends on
            // the cloned input field.
            IFieldsEdit fieldsEdit;
            IField outField;
            IFieldEdit outFieldEdit;
            IFields outFields;

            IField inField;

            string fieldNameStr = "";

            try
            {
                outFields = new FieldsClass();
                fieldsEdit = (IFieldsEdit)outFields;

                // object ID field is required
                outField = new FieldClass();
                outFieldEdit = (IFieldEdit)outField;
                outFieldEdit.Type = esriFieldType.esriFieldTypeOID;
                outFieldEdit.Name = "OBJECTID";
                fieldsEdit.AddField(outField);

                // add user selected carry fields fields.
                for (int i = 0; i <= _carryFields.Count - 1; i++)
                {
                    CarryField carryField = _carryFields[i];

                    //find the input field and get properties
                    if (polygonLayerFields is ITableFields)
                    {
                        carryField.oldFieldIndex = CAUtility.FindFieldByAlias((ITableFields)polygonLayerFields, carryField.oldFieldName);
                        inField = ((ITableFields)polygonLayerFields).get_Field(carryField.oldFieldIndex);
                    }
                    else
                    {
                        carryField.oldFieldIndex = CAUtility.FindFieldByAlias((IFields)polygonLayerFields, carryField.oldFieldName);
                        inField = ((IFields)polygonLayerFields).get_Field(carryField.oldFieldIndex);
                    }

                    fieldNameStr = CAUtility.RemoveFieldNamePrefix(inField.Name, false);
                    IClone obj1 = (IClone)inField;
                    IClone fieldClone = obj1.Clone();
                    outFieldEdit = (IFieldEdit)fieldClone;

                    //if an OID field, change to long integer
                    if (inField.Type == esriFieldType.esriFieldTypeOID)
                    {
                        fieldNameStr = CAUtility.IncrementField(fieldNameStr + "_",
                            ref outFields, _DBTypeTab);
                        outFieldEdit.Type = esriFieldType.esriFieldTypeInteger;
                    }
                    else
                    {
                        fieldNameStr = CAUtility.IncrementField(fieldNameStr, ref outFields,
                            _DBTypeTab);
                    }

                    carryField.newFieldName = fieldNameStr;
                    _carryFields[i] = carryField;

                    outFieldEdit.Name = fieldNameStr;

                    fieldsEdit.AddField((IField)fieldClone);
                }
				
                // add user selected fields for count.
                if (_outFieldNames != null)
                {
                    for (int i = 0; i <= _outFieldNames.Count - 1; i++)
                    {
                        CrimeCountsField ccF = _outFieldNames[i];

                        outField = new FieldClass();
                        outFieldEdit = (IFieldEdit)outField;
                        outFieldEdit.Type = esriFieldType.esriFieldTypeDouble;

                        fieldNameStr = CADataUtility.CreateAbbreviatedFieldName("CC", ccF.alias,
                            outFields, _DBTypeTab);
                        outFieldEdit.Name = fieldNameStr;
                        ccF.actualName = fieldNameStr;
                        _outFieldNames[i] = ccF;
                        outFieldEdit.AliasName = ccF.alias;

                        fieldsEdit.AddField(outField);
                    }
                }
				
                //add control fields.
                if (!_simple)
                {
                    outField = new FieldClass();
                    outFieldEdit = (IFieldEdit)outField;
                    outFieldEdit.Type = esriFieldType.esriFieldTypeDouble;
                    outFieldEdit.Name = c_unclassified;
                    fieldsEdit.AddField(outField);

                    outField = new FieldClass();
                    outFieldEdit = (IFieldEdit)outField;
                    outFieldEdit.Type = esriFieldType.esriFieldTypeDouble;
                    outFieldEdit.Name = c_unmatched;
                    fieldsEdit.AddField(outField);
                }

                outField = new FieldClass();
                outFieldEdit = (IFieldEdit)outField;
                outFieldEdit.Type = esriFieldType.esriFieldTypeDouble;
                outFieldEdit.Name = c_total;
                fieldsEdit.AddField(outField);

                return outFields;
            }
            finally
            {
                outFields = null;
                outField = null;
                outFieldEdit = null;

                inField = null;
            }
        }

        /// <summary>
        /// Builds the table fields, strips .dbf from the name (e.g. counts.dbf becomes counts) and
        /// creates the table, which is kept in _outTable.
        /// </summary>
        private void CreateOutputTable(object polygonLayerFields)
        {
            IWorkspace workspace;
            IFields outFields;
            IDataset dataset;
            ITable outTable;
            
            try
            {
                workspace = CAUtility.OpenWorkspace(_workSpacePathTab,
                    _DBTypeTab, out dataset);

                //Create the set of output fields: Output fields of group by operation,
                //User-selected carry fields and control fields.
                outFields = CreateFieldsForTable(polygonLayerFields);

                if (_outNameTab.IndexOf(".dbf") > 0)
                {
                    _outNameTab = _outNameTab.Replace(".dbf", "");
                }

                outTable = CAUtility.CreateNewTable(
                    (IFeatureWorkspace)workspace, outFields, _outNameTab, _configKeyword);
                _outTable = outTable;
            }
            finally
            {
                workspace = null;
                dataset = null;
                outTable = null;
            }
        }

        /// <summary>
        /// Builds a standard-deviation class-breaks renderer over fieldName, optionally divided by
        /// normalField, and forces the lowest class to hold only zero. The fill colours come from
        /// the named ramp, plus a separate zero colour from the application settings.
        /// </summary>
        public static IClassBreaksRenderer CreateRenderer(string fieldName, string fieldNameAlias,
            string normalField, string normalFieldAlias, ITable table, decimal classCount, 
            string CCColourRamp, bool CCInverted)
        {
            CAApplicationSettings appSettings = new CAApplicationSettings();
            appSettings.LoadAppSettings();
            
            IClassBreaksRenderer pRen = null;
            IClassifyGEN pSD = null;
            IClassify pClassify;
            ITableHistogram pTableHistogram;
            IHistogram pHistogram;
            double[] pValues;

            object pFreq, pData;

            // The requested class count; Classify takes it by ref and may change it.
            int classes = decimal.ToInt32(classCount);

            IEnumColors enumColours;
            ISimpleFillSymbol pSimpleFillSymbol;

            IStatisticsResults statResults;
            IDeviationInterval deviationInterval;

            pRen = new ClassBreaksRenderer();
            pSD = new StandardDeviationClass();
            pTableHistogram = new TableHistogramClass();
            pHistogram = (IHistogram)pTableHistogram;

            pTableHistogram.Field = fieldName;
            pTableHistogram.NormField = normalField;
            pTableHistogram.Table = table;
            // The histogram's data and frequencies feed both the classifier and the mean and
            // standard deviation below.
            pHistogram.GetHistogram(out pData, out pFreq);

            statResults = (IStatisticsResults)pHistogram;

            deviationInterval = (IDeviationInterval)pSD;
            pClassify = (IClassify)pSD;
            pClassify.SetHistogramData(pData, pFreq);
            // Breaks are placed at one standard deviation intervals around the histogram's mean.
            deviationInterval.Mean = statResults.Mean;
            deviationInterval.StandardDev = statResults.StandardDeviation;
            deviationInterval.DeviationInterval = 1;

            pSD.Classify(pData, pFreq, ref classes);
            pValues = (double[])pSD.ClassBreaks;

            // Makes class 0 cover exactly zero. With more than two break values, break 1 is set to
            // 0, e.g. [1,2.5,5,7.5] becomes [0,0,5,7.5]. With two values, e.g. [3,12] becomes
            // [0,0,12] and classes 2. With none, [0,0] and one class.
            if (pValues.GetUpperBound(0) > 1)
            {
                pValues[1] = 0;
            }
            else if (pValues.GetUpperBound(0) > 0)
            {
                double[] newValues = new double[3];
                newValues[2] = pValues[1];
                pValues = newValues;
                classes = 2;
            }
            else if (pValues.GetUpperBound(0) < 0)
            {
                pValues = new double[2];
                classes = 1;
            }

            pValues[0] = 0;

            // Labels are rounded by magnitude, e.g. 12.3456 to 12.35, 0.00042 to 5 places and
            // anything at or below 0.000099 to 8 places, so small normalized values do not print
            // as zero.
            decimal[] decimalValues = new decimal[pValues.GetUpperBound(0) + 1];

            //set accordingly to base margins on.
            for (int i = 0; i <= pValues.GetUpperBound(0); i++)
            {
                decimal val = (decimal)pValues[i];
                if (val > 0.0099M)
                {
                    decimalValues[i] = decimal.Round(val, 2);
                }
                else if (val > 0.000099M)
                {
                    decimalValues[i] = decimal.Round(val, 5);
                }
                else
                {
                    decimalValues[i] = decimal.Round(val, 8);
                }
            }

            pRen.Field = fieldName;
            pRen.NormField = normalField;
            pRen.BreakCount = classes;
            if (pValues.Length > 0)
            {
                pRen.MinimumBreak = pValues[0];
            }

            // The ramp is loaded by name from the style gallery; the UI properties record the same
            // name, the standard-deviation method and the interval.
            IColorRamp pAlgorithmicColorRamp =
                RampSelector.GetColorRampFromStyleGallery(CCColourRamp);
            IClassBreaksUIProperties pClassBreakUIProps = (IClassBreaksUIProperties)pRen;

            pClassBreakUIProps.ColorRamp = CCColourRamp;
            pClassBreakUIProps.Method = pSD.ClassID;
            pClassBreakUIProps.DeviationInterval = 1;

            INumericFormat pNumericFormat = new NumericFormatClass();
            pNumericFormat.RoundingValue = 2;
            pClassBreakUIProps.NumberFormat = (INumberFormat)pNumericFormat;

            pClassBreakUIProps.ShowClassGaps = false;

            ArrayList colours = new ArrayList();

            {
                // The ramp gives classes - 1 colours because the zero class uses its own colour;
                // with one class only the zero colour is used.
                if (classes > 1)
                {
                    pAlgorithmicColorRamp.Size = classes - 1;
                    pAlgorithmicColorRamp.CreateRamp(out bool ok);
                    enumColours = pAlgorithmicColorRamp.Colors;

                    enumColours.Reset();
                    IColor clr = enumColours.Next();

                    while (clr != null)
                    {
                        colours.Add(clr);
                        clr = enumColours.Next();
                    }
                }

                //Get the one for zero from config
                System.Drawing.Color backgroundColour =
                    System.Drawing.Color.FromArgb(appSettings.CCZeroColour);

                // CCZeroColour is an ARGB integer; its alpha is copied into Transparency.
                IRgbColor rgb = new RgbColorClass();
                rgb.Red = (int)backgroundColour.R;
                rgb.Blue = (int)backgroundColour.B;
                rgb.Green = (int)backgroundColour.G;
                rgb.Transparency = backgroundColour.A;

                // Inverted puts the zero colour last and reads colours backwards, so class 0 still
                // gets it: with classes 4, [r0,r1,r2,zero] gives zero, r2, r1, r0; otherwise
                // [zero,r0,r1,r2] is read in order.
                if (CCInverted)
                {
                    colours.Add(rgb);
                }
                else
                {
                    colours.Insert(0, rgb);
                }

                // Class i runs from pValues[i] to pValues[i + 1]; when both rounded bounds are
                // equal the label is a single value, e.g. "0", otherwise a range like "0 - 5".
                for (int i = 0; i < classes; i++)
                {
                    pRen.set_Break(i, pValues[i + 1]);
                    if (decimalValues[i] == decimalValues[i + 1])
                    {
                        pRen.set_Label(i, decimalValues[i].ToString());
                    }
                    else
                    {
                        pRen.set_Label(i, decimalValues[i].ToString() + " - " +
                            decimalValues[i + 1].ToString());
                    }
                    pSimpleFillSymbol = new SimpleFillSymbolClass();

                    if (CCInverted)
                    {
                        pSimpleFillSymbol.Color = (IColor)colours[classes - 1 - i];
                    }
                    else
                    {
                        pSimpleFillSymbol.Color = (IColor)colours[i];
                    }

                    pRen.set_Symbol(i, (ISymbol)pSimpleFillSymbol);

                    // The low break is set so the UI shows the same lower bound for each class.
                    pClassBreakUIProps.set_LowBreak(i, pValues[i]);
                }

                ILegendInfo pLegendInfo = (ILegendInfo)pRen;
                ILegendGroup pLegendGroup = pLegendInfo.get_LegendGroup(0);
                // A normalized renderer gets an "alias / alias" heading; otherwise the raw field
                // name is used, not its alias.
                if (normalField != "")
                {
                    pLegendGroup.Heading = fieldNameAlias + " / " + normalFieldAlias;
                }
                else
                {
                    pLegendGroup.Heading = fieldName;
                }

                // Replaces class 0's label from the loop with the localized NoneLabel text, since
                // that class holds only zero.
                pRen.set_Label(0, (string)CAResourceManager.Instance.GetResource(
                    c_resources, "NoneLabel"));
            }

            return pRen;
        }
    }
}
