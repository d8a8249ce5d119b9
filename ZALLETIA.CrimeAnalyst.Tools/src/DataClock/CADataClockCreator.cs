using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.ComponentModel;
using System.Runtime.InteropServices;

using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Output;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.CartoUI;

using ZALLETIA.CrimeAnalyst.Core;


namespace ZALLETIA.CrimeAnalyst.Tools.DataClock
{
	/// <summary>
	/// A class to create data clocks.
	/// </summary>
	public class CADataClockCreator
	{
		/// <summary>
        /// Rsource bundle reference
        /// </summary>
        private const string c_resources = "DataClock";
		
		/// <summary>
		/// The MDB containting the data clock templates
		/// </summary>
		private const string c_dataclocksMDB = "Dataclocks.mdb";

		/// <summary>
		/// Default TIME field name for a data clock table
		/// </summary>
		public const string c_timeField = "Time_ID";

		/// <summary>
		/// Default Incidents count field name for a data clock table
		/// </summary>
		public const string c_incidentsField = "Incidents";

		/// <summary>
		/// Default Hours count field name for a data clock table
		/// </summary>
		public const string c_hoursField = "Hours";

		/// <summary>
		/// Default 24hr Data Clock name
		/// </summary>
		private const string c_datasetName24 = "DataClock24";

		/// <summary>
		/// Default 24hr clock area class name
		/// </summary>
		private const string c_fcName24 = "Areas24";
		
		/// <summary>
		/// Default 24hr clock days annotation name
		/// </summary>
		private const string c_annoDays24 = "Days24";
		
		/// <summary>
		/// Default 24hr clock times annotation name
		/// </summary>
		private const string c_annoTimes24 = "Times24";
		
		/// <summary>
		/// Default 24hr line feature class name
		/// </summary>
		private const string c_fcLines24 = "Lines24";

		/// <summary>
		/// Default Rectangular Data Clock name
		/// </summary>
		private const string c_datasetNameRect = "DataClockRect";

		/// <summary>
		/// Default rectangular clock area class name
		/// </summary>
		private const string c_fcNameRect = "AreasRect";
		
		/// <summary>
		/// Default rectangular clock days annotation name
		/// </summary>
		private const string c_annoDaysRect = "DaysRect";
		
		/// <summary>
		/// Default rectangular clock times annotation name
		/// </summary>
		private const string c_annoTimesRect = "TimesRect";
		
		/// <summary>
		/// Default rectangular line feature class name
		/// </summary>
		private const string c_fcLinesRect = "LinesRect";

		/// <summary>
		/// Label day field name
		/// </summary>
		private const string c_dayField = "Day_Label";

		/// <summary>
		/// Label rime field name
		/// </summary>
		private const string c_timeLabelField = "Time_Label";

		/// <summary>
		/// Default Year Data Clock name
		/// </summary>
		private const string c_datasetNameYear = "DataClockYear";

		/// <summary>
		/// Default yearly clock area class name
		/// </summary>
		private const string c_fcAreaYearName = "Area_Year";

		/// <summary>
		/// Default yearly line feature class name
		/// </summary>
		private const string c_fcLineYearName = "Line_Year";

		/// <summary>
		/// Default year clock labels annotation name
		/// </summary>
		private const string c_annoDaysYear = "Label_Month_Year";
		
		/// <summary>
		/// Default year clock labels days annotation name
		/// </summary>
		private const string c_annoTimesYear = "Label_Day_Year";
		
		/// <summary>
		/// Month field name
		/// </summary>
		private const string c_YearMonthField = "Month";

		/// <summary>
		/// Day field name
		/// </summary>
		private const string c_YearDayField = "DayOfMonth";

		/// <summary>
		/// Whether a selection set was used as the source.
		/// </summary>
		private static bool m_selSetUsed = false;		//Was a selection set used?

		/// <summary>
		/// Set source table. 
		/// </summary>
		private ICursor m_cursor;

		/// <summary>
		/// Additional application settings.
		/// </summary>
		private CAApplicationSettings m_appSettings;
		
		/// <summary>
		/// Reference to backgorund worker thread for Cancel and Progress functionality
		/// </summary>
		private BackgroundWorker m_backgroundWorker;
		
		/// <summary>
		/// Reference to Track Cancel
		/// </summary>
		private ITrackCancel _trackCancel;

		/// <summary>
		/// Source date field indexes.
		/// </summary>
		private DateFieldIndexes m_dateFieldIndexes;

		/// <summary>
		/// Source date field types.
		/// </summary>
		private DateFieldTypes m_dateFieldTypes;

		/// <summary>
		/// Date/Time field format.
		/// </summary>
		private DateFormatting m_dateFormat;

		/// <summary>
		/// Style of data clock.
		/// </summary>
		private DataClockStyle m_dataClockStyle;

		/// <summary>
		/// Counts per data clock segment.
		/// </summary>
		private double[,] m_clockArray;

		/// <summary>
		/// Day annotation layer.
		/// </summary>
		private IAnnotationLayer m_annoLayerDays;

		/// <summary>
		/// Time annotation layer.
		/// </summary>
		private IAnnotationLayer m_annoLayerTimes;

		/// <summary>
		/// Detected datetime format index.
		/// </summary>
		private int m_dateTimeFormatIndex;

		/// <summary>
		/// Detected date format index.
		/// </summary>
		private int m_dateFormatIndex;

		/// <summary>
		/// Detected time format index.
		/// </summary>
		private int m_timeFormatIndex;

		CAResourceManager _resourceManager = CAResourceManager.Instance;

		#region public properties

		/// <summary>
		/// Source table.
		/// </summary>
		public ICursor Cursor
		{
			set 
			{
				m_cursor = value;
			}
		}

		/// <summary>
		/// FDO field index reference
		/// </summary>
		public DateFieldIndexes DateFieldIndexes
		{
			get
			{
				return m_dateFieldIndexes;
			}
			set 
			{
				m_dateFieldIndexes = value;
			}
		}

		/// <summary>
		/// Reference to source data types (whether native date formats).
		/// </summary>
		public DateFieldTypes DateFieldTypes
		{
			get 
			{
				return m_dateFieldTypes;
			}
			set 
			{
				m_dateFieldTypes = value;
			}		
		}

        public BackgroundWorker Bgw
        {
            set
            {
                m_backgroundWorker = value;
            }
        }

		/// <summary>
		/// Date/Time field format.
		/// </summary>
		public DateFormatting DateFormat 
		{
			set 
			{
				m_dateFormat = value;
			}
		}
		
		/// <summary>
		/// Application settings.
		/// </summary>
		public CAApplicationSettings AppSettings 
		{ 
			set 
			{
				m_appSettings = value;
			} 
		}
		#endregion

		#region constructors

		/// <summary>
		/// Constructor #1
		/// </summary>
		/// <param name="cursor">Reference to source table cursor.</param>
		/// <param name="appSettings">Additional application settings information.</param>
		/// <param name="dateFormatting">Date/Time field formatting.</param>
		/// <param name="dataClockStyle">Style of data clock</param>
		/// <param name="dateFieldIndexes">Reference to dateFieldIndexes class</param>
		/// <param name="dateFieldTypes">Reference to dateFieldTypes class</param>
		/// <param name="backgroundWorker">Backgroundworker to report progress to </param>
		public CADataClockCreator(ICursor cursor, CAApplicationSettings appSettings, DateFormatting dateFormatting, DataClockStyle dataClockStyle, DateFieldIndexes dateFieldIndexes, DateFieldTypes dateFieldTypes, BackgroundWorker backgroundWorker) : this(cursor, appSettings, dateFormatting, dataClockStyle, dateFieldIndexes, dateFieldTypes)
        {
            m_backgroundWorker = backgroundWorker;
        }

        /// <summary>
        /// Constructor #2 with TrackCancel
        /// </summary>
        /// <param name="cursor">Reference to source table cursor.</param>
        /// <param name="appSettings">Additional application settings information.</param>
        /// <param name="dateFormatting">Date/Time field formatting.</param>
        /// <param name="dataClockStyle">Style of data clock</param>
        /// <param name="dateFieldIndexes">Reference to dateFieldIndexes class</param>
        /// <param name="dateFieldTypes">Reference to dateFieldTypes class</param>
        /// <param name="trackCancel">TrackCancel object to report progress to</param>
        public CADataClockCreator(ICursor cursor, CAApplicationSettings appSettings, DateFormatting dateFormatting, DataClockStyle dataClockStyle, DateFieldIndexes dateFieldIndexes, DateFieldTypes dateFieldTypes, ITrackCancel trackCancel) : this(cursor, appSettings, dateFormatting, dataClockStyle, dateFieldIndexes, dateFieldTypes)
        {
            _trackCancel = trackCancel;
        }
		/// <summary>
		/// Constructor #3 in case of no background thread (to report progress).
		/// </summary>
		/// <param name="cursor">Reference to source table cursor.</param>
		/// <param name="appSettings">Additional application settings information.</param>
		/// <param name="dateFormatting">Date/Time field formatting.</param>
		/// <param name="dataClockStyle">Style of data clock</param>
		/// <param name="dateFieldIndexes">Reference to dateFieldIndexes class</param>
		/// <param name="dateFieldTypes">Reference to dateFieldTypes class</param>
		public CADataClockCreator(ICursor cursor, CAApplicationSettings appSettings, DateFormatting dateFormatting, DataClockStyle dataClockStyle, DateFieldIndexes dateFieldIndexes, DateFieldTypes dateFieldTypes) 
		{
			m_cursor = cursor;
			m_appSettings = appSettings;
			m_dateFormat = dateFormatting;
			m_dataClockStyle = dataClockStyle;
			m_dateFieldIndexes = dateFieldIndexes;
			m_dateFieldTypes = dateFieldTypes;
			m_dateTimeFormatIndex = CADateTimeUtility.FormatIndexUnknown;
			m_dateFormatIndex = CADateTimeUtility.FormatIndexUnknown;
			m_timeFormatIndex = CADateTimeUtility.FormatIndexUnknown;
		}
		#endregion
		#region public methods

		/// <summary>
		/// The finalizer only drops references. It does not release any COM objects.
		/// </summary>
		~CADataClockCreator()
		{
			m_cursor = null;
			m_annoLayerDays = null;
			m_annoLayerTimes = null;
			m_backgroundWorker = null;
		}

		/// <summary>
		/// Create the data clock and return as a feature layer (this creates both a fLayer and a table).
		/// </summary>
		/// <param name="processedRecordsCount">Out: amount of records processed for the recordset (valid or not for the datetime - all of them).</param>
		/// <param name="excludedRecordsCount">Out: amount of records excluded because of an invalid datetime.</param>
		/// <param name="useSelectionSet">True if selection set was used as source row.</param>
		/// <returns>True for success</returns>
		public bool Create(out int processedRecordsCount, out int excludedRecordsCount, bool useSelectionSet)
		{
			// The flag is static, so it is shared by every creator. It is read later by
			// AddFormatMetrics.
			m_selSetUsed = useSelectionSet;
			return CreateDataClockTable(out processedRecordsCount, out excludedRecordsCount);					
		}

