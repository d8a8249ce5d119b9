using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Xunit;
using ZALLETIA.CrimeAnalyst.Configuration;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Core.SMRouting;
using Classification = ZALLETIA.CrimeAnalyst.Configuration.Classification;

namespace ZALLETIA.Tests
{
    /// <summary>Core (009), Configuration (001) and SMRouting (007) jobs on stand-in data in a temp folder.</summary>
    public class CoreTests : IDisposable
    {
        /// <summary>
        /// A GUID in "N" format (32 hex digits, no hyphens) gives each test instance a folder of
        /// its own, so tests never see each other's files.
        /// </summary>
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "core" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Environment variable name to value, filled through TestSetup.UseTempProfile and written
        /// back in Dispose.
        /// </summary>
        private readonly Dictionary<string, string> m_env = new Dictionary<string, string>();

        public CoreTests()
        {
            TestSetup.Init();
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            // Writing each stored value back undoes the profile redirection; a null value removes
            // the variable.
            foreach (KeyValuePair<string, string> v in m_env) Environment.SetEnvironmentVariable(v.Key, v.Value);
            // Only IOException is swallowed, so a file still held open cannot fail the cleanup;
            // any other exception still propagates.
            try { Directory.Delete(m_dir, true); } catch (IOException) { }
        }

        /// <summary>
        /// Every field gets length 20 whatever its type; def stays null except for geometry fields.
        /// </summary>
        private static IField NewField(string name, esriFieldType type, IGeometryDef def = null)
        {
            IFieldEdit f = new FieldClass();
            f.Name = name;
            f.Type = type;
            f.Length = 20;
            f.GeometryDef_2 = def;
            return f;
        }

        private static IFields NewFields(params IField[] fields)
        {
            IFieldsEdit all = new FieldsClass();
            foreach (IField f in fields) all.AddField(f);
            return all;
        }

        private static IPoint Pt(double x, double y)
        {
            IPoint p = new PointClass();
            p.PutCoords(x, y);
            return p;
        }

        /// <summary>
        /// A square with corners (0,0) and (size,size), e.g. Box(3) spans 0..3 on both axes, so
        /// larger sizes give larger extents.
        /// </summary>
        private static IPolygon Box(double size)
        {
            IPolygon p = new PolygonClass();
            ((ISegmentCollection)p).SetRectangle(new EnvelopeClass { XMin = 0, YMin = 0, XMax = size, YMax = size });
            return p;
        }

        private static IFeatureWorkspace InMemory()
        {
            // A fresh GUID as the workspace name keeps each call's workspace separate; Create
            // returns a name object, and opening it yields the workspace.
            return (IFeatureWorkspace)((IName)new InMemoryWorkspaceFactoryClass().Create("", Guid.NewGuid().ToString("N"), null, 0)).Open();
        }

        [Fact]
        public void SettingsAreSavedAndLoadedBackUnchanged()
        {
            TestSetup.UseTempProfile(m_dir, m_env);
            // LoadAppSettings runs before the fields are set, so every setting the test does not
            // touch keeps whatever the load produced.
            CAApplicationSettings saved = new CAApplicationSettings();
            saved.LoadAppSettings();
            saved.DefaultDirectory = m_dir;
            saved.DateFormats = new ArrayList { "yyyy-MM-dd" };
            saved.UseAliasNames = true;
            saved.PRJFilePath = Path.Combine(m_dir, "grid.prj");
            saved.SaveAppSettings();

            CAApplicationSettings loaded = new CAApplicationSettings();
            // A true result shows that the file written by the first instance was found and read.
            Assert.True(loaded.LoadAppSettings());
            Assert.Equal(m_dir, loaded.DefaultDirectory);
            Assert.Equal(new ArrayList { "yyyy-MM-dd" }, loaded.DateFormats);
            Assert.True(loaded.UseAliasNames);
            Assert.Equal(saved.PRJFilePath, loaded.PRJFilePath);
            // XYDomain and JTCSymbol are never set here, so these checks cover values that only
            // pass through the save and load unchanged.
            Assert.Equal(saved.XYDomain.XMax, loaded.XYDomain.XMax);
            Assert.Equal(2.0, ((ICartographicLineSymbol)loaded.JTCSymbol).Width);
            // A change of the repeat victimisation class count alone is saved too.
            loaded.RVClasses = 7;
            loaded.SaveAppSettings();
            // The first instance reloading and seeing 7 shows that both instances read and write
            // the same stored settings.
            Assert.True(saved.LoadAppSettings());
            Assert.Equal(7, saved.RVClasses);
        }

