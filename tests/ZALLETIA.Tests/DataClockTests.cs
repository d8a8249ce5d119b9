/*
 * Exercises the data clock engine, its result window and its wizard form against small point
 * layers built in scratch workspaces. Each fact builds incidents with Incidents, then runs Clock,
 * which calls CADataClockCreator in a fixed order: Create, the clock table, the joined clock
 * layer, the renderer and the annotation classes. Cells reads the resulting per-cell counts keyed
 * by Time_ID, so the same check can compare the clock layer and its exported shapefile. Every test
 * instance gets its own temporary directory and a DialogCloser, and Dispose removes both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Output;
using ESRI.ArcGIS.SystemUI;
using Xunit;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration.Dataclock;
using ZALLETIA.CrimeAnalyst.Desktop.UI.DataClock;
using ZALLETIA.CrimeAnalyst.Tools.DataClock;

namespace ZALLETIA.Tests
{
    /// <summary>The data clock (004 CADataClockCreator) run as frmCADataClock runs it, over the shipped templates.</summary>
    public class DataClockTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID per instance keeps each test's exports apart; xUnit builds a new instance
        /// for every fact.
        /// </summary>
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "clock" + Guid.NewGuid().ToString("N"));
        private readonly ESRI.ArcGIS.Framework.IApplication m_app;
        /// <summary>
        /// Created with the instance, so its timer is already answering stray modal dialogs before
        /// the constructor body runs.
        /// </summary>
        private readonly DialogCloser m_closer = new DialogCloser();

        public DataClockTests()
        {
            TestSetup.Init();
            m_app = ArcMapHost.Host.Setup();   // the example's set-up: the application, and ArcGIS's version key the clock layout reads
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            m_closer.Dispose();
            // IOException is swallowed so that a directory still in use does not turn a passed
            // test into a failure.
            try { Directory.Delete(m_dir, true); } catch (IOException) { }
        }

        /// <summary>An in-memory point layer with the given "NAME:Date|String" fields (indexes 2, 3, ...) and rows.</summary>
        private static IFeatureLayer Incidents(string[] fields, params object[][] rows)
        {
            IGeometryDefEdit def = new GeometryDefClass();
            def.GeometryType_2 = esriGeometryType.esriGeometryPoint;
            IFieldsEdit all = new FieldsClass();
            all.AddField(new FieldClass { Name = "OBJECTID", Type = esriFieldType.esriFieldTypeOID });
            all.AddField(new FieldClass { Name = "Shape", Type = esriFieldType.esriFieldTypeGeometry, GeometryDef = (IGeometryDef)def });
            // Each spec is split on ':' into name and type, and any type other than "Date" becomes
            // a 10-character string. OBJECTID and Shape hold indexes 0 and 1, so these fields
            // start at index 2.
            foreach (string[] f in fields.Select(f => f.Split(':')))
                all.AddField(new FieldClass { Name = f[0], Type = f[1] == "Date" ? esriFieldType.esriFieldTypeDate : esriFieldType.esriFieldTypeString, Length = 10 });
            // A new scratch workspace on every call keeps each layer's feature class separate from
            // the others.
            IFeatureClass fc = ((IFeatureWorkspace)new ScratchWorkspaceFactoryClass().CreateNewScratchWorkspace()).CreateFeatureClass("incidents", all, null, null, esriFeatureType.esriFTSimple, "Shape", "");
            foreach (object[] row in rows)
            {
                IFeature f = fc.CreateFeature();
                // All points share one location; only the date and time attributes feed the clock.
                f.Shape = new PointClass { X = 1, Y = 1 };
                // row[i] goes to field i + 2, past OBJECTID and Shape. A DBNull.Value entry leaves
                // that field empty, which is how the facts supply a missing end date or time.
                for (int i = 0; i < row.Length; i++) f.set_Value(i + 2, row[i]);
                f.Store();
            }
            return new FeatureLayerClass { FeatureClass = fc };
        }

        /// <summary>frmCADataClock's engine calls: Create over the display table, the clock table, the joined clock layer, its renderer and annotation.</summary>
        private static IFeatureLayer Clock(IFeatureLayer layer, DateFormatting format, DataClockStyle style, DateFieldIndexes idx, DateFieldTypes types, CAApplicationSettings settings, out int processed, out int excluded, out ITable table)
        {
            // A null filter on the display table passes every record to the creator.
            CADataClockCreator creator = new CADataClockCreator(((IDisplayTable)layer).SearchDisplayTable(null, true), settings, format, style, idx, types);
            // Create must succeed before the table and layer steps; processed and excluded come
            // only from this call.
            Assert.True(creator.Create(out processed, out excluded, false));
            table = creator.CreateClockTable();
            IFeatureLayer clock, outer;
            // Builds the clock layer from the table just made. The outer layer is not used here.
            CADataClockCreator.CreateClockFLayer(table, style, out clock, out outer);
            IGeoFeatureLayer geo = (IGeoFeatureLayer)clock;
            // The count field is looked up by its alias, "Incidents", rather than by name. In the
            // joined class, names can carry a table prefix, and Cells finds Time_ID by suffix for
            // the same reason.
            string field = geo.DisplayFeatureClass.Fields.get_Field(CAUtility.FindFieldByAlias(geo.DisplayFeatureClass.Fields, "Incidents")).Name;
            // Renders the counts in 5 classes over the yellow-to-red ramp from Ramp.
            geo.Renderer = (IFeatureRenderer)CADataClockCreator.CreateRenderer(field, (ITable)geo.DisplayFeatureClass, 5, Ramp(), false, "Slope", Color.White.ToArgb());
            IAnnotationLayer days, times;
            CADataClockCreator.GetAnnotationFClasses(style, out days, out times);
            // Both annotation classes, day labels and time labels, must hold features for the
            // clock to count as complete.
            Assert.True(((IFeatureLayer)days).FeatureClass.FeatureCount(null) > 0 && ((IFeatureLayer)times).FeatureClass.FeatureCount(null) > 0);
            return clock;
        }

        private static IColorRamp Ramp()
        {
            // The end colour, pure red (255, 0, 0), is the colour the picture check in the first
            // fact searches for.
            return new AlgorithmicColorRampClass { FromColor = RgbColorClass.FromRgb(255, 255, 0), ToColor = RgbColorClass.FromRgb(255, 0, 0) };
        }

        /// <summary>Incidents by Time_ID, as the features of a class (a clock layer's joined class or an export) hold them.</summary>
        private static Dictionary<string, double> Cells(IFeatureClass fc)
        {
            // Matches by suffix, so a qualified join name such as a prefixed Time_ID still
            // resolves.
            int id = Enumerable.Range(0, fc.Fields.FieldCount).First(i => fc.Fields.get_Field(i).Name.EndsWith("Time_ID"));
            int n = CAUtility.FindFieldByAlias(fc.Fields, "Incidents");
            Dictionary<string, double> cells = new Dictionary<string, double>();
            IFeatureCursor c = fc.Search(null, false);
            for (IFeature f = c.NextFeature(); f != null; f = c.NextFeature())
            {
                Assert.Equal(esriGeometryType.esriGeometryPolygon, f.Shape.GeometryType);
                // Dictionary.Add throws on a repeated key, so this also checks that each Time_ID
                // cell appears once.
                cells.Add((string)f.get_Value(id), Convert.ToDouble(f.get_Value(n)));
            }
            return cells;
        }

        [Fact]
        public void DateStampLayerCountsEachRecordOnceOnThe24HourClockItsExportAndPicture()
        {
            // 4 March 2024 is a Monday, so the first two rows fall on day 1 at 13:xx. An empty
            // TO_D makes a record a single moment.
            IFeatureLayer layer = Incidents(new[] { "FROM_D:Date", "TO_D:Date" },
                new object[] { new DateTime(2024, 3, 4, 13, 30, 0), DBNull.Value },
                new object[] { new DateTime(2024, 3, 4, 13, 45, 0), DBNull.Value },
                new object[] { new DateTime(2024, 3, 5, 22, 15, 0), new DateTime(2024, 3, 6, 1, 40, 0) },
                new object[] { new DateTime(2024, 3, 10, 9, 0, 0), DBNull.Value });
            int processed, excluded;
            ITable table;
            IFeatureLayer clock = Clock(layer, DateFormatting.DateStamp, DataClockStyle.Hour24, new DateFieldIndexes { fromDateFieldInd = 2, toDateFieldInd = 3, fromTimeFieldInd = -1, toTimeFieldInd = -1 },
                new DateFieldTypes { dateFieldFD = true, dateFieldTD = true }, new CAApplicationSettings(), out processed, out excluded, out table);

            // Monday 13:xx twice; Tuesday 22:15 to Wednesday 01:40 spreads over four hours; Sunday 09:00.
            Dictionary<string, double> cells = Cells(((IGeoFeatureLayer)clock).DisplayFeatureClass);
            // 168 cells is 24 hours times 7 days. All 4 records are processed and none is
            // excluded.
            Assert.Equal(new[] { 4, 0, 168 }, new[] { processed, excluded, cells.Count });
            // Keys read "hour-day" with Monday as 1. Monday 13 holds 2. The Tuesday 22:15 to
            // Wednesday 01:40 range touches hours 22, 23, 0 and 1, so it gives 1/4 to each. Sunday
            // 9 holds 1. The total is 2 + 4 × 0.25 + 1 = 4, one per record.
            Assert.Equal(new[] { 2, 0.25, 0.25, 0.25, 0.25, 1, 4 }, new[] { cells["13-1"], cells["22-2"], cells["23-2"], cells["0-3"], cells["1-3"], cells["9-7"], cells.Values.Sum() });

            // Export writes a shapefile named "clock" into the test directory. The next lines
            // reopen it and expect exactly the same cell counts.
            Assert.True(CADataClockCreator.ExportDataClock(clock, DataClockStyle.Hour24, m_dir, CAUtility.CADataTypes.CAShapefile, "clock", ""));
            IFeatureClass exported = ((IFeatureWorkspace)new ShapefileWorkspaceFactoryClass().OpenFromFile(m_dir, 0)).OpenFeatureClass("clock");
            Assert.Equal(cells, Cells(exported));

            string picture = Path.Combine(m_dir, "clock.png");
            // This creator has no display table because only CreateDCPicture is used. The pixel
            // bounds fix the PNG at 504 by 576.
            new CADataClockCreator(null, new CAApplicationSettings(), DateFormatting.DateStamp, DataClockStyle.Hour24, new DateFieldIndexes(), new DateFieldTypes())
                .CreateDCPicture(DataClockStyle.Hour24, 5, Ramp(), new ExportPNGClass { ExportFileName = picture, PixelBounds = new EnvelopeClass { XMin = 0, YMin = 0, XMax = 504, YMax = 576 } }, "Burglary", table, false, "Slope", Color.White.ToArgb(), processed, excluded);
            using (Bitmap image = new Bitmap(picture))
            {
                Assert.Equal(new Size(504, 576), image.Size);
                // Scans every pixel, row by row, for at least one in the ramp's end colour.
                Assert.Contains(Enumerable.Range(0, 504 * 576).Select(i => image.GetPixel(i % 504, i / 504)), c => c.R == 255 && c.G == 0 && c.B == 0);
            }
        }

        [Fact]
        public void SeparateFieldsLayerCountsShortAndSpreadRangesOnTheYearClock()
        {
            // The string time fields are read with the "HH:mm" format.
            CAApplicationSettings settings = new CAApplicationSettings { TimeFormats = new ArrayList { "HH:mm" } };
            IFeatureLayer layer = Incidents(new[] { "FROM_D:Date", "FROM_T:String", "TO_D:Date", "TO_T:String" },
                new object[] { new DateTime(2024, 2, 3), "10:05", new DateTime(2024, 2, 3), "10:20" },
                new object[] { new DateTime(2024, 1, 31), "23:00", new DateTime(2024, 2, 1), "00:59" },
                new object[] { new DateTime(2024, 12, 25), "18:15", DBNull.Value, DBNull.Value },
                new object[] { DBNull.Value, "10:00", DBNull.Value, DBNull.Value });
            int processed, excluded;
            ITable table;
            IFeatureLayer clock = Clock(layer, DateFormatting.Separate, DataClockStyle.Year, new DateFieldIndexes { fromDateFieldInd = 2, fromTimeFieldInd = 3, toDateFieldInd = 4, toTimeFieldInd = 5 },
                new DateFieldTypes { dateFieldFD = true, dateFieldTD = true }, settings, out processed, out excluded, out table);

            // Ranges under half an hour (10:05-10:20, and 18:15 with no end) still count one each; the record with no date is excluded.
            Dictionary<string, double> cells = Cells(((IGeoFeatureLayer)clock).DisplayFeatureClass);
            // 372 cells is 31 days times 12 months. The dateless record still counts as processed
            // but is also counted as excluded.
            Assert.Equal(new[] { 4, 1, 372 }, new[] { processed, excluded, cells.Count });
            // Keys read "day-month". 3 Feb holds 1. The 31 Jan 23:00 to 1 Feb 00:59 range splits
            // 0.5 and 0.5. 25 Dec holds 1. The total is 3, since the excluded record adds nothing.
            Assert.Equal(new[] { 1, 0.5, 0.5, 1, 3 }, new[] { cells["3-2"], cells["31-1"], cells["1-2"], cells["25-12"], cells.Values.Sum() });
        }

        [Fact]
        public void ResultWindowIdentifiesASegmentAndSelectsItsRecords()
        {
            // Two records fall in Monday 13:xx and one on Tuesday at 09:00. The source layer is
            // added to the focus map so that its selection can be checked.
            IFeatureLayer layer = Incidents(new[] { "FROM_D:Date" }, new object[] { new DateTime(2024, 3, 4, 13, 30, 0) }, new object[] { new DateTime(2024, 3, 4, 13, 45, 0) }, new object[] { new DateTime(2024, 3, 5, 9, 0, 0) });
            ((IMxDocument)m_app.Document).FocusMap.AddLayer(layer);
            DateFieldIndexes idx = new DateFieldIndexes { fromDateFieldInd = 2, toDateFieldInd = -1, fromTimeFieldInd = -1, toTimeFieldInd = -1 };
            DateFieldTypes types = new DateFieldTypes { dateFieldFD = true };
            int processed, excluded;
            ITable table;
            IFeatureLayer clock = Clock(layer, DateFormatting.DateStamp, DataClockStyle.Hour24, idx, types, new CAApplicationSettings(), out processed, out excluded, out table);
            IAnnotationLayer days, times;
            CADataClockCreator.GetAnnotationFClasses(DataClockStyle.Hour24, out days, out times);
            using (frmCADataClockShow show = new frmCADataClockShow(m_app, DataClockStyle.Hour24, clock, null, days, times, "Title", layer, null, idx, types, false, new CAApplicationSettings(), processed, excluded))
            {
                // The page layout control is private to the form, so it is read by reflection.
                AxPageLayoutControl page = (AxPageLayoutControl)show.GetType().GetField("axPageLayoutControl", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(show);
                // Cell "13-1" holds the two Monday afternoon records, so it is the one clicked.
                IFeature cell = clock.FeatureClass.Search(new QueryFilterClass { WhereClause = "Time_ID = '13-1'" }, false).NextFeature();
                int x, y;
                ((IActiveView)page.ActiveView.FocusMap).ScreenDisplay.DisplayTransformation.FromMapPoint(((IArea)cell.Shape).Centroid, out x, out y);
                // Identify runs first and sets the status bar; the feature-select tool then
                // selects the cell's source records.
                foreach (ITool tool in new ITool[] { new CAToolIdentify(), new CAToolDCFeatureSelect() })
                {
                    ((ICommand)tool).OnCreate(page);
                    // Button 1 at the cell centroid's screen position, as converted by the page
                    // map's display transformation.
                    tool.OnMouseDown(1, 0, x, y);
                }
                // The status bar text ends with the cell's count, 2.
                Assert.EndsWith(" 2", show.StatusBar);
                // The selection lands on the original incident layer, not on the clock layer.
                Assert.Equal(2, ((IFeatureSelection)layer).SelectionSet.Count);
            }
        }

        [Fact]
        public void WizardWaitsForTheEndTimeFieldWhenStartAndEndTimesAreSeparate()
        {
            ((IMxDocument)m_app.Document).FocusMap.AddLayer(Incidents(new[] { "FROM_D:Date", "FROM_T:String", "TO_D:Date", "TO_T:String" }));
            using (frmCADataClock form = new frmCADataClock(m_app, new DataClockDefaults()))
            {
                // Reads the form's private controls by name through reflection.
                Func<string, object> control = n => typeof(frmCADataClock).GetField(n, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form);
                ((System.Windows.Forms.ComboBox)control("cboLayer")).SelectedIndex = 0;
                ((System.Windows.Forms.RadioButton)control("radStartEnd")).Checked = true;
                ((System.Windows.Forms.RadioButton)control("radSepDateTime")).Checked = true;
                // With the layer chosen and separate start and end fields selected, OK is enabled.
                Assert.True(((System.Windows.Forms.Button)control("btnOK")).Enabled);
                ((System.Windows.Forms.ComboBox)control("cboToTimeFld")).SelectedIndex = -1;
                // Clearing only the end-time field must disable OK again.
                Assert.False(((System.Windows.Forms.Button)control("btnOK")).Enabled);
            }
        }
    }
}