		public static void GetDefaultSizeInfo(AxPageLayoutControl axPageLayoutControl, DataClockStyle dataClockStyle, out int controlWidth, out int controlHeight,
			out double xTitle, out double yTitle,
			out double xminLegend, out double yminLegend, out double xmaxLegend, out double ymaxLegend,
			out double mapElementYMinDelta, out double mapElementMoveVector, out double annotationMoveVector,
			out double xText, out double yText, out bool centreText, out bool splitText)
		{
			IEnvelope env = null;

			controlWidth = 0;
			controlHeight = 0;
			int width = 0;
			int height = 0;
			mapElementYMinDelta = 0;
			mapElementMoveVector = 0;
			annotationMoveVector = 0;
			xminLegend = 0; yminLegend = 0; xmaxLegend = 0; ymaxLegend = 0; xTitle = 0; yTitle = 0; xText = 0; yText = 0;
			centreText = true;
			splitText = false;
			string numChkMsg = string.Empty;
			// The version string must have at least major and minor parts, and numChkMsg must hold
			// a number. Otherwise int.Parse or the index throws.
			string version = CAUtility.GetArcGISVersion(out numChkMsg);

			string[] datacheckTokens = version.Split('.');
			int majorVersion = int.Parse(datacheckTokens[0]);
			int minorVersion = int.Parse(datacheckTokens[1]);
			int subVersion = int.Parse(numChkMsg);

			switch (dataClockStyle)
			{
				case DataClockStyle.Hour24:
					controlWidth = 504;
					controlHeight = 576;
					width = 21;
					height = 23;
					// The page size is set before the extent is read, so the positions below are
					// relative to the new page.
					axPageLayoutControl.Page.PutCustomSize(width, height);

					env = axPageLayoutControl.ActiveView.Extent;
					mapElementYMinDelta = 0;
					// ArcGIS 10.0 before sub-release 3 uses different offsets for the map frame.
					// The other styles apply the same rule to mapElementYMinDelta.
					if (majorVersion == 10 && minorVersion == 0 && subVersion < 3)
					{
						mapElementMoveVector = -1;
					}
					else
					{
						mapElementMoveVector = 0;
					}
					annotationMoveVector = 1.5;
					xminLegend = 0.1;
					// The 24-hour legend hangs from near the top left. AddLegend recomputes its
					// lower edge from the legend's height.
					yminLegend = env.YMax - 5.1;
					xmaxLegend = 4.1;
					ymaxLegend = env.YMax - 1.3;
					// The title and the count text are centred horizontally on the page.
					xTitle = ((env.XMax - env.XMin) / 2) + env.XMin;
					yTitle = env.YMax - (double) 2.0;
					xText = ((env.XMax - env.XMin) / 2) + env.XMin;
					yText = env.YMin + (double) 2.0;

					centreText = true;

					break;
				case DataClockStyle.HourRect:
					controlWidth = 696;
					controlHeight = 421;
					width = 25;
					height = 13;
					axPageLayoutControl.Page.PutCustomSize(width, height);

					env = axPageLayoutControl.ActiveView.Extent;
					if (majorVersion == 10 && minorVersion == 0 && subVersion < 3)
					{
						mapElementYMinDelta = (double) 0.75;
					}
					else
					{
						mapElementYMinDelta = (double) 0.2;
					}
					mapElementMoveVector = 2;
					annotationMoveVector = (double) 0.85;
					xminLegend = (double) 1.6;
					yminLegend = env.YMin + (double) 1.3;
					xmaxLegend = (double) 5.6;
					ymaxLegend = env.YMin + (double) 5.1;
					// The rectangular and year layouts place the title and text near the right
					// edge. AddTitle3 and AddFormatMetrics then shift them left by half their
					// width.
					xTitle = env.XMax - (double) 3.35;
					yTitle = env.YMin + (double) 4.3;
					xText = env.XMax - (double) 3.35;
					yText = env.YMin + (double) 2.0;
					centreText = false;
					splitText = true;

					break;
				case DataClockStyle.Year:
					controlWidth = 750;
					controlHeight = 500;
					width = 32;
					height = 17;
					axPageLayoutControl.Page.PutCustomSize(width, height);

					env = axPageLayoutControl.ActiveView.Extent;
					if (majorVersion == 10 && minorVersion == 0 && subVersion < 3)
					{
						mapElementYMinDelta = 0.75;
					}
					else
					{
						mapElementYMinDelta = 0.2;
					}
					mapElementMoveVector = (double) 2.0;
					annotationMoveVector = (double) 0.85;
					xminLegend = (double) 0.8;
					yminLegend = env.YMin + (double) 1.3;
					xmaxLegend = (double) 5.2;
					ymaxLegend = env.YMin + (double) 5.5;
					xTitle = env.XMax - (double) 3.75;
					yTitle = env.YMin + (double) 4.3;
					xText = env.XMax - (double) 3.75;
					yText = env.YMin + (double) 2.0;
					centreText = false;
					break;
				// An unknown style leaves every output at 0, and the page size is not changed.
				default:
					break;
			}
		}

		public void CreateDCPicture(DataClockStyle dataClockStyle, int classCount, IColorRamp colourRamp, IExport export, string title, ITable dcTable, bool rampInverted, string rampName, int zeroColour, int processedRecordsCount, int excludedRecordsCount)
		{
			IGeoFeatureLayer featLayer;
			IFeatureLayer dcFLayer;
			IMapFrame mapFrame;
			IGraphicsContainer graphicsContainer;
			IElement mapFrameElement;
			IEnvelope env;
			AxPageLayoutControl pageLayout;
			IActiveView pageActView;
			IFeatureLayer dbFLayer;
			ITransform2D transform;

			double mapElementYMinDelta = 0, mapElementMoveVector = 0, annotationMoveVector = 0;
			double xminLegend = 0, yminLegend = 0, xmaxLegend = 0, ymaxLegend = 0, xTitle = 0, yTitle = 0, xText = 0, yText = 0;
			bool centreText = false, splitText = false;
			int controlWidth = 0, controlHeight = 0;

			try
			{
				CreateClockFLayer(dcTable, dataClockStyle, out dcFLayer, out dbFLayer);
				featLayer = (IGeoFeatureLayer) dcFLayer;

				// The Incidents field is found by alias because the join has prefixed its real
				// name.
				int fieldPos = CAUtility.FindFieldByAlias(featLayer.DisplayFeatureClass.Fields, c_incidentsField);
				string incField = featLayer.DisplayFeatureClass.Fields.get_Field(fieldPos).Name;

				featLayer.Renderer = (IFeatureRenderer) CreateRenderer(incField,(ITable) featLayer.DisplayFeatureClass, classCount, colourRamp, rampInverted, rampName, zeroColour);

				// The annotation layers are kept in fields. The times layer's extent also sets the
				// map frame bounds below.
				GetAnnotationFClasses(dataClockStyle, out m_annoLayerDays, out m_annoLayerTimes);
				IGeoDataset m_annoLayerTimesGeoDataset = (IGeoDataset) m_annoLayerTimes;

				frmCADataClockPL dataClockPL = new frmCADataClockPL();
				pageLayout = (AxPageLayoutControl) dataClockPL.Controls[0];
				pageLayout.BorderStyle = esriControlsBorderStyle.esriNoBorder;

				IActiveView currentView = pageLayout.ActiveView;

				GetDefaultSizeInfo(pageLayout, dataClockStyle, out controlWidth, out controlHeight,
					out xTitle, out yTitle,
					out xminLegend, out yminLegend, out xmaxLegend, out ymaxLegend,
					out mapElementYMinDelta, out mapElementMoveVector, out annotationMoveVector,
					out xText, out yText, out centreText, out splitText);

				dataClockPL.Width = controlWidth;
				dataClockPL.Height = controlHeight;
				// Add only the feature layer and its annotation
				if (dataClockStyle != DataClockStyle.Hour24)
				{
					currentView.FocusMap.AddLayer(dbFLayer);
				}
				currentView.FocusMap.AddLayer(dcFLayer);
				currentView.FocusMap.MapUnits = esriUnits.esriMeters;

				IGeoDataset gDatasetTimes = (IGeoDataset) m_annoLayerTimes;

				graphicsContainer = pageLayout.GraphicsContainer;

				AddTitle3(graphicsContainer, currentView, title, xTitle, yTitle, centreText);

				graphicsContainer.Reset();
				mapFrameElement = graphicsContainer.Next();
				while (mapFrameElement != null)
				{
					if (mapFrameElement is IMapFrame)
					{
						mapFrame = (IMapFrame) mapFrameElement;
						mapFrame.ExtentType = esriExtentTypeEnum.esriExtentBounds;
						// The map bounds come from the time labels' extent, enlarged by 20%. They
						// are then moved left 0.1, and moved up by 0.1 plus the delta for the
						// style.
						env = gDatasetTimes.Extent;
						env.Expand((double) 1.2, (double) 1.2, true);
						env.PutCoords(env.XMin - 0.1, env.YMin + 0.1 + mapElementYMinDelta, env.XMax - 0.1, env.YMax + 0.1);
						mapFrame.MapBounds = env;
						env = pageLayout.Extent;
						// The frame covers 90% of the page and is centred on it.
						env.Expand((double) 0.9, (double) 0.9, true);
						mapFrameElement.Geometry = (IGeometry) env;
						mapFrame.Border = null;
						env = mapFrame.MapBounds;
						// The bounds are then moved down 0.2 in map units, after the frame
						// geometry has been set.
						env.PutCoords(env.XMin, env.YMin - 0.2, env.XMax, env.YMax - 0.2);
						mapFrame.MapBounds = env;
						if (mapElementMoveVector != 0)
						{
							transform = (ITransform2D) mapFrameElement;
							transform.Move(0, mapElementMoveVector);
						}

						AddLegend(graphicsContainer, currentView, mapFrame, xminLegend, yminLegend, xmaxLegend, ymaxLegend, pageLayout.PageLayout.Page.Units, dataClockStyle == DataClockStyle.Hour24);
						// Only the first map frame is set up and gets the legend.
						break;
					}
					else
					{
						mapFrameElement = graphicsContainer.Next();
					}
				}

				AddFormatMetrics(graphicsContainer, currentView, excludedRecordsCount, processedRecordsCount, xText, yText, centreText, splitText);

				// The annotation is converted using the map's own display and the page display,
				// after the frame has been positioned, so the text follows the final layout.
				AddAnnotationFeaturesAsGraphics((IActiveView) currentView.FocusMap, currentView, graphicsContainer, m_annoLayerTimes, annotationMoveVector);
				AddAnnotationFeaturesAsGraphics((IActiveView) currentView.FocusMap, currentView, graphicsContainer, m_annoLayerDays, annotationMoveVector);

				ExportDCAsImage(pageLayout, export);
			}
			finally
			{
				featLayer = null;
				dcFLayer = null;
				mapFrame = null;
				graphicsContainer = null;
				mapFrameElement = null;
				env = null;
				pageLayout = null;
				pageActView = null;
			}
		}

		public void CreateDCFeatureClass(DataClockStyle dataClockStyle, string filePath, CAUtility.CADataTypes dbType, string outName, string configKeyword, ITable dcTable)
		{
			IFeatureLayer dcFLayer = null;
			IFeatureLayer dbFLayer = null;

			try
			{
				CreateClockFLayer(dcTable, dataClockStyle, out dcFLayer, out dbFLayer);
				ExportDataClock(dcFLayer, dataClockStyle, filePath, dbType, outName, configKeyword);
			}
			finally
			{
				// Both layers are released in all cases, even if the export throws.
				CAUtility.ReleaseComObject(dcFLayer);
				CAUtility.ReleaseComObject(dbFLayer);
				dcFLayer = null;
			}
		}

		#endregion
		#region private methods