        [Fact]
        public void DateTimeFilterPicksRowsAndDataClockCountsOneEventPerRecord()
        {
            // Field 0 is the OID, so FROM_DATE is index 1 and TO_DATE index 2, which the set_Value
            // calls and fromDateFieldInd/toDateFieldInd rely on.
            ITable table = InMemory().CreateTable("events", NewFields(NewField("OBJECTID", esriFieldType.esriFieldTypeOID), NewField("FROM_DATE", esriFieldType.esriFieldTypeDate), NewField("TO_DATE", esriFieldType.esriFieldTypeDate)), null, null, "");
            DateTime?[,] data =
            {
                { new DateTime(2024, 3, 4, 13, 30, 0), new DateTime(2024, 3, 4, 15, 10, 0) },
                { new DateTime(2024, 3, 5, 22, 0, 0), new DateTime(2024, 3, 6, 2, 0, 0) },
                { new DateTime(2024, 3, 10, 9, 0, 0), null },
                { new DateTime(2024, 3, 4, 10, 50, 0), new DateTime(2024, 3, 5, 10, 10, 0) },
                { new DateTime(2024, 3, 5, 12, 30, 0), null },
            };
            // The rows get OIDs 1 to 5 in array order; rows 3 and 5 have no end date.
            for (int i = 0; i < data.GetLength(0); i++)
            {
                IRow r = table.CreateRow();
                r.set_Value(1, data[i, 0]);
                r.set_Value(2, data[i, 1]);
                r.Store();
            }

            CAApplicationSettings settings = new CAApplicationSettings();
            DateFieldTypes types = new DateFieldTypes { dateFieldFD = true, dateFieldTD = true };
            // -1 for both time indexes means the times come from the date fields themselves.
            DateFieldIndexes idx = new DateFieldIndexes { fromDateFieldInd = 1, toDateFieldInd = 2, fromTimeFieldInd = -1, toTimeFieldInd = -1 };
            // With this search a record must lie within 4-6 March and also touch 12:00-13:00 to be
            // chosen.
            DateSearchParameters search = new DateSearchParameters { checkByDate = true, rangeDate = true, checkByTime = true };
            DateSearchValues values = new DateSearchValues { searchFromDate = new DateTime(2024, 3, 4), searchToDate = new DateTime(2024, 3, 6), searchFromTime = new TimeSpan(12, 0, 0), searchToTime = new TimeSpan(13, 0, 0) };
            DateFormatIndexes formats = new DateFormatIndexes { dateFormatIndex = -1, dateTimeFormatIndex = -1, timeFormatIndex = -1 };
            decimal[,] clock = new decimal[24, 7];
            List<int> chosen = new List<int>();
            // A non-recycling cursor over all rows, since each row is kept in a variable and
            // passed by ref.
            ICursor cursor = table.Search(null, false);
            for (IRow row = cursor.NextRow(); row != null; row = cursor.NextRow())
            {
                DateTimeRecordValues rec;
                Assert.True(CADateTimeUtility.GetRecordValues(ref row, ref settings, types, idx, search, ref formats, out rec));
                // Row 1 (13:30-15:10) and row 2 (22:00-02:00) miss the time window, row 3 (10
                // March) misses the dates, and row 5 (12:30) falls inside both.
                if (CADateTimeUtility.CheckDateTime(rec, search, values)) chosen.Add(row.OID);
                // Records with an end date are spread over the hour-by-weekday cells they cover;
                // records without one fill a single cell.
                if (rec.toDateNotNull) CADateTimeUtility.PopulateSegmentRange(rec.fromDate, rec.toDate, ref clock);
                else CADateTimeUtility.PopulateSingleSegment(rec.fromDate, ref clock);
            }

            // Row 4 runs from 10:50 to 10:10 the next day, so it covers 12:00-13:00 on its first day.
            Assert.Equal(new[] { 4, 5 }, chosen);
            // Each record adds a total weight of one, so five records sum to 5; rounding to 10
            // places absorbs decimal division remainders.
            Assert.Equal(5m, Math.Round(clock.Cast<decimal>().Sum(), 10));
        }

