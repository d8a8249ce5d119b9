/*
 * Draws a point layer as location clusters in ArcGIS, counting how many features share each
 * location and drawing each location once with a symbol chosen by that count. Draw collects counts
 * into a hashtable keyed by "X|Y", sorts the entries by count, and then draws single symbols,
 * graduated symbols and count labels as the settings ask. The graduated sizes and their legend
 * classes both come from BuildBreaks, fed by a maximum value read from the dataset renderer values
 * string. CreateLegend builds the legend groups that ILegendInfo exposes. Save and Load persist
 * every setting in one fixed order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.ADF.CATIDs;
using ZALLETIA.CrimeAnalyst.Core;
using ESRI.ArcGIS.ADF;
namespace ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration.ClusterRenderer
{
    /// <summary>
    /// COM-visible feature renderer, registered under the ProgID that its ID property also returns.
    /// Its settings are plain fields set through the properties, persisted through IPersistVariant
    /// and read on each Draw and CreateLegend call.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None),
    ComVisible(true),
    Guid("B8D847CD-284B-41b4-837C-6757C711727C"),
    ProgId("CrimeAnalyst.PointClusterRenderer")
    ]
    public class CAPointClusterRenderer : ICAPointClusterRenderer, IFeatureRenderer, ILegendInfo, IPersistVariant
    {
        #region Private variables
        /// <summary>
        /// Shared resource lookup for message and legend text; c_resources names the resource group
        /// used for the legend labels.
        /// </summary>
        CAResourceManager _resourceManager = CAResourceManager.Instance;
        private const string c_resources = "ClusterRenderer";
        /// <summary>
        /// Tilde-separated value string handed to CADataUtility.GetValueFromRendererValues to get
        /// the largest cluster count for graduated breaks; the default holds seven zero fields.
        /// </summary>
        private string m_DatasetRendererValues = "0~0~0~0~0~0~0";
        /// <summary>
        /// Symbol for locations with more than one feature; the graduated path resizes this same
        /// object during drawing and restores the size afterwards.
        /// </summary>
        private ISymbol m_pMarkerSymbol;
        /// <summary>
        /// Symbol for locations that hold a single feature.
        /// </summary>
        private ISymbol m_pNonClusterSymbol;
        /// <summary>
        /// When false, locations with a count of 1 are not drawn and the legend has no non-cluster
        /// group.
        /// </summary>
        private bool m_bDisplayNonClusters = true;
        /// <summary>
        /// Single and graduated drawing are separate flags; Draw runs each block whose flag is set,
        /// so both can draw in one pass.
        /// </summary>
        private bool m_SymbolSingle = true;
        private bool m_SymbolGraduated;        
        private double m_SymbolSizeMin = 10;
        private double m_SymbolSizeMax = 50;
        private int m_NumberOfClasses = 5;
        private bool m_RoundLocationToNearest;
        /// <summary>
        /// Passed to CAUtility.RoundToNearest when location rounding is on, and used to read the
        /// renderer values.
        /// </summary>
        private int m_RoundingSignificantDigits;

        /// <summary>
        /// Turns on the count labels drawn after the symbols; the fields below set their font, size
        /// and colour.
        /// </summary>
        private bool m_DisplayLabels;
        private double m_TextSize = 10;
        private string m_TextFontName = string.Empty;
        private IRgbColor m_pRGBColor;
        private bool m_TextBold;
        private bool m_TextItalic;
        private bool m_TextUnderscore;
        /// <summary>
        /// When false, locations with a count of 1 get no label even if labels are on.
        /// </summary>
        private bool m_DisplayLabelsNonCluster;
        /// <summary>
        /// Only stored and returned by its property; drawing uses m_TextFontName and the other text
        /// fields instead, and it is not persisted.
        /// </summary>
        private System.Drawing.Font m_SystemFont;
        /// <summary>
        /// Legend built by CreateLegend and also persisted; null until built or after loading a
        /// null value.
        /// </summary>
        private ILegendGroups m_pLegendGroups;
        #endregion
        /// <summary>
        /// Builds default symbols and the initial legend so a new renderer can draw and report a
        /// legend before any property is set.
        /// </summary>
        public CAPointClusterRenderer()
        {
            InitialiseMembers();
        }

        /// <summary>
        /// Default symbols are both size 10 outlined squares: green for clusters and red for single
        /// features.
        /// </summary>
        private void InitialiseMembers()
        {
            ISimpleMarkerSymbol pMarkerSymbol = new SimpleMarkerSymbolClass();
            pMarkerSymbol.Size = 10;
            pMarkerSymbol.Outline = true;                 
            pMarkerSymbol.Style = esriSimpleMarkerStyle.esriSMSSquare;
            IRgbColor pColor = new RgbColorClass();
            pColor.Red = 0;
            pColor.Blue = 0;
            pColor.Green = 255;
            pMarkerSymbol.Color = pColor;
            this.m_pMarkerSymbol = pMarkerSymbol as ISymbol;

            ISimpleMarkerSymbol pNonClusterSymbol = new SimpleMarkerSymbolClass();
            pNonClusterSymbol.Size = 10;
            pNonClusterSymbol.Outline = true;
            pNonClusterSymbol.Style = esriSimpleMarkerStyle.esriSMSSquare;
            // The same colour object is given new components for the non-cluster symbol rather
            // than a second colour being created.
            pColor.Red = 255;
            pColor.Blue = 0;
            pColor.Green = 0;
            pNonClusterSymbol.Color = pColor;
            this.m_pNonClusterSymbol = pNonClusterSymbol as ISymbol;

            // The legend reflects the defaults set above; later property changes appear in the
            // legend only after CreateLegend is called again.
            CreateLegend();
        }

        /// <summary>
        /// Empty finalizer; it releases nothing.
        /// </summary>
        ~CAPointClusterRenderer()
        {
            
        }

        #region ILegendInfo members

        /// <summary>
        /// Values assigned here are ignored, so no feature is ever excluded from drawing.
        /// </summary>
        public ESRI.ArcGIS.Carto.IFeatureIDSet ExclusionSet
        {
            set
            {}
        }

        /// <summary>
        /// Allows this renderer only when the host application's extension with the given CLSID is
        /// loaded, enabled and has its tools enabled, and only for point feature classes.
        /// </summary>
        public bool CanRender(IFeatureClass featureClass, IDisplay Display)
        {
            CAExtension extension = null;
            ESRI.ArcGIS.Framework.IApplication app;
            bool pRun = false;
            try
            {

                // Gets the running ArcGIS application object through its AppRef ProgID so the
                // extension can be looked up.
                Type type = Type.GetTypeFromProgID("esriFramework.AppRef");
                object obj = Activator.CreateInstance(type);
                app = obj as ESRI.ArcGIS.Framework.IApplication;
                UID pUID = new UIDClass();

                pUID.Value = "{e40b6cd1-e7d0-442a-bb4c-d481914401c9}";
                // The cast to CAExtension throws if the found extension is of another type; that
                // exception goes to the general catch below.
                extension = (CAExtension)app.FindExtensionByCLSID(pUID);

                if (extension == null)//Is CAExtension loaded ? 
                {
                    pRun = false; //Return false if not...
                }
                else if (extension.State == esriExtensionState.esriESEnabled && extension.ToolsEnabled)
                {
                    pRun = true;
                }
                else
                {
                    pRun = false;
                }
            }
            catch (System.Runtime.InteropServices.InvalidComObjectException) { return false; }
            catch (Exception ex)
            {
                // Unhandled exception
                MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " "
                    + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString(),
                    _resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                // References are dropped here on every path, including the early return from the
                // COM exception handler.
                extension = null;
                app = null;
            }

            if (pRun)
            {
                // Even with the extension available, only point geometry can be rendered.
                return featureClass.ShapeType == esriGeometryType.esriGeometryPoint;
            }
            else
                return false;
        }

        /// <summary>
        /// Counts features per location, sorts the counts in ascending order and draws each
        /// location once. The ascending order matters because both symbol blocks rely on
        /// non-clusters (count 1) coming first and counts rising after that. For example, three
        /// features at (100, 200) and one at (300, 400) give entries "300|400"=1 and "100|200"=3,
        /// drawn in that order.
        /// </summary>
        public void Draw(ESRI.ArcGIS.Geodatabase.IFeatureCursor pFeatureCursor, ESRI.ArcGIS.esriSystem.esriDrawPhase drawPhase, ESRI.ArcGIS.Display.IDisplay pDisplay, ESRI.ArcGIS.esriSystem.ITrackCancel pTrackCancel)
        {
            int cnt = 0;
            double X = 0;
            double Y = 0;
            Hashtable locationHash;
            IPoint p;
            string key = string.Empty;
            ArrayList arrLocations = null;
            esriUnits mapUnits = esriUnits.esriUnknownUnits;

            #region Null Checks & checking draw phase

            if (pDisplay == null)
            {
                return;
            }

            // get_RenderPhase also accepts the annotation phase, but for any phase other than
            // geography this method passes a fixed HRESULT to Marshal and returns without drawing.
            if (drawPhase != esriDrawPhase.esriDPGeography)
            {
                Marshal.ThrowExceptionForHR(147500037);
                return;
            }
            #endregion
            
            // Rounding is switched off when the data frame is not in metres. This clears the
            // stored setting itself, so it stays off for later draws and is saved that way.
            mapUnits = CAUtility.GetDataframeMapUnits();
            
            //round to nearest option only surpported in metres
            if (mapUnits != esriUnits.esriMeters && m_RoundLocationToNearest) m_RoundLocationToNearest = false;

            // Keys are coordinate strings and values are boxed int counts; features at identical
            // coordinates, or at coordinates that round to the same value, share a key.
            locationHash = new Hashtable();
            try
            {
                IFeature pFeature = null;
                bool enumeratorMoveNext = true;

                #region Feature loop

                pFeature = pFeatureCursor.NextFeature();
                // The loop stops when the cursor runs out or the cancel tracker says stop; after a
                // cancel, drawing still goes on with the counts gathered so far.
                while ((pFeature != null) & (enumeratorMoveNext))
                {                    
                    cnt += 1;

                    p = pFeature.Shape as IPoint;
                    // Shapes are expected to be points (CanRender checks for point classes); empty
                    // points are skipped and not counted.
                    if (!p.IsEmpty)
                    {
                        
                        if (m_RoundLocationToNearest)
                        {
                            key = CAUtility.RoundToNearest(p.X, m_RoundingSignificantDigits) + "|" + CAUtility.RoundToNearest(p.Y, m_RoundingSignificantDigits);
                        }
                        else
                        {
                        // Unrounded keys use the default double-to-string form, so only exactly
                        // equal coordinates merge.
                        key = p.X + "|" + p.Y;
                        }

                        if (!locationHash.ContainsKey(key))
                        {
                            locationHash.Add(key, 1);
                        }
                        else
                        {
                            locationHash[key] = (int)locationHash[key] + 1;
                        }

 
                    }                    
                    pFeature = pFeatureCursor.NextFeature();

                    if (pTrackCancel != null)
                    {
                        enumeratorMoveNext = pTrackCancel.Continue();
                    }
                }
                #endregion

                #region Feature locations hash
                //make sure there are features
                if (locationHash.Count == 0)
                {
                    return;
                }

                //sort hashtable by values
                arrLocations = new ArrayList(locationHash);
                // The comparer orders entries by count, lowest first; with a single entry nothing
                // needs sorting.
                if (locationHash.Count > 1)
                {
                    arrLocations.Sort(new SortArrayListByValueClass());
                }

                #endregion

                #region Draw Cluster Symbols

                #region Single symbol

                // Starts with the non-cluster symbol and switches to the cluster marker at entries
                // whose count is above 1. Since counts ascend, every single-feature location is
                // drawn before any cluster.
                if (m_SymbolSingle)
                {
                    //set the base symbol
                    pDisplay.SetSymbol(m_pNonClusterSymbol);

                    //loop through all the points
                    bool isClusterDisplayed = false;
                    string sValue;
                    int iValue;
                    foreach (DictionaryEntry arrLocation in arrLocations)
                    {
                        sValue = arrLocation.Key.ToString();
                        iValue = Convert.ToInt32(arrLocation.Value.ToString());

                        // Count-1 locations are drawn only when non-clusters are shown; clusters
                        // are always drawn.
                        if (m_bDisplayNonClusters || iValue != 1)
                        {
                            if (!isClusterDisplayed && iValue > 1)
                            {
                                pDisplay.SetSymbol(m_pMarkerSymbol);
                            }

                            // Coordinates are recovered by splitting the hashtable key, so the key
                            // format above and this parse must stay in step.
                            string[] xy = sValue.Split('|');

                            X = Convert.ToDouble(xy[0]);
                            Y = Convert.ToDouble(xy[1]);
                            p = new PointClass();
                            p.PutCoords(X, Y);
                            pDisplay.DrawPoint(p);
                        }

                        if (pTrackCancel != null)
                        {
                            if (pTrackCancel.Continue() == false)
                            {
                                return;
                            }
                        }
                    }

                }
                #endregion

                #region Graduated symbol

                // Sizes clusters by class. Breaks come from the maximum count in
                // m_DatasetRendererValues, not from the counts gathered in this draw, and class i
                // gets size SymbolSizeMin + i × interval.
                if (m_SymbolGraduated)
                {
                    double symbolSizeInterval = 0;
                    int maxValue = 0;
                    int[] breaks = null;
                    string[] legendText = null;
                    double symbolSize = 0;
                    int clusterSize = 0;

                    //calculate max interval
                    double clusterIntervalMax = CalculateMaxInterval(m_DatasetRendererValues, m_RoundLocationToNearest, m_RoundingSignificantDigits, m_NumberOfClasses);

                    //get max cluster size
                    maxValue = GetMaxValue(m_DatasetRendererValues, m_RoundLocationToNearest, m_RoundingSignificantDigits);
                    
                    //build histogram breaks
                    BuildBreaks(m_NumberOfClasses, maxValue, ref breaks, ref legendText);

                    //build dictionary of breaks to size intervals
                    if (legendText.Length > 1)
                    {
                        // With n classes the sizes run from min to max in n-1 steps. Example: min
                        // 10, max 50 and 5 classes give 40 / 4 = 10, so sizes 10, 20, 30, 40, 50.
                        symbolSizeInterval = (m_SymbolSizeMax - m_SymbolSizeMin) / (legendText.Length - 1);
                    }
                    else
                    {
                        // With one class the divisor is 1, so the only class uses size min + 0 ×
                        // interval, which is the minimum.
                        symbolSizeInterval = (m_SymbolSizeMax - m_SymbolSizeMin) / (legendText.Length);
                    }

                    //set initial symbol size to smallest size, minus default mark symbol size
                    IMarkerSymbol pDefMS = this.m_pMarkerSymbol as IMarkerSymbol;
                    // pDefMS is the renderer's own marker symbol, not a copy, so its original size
                    // is kept here and restored both on cancel and after the loop.
                    double defMSSize = pDefMS.Size;                    
                    pDefMS.Size = m_SymbolSizeMin;
                    
                    //set the base symbol
                    pDisplay.SetSymbol(m_pNonClusterSymbol);

                    string sValue;
                    int iValue;
                    foreach (DictionaryEntry arrLocation in arrLocations)
                    {
                        sValue = arrLocation.Key.ToString();
                        iValue = Convert.ToInt32(arrLocation.Value.ToString());

                        string[] xy = sValue.Split('|');

                        X = Convert.ToDouble(xy[0]);
                        Y = Convert.ToDouble(xy[1]);
                        p = new PointClass();
                        p.PutCoords(X, Y);

                        if (m_bDisplayNonClusters || iValue != 1)
                        {
                            // Count-1 locations keep the non-cluster symbol set before the loop.
                            // Clusters change symbol only when their count passes the upper bound
                            // of the current class; because counts ascend, each class is looked up
                            // once.
                            if (iValue != 1)
                            {
                                //only draw clusters with a greater value than previously drawn
                                if (iValue > clusterSize)
                                {

                                    // Picks the first class whose upper break is at least the
                                    // count. Example: breaks 6, 10, 14, 18, 22 and a count of 8
                                    // choose i = 1, so size 20 with the numbers above. A count
                                    // above every break finds no class and keeps the previous
                                    // size.
                                    for (int i = 0; i < legendText.Length; i++)
                                    {
                                        if (breaks[i] >= iValue)
                                        {
                                            clusterSize = breaks[i];
                                            pDefMS.Size = m_SymbolSizeMin + (i * symbolSizeInterval);
                                            pDisplay.SetSymbol(m_pMarkerSymbol);
                                            break;
                                        }
                                    }

                                }
                            }

                            pDisplay.DrawPoint(p);
                        }

                        if (pTrackCancel != null)
                        {
                            if (pTrackCancel.Continue() == false)
                            {
                                // Restores the shared marker size before leaving early on cancel,
                                // so the legend and later draws see the original size.
                                pDefMS.Size = defMSSize;
                                return;
                            }
                        }
                    }

                    //reset tool marker symbol size
                    pDefMS.Size = defMSSize;


                }

                #endregion

                #endregion Draw Cluster Symbols

                #region Draw Labels
                //create cluster labels.
                if (m_DisplayLabels)
                {
                    // Labels are drawn after all symbols in a separate pass over the same sorted
                    // entries, with text built from the stored font name, size, style flags and
                    // colour.
                    ITextSymbol pTextSymbol = new TextSymbolClass();
                    stdole.IFontDisp textFont = (stdole.IFontDisp)new stdole.StdFontClass();                    
                    textFont.Name = m_TextFontName;
                    textFont.Size = (decimal)m_TextSize;

                    if (m_TextBold == true)
                    {
                        textFont.Bold = true;
                    }

                    if (m_TextItalic == true)
                    {
                        textFont.Italic = true;
                    }

                    if (m_TextUnderscore == true)
                    {
                        textFont.Underline = true;
                    }

                    pTextSymbol.Font = textFont;
                    pTextSymbol.Color = m_pRGBColor;

                    IBalloonCallout bC = new BalloonCalloutClass();
                    IPoint pPoint = new PointClass();
                    pPoint.PutCoords(X, Y);
                    bC.LeaderTolerance = 10;
                    bC.Style = esriBalloonCalloutStyle.esriBCSRoundedRectangle;

                    ISimpleFillSymbol fs = new SimpleFillSymbolClass();
                    fs.Style = esriSimpleFillStyle.esriSFSNull;

                    IRgbColor pFillColor = new RgbColorClass();
                    pFillColor.Red = 0;
                    pFillColor.Blue = 0;
                    pFillColor.Green = 255;

                    fs.Color = pFillColor;
                    bC.Symbol = fs;
                    pTextSymbol.HorizontalAlignment = esriTextHorizontalAlignment.esriTHACenter;
                    pTextSymbol.VerticalAlignment = esriTextVerticalAlignment.esriTVACenter;

                    pDisplay.SetSymbol(pTextSymbol as ISymbol);

                    bool displayLabel = true;

                    foreach (DictionaryEntry arrLocation in arrLocations)
                    {
                        string sValue = arrLocation.Key.ToString();
                        string sLabelText = arrLocation.Value.ToString();
                        displayLabel = true;

                        // The label text is the location's feature count, so "1" marks a
                        // single-feature location; those are skipped unless non-cluster labels are
                        // on.
                        if (!m_DisplayLabelsNonCluster && sLabelText == "1")
                        {
                            displayLabel = false;
                        }
                        else if (displayLabel == true)
                        {
                            string[] xy = sValue.Split('|');

                            X = Convert.ToDouble(xy[0]);
                            Y = Convert.ToDouble(xy[1]);
                            IPoint pLabelLocation = new PointClass();
                            pLabelLocation.PutCoords(X, Y);

                            // Each label is centred on its location because of the alignment set
                            // above.
                            pDisplay.DrawText(pLabelLocation, sLabelText);

                        }

                    }
                }

                #endregion
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reports that the renderer takes part in the geography and annotation phases; Draw only
        /// draws during geography.
        /// </summary>
        bool IFeatureRenderer.get_RenderPhase(ESRI.ArcGIS.esriSystem.esriDrawPhase DrawPhase)
        {
            return DrawPhase == esriDrawPhase.esriDPGeography | DrawPhase == esriDrawPhase.esriDPAnnotation;
        }

        /// <summary>
        /// No per-feature symbol is given, since symbols depend on how many features share a
        /// location rather than on one feature.
        /// </summary>
        ESRI.ArcGIS.Display.ISymbol IFeatureRenderer.get_SymbolByFeature(ESRI.ArcGIS.Geodatabase.IFeature Feature)
        {
            return null;
        }

        /// <summary>
        /// Adds no fields or conditions to the query used to fetch features for Draw.
        /// </summary>
        public void PrepareFilter(ESRI.ArcGIS.Geodatabase.IFeatureClass fc, ESRI.ArcGIS.Geodatabase.IQueryFilter queryFilter)
        { }

        /// <summary>
        /// Returns 0 before a legend exists, such as after Load reads a null legend.
        /// </summary>
        public int LegendGroupCount
        {
            get
            {
                if (this.m_pLegendGroups != null)
                {
                    return this.m_pLegendGroups.Count;
                }
                return 0;
            }
        }

        /// <summary>
        /// No single legend item is offered; legend content is given only through the legend
        /// groups.
        /// </summary>
        public ESRI.ArcGIS.Carto.ILegendItem LegendItem
        {
            get { return null; }
        }

        /// <summary>
        /// Always reports false, whatever m_SymbolGraduated holds, and ignores assignments.
        /// </summary>
        public bool SymbolsAreGraduated
        {
            get { return false; }
            set
            { }
        }

        /// <summary>
        /// Returns null when no legend exists; otherwise the index goes straight to the groups
        /// collection without a range check.
        /// </summary>
        ILegendGroup ILegendInfo.get_LegendGroup(int index)
        {
            if (this.m_pLegendGroups!= null )
            {
                return this.m_pLegendGroups.get_Element(index);
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the whole legend from the current settings, replacing any earlier groups: an
        /// optional non-cluster group, then one marker group. Property setters don't call this, so
        /// callers must call it after changing settings.
        /// </summary>
        public void CreateLegend()
        {
            ILegendGroup pColLegendGroup = null;
            ILegendClass pColLegendClass = null;

            ILegendGroup pMarkerLegendGroup = null;
            ILegendClass pMarkerLegendClass = null;

            // A fresh collection each time keeps repeated calls from stacking duplicate groups.
            this.m_pLegendGroups = new LegendGroupsClass();

            //if not displaying non cluster features, no need for a Non Cluster legend group
            if (m_bDisplayNonClusters)
            {
                pColLegendGroup = new LegendGroupClass();
                pColLegendGroup.Editable = false;
                pColLegendClass = new LegendClassClass();
                pColLegendClass.Label = _resourceManager.GetResource(c_resources, "NonClusterClassLabel");
                // Legend classes get clones of the symbols, so later changes to the legend symbols
                // leave the renderer's drawing symbols alone.
                IClone pNonClusterClone = (IClone)this.m_pNonClusterSymbol;
                ISymbol pNonClusterSymbol = (ISymbol)pNonClusterClone.Clone();
                IMarkerSymbol pNonClusterClone2 = (IMarkerSymbol)pNonClusterSymbol;
                pColLegendClass.Symbol = pNonClusterSymbol;
                pColLegendGroup.AddClass(pColLegendClass);
                this.m_pLegendGroups.Add(pColLegendGroup);
            }

            //Marker symbol, for symbols and clusters
            pMarkerLegendGroup = new LegendGroupClass();
            pMarkerLegendGroup.Editable = false;
            // Every marker class is cloned from the cluster marker, so all classes share its style
            // and colour and differ only in size.
            IClone pClone = (IClone)this.m_pMarkerSymbol;
            if (m_SymbolSingle)
            {
                pMarkerLegendGroup.Heading = "";
                pMarkerLegendClass = new LegendClassClass();
                pMarkerLegendClass.Label = _resourceManager.GetResource(c_resources, "SingleSymbolClassLabel");
                ISymbol pColMarkerSymbol = (ISymbol)pClone.Clone();
                IMarkerSymbol pColMarkerSymbol2 = (IMarkerSymbol)pColMarkerSymbol;
                pMarkerLegendClass.Symbol = pColMarkerSymbol;
                pMarkerLegendGroup.AddClass(pMarkerLegendClass);
            }
            else
            {
                // Any setting other than single symbol gets graduated classes here, built with the
                // same breaks and size formula Draw uses, so legend sizes match the drawn sizes.
                pMarkerLegendGroup.Heading = _resourceManager.GetResource(c_resources, "LegendGroup1Header");
                double symbolSizeInterval = 0;
                int maxValue = 0;
                string[] legendText = null;
                int[] breaks = null;
                double clusterIntervalMax = CalculateMaxInterval(m_DatasetRendererValues, m_RoundLocationToNearest, m_RoundingSignificantDigits, m_NumberOfClasses);
                maxValue = GetMaxValue(m_DatasetRendererValues, m_RoundLocationToNearest, m_RoundingSignificantDigits);


                //build histogram breaks
                BuildBreaks(m_NumberOfClasses, maxValue, ref breaks, ref legendText);

                //build dictionary of breaks to size intervals
                if (legendText.Length > 1)
                {
                    symbolSizeInterval = (m_SymbolSizeMax - m_SymbolSizeMin) / (legendText.Length - 1);
                }
                else
                {
                    symbolSizeInterval = (m_SymbolSizeMax - m_SymbolSizeMin) / (legendText.Length);
                }

                // One legend class per break. Example: max count 22 and 5 classes give labels "2 -
                // 6", "7 - 10", "11 - 14", "15 - 18", "19 - 22" with sizes 10 to 50 in steps of
                // 10.
                for (int i = 0; i < legendText.Length; i++)
                {
                    ISymbol pColMarkerSymbol = (ISymbol)pClone.Clone();
                    IMarkerSymbol pColMarkerSymbol2 = (IMarkerSymbol)pColMarkerSymbol;
                    pColMarkerSymbol2.Size = m_SymbolSizeMin + (symbolSizeInterval * i);
                    pMarkerLegendClass = new LegendClassClass();

                    pMarkerLegendClass.Label = legendText[i];
                    pMarkerLegendClass.Symbol = pColMarkerSymbol;
                    pMarkerLegendGroup.AddClass(pMarkerLegendClass);
                }
            }
            // The marker group is always added, and always last.
            this.m_pLegendGroups.Add(pMarkerLegendGroup);
        }

        /// <summary>
        /// method to calculate the interval of the graduated breaks
        /// </summary>
        /// <param name="rendererValues"></param>
        /// <param name="roundToNearest"></param>
        /// <param name="significantDigits"></param>
        /// <param name="numberOfClasses"></param>
        /// <returns></returns>
        private double CalculateMaxInterval(string rendererValues, bool roundToNearest, int significantDigits, int numberOfClasses)
        {
            // Returns the maximum count divided by the number of classes; for example a maximum of
            // 22 with 5 classes gives 4.4.
            double clusterIntervalMax;
            int maxValue = 0;

            // Reads the maximum with 1 as the second argument when rounding is off, and with the
            // rounding digit count when it is on; GetMaxValue reads it the same way.
            if (!roundToNearest)
            {
                maxValue = CADataUtility.GetValueFromRendererValues(rendererValues, 1);
            }
            else
            {            
                maxValue = CADataUtility.GetValueFromRendererValues(rendererValues, m_RoundingSignificantDigits);
            }

            clusterIntervalMax = (double)maxValue / (double)numberOfClasses;
            return clusterIntervalMax;
        }

        /// <summary>
        /// returns the max value from renderer values
        /// </summary>
        /// <param name="rendererValues"></param>
        /// <param name="roundToNearest"></param>
        /// <param name="significantDigits"></param>
        /// <returns></returns>
        private int GetMaxValue(string rendererValues, bool roundToNearest, int significantDigits)
        {
            // Reads the largest cluster count from the renderer values, using the same arguments
            // as CalculateMaxInterval.
            int maxValue = 0;
            
            if (!roundToNearest)
            {
                maxValue = CADataUtility.GetValueFromRendererValues(rendererValues, 1);
            }
            else
            {
                maxValue = CADataUtility.GetValueFromRendererValues(rendererValues, m_RoundingSignificantDigits);
            }
            return maxValue;
        }

        /// <summary>
        /// This method builds the breaks for the graduated symbols renderer/legend
        /// </summary>
        /// <param name="numberOfClasses"></param>
        /// <param name="maxValue"></param>
        /// <param name="breaks"></param>
        /// <param name="legendText"></param>
        private void BuildBreaks(int numberOfClasses, int maxValue, ref int[] breaks, ref string[] legendText)
        {
            // Splits counts from 2 up to maxValue into at most numberOfClasses classes of equal
            // integer width, and fills breaks (upper bounds) and legendText (range labels).
            // numberOfClasses must be at least 1; with 0 the first assignment indexes an empty
            // array and throws.
            double interval = 0;
            int index = 0;
            int prevBreak = 0;
            int newBreak = 0;

            int[] testBreaks = new int[numberOfClasses];
            // The width is rounded up, so the last break can go past maxValue. Example: maxValue
            // 20 with 5 classes gives 18 / 5 = 3.6, rounded to 4, so breaks 6, 10, 14, 18, 22.
            interval = ((double)maxValue - 2) / (double)numberOfClasses;
            interval = Math.Ceiling(interval);
            testBreaks[0] = Convert.ToInt32(interval + 2);
            for (int i = 1; i < numberOfClasses; i++)
            {
                testBreaks[i] = Convert.ToInt32(testBreaks[i -1] + interval);
            }

            // A rounded width is either 0 or at least 1. A width of at least 1 leaves all breaks
            // distinct and kept. A width of 0 (maxValue 2, or the default 0) makes every test
            // break 2, so they collapse into one break.
            breaks = new int[numberOfClasses];
            breaks[0] = testBreaks[0];
            index = 0;
            for (int i = 0; i < numberOfClasses; i++)
            {
                // Keeps a test break only when it differs from the last one kept; index ends as
                // the count of kept breaks minus one.
                if (breaks[index] != testBreaks[i])
                {
                    index++;
                    breaks[index] = testBreaks[i];
                }
            }

            // Only kept breaks get labels, so legendText.Length is the real class count; callers
            // loop over this length rather than numberOfClasses.
            legendText = new string[index + 1];
            prevBreak = 2;
            newBreak = 0;
            for (int i = 0; i < index + 1; i++)
            {
                newBreak = breaks[i];
                if (prevBreak == newBreak)
                {
                    legendText[i] = string.Format("{0}", prevBreak);
                }
                else
                {
                    legendText[i] = string.Format("{0} - {1}", prevBreak, newBreak);
                }
                // Each label starts one above the previous upper bound, and a class whose bounds
                // are equal shows a single number. Example: maxValue 3 with 5 classes gives breaks
                // 3, 4, 5, 6, 7 and labels "2 - 3", "4", "5", "6", "7".
                prevBreak = newBreak + 1;
            }
        }

        #endregion

        #region IPersistVariant Members

        /// <summary>
        /// Persistence identifier; it matches the ProgID declared on the class, which lets the host
        /// recreate this renderer before calling Load.
        /// </summary>
        public UID ID
        {
            get
            {
                UID pUID = new UIDClass();
                pUID.Value = "CrimeAnalyst.PointClusterRenderer";
                return pUID;
            }
        }

        /// <summary>
        /// Reads the values in exactly the order Save writes them; the casts throw if the stream
        /// order or types differ, so any new setting must be added at the same place in both
        /// methods.
        /// </summary>
        public void Load(IVariantStream Stream)
        {
            this.m_DatasetRendererValues = (string)Stream.Read();
            this.m_pMarkerSymbol = Stream.Read() as ISymbol;
            this.m_pNonClusterSymbol = Stream.Read() as ISymbol;
            this.m_bDisplayNonClusters = (Boolean)Stream.Read();
            this.m_SymbolSingle = (Boolean)Stream.Read();
            this.m_SymbolGraduated = (Boolean)Stream.Read();

            this.m_SymbolSizeMin = (double)Stream.Read();
            this.m_SymbolSizeMax = (double)Stream.Read();
            this.m_NumberOfClasses = (int)Stream.Read();

            this.m_RoundLocationToNearest = (Boolean)Stream.Read();
            this.m_RoundingSignificantDigits = (int)Stream.Read();
            this.m_DisplayLabels = (Boolean)Stream.Read();

            this.m_TextFontName = (string)Stream.Read();
            this.m_TextSize = (double)Stream.Read();
            this.m_pRGBColor = Stream.Read() as IRgbColor;

            this.m_TextBold = (Boolean)Stream.Read();
            this.m_TextItalic = (Boolean)Stream.Read();
            this.m_TextUnderscore = (Boolean)Stream.Read();

            this.m_DisplayLabelsNonCluster = (Boolean)Stream.Read();
            // The stored legend is restored as it was saved, not rebuilt from the loaded settings.
            this.m_pLegendGroups = Stream.Read() as ILegendGroups;

        }

        /// <summary>
        /// Writes every persisted setting, ending with the legend groups; the system font is not
        /// written.
        /// </summary>
        public void Save(IVariantStream Stream)
        {
            Stream.Write(this.m_DatasetRendererValues);
            Stream.Write(this.m_pMarkerSymbol);
            Stream.Write(this.m_pNonClusterSymbol);
            Stream.Write(this.m_bDisplayNonClusters);
            Stream.Write(this.m_SymbolSingle);
            Stream.Write(this.m_SymbolGraduated);

            Stream.Write(this.m_SymbolSizeMin);
            Stream.Write(this.m_SymbolSizeMax);
            Stream.Write(this.m_NumberOfClasses);

            Stream.Write(this.m_RoundLocationToNearest);
            Stream.Write(this.m_RoundingSignificantDigits);
            Stream.Write(this.m_DisplayLabels);

            Stream.Write(this.m_TextFontName);
            Stream.Write(this.m_TextSize);
            Stream.Write(this.m_pRGBColor);

            Stream.Write(this.m_TextBold);
            Stream.Write(this.m_TextItalic);
            Stream.Write(this.m_TextUnderscore);

            Stream.Write(this.m_DisplayLabelsNonCluster);
            // Writing the legend object keeps its labels and symbols exactly as they were when
            // saved.
            Stream.Write(this.m_pLegendGroups);
        }

        #endregion

        #region properties

        /// <summary>
        /// Setting this changes graduated breaks only on the next Draw, and in the legend only
        /// after CreateLegend.
        /// </summary>
        public string DatasetRendererValues
        {
            get { return m_DatasetRendererValues; }
            set { m_DatasetRendererValues = value; }
        }

        /// <summary>
        /// Replaces the cluster marker used for drawing and as the template for legend classes; the
        /// graduated path needs an IMarkerSymbol here because Draw casts it to change the size.
        /// </summary>
        public ISymbol MarkerSymbol
        {
            get { return m_pMarkerSymbol; }
            set { m_pMarkerSymbol = value; }
        }

        public ISymbol NonClusterSymbol
        {
            get { return m_pNonClusterSymbol; }
            set { m_pNonClusterSymbol = value; }
        }

        /// <summary>
        /// The legend's non-cluster group follows this flag only after CreateLegend is called
        /// again.
        /// </summary>
        public bool DisplayNonClusters
        {
            get { return m_bDisplayNonClusters; }
            set { m_bDisplayNonClusters = value; }
        }

        /// <summary>
        /// Also decides whether CreateLegend builds a single class or graduated classes.
        /// </summary>
        public bool SymbolSingle
        {
            get { return m_SymbolSingle; }
            set { m_SymbolSingle = value; }
        }

        /// <summary>
        /// Only Draw reads this flag; the legend goes graduated whenever SymbolSingle is false.
        /// </summary>
        public bool SymbolGraduated
        {
            get { return m_SymbolGraduated; }
            set { m_SymbolGraduated = value; }
        }
        public double SymbolSizeMin
        {
            get { return m_SymbolSizeMin; }
            set { m_SymbolSizeMin = value; }
        }
        public double SymbolSizeMax
        {
            get { return m_SymbolSizeMax; }
            set { m_SymbolSizeMax = value; }
        }
        public int NumberOfClasses
        {
            get { return m_NumberOfClasses; }
            set { m_NumberOfClasses = value; }
        }
        /// <summary>
        /// Draw may set this back to false when map units are not metres.
        /// </summary>
        public bool RoundLocationToNearest
        {
            get { return m_RoundLocationToNearest; }
            set { m_RoundLocationToNearest = value; }
        }

        /// <summary>
        /// Has an effect only while RoundLocationToNearest is true.
        /// </summary>
        public int RoundingSignificantDigits
        {
            get { return m_RoundingSignificantDigits; }
            set { m_RoundingSignificantDigits = value; }
        }
        public bool DisplayLabels
        {
            get { return m_DisplayLabels; }
            set { m_DisplayLabels = value; }
        }

        /// <summary>
        /// Stored only; nothing in drawing, the legend or persistence reads it.
        /// </summary>
        public System.Drawing.Font SystemFont
        {
            get { return m_SystemFont; }
            set { m_SystemFont = value; }
        }
        public double TextSize
        {
            get { return m_TextSize; }
            set { m_TextSize = value; }
        }
        public IRgbColor RGBColor
        {
            get { return m_pRGBColor; }
            set { m_pRGBColor = value; }
        }
        public bool TextBold
        {
            get { return m_TextBold; }
            set { m_TextBold = value; }
        }
        public bool TextItalic
        {
            get { return m_TextItalic; }
            set { m_TextItalic = value; }
        }

        public bool TextUnderscore
        {
            get { return m_TextUnderscore; }
            set { m_TextUnderscore = value; }
        }

        /// <summary>
        /// Applies only when DisplayLabels is true.
        /// </summary>
        public bool DisplayLabelsNonCluster
        {
            get { return m_DisplayLabelsNonCluster; }
            set { m_DisplayLabelsNonCluster = value; }
        }

        public string TextFontName
        {
            get { return m_TextFontName; }
            set { m_TextFontName = value; }
        }

        #endregion;
    }

    /// <summary>
    /// Orders hashtable entries by their value read as an integer, lowest first. Items must be
    /// DictionaryEntry values, so an ArrayList built from a Hashtable works with it.
    /// </summary>
    public class SortArrayListByValueClass : IComparer
    {
        /// <summary>
        /// Returns 1, 0 or -1 from the two counts; for example counts 3 and 1 give 1, which puts
        /// the entry with count 1 first.
        /// </summary>
        int IComparer.Compare(Object x, Object y)
        {
            DictionaryEntry de = (DictionaryEntry)x;
            DictionaryEntry de2 = (DictionaryEntry)y;
            int _x = Convert.ToInt32(de.Value);
            int _y = Convert.ToInt32(de2.Value);
            if (_x > _y)
                return 1;
            else if (_x == _y)
                return 0;
            else
                return -1;
        }
    }
}