		/// <summary>
		/// Create the data clock.
		/// </summary>
		/// <param name="processedRecordsCount">Out: amount of records processed for the recordset (valid or not for the datetime - all of them).</param>
		/// <param name="excludedRecordsCount">Out: amount of records excluded because of an invalid datetime.</param>
		private bool CreateDataClockTable(out int processedRecordsCount, out int excludedRecordsCount)
		{
			int timesNotOK = 0;

			switch(m_dataClockStyle)
			{
				case DataClockStyle.Hour24:
				case DataClockStyle.HourRect:
					// 24 hour rows by 7 weekday columns. Both hour clock styles share this layout,
					// so CreateClockTable produces the same Time_IDs for both.
					m_clockArray = new double[24,7];
					break;
				case DataClockStyle.Year: // year clock
					// 31 day-of-month rows by 12 month columns. Cells for dates that never occur,
					// such as 31 February, remain 0.
					m_clockArray = new double[31,12];
					break;
				default: 
					break;
			}

			// timesNotOK is collected here but not returned. Only the processed and excluded
			// counts reach the caller.
			if (!PopulateArray(out processedRecordsCount, out excludedRecordsCount, out timesNotOK))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Create the feature layer for the data clock.
		/// </summary>
		/// <param name="clockTable">The table on which to base the feature layer</param>
		/// <param name="dataClockStyle">Style of data clock.</param>
		/// <param name="clockAreaFLayer">Returns the featurelayer for the clock area.</param>
		/// <param name="clockLineFLayer">Returns the featurelayer for the clock lines.</param>
		public static void CreateClockFLayer(ITable clockTable, DataClockStyle dataClockStyle, out IFeatureLayer clockAreaFLayer, out IFeatureLayer clockLineFLayer)
		{
			IFeatureClass areaFClass = null;
			IFeatureClass lineFClass = null;

			try
			{
				GetTemplateFClass(dataClockStyle, out areaFClass, out lineFClass);

				clockAreaFLayer = new FeatureLayerClass();
				clockAreaFLayer.FeatureClass = areaFClass;
				clockLineFLayer = new FeatureLayerClass();
				clockLineFLayer.FeatureClass = lineFClass;

				// Set feature layer name
				switch(dataClockStyle)
				{
					case DataClockStyle.Hour24:
						clockAreaFLayer.Name = (string) CAResourceManager.Instance.GetResource(c_resources, "ClockName24");
						clockLineFLayer.Name = (string) CAResourceManager.Instance.GetResource(c_resources, "ClockName24");
						break;
					case DataClockStyle.HourRect:
						clockAreaFLayer.Name = (string) CAResourceManager.Instance.GetResource(c_resources, "ClockNameRect");
						clockLineFLayer.Name = (string) CAResourceManager.Instance.GetResource(c_resources, "ClockNameRect");
						break;
					case DataClockStyle.Year: // clockYear
						clockAreaFLayer.Name = (string) CAResourceManager.Instance.GetResource(c_resources, "ClockNameYear");
						clockLineFLayer.Name = (string) CAResourceManager.Instance.GetResource(c_resources, "ClockNameYear");
						break;
					default:
						break;
				}
				// Both sides are joined on Time_ID, so the table IDs must be spelled exactly as in
				// the template areas.
				JoinTableToLayer(ref clockTable, ref clockAreaFLayer, ref areaFClass, c_timeField, c_timeField);
			}
			finally
			{
				areaFClass = null;
			}
		}

		/// <summary>
		/// Populate the 2D array for the data clock.
		/// </summary>
		private bool PopulateArray(out int processedRecordsCount, out int excludedRecordsCount, out int timesNotOKCount)
		{
			int timesNotOK;
			string trackcancelMessage = string.Empty;
			IRow row = null;

			processedRecordsCount = 0;
			excludedRecordsCount = 0; 
			timesNotOKCount = 0;

			try
			{
				trackcancelMessage = (string)_resourceManager.GetResource(c_resources, "Prog_CreatingDataclock");
				row = m_cursor.NextRow();
				while (row != null)
				{
					// A record is counted as processed before the cancel check, so the count
					// includes the row during which cancellation was noticed.
					processedRecordsCount++;
                    if (m_backgroundWorker != null)
                    {
                        // When the worker reports a pending cancel, or the tracker says to stop,
                        // the method returns false and the counts hold only the rows read so far.
                        if (m_backgroundWorker.CancellationPending)
                        {
                            return false;
                        }
                        m_backgroundWorker.ReportProgress(0, trackcancelMessage);
                    }
                    else if (_trackCancel != null)
                    {
                        if (!_trackCancel.Continue())
                        {
                            return false;
                        }
                    }
					DateTime? fromDateTime = default(DateTime?);
					DateTime? toDateTime = default(DateTime?);

					ProcessDateTimes(row, out fromDateTime, out toDateTime, out timesNotOK);
					timesNotOKCount += timesNotOK;

					// When both ends exist the record is spread over a range. When only one end
					// parsed, it counts as a single point in time. When neither parsed, the record
					// is excluded.
					if (fromDateTime.HasValue && toDateTime.HasValue)
					{
						if (!PopulateSegmentRange(Convert.ToDateTime(fromDateTime), Convert.ToDateTime(toDateTime)))
						{
							excludedRecordsCount++;
						}
					}
					else if (fromDateTime.HasValue)
					{
						if (!PopulateSingleSegment(Convert.ToDateTime(fromDateTime)))
						{
							excludedRecordsCount++;
						}
					}
					else if (toDateTime.HasValue)
					{
						if (!PopulateSingleSegment(Convert.ToDateTime(toDateTime)))
						{
							excludedRecordsCount++;
						}
					}
					else
					{
						excludedRecordsCount++;
					}

					row = m_cursor.NextRow();
				}

				return true ;
			}
			finally
			{
				row = null;
			}
		}

		/// <summary>
		/// Create 2 DateTimes from the given record for both from and to dates and times. The to
		/// datetimes are based on the 'TIMEWINDOWSTART' application setting. If this parameter
		/// evaluates to false (no time window is in effect) the to datetimes are null.
		/// </summary>
		/// <param name="row">Reference to the recordset row</param>
		/// <param name="fromDateTime">Out from DateTime</param>
		/// <param name="toDateTime">Out to DateTime</param>
		/// <param name="timesNotOKn">Out count of bad converted times</param>
		private void ProcessDateTimes(IRow row, out DateTime? fromDateTime,
			out DateTime? toDateTime, out int timesNotOKn)
		{
			fromDateTime = null;
			toDateTime = null;
			// A time window applies only when a "to" date field index was supplied. A value of -1
			// means there is a single date per record.
			bool hasTimeWindow = (m_dateFieldIndexes.toDateFieldInd != -1);

			if (m_dateFormat == DateFormatting.Separate)
			{
				ProcessSeparateDateTimes(row, hasTimeWindow, out fromDateTime, out toDateTime, out timesNotOKn);
			}
			else
			{
				ProcessCombinedDateTimes(row, hasTimeWindow, out fromDateTime, out toDateTime, out timesNotOKn);
			}

			// Any adjustment happens after both parse paths have run, so it sees the final
			// nullable values, including nulls.
			CADateTimeUtility.AdjustFor24HourSpread(ref fromDateTime, ref toDateTime, m_dateFieldIndexes.toDateFieldInd == -1);
		}

		/// <summary>
		/// Create 2 DateTimes from the given record with combined date and times.
		/// </summary>
		/// <param name="row">Reference to the recordset row</param>
		/// <param name="timeWindow">True if should create 2 datetimes</param>
		/// <param name="fromDateTime">Out from DateTime</param>
		/// <param name="toDateTime">Out to DateTime</param>
		/// <param name="timesNotOK">Out count of bad converted times</param>
		private void ProcessCombinedDateTimes(IRow row, bool timeWindow, out DateTime? fromDateTime,
			out DateTime? toDateTime, out int timesNotOK)
		{
			fromDateTime = null;
			toDateTime = null;
			timesNotOK = 0;

			bool fromFormattedOK = false;
			bool toFormattedOK = false;

			// When the "from" value cannot be parsed, the whole record is discarded below, even if
			// the "to" value parsed successfully.
			fromFormattedOK = FormatDateTime(row.get_Value(m_dateFieldIndexes.fromDateFieldInd), m_dateFieldTypes.dateFieldFD, out fromDateTime);
			if (timeWindow)
			{
				// A "to" value that fails to parse is dropped on its own, so the record falls back
				// to the single "from" point.
				toFormattedOK = FormatDateTime(row.get_Value(m_dateFieldIndexes.toDateFieldInd), m_dateFieldTypes.dateFieldTD, out toDateTime);

				if (!toFormattedOK)
				{
					toDateTime = null;
				}
			}

			if (!fromFormattedOK)
			{
				fromDateTime = null;
				toDateTime = null;
				timesNotOK++;
			}
		}

		/// <summary>
		/// Create 2 DateTimes from the given record, for separate dates and times.
		/// </summary>
		/// <param name="row">Reference to the recordset row</param>
		/// <param name="timeWindow">True if should create 2 datetimes</param>
		/// <param name="fromDateTime">Out from DateTime</param>
		/// <param name="toDateTime">Out to DateTime</param>
		/// <param name="timesNotOK">Out count of bad converted times</param>
		private void ProcessSeparateDateTimes(IRow row, bool timeWindow, out DateTime? fromDateTime,
			out DateTime? toDateTime, out int timesNotOK)
		{
			fromDateTime = null;
			toDateTime = null;

			timesNotOK = 0;

			object fromDate = null;
			object fromTime = null;
			object toDate = null;
			object toTime = null;

			bool fromDateOK = false;
			bool fromTimeOK = false;
			bool toDateOK = false;
			bool toTimeOK = false;

			fromDateOK = FormatDate(row.get_Value(m_dateFieldIndexes.fromDateFieldInd), m_dateFieldTypes.dateFieldFD, out fromDate);
			fromTimeOK = FormatTime(row.get_Value(m_dateFieldIndexes.fromTimeFieldInd), m_dateFieldTypes.dateFieldFT, out fromTime);

			if (timeWindow)
			{
				toDateOK = FormatDate(row.get_Value(m_dateFieldIndexes.toDateFieldInd), m_dateFieldTypes.dateFieldTD, out toDate);
				toTimeOK = FormatTime(row.get_Value(m_dateFieldIndexes.toTimeFieldInd), m_dateFieldTypes.dateFieldTT, out toTime);
			}

			// Without a time window only the "from" date has to parse. With a window, both dates
			// must parse or the record yields no datetimes.
			if ((fromDateOK && toDateOK) || (fromDateOK && !timeWindow))
			{
				if (fromDate != null || toDate != null)
				{
					// When one side's date is empty, it is copied from the other side, so a window
					// with a single date still spans that day.
					if (fromDate == null)
					{
						fromDate = toDate;
					}
					else if (toDate == null)
					{
						if (timeWindow)
						{
							toDate = fromDate;
						}
					}

					if (timeWindow)
					{
						// A missing or unparsable time widens the range to the whole day, from
						// 00:00:00 on the start date to 23:59:59 on the end date. Each side that
						// is widened adds one to timesNotOK.
						if (!fromTimeOK || (fromTime == null && toTime == null))
						{
							// Only the date part of fromDate is kept, because any time part it
							// carries is replaced by midnight.
							fromDateTime = new DateTime(Convert.ToDateTime(fromDate).Year, Convert.ToDateTime(fromDate).Month, Convert.ToDateTime(fromDate).Day, 0, 0, 0);
							timesNotOK++;
						}

						if (!toTimeOK || (fromTime == null && toTime == null))
						{
							toDateTime = new DateTime(Convert.ToDateTime(toDate).Year, Convert.ToDateTime(toDate).Month, Convert.ToDateTime(toDate).Day, 23, 59, 59);
							timesNotOK++;
						}
					}

					// If only one time exists it is used for both ends, so the record becomes a
					// point on the date rather than a whole-day range.
					if (fromTimeOK && fromDateTime == null)
					{
						if (fromTime == null)
						{
							fromTime = toTime;
						}
						if (fromTime != null)
						{
							fromDateTime = new DateTime(Convert.ToDateTime(fromDate).Year, Convert.ToDateTime(fromDate).Month, Convert.ToDateTime(fromDate).Day,
								Convert.ToDateTime(fromTime).Hour, Convert.ToDateTime(fromTime).Minute, Convert.ToDateTime(fromTime).Second);
						}
					}

					if (toTimeOK && toDateTime == null)
					{
						if (toTime == null)
						{
							toTime = fromTime;
						}
						toDateTime = new DateTime(Convert.ToDateTime(toDate).Year, Convert.ToDateTime(toDate).Month, Convert.ToDateTime(toDate).Day, 
							Convert.ToDateTime(toTime).Hour, Convert.ToDateTime(toTime).Minute, Convert.ToDateTime(toTime).Second);
					}
				}
			}
			else
			{
				fromDateTime = null;
				toDateTime = null;

			}
		}

		/// <summary>
		/// Convert the given raw string to a formatted DateTime
		/// </summary>
		/// <param name="rawDateTime">Raw datetime to format</param>
		/// <param name="isDBDateType">If the raw datetime is in native DateTime format.</param>
		/// <param name="formattedDateTime">Out formatted date object</param>
		/// <returns>True for success</returns>
		private bool FormatDateTime(object rawDateTime, bool isDBDateType, out DateTime? formattedDateTime)
		{
			bool isSuccessful = true;

			formattedDateTime = null;

			// DBNull yields true with a null result, which the caller treats as "no date" rather
			// than "bad date".
			if (rawDateTime != DBNull.Value)
			{
				if (isDBDateType)
				{
					formattedDateTime = Convert.ToDateTime(rawDateTime);
				}
				else if (!string.IsNullOrEmpty(rawDateTime.ToString()))
				{
					try
					{
						// m_dateTimeFormatIndex is passed by ref, so the format detected on one
						// row is kept for the following rows of the same run. A value that does
						// not parse raises FormatException, which becomes false.
						formattedDateTime = CADateTimeUtility.FindDateTimeIndex(rawDateTime.ToString(), ref m_dateTimeFormatIndex, ref m_appSettings);
					}
					catch (System.FormatException)
                    {
                        isSuccessful = false;
                    }
				}
			}
			
			return isSuccessful;
		}

		/// <summary>
		/// Convert the given raw string to a formatted Date
		/// </summary>
		/// <param name="rawDate">Raw date to format</param>
		/// <param name="isDBDateType">If the raw date is in native DateTime format.</param>
		/// <param name="formattedDate">Out formatted date object</param>
		/// <returns>True for success</returns>
		private bool FormatDate(object rawDate, bool isDBDateType, out object formattedDate)
		{
			bool isSuccessful = true;

			formattedDate = null;

			if (rawDate != DBNull.Value)
			{
				if (isDBDateType)
				{
					formattedDate = Convert.ToDateTime(rawDate);
				}
				else if (!string.IsNullOrEmpty(rawDate.ToString()))
				{
					try
					{
						// The detected date format index is remembered across rows through the ref
						// field.
						formattedDate = CADateTimeUtility.FindDateIndex(rawDate.ToString(), ref m_dateFormatIndex, ref m_appSettings);
					}
					catch (System.FormatException)
                    {
                        isSuccessful = false;
                    }
				}
				else
				{
					isSuccessful = false;
				}
			}

			return isSuccessful;
		}

		/// <summary>
		/// Convert the given raw string to a formatted time object.
		/// </summary>
		/// <param name="rawTime">Raw string to format</param>
		/// <param name="isDBDateType">If the raw datetime is in native DateTime format</param>
		/// <param name="formattedTime">Out formatted time object</param>
		/// <returns>True for success</returns>
		private bool FormatTime(object rawTime, bool isDBDateType, out object formattedTime)
		{
			bool isSuccessful = true;
			formattedTime = null;
			if (rawTime != DBNull.Value)
			{
				if (isDBDateType)
				{
					formattedTime = Convert.ToDateTime(rawTime);
				}
				else if (!string.IsNullOrEmpty(rawTime.ToString().Trim()))
				{
					try
					{
						// The detected time format index is remembered across rows through the ref
						// field.
						formattedTime = CADateTimeUtility.FindTimeIndex(rawTime.ToString(), ref m_timeFormatIndex, ref m_appSettings);
					}
					catch (System.FormatException)
                    {
                        isSuccessful = false;
                    }
				}
				else
				{
					isSuccessful = false;
				}
			}

			return isSuccessful;
		}

		/// <summary>
		/// Populate the 2d array from a range of dates.
		/// </summary>
		/// <param name="fromDate">Source value.</param>
		/// <param name="toDate">Source value.</param>
		/// <returns>True for success</returns>
		private bool PopulateSegmentRange(DateTime fromDate, DateTime toDate)
		{
			// A reversed range (start after end) is counted as excluded by the caller rather than
			// being swapped; equal start and end is allowed.
			if (fromDate.CompareTo(toDate) > 0)
			{
				return false;
			}

			TimeSpan timeSpan = toDate.Subtract(fromDate);

			switch(m_dataClockStyle)
			{
				case DataClockStyle.Hour24:	//24 Hour Clock
				case DataClockStyle.HourRect: // Rectangular
					//Round time-span to hours
					DateTime roundedFrom = new DateTime(fromDate.Year, fromDate.Month, fromDate.Day, fromDate.Hour, 0, 0);
					// Both ends are truncated to the whole hour, and one hour is added to the end
					// so the end hour is included. For example, 22:15 to 01:40 the next day gives
					// 22:00 to 02:00, which is 4 hours.
					DateTime roundedTo = new DateTime(toDate.Year, toDate.Month, toDate.Day, toDate.Hour, 0, 0).AddHours(1);  //plus 1 hr for inclusive
					timeSpan = (roundedTo.Subtract(roundedFrom));

					//Use hours as the time-span unit
					decimal totalUnits = decimal.Ceiling(Convert.ToDecimal(timeSpan.TotalHours));
					double additionToCell;
					int hour_to, dayindex_to;
					if (totalUnits != 0)
					{
						// The record's single count is spread evenly over every hour it touches,
						// so each record adds exactly 1 in total. With 4 hours, each cell gains
						// 0.25.
						additionToCell = (1 / Convert.ToDouble(totalUnits));
						hour_to = toDate.Hour;
						dayindex_to = (int)toDate.DayOfWeek;
					}
					else
					{
						additionToCell = 1;
						hour_to = fromDate.Hour;
						dayindex_to = (int)fromDate.DayOfWeek;
					}
					int hour = fromDate.Hour;
					int dayindex = (int)fromDate.DayOfWeek;

					// cn counts the cells filled so far. The stop test needs at least totalUnits
					// cells, so a range longer than a week keeps going round the grid instead of
					// stopping the first time the end hour and day come up.
					int cn = 0;	//control count	(so won't iterate more times than required)
					bool flag = false;
					while (flag == false)
					{
						int weekindex;
						// DayOfWeek counts Sunday as 0, but the grid columns run Monday = 0 to
						// Sunday = 6. This mapping must match PopulateSingleSegment and the "-7"
						// Sunday labels built in CreateClockTable and read back in
						// ExportDataClock.
						if (dayindex == 0)
						{
							weekindex = 6;
						}
						else
						{
							weekindex = dayindex - 1;
						}
						m_clockArray[hour,weekindex] = m_clockArray[hour,weekindex] + additionToCell;
						// The loop ends only when the end hour and end day are both reached and
						// enough cells have been filled.
						if (hour == hour_to && dayindex == dayindex_to && (cn + 1) >= totalUnits)
						{
							flag = true;
							break;
						}
						else
						{
							// After hour 23 the walk moves to hour 0 of the next weekday, and from
							// Saturday (6) it wraps to Sunday (0).
							if (hour >= 23)
							{
								if (dayindex >= 6)
								{
									dayindex = 0;
								}
								else
								{
									dayindex++;
								}
								hour = 0;
							}
							else
							{
								hour++;
							}
						}
						cn++;
					}

					break;
				case DataClockStyle.Year: // year clock
					// The year clock counts by hour but files each hour under its day-of-month and
					// month cell, so a record spanning two days is split between two cells.
					roundedFrom = new DateTime(fromDate.Year, fromDate.Month, fromDate.Day, fromDate.Hour, 0, 0);
					//if the start and end hours are within the same hour don't round the top hour up
					//as it will over-flow the date variable if e.g. 23:xx:xx is in month 31 and it is 
					//rounded up to 00:00:00
					if (toDate.Minute > 30)
					{
						toDate = toDate.AddHours(1);
					}
					roundedTo = new DateTime(toDate.Year, toDate.Month, toDate.Day, toDate.Hour, 0, 0);
					if (roundedTo == roundedFrom) roundedTo = roundedTo.AddHours(1);

					timeSpan = roundedTo - roundedFrom;

					additionToCell = 1.0 / timeSpan.TotalHours;
					totalUnits = (int)timeSpan.TotalHours;

					int year = roundedFrom.Year;
					int month = roundedFrom.Month;
					int day = roundedFrom.Day;
					hour = roundedFrom.Hour;

					// The walk only increments day, month and year. It does not build a DateTime
					// for each step, so stepping past the end of a month cannot throw.
					for (int c = 0; c < totalUnits; c++)
					{
						int monthindex = 0;
						int dayofmonthindex = 0;

						dayofmonthindex = day - 1;
						monthindex = month - 1;
						// Both indexes are zero-based. The 3rd of February lands at [2,1], and row
						// 30 stays empty for months that have fewer than 31 days.
						m_clockArray[dayofmonthindex, monthindex] = m_clockArray[dayofmonthindex, monthindex] + additionToCell;

						// The calendar moves forward only when hour 23 ends. February allows 29
						// days only in leap years of the current walk year, and December rolls
						// over into January of the next year.
						if (hour == 23)
						{
							hour = 0;
							day++;
							switch (month)
							{
								case 2:
									if (day > 28)
									{
										if (DateTime.IsLeapYear(year))
										{
											if (day > 29)
											{
												day = 1;
												month++;
											}
										}
										else
										{
											day = 1;
											month++;
										}
									}
									break;
								case 4:
								case 6:
								case 9:
								case 11:
									if (day > 30)
									{
										day = 1;
										month++;
									}
									break;
								case 1:
								case 3:
								case 5:
								case 7:
								case 8:
								case 10:
									if (day > 31)
									{
										day = 1;
										month++;
									}
									break;
								case 12:
									if (day > 31)
									{
										day = 1;
										month = 1;
										year ++;
									}
									break;
								default:
									break;
							}
						}
						else
						{
							hour++;
						}
					}
					break;
				default:
					break;
			}
			return true;
		}

		/// <summary>
		/// Populate the 2d array for a single date (no ranges).
		/// </summary>
		/// <param name="dateTimeVal">Source date.</param>
		/// <returns>True for success</returns>
		private bool PopulateSingleSegment(DateTime dateTimeVal)
		{
			int columnNeeded = 0;

			switch(m_dataClockStyle)
			{
				case DataClockStyle.Hour24:
				case DataClockStyle.HourRect: // 24 Hour Clock, Rectangular
					//Starting from 0 (columns 1)
					if ((int)dateTimeVal.DayOfWeek == 0)  //Sunday
					{
						columnNeeded = 6;
					}
					else
					{
						columnNeeded = (int)dateTimeVal.DayOfWeek - 1;
					}
					// A record with a single time counts as a whole incident in one cell, while a
					// range is split across several cells.
					m_clockArray[dateTimeVal.Hour,columnNeeded] = m_clockArray[dateTimeVal.Hour,columnNeeded] + 1;
					break;
				case DataClockStyle.Year: // year clock
					int dayIndex = 0;
					int monthIndex = 0;

					dayIndex = dateTimeVal.Day - 1;
					monthIndex = dateTimeVal.Month-1;
					// The day of the month selects the row and the month selects the column, both
					// zero-based.
					m_clockArray[dayIndex,monthIndex] = m_clockArray[dayIndex,monthIndex] +1;
					break;
				default:
					break;
			}
			return true;
		}

		/// <summary>
		/// Create the in-memory table.
		/// </summary>
		/// <returns>An in-memory table.</returns>
		public ITable CreateClockTable()
		{
			//Create an in-memory table of the values
			//Open references to in-memory data
			IWorkspace tempWS = null;
			IFeatureWorkspace tempFCWS = null;
			IFields newFields = null;
			IFieldsEdit newFieldsEdit = null;
			IField newField = null;
			IFieldEdit newFieldEdit = null;
			ITable tempTable = null;
			ICursor updateCursor = null;
			IRowBuffer updatedRow = null;
			IScratchWorkspaceFactory2 scratchWorkspaceFactory = null;
			string tableName = string.Empty;

			int maxIx1 = 0;
			int maxIx2 = 0;
			int fValue1 = 0;
			int fValue2 = 0;

			string autoNum = string.Empty;

			try
			{
				//Create the in memory workspace
				scratchWorkspaceFactory = new ScratchWorkspaceFactoryClass();
				// The table lives in a scratch workspace, so it exists only for this session and
				// is not saved with the template.
				tempWS = scratchWorkspaceFactory.CreateNewScratchWorkspace();

				//Open in-memory workspace (for call to CreateTable()... which needs a IFeatureWorkspace)
				tempFCWS = (IFeatureWorkspace) tempWS;

				//Get table name
				tableName = CAUtility.IncrementDataset(tempWS, "Dataclock");

				//Create fields for tempTable
				newFields = new FieldsClass();
				newFieldsEdit = (IFieldsEdit) newFields;
				// Add OBJECTID Field
				newField = new FieldClass();
				newFieldEdit = (IFieldEdit) newField;
				// always add OID field
				newFieldEdit.Name = "OBJECTID";	// "OID"
				newFieldEdit.AliasName = "OID"; //Alias for the OID field
				newFieldEdit.Type = esriFieldType.esriFieldTypeOID;	//oID Attributes
				//add field to fields collection
				newFieldsEdit.AddField(newField);

				// Add TIME Field
				newField = new FieldClass();
				newFieldEdit = (IFieldEdit) newField;
				// 12 characters fits the longest ID produced, such as "23-7" or "31-12".
				newFieldEdit.Length = 12;
				newFieldEdit.Name = c_timeField;	// "Time_ID"
				newFieldEdit.Type = esriFieldType.esriFieldTypeString;
				newFieldsEdit.AddField(newField);

				// Add INCIDENT Field
				newField = new FieldClass();
				newFieldEdit = (IFieldEdit) newField;
				newFieldEdit.Precision = 10;
				newFieldEdit.Scale = 5;
				newFieldEdit.Name = c_incidentsField;	// "Incidents"
				newFieldEdit.Type = esriFieldType.esriFieldTypeDouble; 
				//add field to fields collection
				newFieldsEdit.AddField(newField);

				//Create table in in-memory database
				tempTable = tempFCWS.CreateTable(tableName, newFields, null, null, "");

				// The insert cursor is buffered. It is released before the table is returned so
				// that the rows are written first.
				updateCursor = tempTable.Insert(true);
				updatedRow = tempTable.CreateRowBuffer();

				// GetUpperBound gives the last index, so the loops below include it: 23 by 6 for
				// the hour clocks and 30 by 11 for the year clock.
				maxIx1 = m_clockArray.GetUpperBound(0);
				maxIx2 = m_clockArray.GetUpperBound(1);
				switch(m_dataClockStyle)
				{
					case DataClockStyle.Hour24:
					case DataClockStyle.HourRect:
						// The hour clocks write Time_ID as "hour-day", with the hour from 0 and
						// the weekday from 1, so Monday 13:00 is "13-1" and Sunday 13:00 is
						// "13-7". The year clock writes "day-month", both from 1, so 3 February is
						// "3-2". These strings must match the Time_ID values in the template areas
						// for the join to find them.
						fValue2 = 0;
						fValue1 = 1;
						break;
					case DataClockStyle.Year:
						fValue2 = 1;
						fValue1 = 1;
						break;
				}

				for (int i = 0; i <= maxIx1; i++)
				{
					for (int k = 0; k <= maxIx2; k++)
					{
						autoNum = Convert.ToString(i + fValue2) + "-" + Convert.ToString(k + fValue1);
						// Field 0 is the OBJECTID, so 1 is Time_ID and 2 is Incidents, in the
						// order the fields were added above.
						updatedRow.set_Value(1, autoNum);
						updatedRow.set_Value(2, m_clockArray[i,k]);
						updateCursor.InsertRow(updatedRow);
					}
				}

				Marshal.ReleaseComObject(updateCursor);
				return tempTable;
			}
			finally
			{
				tempWS = null;
				tempFCWS = null;
				newFields = null;
				newFieldsEdit = null;
				newField = null;
				newFieldEdit = null;
				tempTable = null;
				updateCursor = null;
				updatedRow = null;
				scratchWorkspaceFactory = null;
			}
		}

		/// <summary>
		/// Open the annotation layer bound to the dataclocks.mdb given the data clock style
		/// </summary>
		/// <param name="dataClockStyle">Style of data clock - defines the annotation layer name</param>
		/// <param name="annoLayerDays">Out the day annotation layer</param>
		/// <param name="annoLayerTimes">Out the time annotation layer</param>
		public static void GetAnnotationFClasses(DataClockStyle dataClockStyle, out IAnnotationLayer annoLayerDays, out IAnnotationLayer annoLayerTimes)
		{
			IWorkspace workSpace;
			IWorkspaceFactory workSpaceFactory;
			IFeatureWorkspace featWorkSpace;
			IFeatureDataset featDataSet;
			IAnnotationLayerFactory annoLayerFactory;
			string templatePath;
			string strTimes = string.Empty;
			string strDays = string.Empty;
			string strDatasetName = string.Empty;
			string m_fullPath = string.Empty;
			annoLayerDays = null;
			annoLayerTimes = null;

			try
			{
				templatePath = CAUtility.GetInstallPath() + @"\" + "DataClock";
				// The template database must sit in a DataClock folder under the install path. A
				// missing folder or a missing file throws rather than returning nulls.
				if(!Directory.Exists(templatePath))
				{ throw new DirectoryNotFoundException(CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + CAResourceManager.Instance.GetResource("CrimeAnalyst", "InstallDirError")); }
				//ensure back slash
				templatePath = CAUtility.EnsureBackSlash(templatePath);
				m_fullPath = templatePath + c_dataclocksMDB;
				if (!File.Exists(m_fullPath))
				{ throw new FileNotFoundException(CAResourceManager.Instance.GetResource(c_resources, "TemplateError") + "[" + m_fullPath + "]");
				}

				workSpaceFactory = new AccessWorkspaceFactoryClass();
				workSpace = workSpaceFactory.OpenFromFile(m_fullPath, 0 );			// access personal geodatabase
				featWorkSpace = (IFeatureWorkspace)workSpace;

				// Each style has its own feature dataset and its own pair of annotation classes in
				// the template. An unknown style leaves the names empty, and the open call then
				// fails.
				switch(dataClockStyle)
				{
					case DataClockStyle.Hour24:
						strDatasetName = c_datasetName24;
						strDays = c_annoDays24;
						strTimes = c_annoTimes24;
						break;
					case DataClockStyle.HourRect:
						strDatasetName = c_datasetNameRect;
						strDays = c_annoDaysRect;
						strTimes = c_annoTimesRect;
						break;
					case DataClockStyle.Year:
						strDatasetName = c_datasetNameYear;
						strDays = c_annoDaysYear;
						strTimes = c_annoTimesYear;
						break;
					default:
						break;
				}
				featDataSet = featWorkSpace.OpenFeatureDataset(strDatasetName);
				annoLayerFactory = new FDOGraphicsLayerFactoryClass();
				annoLayerDays = annoLayerFactory.OpenAnnotationLayer(featWorkSpace, featDataSet, strDays);				
				annoLayerTimes = annoLayerFactory.OpenAnnotationLayer(featWorkSpace, featDataSet, strTimes);				
			}
			finally
			{
			    workSpace=null;
				workSpaceFactory = null;
				featWorkSpace = null;
				annoLayerFactory = null;
				featDataSet = null;
			}
		}

		/// <summary>
		/// Create feature layer for datalock based on given table.
		/// </summary>
		/// <param name="dataClockStyle">Style of datatable - defines the feature class name</param>
		/// <param name="areaFClass">Out the area feature class</param>
		/// <param name="lineFClass">Out the line feature class</param>
		public static void GetTemplateFClass(DataClockStyle dataClockStyle, out IFeatureClass areaFClass, out IFeatureClass lineFClass)
		{
			ESRI.ArcGIS.Geodatabase.IWorkspace workSpace = null;
			ESRI.ArcGIS.Geodatabase.IWorkspaceFactory workSpaceFactory = null;
			ESRI.ArcGIS.Geodatabase.IFeatureWorkspace featWorkSpace = null;

			string dataFilePath = string.Empty;
			string strFC = string.Empty;
			string strLFC = string.Empty;
			string m_fullPath = string.Empty;

			try
			{
				dataFilePath = CAUtility.EnsureBackSlash(CAUtility.GetInstallPath()) + c_resources;
				if(!Directory.Exists(dataFilePath))
				{
					// error 
					throw new DirectoryNotFoundException(CAResourceManager.Instance.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + CAResourceManager.Instance.GetResource("CrimeAnalyst", "InstallDirError"));
				}
				dataFilePath = CAUtility.EnsureBackSlash(dataFilePath);
				m_fullPath = dataFilePath + c_dataclocksMDB;
				if (!File.Exists(m_fullPath))
				{ throw new FileNotFoundException(CAResourceManager.Instance.GetResource(c_resources, "TemplateError"));
				}

				// Open workspace
				workSpaceFactory = new AccessWorkspaceFactoryClass();
				workSpace = workSpaceFactory.OpenFromFile(m_fullPath, 0 );			// access personal geodatabase
				featWorkSpace = (IFeatureWorkspace)workSpace;

				switch(dataClockStyle)
				{
					case DataClockStyle.Hour24:
						strFC = c_fcName24;
						strLFC = c_fcLines24;
						break;
					case DataClockStyle.HourRect:
						strFC = c_fcNameRect;
						strLFC = c_fcLinesRect;
						break;
					case DataClockStyle.Year:
						strFC = c_fcAreaYearName;
						strLFC = c_fcLineYearName;
						break;
					default:
						break;
				}
				// The line class is opened before the area class. The caller adds the line layer
				// only for the rectangular and year styles.
				lineFClass = featWorkSpace.OpenFeatureClass(strLFC);
				areaFClass = featWorkSpace.OpenFeatureClass(strFC);
			}
			finally
			{
				workSpace=null;
				workSpaceFactory = null;
				featWorkSpace = null;
			}
		}

		/// <summary>
		/// Create a relate between 2 tables for join
		/// </summary>
		/// <param name="inTable">Input Table (that will be joined to target Tables)</param>
		/// <param name="fLayer">Output Target Feature Layer</param>
		/// <param name="featureClass">Target Feature class to join to</param>
		/// <param name="fromField">Join field in inTable</param>
		/// <param name="toField">Target field to create the join to</param>
		private static void JoinTableToLayer(ref ITable inTable, ref IFeatureLayer fLayer, ref IFeatureClass featureClass, string fromField, string toField)
		{
			IMemoryRelationshipClassFactory pMRCF = null;
			IRelationshipClass pRelClass = null;
			IDisplayRelationshipClass pDRC = null;

			try
			{
				pMRCF = new MemoryRelationshipClassFactoryClass();
				// A one-to-one memory relationship on Time_ID. After the join, the layer's field
				// names carry their table name as a prefix, which is why later code looks fields
				// up by alias or by a "Class.Field" name.
				pRelClass = pMRCF.Open("TableToLayer", (IObjectClass) inTable, fromField, (IObjectClass) featureClass, toField, "forward", "backward", esriRelCardinality.esriRelCardinalityOneToOne);
				pDRC = (IDisplayRelationshipClass) fLayer;
				// A left outer join keeps every template area, including those without a matching
				// table row.
				pDRC.DisplayRelationshipClass(pRelClass, esriJoinType.esriLeftOuterJoin);
			}
			finally
			{
				pMRCF = null;
				pRelClass = null;
				pDRC = null;
			}
		}

		/// <summary>
		/// Create a new classbreak renderer for the given values.
		/// </summary>
		/// <param name="fieldName">Field to use for breaks values.</param>
		/// <param name="table">The source table.</param>
		/// <param name="classCount">Amount of classes.</param>
		/// <param name="colourRamp">Color ramp to use.</param>
		/// <param name="inverted">Invert returned colours.</param>
		/// <param name="colourRampName">ColourRamp name</param>
		/// <param name="DCZeroColour">Zero Colour</param>
		/// <returns>A renderer.</returns>
		public static IClassBreaksRenderer CreateRenderer(string fieldName, ITable table, int classCount, IColorRamp colourRamp, bool inverted, string colourRampName, int DCZeroColour)
		{
			IClassBreaksRenderer renderer;
			IClassifyGEN classify;
			ITableHistogram tblHist;
			IHistogram histogram;
			IEnumColors colors;
			ISimpleFillSymbol symbol;
			IClassBreaksUIProperties cbUI;
			INumericFormat nf;
			IColor color;
			double[] classificationBreaks;
			object dataArray;
			object weightArray;
			decimal[] breakValuesFormatted;
			decimal currentBreakValue;
			List<IColor> colorsList;
			bool ok;

			try
			{
				renderer = new ClassBreaksRendererClass();

				classify = new NaturalBreaksClass();
				tblHist = new TableHistogramClass();
				histogram = (IHistogram) tblHist;

				tblHist.Field = fieldName;
				tblHist.Table = table;
				histogram.GetHistogram(out dataArray, out weightArray);

				double[] dataDouble = (double[]) dataArray;
				// The classifier cannot make more classes than there are distinct values, so
				// classCount is capped at the histogram size.
				if (dataDouble.Length < classCount)
				{
					classCount = dataDouble.Length;
				}
				classify.Classify(dataArray, weightArray, ref classCount);

				classificationBreaks = (double[]) classify.ClassBreaks;
				// Break 1 is forced to 0, so the first class holds only zero counts. For example,
				// breaks [0.1, 2, 5, 9] become [0, 0, 5, 9], giving the classes "0", "0-5" and
				// "5-9".
				if (classificationBreaks.GetUpperBound(0) > 1)
				{
					classificationBreaks[1] = 0;
				}
				else if ((classificationBreaks.GetUpperBound(0) > 0))
				{
					double[] tempBreaks = new double[3];
					tempBreaks[2] = classificationBreaks[1];
					classificationBreaks = tempBreaks;
					classCount = 2;
				}
				// The lower edge is always 0, so cells that have no incidents still fall inside
				// the first class.
				classificationBreaks[0] = 0;

				breakValuesFormatted = new decimal[classificationBreaks.GetUpperBound(0) + 1];

				for (int index = 0; index <= classificationBreaks.GetUpperBound(0); index++)
				{
					currentBreakValue = (decimal)(double)classificationBreaks[index];
					// The precision of a label grows as the value shrinks: 0.25 stays 0.25, while
					// 0.0005 keeps 5 decimals. Tiny shares produced by spreading ranges therefore
					// do not all show as 0.
					if (currentBreakValue > (decimal)0.0099)
					{
						breakValuesFormatted[index] = decimal.Round(currentBreakValue, 2);
					}
					else if (currentBreakValue > (decimal)0.000099)
					{
						breakValuesFormatted[index] = decimal.Round(currentBreakValue, 5);
					}
					else
					{
						breakValuesFormatted[index] = decimal.Round(currentBreakValue, 8);
					}
				}

				renderer.Field = fieldName;
				renderer.BreakCount = classCount;
				// Because break 0 has already been set to 0, the minimum break is always 0.
				renderer.MinimumBreak = (double)(double)decimal.Floor((decimal)(double)classificationBreaks[0]);
				cbUI = (IClassBreaksUIProperties) renderer;
				cbUI.ColorRamp = colourRampName;
				cbUI.Method = classify.ClassID;
				cbUI.DeviationInterval = (double) 0.0;

				nf = new NumericFormatClass();
				nf.RoundingValue = 2;
				cbUI.NumberFormat = (INumberFormat) nf;
				cbUI.ShowClassGaps = false;

				colorsList = new List<IColor>();

				if (classCount > 1)
				{
					// The ramp provides one colour per non-zero class, and the zero colour added
					// below brings the total to classCount.
					colourRamp.Size = classCount - 1;
					colourRamp.CreateRamp(out ok);
					colors = colourRamp.Colors;
					colors.Reset();
					color = colors.Next();
					while (color != null)
					{
						colorsList.Add(color);
						color = colors.Next();
					}
				}
				else if (classCount == 1)
				{
					colourRamp.Size = 1;
					colourRamp.CreateRamp(out ok);
					colors = colourRamp.Colors;
					colors.Reset();
					color = colors.Next();
					colorsList.Add(color);
				}

				//Set the color for 0 count ranges
				Color dcZeroColourNet = Color.FromArgb(DCZeroColour);
				IRgbColor rgbZeroColour = new RgbColorClass();
				rgbZeroColour.Red = dcZeroColourNet.R;
				rgbZeroColour.Blue = dcZeroColourNet.B;
				rgbZeroColour.Green = dcZeroColourNet.G;
				rgbZeroColour.Transparency = dcZeroColourNet.A;
				
				// Add color for 0 count range
				if (inverted)
				{
					colorsList.Add((IColor)rgbZeroColour);
				}
				else
				{
					colorsList.Insert(0, (IColor)rgbZeroColour);
				}

				for (int i = 0; i < classCount; i++)
				{
					renderer.set_Break(i, classificationBreaks[i + 1]);
					// When a class's two edges round to the same value, the label shows a single
					// number instead of a range.
					if (breakValuesFormatted[i] == breakValuesFormatted[i + 1])
					{
						renderer.set_Label(i, breakValuesFormatted[i].ToString());
					}
					else
					{
						renderer.set_Label(i, breakValuesFormatted[i].ToString() + " - " + breakValuesFormatted[i + 1].ToString());
					}
					symbol = new SimpleFillSymbolClass();
					if (inverted)
					{
						symbol.Color = colorsList[classCount - 1 - i];		// need to reverse the order of colors within the renderer
					}
					else
					{
						symbol.Color = colorsList[i];
					}
					renderer.set_Symbol(i, (ISymbol) symbol);
					cbUI.set_LowBreak(i, classificationBreaks[i]);
				}

				//Label 0
				renderer.set_Label(0, (string)CAResourceManager.Instance.GetResource(c_resources, "NoneLabel"));
				return renderer;
			}
			finally
			{
				renderer = null;
				classify = null;
				tblHist = null;
				histogram = null;
				colors = null;
				symbol = null;	
				cbUI = null;
				nf = null;
				colourRamp = null; //on its way out
				color = null;
			}
		}

		/// <summary>
		/// Add a title graphic to a page layout and show it in the current view.
		/// </summary>
		/// <param name="graphicsContainer">The target graphics container.</param>
		/// <param name="activeView">The display.</param>
		/// <param name="title">The text to display.</param>
		/// <param name="x">x cordinate for text</param>
		/// <param name="y">y coordinate for text</param>
		/// <param name="centre">whether text should be centred on x then y points</param>
		public static void AddTitle3(IGraphicsContainer graphicsContainer, IActiveView activeView, string title, double x, double y, bool centre)
		{
			IRgbColor col;
			ITextElement textElement;
			ITextSymbol tSymbol;
			IElement element;
			IPoint p;
			stdole.IFontDisp font;

			try
			{
				col = new RgbColorClass();
				col.Blue = 0;
				col.Red = 0;
				col.Green = 0;

				textElement = new TextElementClass();
				element = (IElement) textElement;
				p = new PointClass();
				if (centre)
				{
					// Both branches place the point at (x, y). The two modes differ only in the
					// shift applied below.
					p.PutCoords(x, y);
				}
				else
				{
					// Add point at envelope x and y
					p.PutCoords(x, y);
				}
				element.Geometry = p;
				font = (stdole.IFontDisp) new stdole.StdFontClass();
				font.Name = "Arial";
				font.Bold = true;
				font.Underline = true;
				tSymbol = new TextSymbolClass();
				tSymbol.Font = font;
				tSymbol.Color = col;
				tSymbol.Size = 20;
				textElement.Symbol = tSymbol;
				textElement.Text = title;

				// When centre is false, the text is moved left by half its drawn width. That width
				// is measured on the screen display, so it depends on the current view.
				if (!centre)
				{
					IEnvelope env = (IEnvelope) new EnvelopeClass();
					element.QueryBounds(activeView.ScreenDisplay, env);
					ITransform2D tr = (ITransform2D)element;
					tr.Move(env.Width * (-0.5),0);
				}

				graphicsContainer.AddElement(element, 0);
			}
			finally
			{
				col = null;
				textElement = null;
				tSymbol = null;
				element = null;
				p = null;
				font = null;
			}
		}

		/// <summary>
		/// Add the field metric information to a page layout and show in current view.
		/// </summary>
		/// <param name="graphicsContainer">The target graphics container.</param>
		/// <param name="activeView">The display.</param>
		/// <param name="excludedRecordsCount">Amount of non-valid datetime records.</param>
		/// <param name="processedRecordsCount">Amount of records processed.</param>
		/// <param name="locationX">a position of the records information to be placed</param>
		/// <param name="locationY">a position of the records information to be placed</param>
		/// <param name="centre">if the text entered should be centred on the x position</param>
		/// <param name="split">if the text should be split</param>
		public static void AddFormatMetrics(IGraphicsContainer graphicsContainer, IActiveView activeView, int excludedRecordsCount, int processedRecordsCount, double locationX, double locationY, bool centre, bool split)
		{
			IRgbColor col;
			ITextElement textElement;
			ITextSymbol tSymbol;
			IElement element;
            string messageToDisplay = string.Empty;
			IPoint p;
			stdole.IFontDisp font;

			try
			{
				col = new RgbColorClass();
				col.Blue = 0;
				col.Green = 0;
				// Any excluded records switch the text to red and show the excluded and processed
				// counts.
				if (excludedRecordsCount != 0)
				{
					col.Red = 255;
					messageToDisplay = string.Format(((string)CAResourceManager.Instance.GetResource(c_resources, "ExcludedRecordsMessage")).ToString(),
													excludedRecordsCount, processedRecordsCount);
				}
				else
				{
					// m_selSetUsed is static and is set by Create, so the message reflects the
					// most recent Create call on any instance.
					if (!m_selSetUsed)
					{
						col.Red = 0;
						messageToDisplay = CAResourceManager.Instance.GetResource(c_resources, "ProcessedRecordsMessage").ToString();
					}
					else
					{
						messageToDisplay = CAResourceManager.Instance.GetResource(c_resources, "ProcessedSelectedRecordsMessage").ToString();
					}
				}
				textElement = new TextElementClass();
				element = (IElement) textElement;

				font = (stdole.IFontDisp) new stdole.StdFontClass();
				font.Name = "Arial";
				tSymbol = new TextSymbolClass();
				tSymbol.Font = font;
				tSymbol.Color = col;
				tSymbol.Size = 12;
				if (split)
				{
					// Only messages longer than 75 characters are split onto two lines, and only
					// when the caller asks for splitting.
					if (messageToDisplay.Length > 75)
					{
						messageToDisplay = SplitHalfwayString(messageToDisplay);
					}
				}
				textElement.Symbol = tSymbol;
				textElement.Text = messageToDisplay;
				p = new PointClass();
				p.PutCoords(locationX, locationY);
				element.Geometry = p;

				if (!centre)
				{
					IEnvelope env = (IEnvelope) new EnvelopeClass();
					element.QueryBounds(activeView.ScreenDisplay, env);
					ITransform2D tr = (ITransform2D)element;
					tr.Move(env.Width * (-0.5),0);
				}

				graphicsContainer.AddElement(element, 0);
			}
			finally
			{
				col = null;
				textElement = null;
				tSymbol = null;
				element = null;
				p = null;
				font = null;
			}
		}

		/// <summary>
		/// Split a string.
		/// </summary>
		/// <param name="source">The String to be split.</param>
		/// <returns>The string split.</returns>
		public static string SplitHalfwayString(string source)
		{
			string result = source;
			string[] words = result.Split(' ');
			// A single word, or text without spaces, is returned unchanged.
			if (words.GetLength(0) > 1)
			{
				// Integer division happens before the value is stored, so 7 words split into 3 and
				// 4.
				decimal total = words.GetLength(0) / 2;
				int max = Convert.ToInt32(Math.Floor(total));
				string firstLine = String.Join(" ", words, 0, max);
				string secondLine = String.Join(" ", words, max , words.GetLength(0) - max);
				return firstLine + System.Environment.NewLine + secondLine;
			}

			return source;
		}

		/// <summary>
		/// Get an annotation element based on a passed annotation feature.
		/// </summary>
		/// <param name="annoFeature">The annotation feature to clone.</param>
		/// <returns>The corresponding element</returns>
		private static IElement GetClonedElement(IAnnotationFeature2 annoFeature)
		{
			ITextElement txtElem = (ITextElement) annoFeature.Annotation;
			IClone clone = (IClone) txtElem;
			IElement elemClone = (IElement) clone.Clone();
			return elemClone;
		}

		/// <summary>
		/// Add annotation features to a page layout graphics container. Features are to
		/// be place with respect to a map view (actView) and moved to page layout using
		/// a page layout display.
		/// </summary>
		/// <param name="actView">The map view.</param>
		/// <param name="pageActView">The page layout view.</param>
		/// <param name="graphicsCont">The target page layout graphics container.</param>
		/// <param name="annoLayer">The annotation layer that the features will be taken from.</param>
		/// <param name="annotationMoveVector">Vertical offset applied to each annotation element.</param>
        public static void AddAnnotationFeaturesAsGraphics(IActiveView actView, IActiveView pageActView, IGraphicsContainer graphicsCont, IAnnotationLayer annoLayer, double annotationMoveVector)
		{
			IFeatureCursor annoLayerFCursor;
			IAnnotationFeature2 annoFeature;
			IElement element;
			IPolyline pLine;

			try
			{
				IFeatureLayer featLayer = (IFeatureLayer) annoLayer;
				annoLayerFCursor = featLayer.Search(null, true);
				annoFeature = (IAnnotationFeature2) annoLayerFCursor.NextFeature();

				// Group all elements into a pseudo text container and send only one set of
				// annotations to the display
				IGroupElement groupElement = new GroupElementClass();
				while (annoFeature != null)
				{
					element = GetClonedElement(annoFeature);
					((IElementProperties3)element).ReferenceScale = 0;
					pLine = (IPolyline) element.Geometry;
					int x, y;
					// Each end point is converted from map units to screen pixels in the map view,
					// then back into page units. This places the text on the page where it appears
					// over the map.
					actView.ScreenDisplay.DisplayTransformation.FromMapPoint(pLine.FromPoint, out x, out y);
					pLine.FromPoint = pageActView.ScreenDisplay.DisplayTransformation.ToMapPoint(x, y);
					actView.ScreenDisplay.DisplayTransformation.FromMapPoint(pLine.ToPoint, out x, out y);
					pLine.ToPoint = pageActView.ScreenDisplay.DisplayTransformation.ToMapPoint(x, y);
					element.Geometry = pLine;
					ITransform2D tr = (ITransform2D)element;
                    // The offset for each style is applied after the conversion, in page units.
                    tr.Move(0, annotationMoveVector);
					groupElement.AddElement(element);
					// Get next anno element
					annoFeature = (IAnnotationFeature2) annoLayerFCursor.NextFeature();
				}
				// All the text goes in as one group element, so the page holds a single element
				// per annotation layer.
				graphicsCont.AddElement((IElement)groupElement, 0);
			}
			finally
			{
				annoLayerFCursor = null;
				annoFeature = null;
				element = null;
				pLine = null;
			}
		}

		/// <summary>
		/// Add a legend to a page layout map frame and show it in the current view.
		/// </summary>
		/// <param name="graphicsContainer">The target graphics container.</param>
		/// <param name="activeView">The display.</param>
		/// <param name="mapFrame">The map frame within a page layout to add the legend to.</param>
		/// <param name="xmin">The lower bound for the legend x extent.</param>
		/// <param name="ymin">The lower bound for the legend y extent.</param>
		/// <param name="xmax">The upper bound for the legend x extent.</param>
		/// <param name="ymax">The upper bound for the legend y extent.</param>
		/// <param name="pageunits">PageUnits</param>
        /// <param name="top">Position at top</param>
		public static void AddLegend(IGraphicsContainer graphicsContainer, IActiveView activeView, IMapFrame mapFrame, double xmin, double ymin, double xmax, double ymax, esriUnits pageunits, bool top)
		{
			IMapSurroundFrame mapSurroundFrame;
			UID uid;
			IElement element;
			IEnvelope env;
			ILegend legend;
			ILegendItem item;
			ITextSymbol tSymbol;
			stdole.IFontDisp newFont;

			try
			{
				uid = new UIDClass();
				uid.Value = "esriCarto.Legend";
				mapSurroundFrame = mapFrame.CreateSurroundFrame(uid, null);
				mapSurroundFrame.MapSurround.Name = (string)CAResourceManager.Instance.GetResource(c_resources, "LegendCaption");

				legend = (ILegend) mapSurroundFrame.MapSurround;
				// Item 0 is expected to be the area layer. A second item, if present, is removed
				// so that only one layer appears in the legend.
				item = legend.get_Item(0);
				item.ShowHeading = false;
				item.ShowLayerName = false;

				if (legend.ItemCount > 1)
				{
					legend.RemoveItem(1);
				}

				tSymbol = legend.Format.TitleSymbol;
				tSymbol.Size = tSymbol.Size - (double)2.0;
				newFont = tSymbol.Font;
				newFont.Bold = false;
				tSymbol.Font = newFont;
				legend.Format.TitleSymbol = tSymbol;

				element = (IElement) mapSurroundFrame;
				env = new EnvelopeClass();

				// For the top-anchored legend, the box hangs down from ymax by the legend's own
				// measured height, and ymin is ignored.
				if (top)
				{
					IQuerySize szLegend = (IQuerySize) mapSurroundFrame.MapSurround;
					double width = 0;
					double height = 0;
					szLegend.QuerySize(ref width, ref height);

					env.PutCoords(xmin, (ymax - ConvertToPLUnits(height, pageunits)), xmax, ymax);
				}
				else
				{
					env.PutCoords(xmin, ymin, xmax, ymax);
				}
				element.Geometry = env;

				element.Activate(activeView.ScreenDisplay);
				graphicsContainer.AddElement(element, 0);
			}
			finally
			{
				mapSurroundFrame = null;
				uid = null;
				element = null;
				env = null;
				legend = null;
				item = null;
				tSymbol = null;
				newFont = null;
			}
		}

		/// <summary>
		/// Convert units to PageLayout units
		/// </summary>
		/// <param name="d">measure</param>
		/// <param name="u">unit of measure</param>
		/// <returns>PageLayout units</returns>
		private static double ConvertToPLUnits( double d, esriUnits u )
		{
			// The size comes in points and is converted using 72 per inch or 28.3465 per
			// centimetre. Any other non-zero page unit throws NotSupportedException.
			if ( d != 0 )
			{
				switch ( u )
				{
					case esriUnits.esriInches:	//should just be for inch
						d /= 72;
						break;

					case esriUnits.esriCentimeters:
						d /= 28.3465;
						break;

					default:
						throw new NotSupportedException();
				}
			}
			return d;
		}

		/// <summary>
		/// Export the data clock graphic as an image
		/// </summary>
		/// <param name="pageLayout">The pagelayout.</param>
		/// <param name="export">The target export format .</param>
		private void ExportDCAsImage(AxPageLayoutControl pageLayout, IExport export)
		{
			ITrackCancel track;
			IActiveView activeView;
			IEnvelope env;

			try
			{
				activeView = pageLayout.ActiveView;

				tagRECT tagRect;
				tagRect.top = 0;
				tagRect.left = 0;
				tagRect.right = (int) CAUtility.ConvertMapUnitsToPixels(activeView, activeView.Extent.Width);
				tagRect.bottom = (int) CAUtility.ConvertMapUnitsToPixels(activeView, activeView.Extent.Height);

				env = (IEnvelope) new EnvelopeClass();
				env.PutCoords(tagRect.left, tagRect.bottom, tagRect.right, tagRect.top);

				// Trim the rectangle to the actual image size
				// get the pixel bounds and convert to points
				int nResolution = (int) export.Resolution;
				// The output rectangle is taken from the exporter's pixel bounds. This replaces
				// the rectangle computed from the view extent above.
				env = export.PixelBounds;
				double left, upper, right, lower;
				env.QueryCoords(out left, out upper, out right, out lower);
				tagRect.left = (int)left;
				tagRect.top = (int)upper;
				tagRect.right = (int)right;
				tagRect.bottom = (int)lower;

				// Do the actual export
				string filename = export.ExportFileName;

				track = new CancelTrackerClass();
				// StartExporting returns the device context, and the view is drawn into it at the
				// exporter's resolution before the file is finished.
				activeView.Output(export.StartExporting(), nResolution, ref tagRect, activeView.Extent, track);
				export.FinishExporting();
				export.Cleanup();
			}
			finally
			{
				export = null;
			    track = null;
				activeView = null;
				env = null;
			}
		}

		/// <summary>
		/// Exports a data clock as a feature class
		/// </summary>
		/// <param name="dcFLayer">The Feautre Layer</param>
		/// <param name="dataClockStyle">Style of data clock.</param>
		/// <param name="outWorkSpacePath">The export workspace's path</param>
		/// <param name="dBType">Standard / Enhanced geodatabase type</param>
		/// <param name="outName">Export name</param>
		/// <param name="configKeyword">Configuration keyword</param>
		/// <returns>True for success</returns>
		public static bool ExportDataClock(IFeatureLayer dcFLayer, DataClockStyle dataClockStyle, string outWorkSpacePath, CAUtility.CADataTypes dBType
			, string outName, string configKeyword)
		{
			// exported feature class will be saved in outputWorkspace (eg c:/shapefiles)
			// outputFile will not have an extention (like .shp)

			bool WriteSuccess = false;
			IGeoFeatureLayer featLayer = null;
			IFeatureClass dcFClass = null;
			IField theField = null;
			IField geoDataField = null;
			IFeatureClass outputFClass = null;
			ITableFields tableFields = null;
			IFeatureCursor searchCursor = null;
			IFeatureCursor insertCursor = null;
			IFeature srcRow = null;
			IFeatureBuffer outputRow = null;

			string timeValue = "";
			string timeClockFieldName = string.Empty;
			List<CarryField> carryFields;
			int TimeIDFieldIndex;
			CarryField af = default(CarryField);

			try
			{

				// get the featureclass in the dc feature layer
				featLayer = (IGeoFeatureLayer) dcFLayer;
				dcFClass = featLayer.DisplayFeatureClass;
				tableFields = (ITableFields) dcFLayer;

				carryFields = new List<CarryField>();

				switch(dataClockStyle)
				{
					case DataClockStyle.Hour24:
						timeClockFieldName = c_fcName24;
						break;
					case DataClockStyle.HourRect:
						timeClockFieldName = c_fcNameRect;
						break;
					case DataClockStyle.Year:
						timeClockFieldName = c_fcAreaYearName;
						break;
					default:
						break;				
				}
				// After the join, the Time_ID field is named "AreaClass.Time_ID", for example
				// "Areas24.Time_ID". It is added to the carried fields first.
				TimeIDFieldIndex = dcFClass.FindField(timeClockFieldName + "." + c_timeField);
				af.oldFieldName = timeClockFieldName + "." + c_timeField;
				af.oldFieldIndex = TimeIDFieldIndex;
				carryFields.Add(af);

				// Loop through fields, noting all indexes where field names
				// end with Hours and Incidents.
				// These are the fields that we are interested in carrying across
				// Add Time_ID back in as well (processed above)
				for (int index = 0; index <= dcFClass.Fields.FieldCount - 1 ; index++)
				{					
					theField = dcFClass.Fields.get_Field(index);
					
					// Names are matched by suffix because the joined fields carry a table prefix.
					// A field ending in "Hours" is carried as well.
					if (theField.Name.EndsWith(c_incidentsField))
					{
						CarryField fieldtoAdd = default(CarryField);
						fieldtoAdd.oldFieldName = theField.Name;
						fieldtoAdd.oldFieldIndex = index;
						carryFields.Add(fieldtoAdd);
					}
					if (theField.Name.EndsWith(c_hoursField))
					{
						CarryField fieldtoAdd = default(CarryField);
						fieldtoAdd.oldFieldName = theField.Name;
						fieldtoAdd.oldFieldIndex = index;
						carryFields.Add(fieldtoAdd);
					}
				}

				geoDataField = dcFClass.Fields.get_Field(dcFClass.FindField(dcFClass.ShapeFieldName));

				outputFClass = CreateOutputFeatureClass(carryFields, tableFields, geoDataField.GeometryDef, outWorkSpacePath, dBType, outName, configKeyword, dataClockStyle);
				// A workspace or feature class that could not be created returns false without
				// writing any rows.
				if(outputFClass == null)
				{
					return (WriteSuccess);
				}

				// Open search cursor
				searchCursor = dcFClass.Search(null, true);
				insertCursor = outputFClass.Insert(true);

				srcRow = searchCursor.NextFeature();
				while (srcRow != null)
				{	// Start writing rows
					outputRow = outputFClass.CreateFeatureBuffer();
					outputRow.Shape = srcRow.ShapeCopy;
					foreach (CarryField f in carryFields)
					{
						object dataValue = srcRow.get_Value(f.oldFieldIndex);
						// newFieldName is filled in by CreateFieldsForExport. The Time_ID value is
						// picked up while copying, so it is parsed for the labels below.
						if (f.newFieldName.ToUpper() == c_timeField.ToUpper())
						{
							timeValue = (string) dataValue;
						}
						outputRow.set_Value(outputRow.Fields.FindField(f.newFieldName), dataValue);
					}

					//Parse the time for label output (Dat_Label and Time_Label for 24hr and Week 
					// and Month_Year and Day_Year for Y/r clock)
					
					//Parse the Time
					string[] t = timeValue.Split('-');
					// t[0] is the hour or day of month and t[1] is the weekday or month, following
					// the format written in CreateClockTable.
					int objectColumn = Convert.ToInt32((t[1]));
					int timeColumn = Convert.ToInt32((t[0]));
					switch(dataClockStyle)
					{
					case DataClockStyle.Hour24:
					case DataClockStyle.HourRect:
						// Get Day Label as Day Name
						if (objectColumn == 7)
						{
							objectColumn = 0;
						}
						DayOfWeek ObjDay = (DayOfWeek)Enum.Parse(typeof(DayOfWeek), objectColumn.ToString());
						outputRow.set_Value(outputRow.Fields.FindField(c_dayField), DateTimeFormatInfo.CurrentInfo.GetDayName(ObjDay));
				
						//Time label as hour with AM/PM designator
						DateTime timeObj = new DateTime(1, 1, 1, timeColumn, 0, 0);
						// "htt" gives the hour in 12-hour form with the designator of the current
						// culture, so hour 13 becomes "1PM".
						outputRow.set_Value(outputRow.Fields.FindField(c_timeLabelField), timeObj.ToString("htt"));
						break;
					case DataClockStyle.Year:

						// GetMonthName takes a month number from 1 to 12, which matches the
						// 1-based month in the ID.
						outputRow.set_Value(outputRow.Fields.FindField(c_YearMonthField), DateTimeFormatInfo.CurrentInfo.GetMonthName(objectColumn));
						outputRow.set_Value(outputRow.Fields.FindField(c_YearDayField), timeColumn);
						break;
					default:
						break;				
					} 

					insertCursor.InsertFeature((IFeatureBuffer) outputRow);

					// cycle to the next feature
					srcRow = searchCursor.NextFeature();
				}
				// Flushing writes the buffered inserts. Success is set only after the flush.
				insertCursor.Flush();
				WriteSuccess = true;
			}
			finally
			{
				CAUtility.ReleaseComObject(insertCursor);
				featLayer = null;
				dcFClass = null;
				theField = null;
				geoDataField = null;
				outputFClass = null;
				tableFields = null;
				searchCursor = null;
				insertCursor = null;
				srcRow = null;
				outputRow = null;
			}
			return (WriteSuccess);
		}

		/// <summary>
		/// Create fields for the feature class based from the fields list supplied.
		/// </summary>
		/// <param name="carryFields">list of field indexes for the original 
		/// data set to carry over to the new feature class.
		/// </param>
		/// <param name="geomDef">The geometry definition.</param>
		/// <param name="pTableFields">The source fields.</param>
		/// <param name="dBType">Type of DBMS database.</param>
		/// <param name="dataClockStyle">Type of data clock</param>
		/// <returns>IFields for used for created a new feature class.</returns>
		public static IFields CreateFieldsForExport(List<CarryField> carryFields,
			IGeometryDef geomDef, ITableFields pTableFields, CAUtility.CADataTypes dBType, DataClockStyle dataClockStyle)
		{
			IFields outFields = null;
			IFieldsEdit outFieldsEdit = null;
			IField outField = null;
			IFieldEdit fieldEdit = null;
			IField field = default(IField);
			string fieldName = string.Empty;
			try
			{
				outFields = new FieldsClass();
				outFieldsEdit = (IFieldsEdit) outFields;
				// always add SHAPE field - required
				outField = new FieldClass();
				fieldEdit = (IFieldEdit) outField;
				fieldEdit.Name = "Shape";
				fieldEdit.Type = esriFieldType.esriFieldTypeGeometry;
				fieldEdit.GeometryDef = geomDef;
				outFieldsEdit.AddField(outField);

				//Add OID field - always keep a local objectid
				outField = new FieldClass();
				fieldEdit = (IFieldEdit) outField;
				fieldEdit.Type = esriFieldType.esriFieldTypeOID;
				fieldEdit.Name = "OBJECTID";
				outFieldsEdit.AddField(outField);

				//Add fields that were carried across
				for (int i = 0; i <= carryFields.Count - 1; i++)
				{
					CarryField f = (CarryField)carryFields[i];
					field = pTableFields.get_Field(f.oldFieldIndex);
					IClone fieldClone = (IClone) field;
					IClone clonedField = fieldClone.Clone();
					fieldEdit = (IFieldEdit) clonedField;

					fieldName = CAUtility.RemoveFieldNamePrefix(field.Name, false);
					// A carried OID field is turned into a plain integer, with an "_" suffix
					// before it is made unique, because the new class has its own OBJECTID.
					if (field.Type == esriFieldType.esriFieldTypeOID)
					{
						// special case for OID fields in terms of naming of oid-from-dataset field
						fieldName = CAUtility.IncrementField(fieldName + "_", ref outFields, dBType);
						fieldEdit.Type = esriFieldType.esriFieldTypeInteger;
					}
					else
					{
						// The Incidents field keeps its exact name so that its values can be found
						// by name. Every other carried name is made unique in the output fields.
						if (fieldName != c_incidentsField)
						{
							fieldName = CAUtility.IncrementField(fieldName, ref outFields, dBType);
						}
					}
					fieldEdit.Name = fieldName;
					// The new name is stored back into the list entry, because ExportDataClock
					// looks up values by newFieldName.
					f.newFieldName = fieldName;
					carryFields[i] = f;
					outFieldsEdit.AddField((IField) clonedField);
				}
				//Add day and time fstring fields

				switch(dataClockStyle)
				{
					case DataClockStyle.Hour24:
					case DataClockStyle.HourRect:
						outField = new FieldClass();
						fieldEdit = (IFieldEdit) outField;
						fieldEdit.Type = esriFieldType.esriFieldTypeString;
						// Day names and hour labels are written into 10-character text fields.
						fieldEdit.Length = 10;
						fieldEdit.Name = c_dayField;
						outFieldsEdit.AddField(outField);
						outField = new FieldClass();
						fieldEdit = (IFieldEdit) outField;
						fieldEdit.Type = esriFieldType.esriFieldTypeString;
						fieldEdit.Length = 10;
						fieldEdit.Name = c_timeLabelField;
						outFieldsEdit.AddField(outField);
						break;
					case DataClockStyle.Year:
						outField = new FieldClass();
						fieldEdit = (IFieldEdit) outField;
						fieldEdit.Type = esriFieldType.esriFieldTypeString;
						fieldEdit.Length = 10;
						fieldEdit.Name = c_YearMonthField;
						outFieldsEdit.AddField(outField);
						outField = new FieldClass();
						fieldEdit = (IFieldEdit) outField;
						fieldEdit.Type = esriFieldType.esriFieldTypeInteger;
						fieldEdit.Name = c_YearDayField;
						outFieldsEdit.AddField(outField);
						break;
					default:
						break;				
				} 
				return outFields;
			}
			finally
			{
				outFields = null;
				outFieldsEdit = null;
				outField = null;
				fieldEdit = null;
			}
		}

		/// <summary>
		///  Create feature class on disk.
		/// </summary>
		/// <param name="carryFields">List of field indexes for the original 
		/// data set to carry over to the new feature class.</param>
		/// <param name="pTableFields">Target Fields</param>
		/// <param name="geomDef">IGeometryDef for fields</param>
		/// <param name="workSpacePath">The target workspace.</param> 
		/// <param name="dBType">Type of DBMS database.</param>
		/// <param name="outputFeatureClassName">Target Feature Class name</param>
		/// <param name="configKeyword">Configuration Keyword</param>
		/// <param name="dataClockStyle">Type of data clock</param>
		/// <returns>IFeatureClass of created feature class</returns>
		private static IFeatureClass CreateOutputFeatureClass(List<CarryField> carryFields,
			ITableFields pTableFields, IGeometryDef geomDef, string workSpacePath, CAUtility.CADataTypes dBType
			, string outputFeatureClassName, string configKeyword, DataClockStyle dataClockStyle)
		{
			IWorkspace outWorkspace;
			IFields outFields;
			IDataset outDataset;
			IFeatureClass outFeatureClass;
			try
			{
				// A null workspace makes the method return null, and the caller then reports
				// failure.
				outWorkspace = CAUtility.OpenWorkspace(workSpacePath, dBType, out outDataset);
				if (outWorkspace == null)
				{ return null; }

				outFields = CreateFieldsForExport(carryFields, geomDef, pTableFields, dBType, dataClockStyle);

				// workaround..  shapefile exporter won't accept fname.shp
				if (outputFeatureClassName.IndexOf(".shp") > 0)
				{
					outputFeatureClassName = outputFeatureClassName.Replace(".shp","");
				}

				outFeatureClass = CAUtility.CreateNewFeatureClass((IFeatureWorkspace) outWorkspace, outFields, outputFeatureClassName, esriFeatureType.esriFTSimple, configKeyword, outDataset);
				if (outFeatureClass == null)
				{ return null; }
				return outFeatureClass;
			}
			finally
			{
				outWorkspace = null;
				outDataset = null;
				outFeatureClass = null;
			}
		}

		#endregion 
	}
}