        [Fact]
        public void UniqueValuesAndSelectionExportedToShapefile()
        {
            string outDir = Path.Combine(m_dir, "out");
            Directory.CreateDirectory(outDir);
            // A shapefile workspace on the temp folder, so the feature class is written there as
            // files.
            IFeatureWorkspace ws = (IFeatureWorkspace)new ShapefileWorkspaceFactoryClass().OpenFromFile(m_dir, 0);
            IGeometryDefEdit def = new GeometryDefClass();
            def.GeometryType_2 = esriGeometryType.esriGeometryPoint;
            def.SpatialReference_2 = new SpatialReferenceEnvironmentClass().CreateSpatialReference(27700);
            // 27700 is the British National Grid (EPSG) reference, which the export carries into
            // the output shapefile.
            IFeatureClass fc = ws.CreateFeatureClass("crimes", NewFields(NewField("OBJECTID", esriFieldType.esriFieldTypeOID), NewField("Shape", esriFieldType.esriFieldTypeGeometry, def), NewField("TYPE", esriFieldType.esriFieldTypeString), NewField("VALUE", esriFieldType.esriFieldTypeInteger)), null, null, esriFeatureType.esriFTSimple, "Shape", "");
            string[] kinds = { "Burglary", "Theft", "Burglary", "" };
            IFeatureCursor insert = fc.Insert(true);
            // Feature i sits at x = 100·i with VALUE = 10·i, so the two Burglary rows (i = 0 and
            // 2) have values 0 and 20 and x 0 and 200.
            for (int i = 0; i < kinds.Length; i++)
            {
                IFeatureBuffer b = fc.CreateFeatureBuffer();
                b.Shape = Pt(100 * i, 50);
                b.set_Value(fc.FindField("TYPE"), kinds[i]);
                b.set_Value(fc.FindField("VALUE"), i * 10);
                insert.InsertFeature(b);
            }
            insert.Flush();

            ITable table = (ITable)fc;
            Form form = null;
            // Four rows with one repeated kind give three entries, sorted, with "<Null>" first.
            Assert.Equal(new ArrayList { "<Null>", "Burglary", "Theft" }, CADataUtility.GetUniqueValues(0, false, ref table, fc.FindField("TYPE"), ref form));
            // With a cancel button but no parent form there is no progress dialog to update.
            Assert.Equal(new ArrayList { "<Null>", "Burglary", "Theft" }, CADataUtility.GetUniqueValues(0, true, ref table, fc.FindField("TYPE"), ref form));

            ISelectionSet sel = table.Select(new QueryFilterClass { WhereClause = "\"TYPE\" = 'Burglary'" }, esriSelectionType.esriSelectionTypeIDSet, esriSelectionOption.esriSelectionOptionNormal, null);
            // Exports only the selected features, into outDir under the base name "burglary".
            CADataUtility.ExportFCSelectionSet(sel, outDir, CAUtility.CADataTypes.CAShapefile, "burglary", "");

            var read = NetTopologySuite.IO.Esri.Shapefile.ReadAllFeatures(Path.Combine(outDir, "burglary.shp"));
            Assert.Equal(new[] { "Burglary", "Burglary" }, read.Select(f => (string)f.Attributes["TYPE"]));
            Assert.Equal(new[] { 0.0, 20.0 }, read.Select(f => Convert.ToDouble(f.Attributes["VALUE"])));
            // read[1] is the second Burglary feature, i = 2, so its x is 200.
            Assert.Equal(200, read[1].Geometry.Coordinate.X);

            ISelectionSet none = table.Select(new QueryFilterClass { WhereClause = "\"TYPE\" = 'Arson'" }, esriSelectionType.esriSelectionTypeIDSet, esriSelectionOption.esriSelectionOptionNormal, null);
            // A selection matching no rows still produces a shapefile, which reads back with no
            // features.
            CADataUtility.ExportFCSelectionSet(none, outDir, CAUtility.CADataTypes.CAShapefile, "arson", "");
            Assert.Empty(NetTopologySuite.IO.Esri.Shapefile.ReadAllFeatures(Path.Combine(outDir, "arson.shp")));
        }

