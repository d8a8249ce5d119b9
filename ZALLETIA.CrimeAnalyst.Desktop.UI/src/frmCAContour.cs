/*
 * Draws a single contour line through a raster layer in ArcMap, at a cut-off set as a percentage
 * of the layer's value range, and saves the closed contours as polygon features. The user picks a
 * raster layer in the combo and sets the value with the up-down, the slider or a click of the
 * contour map tool. Each of these routes ends in AddContourGraphicNoSpatial, which reads the
 * layer's pixels into the shared pixels cache (again only when the layer changes), runs
 * ConrecContour over the grid, chains the cell segments into polylines by their hashed end points
 * and shows them as one named group graphic. lastCutOff and lastRasterLayerContoured let a
 * repeated request for the same layer and value return early, and OK, Cancel and closing reset
 * both after removing the graphic. Saving finds that graphic again by its name, turns its closed
 * lines into rings, simplifies them into one polygon and writes one feature per outermost part
 * into a new shapefile or SDE feature class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.GeoAnalyst;
using ESRI.ArcGIS.esriSystem;

using ZALLETIA.CrimeAnalyst.Desktop.UI;
using ZALLETIA.CrimeAnalyst.Core;


namespace ZALLETIA.CrimeAnalyst.Desktop.UI
{
    public partial class frmCAContour : System.Windows.Forms.Form
    {
        
        /// <summary>
        /// Declared with int handles. The constructor and the visibility handler call it with this
        /// form's handle, index -8 and the application's hWnd each time the form is created, shown
        /// or hidden; the constructor keeps the returned value in ArcMaphWnd.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32", EntryPoint = "SetWindowLong")]
        public static extern int SetWindowLongA(int hwnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Used when the form is hidden, to hand keyboard focus back to the application's main
        /// window.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32", EntryPoint = "SetFocus")]
        public static extern int SetFocus(int hwnd);
        
        /// <summary>
        /// Resource section that holds this form's own captions, images, icon and messages; the
        /// shared texts such as the title, Save, Cancel and the error prefix are read from the
        /// CrimeAnalyst section instead.
        /// </summary>
        private const string c_resources = "Contour";
        /// <summary>
        /// Name stamped on every contour graphic and on the group that holds them.
        /// ClearContourGraphics, EnableSave and SaveContourNoSpatialAnalyst find the drawn contour
        /// only by this name, so map graphics with any other name are never removed, saved or
        /// counted.
        /// </summary>
        private const string c_elementName = "CAContour";
        /// <summary>
        /// Base name passed to IncrementDataset when the save dialog's default output name is
        /// proposed.
        /// </summary>
        private const string c_outFCName = "Contour";
        
        private IApplication m_app;
        /// <summary>
        /// SDE configuration keyword, read once in the constructor and passed to
        /// CreateNewFeatureClass when output is written.
        /// </summary>
        private string m_configKeyword;
        private CAResourceManager _resourceManager = CAResourceManager.Instance;
        private CAApplicationSettings m_appSettings;
        /// <summary>
        /// Cut-off percentage (100 minus the up-down value) of the graphic last drawn; -1 means
        /// nothing has been drawn. Any percentage of 0 or more differs from -1 by at least 1, more
        /// than the 0.1 tolerance in AddContourGraphicNoSpatial, so a reset to -1 always forces the
        /// next draw.
        /// </summary>
        private double lastCutOff = -1;
        /// <summary>
        /// Combo text of the layer last contoured. Besides the redraw check, a difference between
        /// this name and the combo is what makes AddContourGraphicNoSpatial reread the pixels, so
        /// the empty string set on OK, Cancel and closing forces a fresh read.
        /// </summary>
        private string lastRasterLayerContoured = "";
        private long ArcMaphWnd;
        /// <summary>
        /// State shared by GetGGSTransformation, which sets it to match the orientation of the
        /// transformation it returns, and CreateGroupElement3, which projects with it. The lookup
        /// must run before the group element is built or the previous direction would be used.
        /// </summary>
        private esriTransformDirection m_geoTransformDirection = esriTransformDirection.esriTransformForward;
        
        /// <summary>
        /// Structure for a conrec point.
        /// </summary>
        public struct ConrecPoint
        {
            public double x, y; // Coordinates in map units
        }

        /// <summary>
        /// One straight piece of contour inside a grid cell, in grid units: x is a column index and
        /// y the flipped row value built in AddContourGraphicNoSpatial. HashCode1 and HashCode2 are
        /// integer keys for the two ends, so BuildPolylinesFromConrecSegments can join pieces whose
        /// ends meet, and Used marks a piece already placed on a polyline.
        /// </summary>
        public struct ConrecSegment
        {
            public long HashCode1, HashCode2;
            public double x1, y1, x2, y2;
            public int ContourLevel;
            public bool Used;
        }

        private IActiveViewEvents_Event m_mapEvent;
        private IActiveViewEvents_ItemAddedEventHandler dItemAddedE = null;
        private IActiveViewEvents_ItemDeletedEventHandler dItemDeletedE = null;
        private IDocumentEvents_ActiveViewChangedEventHandler dActiveViewChangedE = null;
        private IDocumentEvents_BeforeCloseDocumentEventHandler dBeforeCloseE = null;
        private IActiveViewEvents_ContentsChangedEventHandler dContentsChangedE = null;

        #region Constructors

        // private vars & enums    
        float[,] pixels;
        /// <summary>
        /// True only while slider_Scroll copies the slider into the up-down, so
        /// nudValue_ValueChanged skips the costly redraw on every scroll step; the contour is drawn
        /// once in slider_MouseUp instead.
        /// </summary>
        private bool fromSlider = false;

        #endregion

        #region Class Event Functions

        /// <summary>
        /// Builds the controls, links the form to the application, loads settings, fills the layer
        /// combo, hooks the events and draws a first contour. Everything runs in one try, so a
        /// failure in any step, such as a missing resource, skips the remaining steps and is only
        /// reported in a message box; the busy cursor is reset in the catch and again in the
        /// finally.
        /// </summary>
        public frmCAContour(IApplication app)
        {
            InitializeComponent();

            IMxDocument pMxDoc;
            IMouseCursor pMouseCursor = new MouseCursorClass();
            try
            {
                pMouseCursor.SetCursor(2);

                // assign args to members
                this.m_app = app;

                // get objects from app
                pMxDoc = (IMxDocument)m_app.Document;
                // Taken from the map in focus when the form is created; Dispose clears this
                // reference again.
                m_mapEvent = (IActiveViewEvents_Event)pMxDoc.FocusMap;

                // local for link w/ArcMap stuff
                this.ArcMaphWnd = SetWindowLongA(this.Handle.ToInt32(), -8, m_app.hWnd);

                // load application settings
                m_appSettings = new CAApplicationSettings();
                // Settings must be loaded before anything below reads them: the combo's sort order
                // here, and later the SDE choice, default folders and spatial reference used when
                // saving.
                m_appSettings.LoadAppSettings();
                m_configKeyword = CAUtility.GetSDEKeyword();

                // set captions
                this.Text = (string)_resourceManager.GetResource(c_resources, "FormName");
                this.btnOK.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "Save");
                this.btnCancel.Text = (string)_resourceManager.GetResource("CrimeAnalyst", "Cancel");
                this.Icon = (System.Drawing.Icon)_resourceManager.GetResource(c_resources, "FunctionIcon2");
                this.btnHelp.Text = (string)_resourceManager.GetResource(c_resources, "btnHelp");


                // Set button images:
                Bitmap bitmap = (Bitmap)_resourceManager.GetResource(c_resources, "Contour");
                // The colour of the top-left pixel is treated as the background and made
                // transparent on the button image; the same is done for the refresh image below.
                bitmap.MakeTransparent(bitmap.GetPixel(0, 0));
                this.btnContourTool.Image = bitmap;

                bitmap = (Bitmap)_resourceManager.GetResource(c_resources, "Refresh");
                bitmap.MakeTransparent(bitmap.GetPixel(0, 0));
                this.btnRefresh.Image = bitmap;

                System.Windows.Forms.Form fMain = this;
                CAUtility.SetToolTipAndCaptions(c_resources, ref fMain, ref toolTip);
                //set combo to sorted appropriately
                cboLayer.Sorted = m_appSettings.LayerAlphaOrder;

                //// populate combo
                CAUtility.PopulateComboWithRLayers(cboLayer, m_app, new ArrayList(new rstPixelType[] { rstPixelType.PT_DOUBLE, rstPixelType.PT_FLOAT }));
          
                // create the tooltip string for the combo box text
                this.toolTip.SetToolTip(this.cboLayer, cboLayer.Text);

                //// Set button enabling:
                EnableContourRefresh();

                // Set up ArcMap Events
                SetUpEvents();

                // These static events connect the form to the contour map tool: a click on the map
                // arrives as ContourSelected with the clicked point, and ToolDeactivated turns the
                // tool button back to its normal look.
                CAContourEvents.ContourSelected += new CAContourEvents.ContSelEventHandler(this.CAToolContour_ContourSelected);
                CAContourEvents.ToolDeactivated += new CAContourEvents.ToolDeactivateEventHandler(this.CAToolContour_ToolDeactivated);

                // ConfigurationChanged makes the form reload its settings; this subscription is
                // removed again in Dispose.
                frmConfig.ConfigurationChanged += new frmConfig.ConfigEventHandler(this.frmConfig_ConfigurationChanged);

                // A first contour is drawn at the up-down's starting value only when the combo
                // already shows a layer; EnableSave then enables OK only if a contour graphic is
                // on the map.
                if (cboLayer.Text != "")
                {
                    AddContourGraphicNoSpatial();
                }
                EnableSave();
            }
            catch (Exception ex)
            {
                pMouseCursor.SetCursor(0);
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString() , (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                pMxDoc = null;
                pMouseCursor.SetCursor(0);
                pMouseCursor = null;
            }

        }

        /// <summary>
        /// Detaches the configuration handler so the static event no longer refers to this form,
        /// then drops the references to map events, settings and stored delegates before the base
        /// class disposes the window.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            frmConfig.ConfigurationChanged -= new frmConfig.ConfigEventHandler(this.frmConfig_ConfigurationChanged);
            m_mapEvent = null;
            m_appSettings = null;
            dItemAddedE = null;
            dItemDeletedE = null;
            dActiveViewChangedE = null;
            dContentsChangedE = null;
            dBeforeCloseE = null;
            base.Dispose(disposing);
        }
        
        #endregion

        #region Control & Form Event Handlers

        /// <summary>
        /// Reloads settings and, when the combo holds layers and the sort setting changed, refills
        /// the combo, reselects the previous layer by name, updates the buttons and redraws. An
        /// empty combo only takes the new sort flag, and an unchanged sort order leaves everything
        /// as it was.
        /// </summary>
        private void frmConfig_ConfigurationChanged()
        {
            //update appsettings
            m_appSettings.LoadAppSettings();
            //Process any new layers

            if (cboLayer.Items.Count > 0)
            {

                if (cboLayer.Sorted != m_appSettings.LayerAlphaOrder)
                {
                    // The shown name is saved first because refilling replaces the items and loses
                    // the selection.
                    string layerName = cboLayer.Text;
                    cboLayer.Sorted = m_appSettings.LayerAlphaOrder;
                    CAUtility.PopulateComboWithRLayers(cboLayer, m_app, new ArrayList(new rstPixelType[] { rstPixelType.PT_DOUBLE, rstPixelType.PT_FLOAT }));
                    // put the combo back on the proper item
                    for (int i = 0; i <= cboLayer.Items.Count - 1; i++)
                    {
                        if (cboLayer.Items[i].ToString() == layerName)
                        {
                            cboLayer.SelectedIndex = i;
                            break;
                        }
                    }

                    EnableContourRefresh();	// button enabling
                    // With the same layer and percentage as before, this call returns at the cache
                    // check in AddContourGraphicNoSpatial and the existing graphic stays.
                    AddContourGraphicNoSpatial();
                    EnableSave();
                }
            }
            else
            {
                cboLayer.Sorted = m_appSettings.LayerAlphaOrder;
            }

        }

        /// <summary>
        /// Copies the slider into the up-down while dragging. The end positions are mapped to the
        /// up-down's own Minimum and Maximum instead of being copied, so a slider value outside the
        /// up-down's range is never assigned (NumericUpDown throws on such values). In between, the
        /// whole slider value is copied, e.g. 37 becomes 37.00.
        /// </summary>
        private void slider_Scroll(System.Object sender, System.EventArgs e)
        {
            // Must be cleared again at the end, or values typed into the up-down would stop
            // redrawing the contour.
            fromSlider = true;
            if (slider.Value == 100)
            {
                nudValue.Value = nudValue.Maximum;
            }
            else if (slider.Value == 0)
            {
                nudValue.Value = nudValue.Minimum;
            }
            else
            {
                nudValue.Value = slider.Value;
            }
            fromSlider = false;
        }

        /// <summary>
        /// Changing the layer only updates the tooltip and the OK state; no contour is drawn here,
        /// so the new layer is contoured on the next value change, map click or showing of the
        /// form.
        /// </summary>
        private void cboLayer_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Set the new ToolTip text for the combo
            this.toolTip.SetToolTip(this.cboLayer, cboLayer.Text);
						EnableSave();
        }

        private void nudValue_Validated(object sender, System.EventArgs e)
        {
            EnableSave();
        }

        /// <summary>
        /// Redraws for values typed or stepped in the up-down and for values set from a map click;
        /// values copied from the slider are skipped while fromSlider is true.
        /// </summary>
        private void nudValue_ValueChanged(object sender, System.EventArgs e)
        {
            if (!fromSlider)
            {
                createContours();
            }
        }

        /// <summary>
        /// Saves first and only on success clears the contour graphic, resets the redraw cache,
        /// switches away from the contour tool and hides the form. A failed or cancelled save
        /// leaves the form and the graphic as they were, so the user can try again.
        /// </summary>
        private void btnOK_Click(object sender, System.EventArgs e)
        {
            UID pTooluid = new UIDClass();
            ICommandItem pCmdItem;
            try
            {

                // first save the contour
                if (SaveContourNoSpatialAnalyst() == true)
                {
                    // clear graphics
                    ClearContourGraphics();
                    // Resetting the cache forces a full draw the next time the form is shown, even
                    // for the same layer and value.
                    lastCutOff = -1;
                    lastRasterLayerContoured = "";

                    //// Either for toolbar button or menubar menu
                    if (m_app.CurrentTool != null)
                        if (m_app.CurrentTool.Name == (string)_resourceManager.GetResource(c_resources, "ToolContour_Name"))
                        {
                            // When the contour tool is still current it is replaced by the command
                            // found with this identifier, so map clicks stop reaching the hidden
                            // form. The tool is recognised only by its display name from the
                            // resources.
                            pTooluid.Value = "{C22579D1-BC17-11D0-8667-0000F8751720}";
                            pCmdItem = m_app.Document.CommandBars.Find(pTooluid, false, false);
                            m_app.CurrentTool = pCmdItem;
                        }
                    this.Hide();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString() , (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                pTooluid = null;
                pCmdItem = null;
            }
        }

        /// <summary>
        /// Refills the combo after the map's contents change, keeps the previous selection where
        /// that layer still exists, and redraws only while the form is visible, so a hidden form
        /// never puts graphics on the map.
        /// </summary>
        private void OnContentsChanged()
        {
            try
            {
                string layerName = cboLayer.Text;

                CAUtility.PopulateComboWithRLayers(cboLayer, m_app, new ArrayList(new rstPixelType[] { rstPixelType.PT_DOUBLE, rstPixelType.PT_FLOAT }));
                // put the combo back on the proper item
                for (int i = 0; i <= cboLayer.Items.Count - 1; i++)
                {
                    if (cboLayer.Items[i].ToString() == layerName)
                    {
                        cboLayer.SelectedIndex = i;
                        break;
                    }
                }

                this.EnableContourRefresh();
                // The non-short-circuit & evaluates both plain reads; the result is the same as
                // with &&.
                if ((cboLayer.Text != "") & this.Visible)
                    this.AddContourGraphicNoSpatial();
                EnableSave();

            }
            catch (Exception ex)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString() , (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }

        /// <summary>
        /// Same refresh as OnContentsChanged, run when a layer is added or removed; the combo is
        /// rebuilt from the whole map, not from the item passed in.
        /// </summary>
        private void OnTOCAddDelete(object item)
        {
            try
            {

                string layerName = cboLayer.Text;

                // clear combo
                CAUtility.PopulateComboWithRLayers(cboLayer, m_app, new ArrayList(new rstPixelType[] { rstPixelType.PT_DOUBLE, rstPixelType.PT_FLOAT }));
                // put the combo back on the proper item
                for (int i = 0; i <= cboLayer.Items.Count - 1; i++)
                {
                    if (cboLayer.Items[i].ToString() == layerName)
                    {
                        cboLayer.SelectedIndex = i;
                        break;
                    }
                }

                this.EnableContourRefresh();
                if ((cboLayer.Text != "") & this.Visible)
                    this.AddContourGraphicNoSpatial();
                EnableSave();

            }
            catch (Exception ex)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString() , (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
        }

        /// <summary>
        /// Discards the drawn contour without saving, then restores the previous tool, resets the
        /// redraw cache and hides the form, which stays alive for the next use.
        /// </summary>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            UID pTooluid = new UIDClass();
            ICommandItem pCmdItem;
            try
            {
                ClearContourGraphics();

                // Either for toolbar button or menubar menu
                if (m_app.CurrentTool != null)
                    if (m_app.CurrentTool.Name == (string)_resourceManager.GetResource(c_resources, "ToolContour_Name"))
                    {
                        pTooluid.Value = "{C22579D1-BC17-11D0-8667-0000F8751720}";
                        pCmdItem = m_app.Document.CommandBars.Find(pTooluid, false, false);
                        m_app.CurrentTool = pCmdItem;
                    }
                lastCutOff = -1;
                lastRasterLayerContoured = "";
                this.Hide();
            }
            catch (Exception ex)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString() , (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                pTooluid = null;
                pCmdItem = null;
            }
        }

        /// <summary>
        /// Showing the form repeats the window link and redraws, because layers and values may have
        /// changed while it was hidden; hiding it repeats the link call and returns keyboard focus
        /// to the application's main window.
        /// </summary>
        private void frmCAContour_VisibleChanged(object sender, System.EventArgs e)
        {
            if (this.Visible == true)
            {
                // Set ArcMap:
                this.ArcMaphWnd = SetWindowLongA(this.Handle.ToInt32(), -8, m_app.hWnd);

                //Check to see if data changed:
                this.EnableContourRefresh();
                // The redraw cache makes this cheap when layer and value match the last draw;
                // after OK, Cancel or closing the cache is reset and a full draw happens.
                if (cboLayer.Text != "")
                    this.AddContourGraphicNoSpatial();
                EnableSave();
            }
            else
            {
                // Set ArcMap:
                SetWindowLongA(this.Handle.ToInt32(), -8, m_app.hWnd);
                SetFocus(m_app.hWnd);
            }
        }

        /// <summary>
        /// The button's flat style marks the contour tool as active. A click on a standard button
        /// flattens it and makes the tool found by this identifier current; a click on a flat
        /// button does nothing. CAToolContour_ToolDeactivated turns the button back to standard so
        /// it can start the tool again.
        /// </summary>
        private void btnContourTool_Click(object sender, System.EventArgs e)
        {
            UID pTooluid = new UIDClass();
            ICommandItem pCmdItem;
            try
            {
                if (this.btnContourTool.FlatStyle != FlatStyle.Flat)
                {
                    this.btnContourTool.FlatStyle = FlatStyle.Flat;
                    pTooluid.Value = "{fa2904d3-8271-487d-90c4-62f74db3ec99}";
                    pCmdItem = m_app.Document.CommandBars.Find(pTooluid, false, false);
                    if (m_app.CurrentTool != null)
                    {
                        // The tool is set only when it is not already current, compared by name.
                        if (m_app.CurrentTool.Name != pCmdItem.Name)
                        {
                            m_app.CurrentTool = pCmdItem;
                        }
                    }
                    else
                    {
                        //Set the tool:
                        m_app.CurrentTool = pCmdItem;

                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString() , (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                pTooluid = null;
                pCmdItem = null;
            }
        }

        /// <summary>
        /// Turns a map click into a cut-off so the contour passes through the clicked cell's value.
        /// Nothing changes when identify returns nothing, when the cell is NoData or when the
        /// raster is flat. Example: with minimum 0 and maximum 200, a click on 150 gives 75%, the
        /// up-down becomes 25, and drawing turns 100 minus 25 back into 75% of the range, i.e. 150
        /// again.
        /// </summary>
        private void CAToolContour_ContourSelected(IPoint mapPoint)
        {
            IRasterLayer pRasterLayer;
            IRaster pRaster;
            IIdentify pIdentify;
            IGeometry pGeometry;
            IArray pIdentifyArray;
            IRasterIdentifyObj pRasterIdentifyObj;
            IRasterBandCollection pRasterBandCollection;
            IRasterBand pRasterBand;
            IRasterStatistics pRasterStatistics;
            
            try
            {

                if (cboLayer.Text != "" & m_app != null)
                {
                    //Determine the minimum value
                    pRasterLayer = (IRasterLayer)CAUtility.ReturnLayerFromMap(cboLayer.Text, ref m_app);

                    pRaster = pRasterLayer.Raster;
                    pIdentify = (IIdentify)pRasterLayer;
                    pGeometry = mapPoint;

                    pIdentifyArray = pIdentify.Identify(pGeometry);


                    if (pIdentifyArray != null)
                    {
                        pRasterIdentifyObj = (IRasterIdentifyObj)pIdentifyArray.get_Element(0);
                        if (pRasterIdentifyObj.Name == "NoData")
                        {
                            return;
                        }


                        pRasterBandCollection = (IRasterBandCollection)pRaster;
                        pRasterBand = pRasterBandCollection.Item(0);
                        pRasterStatistics = pRasterBand.Statistics;

                        double rasterMax, rasterMin;

                        rasterMax = pRasterStatistics.Maximum;
                        rasterMin = pRasterStatistics.Minimum;

                        // Equal extremes would make the percentage below divide by zero, so the
                        // click is ignored.
                        if (rasterMax == rasterMin)
                        {
                            return;
                        }

                        decimal percentageFromMax = Convert.ToDecimal(((Convert.ToDouble(pRasterIdentifyObj.Name) - rasterMin) / (rasterMax - rasterMin)) * 100);
                        // The clamp keeps the value sent to the up-down between 0.01 and 99.99,
                        // away from the 0 and 100 ends, even for a click on the raster's minimum
                        // or maximum.
                        if (percentageFromMax <= 0.01m)
                        {
                            percentageFromMax = 0.01m;
                        }
                        else if (percentageFromMax >= 99.99m)
                        {
                            percentageFromMax = 99.99m;
                        }
                        // Assigning Value raises ValueChanged, which already redraws through
                        // createContours when the value actually changes; the direct call below
                        // then finds the same layer and percentage in the cache and returns early.
                        // It still draws when the value was unchanged but the cache had been
                        // reset.
                        nudValue.Value = 100m - percentageFromMax;
                        // draw the contour and refresh the display
                        AddContourGraphicNoSpatial();
                        EnableSave();
                    }
                }


            }
            catch (Exception ex)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString() , (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                pRasterLayer = null;
                pRaster = null;
                pIdentify = null;
                pGeometry = null;
                pIdentifyArray = null;
                pRasterBandCollection = null;
                pRasterBand = null;
                pRasterStatistics = null;
            }

        }

        /// <summary>
        /// Raised when the map tool stops being current; restoring the standard style lets the next
        /// button click make it current again.
        /// </summary>
        private void CAToolContour_ToolDeactivated()
        {
            this.btnContourTool.FlatStyle = FlatStyle.Standard;

        }

        private void btnHelp_Click(object sender, System.EventArgs e)
        {
            // Display Online Help
            CAUtility.ShowHelp(m_app.hWnd, 2064);
        }

        #endregion

        #region Action methods

        /// <summary>
        /// Writes the closed lines of the drawn contour graphic as polygon features into a new
        /// dataset and adds it to the map as a layer. Output goes to SDE only when SDE editing is
        /// allowed and the settings ask for it, otherwise to the default shapefile folder; the save
        /// dialog can change both name and place. Returns false when a workspace cannot be opened,
        /// the dialog is cancelled, the class cannot be created or an error is reported, and true
        /// once the layer is added.
        /// </summary>
        private bool SaveContourNoSpatialAnalyst()
        {
            IMxDocument pMxDoc;
            IGraphicsContainer pGraphicsContainer = null;
            IElement pElement = null;
            IElementProperties pElementProperties;
            IActiveView pActiveView;
            IWorkspace workSpace;
            IDataset pDataset;
            IFeatureClass finalFC;
            IFeatureLayer pFLayer;
            IGroupElement pGroup = null;
            IMouseCursor pMouseCursor = new MouseCursorClass();

            CAUtility.CADataTypes dBTypeFC;
            IGeoDataset pGeoDataset;
            string dataSetName;
            string workSpacePathFC;
            bool okChosenFile;
            bool sde = false;
            int k;


            int count;
            int elementIndex;
            IPolygon fullPolygon = null;
            IGeometryCollection fullPolygonCollection;
            object Missing = Type.Missing;

            int ringCount;
            IRing ring;
            IArea area;
            bool okPressed;

            IFeatureBuffer addBuffer;
            IFeatureCursor featureCursor;

            try
            {
                pMxDoc = (IMxDocument)m_app.Document;
                pActiveView = pMxDoc.ActiveView;

                //Get output fileclass
                if (CAUtility.CheckEditSDE() && m_appSettings.UseSDE)
                {
                    // The workspace is opened here only to propose a free dataset name; the dialog
                    // below may change the name and location that are finally used.
                    workSpace = CAUtility.OpenWorkspace(m_appSettings.DefaultSDEConnection, CAUtility.CADataTypes.SDE_MDB, out pDataset);
                    if (workSpace == null)
                    {
                        return false;
                    }
                    dataSetName = CAUtility.IncrementDataset(workSpace, c_outFCName);
                    workSpacePathFC = m_appSettings.DefaultSDEConnection;
                    sde = true;
                }
                else
                {
                    workSpace = CAUtility.OpenWorkspace(m_appSettings.DefaultDirectory, CAUtility.CADataTypes.SHP_File, out pDataset);
                    if (workSpace == null)
                    {
                        return false;
                    }
                    dataSetName = CAUtility.IncrementDataset(workSpace, c_outFCName);
                    workSpacePathFC = m_appSettings.DefaultDirectory;
                }

                // The busy cursor is dropped while the modal save dialog is open and set again
                // once it closes.
                pMouseCursor.SetCursor(0);

                CAUtility.BrowseToSaveFeatureClass(this.Handle.ToInt32(), dataSetName, ref workSpacePathFC, ref dataSetName, out okChosenFile, out dBTypeFC, sde, out okPressed);
                if (!okPressed)
                {
                    return false;
                }
                pMouseCursor.SetCursor(2);


                // k receives the Shape_Area field index (-1 unless the output is a shapefile) and
                // count the Cutoff field index; both are used as column positions when features
                // are written.
                finalFC = CreateOutputFeatureClass(0, out k, out count, workSpacePathFC, dataSetName, dBTypeFC);
                if (finalFC == null)
                {
                    return false;
                }
                pGeoDataset = (IGeoDataset)finalFC;


                pGraphicsContainer = pActiveView.GraphicsContainer;
                // Reset is needed so that Next starts from the first graphic of the map.
                pGraphicsContainer.Reset();
                //FeatureCursor and feature buffer for writing..
                featureCursor = finalFC.Insert(true);

                // All rings go into one polygon in the output spatial reference from the settings,
                // so overlapping and nested contours are resolved together when it is simplified.
                fullPolygon = new PolygonClass();
                fullPolygon.SpatialReference = CAUtility.CreateSpatialRefFromFactoryCode(m_appSettings.SpatialReference, m_appSettings.XYDomain, m_appSettings.AlternateSpatialReferenceString);
                fullPolygonCollection = fullPolygon as IGeometryCollection;

                pElement = pGraphicsContainer.Next();

                while (pElement != null)
                {
                    pElementProperties = (IElementProperties)pElement;
                    if (pElementProperties.Name == c_elementName)
                    {
                        pGroup = (IGroupElement)pElement;
                        if (pGroup != null)
                        {
                            // Each child of the contour group is a contour line; only closed lines
                            // become rings, and open ones are left out of the saved polygons.
                            for (ringCount = pGroup.ElementCount, elementIndex = 0; elementIndex < ringCount; elementIndex++)
                            {
                                IElement ringElement = pGroup.get_Element(elementIndex);
                                IPolyline polyLine = (IPolyline)ringElement.Geometry;
                                if (polyLine.IsClosed)
                                {
                                    ring = PolylineToRing(polyLine);
                                    // Rings are projected only when the map's factory code differs
                                    // from the output reference's; equal codes keep the
                                    // coordinates as drawn.
                                    if (pActiveView.FocusMap.SpatialReference.FactoryCode != fullPolygon.SpatialReference.FactoryCode)
                                    {
                                        ring.Project(fullPolygon.SpatialReference);
                                    }
                                    fullPolygonCollection.AddGeometry(ring, ref Missing, ref Missing);
                                }
                            }
                        }
                    }
                    pElement = pGraphicsContainer.Next();
                }

                try
                {
                    ITopologicalOperator4 to40;
                    // IsKnownSimple is cleared so Simplify really processes the collected rings,
                    // fixing their orientation and overlaps before the polygon is split into
                    // parts.
                    to40 = (ESRI.ArcGIS.Geometry.ITopologicalOperator4)fullPolygonCollection;
                    to40.IsKnownSimple = false;
                    to40.Simplify();
                    IPolygon4 iPolygon4;
                    IGeometryCollection GemCollection;

                    iPolygon4 = (IPolygon4)fullPolygon;
                    // OutermostComponentBag splits the simplified polygon into one polygon per
                    // outermost ring together with the rings inside it; each such polygon becomes
                    // one feature.
                    GemCollection = (IGeometryCollection)iPolygon4.OutermostComponentBag;
                    int gemCollectionCount;
                    for (gemCollectionCount = 0; gemCollectionCount < GemCollection.GeometryCount; gemCollectionCount++)
                    {
                        addBuffer = finalFC.CreateFeatureBuffer();
                        addBuffer.Shape = GemCollection.get_Geometry(gemCollectionCount);
                        if (!addBuffer.Shape.IsEmpty)
                        {
                            // Shape_Area is filled only for shapefiles whose spatial reference is
                            // projected; other outputs get no area value written.
                            if ((dBTypeFC == CAUtility.CADataTypes.SHP_File) && (pGeoDataset.SpatialReference is ESRI.ArcGIS.Geometry.ProjectedCoordinateSystem))
                            {
                                area = (IArea)GemCollection.get_Geometry(gemCollectionCount);
                                addBuffer.set_Value(k, area.Area);
                            }
                            // The Cutoff field stores the up-down percentage, not the raster value
                            // that the contour follows.
                            addBuffer.set_Value(count, Convert.ToDouble(nudValue.Value));
                            featureCursor.InsertFeature(addBuffer);
                        }
                    }
                    // The insert cursor was opened with buffering, so Flush writes the buffered
                    // features before the cursor is released in the finally below.
                    featureCursor.Flush();
                }
                finally
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(featureCursor);
                }

                IFeatureLayer pFeatureLayer = new FeatureLayerClass();
                pFeatureLayer.FeatureClass = finalFC;
                string pLayerName = (string)_resourceManager.GetResource(c_resources, "LayerName");                
                string finalLayerName;
                finalLayerName = CAUtility.GetNextLayerName(ref m_app, pLayerName);

                pFeatureLayer.Name = finalLayerName;
                ILayerGeneralProperties pLayerGeneralProperties = (ILayerGeneralProperties)pFeatureLayer;
                // The layer description records the percentage and the name of the source raster
                // layer.
                pLayerGeneralProperties.LayerDescription = (string)_resourceManager.GetResource(c_resources, "LayerDescription") + nudValue.Value + "% \r\n" + (string)_resourceManager.GetResource(c_resources, "LayerDescription2") + cboLayer.Text;

                //Add the contours to the display:
                pActiveView.FocusMap.AddLayer(pFeatureLayer);

                //Refresh graphic container:
                pActiveView.Refresh();

                // Set up display updates:
                // ArcMap can get out of sync with the Toc, hence performing this sync here
                pMxDoc.UpdateContents();
                pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);

                pMouseCursor.SetCursor(0);

                return true;
            }
            catch (Exception ex)
            {
                pMouseCursor.SetCursor(0);
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString() , (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                return false;
            }
            finally
            {
                pMxDoc = null;
                pGraphicsContainer = null;
                pElement = null;
                pElementProperties = null;
                pActiveView = null;
                workSpace = null;
                pDataset = null;
                pFLayer = null;
                pGroup = null;
                pMouseCursor = null;
                fullPolygonCollection = null;
            }

        }

        /// <summary>
        /// Creates a feature class named p in the given workspace with only a polyline shape field
        /// in the spatial reference from the settings. On failure the error is shown and null is
        /// returned.
        /// </summary>
        private IFeatureClass createTempFC(ref IWorkspace scratchWKS, string p, CAUtility.CADataTypes cADataTypes)
        {
            IFeatureClass tempFC;
            IFeatureWorkspace featureWorkspace;
            string fieldName = "Shape";

            // Create the fields collection.
            IFields fields = new FieldsClass();
            IFieldsEdit fieldsEdit = (IFieldsEdit)fields;

            /// Create the shape field.
            IField field = new FieldClass();
            IFieldEdit fieldEdit = (IFieldEdit)field;
            fieldEdit.Name_2 = fieldName;
            fieldEdit.Type_2 = esriFieldType.esriFieldTypeGeometry;

            /// Create and set the geometry definition for the shape field.
            IGeometryDef geometryDef = new GeometryDefClass();
            IGeometryDefEdit geometryDefEdit = (IGeometryDefEdit)geometryDef;
            geometryDefEdit.GeometryType_2 = esriGeometryType.esriGeometryPolyline;
            geometryDefEdit.SpatialReference_2 = CAUtility.CreateSpatialRefFromFactoryCode(m_appSettings.SpatialReference, m_appSettings.XYDomain, m_appSettings.AlternateSpatialReferenceString);
            fieldEdit.GeometryDef_2 = geometryDef;

            // Add the shape field to the fields collection.
            fieldsEdit.AddField(field);


            try
            {
                featureWorkspace = (IFeatureWorkspace)scratchWKS;

                tempFC = featureWorkspace.CreateFeatureClass(
                    p,
                    fields,
                    null,
                    null,
                    esriFeatureType.esriFTSimple,
                fieldName, "");

                return tempFC;
            }
            catch (Exception e)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + e.ToString() , (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                return null;
            }
            finally
            {
                tempFC = null;
            }
        }

        /// <summary>
        /// Converts a raster to polygon features in workSpace under the given name through the
        /// raster conversion operation, returning the new feature class, or null after the error
        /// has been shown.
        /// </summary>
        private IFeatureClass ConvertRasterToFC(ref IGeoDataset geoDataset, ref IWorkspace workSpace, string name, CAUtility.CADataTypes dBTypeFC)
        {
            IConversionOp rasterToPolygon;
            IGeoDataset geoDataset2;
            IFeatureClass finalFC;

            try
            {
                rasterToPolygon = (IConversionOp)new RasterConversionOpClass();
                geoDataset2 = rasterToPolygon.RasterDataToPolygonFeatureData(geoDataset, workSpace, name, true);
                finalFC = (IFeatureClass)geoDataset2;

                return finalFC;
            }
            catch (Exception ex)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString() , (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                return null;
            }
            finally
            {
                rasterToPolygon = null;
                geoDataset2 = null;
                finalFC = null;
            }

        }

        /// <summary>
        /// Reclassifies the raster into one class: values from the minimum to the cut-off become
        /// NoData and values from the cut-off to just above the maximum become 1, marking the area
        /// above the cut-off. With minimum 0, maximum 200 and cut-off 190 the second range is 190
        /// to 200.1; the added 0.1 keeps the maximum cell inside it. Returns null after showing any
        /// error.
        /// </summary>
        private IGeoDataset TopSliceGrid(ref IRaster inputRaster, double cutoff, double rasterMin, double rasterMax)
        {
            IReclassOp recOp;
            INumberRemap numRemap;
            IRemap Remap;
            IGeoDataset outputGeoDataset;
            IGeoDataset IRaster2;
            
            
            try
            {


                IRaster2 = (IGeoDataset)inputRaster;

                numRemap = new NumberRemapClass();
                ////Everything of lower value than cutoff (e.g. below) are discarded:
                numRemap.MapRangeToNoData(rasterMin, cutoff); 
                ////Everything between cutoff and rasterMax are set for inclusion:
                numRemap.MapRange(cutoff, (rasterMax+0.1), 1 ); 

                Remap = (IRemap)numRemap;
                recOp = new RasterReclassOpClass();
                outputGeoDataset = recOp.ReclassByRemap(IRaster2, Remap, true);

                return outputGeoDataset;

            }
            catch (Exception ex)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString() , (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                return null;
            }
            finally
            {
                recOp = null;
                numRemap = null;
                Remap = null;
                outputGeoDataset = null;
                IRaster2 = null;
            }
        }

        /// <summary>
        /// Deletes each top-level graphic carrying the contour element name from the data view; in
        /// a layout view nothing is removed. Errors are shown, not thrown, so callers continue
        /// after a failure.
        /// </summary>
        private void ClearContourGraphics()
        {
            IMxDocument pMxDoc;
            IGraphicsContainer pGraphicsContainer;
            IElement pElement;
            IElementProperties pElementProperties;
            IActiveView pActiveView;

            try
            {
                pMxDoc = (IMxDocument)m_app.Document;
                pActiveView = pMxDoc.ActiveView;

                if (pActiveView is IMap)
                {
                    pGraphicsContainer = pActiveView.GraphicsContainer;
                    pGraphicsContainer.Reset();

                    pElement = pGraphicsContainer.Next();

                    // The graphics phase is refreshed before and after the deletions, so the
                    // display is redrawn once the contour is gone.
                    pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);

                    while (pElement != null)
                    {
                        pElementProperties = (IElementProperties)pElement;

                        if (pElementProperties.Name == c_elementName)
                        {
                            pGraphicsContainer.DeleteElement(pElement);
                        }

                        pElement = pGraphicsContainer.Next();
                    }
                    pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString() , (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                pMxDoc = null;
                pGraphicsContainer = null;
                pElement = null;
                pElementProperties = null;
                pActiveView = null;
            }
        }

        /// <summary>
        /// Draws the contour with the raster surface operation instead of Conrec. ContourList
        /// writes lines for the single cut-off into a temporary feature class; closed lines become
        /// rings merged into polygons, open lines stay as lines, and the temporary class is
        /// deleted. The result replaces the current contour as two named group graphics, one for
        /// polygons and one for open lines.
        /// </summary>
        private void AddContourGraphic()
        {
            IRasterLayer pRasterLayer;
            IRaster pRaster;
            IGeoDataset pGeoDataset;
            IDataset pRasterDataSet;
            ISurfaceOp2 pRasterSurfaceOp;
            IFeatureClass pFeatureClass;
            IGeoDataset pGeoDatasetCont;
            IRasterBandCollection pRasterBandCollection;
            IRasterBand pRasterBand;
            IRasterStatistics pRasterStatistics;
            IFeatureCursor pIFeatureCursor;
            IFeature pIFeature;
            IPolyline pIPolyline;
            IPolygon contourPolygon;
            ArrayList ringArray;
            IMxDocument mxDocument;
            IGraphicsContainer pGraphicsContainer;
            IActiveView pActiveView;
            IRing tempRing;
            IWorkspace workspace;
            IPolygon4 polygon4;
            IGeometryCollection geometryCollection;
            IElement pElement;
            IElement pElement2;
            try
            {
                mxDocument = (IMxDocument)m_app.Document;
                pActiveView = mxDocument.ActiveView;

                // Contours can only be drawn in a data view; in a layout view the user is told and
                // nothing changes.
                if ((!(pActiveView is IMap)))
                {
                    System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource(c_resources, "MapView"), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    return;
                }

                if ((cboLayer.Text == ""))
                {
                    return;
                }


                pRasterLayer = (IRasterLayer)CAUtility.ReturnLayerFromMap(cboLayer.Text, ref m_app);
                pRaster = pRasterLayer.Raster;
                pGeoDataset = (IGeoDataset)pRaster;

                ////get the statistics to determine the max values (to transform to a percentage cut-off):
                pRasterBandCollection = (IRasterBandCollection)pRaster;
                pRasterBand = pRasterBandCollection.Item(0);
                pRasterStatistics = pRasterBand.Statistics;

                double rasterMax;
                double rasterMin;
                double cutoff;
                rasterMax = pRasterStatistics.Maximum;
                rasterMin = pRasterStatistics.Minimum;

                double cutoffPercent;
                cutoffPercent = 100 - System.Convert.ToDouble(nudValue.Value);
                // The cut-off is measured from the minimum: 100 minus the up-down value. With
                // minimum 0, maximum 200 and up-down 5 the percentage is 95 and the cut-off 190;
                // percentages of exactly 0 and 100 take the extremes directly.
                if (cutoffPercent == 0)
                {
                    cutoff = rasterMin;
                }
                else if (cutoffPercent == 100)
                {
                    cutoff = rasterMax;
                }
                else
                {
                    cutoff = rasterMin + ((rasterMax - rasterMin) * (cutoffPercent / 100));
                }


                // A cut-off of exactly 0 is refused with a message and nothing is drawn.
                if (cutoff == 0)
                {
                    System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource(c_resources, "ZeroError"), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    return;
                }

                double[] cutOff = { cutoff };
                object val;
                val = cutOff;

                //produce the contours:

                pRasterSurfaceOp = new RasterSurfaceOpClass();
                pGeoDatasetCont = pRasterSurfaceOp.ContourList(pGeoDataset, ref val);

                pFeatureClass = (IFeatureClass)pGeoDatasetCont;
                pRasterDataSet = (IDataset)pFeatureClass;

                pIFeatureCursor = pFeatureClass.Search(null, true);
                pIFeature = pIFeatureCursor.NextFeature();

                if ((pIFeature == null))
                {
                    System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource(c_resources, "NoContours"), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    return;
                }

                ringArray = new ArrayList();

                IGeometryCollection openContours = new GeometryBagClass();
                while ((pIFeature != null))
                {
                    pIPolyline = (IPolyline)pIFeature.ShapeCopy;
                    // Each contour line is projected into the map's spatial reference before it is
                    // sorted into closed rings and open lines.
                    pIPolyline.Project(pActiveView.FocusMap.SpatialReference);

                    if ((pIPolyline.IsClosed))
                    {
                        tempRing = PolylineToRing(pIPolyline);
                        ringArray.Add(tempRing);
                    }
                    else
                    {
                        object Missing;
                        Missing = Type.Missing;
                        openContours.AddGeometry(pIPolyline, ref Missing, ref Missing);
                    }
                    pIFeature = pIFeatureCursor.NextFeature();
                }
                // The temporary class's workspace and name are read before its COM objects are
                // released, because DeleteFC needs them afterwards.
                workspace = pRasterDataSet.Workspace;

                string rasterDataSetName;
                ESRI.ArcGIS.Geodatabase.IDataset outDataSet;
                rasterDataSetName = pRasterDataSet.Name;
                System.Runtime.InteropServices.Marshal.ReleaseComObject(pIFeatureCursor);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(pFeatureClass);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(pGeoDatasetCont);
                outDataSet = null;
                System.Runtime.InteropServices.Marshal.ReleaseComObject(pRasterDataSet);
                CAUtility.DeleteFC(ref workspace, rasterDataSetName, ref outDataSet);

                contourPolygon = CombineRings(ringArray);

                polygon4 = (IPolygon4)contourPolygon;
                // ConnectedComponentBag gives one polygon per exterior ring with its holes, and
                // each becomes its own polygon graphic.
                geometryCollection = (IGeometryCollection)polygon4.ConnectedComponentBag;

                //ensures that all current contour graphics are removed
                this.ClearContourGraphics();

                //Add graphic to map:
                pGraphicsContainer = pActiveView.GraphicsContainer;
                pElement = this.CreateGroupElement(ref geometryCollection);
                pElement2 = this.CreateGroupElement(ref openContours);

                pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                pGraphicsContainer.AddElement(pElement, 0);
                pGraphicsContainer.AddElement(pElement2, 0);
                pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);

            }
            catch (Exception ex)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString() , (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                pRasterLayer = null;
                pRaster = null;
                pGeoDataset = null;
                pRasterSurfaceOp = null;
                pFeatureClass = null;
                pGeoDatasetCont = null;
                pRasterDataSet = null;
                pRasterBandCollection = null;
                pRasterBand = null;
                pRasterStatistics = null;
                pIFeatureCursor = null;
                pIFeature = null;
                pIPolyline = null;
                contourPolygon = null;
                mxDocument = null;
                pGraphicsContainer = null;
                pActiveView = null;
                tempRing = null;
                workspace = null;
                polygon4 = null;
                geometryCollection = null;
                pElement = null;
                pElement2 = null;
            }

        }

        /// <summary>
        /// Creates a Conrec contour of the selected raster layer at the chosen cut-off
        /// and draws it on the map as a group graphic.
        /// </summary>
        private void AddContourGraphicNoSpatial()
        {
            IRasterLayer pRasterLayer;
            IRaster pRaster;
            IGeoDataset pGeoDataset;
            IFeatureClass pFeatureClass;
            IGeoDataset pGeoDatasetCont = null;
            IRasterBandCollection pRasterBandCollection;
            IRasterBand pRasterBand;
            IRasterStatistics pRasterStatistics;
            IMxDocument mxDocument;
            IGraphicsContainer pGraphicsContainer;
            IActiveView pActiveView;
            IElement pElement;

            double cutoffPercentage = 0;
            int numContours = 0;
            try
            {
                mxDocument = (IMxDocument)this.m_app.Document;
                pActiveView = mxDocument.ActiveView;

                // Contours can only be drawn in a data view; in a layout view the user is told and
                // nothing changes.
                if (!(pActiveView is IMap))
                {
                    System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource(c_resources, "MapView"), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    return;
                }

                if (this.cboLayer.Text == "")
                {
                    return;
                }

                // Pixels are reread only when the layer name differs from the one last contoured;
                // otherwise the cached pixels array is reused, so changing only the cut-off never
                // touches the raster file.
                bool newRasterLayer = true;

                if (lastRasterLayerContoured == cboLayer.Text)
                {
                    newRasterLayer = false;
                }
                else
                {
                    newRasterLayer = true;
                }


                cutoffPercentage = 100 - System.Convert.ToDouble(nudValue.Value);
                // Skips the draw when the same layer was last drawn at a percentage within 0.1,
                // e.g. 95.00 followed by 95.05. Both cache values are recorded right below, before
                // any drawing work.
                if ((Math.Abs(cutoffPercentage - lastCutOff) < 0.1) & (lastRasterLayerContoured == cboLayer.Text))
                    return;

                lastRasterLayerContoured = cboLayer.Text;

                lastCutOff = cutoffPercentage;
                pRasterLayer = (IRasterLayer)CAUtility.ReturnLayerFromMap(cboLayer.Text, ref m_app);
                pRaster = pRasterLayer.Raster;
                pGeoDataset = (IGeoDataset)pRaster;

                // Map-unit bounds of the layer; XRealMin and YRealMin are the origin used when
                // grid positions are turned back into map coordinates.
                double XRealMin = pRasterLayer.VisibleExtent.XMin;
                double YRealMin = pRasterLayer.VisibleExtent.YMin;
                double XRealMax = pRasterLayer.VisibleExtent.XMax;
                double YRealMax = pRasterLayer.VisibleExtent.YMax;

                // Cell size is the extent width divided by the column count, e.g. 1000 to 6000
                // over 100 columns gives 50. The same size is used for Y, so cells are treated as
                // square.
                double cellSize = (XRealMax - XRealMin) / pRasterLayer.ColumnCount;
                //get the statistics to determine the max values (to transform to a percentage cut-off):
                pRasterBandCollection = (IRasterBandCollection)pRaster;
                pRasterBand = pRasterBandCollection.Item(0);
                pRasterStatistics = pRasterBand.Statistics;

                double rasterMax;
                double rasterMin;
               
                rasterMax = pRasterStatistics.Maximum;
                rasterMin = pRasterStatistics.Minimum;

                IRasterDataset pRasterDataset = pRasterBand.RasterDataset;

                // Same percentage-to-value conversion as AddContourGraphic: with minimum 10,
                // maximum 110 and up-down 20, the percentage is 80 and the cut-off 10 + 100 × 0.8
                // = 90.
                cutoffPercentage = 100 - System.Convert.ToDouble(nudValue.Value);
                double cutoff;
                if (cutoffPercentage == 0)
                {
                    cutoff = rasterMin;
                }
                else if (cutoffPercentage == 100)
                {
                    cutoff = rasterMax;
                }
                else
                {
                    cutoff = rasterMin + ((rasterMax - rasterMin) * (cutoffPercentage / 100));
                }

                // A cut-off of exactly 0 is refused; it arises whenever the computed value lands
                // on 0, e.g. minimum -50, maximum 50 and up-down 50.
                if (cutoff == 0)
                {
                    System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource(c_resources, "ZeroError"), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    return;
                }

                // Conrec is given a single level, the cut-off.
                int pNumContours = 1;
                double[] cutOff = { cutoff };

                //produce the conrec contour...


                pFeatureClass = (IFeatureClass)pGeoDatasetCont;
                IDataset pRasterDataSet = (IDataset)pFeatureClass;

                int width;
                int height;

                width = pRasterLayer.ColumnCount - 0;
                height = pRasterLayer.RowCount - 0;
                double[] xval = new double[width];
                double[] yval = new double[height];
                // Grid x values are plain column indices 0 to width-1, so Conrec's output is in
                // cell units and only converted to map units when polylines are built.
                for (int i = 0; i < width; i++)
                    xval[i] = (double)i;


                // y runs downwards from height-1, so row 0 of the pixel block gets the largest y
                // and y grows in the same direction as map Y; with height 4 the values are 3, 2,
                // 1, 0.
                for (int j = 0; j < height; j++)
                    yval[j] = (double)(height - 1 - j);

                // CompleteName is the dataset's full path; ReadPixelDataFromRasterDataset opens
                // the raster again from it by directory and file name.
                string rasterDataSetName = pRasterDataset.CompleteName;

                if (newRasterLayer)
                {
                    // The old cache is dropped before reading, so a failed read leaves pixels null
                    // instead of the previous layer's values.
                    pixels = null;
                    System.Array pixelData = ReadPixelDataFromRasterDataset(rasterDataSetName, (double)width, (double)height);
                    // A block that is already float[,] is used as it is; any other two-dimensional
                    // block, such as one of doubles, is converted cell by cell.
                    pixels = (pixelData == null) ? null : ((pixelData as float[,]) ?? ToFloatPixels(pixelData));
                    if (pixels == null)
                    {
                        return;
                    }
                    //strip values below the raster minimum (e.g. no data values)
                    float pixelMinForNoData;
                    pixelMinForNoData = (float)rasterMin;

                    int w;
                    int h;

                    for (w = 0; w < width; w++)
                    {
                        for (h = 0; h < height; h++)
                        {
                            // Such cells would lie below every cut-off and draw contours around
                            // them.
                            if (pixels[w, h] < rasterMin)
                            {
                                pixels[w, h] = pixelMinForNoData;
                            }
                        }
                    }

                    ////Border fix - always leave a 1 pixel border around the raster:

                    //Horizontal:
                    for (w = 0; w < width; w++)
                    {
                        // Setting the outer ring of cells to the minimum puts every area above a
                        // cut-off that is above the minimum inside a lower border, so its contour
                        // closes within the grid instead of ending at the edge; saving keeps only
                        // closed lines.
                        pixels[w, 0] = pixelMinForNoData;
                        pixels[w, height - 1] = pixelMinForNoData;
                    }

                    //vertical:
                    for (h = 0; h < height; h++)
                    {
                        pixels[0, h] = pixelMinForNoData;
                        pixels[width - 1, h] = pixelMinForNoData;
                    }
                }
                // Reached when an earlier read for this same layer failed: the cache stayed null
                // while the layer name already matches, so no reread is tried.
                if (pixels == null)
                {
                    string strMsg;
                    strMsg = (string)_resourceManager.GetResource(c_resources, "NoMemory");
                    MessageBox.Show(string.Format(strMsg, cboLayer.Text), (string)_resourceManager.GetResource(c_resources, "FormName"));
                    return;
                }

                List<ConrecSegment> contourArray = new List<ConrecSegment>();

                // The whole grid is passed, 0 to width-1 by 0 to height-1; Conrec visits cells up
                // to one less than each upper bound. The result counts the segments found, and 0
                // means the cut-off crosses no cell.
                numContours = ConrecContour(ref pixels, 0, width - 1, 0, height - 1, ref xval, ref yval, pNumContours, ref cutOff, ref contourArray);

                if (numContours == 0)
                {
                    System.Windows.Forms.MessageBox.Show((string)_resourceManager.GetResource(c_resources, "NoContours"), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    return;
                }

                //Now build the lines that will be the printed contours:
                ISpatialReference inSpatialReference = pGeoDataset.SpatialReference;
                ISpatialReference outSpatialReference = mxDocument.ActiveView.FocusMap.SpatialReference;


                IGeometryCollection pGeomCollection = new GeometryBagClass();
                IGeometryBag currentLineCollection = (IGeometryBag)pGeomCollection;
                currentLineCollection.SpatialReference = inSpatialReference;
                // The factory codes of the geographic systems beneath each spatial reference
                // decide whether a datum transformation is needed; for a projected system its
                // underlying geographic system is used.
                int inFactoryCode = 0;
                int outFactoryCode = 0;

                if (inSpatialReference is IProjectedCoordinateSystem)
                {
                    IProjectedCoordinateSystem tempProjCS = (IProjectedCoordinateSystem)inSpatialReference;
                    IGeographicCoordinateSystem tempGeoCS = tempProjCS.GeographicCoordinateSystem;
                    inFactoryCode = tempGeoCS.FactoryCode;
                }
                else
                {
                    IGeographicCoordinateSystem tempGeoCS = (IGeographicCoordinateSystem)inSpatialReference;
                    inFactoryCode = tempGeoCS.FactoryCode;
                }

                if (outSpatialReference is IProjectedCoordinateSystem)
                {
                    IProjectedCoordinateSystem tempProjCS = (IProjectedCoordinateSystem)outSpatialReference;
                    IGeographicCoordinateSystem tempGeoCS = tempProjCS.GeographicCoordinateSystem;
                    outFactoryCode = tempGeoCS.FactoryCode;
                }
                else
                {
                    IGeographicCoordinateSystem tempGeoCS = (IGeographicCoordinateSystem)outSpatialReference;
                    outFactoryCode = tempGeoCS.FactoryCode;
                }

                IGeoTransformation geotransformation = null;
                // Only different geographic systems need a transformation; when the map holds none
                // for the pair the lookup returns null and the plain path below is taken.
                if (inFactoryCode != outFactoryCode)
                {
                    geotransformation = GetGGSTransformation(ref mxDocument, ref inFactoryCode, ref outFactoryCode);
                }

                // Segments are chained into polylines in the raster's spatial reference and
                // collected in pGeomCollection.
                BuildPolylinesFromConrecSegments(ref XRealMin, ref YRealMin, ref cellSize, ref inSpatialReference, ref contourArray, ref pGeomCollection, ref outSpatialReference);

                //remove all current contour graphics
                this.ClearContourGraphics();

                //Add graphic to map:
                pGraphicsContainer = pActiveView.GraphicsContainer;
                // Without a transformation the graphics are only tagged with the raster's spatial
                // reference; with one, every geometry is projected into the map's reference
                // through it.
                if (geotransformation == null)
                {
                    pElement = this.CreateGroupElement2(ref pGeomCollection, ref inSpatialReference);
                }
                else
                {
                    pElement = this.CreateGroupElement3(ref pGeomCollection, ref inSpatialReference, ref outSpatialReference, ref geotransformation);
                }

                pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                pGraphicsContainer.AddElement(pElement, 0);
                pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
            }
            catch (Exception ex)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString() , (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                pRasterLayer = null;
                pRaster = null;
                pGeoDataset = null;
                pFeatureClass = null;
                pGeoDatasetCont = null;
                pRasterBandCollection = null;
                pRasterBand = null;
                pRasterStatistics = null;
                mxDocument = null;
                pGraphicsContainer = null;
                pActiveView = null;
                pGeoDatasetCont = null;
            }

        }

        /// <summary>
        /// Wraps each geometry in a graphic element, a hollow black polygon for polygons and a
        /// black line for anything else, names each element and the group with the contour element
        /// name, and returns the group, or null after showing an error.
        /// </summary>
        private IElement CreateGroupElement(ref IGeometryCollection geomCol)
        {
            try
            {
                IGroupElement pGroupElement = new GroupElementClass();
                //Create the polygon element:
                IElement pPolygonElement;
                IElementProperties pProperties;
                for (int i = 0; i <= geomCol.GeometryCount - 1; i++)
                {                    //Symbolise and add polygon to map:

                    if (geomCol.get_Geometry(i) is IPolygon)
                    {
                        pPolygonElement = new PolygonElementClass();
                        SetPolySymbology(ref pPolygonElement);
                    }
                    else
                    {
                        pPolygonElement = new LineElementClass();
                        SetLineSymbology(ref pPolygonElement);
                    }
                    pProperties = (IElementProperties)pPolygonElement;
                    pProperties.Name = c_elementName;
                    pPolygonElement.Geometry = geomCol.get_Geometry(i);

                    pGroupElement.AddElement(pPolygonElement);
                }

                IElement pElement = (IElement)pGroupElement;

                pProperties = (IElementProperties)pGroupElement;
                pProperties.Name = c_elementName;

                return pElement;
            }
            catch (Exception ex)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString() , (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                return null;
            }
        }

        /// <summary>
        /// Same grouping as CreateGroupElement, but the group and every child are tagged with the
        /// given spatial reference; the geometries themselves are not projected here.
        /// </summary>
        private IElement CreateGroupElement2(ref IGeometryCollection geometryCollection, ref ISpatialReference outSpatialReference)
        {
            try
            {
                IGroupElement pGroupElement = new GroupElementClass();
                //Create the polygon element:
                //Set Spatial Reference
                IGraphicElement pGraphicElement = (IGraphicElement)pGroupElement;
                pGraphicElement.SpatialReference = outSpatialReference;

                IElement pPolygonElement;
                IElementProperties pProperties;
                for (int i = 0; i <= geometryCollection.GeometryCount - 1; i++)
                {                    //Symbolise and add polygon to map:

                    if (geometryCollection.get_Geometry(i) is IPolygon)
                    {
                        pPolygonElement = new PolygonElementClass();
                        SetPolySymbology(ref pPolygonElement);
                    }
                    else
                    {
                        pPolygonElement = new LineElementClass();
                        SetLineSymbology(ref pPolygonElement);
                    }
                    pProperties = (IElementProperties)pPolygonElement;
                    pProperties.Name = c_elementName;
                    pPolygonElement.Geometry = geometryCollection.get_Geometry(i);
                    //Set Spatial Reference
                    IGraphicElement graphicElement = pPolygonElement as IGraphicElement;
                    graphicElement.SpatialReference = outSpatialReference;

                    pGroupElement.AddElement(pPolygonElement);
                }

                IElement pElement = (IElement)pGroupElement;

                pProperties = (IElementProperties)pGroupElement;
                pProperties.Name = c_elementName;

                IGraphicElement graphicElement2 = (IGraphicElement)pElement;
                graphicElement2.SpatialReference = outSpatialReference;

                return pElement;
            }
            catch (Exception ex)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString() , (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                return null;
            }
        }

        /// <summary>
        /// Builds the group for rasters whose geographic system differs from the map's: each child
        /// is tagged with the raster's reference and its geometry is then projected into the map's
        /// reference using the transformation and the direction stored by GetGGSTransformation.
        /// Only the group is tagged with the map's reference.
        /// </summary>
        private IElement CreateGroupElement3(ref IGeometryCollection geometryCollection, ref ISpatialReference inSpatialreference, ref ISpatialReference outSpatialReference, ref IGeoTransformation pGeoTransformation)
        {
            try
            {
                IGroupElement pGroupElement = new GroupElementClass();
                //Create the polygon element:
                //Set Spatial Reference
                IGraphicElement pGraphicElement = (IGraphicElement)pGroupElement;
                pGraphicElement.SpatialReference = outSpatialReference;

                for (int i = 0; i <= geometryCollection.GeometryCount - 1; i++)
                {
                    IElement pPolygonElement;
                    IElementProperties pProperties;
                    //Symbolise and add polygon to map:

                    if (geometryCollection.get_Geometry(i) is IPolygon)
                    {
                        pPolygonElement = new PolygonElementClass();
                        SetPolySymbology(ref pPolygonElement);
                    }
                    else
                    {
                        pPolygonElement = new LineElementClass();
                        SetLineSymbology(ref pPolygonElement);
                    }

                    pProperties = (IElementProperties)pPolygonElement;
                    pProperties.Name = c_elementName;
                    pPolygonElement.Geometry = geometryCollection.get_Geometry(i);
                    IGraphicElement graphicElement = pPolygonElement as IGraphicElement;

                    //Set Spatial Reference
                    graphicElement.SpatialReference = inSpatialreference;

                    IGeometry3 geometry3;
                    // m_geoTransformDirection must already match the orientation of
                    // pGeoTransformation, which GetGGSTransformation ensures when it returns it.
                    geometry3 = (IGeometry3)pPolygonElement.Geometry;

                    //Project
                    geometry3.ProjectEx(outSpatialReference, m_geoTransformDirection, pGeoTransformation, false, 0, 0);

                    pGroupElement.AddElement(pPolygonElement);
                }

                IElement pElement = (IElement)pGroupElement;
                IElementProperties pElementProperties = (IElementProperties)pGroupElement;
                pElementProperties.Name = c_elementName;

                return pElement;
            }
            catch (Exception ex)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString() , (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                return null;
            }
        }

        /// <summary>
        /// Copies the polyline's segments into a new ring with the same spatial reference; both
        /// callers pass only closed polylines, so the ring starts and ends at one point. Exceptions
        /// pass on to the caller.
        /// </summary>
        private IRing PolylineToRing(IPolyline polyLine)
        {
            IRing newRing;
            ISegmentCollection oldSC;
            ISegmentCollection newSC;

            try
            {

                newRing = new RingClass();
                oldSC = (ISegmentCollection)polyLine;
                newSC = (ISegmentCollection)newRing;

                newSC.AddSegmentCollection(oldSC);

                newRing.SpatialReference = polyLine.SpatialReference;
                return newRing;
            }

            finally
            {
                newRing = null;
                oldSC = null;
                newSC = null;
            }


        }

        /// <summary>
        /// Copies the polyline's segments into a new polygon that keeps the polyline's spatial
        /// reference; exceptions pass on to the caller.
        /// </summary>
        private IPolygon PolylineToPolygon(IPolyline polyLine)
        {
            IPolygon polyGon;
            ISegmentCollection oldSC;
            ISegmentCollection newSC;

            try
            {

                polyGon = new PolygonClass();
                oldSC = (ISegmentCollection)polyLine;
                newSC = (ISegmentCollection)polyGon;


                newSC.AddSegmentCollection(oldSC);

                polyGon.SpatialReference = polyLine.SpatialReference;
                return polyGon;
            }

            finally
            {
                polyGon = null;
                oldSC = null;
                newSC = null;
            }


        }

        /// <summary>
        /// Adds every ring to one polygon and simplifies it so overlaps and ring orientation are
        /// resolved; the polygon takes the spatial reference of the last ring added. An empty list
        /// gives an empty polygon, and an error is shown and gives null.
        /// </summary>
        private IPolygon CombineRings(ArrayList rings)
        {
            IGeometryCollection newPolygonGeometryCollection = new PolygonClass();
            ITopologicalOperator to;
            IGeometry ring;
            object missing = Type.Missing;
            IPolygon returnsPolygon;

            try
            {

                returnsPolygon = (IPolygon)newPolygonGeometryCollection;

                for (int ringCount = 0; ringCount <= rings.Count - 1; ringCount++)
                {
                    ring = (IGeometry)rings[ringCount];
                    returnsPolygon.SpatialReference = ring.SpatialReference;
                    newPolygonGeometryCollection.AddGeometry(ring, ref missing, ref missing);
                }

                to = (ITopologicalOperator)newPolygonGeometryCollection;
                to.Simplify();

                return (IPolygon)newPolygonGeometryCollection;
            }
            catch (Exception ex)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString() , (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                return null;


            }
            finally
            {
                newPolygonGeometryCollection = null;
                to = null;
            }

        }

        /// <summary>
        /// Turns closing into hiding: Cancel is set first so the form survives for later use, then
        /// the graphic is cleared, the previous tool restored, the form hidden and the cache reset;
        /// base.OnClosing runs with Cancel already true.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            UID pTooluid = new UIDClass();
            ICommandItem pCmdItem;

            try
            {
                e.Cancel = true;

                this.ClearContourGraphics();

                // Either for toolbar button or menubar menu
                if (m_app.CurrentTool != null)
                    if (m_app.CurrentTool.Name == (string)_resourceManager.GetResource(c_resources, "ToolContour_Name"))
                    {
                        pTooluid.Value = "{C22579D1-BC17-11D0-8667-0000F8751720}";
                        pCmdItem = m_app.Document.CommandBars.Find(pTooluid, false, false);
                        m_app.CurrentTool = pCmdItem;
                    }

                this.Hide();

                lastCutOff = -1;
                lastRasterLayerContoured = "";
                base.OnClosing(e);
            }
            catch (Exception ex)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString() , (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                pTooluid = null;
                pCmdItem = null;
            }

        }


        /// <summary>
        /// OK is enabled only when a layer is chosen and a top-level contour graphic exists in the
        /// data view; in a layout view the button keeps whatever state it had.
        /// </summary>
        private void EnableSave()
        {
            //This tidies up double events whereby on saves etc the event handler detects everything has been added twce
            //and redraws the graphic.  Essentially we filter out those changes where we have already recieved an event and
            //recognised our graphics layer
            IMxDocument pMxDoc;
            IGraphicsContainer pGraphicsContainer;
            IElement pElement;
            IElementProperties pElementProperties;
            IActiveView pActiveView;

            try
            {
                if (cboLayer.Text == "")
                {
                    this.btnOK.Enabled = false;
                    return;
                }

                pMxDoc = (IMxDocument)m_app.Document;
                pActiveView = pMxDoc.ActiveView;

                if (pActiveView is IMap)
                {
                    pGraphicsContainer = pActiveView.GraphicsContainer;
                    pGraphicsContainer.Reset();
                    pElement = pGraphicsContainer.Next();

                    while (pElement != null)
                    {
                        pElementProperties = (IElementProperties)pElement;
                        if (pElementProperties.Name == c_elementName)
                        {
                            this.btnOK.Enabled = true;
                            return;
                        }

                        pElement = pGraphicsContainer.Next();
                    }

                    this.btnOK.Enabled = false;
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString() , (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                pMxDoc = null;
                pGraphicsContainer = null;
                pElement = null;
                pElementProperties = null;
                pActiveView = null;
            }
        }

        /// <summary>
        /// Creates the polygon feature class that saved contours go into: Shape in the spatial
        /// reference from the settings, OBJECTID, a Shape_Area double for shapefiles only, and a
        /// Cutoff double. The field positions come back through areaFieldInd and cutOffFieldInd,
        /// each -1 when absent; null is returned when the workspace or the class cannot be made.
        /// </summary>
        private IFeatureClass CreateOutputFeatureClass(double spatialIndexSize, out int areaFieldInd, out int cutOffFieldInd, string workSpacePathFC, string outNameFC, CAUtility.CADataTypes dBTypeFC)
        {
            areaFieldInd = -1;
            cutOffFieldInd = -1;
            IWorkspace workSpace;
            IFields fields;
            IFieldsEdit fieldsEdit;
            ISpatialReference spatialRef;
            IField field;
            IFieldEdit fieldEdit;
            IGeometryDef geometryDef;
            IGeometryDefEdit geometryDefEdit;
            IDataset pDataSet;
            IFeatureClass targetFC;

            try
            {

                workSpace = CAUtility.OpenWorkspace(workSpacePathFC, dBTypeFC, out pDataSet);
                if (workSpace == null)
                {
                    return null;
                }

                // Create the fields collection.
                fields = new FieldsClass();
                fieldsEdit = (IFieldsEdit)fields;

                spatialRef = CAUtility.CreateSpatialRefFromFactoryCode(m_appSettings.SpatialReference, m_appSettings.XYDomain, m_appSettings.AlternateSpatialReferenceString);

                // Create the shape field.
                field = new FieldClass();
                fieldEdit = (IFieldEdit)field;
                fieldEdit.Name_2 = "Shape";
                fieldEdit.Type_2 = esriFieldType.esriFieldTypeGeometry;

                // Create and set the geometry definition for the shape field.
                geometryDef = new GeometryDefClass();
                geometryDefEdit = (IGeometryDefEdit)geometryDef;
                geometryDefEdit.GeometryType_2 = esriGeometryType.esriGeometryPolygon;
                geometryDefEdit.SpatialReference_2 = spatialRef;
                // One spatial index grid level sized by spatialIndexSize; the save path passes 0.
                geometryDefEdit.GridCount_2 = 1;
                geometryDefEdit.set_GridSize(0, spatialIndexSize);
                fieldEdit.GeometryDef_2 = geometryDef;

                // Add the shape field to the fields collection.
                fieldsEdit.AddField(field);

                //// Create the ObjectID field.
                field = new FieldClass();
                fieldEdit = (IFieldEdit)field;
                fieldEdit.Type_2 = esriFieldType.esriFieldTypeOID;
                fieldEdit.Name_2 = "OBJECTID";
                fieldsEdit.AddField(field);

                if (dBTypeFC == CAUtility.CADataTypes.SHP_File)
                {
                    field = new FieldClass();
                    fieldEdit = (IFieldEdit)field;
                    fieldEdit.Type_2 = esriFieldType.esriFieldTypeDouble;
                    fieldEdit.Name_2 = "Shape_Area";
                    fieldEdit.Precision_2 = 18;
                    fieldEdit.Scale_2 = 2;
                    fieldsEdit.AddField(field);
                }

                field = new FieldClass();
                fieldEdit = (IFieldEdit)field;
                fieldEdit.Type_2 = esriFieldType.esriFieldTypeDouble;
                fieldEdit.Name_2 = "Cutoff";
                fieldsEdit.AddField(field);

                // A .shp extension is removed so only the bare name is passed on, e.g.
                // Contour3.shp becomes Contour3; a name that starts with .shp is left as it is
                // because IndexOf must be above 0.
                if (outNameFC.IndexOf(".shp") > 0)
                {
                    outNameFC = outNameFC.Replace(".shp", "");
                }
                targetFC = CAUtility.CreateNewFeatureClass((IFeatureWorkspace)workSpace, fields, outNameFC, esriFeatureType.esriFTSimple, m_configKeyword, pDataSet);
                if (targetFC == null)
                {
                    return null;
                }
                if (dBTypeFC == CAUtility.CADataTypes.SHP_File)
                {
                    // Field positions are read from the created class rather than from the order
                    // in which the fields were added.
                    areaFieldInd = targetFC.FindField("Shape_Area");
                }
                cutOffFieldInd = targetFC.FindField("Cutoff");

                return targetFC;
            }
            catch (Exception ex)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString() , (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                return null;
            }
            finally
            {
                workSpace = null;
                fields = null;
                fieldsEdit = null;
                spatialRef = null;
                field = null;
                fieldEdit = null;
                geometryDef = null;
                geometryDefEdit = null;
                pDataSet = null;
                targetFC = null;
            }
        }

        /// <summary>
        /// Makes a polygon element hollow with a black outline 2 wide by editing the element's
        /// current fill symbol and assigning it back; errors are shown and leave the element as it
        /// was.
        /// </summary>
        private void SetPolySymbology(ref IElement element)
        {
            IFillShapeElement fillElement;
            ISimpleFillSymbol simpleFillSymbol;
            ESRI.ArcGIS.Display.IColor newColor;
            ILineSymbol newline;

            try
            {

                fillElement = (IFillShapeElement)element;
                simpleFillSymbol = (ISimpleFillSymbol)fillElement.Symbol;

                //set the outline color to black
                newColor = new RgbColorClass();
                newColor.RGB = Color.Black.ToArgb();
                //set the fill style to hollow
                simpleFillSymbol.Style = esriSimpleFillStyle.esriSFSNull;



                //create a new black outline and to the fill symbol
                newline = new SimpleLineSymbolClass();
                newline.Color = newColor;
                newline.Width = 2;
                simpleFillSymbol.Outline = newline;

                fillElement.Symbol = simpleFillSymbol;
            }
            catch (Exception ex)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString() , (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                fillElement = null;
                simpleFillSymbol = null;
                newColor = null;
                newline = null;
            }



        }

        /// <summary>
        /// Gives a line element a new black simple line symbol 2 wide; errors are shown and leave
        /// the element as it was.
        /// </summary>
        private void SetLineSymbology(ref IElement element)
        {
            ILineElement lineElement;
            ESRI.ArcGIS.Display.IColor newColor;
            ILineSymbol newline;

            try
            {
                newColor = new RgbColorClass();
                newColor.RGB = Color.Black.ToArgb();

                newline = new SimpleLineSymbolClass();
                newline.Color = newColor;
                newline.Width = 2;

                lineElement = (ILineElement)(element);
                lineElement.Symbol = newline;
            }
            catch (Exception ex)
            {
                MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex.ToString() , (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }
            finally
            {
                newColor = null;
                newline = null;
                lineElement = null;
            }

        }


        /// <summary>
        /// Both buttons depend only on whether a layer is shown: they are disabled first and
        /// enabled again when the combo text is not empty.
        /// </summary>
        private void EnableContourRefresh()
        {
            //Default, then populate
            this.btnContourTool.Enabled = false;
            this.btnRefresh.Enabled = false;

            if (this.cboLayer.Text != "")
            {
                this.btnContourTool.Enabled = true;
                this.btnRefresh.Enabled = true;
            }
        }

        /// <summary>
        /// Reads band 0 of the raster into one pixel block of width × height cells starting at the
        /// top-left corner and returns its pixel array. Failures are not caught here.
        /// </summary>
        private System.Array ReadPixelDataFromRaster(ref IRaster Raster, double width, double height)
        {
            IPixelBlock3 pixelBlock3 = null;
            IPnt blockSize = null;
            IPnt tlc = null;
            IRasterBandCollection pRasterBandColl;
            IRasterProps rasterProps;
            IRawPixels pRawPixels = null;

            pRasterBandColl = (IRasterBandCollection)Raster;
            pRawPixels = (IRawPixels)pRasterBandColl.Item(0);
            rasterProps = (IRasterProps)pRawPixels;

            tlc = new PntClass();
            tlc.SetCoords(0, 0);
            blockSize = new PntClass();
            blockSize.SetCoords(width, height);
            pixelBlock3 = (IPixelBlock3)Raster.CreatePixelBlock(blockSize);
            Raster.Read(tlc, (IPixelBlock)pixelBlock3);

            System.Array pixelData = (System.Array)pixelBlock3.get_PixelData(0);

            return pixelData;
        }

        /// <summary>
        /// Opens the raster dataset again from its file path and reads the whole first band into
        /// one pixel block. The path is split into a directory, opened as a raster workspace, and a
        /// file name, opened as the dataset. A failure to create or fill the block shows the memory
        /// message naming the file and returns null; other errors are rethrown to
        /// AddContourGraphicNoSpatial, which shows them.
        /// </summary>
        private System.Array ReadPixelDataFromRasterDataset(string rasterFilePath, double width, double height)
        {

            IPixelBlock3 pixelBlock3 = null;
            IPnt blockSize = null;
            IPnt tlc = null;
            IRasterBandCollection pRasterBandColl;
            IRawPixels pRawPixels;
            System.Array pixelData;
            string Pathname = "";
            string Filename = "";

            IRasterWorkspace rasterWorkspace;
            IRasterDataset rasterDataset;
            IWorkspaceFactory2 workspaceFactory;

            try
            {
                System.IO.FileInfo rName = new System.IO.FileInfo(rasterFilePath);
                Pathname = rName.DirectoryName;
                //i.e. /Grid23 within the directory
                Filename = rName.Name;
                //i.e. Grid23 name of file

                workspaceFactory = new RasterWorkspaceFactoryClass();
                rasterWorkspace = (IRasterWorkspace)workspaceFactory.OpenFromFile(Pathname, 0);
                rasterDataset = rasterWorkspace.OpenRasterDataset(Filename);

                pRasterBandColl = (IRasterBandCollection)rasterDataset;
                pRawPixels = (IRawPixels)pRasterBandColl.Item(0);

                tlc = new PntClass();
                tlc.SetCoords(0, 0);
                blockSize = new PntClass();
                blockSize.SetCoords(width, height);

                try
                {

                    pixelBlock3 = (IPixelBlock3)pRawPixels.CreatePixelBlock(blockSize);
                }
                catch (Exception)
                {
                    string strMsg;
                    strMsg = (string)_resourceManager.GetResource(c_resources, "NoMemory");
                    MessageBox.Show(string.Format(strMsg, Filename), (string)_resourceManager.GetResource(c_resources, "FormName"));

                    return null;
                }

                try
                {
                    pRawPixels.Read(tlc, (IPixelBlock)pixelBlock3);
                }
                catch (Exception)
                {
                    string strMsg;
                    strMsg = (string)_resourceManager.GetResource(c_resources, "NoMemory");
                    MessageBox.Show(string.Format(strMsg, Filename), (string)_resourceManager.GetResource(c_resources, "FormName"));

                    return null;
                }
                // The caller converts this array to float[,] and indexes it [column, row].
                pixelData = (System.Array)pixelBlock3.get_PixelData(0);
                return pixelData;

            }

            catch (Exception)
            {
                throw;

            }
            finally
            {

                pixelBlock3 = null;
                rasterDataset = null;
                rasterWorkspace = null;
                workspaceFactory = null;
            }


        }

        /// <summary>
        /// Copies a two-dimensional pixel array of any numeric element type into a float array of
        /// the same shape, keeping [column, row] indexing. Doubles are rounded to the nearest
        /// float, e.g. 0.1 becomes about 0.100000001; an array that is not two-dimensional makes
        /// GetLength(1) throw.
        /// </summary>
        private static float[,] ToFloatPixels(System.Array data)
        {
            float[,] result = new float[data.GetLength(0), data.GetLength(1)];
            for (int i = 0; i < data.GetLength(0); i++)
                for (int j = 0; j < data.GetLength(1); j++)
                    result[i, j] = Convert.ToSingle(data.GetValue(i, j));
            return result;
        }

        /// <summary>
        /// Contours grid d at the nc levels in z and appends one segment per crossed triangle to
        /// segmentList; the quick range test reads only z[0] and z[nc-1], so z must be ascending.
        /// Each cell is split into four triangles meeting at its centre, whose value is the corner
        /// average. The signs of a triangle's corners against the level choose a case naming which
        /// corners or edge crossings the segment joins. Returns the number of segments added, in
        /// grid units from x and y.
        /// </summary>
        private int ConrecContour(ref float[,] d, int ilb, int iub, int jlb, int jub, ref double[] x, ref double[] y, int nc, ref double[] z, ref List<ConrecSegment> segmentList)
        {
            int i, j, k, m;
            double dmin, dmax;

            int m1;
            int m2;
            int m3;
            int case_value;
            double x1 = 0;
            double x2 = 0;
            double y1 = 0;
            double y2 = 0;
            double[] h = new double[5];
            int[] sh = new int[5];
            double[] xh = new double[5];
            double[] yh = new double[5];
            double temp1, temp2;
            ConrecSegment tempSegment;

            int connectCount = 0;

            // Corner offsets for m = 1 to 4: (i,j), (i+1,j), (i+1,j+1), (i,j+1), going round the
            // cell.
            int[] im = { 0, 1, 1, 0 };
            int[] jm = { 0, 0, 1, 1 };
            // Indexed by the signs of the three triangle vertices plus one (0 below, 1 on, 2 above
            // the level), giving a case for the switch below. With the first vertex above and the
            // other two below, castab[2,0,0] is 9: a segment between the two edges leaving the
            // first vertex.
            int[, ,] castab = { { { 0, 0, 8 }, { 0, 2, 5 }, { 7, 6, 9 } }, { { 0, 3, 4 }, { 1, 3, 1 }, { 4, 3, 0 } }, { { 9, 6, 7 }, { 5, 2, 0 }, { 8, 0, 0 } } };

            // Rows run from jub-1 down to jlb and columns from ilb to iub-1, so each cell's right
            // and upper neighbours exist; the order only affects the order of segments in the
            // list.
            for (j = (jub - 1); j >= jlb; j--)
            {
                for (i = ilb; i <= (iub - 1); i++)
                {
                    // only cells whose corners are not all equal can hold a contour
                    if ((d[i, j] != d[i, j + 1]) || (d[i, j] != d[i + 1, j]) || (d[i, j] != d[i + 1, j + 1]))
                    {
                        //min is the min of the minimum of the column 1 and 2
                        temp1 = Math.Min(d[i, j], d[i, j + 1]);
                        temp2 = Math.Min(d[i + 1, j], d[i + 1, j + 1]);
                        dmin = Math.Min(temp1, temp2);

                        //max is the max of the maximum of the column 1 and 2
                        temp1 = Math.Max(d[i, j], d[i, j + 1]);
                        temp2 = Math.Max(d[i + 1, j], d[i + 1, j + 1]);
                        dmax = Math.Max(temp1, temp2);

                        // Cells whose value range cannot include any level are skipped before the
                        // per-level work.
                        if (dmax >= z[0] && dmin <= z[nc - 1])
                        {
                            for (k = 0; k < nc; k++)
                            {
                                if ((z[k] >= dmin) && (z[k] <= dmax))
                                {
                                    // 'h' is the difference between the raster value at a corner (or the cell centre at 0)
                                    // and the contour level; positive means above the contour, negative below it.
                                    for (m = 4; m >= 0; m--)
                                    {
                                        if (m > 0)
                                        {
                                            h[m] = d[i + im[m - 1], j + jm[m - 1]] - z[k];
                                            xh[m] = x[i + im[m - 1]];
                                            yh[m] = y[j + jm[m - 1]];
                                        }
                                        else
                                        {
                                            // Example: corner differences 2, -1, -1 and 4 give a
                                            // centre value of 0.25 × 4 = 1.
                                            h[0] = 0.25 * (h[1] + h[2] + h[3] + h[4]);
                                            xh[0] = 0.5 * (x[i] + x[i + 1]);
                                            yh[0] = 0.5 * (y[j] + y[j + 1]);
                                        }

                                        if (h[m] > 0)
                                        {
                                            sh[m] = 1;
                                        }
                                        else if (h[m] < 0)
                                        {
                                            sh[m] = -1;
                                        }
                                        else
                                        {
                                            sh[m] = 0;
                                        }
                                    }

                                    // each triangle is made of two corners and the cell centre
                                    for (m = 1; m <= 4; m++)
                                    {
                                        // The triangles are (m, centre, m+1), with the fourth
                                        // wrapping back to corner 1.
                                        m1 = m;
                                        m2 = 0;
                                        if (m != 4)
                                        {
                                            m3 = m + 1;
                                        }
                                        else
                                        {
                                            m3 = 1;
                                        }

                                        //A case_value of 0 means no contour crosses this triangle
                                        case_value = castab[sh[m1] + 1, sh[m2] + 1, sh[m3] + 1];
                                        if (case_value != 0)
                                        {
                                            switch (case_value)
                                            {
                                                // Cases 1 to 3 join two vertices that lie on the
                                                // level, 4 to 6 join one vertex on the level to the
                                                // crossing on the opposite edge, and 7 to 9 join two
                                                // edge crossings.
                                                case 1:
                                                    x1 = xh[m1];
                                                    y1 = yh[m1];
                                                    x2 = xh[m2];
                                                    y2 = yh[m2];
                                                    break;
                                                case 2:
                                                    x1 = xh[m2];
                                                    y1 = yh[m2];
                                                    x2 = xh[m3];
                                                    y2 = yh[m3];
                                                    break;
                                                case 3:
                                                    x1 = xh[m3];
                                                    y1 = yh[m3];
                                                    x2 = xh[m1];
                                                    y2 = yh[m1];
                                                    break;
                                                case 4:
                                                    x1 = xh[m1];
                                                    y1 = yh[m1];
                                                    x2 = xsect(m2, m3, ref h, ref xh);
                                                    y2 = ysect(m2, m3, ref h, ref yh);
                                                    break;
                                                case 5:
                                                    x1 = xh[m2];
                                                    y1 = yh[m2];
                                                    x2 = xsect(m3, m1, ref h, ref xh);
                                                    y2 = ysect(m3, m1, ref h, ref yh);
                                                    break;
                                                case 6:
                                                    x1 = xh[m3];
                                                    y1 = yh[m3];
                                                    x2 = xsect(m1, m2, ref h, ref xh);
                                                    y2 = ysect(m1, m2, ref h, ref yh);
                                                    break;
                                                case 7:
                                                    x1 = xsect(m1, m2, ref h, ref xh);
                                                    y1 = ysect(m1, m2, ref h, ref yh);
                                                    x2 = xsect(m2, m3, ref h, ref xh);
                                                    y2 = ysect(m2, m3, ref h, ref yh);
                                                    break;
                                                case 8:
                                                    x1 = xsect(m2, m3, ref h, ref xh);
                                                    y1 = ysect(m2, m3, ref h, ref yh);
                                                    x2 = xsect(m3, m1, ref h, ref xh);
                                                    y2 = ysect(m3, m1, ref h, ref yh);
                                                    break;
                                                case 9:
                                                    ////LOCATION OF SEGMENT STARTING POINT:
                                                    x1 = xsect(m3, m1, ref h, ref xh);
                                                    y1 = ysect(m3, m1, ref h, ref yh);

                                                    ////LOCATION OF SEGMENT ENDING POINT:
                                                    x2 = xsect(m1, m2, ref h, ref xh);
                                                    y2 = ysect(m1, m2, ref h, ref yh);
                                                    break;
                                                default:
                                                    break;
                                            }

                                            // Ends are hashed here so chaining can match them by
                                            // integer key; rounding to 1/10000 of a cell lets
                                            // nearly equal ends computed from neighbouring cells
                                            // share a key.
                                            tempSegment = new ConrecSegment();
                                            tempSegment.HashCode1 = GenerateHash(ref x1, ref y1);
                                            tempSegment.HashCode2 = GenerateHash(ref x2, ref y2);
                                            tempSegment.x1 = x1;
                                            tempSegment.y1 = y1;
                                            tempSegment.x2 = x2;
                                            tempSegment.y2 = y2;
                                            tempSegment.ContourLevel = nc;
                                            tempSegment.Used = false;
                                            connectCount++;

                                            segmentList.Add(tempSegment);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return connectCount;
        }

        /// <summary>
        /// Finds the straight-line intercept on the edge of a triangle in the X direction.
        /// </summary>
        /// <param name="p1">Point 1</param>
        /// <param name="p2">Point 2</param>
        /// <param name="h">Height differences from the contour level</param>
        /// <param name="xh">X coordinates of the points</param>
        /// <returns>Coordinate in X direction where contour segment intercepts side</returns>
        private double xsect(int p1, int p2, ref double[] h, ref double[] xh)
        {
            // Linear interpolation of where h crosses zero between the two points: h 2 at x 3 and
            // h -1 at x 3.5 give (-1·3 − 2·3.5)/(−1 − 2) = 3.333, two thirds of the way along.
            double leXsect = (h[p2] * xh[p1] - h[p1] * xh[p2]) / (h[p2] - h[p1]);
            return leXsect;
        }

        /// <summary>
        /// Finds the straight-line intercept on the edge of a triangle in the Y direction.
        /// </summary>
        /// <param name="p1">Point 1</param>
        /// <param name="p2">Point 2</param>
        /// <param name="h">Height differences from the contour level</param>
        /// <param name="yh">Y coordinates of the points</param>
        /// <returns>Coordinate in Y direction where contour segment intercepts side</returns>
        private double ysect(int p1, int p2, ref double[] h, ref double[] yh)
        {
            // Same interpolation for y: h 2 at y 5 and h -2 at y 4 give (−2·5 − 2·4)/(−2 − 2) =
            // 4.5, halfway.
            double leYsect = (h[p2] * yh[p1] - h[p1] * yh[p2]) / (h[p2] - h[p1]);
            return leYsect;
        }

        ////Takes in two pixel points and makes ready for use in an integer based hashtable for indexing:
        private long GenerateHash(ref double xpos, ref double ypos)
        {
            long xtemp = 0;
            long ytemp = 0;
            long returnHash = 0;

            // Both coordinates are scaled by 10000 and rounded (Convert.ToInt64 rounds halves to
            // even), then x is shifted by 10^8: x 3.5 and y 7.25 give 35000 × 100000000 + 72500 =
            // 3500000072500. Keys stay distinct while the scaled y is non-negative and below
            // 100000000, that is for grid y from 0 to under 10000.
            xtemp = System.Convert.ToInt64(xpos * 10000);
            ytemp = System.Convert.ToInt64(ypos * 10000);
            returnHash = xtemp * 100000000 + ytemp;

            return returnHash;
        }

        private double ConvertPixelLocationToCoordinate(ref double realBase, ref double cellsize, double pixelPos)
        {
            // Converts a grid position (a cell centre at a whole position) to map units. For
            // example, a base of 1000, a cell size of 50 and a position of 3.5 give 1200. The same
            // cell size is passed for both X and Y.
            return realBase + ((pixelPos + 0.5) * cellsize);
        }

        /// <summary>
        /// Joins Conrec segments into polylines by matching end keys and converts their points to
        /// map coordinates. Each unused segment starts a polyline; the forward pass scans for an
        /// unused segment sharing the current end key, appends its far point and moves the end on,
        /// and the backward pass does the same from the start key, inserting points at the front. A
        /// closed contour is used up by the forward pass and ends on its starting point. Returns
        /// the polyline count; every scan restarts at index 0.
        /// </summary>
        private int BuildPolylinesFromConrecSegments(ref double XRealMin, ref double YRealMin, ref double cellSize, ref ISpatialReference rasterSpatialReference, ref List<ConrecSegment> segmentList, ref IGeometryCollection lineCollection, ref ISpatialReference activeViewSpatialReference)
        {
            int numberOfSegments = 0;
            int polylineSegments = 0;
            int polylinesCreated = 0;
            long hashVal1;
            long hashVal2;

            bool ValLinesFound;

            ConrecSegment tempSegment;
            IPoint tempPoint;
            IPolyline tempPolyline;
            object missing = Type.Missing;
            object misval = (int)(0);

            numberOfSegments = segmentList.Count;

            for (int index = 0; index < numberOfSegments; index++)
            {

                if (!segmentList[index].Used)
                {
                    tempPolyline = new PolylineClass();
                    tempPolyline.SpatialReference = rasterSpatialReference;
                    IPointCollection4 polyLinePoints = (IPointCollection4)tempPolyline;
                    polylineSegments = 1;

                    tempPoint = new PointClass();
                    tempPoint.SpatialReference = rasterSpatialReference;
                    tempPoint.X = ConvertPixelLocationToCoordinate(ref XRealMin, ref cellSize, segmentList[index].x1);
                    tempPoint.Y = ConvertPixelLocationToCoordinate(ref YRealMin, ref cellSize, segmentList[index].y1);
                    polyLinePoints.AddPoint(tempPoint, ref missing, ref missing);

                    tempPoint = new PointClass();
                    tempPoint.SpatialReference = rasterSpatialReference;
                    tempPoint.X = ConvertPixelLocationToCoordinate(ref XRealMin, ref cellSize, segmentList[index].x2);
                    tempPoint.Y = ConvertPixelLocationToCoordinate(ref YRealMin, ref cellSize, segmentList[index].y2);
                    polyLinePoints.AddPoint(tempPoint, ref missing, ref missing);

                    // ConrecSegment is a struct, so the list element is copied, changed and
                    // written back; setting Used on the copy alone would leave the list unchanged.
                    tempSegment = segmentList[index];
                    tempSegment.Used = true;
                    segmentList[index] = tempSegment;

                    hashVal1 = segmentList[index].HashCode1;
                    hashVal2 = segmentList[index].HashCode2;

                    ////make first end..

                    ValLinesFound = true;
                    while (ValLinesFound)
                    {
                        ValLinesFound = false;
                        for (int index2 = 0; index2 < numberOfSegments; index2++)
                        {

                            if (index2 != index && !segmentList[index2].Used)
                            {
                                if (hashVal2 == segmentList[index2].HashCode1)
                                {
                                    tempSegment = segmentList[index2];
                                    tempSegment.Used = true;
                                    segmentList[index2] = tempSegment;

                                    hashVal2 = segmentList[index2].HashCode2;

                                    tempPoint = new PointClass();
                                    tempPoint.SpatialReference = rasterSpatialReference;
                                    tempPoint.X = ConvertPixelLocationToCoordinate(ref XRealMin, ref cellSize, segmentList[index2].x2);
                                    tempPoint.Y = ConvertPixelLocationToCoordinate(ref YRealMin, ref cellSize, segmentList[index2].y2);
                                    polyLinePoints.AddPoint(tempPoint, ref missing, ref missing);

                                    ValLinesFound = true;
                                    polylineSegments++;
                                    break;
                                }
                                else if (hashVal2 == segmentList[index2].HashCode2)
                                {
                                    // If match found then order points for second segment is in the wrong order.
                                    tempSegment = segmentList[index2];
                                    tempSegment.Used = true;
                                    segmentList[index2] = tempSegment;

                                    // This segment is walked from its second end, so its first end
                                    // becomes the new open end.
                                    hashVal2 = segmentList[index2].HashCode1;

                                    tempPoint = new PointClass();
                                    tempPoint.SpatialReference = rasterSpatialReference;
                                    tempPoint.X = ConvertPixelLocationToCoordinate(ref XRealMin, ref cellSize, segmentList[index2].x1);
                                    tempPoint.Y = ConvertPixelLocationToCoordinate(ref YRealMin, ref cellSize, segmentList[index2].y1);
                                    polyLinePoints.AddPoint(tempPoint, ref missing, ref missing);

                                    ValLinesFound = true;
                                    polylineSegments++;
                                    break;
                                }
                            }

                        }
                    }

                    ////make other end ...
                    hashVal2 = hashVal1;
                    // The backward pass starts from the starting key of the seed segment.
                    ValLinesFound = true;
                    while (ValLinesFound)
                    {
                        ValLinesFound = false;
                        for (int index2 = 0; index2 < numberOfSegments; index2++)
                        {

                            if (index2 != index && !segmentList[index2].Used)
                            {
                                if (hashVal2 == segmentList[index2].HashCode1)
                                {
                                    tempSegment = segmentList[index2];
                                    tempSegment.Used = true;
                                    segmentList[index2] = tempSegment;

                                    hashVal2 = segmentList[index2].HashCode2;

                                    tempPoint = new PointClass();
                                    tempPoint.SpatialReference = rasterSpatialReference;
                                    tempPoint.X = ConvertPixelLocationToCoordinate(ref XRealMin, ref cellSize, segmentList[index2].x2);
                                    tempPoint.Y = ConvertPixelLocationToCoordinate(ref YRealMin, ref cellSize, segmentList[index2].y2);
                                    // misval is 0 used as the before index, so each point is
                                    // inserted at the front and the polyline keeps its order from
                                    // the far start to the far end.
                                    polyLinePoints.AddPoint(tempPoint, ref misval, ref missing);

                                    ValLinesFound = true;
                                    polylineSegments++;
                                    break;
                                }
                                else if (hashVal2 == segmentList[index2].HashCode2)
                                {

                                    // If match found then order points for second segment is in the wrong order.
                                    tempSegment = segmentList[index2];
                                    tempSegment.Used = true;
                                    segmentList[index2] = tempSegment;

                                    hashVal2 = segmentList[index2].HashCode1;

                                    tempPoint = new PointClass();
                                    tempPoint.SpatialReference = rasterSpatialReference;
                                    tempPoint.X = ConvertPixelLocationToCoordinate(ref XRealMin, ref cellSize, segmentList[index2].x1);
                                    tempPoint.Y = ConvertPixelLocationToCoordinate(ref YRealMin, ref cellSize, segmentList[index2].y1);
                                    polyLinePoints.AddPoint(tempPoint, ref misval, ref missing);

                                    ValLinesFound = true;
                                    polylineSegments++;
                                    break;
                                }
                            }

                        }
                    }

                    ////at this point we have a polyline
                    lineCollection.AddGeometry(tempPolyline, ref missing, ref missing);


                    polylineSegments = 0;
                    polylinesCreated++;
                }
            }

            return polylinesCreated;
        }

        /// <summary>
        /// Appends cross-shaped segment pairs at the four grid corners (0,0), (ncols,0), (0,nrows)
        /// and (ncols,nrows) and returns the new list length; nrows is used as y and ncols as x.
        /// </summary>
        private int GenerateRasterSegmentList(int nrows, int ncols, ref List<ConrecSegment> segmentList)
        {
            double floatI;
            double floatJ;
            floatI = nrows;
            floatJ = ncols;

            //////add new segments:
            GenerateSegmentCrossAtXY(0, 0, ref segmentList);
            GenerateSegmentCrossAtXY(floatJ, 0, ref segmentList);
            GenerateSegmentCrossAtXY(0, floatI, ref segmentList);
            GenerateSegmentCrossAtXY(floatJ, floatI, ref segmentList);

            return segmentList.Count;
        }

        /// <summary>
        /// Adds two segments of length 2 centred on the position, one horizontal from x-1 to x+1
        /// and one vertical from y-1 to y+1, with ends hashed like Conrec segments; at (0,0) the
        /// ends are (-1,0), (1,0) and (0,-1), (0,1).
        /// </summary>
        private void GenerateSegmentCrossAtXY(double xpos, double ypos, ref List<ConrecSegment> segmentList)
        {
            ConrecSegment newSegment;
            double tempXPos1 = 0;
            double tempXPos2 = 0;
            double tempYPos1 = 0;
            double tempYPos2 = 0;

            //horizontal
            newSegment = new ConrecSegment();

            tempXPos1 = xpos - 1;
            tempXPos2 = xpos + 1;
            tempYPos1 = ypos;
            tempYPos2 = ypos;

            newSegment.HashCode1 = GenerateHash(ref tempXPos1, ref tempYPos1);
            newSegment.HashCode2 = GenerateHash(ref tempXPos2, ref tempYPos2);
            newSegment.x1 = tempXPos1;
            newSegment.y1 = tempYPos1;
            newSegment.x2 = tempXPos2;
            newSegment.y2 = tempYPos2;
            newSegment.Used = false;
            segmentList.Add(newSegment);

            //vertical
            newSegment = new ConrecSegment();

            tempXPos1 = xpos;
            tempXPos2 = xpos;
            tempYPos1 = ypos - 1;
            tempYPos2 = ypos + 1;

            newSegment.HashCode1 = GenerateHash(ref tempXPos1, ref tempYPos1);
            newSegment.HashCode2 = GenerateHash(ref tempXPos2, ref tempYPos2);
            newSegment.x1 = tempXPos1;
            newSegment.y1 = tempYPos1;
            newSegment.x2 = tempXPos2;
            newSegment.y2 = tempYPos2;
            newSegment.Used = false;
            segmentList.Add(newSegment);
        }

        /// <summary>
        /// Returns the first transformation on the map that links the two geographic factory codes
        /// in either direction, or null if there is none. The direction reported by Next is not
        /// returned; the direction matching the two codes is kept for CreateGroupElement3.
        /// </summary>
        private IGeoTransformation GetGGSTransformation(ref IMxDocument mxDocument, ref int fromGCS, ref int toGCS)
        {
            IMap map = mxDocument.FocusMap;
            IMapGeographicTransformations mapGeographicTransformations = (IMapGeographicTransformations)map;
            IGeoTransformationOperationSet gtopset = mapGeographicTransformations.GeographicTransformations;
            // Reset puts the enumeration at the first stored transformation; the loop ends when
            // Next yields null.
            gtopset.Reset();
            esriTransformDirection esriTransFormDirection;
            IGeoTransformation geoTransformation;
            gtopset.Next(out esriTransFormDirection, out geoTransformation);
            while (geoTransformation != null)
            {
                ISpatialReference fromSpatialReference, toSpatialReference;
                geoTransformation.GetSpatialReferences(out fromSpatialReference, out toSpatialReference);
                if (fromSpatialReference.FactoryCode == fromGCS & toSpatialReference.FactoryCode == toGCS)
                {
                    m_geoTransformDirection = esriTransformDirection.esriTransformForward;
                    return geoTransformation;

                }
                else if (fromSpatialReference.FactoryCode == toGCS & toSpatialReference.FactoryCode == fromGCS)
                {
                    m_geoTransformDirection = esriTransformDirection.esriTransformReverse;
                    return geoTransformation;
                }
                gtopset.Next(out esriTransFormDirection, out geoTransformation);
            }
            return null;
        }


        #endregion

        #region Utility Functions

        /// <summary>
        /// Shared redraw for the up-down and the slider: syncs the slider to the up-down rounded to
        /// a whole number (Convert.ToInt32 rounds halves to even, so 12.5 gives 12 and 13.5 gives
        /// 14), draws with the busy cursor and then updates OK.
        /// </summary>
        private void createContours()
        {

            IMouseCursor pMouseCursor = new MouseCursorClass();
            pMouseCursor.SetCursor(2);
            this.slider.Value = System.Convert.ToInt32(nudValue.Value);
            AddContourGraphicNoSpatial();
            pMouseCursor.SetCursor(0);
            this.EnableSave();
        }
        #endregion

        #region Slider Methods
        /// <summary>
        /// Dragging only copies values into the up-down; the contour is drawn once when the mouse
        /// button is released.
        /// </summary>
        private void slider_MouseUp(object sender, MouseEventArgs e)
        {
            createContours();
        }
        #endregion

        #region Form generated Code

        private System.Windows.Forms.Label lblLayer;
        private System.Windows.Forms.ComboBox cboLayer;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Button btnHelp;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.NumericUpDown nudValue;
        private System.Windows.Forms.Button btnContourTool;
        private System.Windows.Forms.Button btnRefresh;
        private System.Windows.Forms.TrackBar slider;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Designer layout: the up-down shows two decimals and starts at 5, the slider runs from 0
        /// to 100 in ticks of 10 and starts at 5, and btnCancel is the form's CancelButton, so Esc
        /// runs btnCancel_Click.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCAContour));
            this.lblLayer = new System.Windows.Forms.Label();
            this.cboLayer = new System.Windows.Forms.ComboBox();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnHelp = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.nudValue = new System.Windows.Forms.NumericUpDown();
            this.btnContourTool = new System.Windows.Forms.Button();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.slider = new System.Windows.Forms.TrackBar();
            ((System.ComponentModel.ISupportInitialize)(this.nudValue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.slider)).BeginInit();
            this.SuspendLayout();
            // 
            // lblLayer
            // 
            resources.ApplyResources(this.lblLayer, "lblLayer");
            this.lblLayer.Name = "lblLayer";
            // 
            // cboLayer
            // 
            this.cboLayer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cboLayer, "cboLayer");
            this.cboLayer.Name = "cboLayer";
            this.cboLayer.SelectedIndexChanged += new System.EventHandler(this.cboLayer_SelectedIndexChanged);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "");
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnHelp
            // 
            resources.ApplyResources(this.btnHelp, "btnHelp");
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // nudValue
            // 
            this.nudValue.DecimalPlaces = 2;
            resources.ApplyResources(this.nudValue, "nudValue");
            this.nudValue.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            131072});
            this.nudValue.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.nudValue.Name = "nudValue";
            this.nudValue.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.nudValue.ValueChanged += new System.EventHandler(this.nudValue_ValueChanged);
            this.nudValue.Validated += new System.EventHandler(this.nudValue_Validated);
            // 
            // btnContourTool
            // 
            resources.ApplyResources(this.btnContourTool, "btnContourTool");
            this.btnContourTool.Name = "btnContourTool";
            this.btnContourTool.Click += new System.EventHandler(this.btnContourTool_Click);
            // 
            // btnRefresh
            // 
            resources.ApplyResources(this.btnRefresh, "btnRefresh");
            this.btnRefresh.Name = "btnRefresh";
            // 
            // slider
            // 
            resources.ApplyResources(this.slider, "slider");
            this.slider.Maximum = 100;
            this.slider.Name = "slider";
            this.slider.TickFrequency = 10;
            this.slider.Value = 5;
            this.slider.Scroll += new System.EventHandler(this.slider_Scroll);
            this.slider.MouseUp += new System.Windows.Forms.MouseEventHandler(this.slider_MouseUp);
            // 
            // frmCAContour
            // 
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnContourTool);
            this.Controls.Add(this.slider);
            this.Controls.Add(this.btnRefresh);
            this.Controls.Add(this.nudValue);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lblLayer);
            this.Controls.Add(this.cboLayer);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "frmCAContour";
            this.ShowInTaskbar = false;
            this.VisibleChanged += new System.EventHandler(this.frmCAContour_VisibleChanged);
            ((System.ComponentModel.ISupportInitialize)(this.nudValue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.slider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        
        protected override bool ProcessKeyPreview(ref Message m)
        {
            // Tab moves between the form's controls; everything else goes to the base handler
            if ((int)m.Msg == 256 && (Keys)((int)(IntPtr)m.WParam & 65535) == Keys.Tab)
            {
                // ProcessTabKey(true) moves forward through the tab order, and its result tells
                // whether the key was handled.
                return this.ProcessTabKey(true);
            } else
                return base.ProcessKeyPreview(ref m);
        }
        #endregion
    }
}
