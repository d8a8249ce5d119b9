/*
 * Runs repeat victimisation the way frmCARepeatVictimisation does, on six point incidents written
 * to a temp shapefile. The attribute run builds an output dbf, then FieldSummarise writes the
 * counts and selects the repeated records on the layer. The location run builds an output class in
 * a file geodatabase, then SpatialDissolve clusters the points and a class-breaks renderer is
 * built over Tot_Count. The helpers share m_dir, m_settings and m_layer, and a test may swap in a
 * new m_layer before calling them. CreateOutputTable must come before FieldSummarise, and
 * CreateOutputClass before SpatialDissolve.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Xunit;
using ZALLETIA.CrimeAnalyst.Core;
using RV = ZALLETIA.CrimeAnalyst.Tools.RepeatVictimisation.CARepeatVictimisationCreator;

namespace ZALLETIA.Tests
{
    /// <summary>Repeat victimisation by attributes and by location, through the calls frmCARepeatVictimisation makes.</summary>
    public class RepeatVictimisationTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder, which holds the shapefiles, the dbf outputs and
        /// out.gdb; Dispose deletes it.
        /// </summary>
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "rv" + Guid.NewGuid().ToString("N"));
        private readonly CAApplicationSettings m_settings;
        private IFeatureLayer m_layer;

        public RepeatVictimisationTests()
        {
            TestSetup.Init();
            // The X and Y coordinate field defaults are the same names the location helper reads
            // back from its output class.
            m_settings = new CAApplicationSettings { DefaultXCoordFields = new ArrayList { "X" }, DefaultYCoordFields = new ArrayList { "Y" } };
            Directory.CreateDirectory(m_dir);
            // 1 HIGH ST appears three times at exactly (100, 100), 2 LOW RD twice at unequal
            // points that both round to (200, 200), and 3 MILL LN once.
            m_layer = Layer("victims", new object[,] { { "1 HIGH ST", 100.0, 100.0 }, { "2 LOW RD", 200.2, 199.9 }, { "1 HIGH ST", 100.0, 100.0 }, { "3 MILL LN", 500.0, 500.0 }, { "1 HIGH ST", 100.0, 100.0 }, { "2 LOW RD", 199.8, 200.3 } });
        }

        /// <summary>A point shapefile layer with ADDRESS (one row per incident: address, x, y), TOWN left empty, and the same SEEN date and RATE 1.5 throughout.</summary>
        private IFeatureLayer Layer(string name, object[,] rows)
        {
            IGeometryDefEdit def = new GeometryDefClass();
            def.GeometryType_2 = esriGeometryType.esriGeometryPoint;
            def.SpatialReference_2 = new SpatialReferenceEnvironmentClass().CreateSpatialReference(27700);
            IFieldsEdit fields = new FieldsClass();
            fields.AddField(new FieldClass { Name = "OBJECTID", Type = esriFieldType.esriFieldTypeOID });
            fields.AddField(new FieldClass { Name = "Shape", Type = esriFieldType.esriFieldTypeGeometry, GeometryDef = (IGeometryDef)def });
            fields.AddField(new FieldClass { Name = "ADDRESS", Type = esriFieldType.esriFieldTypeString, Length = 30 });
            fields.AddField(new FieldClass { Name = "TOWN", Type = esriFieldType.esriFieldTypeString, Length = 30 });
            fields.AddField(new FieldClass { Name = "SEEN", Type = esriFieldType.esriFieldTypeDate });
            fields.AddField(new FieldClass { Name = "RATE", Type = esriFieldType.esriFieldTypeDouble, Precision = 6, Scale = 2 });
            // Writes name.shp into m_dir, so every call must use a distinct name.
            IFeatureClass fc = ((IFeatureWorkspace)new ShapefileWorkspaceFactoryClass().OpenFromFile(m_dir, 0)).CreateFeatureClass(name, fields, null, null, esriFeatureType.esriFTSimple, "Shape", "");
            for (int i = 0; i < rows.GetLength(0); i++)
            {
                IFeature f = fc.CreateFeature();
                // Unboxing with a (double) cast throws on a boxed int, which is why every row
                // array uses 100.0 rather than 100.
                f.Shape = new PointClass { X = (double)rows[i, 1], Y = (double)rows[i, 2] };
                f.set_Value(fc.FindField("ADDRESS"), rows[i, 0]);
                f.set_Value(fc.FindField("SEEN"), new DateTime(2020, 3, 4));
                f.set_Value(fc.FindField("RATE"), 1.5);
                f.Store();
            }
            // No Name is set on this layer, unlike the raster tests' layers.
            return new FeatureLayerClass { FeatureClass = fc };
        }

        public void Dispose()
        {
            try { Directory.Delete(m_dir, true); } catch (IOException) { }
        }

        private static List<string> Rows(ITable table, params string[] fields)
        {
            List<string> rows = new List<string>();
            ICursor cursor = table.Search(null, false);
            // Each row becomes its field values joined by spaces; Tot_Count 3 with ADDRESS 1 HIGH
            // ST gives "3 1 HIGH ST".
            for (IRow r = cursor.NextRow(); r != null; r = cursor.NextRow()) rows.Add(string.Join(" ", fields.Select(n => r.get_Value(r.Fields.FindField(n)))));
            return rows;
        }

        /// <summary>The form's attribute run: output table in the shapefile folder, then the report and the layer's selection.</summary>
        private List<string> Report(string[] names, RV.ReportType type, int n, string name, out int[] selected)
        {
            // The constructor takes the name with ".dbf", but the table is opened later by the
            // bare name.
            RV creator = new RV(m_dir, name + ".dbf", CAUtility.CADataTypes.CAShapefile, "", m_layer, m_settings, false);
            // Each alias is resolved to the layer's field; the flag list that follows holds three
            // false entries.
            ArrayList fields = new ArrayList(names.Select(f => CAUtility.FindFieldByAlias((ITableFields)m_layer, f)).ToArray());
            creator.CreateOutputTable(fields);
            IFeatureSelection sel = (IFeatureSelection)m_layer;
            // The selection is passed by ref; afterwards the layer's selection holds the records
            // of the reported groups.
            Assert.True(creator.FieldSummarise(fields, new ArrayList { false, false, false }, type, n, ref sel, false));
            List<int> ids = new List<int>();
            IEnumIDs e = sel.SelectionSet.IDs;
            // Object IDs are read until -1; the asserts expect shapefile IDs 0 to 5 in insertion
            // order.
            for (int id = e.Next(); id != -1; id = e.Next()) ids.Add(id);
            selected = ids.ToArray();
            return Rows(((IFeatureWorkspace)new ShapefileWorkspaceFactoryClass().OpenFromFile(m_dir, 0)).OpenTable(name), "Tot_Count", "ADDRESS");
        }

        /// <summary>Two fields give "(ADDRESS = .. AND (TOWN = ' ' OR TOWN IS NULL)) OR (..)"; one field gives "ADDRESS in (..)".</summary>
        [Fact]
        public void AttributeRepeatsAreReportedInFullAndTopNAndTheirRecordsSelected()
        {
            int[] selected;
            // FullReport with n of -1 lists both repeated groups, largest first; 3 MILL LN has a
            // count of 1, so it is not reported and its ID 3 is not selected.
            Assert.Equal(new[] { "3 1 HIGH ST", "2 2 LOW RD" }, Report(new[] { "ADDRESS", "TOWN" }, RV.ReportType.FullReport, -1, "full", out selected));
            Assert.Equal(new[] { 0, 1, 2, 4, 5 }, selected);
            // Top 1 by count keeps only HIGH ST, so only its IDs 0, 2 and 4 stay selected.
            Assert.Equal(new[] { "3 1 HIGH ST" }, Report(new[] { "ADDRESS" }, RV.ReportType.SelectTopNRecords, 1, "top", out selected));
            Assert.Equal(new[] { 0, 2, 4 }, selected);
            // A date and a fraction, under a comma-decimal culture, go into the where clause as literals.
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Under de-DE, 1.5 formats as "1,5", so this run checks that the date and fraction
            // literals still match; the finally block restores the culture for later tests.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                Assert.Equal(new[] { "3 1 HIGH ST", "2 2 LOW RD" }, Report(new[] { "ADDRESS", "SEEN", "RATE" }, RV.ReportType.FullReport, -1, "dated", out selected));
                Assert.Equal(new[] { 0, 1, 2, 4, 5 }, selected);
            }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
        }

        /// <summary>Top 1 of three addresses each repeated twice reports all three: groups tied at the cut are kept.</summary>
        [Fact]
        public void TopNKeepsEveryGroupTiedAtTheCut()
        {
            // Replaces the constructor's layer with three addresses, each seen twice.
            m_layer = Layer("ties", new object[,] { { "A", 1.0, 1.0 }, { "B", 2.0, 2.0 }, { "C", 3.0, 3.0 }, { "A", 1.0, 1.0 }, { "B", 2.0, 2.0 }, { "C", 3.0, 3.0 } });
            int[] selected;
            // All three groups tie at a count of 2, so top 1 keeps all of them and all six records
            // are selected.
            Assert.Equal(3, Report(new[] { "ADDRESS" }, RV.ReportType.SelectTopNRecords, 1, "ties", out selected).Count);
            Assert.Equal(6, selected.Length);
        }

        /// <summary>The form's location run into a file geodatabase, under the next free default name: output class, dissolve, graduated renderer.</summary>
        private List<string> Clusters(bool exact, bool singles, out string name)
        {
            string gdb = Path.Combine(m_dir, "out.gdb");
            // The geodatabase is created on the first call only; the second call reuses it, so the
            // two outputs sit side by side.
            if (!Directory.Exists(gdb)) new FileGDBWorkspaceFactoryClass().Create(m_dir, "out.gdb", null, 0);
            IFeatureWorkspace ws = (IFeatureWorkspace)new FileGDBWorkspaceFactoryClass().OpenFromFile(gdb, 0);
            // Returns the next unused name, RepeatLocations1 and then RepeatLocations2.
            name = CAUtility.IncrementDataset((IWorkspace)ws, "RepeatLocations");
            RV creator = new RV(gdb, name, CAUtility.CADataTypes.CAPGDB, "", m_layer, m_settings, true);
            creator.CreateOutputClass();
            IFeatureSelection sel = (IFeatureSelection)m_layer;
            creator.SpatialDissolve(ref sel, exact, (string)CAResourceManager.Instance.GetResource("Repeat", "Metre"), ((IGeoDataset)m_layer).SpatialReference, singles, false);
            IClassBreaksRenderer renderer = RV.CreateRenderer("Tot_Count", (ITable)creator.OutFeatureClass, m_settings);
            // The last break equals the largest Tot_Count, 3 from the three points at (100, 100),
            // in both runs.
            Assert.Equal(3.0, renderer.get_Break(renderer.BreakCount - 1));
            return Rows((ITable)ws.OpenFeatureClass(name), "Tot_Count", "X", "Y");
        }

        /// <summary>Exact: only the three at (100, 100) repeat. Rounded to 1 m: the two near (200, 200) join; singles kept. The second output does not overwrite the first.</summary>
        [Fact]
        public void LocationRepeatsClusterExactAndRoundedPoints()
        {
            string first, second;
            // With exact matching, only identical coordinates group, and with singles off,
            // unrepeated points are dropped.
            Assert.Equal(new[] { "3 100 100" }, Clusters(true, false, out first));
            // Rounded to 1 m, 200.2/199.9 and 199.8/200.3 both become (200, 200) and join with a
            // count of 2; singles keeps (500, 500) with a count of 1.
            Assert.Equal(new[] { "3 100 100", "2 200 200", "1 500 500" }, Clusters(false, true, out second));
            Assert.Equal(new[] { "RepeatLocations1", "RepeatLocations2" }, new[] { first, second });
        }
    }
}