        [Fact]
        public void ClassificationSchemeSavedLoadedAndOlderVersionDropped()
        {
            TestSetup.UseTempProfile(m_dir, m_env);
            CACrimeCountsClasses classes = new CACrimeCountsClasses();
            classes.LoadAppSettings();
            ClassificationElement burglary = new ClassificationElement { alias = "Burglary", possibleValues = new ArrayList { "28", "29" } };
            classes.AppendNewClassification(new Classification { name = "Mine", version = CACrimeCountsClasses.c_customString, elements = new[] { burglary } });
            classes.AppendNewClassification(new Classification { name = "Shipped", version = "1.2.3.4", elements = new ClassificationElement[0] });

            CACrimeCountsClasses loaded = new CACrimeCountsClasses();
            using (new DialogCloser())
            {
                // The dropped scheme makes the load look for the shared copy, which is absent here.
                loaded.LoadAppSettings();
            }
            // Single() fails unless exactly one scheme survives the load, so this also proves
            // "Shipped" was dropped.
            Classification mine = loaded.Classifications.Cast<Classification>().Single();
            Assert.Equal("Mine", mine.name);
            Assert.Equal(new ArrayList { "28", "29" }, ClassificationElement.FindElementByAlias(mine.elements, "Burglary").possibleValues);
        }

        [Fact]
        public void ElementValuesPassOverAGroupWithNoValuesOfItsOwn()
        {
            ClassificationElement burglary = new ClassificationElement { alias = "Burglary", possibleValues = new ArrayList { "28", "29" } };
            ClassificationElement property = new ClassificationElement { alias = "Property", children = new[] { burglary } };
            // "All" has an empty value list and "Property" has none at all, so the only values
            // must come from the grandchild.
            ClassificationElement all = new ClassificationElement { alias = "All", possibleValues = new ArrayList(), children = new[] { property } };
            ArrayList values = new ArrayList();
            ClassificationElement.GetElementValues(all, ref values);
            Assert.Equal(new ArrayList { "28", "29" }, values);
        }

        [Fact]
        public void UnreadableCountsFileIsReportedNotThrown()
        {
            TestSetup.UseTempProfile(m_dir, m_env);
            // The counts file path is built from the local application-data folder, the product
            // name resource and the counts caption with its spaces removed.
            string file = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\ZALLETIA\\" + CAResourceManager.Instance.GetResource("CrimeAnalyst", "Name")
                + "\\" + ((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "CrimeCounts_Caption")).Replace(" ", "") + ".config";
            // Truncated XML that cannot be parsed, so the load must fail.
            File.WriteAllText(file, "<CACrimeCountsClasses><Classifications>");
            CACrimeCountsClasses classes = new CACrimeCountsClasses();
            using (new DialogCloser())
            {
                // The failure comes back as false rather than as an exception.
                Assert.False(classes.LoadAppSettings());
            }
        }

        [Fact]
        public void RouteRunsThroughTheStops()
        {
            string network = Path.Combine(m_dir, "streets.rs");
            // Each line holds a road type, a number and a WKT line: a west-east road through three
            // vertices and a road north from its midpoint.
            File.WriteAllLines(network, new[] { "LocalRoad 30 LINESTRING (-1.50 52.40, -1.48 52.40, -1.46 52.40)", "MajorRoad 50 LINESTRING (-1.48 52.40, -1.48 52.41)" });
            SMRouter router = new SMRouter(network, 75, SMRouter.RouteType.route_length);
            ISpatialReference wgs = new SpatialReferenceEnvironmentClass().CreateSpatialReference(4326);
            // The stops are the west end, the north end of the side road and the east end, so the
            // route must go up the side road and come back.
            IPoint[] stops = { Pt(-1.50, 52.40), Pt(-1.48, 52.41), Pt(-1.46, 52.40) };
            // 4326 is WGS 84, the longitude/latitude reference of the network's coordinates.
            foreach (IPoint p in stops) p.SpatialReference = wgs;
            DateTime time;
            IPolyline route = router.FindRoute(stops, out time);

            IPointCollection pts = (IPointCollection)route;
            Assert.Equal(stops.First().X, pts.get_Point(0).X);
            Assert.Equal(stops.Last().X, pts.get_Point(pts.PointCount - 1).X);
            // The middle stop must appear as a vertex of the route.
            Assert.Contains(Enumerable.Range(0, pts.PointCount), i => pts.get_Point(i).X == stops[1].X && pts.get_Point(i).Y == stops[1].Y);
            // The returned time must have a nonzero time-of-day part.
            Assert.True(time - time.Date > TimeSpan.Zero);
        }

