/*
 * Builds a kernel density hotspot raster from a point or polyline feature layer, using only
 * geodatabase and raster objects. CreateHotspotNoSpatialAnalyst picks an area of interest and
 * snaps a grid to the cell size. It then sums feature weights per cell in a dictionary keyed by
 * packed column and row. GenerateKDEArray builds one normalised quadrant of a planar quartic
 * kernel, and CreateKDERasterDataset mirrors that quadrant around each weighted cell into a float
 * GRID. When a mask layer is used, a scanline fill then sets cells outside the mask polygon to
 * NoData. A named result is saved to its own workspace, and static helpers build renderers and
 * check output names.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.GeoAnalyst;
using ESRI.ArcGIS.Framework;

using ZALLETIA.CrimeAnalyst.Core;

namespace ZALLETIA.CrimeAnalyst.Tools.Hotspot
{
    /// <summary>
    /// Each instance holds the input layer and the boundary layer that
    /// CreateHotspotNoSpatialAnalyst reads. The parameterless constructor leaves both as new, empty
    /// FeatureLayerClass objects, so a caller must use the two-layer constructor before running.
    /// </summary>
    public class CAHotspotCreator
    {
        /// <summary>
        /// Resource group under which this tool's messages and labels are looked up. The static
        /// renderer and validation methods share it.
        /// </summary>
        const string c_resources = "Hotspot";
        const string c_noPopulationField = "NONE";
        const string c_noWeightField = "NONE";
        const int c_scaleFactor = 1;

        private CAApplicationSettings _AppSettings;
        /// <summary>
        /// Created only when a calling form is passed. Every later use is guarded by _fromForm, so
        /// a run without a form never touches it.
        /// </summary>
        private CAProgressDialog _progDlg;
        /// <summary>
        /// Nothing in the class changes this value, so a named output always first asks
        /// CAUtility.DeleteGridFile to remove any existing grid of that name.
        /// </summary>
        private bool _replacingObject = true;
        private string _outputRasterFormat = "GRID";
        /// <summary>
        /// Copied from DefaultRasterLocation at the start of each run. It is used as the parent
        /// folder when the output name has no directory part.
        /// </summary>
        private string _outputDirectoryName = "";
        private bool _fromForm = true;
        CAResourceManager _resourceManager = CAResourceManager.Instance;

        /// <summary>
        /// Layer whose points or lines are counted. It also supplies the area of interest when no
        /// mask layer name is given.
        /// </summary>
        IFeatureLayer _fLayer = new FeatureLayerClass();
        /// <summary>
        /// Layer whose selection or features give the area of interest, and the mask polygon, when
        /// a mask layer name is given.
        /// </summary>
        IFeatureLayer _boundLayer = new FeatureLayerClass();

        #region Constructors
        /// <summary> 
        /// Class constructor.
        /// </summary> 
        public CAHotspotCreator()
        {
        }

        /// <summary>
        /// Both layers are stored by reference, and a run selects features on them and clears their
        /// selections.
        /// </summary>
        public CAHotspotCreator(IFeatureLayer fLayer, IFeatureLayer boundLayer)
        {
            _fLayer = fLayer;
            _boundLayer = boundLayer;
        }
        #endregion

        /// <summary>
        /// This function creates a hotspot surface for the given input feature and
        /// the chosen parameters using a planar quartic kernel density function.
        /// </summary>
        /// <returns>IRaster</returns>
        public IRaster CreateHotspotNoSpatialAnalyst(
            IActiveView activeView,
            string outputRasterName,
            string maskLayerName,
            bool chkMaskSelEnabled, bool chkMaskSelChecked,
            decimal inputCellSize, decimal inputBandWidth,
            string cboLayertxt,
            bool boundaryEffectsChecked,
            string weightFieldName,
            bool chkLayerSelEnabled, bool chkLayerSelChecked,
            IApplication pApplication, Form callingForm, string outputFormat, bool unitTestMode, CAApplicationSettings caApplicationSettings)
        {
            // The run returns null whenever the progress dialog reports a cancel. Every failure
            // reaches the caller as a CAToolsException, and any other exception type is wrapped
            // together with its full text.
            IWorkspaceFactory workspaceFactory = null;
            IGeometry areaOfInterest = null;
            IFeatureLayer inputFeatureLayer = new FeatureLayerClass();
            IFeatureSelection inputFeatureSelect = null;
            ISelectionSet inputSelectSet;
            IWorkspace outputWorkspace = null;          // workspace to contain the output temporary raster
            IWorkspace permanentWorkspace = null;       // workspace to contain the output permanent raster
            IEnvelope envOutputSR = null;
            int OutputColumns = 0;
            int OutputRows = 0;
            double OutputcellsizeX = 0.0;
            double OutputcellsizeY = 0.0;
            ISpatialReference OutputSpatialReference = null;

            double CellSize = 0.0;
            double radius = 0.0;
            double radiusEsri = 0.0;
            IPoint Origin = null;
            IPoint Pnt = null;
            double A = 0.0;
            double O = 0.0;
            double Distance = 0.0;

            IFeatureLayer pLayer = new FeatureLayerClass();
            IFeatureClass pFeatureClass = null;
            ISpatialFilter pSpatialFilter = new SpatialFilterClass();
            int fieldIndex = 0;
            string weightField = "";
            ITableFields pTableFields = null;
            IFeatureSelection Selection = null;
            ISelectionSet selSet = null;
            // Holds the summed weight per grid cell, keyed as column * 10,000,000 + row by
            // AddXYValue. Several features in one cell share a single summed entry.
            Dictionary<long, float> dictXYValue = new Dictionary<long, float>();
            int i = 0;
            int j = 0;
            bool isLayerMask = false;
            IRasterDataset rasterDataset = null;
            IDataset dataset = null;
            IRaster rasterCopy = null;
            // Set here for a named output, and CreateKDERasterDataset also sets it to true through
            // its ref parameter. The final save step tests the output name, not this flag.
            bool ps_makePermanent = false;
            IRasterDataset outputRasterDataset = null;
            IRasterBandCollection outputBandCol = null;
            IRasterBand outputBand = null;
            // Scratch values. During unit-test padding they hold half-sizes and centres. From the
            // grid snap onward they hold the grid edges that are passed on to
            // ConvertXYToCellLocations.
            double dTemp;
            double dTemp1;
            double dTemp2;
            double dTemp3;
            // Stays null unless unit-test mode pads a small area of interest. When it is set, it
            // replaces the area's envelope for the grid extent.
            IEnvelope envelopeBounds = null;
            string exceptionMessage = string.Empty;

            string title = string.Empty;
            title = (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle");
            if (callingForm != null)
            {
                _progDlg = new CAProgressDialog(title, 1000, callingForm);
                _fromForm = true;
            }
            else
            {
                _fromForm = false;
            }
            try
            {
                _outputDirectoryName = caApplicationSettings.DefaultRasterLocation;
                _outputRasterFormat = outputFormat;

                // set the workspace to contain the output raster
                if (string.IsNullOrEmpty(caApplicationSettings.DefaultRasterLocation))
                {
                    throw new CAToolsException((string)_resourceManager.GetResource(c_resources, "EmptyRasterDir"));
                }
                else if (!Directory.Exists(caApplicationSettings.DefaultRasterLocation))
                {
                    throw new CAToolsException((string)_resourceManager.GetResource(c_resources, "DefaultRasterDirectory"));
                }

                // set up the workspace to contain the permanent raster
                workspaceFactory = new RasterWorkspaceFactoryClass();
                bool flag;
                string outputDirectory;

                // A name equal to the Hotspot_Temporary resource means no lasting output. Any
                // other name is validated and gets a permanent workspace.
                if (outputRasterName != (string)_resourceManager.GetResource("CrimeAnalyst", "Hotspot_Temporary"))
                {
                    flag = ValidateOutRaster(outputRasterName, out exceptionMessage);
                    if (!flag)
                    {
                        throw new CAToolsException(exceptionMessage);
                    }
                    outputDirectory = Path.GetDirectoryName(outputRasterName);               
                    // A bare name such as hs_theft has no directory part. A raster workspace
                    // folder of that name is created under the default folder, and the grid is
                    // later saved inside it under the same name.
                    if (outputDirectory == "")
                    {
                        outputDirectory = _outputDirectoryName;
                        workspaceFactory.Create(_outputDirectoryName, outputRasterName, null, 0);
                        permanentWorkspace = workspaceFactory.OpenFromFile(_outputDirectoryName + "\\" + outputRasterName, 0);
                    }
                    else
                    {
                        // A full path uses its folder as the permanent workspace.
                        // ValidateOutRaster has already checked that this folder exists.
                        permanentWorkspace = workspaceFactory.OpenFromFile(outputDirectory, 0);
                    }
                    ps_makePermanent = true;
                    outputWorkspace = workspaceFactory.OpenFromFile(caApplicationSettings.DefaultRasterLocation, 0);
                }
                else
                {
                    // output raster has no name. Write it to the temporary directory.
                    outputWorkspace = workspaceFactory.OpenFromFile(caApplicationSettings.DefaultRasterLocation, 0);
                    ps_makePermanent = false;
                    // Both workspaces point at the default folder, so the temporary grid is the
                    // result and nothing is copied later.
                    permanentWorkspace = outputWorkspace;
                }

                //get the area of interest to the hotspot
                if (maskLayerName == (string)_resourceManager.GetResource("CrimeAnalyst", "Hotspot_VisExtent"))
                {
                    areaOfInterest = activeView.Extent;
                    isLayerMask = false;
                } 
                else if (maskLayerName == "") 
                {
                    IDisplayTable displayTable = (IDisplayTable)_fLayer;
                    
                    IFeatureSelection featureSelect = (IFeatureSelection)displayTable;
                    ISelectionSet DisplaySelectSet = displayTable.DisplaySelectionSet;

                    // With no selection, every feature is selected first. The area of interest is
                    // still taken from the whole feature class, and the selection is cleared
                    // afterwards, which also drops any selection the user had made.
                    if (featureSelect.SelectionSet.Count == 0)
                    {
                        IQueryFilter queryFilter = new QueryFilterClass();
                        featureSelect.SelectFeatures(queryFilter, esriSelectionResultEnum.esriSelectionResultNew, false);
                    }
                    areaOfInterest = CAUtility.getAOI(_fLayer.FeatureClass);
                    featureSelect.Clear();
                }
                else
                {
                    if (pApplication != null)
                    {
                        inputFeatureLayer = _boundLayer;
                    }
                    else
                    {
                        inputFeatureLayer = _boundLayer;
                        inputFeatureLayer.FeatureClass = _boundLayer.FeatureClass;
                    }
                    new FeatureClassDescriptorClass();

                    // When the mask selection option is enabled and ticked, only the boundary
                    // layer's selected features define the area, and that selection is left in
                    // place.
                    if (chkMaskSelEnabled == true && chkMaskSelChecked == true)
                    {
                        inputFeatureSelect = (IFeatureSelection)inputFeatureLayer;
                        inputSelectSet = inputFeatureSelect.SelectionSet;

                        areaOfInterest = CAUtility.getAOI(inputSelectSet);
                    }
                    else
                    {
                        IDisplayTable displayTable = (IDisplayTable)inputFeatureLayer;
                        IFeatureSelection featureSelect = (IFeatureSelection)displayTable;
                        ISelectionSet DisplaySelectSet = displayTable.DisplaySelectionSet;

                        if (featureSelect.SelectionSet.Count == 0)
                        {
                            IQueryFilter queryFilter = new QueryFilterClass();
                            featureSelect.SelectFeatures(queryFilter, esriSelectionResultEnum.esriSelectionResultNew, false);
                        }

                        // If selecting everything still yields no features, the area comes from
                        // the display table's feature class instead of a selection set.
                        if (featureSelect.SelectionSet.Count == 0)
                        {
                            areaOfInterest = CAUtility.getAOI((IFeatureClass)displayTable.DisplayTable);
                        }
                        else
                        {
                            areaOfInterest = CAUtility.getAOI(featureSelect.SelectionSet);
                        }
                        featureSelect.Clear();
                    }
                    isLayerMask = true;
                }
                // Crop envelope if it is too small and the inputbandwidth is too large
                double searchRadius = decimal.ToDouble(inputBandWidth);
                // This applies only in unit test mode, and only when the area is narrower or
                // shorter than the bandwidth. A square copy is then made around the area's centre
                // with a half-side of 1.05 times the bandwidth, and both sides are replaced. For
                // example, bandwidth 200 and an area 100 wide centred on x = 500 give XMin 290 and
                // XMax 710.
                if (unitTestMode && (areaOfInterest.Envelope.Width < searchRadius | areaOfInterest.Envelope.Height < searchRadius))
                {
                    IObjectCopy objectCopy = new ObjectCopyClass();
                    envelopeBounds = (IEnvelope)objectCopy.Copy(areaOfInterest.Envelope);
                    dTemp1 = (envelopeBounds.XMax - envelopeBounds.XMin) / 2;
                    dTemp = (envelopeBounds.XMin + dTemp1);
                    dTemp1 = (searchRadius + 0.05 * searchRadius);
                    envelopeBounds.XMin = dTemp - dTemp1;
                    envelopeBounds.XMax = dTemp + dTemp1;
                    dTemp2 = (envelopeBounds.YMax - envelopeBounds.YMin) / 2;
                    dTemp3 = (envelopeBounds.YMin + dTemp2);
                    dTemp2 = (searchRadius + 0.05 * searchRadius);
                    envelopeBounds.YMin = dTemp3 - dTemp2;
                    envelopeBounds.YMax = dTemp3 + dTemp2;
                }

                // check if the bounds need to be reprojected
                OutputSpatialReference = CAUtility.CreateSpatialRefFromFactoryCode(caApplicationSettings.SpatialReference, caApplicationSettings.XYDomain, caApplicationSettings.AlternateSpatialReferenceString);
                // Whether to project is decided by factory code alone. If projecting leaves the
                // area empty, the run stops with the ProjectionError message. The padded envelope,
                // when present, is projected as well.
                if (areaOfInterest.SpatialReference.FactoryCode != OutputSpatialReference.FactoryCode)
                {
                    areaOfInterest.Project(OutputSpatialReference);
                    exceptionMessage = (string)_resourceManager.GetResource(c_resources, "ProjectionError");
                    if (areaOfInterest.IsEmpty)
                    {
                        throw new CAToolsException(exceptionMessage);
                    }
                    if (envelopeBounds != null)
                    {
                        envelopeBounds.Project(OutputSpatialReference);
                    }
                }

                CellSize = (double)inputCellSize;
                // Compute Cell Size and Search Radius for Ellipsoidal map
                searchRadius = decimal.ToDouble(inputBandWidth);
                // For a projected output, the cell size and bandwidth are used as given, in map
                // units.
                if (OutputSpatialReference is ProjectedCoordinateSystem)
                {
                    radiusEsri = (double)searchRadius;
                }
                else
                {
                    if (activeView != null)
                    {
                        // The bottom edge of the view supplies the two measuring points, projected
                        // to the output reference when the map's reference differs. Without a
                        // view, the bottom edge of the area's envelope is used.
                        Origin = activeView.Extent.LowerLeft;
                        Pnt = activeView.Extent.LowerRight;
                        if (activeView.FocusMap.SpatialReference.FactoryCode != OutputSpatialReference.FactoryCode)
                        {
                            Origin.Project(OutputSpatialReference);
                            Pnt.Project(OutputSpatialReference);
                        }
                    }
                    else
                    {
                        Origin = areaOfInterest.Envelope.LowerLeft;
                        Pnt = areaOfInterest.Envelope.LowerRight;
                    }

                    // project the Origin and Pnt into the AOI SR
                    CAProjectionEngWrapper projectedEng = new CAProjectionEngWrapper(OutputSpatialReference);
                    // GeodesicDistance gives the azimuth A from Origin to Pnt. GeodesicCoordinate
                    // then places a point CellSize away along A, and that point's X offset from
                    // Origin, rounded to five decimals, becomes the cell size in the output's X
                    // units. The bandwidth is converted the same way into radiusEsri.
                    projectedEng.GeodesicDistance(Origin, Pnt, out Distance, out A, out O);
                    projectedEng.GeodesicCoordinate(Origin, CellSize, A, out Pnt);
                    CellSize = Pnt.X - Origin.X;
                    CellSize = System.Math.Round(CellSize, 5);

                    projectedEng.GeodesicCoordinate(Origin, searchRadius, A, out Pnt);
                    radiusEsri = Pnt.X - Origin.X;
                    radiusEsri = System.Math.Round(radiusEsri, 5);
                }

                #region tempKDECalc

                // Despite their names, both hold the cell size, not the bandwidth. The grid is
                // square, so the X and Y steps are equal.
                double searchRadiusX = CellSize;
                double searchRadiusY = CellSize;

                if (envelopeBounds == null)
                {
                    //find how many cells can fit within the bound
                    // Snaps the grid to whole multiples of the cell size. The left edge is
                    // floored, and the right edge is floored and then pushed out by one cell. For
                    // example, with a cell size of 100, XMin 1234 gives 1200 and XMax 1876 gives
                    // 1900. dTemp1 ends as the left edge, dTemp2 as the right edge, dTemp3 as the
                    // bottom edge, and dTemp as the top edge.
                    dTemp1 = System.Math.Floor(areaOfInterest.Envelope.XMin / searchRadiusX) * searchRadiusX;
                    dTemp = areaOfInterest.Envelope.XMax % searchRadiusX;
                    dTemp2 = (areaOfInterest.Envelope.XMax - dTemp + searchRadiusX);
                    dTemp3 = System.Math.Floor(areaOfInterest.Envelope.YMin / searchRadiusY) * searchRadiusY;
                    dTemp = areaOfInterest.Envelope.YMax % searchRadiusX;
                    dTemp = (areaOfInterest.Envelope.YMax - dTemp + searchRadiusY);
                }
                else
                {
                    // calculate the number of rows and columns for the output raster
                    dTemp1 = System.Math.Floor(envelopeBounds.XMin / searchRadiusX) * searchRadiusX;
                    // The same snapping is applied to the padded envelope, so the unit-test
                    // padding carries over into the grid.
                    dTemp = (envelopeBounds.XMax % searchRadiusX);
                    dTemp2 = (envelopeBounds.XMax - dTemp + searchRadiusX);
                    dTemp3 = System.Math.Floor(envelopeBounds.YMin / searchRadiusY) * searchRadiusY;
                    dTemp = (envelopeBounds.YMax % searchRadiusX);
                    dTemp = (envelopeBounds.YMax - dTemp + searchRadiusY);
                }

                // create the envelope for the output raster
                envOutputSR = new EnvelopeClass();
                // PutCoords takes XMin, YMin, XMax, YMax, so the snapped left, bottom, right and
                // top edges are passed in that order.
                envOutputSR.PutCoords(dTemp1, dTemp3, dTemp2, dTemp);
                envOutputSR.SpatialReference = OutputSpatialReference;

                // Continuing the snapping example, edges 1200 and 1900 with a cell size of 100
                // give 7 columns. The ceiling only matters when floating-point error leaves a
                // fraction.
                OutputColumns = (int)System.Math.Ceiling(((dTemp2 - dTemp1) / (searchRadiusX)));
                OutputRows = (int)System.Math.Ceiling(((dTemp - dTemp3) / ((searchRadiusY))));

                #endregion

                #region newKDEcalc

                pLayer = _fLayer;
                pFeatureClass = pLayer.FeatureClass;

                // The intersect filter is passed only to the selection-set search. It therefore
                // limits features only when the layer selection option is used; the display-table
                // path searches with no filter.
                if (boundaryEffectsChecked == true)
                {
                    pSpatialFilter.Geometry = areaOfInterest;
                    pSpatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                    pSpatialFilter.GeometryField = pLayer.FeatureClass.ShapeFieldName;
                }
                else
                {
                    pSpatialFilter = null;
                }

                // Weights are unit weights when the name matches the None resource in any case, or
                // is empty. Otherwise the name is treated as an alias: FindFieldByAlias gives its
                // index in the layer's table fields, and that index is then used to read each
                // feature's value.
                if (weightFieldName.ToUpper() == ((string)_resourceManager.GetResource(c_resources, "None")).ToUpper() || weightFieldName == "" || weightFieldName == null)
                {
                    weightField = c_noWeightField;
                }
                else
                {
                    weightField = weightFieldName;
                    pTableFields = (ITableFields)pLayer;
                    fieldIndex = CAUtility.FindFieldByAlias(pTableFields, weightField);
                    weightField = pTableFields.get_Field(fieldIndex).Name;
                }
                // Only point and polyline layers add weights. Any other shape type leaves the
                // dictionary empty, and the run stops with the NoFeatures message.
                if (pFeatureClass.ShapeType == esriGeometryType.esriGeometryPoint)
                {
                    int pointCounter = 0;
                    double x = 0;
                    double y = 0;
                    float pointWeight = 0;

                    IFeatureCursor pFCursor;

                    // The selection path reads only the selected features, through the optional
                    // intersect filter. It leaves the selection untouched and sizes the progress
                    // bar to the selection count.
                    if (chkLayerSelEnabled == true && chkLayerSelChecked != false)
                    {
                        Selection = (IFeatureSelection)pLayer;
                        selSet = Selection.SelectionSet;
                        ICursor pCursor;
                        selSet.Search(pSpatialFilter, false, out pCursor);
                        pFCursor = (IFeatureCursor)pCursor;
                        if (_fromForm)
                        {
                            _progDlg.ProgressorMaxRange = selSet.Count;
                        }
                    }
                    else
                    {
                        IDisplayTable pDT = (IDisplayTable)pLayer;
                        IFeatureSelection pFS = (IFeatureSelection)pDT;
                        ISelectionSet pDisplaySelectSet = pDT.DisplaySelectionSet;
                        // With no selection, all features are selected before the display table is
                        // searched. The selection is cleared once the cursor exists, and the
                        // progress range is the feature class's full count.
                        if (pFS.SelectionSet.Count == 0)
                        {
                            IQueryFilter pQF = new QueryFilterClass();
                            pFS.SelectFeatures(pQF, esriSelectionResultEnum.esriSelectionResultNew, false);
                        }
                        if (_fromForm)
                        {
                            _progDlg.ProgressorMaxRange = pFeatureClass.FeatureCount(null);
                        }

                        pFCursor = (IFeatureCursor)pDT.SearchDisplayTable(null, true);
                        pFS.Clear();
                    }

                    title = (string)_resourceManager.GetResource(c_resources, "Prog_ProcPoints");
                    if (_fromForm)
                    {
                        // CheckCancel returning false is treated as a cancel and ends the run with
                        // a null result. The same check follows every feature and each later
                        // phase.
                        if (_progDlg.CheckCancel() == false)
                        {
                            return null;
                        }
                        _progDlg.Message(title);
                    }
                    IFeature pFeature = pFCursor.NextFeature();

                    //loop thorugh all Features
                    while (pFeature != null)
                    {
                        pointCounter++;
                        // A feature with a null or empty shape adds nothing but still advances the
                        // progress bar.
                        if (!(pFeature.Shape == null) && (pFeature.Shape.IsEmpty == false))
                        {
                            IPoint pPoint = (IPoint)pFeature.Shape;
                            // The test compares object references. A point is therefore projected
                            // whenever its spatial reference is a different object, even one that
                            // describes the same system.
                            if (pPoint.SpatialReference != OutputSpatialReference)
                            {
                                pPoint.Project(OutputSpatialReference);
                            }
                            x = pPoint.X;
                            y = pPoint.Y;

                            // The weight falls back to 1 when no weight field is chosen or the
                            // value is DBNull. Otherwise the value is converted to double and
                            // narrowed to float.
                            if (weightField == c_noWeightField)
                            {
                                pointWeight = 1;
                            }
                            else if (pFeature.get_Value(fieldIndex) == System.DBNull.Value)
                            {
                                pointWeight = 1;
                            }
                            else
                            {
                                pointWeight = (float)System.Convert.ToDouble(pFeature.get_Value(fieldIndex));
                            }
                            // Columns are counted from the grid's left edge and rows from its top
                            // edge, as ConvertXYToCellLocations does.
                            ConvertXYToCellLocations(dTemp1, dTemp, searchRadiusX, searchRadiusY, 
                                x, y, out i, out j);
                            AddXYValue(i, j, 0, 0, pointWeight, ref dictXYValue);
                        }
                        if (_fromForm)
                        {
                            if (_progDlg.CheckCancel() == false)
                            {
                                return null;
                            }
                            _progDlg.Step();
                        }
                        pFeature = pFCursor.NextFeature();

                    }
                }
                else
                {
                    if (pFeatureClass.ShapeType == esriGeometryType.esriGeometryPolyline)
                    {
                        IFeatureCursor pFCursor = null;
                        IFeature pPoint2 = null;
                        IPolyline pPolyLine = null;
                        ICursor pCursor = null;
                        int pointCounter = 0;
                        double x = 0;
                        double y = 0;
                        float pointWeight = 0;
                        if (chkLayerSelEnabled == true && chkLayerSelChecked != false)
                        {
                            Selection = (IFeatureSelection)pLayer;
                            selSet = Selection.SelectionSet;
                            selSet.Search(pSpatialFilter, false, out pCursor);
                            pFCursor = (IFeatureCursor)pCursor;
                            if (_fromForm)
                            {
                                _progDlg.ProgressorMaxRange = selSet.Count;
                            }
                        }
                        else
                        {
                            IDisplayTable pDT = (IDisplayTable)pLayer;
                            IFeatureSelection pFS = (IFeatureSelection)pDT;
                            if (pFS.SelectionSet.Count == 0)
                            {
                                IQueryFilter pQF = new QueryFilterClass();
                                pFS.SelectFeatures(pQF, esriSelectionResultEnum.esriSelectionResultNew, false);
                            }
                            if (_fromForm)
                            {
                                _progDlg.ProgressorMaxRange = pFeatureClass.FeatureCount(null);
                            }

                            pFCursor = (IFeatureCursor)pDT.SearchDisplayTable(null, true);
                            pFS.Clear();
                        }
                        title = (string)_resourceManager.GetResource(c_resources, "Prog_ProcLines");
                        if (_fromForm)
                        {
                            if (_progDlg.CheckCancel() == false)
                            {
                                return null;
                            }
                            _progDlg.Message(title);
                        }

                        pPoint2 = pFCursor.NextFeature();

                        while (pPoint2 != null)
                        {
                            pointCounter++;
                            pPolyLine = (IPolyline)pPoint2.Shape;
                            if (!(pPoint2.Shape == null) && pPoint2.Shape.IsEmpty == false)
                            {
                                if (pPolyLine.SpatialReference != OutputSpatialReference)
                                {
                                    pPolyLine.Project(OutputSpatialReference);
                                }

                                if (weightField == c_noWeightField)
                                {
                                    pointWeight = 1;
                                }
                                else if (pPoint2.get_Value(fieldIndex) == System.DBNull.Value)
                                {
                                    pointWeight = 1;
                                }
                                else
                                {
                                    
                                    pointWeight = (float)System.Convert.ToDouble(pPoint2.get_Value(fieldIndex));
                                }

                                double cumDist = 0;
                                double cumDistNext = 0;
                                double length = 0;
                                ICurve polyline1 = null;
                                polyline1 = pPolyLine;
                                length = pPolyLine.Length;
                                cumDist = 0;
                                while (length > 0)
                                {
                                    cumDistNext = cumDist + CellSize;
                                    pPolyLine.GetSubcurve(cumDist, cumDistNext, false, out polyline1);
                                    x = polyline1.ToPoint.X;
                                    y = polyline1.ToPoint.Y;
                                    ConvertXYToCellLocations(dTemp1, dTemp, searchRadiusX, searchRadiusY, 
                                        x, y, out i, out j);
                                    AddXYValue(i, j, 0, 0, pointWeight, ref dictXYValue);
                                    length = length - CellSize;
                                    cumDist = cumDist + CellSize;
                                }
                                x = pPolyLine.ToPoint.X;
                                y = pPolyLine.ToPoint.Y;
                                ConvertXYToCellLocations(dTemp1, dTemp, searchRadiusX, searchRadiusY, 
                                    x, y, out i, out j);
                                AddXYValue(i, j, 0, 0, pointWeight, ref dictXYValue);
                            }
                            if (_fromForm)
                            {
                                if (_progDlg.CheckCancel() == false)
                                {
                                    return null;
                                }
                                _progDlg.Step();
                            }
                            pPoint2 = pFCursor.NextFeature();

                        }
                    }
                }

                //check if output has any points after processing, there will always be some points even if no features
                exceptionMessage = (string)_resourceManager.GetResource(c_resources, "NoFeatures");
                // The dictionary is empty when no feature was read, when every shape was empty, or
                // when the layer is neither points nor lines. Each of these stops the run here.
                if (dictXYValue.Count == 0)
                {
                    throw new CAToolsException(exceptionMessage);
                }

                float[,] KDEArray;
                bool[,] KDEPresent;
                // Both lengths are in output units, converted above for geographic outputs. Their
                // ratio sets the kernel's width in cells.
                GenerateKDEArray((float)radiusEsri, (float)CellSize, out KDEArray, out KDEPresent);

                if (_fromForm)
                {
                    if (_progDlg.CheckCancel() == false)
                    {
                        return null;
                    }
                    _progDlg.ProgressorMaxRange = 3;
                    _progDlg.Message((string)_resourceManager.GetResource(c_resources, "Prog_CreatingRaster"));
                    _progDlg.Step();
                }

                //create the raster on disk from the arrays
                string OutputWorkspacePath = caApplicationSettings.DefaultRasterLocation;
                // The grid is always created in the default raster folder with a KD_ prefix. When
                // isLayerMask is true, the cells outside the area of interest are set to NoData
                // inside this call.
                outputRasterDataset = CreateKDERasterDataset(ref outputWorkspace, OutputWorkspacePath, "KD_",
                                                    envOutputSR, OutputColumns, OutputRows,
                                                    searchRadiusX, searchRadiusY,
                                                    OutputSpatialReference,
                                                    ref KDEArray, ref KDEPresent, ref dictXYValue,
                                                    ref areaOfInterest, ref isLayerMask, ref ps_makePermanent);

                if (_fromForm)
                {
                    if (_progDlg.CheckCancel() == false)
                    {
                        return null;
                    }
                    // These steps only move the progress bar toward its end after the grid is
                    // written.
                    _progDlg.ProgressorMaxRange = 5;
                    _progDlg.Step();
                    _progDlg.Step();
                    _progDlg.Step();
                    _progDlg.Step();
                }
                exceptionMessage = (string)_resourceManager.GetResource(c_resources, "NoMemory");
                // A null dataset is reported with the NoMemory message.
                if (outputRasterDataset == null)
                {
                    throw new CAToolsException(exceptionMessage);
                }

                outputBandCol = (IRasterBandCollection)outputRasterDataset;
                outputBand = outputBandCol.Item(0);
                // Statistics and a histogram are computed for the temporary grid's band. The saved
                // copy gets its own below.
                outputBand.ComputeStatsAndHist();

                //if output raster has a name then copy the raster stored in temporary workspace to the actual new workspace
                title = (string)_resourceManager.GetResource(c_resources, "Prog_SavingRaster");
                if (_fromForm)
                {
                    if (_progDlg.CheckCancel() == false)
                    {
                        return null;
                    }
                    _progDlg.ProgressorMaxRange = 5;
                    _progDlg.Message(title);
                    _progDlg.Step();
                    _progDlg.Step();
                    _progDlg.Step();
                    _progDlg.Step();
                }

                if (outputRasterName != (string)_resourceManager.GetResource("CrimeAnalyst", "Hotspot_Temporary"))
                {
                    // When an existing grid of that name cannot be deleted, the temporary raster
                    // is returned and nothing is saved under the requested name.
                    if (_replacingObject && !CAUtility.DeleteGridFile(ref permanentWorkspace, Path.GetFileName(outputRasterName)))
                    {
                        return outputRasterDataset.CreateDefaultRaster();
                    }

                    rasterCopy = outputRasterDataset.CreateDefaultRaster();
                    // The temporary grid is saved into the permanent workspace under the file-name
                    // part of the output name, in the format the caller passed in.
                    dataset = MakePermanentAs(ref rasterCopy, permanentWorkspace, Path.GetFileName(outputRasterName), _outputRasterFormat);
                    rasterDataset = (IRasterDataset)dataset;
                    outputBandCol = (IRasterBandCollection)rasterDataset;
                    outputBand = outputBandCol.Item(0);
                    outputBand.ComputeStatsAndHist();
                    return rasterDataset.CreateDefaultRaster();
                }

                return outputRasterDataset.CreateDefaultRaster();

                #endregion
            } catch (CAToolsException rgdHSE)
            {
                // Tool exceptions are rethrown with their message only. Any other exception is
                // wrapped with the general error text, the short title and its full ToString
                // output.
                throw new CAToolsException(rgdHSE.Message);
            } catch (Exception rgdEx)
            {
                if (permanentWorkspace != null)
                {
                    string temp = permanentWorkspace.PathName;
                }
                throw new CAToolsException((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
                                    (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") +
                                    ".\n" + rgdEx.ToString());
            }
            finally
            {
                workspaceFactory = null;
                areaOfInterest = null;
                inputFeatureLayer = null;
                inputFeatureSelect = null;
                inputSelectSet = null;
                permanentWorkspace = null;
                envOutputSR = null;
                OutputSpatialReference = null;
                Origin = null;
                Pnt = null;
                pLayer = null;
                pFeatureClass = null;
                pSpatialFilter = null;
                weightField = null;
                pTableFields = null;
                Selection = null;
                selSet = null;
                dictXYValue =  null;
                outputRasterDataset = null;
                dataset = null;
                rasterCopy = null;
                rasterDataset = null;
                outputBandCol = null;
                outputBand = null;
            }
        }

        /// <summary>
        /// Saves the raster's bands as a new dataset in outPath, with the given name and format,
        /// through IRasterBandCollection.SaveAs, and returns that dataset. Any failure is wrapped
        /// in a CAToolsException carrying the full exception text.
        /// </summary>
        private IDataset MakePermanentAs(ref IRaster outRaster, IWorkspace outPath, string outName, string format)
        {
            IRasterBandCollection outRasterBandCol = null;    // intermediate raster dataset
            IDataset datasetCopy = null;						// raster dataset image
            try
            {
                //Make a final raster
                outRasterBandCol = (IRasterBandCollection)outRaster;
                datasetCopy = outRasterBandCol.SaveAs(outName, outPath, format);
                return datasetCopy;
            }
            catch (Exception generalEx)
            {
                throw new CAToolsException((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " +
                                            (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") +
                                            ".\n" + generalEx.ToString());
            }
            finally
            {
                outRasterBandCol = null;
                datasetCopy = null;
            }
        }

        /// <summary>
        /// Maps a map position to a column counted from xMin and a row counted downward from yMax.
        /// The int cast truncates toward zero. With cell size 100, xMin 1200 and yMax 2500, the
        /// point (1375, 2310) gives column 1 and row 1. A point up to one cell left of xMin, or
        /// above yMax, also gives 0 rather than -1.
        /// </summary>
        private void ConvertXYToCellLocations(double xMin, double yMax,
            double xCellsize, double yCellsize, double xPos, double yPos,
            out int Xcen, out int Ycen)
        {
            Xcen = (int)((xPos - xMin) / xCellsize);
            Ycen = (int)((yMax - yPos) / yCellsize);
        }

        /// <summary>
        /// Adds a weight to the cell at the offset position, creating the entry when it is absent.
        /// A cell packs into one key as column * 10,000,000 + row, so column 12 and row 345 give
        /// 120000345. CreateKDERasterDataset unpacks the key the same way, which round-trips only
        /// for a non-negative column and a row from 0 to 9,999,999.
        /// </summary>
        private void AddXYValue(int xCell, int yCell, int xOffset, int yOffset,
            double Weight, ref Dictionary<long, float> XYValue)
        {
            long key = ((long)xCell + (long)xOffset) * 10000000 + ((long)yCell + (long)yOffset);
            if (!XYValue.ContainsKey(key))
            {
                XYValue.Add(key, (float)Weight);
            }
            else
            {
                XYValue[key] += (float)Weight;
            }
        }

        /// <summary>
        /// Fills one quadrant of a planar quartic kernel, 3 / (pi r^2) * (1 - (d/r)^2)^2, in
        /// PixelSizeMetres steps. Here index is the X step and j the Y step from the centre, and
        /// KDEPresent marks the cells closer than the radius. Dividing by the full-disc total makes
        /// the mirrored kernel sum to 1, so the 3 / (pi r^2) factor cancels.
        /// </summary>
        private void GenerateKDEArray(float radius, float PixelSizeMetres,
            out float[,] KDEArray, out bool[,] KDEPresent)
        {
            //Computes the kernel density matrix

            int index;
            int j;
            int dimLength;
            int dimWidth;
            float xdist, ydist;
            float distance;
            float Kernel, hot_pot;
            bool continueLoop;

            xdist = -PixelSizeMetres;
            ydist = -PixelSizeMetres;
            distance = 0;
            hot_pot = 0;
            continueLoop = false;

            // Radius 250 and pixel 100 give dimLength 2, which is a 3 by 3 quadrant. A radius
            // under one pixel gives a single cell that normalises to 1. A radius of 0 leaves no
            // cell present, so no weight is spread.
            dimLength = (int)(radius / PixelSizeMetres);
            dimWidth = dimLength;

            KDEArray = new float[dimLength + 1, dimWidth + 1];
            KDEPresent = new bool[dimLength + 1, dimWidth + 1];
            Kernel = (float)(3 / (System.Math.PI * radius * radius));

            xdist = -PixelSizeMetres;
            for (index = 0; index < (dimLength + 1); index++)
            {
                xdist = xdist + PixelSizeMetres;
                ydist = -PixelSizeMetres;
                continueLoop = true;

                // Distance grows with j along a row, so the first cell at or beyond the radius
                // ends that row. The cells after it stay absent and zero.
                for (j = 0; (j < (dimWidth + 1) && continueLoop); j++)
                {
                    ydist = ydist + PixelSizeMetres;
                    distance = Distance2D(xdist, ydist);

                    // For radius 250 and pixel 100, cell (1,1) lies 141.4 away, so it gets (1 -
                    // 0.32)^2 = 0.4624 times the constant. Cell (2,2), at 282.8, is outside the
                    // radius.
                    if (distance < radius)
                    {
                        //plug distance into kernel function (PlanarQuartic)
                        KDEArray[index, j] = Kernel * (float)System.Math.Pow((1 - System.Math.Pow((distance / radius), 2)), 2);
                        KDEPresent[index, j] = true;
                        hot_pot = hot_pot + KDEArray[index, j];
                    }
                    else
                    {
                        continueLoop = false;
                    }

                }
            }

            // temp sums the j = 0 column, the cells along one axis including the centre, for the
            // total below.
            float temp = 0;
            for (index = 0; index < (dimLength + 1); index++)
            {
                temp = temp + KDEArray[index, 0];
            }

            // The kernel array holds only one quadrant, axes included. This total is four times
            // the quadrant sum minus four times the j = 0 column, plus the centre cell once. Every
            // present cell is then divided by this total.
            hot_pot = (hot_pot * 4) - (temp * 4) + KDEArray[0, 0];

            // In the 3 by 3 example, the quadrant sum is 3.2128, the j = 0 column 1.8352 and the
            // centre 1, all in units of the constant. The total is therefore 6.5104, and the
            // centre cell ends near 0.1536.
            for (index = 0; index < (dimLength + 1); index++)
            {
                for (j = 0; j < (dimWidth + 1); j++)
                {
                    if (KDEPresent[index, j] == true)
                    {
                        KDEArray[index, j] = KDEArray[index, j] / hot_pot;
                    }
                }
            }

            return;
        }

        /// <summary>
        /// Creates a single-band float GRID, with a unique name built from BaseFileName, in
        /// outWorkspace. It covers AOIEnvelopeInOutputSR at width by height cells, and all values
        /// are written through one pixel block the size of the raster. Each dictionary cell spreads
        /// its weight through the kernel mirrored into four quadrants, and contributions that fall
        /// off the raster are dropped. When MaskOuterWorld is true, cells outside the polygon parts
        /// of geometryAOI are set to the band's NoData value. RasterIsPermanent is set to true on
        /// every call.
        /// </summary>
        private IRasterDataset CreateKDERasterDataset(ref IWorkspace outWorkspace, string WorkspacePath, 
            string BaseFileName,//example "KD"
            IEnvelope AOIEnvelopeInOutputSR,//boundary
            int width,//spatial extent cells
            int height,
            double cellSizeX,//cell size
            double cellSizeY,
            ISpatialReference spatialReference,//output sr
            ref float[,] KDEArray,//KDE array (can be circle of values if point in space)
            ref bool[,] KDEPresent,//cells of the KDE array holding a value
            ref Dictionary<long, float> XYVDict,//master list of X,Y,and Weight
            ref IGeometry geometryAOI,//area of interest footprint
            ref bool MaskOuterWorld,//displays whole extent unless masked prior to call
            ref bool RasterIsPermanent)//permanent or not dictates what it does
        {
            IRasterWorkspace2 outRasterWorkspace;       // workspace to write the new raster dataset to
            IWorkspace spatialWorkspace;				// outRasterWorkspace as a workspace (for file handling)

            int numberOfBands = 1;					// i.e. number of channels
            int i, j;							    // loop control                           
            int xCellsKernel;		                // next edge crossing on a scanline
            int x0, y0;
            int xCell, yCell;						// offset from (0,0), actual individual cell locs
            int LengthKDEx;
            int LengthKDEy;		                    // length of KDE array of the x and y

            float newval;
            float temp;							    // calc variable with weighting and kernel value
            float oldval;

            IPoint origin = null;				    // lower left corner of the new dataset

            IPointCollection AOIPointCollection = null;  // Collection of points generating the AOI
            IRasterDataset outRasterDataset;		// the new raster dataset
            IRasterBandCollection outRasterBandCol; // all the bands in the new dataset
            IRasterBand outBand;					// each raster band
            IRasterProps outRasterProps;			// raster properties, used to set noDataValue

            IRaster raster;						    // raster to write the tile into
            IPnt tileSize;							// size in pixels of raster block to add (tile)
            IPixelBlock3 pixelBlock;				// raster block to add (a tile of pixels)

            IGeometry currentGeometry = null;	    // current individual parts of the polygos (such as areas inside it and donuts)
            IGeometryCollection geometryCollection;	// parts of the area of interest
            IPoint polyPoint = null;			    // current point being checked in currentGeometry

            IRasterEdit rasterEdit;					// Enables writes to raster from   http://www.esri.com/software/arcgis/extensions/spatialanalyst/sdk/raster_objects/raster_sdk_read.html#Read

            // find the number of colums and rows in the KDE array
            LengthKDEx = KDEArray.GetLength(0);
            LengthKDEy = KDEArray.GetLength(1);

            // create a point object to define the origin of the raster dataset, and set it to the lower left hand corner
            origin = new PointClass();
            // The origin is the lower-left corner, while rows in the pixel array count down from
            // the top. This matches ConvertXYToCellLocations, which measures rows from the top
            // edge.
            origin.X = AOIEnvelopeInOutputSR.XMin;
            origin.Y = AOIEnvelopeInOutputSR.YMin;

            //cast the workspace to raster workspace
            outRasterWorkspace = (IRasterWorkspace2)outWorkspace;
            if (spatialReference == null)
            {
                spatialReference = new UnknownCoordinateSystemClass();
            }

            //Get the unique name  for the file to use in the file system
            spatialWorkspace = (IWorkspace)outRasterWorkspace;
            // Names run KD_000001, KD_000002 and so on until one is free on disk.
            string rasterpath = MakeUniqueRasterName(spatialWorkspace, BaseFileName);
            RasterIsPermanent = true;
            outRasterDataset = outRasterWorkspace.CreateRasterDataset(rasterpath, "GRID", origin, width,
                    height, cellSizeX, cellSizeY, numberOfBands, rstPixelType.PT_FLOAT,
                    spatialReference, RasterIsPermanent);

            // set spatial reference explicitly since the workspace does not define a default
            // spatial reference
            IGeoDatasetSchemaEdit2 model = (IGeoDatasetSchemaEdit2)outRasterDataset;
            // The spatial reference is applied again after creation whenever the dataset allows it
            // to be altered.
            if (model.CanAlterSpatialReference)
            {
                model.AlterSpatialReference(spatialReference);
            }

            //get access to the first band in the new raster dataset
            outRasterBandCol = (IRasterBandCollection)outRasterDataset;
            outBand = outRasterBandCol.Item(0);

            //get the no-data value of the new raster dataset
            outRasterProps = (IRasterProps)outBand;
            float outRasterPropsNoData = 0f;
            object noData = outRasterProps.NoDataValue;
            // A NoData value that is not a float falls back to 0, so masked cells then read as 0.
            if (noData is float)
            {
                outRasterPropsNoData = (float)noData;
            }
            else
            {
                outRasterPropsNoData = 0;
            }

            // create a raster block to write the calculated hot spots
            raster = outRasterDataset.CreateDefaultRaster();
            tileSize = new PntClass();
            // One tile covers the whole raster, so pixel-array indices equal raster column and
            // row, and the block is written once at (0, 0). The whole grid must fit in memory, and
            // a failure to get the pixel array is reported as NoMemory.
            tileSize.SetCoords(width, height);                                         //make tile size the size of the raster

            pixelBlock = raster.CreatePixelBlock(tileSize) as IPixelBlock3;
            int xTileSize = pixelBlock.Width;
            int yTileSize = pixelBlock.Height;

            // set the values in the raster block
            Array arry;
            try
            {
                arry = (Array)pixelBlock.get_PixelData(0);
            }
            catch
            {
                throw new CAToolsException((string)_resourceManager.GetResource(c_resources, "NoMemory"));
            }

            // Each entry's weight is multiplied into the kernel and added to nearby cells: the
            // centre once, the j = 0 cells at x plus and minus i, the i = 0 cells at y plus and
            // minus j, and the other cells in all four diagonal directions. Each quadrant cell
            // therefore lands as many times as GenerateKDEArray's total counts it.
            foreach (KeyValuePair<long, float> kvp in XYVDict)
            {
                // convert key into equivalent cell numbers (offset by 0 due to pixel block is same size as raster block)
                xCell = (int)(kvp.Key / 10000000);
                yCell = (int)(kvp.Key - (long)xCell * 10000000);
                xCell = xCell - 0;//xTileMin
                yCell = yCell - 0;//yTileMin

                temp = kvp.Value;

                // put the central cell value of this kernel into tile/PixelBlock
                // iff the kernel pixel is actually present
                if (KDEPresent[0, 0] == true)
                {
                    x0 = xCell;
                    y0 = yCell;
                    oldval = KDEArray[0, 0] * temp;

                    // Contributions outside the raster are dropped, so a kernel near the edge
                    // loses part of its weight.
                    if ((x0 >= 0) & (x0 < (xTileSize)) &
                        (y0 >= 0) & (y0 < (yTileSize)))
                    {
                        newval = (float)arry.GetValue(x0, y0);

                        newval = newval + oldval;
                        arry.SetValue(newval, x0, y0);
                    }
                }

                // go round the sides (where y=0, various x)
                j = 0;
                for (i = 1; i < LengthKDEx; i++)
                {
                    if (KDEPresent[i, j] == true)
                    {
                        oldval = KDEArray[i, j] * temp;

                        x0 = xCell + i;
                        y0 = yCell + j;
                        if ((x0 >= 0) & (x0 < (xTileSize)) &
                            (y0 >= 0) & (y0 < (yTileSize)))
                        {
                            newval = (float)arry.GetValue(x0, y0);

                            newval = newval + oldval;
                            arry.SetValue(newval, x0, y0);
                        }
                        x0 = xCell - i;
                        y0 = yCell + j;
                        if ((x0 >= 0) & (x0 < (xTileSize)) &
                            (y0 >= 0) & (y0 < (yTileSize)))
                        {
                            newval = (float)arry.GetValue(x0, y0);

                            newval = newval + oldval;
                            arry.SetValue(newval, x0, y0);
                        }
                    }
                }

                // go round the sides (where x=0, various y)
                i = 0;
                for (j = 1; j < LengthKDEy; j++)
                {
                    if (KDEPresent[i, j] == true)
                    {
                        oldval = KDEArray[i, j] * temp;

                        x0 = xCell + i;
                        y0 = yCell + j;
                        if ((x0 >= 0) & (x0 < (xTileSize)) &
                            (y0 >= 0) & (y0 < (yTileSize)))
                        {
                            newval = (float)arry.GetValue(x0, y0);

                            newval = newval + oldval;
                            arry.SetValue(newval, x0, y0);
                        }
                        x0 = xCell + i;
                        y0 = yCell - j;
                        if ((x0 >= 0) & (x0 < (xTileSize)) &
                            (y0 >= 0) & (y0 < (yTileSize)))
                        {
                            newval = (float)arry.GetValue(x0, y0);

                            newval = newval + oldval;
                            arry.SetValue(newval, x0, y0);
                        }
                    }
                }

                // fill in the remainder
                for (i = 1; i < LengthKDEx; i++)
                {
                    for (j = 1; j < LengthKDEy; j++)
                    {
                        if (KDEPresent[i, j] == true)
                        {
                            oldval = KDEArray[i, j] * temp;

                            x0 = xCell + i;
                            y0 = yCell + j;
                            if ((x0 >= 0) & (x0 < (xTileSize)) &
                                (y0 >= 0) & (y0 < (yTileSize)))
                            {
                                newval = (float)arry.GetValue(x0, y0);

                                newval = newval + oldval;
                                arry.SetValue(newval, x0, y0);
                            }
                            x0 = xCell - i;
                            y0 = yCell + j;
                            if ((x0 >= 0) & (x0 < (xTileSize)) &
                                (y0 >= 0) & (y0 < (yTileSize)))
                            {
                                newval = (float)arry.GetValue(x0, y0);

                                newval = newval + oldval;
                                arry.SetValue(newval, x0, y0);
                            }
                            x0 = xCell - i;
                            y0 = yCell - j;
                            if ((x0 >= 0) & (x0 < (xTileSize)) &
                                (y0 >= 0) & (y0 < (yTileSize)))
                            {
                                newval = (float)arry.GetValue(x0, y0);

                                newval = newval + oldval;
                                arry.SetValue(newval, x0, y0);
                            }
                            x0 = xCell + i;
                            y0 = yCell - j;
                            if ((x0 >= 0) & (x0 < (xTileSize)) &
                                (y0 >= 0) & (y0 < (yTileSize)))
                            {
                                newval = (float)arry.GetValue(x0, y0);

                                newval = newval + oldval;
                                arry.SetValue(newval, x0, y0);
                            }
                        }
                    }
                }
            }

            //mask dataset by the polygon if required
            if (MaskOuterWorld)
            {
                int intCurrentRing;			// index of current ring
                int intCurrentPoint;		// index of current point
                int intTotalParts;			// total count of individual polygons
                int intMaxPoints;			// maximum number of points in a polygon
                int intPointCount;			// number of points in polygon
                int intActives;				// number of live edges in table
                int intGlobals;				// global count of edges
                int intAllEdges;			// all edges in all polygons
                int intYmin;				// shared variable for legacy code
                int intYmax;				// ^^
                double geomXMin;			// XMin of AOI
                double geomYMax;			// YMax ^^
                bool evenNumberNodes = true;// whether there are an even number of nodes in the shape
                int x1;						// number of columns in Out Raster Dataset
                int y1;						// number of rows in ORD
                int xPos1;					// cur loc iter in pixels when drawing
                IntegerPoint[] points;		// bunch of points in the polygon
                Edge[] allEdges;			// array of edges (line)
                Edge[] globalEdges;			// global count of edges
                Edge[] activeEdges;			// Curr Edges being processed

                //prepare the arrays
                intCurrentRing = 0;
                intCurrentPoint = 0;
                intTotalParts = 0;
                intMaxPoints = 0;
                intPointCount = 0;
                intActives = 0;
                intGlobals = 0;
                intAllEdges = 0;

                //size of the tile
                x1 = xTileSize;
                y1 = yTileSize;

                geometryCollection = (IGeometryCollection)geometryAOI;
                // Each part is one ring of the area's geometry collection. The edge arrays are
                // sized to the total, over all parts, of point count minus one.
                intTotalParts = geometryCollection.GeometryCount;

                //get polygon points to draw
                for (intCurrentRing = 0; intCurrentRing < intTotalParts; intCurrentRing++)
                {
                    //get point count and find maximun number of points in the polygon
                    currentGeometry = geometryCollection.get_Geometry(intCurrentRing);
                    AOIPointCollection = (IPointCollection)currentGeometry;
                    intPointCount = AOIPointCollection.PointCount;
                    intActives = intActives + intPointCount - 1;				 //ignore the last point in polygon because it is a duplicate of 1st
                    if (intPointCount > intMaxPoints)
                    {
                        intMaxPoints = intPointCount;
                    }
                }
                //Array of points
                points = new IntegerPoint[intMaxPoints];
                activeEdges = new Edge[intActives];
                globalEdges = new Edge[intActives];
                allEdges = new Edge[intActives];
                // Entries that InitialiseGlobalEdges does not overwrite keep this flag. The add
                // steps take only entries flagged false, so these unused slots are never
                // activated.
                for (intCurrentRing = 0; intCurrentRing < intActives; intCurrentRing++)
                {
                    //	set each array one infitite slope to tell it not to use it
                    activeEdges[intCurrentRing].InfiniteSlope = true;
                }

                //convert points in polygon to integers
                currentGeometry = null;
                for (intCurrentRing = 0; intCurrentRing < intTotalParts; intCurrentRing++)
                {
                    //get points in polygon
                    currentGeometry = geometryCollection.get_Geometry(intCurrentRing);
                    AOIPointCollection = (IPointCollection)currentGeometry;
                    intPointCount = AOIPointCollection.PointCount;

                    //cell locations are taken from the top left corner of the AOI envelope
                    geomXMin = AOIEnvelopeInOutputSR.XMin;
                    geomYMax = AOIEnvelopeInOutputSR.YMax;

                    for (intCurrentPoint = 0; intCurrentPoint < intPointCount; intCurrentPoint++)
                    {
                        polyPoint = AOIPointCollection.get_Point(intCurrentPoint);
                        ConvertXYToCellLocations(geomXMin, geomYMax, cellSizeX, cellSizeY, polyPoint.X, polyPoint.Y,
                            out points[intCurrentPoint].x, out points[intCurrentPoint].y);
                    }
                    //find the number of sides, assign them in fixed order
                    InitialiseAllEdges(ref intPointCount, ref points,           //ref curr point count, points, edges counter
                        ref intAllEdges, ref allEdges);                         //		ref all edges counter, allEdges
                }

                // Here activeEdges receives the non-horizontal edges and serves as the sorted edge
                // table, while globalEdges becomes the live edge list filled below. intGlobals is
                // the table's used length.
                InitialiseGlobalEdges(ref intGlobals, ref allEdges, ref activeEdges);
                SortGlobalEdges(ref activeEdges, 0, intGlobals - 1);
                //find the minimum and maximum y Values within 
                intCurrentPoint = activeEdges[0].Ymin;
                intYmin = activeEdges[0].Ymin;

                for (intCurrentRing = 1; intCurrentRing < intGlobals; intCurrentRing++)
                {
                    if (activeEdges[intCurrentRing].Ymin < intCurrentPoint)
                    {
                        intCurrentPoint = activeEdges[intCurrentRing].Ymin;
                    }
                    if (activeEdges[intCurrentRing].Ymax > intYmin)
                    {
                        intYmin = activeEdges[intCurrentRing].Ymax;
                    }
                }

                //put globals way down the bottom of the active edges
                intYmax = activeEdges[0].Ymin;
                intMaxPoints = intYmax;
                intActives = 0;

                // Edges whose Ymin is at or before the first row are moved into globalEdges. Their
                // table entries are flagged so they are not taken again.
                InitialiseActiveEdges(intMaxPoints, ref activeEdges, ref globalEdges, ref intActives);	//scanline to start at, globals, actives, counter

                //framework for the algorithm
                xCell = 0;
                xCellsKernel = 0;
                evenNumberNodes = true;

                // On a row 10 cells wide with crossings at 3 and 8, cells 0 to 2 become NoData,
                // cells 3 to 7 keep their value and cells 8 to 9 become NoData. evenNumberNodes
                // flips at each crossing to track inside and outside.
                for (intCurrentPoint = intYmax; intCurrentPoint < intYmin; intCurrentPoint++)
                {
                    yCell = intCurrentPoint; //for each line in the raster to output
                    xCell = 0;

                    for (intCurrentRing = 0; intCurrentRing < intActives; intCurrentRing++) //for each marker in the global edges
                    {
                        xCellsKernel = (int)System.Math.Round(globalEdges[intCurrentRing].Xval, 0);
                        if (evenNumberNodes == true)
                        {
                            for (xPos1 = xCell; xPos1 < xCellsKernel; xPos1++)  //step from last marker to this marker
                            {
                                if ((xPos1 >= 0) & (xPos1 < (x1)) &
                                (yCell >= 0) & (yCell < (y1)))
                                {
                                    arry.SetValue(outRasterPropsNoData, xPos1, yCell);
                                }
                            }
                            evenNumberNodes = false;
                        }
                        else
                        {
                            evenNumberNodes = true;
                        }
                        xCell = xCellsKernel;
                    }

                    // Cells to the right of the last crossing are outside when the crossings
                    // paired up.
                    if (evenNumberNodes == true)
                    {
                        xCellsKernel = x1;
                        for (xPos1 = xCell; xPos1 < xCellsKernel; xPos1++)
                        {
                            if ((xPos1 >= 0) & (xPos1 < (x1)) &
                                (yCell >= 0) & (yCell < (y1)))
                            {
                                arry.SetValue(outRasterPropsNoData, xPos1, yCell);
                            }
                        }
                    }

                    // Retires, advances, adds and re-sorts the live edges for the next row before
                    // it is scanned.
                    UpdateActiveEdges(intCurrentPoint + 1, ref activeEdges, ref globalEdges, ref intActives);
                    //move active edges along raster by their slopes
                }
                // Rows before the first edge row and past the last one lie outside every polygon
                // part, so they are set to NoData.
                for (yCell = 0; yCell < intYmax; yCell++)
                {
                    // Rows past the raster's height are skipped by the inner loop condition.
                    for (xPos1 = 0; xPos1 < x1 & yCell < y1; xPos1++)
                    {
                        arry.SetValue(outRasterPropsNoData, xPos1, yCell);
                    }
                }
                for (yCell = intYmin; yCell < y1; yCell++)        //any cells left over have no KD value
                {
                    for (xPos1 = 0; xPos1 < x1; xPos1++)
                    {
                        if ((xPos1 >= 0) & (xPos1 < (x1)) &
                                (yCell >= 0) & (yCell < (y1)))
                        {
                            arry.SetValue(outRasterPropsNoData, xPos1, yCell);
                        }
                    }
                }
            }

            // The edited array must be put back into the pixel block before the write.
            pixelBlock.set_PixelData(0, arry);


            //write the tile out
            IPnt pixBlockLoc = new PntClass();
            pixBlockLoc.SetCoords(0, 0);
            rasterEdit = (IRasterEdit)raster;
            rasterEdit.Refresh();
            rasterEdit.Write(pixBlockLoc, (IPixelBlock)pixelBlock);

            return outRasterDataset;
        }

        /// <summary>
        /// Euclidean length of the offset, computed in double and narrowed to float.
        /// </summary>
        private float Distance2D(float xDistance, float yDistance)
        {
            return (float)System.Math.Sqrt(System.Math.Pow((double)xDistance, 2) + System.Math.Pow((double)yDistance, 2));
        }

        /// <summary>
        /// Counts upward from 1, formatting the base name plus a six-digit number with spaces
        /// turned into underscores. It stops at the first name with no file or folder of that name
        /// in the workspace folder, so KD_ gives KD_000001 first.
        /// </summary>
        private string MakeUniqueRasterName(IWorkspace workspace, string BaseName)
        {
            //make a unique raster name in raster available for storing temporary files in gridlayer object

            string UniqueRasterName;
            int rasterNumber = 0;
            string temp1;
            do
            {
                UniqueRasterName = string.Format("{0}{1:D6}", BaseName, ++rasterNumber);
                UniqueRasterName = UniqueRasterName.Replace(' ', '_');
                temp1 = Path.Combine(workspace.PathName, UniqueRasterName);
            } while ((System.IO.File.Exists(temp1)) || (System.IO.Directory.Exists(temp1)));

            return UniqueRasterName;
        }


        #region Active Edge SubFunctions

        /// <summary>
        /// Moves every table entry still flagged false with Ymin &lt;= n_Scanline into ActiveEdges,
        /// starting at index 0. The flag's meaning differs between the lists: in the table, true
        /// means already taken or never usable; in the live list, true means live. Callers here
        /// pass the sorted edge table as GlobalEdges.
        /// </summary>
        private void InitialiseActiveEdges(int n_Scanline, ref Edge[] GlobalEdges,
            ref Edge[] ActiveEdges, ref int n_ActiveEdges)
        {
            //Check each global edge and gets it when it's ymin is higher than the scanline
            //(it's a list where the nodes are higher than the scanline accumulated so far

            int n_GlobalEdges;

            n_GlobalEdges = GlobalEdges.GetUpperBound(0) + 1;
            n_ActiveEdges = 0;
            for (int i = 0; i < n_GlobalEdges; i++)
            {
                //if global edge has not been used yet (infinite slope =false and ymin is not above the current node height
                if ((GlobalEdges[i].Ymin <= n_Scanline) & (GlobalEdges[i].InfiniteSlope == false))
                {
                    ActiveEdges[n_ActiveEdges] = GlobalEdges[i];            //+1 the active edges to make it a list of used globals
                    ActiveEdges[n_ActiveEdges].InfiniteSlope = true;        //so that this global won't get used again
                    GlobalEdges[i].InfiniteSlope = true;
                    n_ActiveEdges++;
                }
            }
        }

        /// <summary>
        /// Readies the list for scanline n_Scanline: an edge covers rows Ymin to Ymax - 1, so it retires
        /// edges whose Ymax is this row, advances the others by their slope, adds the edges starting on
        /// this row, and re-sorts the list by x.
        /// </summary>
        private void UpdateActiveEdges(int n_Scanline, ref Edge[] GlobalEdges,
                      ref Edge[] ActiveEdges, ref int n_ActiveEdges)
        {
            int n_Inactives;

            n_Inactives = 0;

            //Check if any of the edges have finished
            //If so remove them from the active edge list
            for (int i = 0; i < n_ActiveEdges; i++)
            {
                // An edge covers rows Ymin to Ymax - 1, so it is flagged finished on the row equal
                // to its Ymax and is not advanced.
                if (ActiveEdges[i].Ymax == n_Scanline)
                {
                    ActiveEdges[i].InfiniteSlope = false;
                    n_Inactives++;
                }
                else
                {
                    // Xval moves by Slope, the change in column per row. An edge from (2,1) to
                    // (6,5) therefore crosses at 2, 3, 4 and 5 on rows 1 to 4.
                    ActiveEdges[i].Xval = ActiveEdges[i].Xval + ActiveEdges[i].Slope;
                }
            }
            //If an edge has finished then sort the edges before any new ones are added
            if (n_Inactives > 0)
            {
                RemoveActiveEdges(ref n_ActiveEdges, ref ActiveEdges);
            }

            //See if any new edges are required
            AddActiveEdges(n_Scanline, ref GlobalEdges, ref ActiveEdges, ref n_ActiveEdges);

            //sort the active edges on Xval
            SortActiveEdges(ref ActiveEdges, 0, n_ActiveEdges - 1);
        }

        /// <summary>
        /// Compacts live entries to the front of the list. Here n_Inactives counts the entries
        /// still flagged true, which are the live ones. Each finished entry within the first that
        /// many slots is swapped with a live one found further back, and the count becomes the new
        /// length. With no live entries, the length becomes 0.
        /// </summary>
        private void RemoveActiveEdges(ref int n_ActiveEdges, ref Edge[] ActiveEdges)
        {
            int n_Inactives;
            Edge Temp;

            n_Inactives = 0;
            //Count the number of inactive edges in the active edge list
            for (int i = 0; i < n_ActiveEdges; i++)
            {
                if (ActiveEdges[i].InfiniteSlope)
                {
                    n_Inactives++;
                }
            }

            if (n_Inactives == 0)
            {
                n_ActiveEdges = n_Inactives;
                return;
            }

            for (int i = 0; i < n_Inactives; i++)
            {
                if (!ActiveEdges[i].InfiniteSlope)
                {
                    Temp = ActiveEdges[i];

                    //Find an active edge above n_inactives and swap them
                    for (int j = n_Inactives; j < n_ActiveEdges; j++)
                    {
                        if (ActiveEdges[j].InfiniteSlope)
                        {
                            ActiveEdges[i] = ActiveEdges[j];
                            ActiveEdges[j] = Temp;
                            break;
                        }
                    }
                }
            }
            n_ActiveEdges = n_Inactives;
        }

        /// <summary>
        /// Appends table entries still flagged false with Ymin &lt;= n_Scanline to the end of the
        /// live list and flags them in both places. The table is scanned from its start on every
        /// row.
        /// </summary>
        private void AddActiveEdges(int n_Scanline, ref Edge[] GlobalEdges,
                    ref Edge[] ActiveEdges, ref int n_ActiveEdges)
        {
            int n_GlobalEdges;

            n_GlobalEdges = GlobalEdges.GetUpperBound(0) + 1;
            for (int i = 0; i < n_GlobalEdges; i++)
            {
                if ((GlobalEdges[i].InfiniteSlope == false) && (GlobalEdges[i].Ymin <= n_Scanline))
                {
                    ActiveEdges[n_ActiveEdges] = GlobalEdges[i];
                    ActiveEdges[n_ActiveEdges].InfiniteSlope = true;
                    GlobalEdges[i].InfiniteSlope = true;
                    n_ActiveEdges = n_ActiveEdges + 1;
                }
            }
        }

        /// <summary>
        /// Quicksort of list[Min..Max] by Xval ascending, with a random pivot. The pivot is lifted
        /// out, leaving a hole at Min. The right scan moves the first entry below the pivot into
        /// the hole, and the left scan moves the next entry at or above the pivot into the new
        /// hole. When the scans meet, the pivot fills the last hole, and both sides are sorted
        /// recursively.
        /// </summary>
        private void SortActiveEdges(ref Edge[] list, int Min, int Max)
        {
            if (Min >= Max)
            {
                return;
            }
            int i, j, rand;
            Edge Pivot;
            Random a = new Random();
            double randNum = a.NextDouble();
            rand = (int)((Max - Min + 1) * randNum) + Min;		// calc random pivot pont value
            Pivot = list[rand];												//get value at the random pointer
            list[rand] = list[Min];											//put the value at the bottom of the global edges

            i = Min;
            j = Max;
            while (true)
            {
                while (CompareActiveEdges(ref list[j], ref Pivot))
                {
                    j--;
                    if (j <= i)
                    {
                        break;
                    }
                }

                if (j <= i)
                {
                    list[i] = Pivot;
                    break;
                }
                list[i] = list[j];

                //find a value smaller than the pivot
                i = i + 1;
                while (!CompareActiveEdges(ref list[i], ref Pivot))
                {
                    i++;
                    if (i >= j)
                    {
                        break;
                    }
                }

                //if last number is smaller than the pivot then the last number becomes the pivot
                if (i >= j)
                {
                    i = j;
                    list[j] = Pivot;
                    break;
                }

                //else the pivot value replaces the smallest number smaller than the pivot and we look for more
                else
                {
                    list[j] = list[i];
                }
            }
            SortActiveEdges(ref list, Min, i - 1);
            SortActiveEdges(ref list, i + 1, Max);
            return;
        }

        /// <summary>
        /// Returns true when v1's Xval is at least v2's, so entries equal to the pivot stay on the
        /// right during partitioning.
        /// </summary>
        private bool CompareActiveEdges(ref Edge v1, ref Edge v2)
        {
            if (v1.Xval >= v2.Xval)
            {
                return true;
            }

            return false;
        }
        #endregion

        #region Initialise Global Edges Subfunctions

        /// <summary>
        /// Appends one edge per consecutive vertex pair of a closed ring at AllEdges[n_AllEdges],
        /// continuing the count across parts. A ring with fewer than four points, a triangle plus
        /// its closing repeat, adds nothing. Each edge keeps the smaller row as Ymin with that
        /// vertex's x as Xval, the larger row as Ymax, and dx / dy as Slope.
        /// </summary>
        private void InitialiseAllEdges(ref int NumberOfPoints, ref IntegerPoint[] Points,
            ref int n_AllEdges, ref Edge[] AllEdges)
        {
            double dXDistance;
            double dYDistance;
            int index = 0;

            if (NumberOfPoints < 4)
            {
                return;
            }

            for (index = 0; index < NumberOfPoints - 1; index++)
            {
                //the nodes where the lines start or end  (ymin and ymax) run bottom to top
                if (Points[index].y < Points[index + 1].y)
                {
                    AllEdges[n_AllEdges].Ymin = Points[index].y;
                    AllEdges[n_AllEdges].Xval = Points[index].x;
                }
                else
                {
                    AllEdges[n_AllEdges].Ymin = Points[index + 1].y;
                    AllEdges[n_AllEdges].Xval = Points[index + 1].x;
                }
                if (Points[index].y > Points[index + 1].y)
                {
                    AllEdges[n_AllEdges].Ymax = Points[index].y;
                }
                else
                {
                    AllEdges[n_AllEdges].Ymax = Points[index + 1].y;
                }

                dXDistance = Points[index + 1].x - Points[index].x;
                dYDistance = Points[index + 1].y - Points[index].y;
                // Vertices are whole cells, so this catches edges whose two rows are equal. Such
                // an edge is flagged and left out of the edge table.
                if (System.Math.Abs(dYDistance) < .0001)
                {
                    AllEdges[n_AllEdges].Slope = 0;
                    AllEdges[n_AllEdges].InfiniteSlope = true;
                }
                else
                {
                    // From (2,1) to (6,5) the slope is 4 / 4 = 1 column per row. Walking from
                    // (6,5) to (2,1), both deltas are negative and give the same slope.
                    AllEdges[n_AllEdges].Slope = (dXDistance / dYDistance);
                    AllEdges[n_AllEdges].InfiniteSlope = false;
                }

                n_AllEdges = n_AllEdges + 1;
            }
        }

        /// <summary>
        /// Copies the entries not flagged InfiniteSlope, across the whole length of AllEdges, into
        /// the front of GlobalEdges, and returns their count in n_GlobalEdges.
        /// </summary>
        private void InitialiseGlobalEdges(ref int n_GlobalEdges, ref Edge[] AllEdges, ref Edge[] GlobalEdges)
        {
            //go through all edges and copy all not horizontal ones into the global edges
            int n_AllEdges = 0;
            n_GlobalEdges = 0;
            n_AllEdges = AllEdges.GetUpperBound(0) + 1;
            for (int i = 0; i < n_AllEdges; i++)
            {
                if (!AllEdges[i].InfiniteSlope)
                {
                    GlobalEdges[n_GlobalEdges] = AllEdges[i];
                    n_GlobalEdges++;
                }
            }
        }

        /// <summary>
        /// Uses the same random-pivot hole quicksort as SortActiveEdges, ordering by Ymin and then
        /// Xval, so the edge table's first entry starts on the smallest row.
        /// </summary>
        private void SortGlobalEdges(ref Edge[] list, int Min, int Max)
        {
            if (Min >= Max)
            {
                return;
            }
            int i, j, rand;
            Edge Pivot;
            Random a = new Random();
            double randNum = a.NextDouble();

            // calc random pivot pont value
            rand = (int)((Max - Min + 1) * randNum) + Min;
            // get the global edge at the random pointer
            //              then put the first value in the max pointer at the end of the list
            //          overwriting the place where the pivot was
            //  pretty quirky form of sorting but it does work effectively (same result as a for each top to bottom sort)
            Pivot = list[rand];
            list[rand] = list[Min];

            i = Min;
            j = Max;
            while (true)
            {

                while (CompareGlobalEdges(ref list[j], ref Pivot))
                {
                    j--;
                    if (j <= i)
                    {
                        break;
                    }
                }

                if (j <= i)
                {
                    list[i] = Pivot;
                    break;
                }

                list[i] = list[j];

                //find a value smaller than the pivot
                i = i + 1;
                while (!this.CompareGlobalEdges(ref list[i], ref Pivot))
                {
                    i++;
                    if (i >= j)
                    {
                        break;
                    }
                }

                //if last number is smaller than the pivot then the last number becomes the pivot
                if (i >= j)
                {
                    i = j;
                    list[j] = Pivot;
                    break;
                }

                //else the pivot value replaces the smallest number smaller than the pivot and we look for more
                else
                {
                    list[j] = list[i];
                }
            }

            //call sort on the rest of the points (recursive call)
            SortGlobalEdges(ref list, Min, i - 1);
            SortGlobalEdges(ref list, i + 1, Max);
            return;
        }

        /// <summary>
        /// Returns true when v1 sorts at or after v2: a larger Ymin, or the same Ymin with an Xval
        /// at least as large.
        /// </summary>
        private bool CompareGlobalEdges(ref Edge v1, ref Edge v2)
        {
            if (v1.Ymin >= v2.Ymin)
            {
                if (v1.Ymin == v2.Ymin)
                {
                    if (v1.Xval >= v2.Xval)
                        return true;
                    else
                        return false;
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Builds a classified colour ramp renderer over the raster with classCount classes sorted
        /// high to low. When break 1 comes out above zero, one class is added and that break is
        /// forced to 0. Every class but the last gets a ramp colour, and the last class and NoData
        /// get HSZeroColour. A single class shows a message box and returns null; other failures
        /// come back as CAToolsException with the original message.
        /// </summary>
        public static IRasterRenderer CreateClassifiedRenderer(IRaster raster, IColorRamp colourRamp, int classCount,
                                            bool inverted, string colourRampName, int HSZeroColour)
        {
            IRasterClassifyColorRampRenderer classRenderer = new RasterClassifyColorRampRendererClass();
            IRasterRenderer outRenderer = null;
            IRasterClassifyUIProperties classRenderProp = null;
            IRasterDisplayProps rasterDisplayProp = null;
            IFillSymbol fillSymbol = new SimpleFillSymbolClass();
            IEnumColors enumColours = null;
            IColor colour = null;
            bool ok = false;

            try
            {
                outRenderer = (IRasterRenderer)classRenderer;
                outRenderer.Raster = raster;

                classRenderProp = (IRasterClassifyUIProperties)classRenderer;
                classRenderProp.ColorRamp = colourRampName;
                classRenderProp.ShowClassGaps = false; 
                classRenderer.SortClassesAscending = false;
                classRenderer.ClassCount = classCount;
                outRenderer.Update();

                // have a class for the -999 and "no" of a zero height surface
                if (classRenderer.get_Break(1) > 0)
                {
                    classRenderer.ClassCount = classRenderer.ClassCount + 1;
                    outRenderer.Update();
                    classRenderer.set_Break(1, 0);
                }

                // 1 class then no raster to display
                if (classRenderer.ClassCount == 1)
                {
                    MessageBox.Show("No data to process.");
                    return null;
                }
                // create colour ramp
                colourRamp.Size = classRenderer.ClassCount - 1;
                colourRamp.CreateRamp(out ok);
                enumColours = colourRamp.Colors;

                // set the symbols with colours from the ramp
                enumColours.Reset();

                // put the colors into array for arraylist
                ArrayList colourArray = new ArrayList();
                colour = enumColours.Next();
                while (colour != null)
                {
                    colourArray.Add(colour);
                    colour = enumColours.Next();
                }
                
                for (int i = 0; i <= classRenderer.ClassCount - 2; i++)
                {
                    if (inverted == false)
                        fillSymbol.Color = (IColor)colourArray[classRenderer.ClassCount - 2 - i];
                    else
                        fillSymbol.Color = (IColor)colourArray[i];

                    classRenderer.set_Symbol(i, (ISymbol)fillSymbol);
                    classRenderer.set_Label(i, "");
                }

                // Only the end ramp classes get text: class 0 the HighLabel and the last ramp
                // class the LowLabel. The loop above blanked the rest.
                classRenderer.set_Label(0, (string)CAResourceManager.Instance.GetResource(c_resources,"HighLabel"));
                classRenderer.set_Label(classRenderer.ClassCount - 2, (string)CAResourceManager.Instance.GetResource(c_resources, "LowLabel"));

                // set colour for white space class
                Color HSUnderColour = Color.FromArgb(HSZeroColour);
                IRgbColor rgbColour = new RgbColorClass();
                rgbColour.Red = HSUnderColour.R;
                rgbColour.Blue = HSUnderColour.B;
                rgbColour.Green = HSUnderColour.G;
                rgbColour.Transparency = HSUnderColour.A;
                fillSymbol.Color = (IColor)rgbColour;
                classRenderer.set_Symbol(classRenderer.ClassCount - 1, (ISymbol)fillSymbol);
                classRenderer.set_Label(classRenderer.ClassCount - 1, (string)CAResourceManager.Instance.GetResource(c_resources, "NoneLabel"));

                rasterDisplayProp = (IRasterDisplayProps) classRenderer;
                rasterDisplayProp.NoDataColor = (IColor)rgbColour;

                outRenderer.Update();
                return outRenderer;
            }
            catch (CAToolsException rgdTE)
            {
                throw new CAToolsException(rgdTE.Message);
            }
            catch (Exception rgdEx)
            {
                throw new CAToolsException(rgdEx.Message);
            }
            finally
            {
                outRenderer = null;
                fillSymbol = null;
                classRenderer = null;
                enumColours = null;
                colour = null;
                classRenderProp = null;
            }
        }

        /// <summary>
        /// Builds a stretched colour ramp renderer; NoData cells are drawn in HSZeroColour, as the
        /// classified renderer draws them.
        /// </summary>
        public static IRasterRenderer CreateStretchedRenderer(IRaster raster, IColorRamp colourRamp, bool inverted,
                                            string colourRampName, int HSZeroColour)
        {
            IRasterStretchColorRampRenderer rasterColourRampRender = new RasterStretchColorRampRendererClass();
            IRasterRenderer rasterRenderer = null;
            IRasterStretch stretch = null;
            try
            {
                rasterRenderer = (IRasterRenderer)rasterColourRampRender;
                rasterRenderer.Raster = raster;
                rasterRenderer.Update();

                rasterColourRampRender.BandIndex = 0;
                rasterColourRampRender.ColorRamp = colourRamp;
                rasterColourRampRender.ColorScheme = colourRampName;
                rasterColourRampRender.LabelHigh = (string)CAResourceManager.Instance.GetResource(c_resources, "HighLabel");
                rasterColourRampRender.LabelLow = (string)CAResourceManager.Instance.GetResource(c_resources, "LowLabel");

                // Invert follows the inverted argument, and the stretch's Background display is
                // switched on.
                stretch = (IRasterStretch)rasterColourRampRender;
                stretch.Invert = inverted;
                stretch.Background = true;

                Color HSUnderColour = Color.FromArgb(HSZeroColour);
                IRgbColor rgbColour = new RgbColorClass();
                rgbColour.Red = HSUnderColour.R;
                rgbColour.Blue = HSUnderColour.B;
                rgbColour.Green = HSUnderColour.G;
                rgbColour.Transparency = HSUnderColour.A;
                ((IRasterDisplayProps)rasterColourRampRender).NoDataColor = (IColor)rgbColour;

                rasterRenderer.Update();
                return rasterRenderer;
            }
            catch (Exception rgdEx)
            {
                throw new CAToolsException(rgdEx.Message);
            }
            finally
            {
                rasterColourRampRender = null;
                rasterRenderer = null;
                stretch = null;
            }
        }

        #region Validation Functions
        /// <summary>
        /// Checks a proposed output name and returns false with a resource message when it fails. A
        /// name not ending in .tif, in any case, must contain no ampersand or space, must pass
        /// CAUtility.ValidatePunctuation and must have a file name of at most 13 characters, so
        /// hs_burglary_jan, at 15, fails with ValidGridName. For every name, the folder part must
        /// not contain .gdb or .mdb after its first character and, when present, must exist.
        /// </summary>
        public static bool ValidateOutRaster(string outputRasterName, out string exceptionMessage)
        {
            // check raster name for validity ... again parse into two strings

            string runtimeWorkspace1 = Path.GetDirectoryName(outputRasterName);

            if (Path.GetExtension(outputRasterName).ToUpper() != ".TIF")
            {
                if ((outputRasterName.IndexOfAny(new char[] { '&', ' ' }) != -1) ||
                        !CAUtility.ValidatePunctuation(outputRasterName, true))
                {
                    exceptionMessage = (string)CAResourceManager.Instance.GetResource(c_resources, "ValidGridPath");
                    return false;
                }

                // check to make sure raster name ok for file creation...
                string rasterName = Path.GetFileName(outputRasterName);
                if (rasterName.Length > 13)
                {
                    exceptionMessage = (string)CAResourceManager.Instance.GetResource(c_resources, "ValidGridName");
                    return false;
                }
            }

            if ((runtimeWorkspace1.IndexOf(".gdb") > 0) ||
                (runtimeWorkspace1.IndexOf(".mdb") > 0))
            {
                exceptionMessage = (string)CAResourceManager.Instance.GetResource(c_resources, "InvalidGridLocation");
                return false;
            }

            if (runtimeWorkspace1 != "" && !Directory.Exists(runtimeWorkspace1))
            {
                exceptionMessage = (string)CAResourceManager.Instance.GetResource(c_resources, "InvalidGridLocation");
                return false;
                // Directory does not exist.
            }

            exceptionMessage = null;
            return true;
        }

        #endregion

        /// <summary>
        /// A vertex position in raster cells: x is the column from the grid's left edge, and y is
        /// the row from its top edge.
        /// </summary>
        private struct IntegerPoint
        {
            public int x;
            public int y;
        }

        /// <summary>
        /// One polygon edge, in cell units, for the scanline mask.
        /// </summary>
        private struct Edge
        {
            //all of the global and active edges
            public int Ymin;
            /// <summary>
            /// The row where the edge is retired; it crosses rows Ymin to Ymax - 1.
            /// </summary>
            public int Ymax;
            /// <summary>
            /// The x crossing on the current row. It starts at the Ymin vertex's x and is advanced
            /// by Slope each row.
            /// </summary>
            public double Xval;
            /// <summary>
            /// Change in column per row, dx / dy; it is 0 for flagged horizontal edges.
            /// </summary>
            public double Slope;
            /// <summary>
            /// Marks horizontal edges when they are built. Afterwards it marks taken entries in the
            /// edge table and live entries in the live list.
            /// </summary>
            public bool InfiniteSlope;
        }
    }
}
