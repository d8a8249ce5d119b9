/*
 * Shows a data clock in a page layout control inside a window that is owned by the ArcMap main
 * window, and keeps the clock's highlighted segments in step with the selection on a source
 * feature layer. The constructor places the clock layers, title, legend, counts and annotation on
 * the page through CADataClockCreator, then hooks the source layer's selection events, the page's
 * element selection events and the document close event. The Closing handler unhooks the same
 * delegates. When the source selection changes, SelectBySegment reads each selected record's date
 * and time through CADateTimeUtility and selects every clock feature whose segment label matches
 * it. Toolbar clicks either switch the current tool between pointer, identify and feature select,
 * or run a one-shot command against the page layout control; the element selection handler enables
 * the items of the right-click menu that the pointer mode shows.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Geometry;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Tools.DataClock;

namespace ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration.Dataclock
{
   /// <summary>
   /// The Data Clock show window.
   /// </summary>
   public partial class frmCADataClockShow : System.Windows.Forms.Form
   {
      /// <summary>
      /// Resource set name for this window's texts and images; shared messages come from the
      /// "CrimeAnalyst" set instead.
      /// </summary>
      private const string c_resources = "DataClock";
      private const string c_timeField = "TIME_ID";
      private const string c_incidentsField = "Incidents";

      /// <summary>
      /// Host application; its hWnd sets the window's owner and its Document raises the close event
      /// that shuts this window.
      /// </summary>
      IApplication m_app = null;
      long ArcMaphWnd;

      /// <summary>
      /// The source layer, its selection and the date field layout passed to the constructor.
      /// SelectBySegment and the read-only properties use them, and Dispose sets the reference-type
      /// ones to null.
      /// </summary>
      IFeatureLayer m_featureLayer;
      ISelectionSet m_selectionSet;
      DateFieldIndexes m_dateFieldIndexes;
      DateFieldTypes m_dateFieldTypes;
      bool m_separateDate;
      CAApplicationSettings m_appSettings;
      /// <summary>
      /// Event sources and the close delegate are kept in fields so that the Closing handler can
      /// remove exactly the handlers the constructor added.
      /// </summary>
      IFeatureLayerSelectionEvents_Event dFSelection;
      ISelectionEvents_Event dElementSelection;
      CAResourceManager _resourceManager;
      DataClockStyle _dataClockStyle;
      IDocumentEvents_CloseDocumentEventHandler closeDocE;

      #region Constructor

      /// <summary>
      /// Shows a data clock: the clock layers go into the page layout's focus map (the clock
      /// layer at index 0) and the title, legend, record counts and annotation are laid out on
      /// the page as for the exported picture.
      /// </summary>
      public frmCADataClockShow(IApplication app, DataClockStyle dataClockStyle, IFeatureLayer clockFLayer, IFeatureLayer outerFLayer,
         IAnnotationLayer annoLayerDays, IAnnotationLayer annoLayerTimes, string title, IFeatureLayer featureLayer, ISelectionSet selectionSet,
         DateFieldIndexes dateFieldIndexes, DateFieldTypes dateFieldTypes, bool separateDate, CAApplicationSettings appSettings,
         int processedRecordsCount, int excludedRecordsCount)
      {
         // Must run first, because every statement below uses the designer-created controls.
         InitializeComponent();
         _resourceManager = CAResourceManager.Instance;
         m_app = app;
         ArcMaphWnd = m_app.hWnd;
         _dataClockStyle = dataClockStyle;
         m_featureLayer = featureLayer;
         m_selectionSet = selectionSet;
         m_dateFieldIndexes = dateFieldIndexes;
         m_dateFieldTypes = dateFieldTypes;
         m_separateDate = separateDate;
         m_appSettings = appSettings;

         SetToolbarButtonsProperties();
         // Pool command 0 is the pointer (element select) tool that the toolbar buttons go back to.
         axToolbarControl1.SetBuddyControl(axPageLayoutControl);
         // The buddy link makes the toolbar's tools act on the page layout. The select tool is
         // added with no other items, so it becomes the command that get_Command(0) returns below
         // and in the toolbar handler.
         axToolbarControl1.AddItem("esriControls.ControlsSelectTool", -1, -1, false, 0, esriCommandStyles.esriCommandStyleIconOnly);
         axPageLayoutControl.CurrentTool = (ITool)axToolbarControl1.CommandPool.get_Command(0);

         double mapElementYMinDelta, mapElementMoveVector, annotationMoveVector;
         double xminLegend, yminLegend, xmaxLegend, ymaxLegend, xTitle, yTitle, xText, yText;
         bool centreText, splitText;
         int controlWidth, controlHeight;
         // Returns the window size and every page position for the chosen clock style; all the
         // layout steps below use these out values.
         CADataClockCreator.GetDefaultSizeInfo(axPageLayoutControl, dataClockStyle, out controlWidth, out controlHeight,
            out xTitle, out yTitle, out xminLegend, out yminLegend, out xmaxLegend, out ymaxLegend,
            out mapElementYMinDelta, out mapElementMoveVector, out annotationMoveVector,
            out xText, out yText, out centreText, out splitText);
         Width = controlWidth;
         // The toolbar and status bar heights are added on top of the clock area's height.
         Height = controlHeight + toolBar.Height + statusBar.Height;

         IActiveView currentView = axPageLayoutControl.ActiveView;
         // The Hour24 style has no outer ring layer. The clock layer is added last so that it ends
         // up at index 0, the index that ClearClockSelection and SelectBySegment read it from.
         if (dataClockStyle != DataClockStyle.Hour24)
         {
            currentView.FocusMap.AddLayer(outerFLayer);
         }
         currentView.FocusMap.AddLayer(clockFLayer);
         currentView.FocusMap.MapUnits = ESRI.ArcGIS.esriSystem.esriUnits.esriMeters;

         IGraphicsContainer graphicsContainer = axPageLayoutControl.GraphicsContainer;
         // The title is added before the map frame search below, so the loop walks past it and any
         // other non-frame elements.
         CADataClockCreator.AddTitle3(graphicsContainer, currentView, title, xTitle, yTitle, centreText);
         graphicsContainer.Reset();
         IElement mapFrameElement = graphicsContainer.Next();
         while (mapFrameElement != null)
         {
            if (mapFrameElement is IMapFrame)
            {
               IMapFrame mapFrame = (IMapFrame)mapFrameElement;
               mapFrame.ExtentType = esriExtentTypeEnum.esriExtentBounds;
               // Map bounds start from the time annotation extent, grown by 20% about its centre.
               // For example, 0..10 on both axes becomes -1..11, then -1.1..10.9 in x and -0.9 +
               // mapElementYMinDelta..11.1 in y.
               IEnvelope env = ((IGeoDataset)annoLayerTimes).Extent;
               env.Expand(1.2, 1.2, true);
               env.PutCoords(env.XMin - 0.1, env.YMin + 0.1 + mapElementYMinDelta, env.XMax - 0.1, env.YMax + 0.1);
               mapFrame.MapBounds = env;
               // The frame itself fills 90% of the control's extent, centred.
               env = axPageLayoutControl.Extent;
               env.Expand(0.9, 0.9, true);
               mapFrameElement.Geometry = env;
               mapFrame.Border = null;
               // The visible map area moves down by 0.2 units, so the clock is drawn 0.2 units
               // higher inside the frame.
               env = mapFrame.MapBounds;
               env.PutCoords(env.XMin, env.YMin - 0.2, env.XMax, env.YMax - 0.2);
               mapFrame.MapBounds = env;
               // A zero vector means the style needs no shift, so the move is skipped.
               if (mapElementMoveVector != 0)
               {
                  ((ITransform2D)mapFrameElement).Move(0, mapElementMoveVector);
               }
               // The legend is tied to this frame and drawn in the page's units; the last argument
               // tells the creator whether the clock is the Hour24 style.
               CADataClockCreator.AddLegend(graphicsContainer, currentView, mapFrame, xminLegend, yminLegend, xmaxLegend, ymaxLegend, axPageLayoutControl.PageLayout.Page.Units, dataClockStyle == DataClockStyle.Hour24);
               // Only the first map frame is laid out.
               break;
            }
            mapFrameElement = graphicsContainer.Next();
         }
         // Writes the processed and excluded record counts as page text at the style's text
         // position.
         CADataClockCreator.AddFormatMetrics(graphicsContainer, currentView, excludedRecordsCount, processedRecordsCount, xText, yText, centreText, splitText);
         // The time labels and day labels become page graphics, shifted by the same annotation
         // vector, so they stay on the page without the annotation layers being added to the map.
         CADataClockCreator.AddAnnotationFeaturesAsGraphics((IActiveView)currentView.FocusMap, currentView, graphicsContainer, annoLayerTimes, annotationMoveVector);
         CADataClockCreator.AddAnnotationFeaturesAsGraphics((IActiveView)currentView.FocusMap, currentView, graphicsContainer, annoLayerDays, annotationMoveVector);

         // The clock follows the selection of the source layer, the element menu follows the
         // element selection, and the window closes with the document.
         dFSelection = (IFeatureLayerSelectionEvents_Event)m_featureLayer;
         dFSelection.FeatureLayerSelectionChanged += dFSelection_FeatureLayerSelectionChanged;
         dElementSelection = (ISelectionEvents_Event)axPageLayoutControl.ActiveView;
         dElementSelection.SelectionChanged += dElementSelection_SelectionChanged;
         closeDocE = new IDocumentEvents_CloseDocumentEventHandler(OnCloseDoc);
         ((IDocumentEvents_Event)m_app.Document).CloseDocument += closeDocE;
         // Called once by hand so the context menu items start disabled or enabled to match the
         // current element selection.
         dElementSelection_SelectionChanged();

         // The window is owned by the ArcMap main window while it is open.
         SetWindowLongA(this.Handle.ToInt32(), -8, (int)ArcMaphWnd);
      }

      #endregion

      #region Public Properties

      /// <summary>
      /// Text of the window's status bar; the setter writes only when the text actually changes.
      /// </summary>
      public string StatusBar
      {
         get
         {
            return statusBar.Text;
         }
         set
         {
            if (value != statusBar.Text) statusBar.Text = value;
         }
      }

      public IFeatureLayer FeatureLayer
      {
         get { return m_featureLayer; }
      }

      public ISelectionSet SelectionSet
      {
         get { return m_selectionSet; }
      }

      public DateFieldIndexes FieldIndexes
      {
         get { return m_dateFieldIndexes; }
      }
      public DateFieldTypes FieldTypes
      {
         get { return m_dateFieldTypes; }
      }
      public bool SeparateDate
      {
         get { return m_separateDate; }
      }
      public CAApplicationSettings AppSettings
      {
         get { return m_appSettings; }
      }
      /// <summary>
      /// This is ArcMap's active view from the host document, not the page layout of this window.
      /// </summary>
      public IActiveView ActiveView
      {
         get
         {
            IMxDocument m_mxDoc = (IMxDocument) m_app.Document;
            return m_mxDoc.ActiveView;
         }
      }

     
      /// <summary>
      /// Changing the style changes which matching branch SelectBySegment uses on its next run.
      /// </summary>
      public DataClockStyle SelectedDCStyle
      {
         get { return _dataClockStyle; }
         set { _dataClockStyle = value; }
      }

      #endregion

      #region private methods

      /// <summary>
      /// Sets the text and images of the toolbar buttons
      /// using the resource file.
      /// </summary>
      private void SetToolbarButtonsProperties()
      {
         // tool tip text
         btnPointer.ToolTipText = (string)_resourceManager.GetResource(c_resources, "Pointer_Tooltip");
         btnIdentify.ToolTipText = (string)_resourceManager.GetResource(c_resources, "Identify_Tooltip");
         btnCopy.ToolTipText = (string)_resourceManager.GetResource(c_resources, "Clipboard_Tooltip");
         btnExport.ToolTipText = (string)_resourceManager.GetResource(c_resources, "ExportTiff_Tooltip");
         btnProperties.ToolTipText = (string)_resourceManager.GetResource(c_resources, "DCProperties_Tooltip");
         btnSelect.ToolTipText = (string)_resourceManager.GetResource(c_resources, "DCFeatSelect_Tooltip");
         btnExportFC.ToolTipText = (string)_resourceManager.GetResource(c_resources, "ExportFC_Tooltip");

         // Images
         imageList1.Images.Add((Image)(Bitmap)_resourceManager.GetResource(c_resources, "Identify_Bitmap"));
         // Images are appended in order, so each one's position in the list is its ImageList
         // index.
         imageList1.Images.Add((Image)(Bitmap)_resourceManager.GetResource(c_resources, "Clipboard_Bitmap"));
         imageList1.Images.Add((Image)(Bitmap)_resourceManager.GetResource(c_resources, "ExportTiff_Bitmap"));
         imageList1.Images.Add((Image)(Bitmap)_resourceManager.GetResource(c_resources, "DCProperties_Bitmap"));
         imageList1.Images.Add((Image)(Bitmap)_resourceManager.GetResource(c_resources, "DCFeatSelect_Bitmap"));
         imageList1.Images.Add((Image)(Bitmap)_resourceManager.GetResource(c_resources, "Pointer_Bitmap"));
         imageList1.Images.Add((Image)(Bitmap)_resourceManager.GetResource(c_resources, "ExportFC_Bitmap"));
         imageList1.Images.Add((Image)(Bitmap)_resourceManager.GetResource(c_resources, "DCElementProperties_Bitmap"));


         //Context menu texts
         elemPropsMenuItem.Text = (string) _resourceManager.GetResource(c_resources, "DCElementProperties_Caption");
         // The menu captions come from the same resource set as the tooltips.
         groupElementsMenuItem.Text = (string) _resourceManager.GetResource(c_resources, "GroupElements_Caption");
         ungroupElementMenuItem.Text = (string)_resourceManager.GetResource(c_resources, "UngroupElements_Caption");
      }

      /// <summary>
      /// Clears any selection which may have been previously made.
      /// </summary>
      private void ClearClockSelection()
      {
         IActiveView activeView;
         IFeatureSelection clockFSel;
         IFeatureLayer featLayer;
          try
          {
           // Layer 0 of the focus map is the clock layer, as placed by the constructor. Any
           // failure, such as an empty map, ends in the error message box.
           activeView = axPageLayoutControl.ActiveView;
           featLayer = (IFeatureLayer)activeView.FocusMap.get_Layer(0);
           clockFSel = (IFeatureSelection)featLayer;
            ClearClockSelection(ref activeView, ref clockFSel);
        }
        catch (Exception e)
        {
            MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + e, (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
        }
        finally
        {
            activeView = null;
            clockFSel = null;
            featLayer = null;
        }
      }

      /// <summary>
      /// Clears any clock selection on the active view.
      /// </summary>
      /// <param name="activeView">An IActiveView that references the clock feature.</param>
      /// <param name="clockFSel">An IFeatureSelection interface that references the clock feature layer.</param>
      private void ClearClockSelection(ref IActiveView activeView, ref IFeatureSelection clockFSel)
      {
          try
          {
            // The refresh before the clear redraws the area of the old selection; the refresh
            // after it draws the cleared state.
            activeView.PartialRefresh(esriViewDrawPhase.esriViewGeoSelection, null, null);
            clockFSel.Clear();
            activeView.PartialRefresh(esriViewDrawPhase.esriViewGeoSelection, null, null);
        }
        catch (Exception e)
        {
            MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + e, (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
        }
      }

      /// <summary>
      /// Runs through each of the selected points and selects the correct bar
      /// or ray in the face of the clock.
      /// </summary>
      private void SelectBySegment()
      {
         IActiveView activeView;
         IFeatureLayer featLayer;
         IFeatureSelection mapFSel;
         ISelectionSet originalSelection;
         IFeatureSelection clockFSel;
         IFeature tmpFeatF;
         IFeatureCursor tmpFCursor;
         IRow pRow;
         ICursor selCursor;
         DateSearchParameters dataclockCriteria = new DateSearchParameters();
         DateFormatIndexes formattingDummyExport = new DateFormatIndexes();

         try
         {
            // The source layer's current selection is the set of records that the clock
            // highlights.
            mapFSel = (IFeatureSelection)m_featureLayer;
            originalSelection = mapFSel.SelectionSet;

            activeView = axPageLayoutControl.ActiveView;
            featLayer = (IFeatureLayer)activeView.FocusMap.get_Layer(0);
            clockFSel = (IFeatureSelection)featLayer;


            // The clock is cleared before the empty check, so an empty source selection leaves no
            // segment highlighted.
            ClearClockSelection(ref activeView, ref clockFSel);
            if (originalSelection.Count == 0) return; //no highlighted points

            // Do a search through the clocks feature class... 
            int iTIME_ID = featLayer.FeatureClass.Fields.FindField(c_timeField);

            // The Year style matches records by day and month within a date range. Every other
            // style matches by hour of day on a day of the week.
            switch (_dataClockStyle)
            {
               case DataClockStyle.Year:
                  dataclockCriteria.checkByDate = true;
                  dataclockCriteria.checkByDateTimes = false;
                  dataclockCriteria.checkByTime = false;
                  dataclockCriteria.checkByWeek = false;
                  dataclockCriteria.rangeDate = true;
                  dataclockCriteria.seperateDateTime = SeparateDate;
                  formattingDummyExport.dateFormatIndex = -1;
                  formattingDummyExport.dateTimeFormatIndex = -1;
                  formattingDummyExport.timeFormatIndex = -1;
                  break;
               default:
                  dataclockCriteria.checkByDate = false;
                  dataclockCriteria.checkByDateTimes = false;
                  dataclockCriteria.checkByTime = true;
                  dataclockCriteria.checkByWeek = true;
                  dataclockCriteria.rangeDate = false;
                  dataclockCriteria.seperateDateTime = m_separateDate;
                  formattingDummyExport.dateFormatIndex = -1;
                  formattingDummyExport.dateTimeFormatIndex = -1;
                  formattingDummyExport.timeFormatIndex = -1;
                  break;
            }

            // Every feature of the clock layer is visited, whatever the current clock selection
            // is.
            tmpFCursor = featLayer.Search(null, true);
            tmpFeatF = tmpFCursor.NextFeature(); //init for the first run
            while (tmpFeatF != null)
            {
               //Check each clock feature via the ID field...
               String[] HourRow = ((string)tmpFeatF.get_Value(2)).Split('-');
               // HourRow is the value of field 2 split on '-'. For Year it gives day then month.
               // Otherwise it gives hour then a day number: "14-3" searches 14:00:00 to 14:59:59
               // on the day that ConvertNumberToDay(3) returns.
               DateSearchValues values = new DateSearchValues(); //init search values container

               switch (_dataClockStyle)
               {
                  case DataClockStyle.Year:
                     values.day = Convert.ToInt32(HourRow[0]);
                     values.month = Convert.ToInt32(HourRow[1]);
                     break;
                  default:
                     int time = Convert.ToInt32(HourRow[0]);
                     int week = Convert.ToInt32(HourRow[1]);

                     values.searchFromTime = new TimeSpan(time, 0, 0);
                     values.searchToTime = new TimeSpan(time, 59, 59);
                     List<DayOfWeek> SearchDays = new List<DayOfWeek>(1);
                     SearchDays.Add(CADateTimeUtility.ConvertDayToNetDayOfWeek(CADateTimeUtility.ConvertNumberToDay(week)));
                     values.searchDays = SearchDays;
                     break;
               }

               //Seach the data for a matching time...
               originalSelection.Search(null, true, out selCursor);
               // The whole source selection is scanned again for each clock feature, so the work
               // grows as clock features times selected records.
               pRow = selCursor.NextRow();
               while (pRow != null)
               {
                 DateTimeRecordValues recordValues;

                 // A record whose date values cannot be read in this layout is skipped without an
                 // error.
                 if (CADateTimeUtility.GetRecordValues(ref pRow, ref m_appSettings, m_dateFieldTypes, m_dateFieldIndexes, dataclockCriteria, ref formattingDummyExport, out recordValues))
                 {

                   // The flag is true when there is no to-date field (index -1).
                   CADateTimeUtility.AdjustFor24HourSpread(ref recordValues, m_dateFieldIndexes.toDateFieldInd == -1);

                    switch (_dataClockStyle)
                    {
                      case DataClockStyle.Year:
                        if (CADateTimeUtility.CheckDayOfYear(recordValues, values))
                        {
                          // The break only leaves the switch; the row loop goes on, so Add can run
                          // again for the same clock feature when later records also match.
                          clockFSel.Add(tmpFeatF);
                          break;
                        }
                        break;
                      default:
                           if (CADateTimeUtility.CheckTimeWindowOnDays(recordValues, dataclockCriteria, values))
                           {
                             clockFSel.Add(tmpFeatF);
                             break;
                           }
                           break;
                   }
                 }
                 pRow = selCursor.NextRow();
               }

               tmpFeatF = tmpFCursor.NextFeature();
            } //end while

            //Finally, refresh map to see results
            activeView.PartialRefresh(esriViewDrawPhase.esriViewGeoSelection, null, null);
        }
        catch (Exception e)
        {
            MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + e, (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
        }
        finally
        {
            activeView = null;
            featLayer = null;
            mapFSel = null;
            originalSelection = null;
            clockFSel = null;
            tmpFeatF = null;
            tmpFCursor = null;
            pRow = null;
            selCursor = null;
        }
      }
      #endregion

      #region Events

      #region Close Document
      private void OnCloseDoc()
      {
         // Closing the ArcMap document closes this window, which in turn runs the Closing handler
         // that unhooks the events.
         Close();
      }
      #endregion

      /// <summary>
      /// Unhooks the selection and document events when the window closes.
      /// </summary>
      private void frmCADataClockShow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
      {
         // Each handler is removed only when it was hooked, which covers a constructor that failed
         // part way.
         if (dFSelection != null) dFSelection.FeatureLayerSelectionChanged -= dFSelection_FeatureLayerSelectionChanged;
         if (dElementSelection != null) dElementSelection.SelectionChanged -= dElementSelection_SelectionChanged;
         if (closeDocE != null) ((IDocumentEvents_Event)m_app.Document).CloseDocument -= closeDocE;
      }

      /// <summary>
      /// to unhook this hWnd from the one originally passed as a parent
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void frmCADataClockShow_FormClosing(object sender, FormClosingEventArgs e)
      {
         long ArcMaphWnd = m_app.hWnd;
         // Sets the window's owner again (index -8 of SetWindowLong, the owner slot) to ArcMap's
         // main window handle, read afresh from the application.
         SetWindowLongA(this.Handle.ToInt32(), -8, (int)ArcMaphWnd);
      }


      #region "MouseDown - context menu"
      /// <summary>
      /// The menu appears only when the pointer button (index 0) is pushed and the right mouse
      /// button (2) was pressed, at the click point in control coordinates.
      /// </summary>
      private void axPageLayoutControl_OnMouseDown(object sender, IPageLayoutControlEvents_OnMouseDownEvent e)
      {
         if (this.toolBar.Buttons[0].Pushed == true)
         {
            if (e.button == 2)
            {
               this.contextMenuStrip1.Show((Control)this.axPageLayoutControl, e.x, e.y);
            }
         }
      }

      private void ungroupElementMenuItem_Click(object sender, EventArgs e)
      {
        ICommand ungroupCommand = null;
        try
        {
           // The standard ungroup command works on the page's selected elements; the graphic
           // selection phase is then refreshed to show the split elements.
           ungroupCommand = new ControlsUngroupCommandClass();
           ungroupCommand.OnCreate(axPageLayoutControl.Object);
           ungroupCommand.OnClick();
           this.axPageLayoutControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphicSelection, null, null);
        }
        catch (Exception err)
        {
           MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + err, (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
        }
        finally
        {
          ungroupCommand = null;
        }
      }

      private void groupElementsMenuItem_Click(object sender, EventArgs e)
      {
        ICommand groupElements = null;
        try
        {
           // The standard group command joins the selected elements; the menu item is enabled only
           // when two or more are selected.
           groupElements = new ControlsGroupCommandClass();
           groupElements.OnCreate(axPageLayoutControl.Object);
           groupElements.OnClick();
        }
        catch (Exception err)
        {
           MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + err, (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
        }
        finally
        {
          groupElements = null;
        }
      }

      private void elemPropsMenuItem_Click(object sender, EventArgs e)
      {
         ICommand elemProps = null;
         try
         {
            // This command is created on the AxPageLayoutControl itself, whereas the group and
            // ungroup commands receive its Object.
            elemProps = new CACmdDCElementProps();
            elemProps.OnCreate(this.axPageLayoutControl);
            elemProps.OnClick();
         }
         catch (Exception err)
         {
            MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + err, (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
         }
         finally
         {
            elemProps = null;
         }
      }
      #endregion

      private void toolBar1_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
      {
        ICommand command = null;
        int idx = 0;
        try
        {
            if(e != null)
            {
              // Button order follows the toolbar: 0 pointer, 1 identify, 2 copy, 3 TIFF export, 4
              // feature class export, 5 select, 6 properties. With no event args, idx stays 0.
              idx = this.toolBar.Buttons.IndexOf(e.Button);
            }

           // An empty focus map means the clock layers are gone, so the window returns to pointer
           // mode and runs nothing else.
           if (this.axPageLayoutControl.ActiveView.FocusMap.LayerCount == 0)
           {
              //only proceed if with some valid data...
              //Must have been in the DataContainer...
              MessageBox.Show((string)_resourceManager.GetResource(c_resources, "DataRemovedMessage"), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
              this.toolBar.Buttons[0].Pushed=true;
              this.toolBar.Buttons[1].Pushed=false;
              this.toolBar.Buttons[5].Pushed=false;
              // Reset current tool to pointer
              command = this.axToolbarControl1.CommandPool.get_Command(0);
              this.axPageLayoutControl.CurrentTool=(ITool)command;
              return;
           }

           // Determine which tool was clicked on and assign variable tool to it
           switch (idx)
           {
              // Pointer
              case 0:
                 // A toggle button clicked while it was already on reaches this point unpushed.
                 // Pushing it back in keeps one mode button on at all times.
                 if (!e.Button.Pushed)
                 {
                    e.Button.Pushed=true;
                 }
                 else
                 {
                    // The other two mode buttons are released by hand, because the toolbar does
                    // not group its toggle buttons.
                    this.toolBar.Buttons[1].Pushed=false;
                    this.toolBar.Buttons[5].Pushed=false;
                    // Reset current tool to pointer
                    command = this.axToolbarControl1.CommandPool.get_Command(0);
                    this.axPageLayoutControl.CurrentTool=(ITool)command;
                    ClearClockSelection();
                 }
                 break;


              // Identify Tool
              case 1:
                 if (!e.Button.Pushed)
                 {
                    e.Button.Pushed=true;
                 }
                 else
                 {
                    this.toolBar.Buttons[0].Pushed=false;
                    this.toolBar.Buttons[5].Pushed=false;
                    // The identify tool becomes the page's current tool, and any clock highlight
                    // is cleared.
                    command = new CAToolIdentify();
                    command.OnCreate(this.axPageLayoutControl);
                    command.OnClick();
                    this.axPageLayoutControl.CurrentTool=(ITool)command;
                    ClearClockSelection();
                 }
                 break;

              // Copy to clipboard
              case 2:
                 // One-shot commands run once against the page layout control and leave the
                 // current tool and the toggle buttons unchanged.
                 command = new CACmdCopyToClipboard();
                 command.OnCreate(this.axPageLayoutControl);
                 command.OnClick();
                 break;

              // Export dataclock to TIFF
              case 3:
                 command = new CACmdExportDataclock();
                 command.OnCreate(this.axPageLayoutControl);
                 command.OnClick();
                 break;

              // Export Feature Class
              case 4:
                 command = new CACmdExportDataclockFC();
                 command.OnCreate(this.axPageLayoutControl);
                 command.OnClick();
                 break;

              // Select features
              case 5:
                 if (!e.Button.Pushed)
                 {
                    e.Button.Pushed=true;
                 }
                 else
                 {
                    this.toolBar.Buttons[0].Pushed=false;
                    this.toolBar.Buttons[1].Pushed=false;
                    // The clock selection is cleared both before and after the select tool is set.
                    ClearClockSelection();
                    command = new CAToolDCFeatureSelect();
                    command.OnCreate(this.axPageLayoutControl);
                    command.OnClick();
                    this.axPageLayoutControl.CurrentTool=(ITool)command;
                    ClearClockSelection();
                 }
                 break;

              // Properties...
              case 6:
                 // The properties button runs the legend command.
                 command = new CACmdDCLegend();
                 command.OnCreate(this.axPageLayoutControl);
                 command.OnClick();
                 break;

              //Element Properties
              case 7:
                 command = new CACmdDCElementProps();
                 command.OnCreate(this.axPageLayoutControl);
                 command.OnClick();
                 break;
           }
        }
        catch (Exception ex)
        {
            MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + ex, (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
        }
        finally
        {
            command = null;
        }
      }

      private void dFSelection_FeatureLayerSelectionChanged()
      {
        try
        {
           // While the select tool is active, changes to the source selection do not redraw the
           // clock.
           if (!btnSelect.Pushed)
           {
              SelectBySegment();
           }
        }
        catch (Exception e)
        { 
            MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + e, (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
        }
      }

      private void dElementSelection_SelectionChanged()
      {
         IGraphicsContainerSelect container;
         IEnumElement enumElem;
         IElement elem;

         try
         {
            // Both flags start true, and each selected element that is not a text element or a
            // group element clears the matching flag.
            bool allTextSelected = true, allGroupSelected = true;
            container = (IGraphicsContainerSelect)axPageLayoutControl.ActiveView;
            enumElem = container.SelectedElements;
            elem = enumElem.Next();

            if (elem != null)
            {
               while (elem != null)
               {
                  if (!(elem is ITextElement))
                  {
                     allTextSelected = false;
                  }
                  if (!(elem is IGroupElement))
                  {
                     allGroupSelected = false;
                  }

                  elem = enumElem.Next();
               }
            }
            else
            {
               // With nothing selected, both item types are disabled.
               allTextSelected = false;
               allGroupSelected = false;
            }

            //two or more elements selected to be able to group
            //all sel elements are text to be able to select the element props.   
            if (container.ElementSelectionCount >= 2)
            {
                groupElementsMenuItem.Enabled = true;
            }
            else
            {
                groupElementsMenuItem.Enabled = false;
            }
            // Element properties need every selected element to be text, and ungroup needs every
            // one to be a group.
            elemPropsMenuItem.Enabled = allTextSelected;
            ungroupElementMenuItem.Enabled = allGroupSelected;
        }
        catch (Exception e)
        { 
            MessageBox.Show(_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + _resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + e, (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
        }
      }

      #endregion
   }
}