        [Fact]
        public void MapUnitsComeFromTheRunningApplication()
        {
            MxApplicationClass app = new MxApplicationClass();
            ((IMxDocument)app.Document).FocusMap.SpatialReference = new SpatialReferenceEnvironmentClass().CreateSpatialReference(27700);
            Assert.Equal(esriUnits.esriMeters, CAUtility.GetDataframeMapUnits());
        }

        [Fact]
        public void RoundingGoesHalfAwayFromZero()
        {
            // -2.5 goes to -3 and 1250 to 1300; banker's rounding would give -2 and 1200.
            Assert.Equal("-3", CAUtility.RoundToNearest(-2.5, 0));
            Assert.Equal("1300", CAUtility.RoundToNearest(1250, -2));
        }

        [Fact]
        public void SpatialIndexSizeOfGeometriesMatchesTheirFeatureClass()
        {
            // Ten squares of sides 1 to 10 are stored in the feature class, and the same ten are
            // also put into a geometry bag, so both calls see identical geometries.
            IFeatureClass fc = InMemory().CreateFeatureClass("boxes", NewFields(NewField("OBJECTID", esriFieldType.esriFieldTypeOID), NewField("Shape", esriFieldType.esriFieldTypeGeometry, new GeometryDefClass { GeometryType = esriGeometryType.esriGeometryPolygon })), null, null, esriFeatureType.esriFTSimple, "Shape", "");
            IGeometryCollection bag = new GeometryBagClass();
            // Type.Missing for the before and after arguments appends each geometry at the end of
            // the bag.
            object missing = Type.Missing;
            for (int i = 1; i <= 10; i++)
            {
                IFeature f = fc.CreateFeature();
                f.Shape = Box(i);
                f.Store();
                bag.AddGeometry(Box(i), ref missing, ref missing);
            }
            Assert.Equal(CAUtility.FindDefaultSpatialIndexSize(ref fc), CAUtility.FindDefaultSpatialIndexSize(ref bag));
        }

        private static DateTimeRecordValues Span(DateTime from, DateTime to)
        {
            // Every not-null flag is set, and the date, date-time and time parts all come from the
            // same two values.
            return new DateTimeRecordValues { fromDateNotNull = true, toDateNotNull = true, fromTimeNotNull = true, toTimeNotNull = true, fromDate = from, toDate = to, fromDateTime = from, toDateTime = to, fromTime = from.TimeOfDay, toTime = to.TimeOfDay };
        }

        /// <summary>A record from one Monday to the next covers every day between, whatever its start and end times.</summary>
        [Fact]
        public void WeekdayChecksLookAtEveryDayOfAWeekLongRecord()
        {
            // Monday 4 March 22:00 to Monday 11 March 02:00 holds all of Wednesday 6 March, even
            // though neither end is on a Wednesday.
            DateTimeRecordValues week = Span(new DateTime(2024, 3, 4, 22, 0, 0), new DateTime(2024, 3, 11, 2, 0, 0));
            List<DayOfWeek> wednesday = new List<DayOfWeek> { DayOfWeek.Wednesday };
            Assert.True(CADateTimeUtility.CheckDateTime(week, new DateSearchParameters { checkByWeek = true }, new DateSearchValues { searchDays = wednesday }));
            // The Wednesday inside the span covers 12:00-13:00 fully, so the time window on that
            // day matches.
            Assert.True(CADateTimeUtility.CheckTimeWindowOnDays(week, new DateSearchParameters(), new DateSearchValues { searchDays = wednesday, searchFromTime = new TimeSpan(12, 0, 0), searchToTime = new TimeSpan(13, 0, 0) }));
            // Two weeks from Monday 10:00 cover all of the Monday between, so Mondays 08:00-09:00 match.
            Assert.True(CADateTimeUtility.CheckTimeWindowOnDays(Span(new DateTime(2024, 3, 4, 10, 0, 0), new DateTime(2024, 3, 18, 10, 0, 0)), new DateSearchParameters(), new DateSearchValues { searchDays = new List<DayOfWeek> { DayOfWeek.Monday }, searchFromTime = new TimeSpan(8, 0, 0), searchToTime = new TimeSpan(9, 0, 0) }));
        }
    }
}
