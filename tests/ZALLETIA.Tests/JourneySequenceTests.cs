using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Xunit;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Desktop.UI;

namespace ZALLETIA.Tests
{
    /// <summary>Journey to crime and crime sequence through their forms, on layers made in a temp folder
    /// (British National Grid, metres) and a street network (.rs) for the stand-in router.</summary>
    public class JourneySequenceTests : IDisposable
    {
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "jts" + Guid.NewGuid().ToString("N"));
        private readonly Dictionary<string, string> m_env = new Dictionary<string, string>();
        private readonly MxApplicationClass m_app = new MxApplicationClass();
        private ISpatialReference m_sr = new SpatialReferenceEnvironmentClass().CreateSpatialReference(27700);

        public JourneySequenceTests()
        {
            TestSetup.Init();
            TestSetup.UseTempProfile(m_dir, m_env);
            new CAApplicationSettings { DefaultDirectory = Directory.CreateDirectory(Path.Combine(m_dir, "out.gdb")).FullName }.SaveAppSettings();
        }

        public void Dispose()
        {
            foreach (KeyValuePair<string, string> v in m_env) Environment.SetEnvironmentVariable(v.Key, v.Value);
            try { Directory.Delete(m_dir, true); } catch (IOException) { }
        }

        private IMap Map { get { return ((IMxDocument)m_app.Document).FocusMap; } }

        private static T Get<T>(object form, string name) { return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form); }
        private static void Call(object form, string handler) { form.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty }); }
        private static void Pick(object form, string combo, string item) { ComboBox c = Get<ComboBox>(form, combo); c.SelectedIndex = c.Items.IndexOf(item); }

        /// <summary>A point shapefile layer in the map: each row is x, y and the values of the named fields (typed by the first row).</summary>
        private void Points(string name, string[] names, params object[][] rows)
        {
            IGeometryDefEdit def = new GeometryDefClass();
            def.GeometryType_2 = esriGeometryType.esriGeometryPoint;
            def.SpatialReference_2 = m_sr;
            IFieldsEdit fields = new FieldsClass();
            fields.AddField(new FieldClass { Name = "FID", Type = esriFieldType.esriFieldTypeOID });
            fields.AddField(new FieldClass { Name = "Shape", Type = esriFieldType.esriFieldTypeGeometry, GeometryDef = (IGeometryDef)def });
            for (int i = 0; i < names.Length; i++)
            {
                object v = rows[0][i + 2];
                fields.AddField(new FieldClass { Name = names[i], Length = 20, Type = v is double ? esriFieldType.esriFieldTypeDouble : v is DateTime ? esriFieldType.esriFieldTypeDate : esriFieldType.esriFieldTypeString });
            }
            IFeatureClass fc = ((IFeatureWorkspace)new ShapefileWorkspaceFactoryClass().OpenFromFile(m_dir, 0)).CreateFeatureClass(name, fields, null, null, esriFeatureType.esriFTSimple, "Shape", "");
            foreach (object[] row in rows)
            {
                IFeature f = fc.CreateFeature();
                f.Shape = new PointClass { X = (double)row[0], Y = (double)row[1], SpatialReference = m_sr };
                for (int i = 0; i < names.Length; i++) f.set_Value(fc.FindField(names[i]), row[i + 2]);
                f.Store();
            }
            Map.AddLayer(new FeatureLayerClass { FeatureClass = fc, Name = name });
        }

        /// <summary>The SDC network layer: an .rs file with the network's .prj beside it. Local streets at 30 km/h
        /// from (0, 0) east to (300, 0) and north to (300, 400); a highway at 100 km/h round the block, from (0, 0)
        /// north to (0, 500), east to (300, 500) and south to (300, 400); and a local street (1000, 1000)-(1000, 2000).</summary>
        private void Network()
        {
            File.WriteAllLines(Path.Combine(m_dir, "streets.rs"), new[] { "LocalRoad 30 LINESTRING (0 0, 300 0, 300 400)", "Highway 100 LINESTRING (0 0, 0 500, 300 500, 300 400)", "LocalRoad 30 LINESTRING (1000 1000, 1000 2000)" });
            File.WriteAllText(Path.Combine(m_dir, "streets.prj"), ((SpatialReferenceBase)m_sr).ToWkt());
            Map.AddLayer(new NetworkLayerClass { NetworkDataset = SDCNetworkDatasetClass.Open(Path.Combine(m_dir, "streets.rs")), Name = "streets" });
        }

        /// <summary>The rows of the layer's feature class, as the named fields' values joined by spaces (numbers rounded to 2 places, a line by its length).</summary>
        private static string[] Rows(ILayer layer, params string[] names)
        {
            IFeatureClass fc = ((IFeatureLayer)layer).FeatureClass;
            List<string> rows = new List<string>();
            IFeatureCursor cursor = fc.Search(null, false);
            for (IFeature f = cursor.NextFeature(); f != null; f = cursor.NextFeature())
                rows.Add(string.Join(" ", names.Select(n => { object v = f.get_Value(fc.FindField(n)); if (v is IPolyline) v = ((IPolyline)v).Length; return v is double ? Math.Round((double)v, 2).ToString() : Convert.ToString(v); })));
            return rows.ToArray();
        }

        /// <summary>Runs the journey form: its input page, Next, its output page, Finish.</summary>
        private void Journeys(Action<frmCAJourneyCrime> input, Action<frmCAJourneyCrime> output = null)
        {
            using (new DialogCloser())
            using (frmCAJourneyCrime form = new frmCAJourneyCrime(m_app, new JourneyDefaults()))
            {
                input(form);
                Call(form, "btnOK_Click");
                output?.Invoke(form);
                Call(form, "btnOK_Click");
            }
        }

        /// <summary>One layer: the offence is the point, home the X/Y fields. Straight line, Manhattan and the
        /// route go into the spider layer, whose lines are the routes along the streets: the shortest takes the
        /// local streets round the block (700 m at 30 km/h, 84 s), the quickest the longer highway (900 m at 100 km/h, 32 s).</summary>
        [Fact]
        public void SingleLayerJourneysHaveStraightManhattanAndRouteFigures()
        {
            Network();
            Points("offences", new[] { "HOME_X", "HOME_Y" }, new object[] { 0.0, 0.0, 300.0, 400.0 }, new object[] { 1000.0, 1000.0, 1000.0, 2000.0 });
            Action<frmCAJourneyCrime> input = form =>
            {
                Pick(form, "cboLayer", "offences");
                Pick(form, "cboXField", "HOME_X");
                Pick(form, "cboYField", "HOME_Y");
            };
            Journeys(input, form => Get<CheckBox>(form, "chkRoute").Checked = true);
            Journeys(input, form => { Get<CheckBox>(form, "chkRoute").Checked = true; Get<RadioButton>(form, "radRouteTime").Checked = true; });
            Assert.Equal(new[] { "500 700 700 00:01:24 700", "1000 1000 1000 00:02:00 1000" }, Rows(Map.get_Layer(1), "Distance", "Manhattan", "Route_Dis", "Route_Time", "Shape"));
            Assert.Equal(new[] { "500 700 900 00:00:32 900", "1000 1000 1000 00:02:00 1000" }, Rows(Map.get_Layer(0), "Distance", "Manhattan", "Route_Dis", "Route_Time", "Shape"));
        }

        /// <summary>Two layers joined by REF: each crime gets a line from the home with its key; a key with no home gets none.
        /// A crime's null TYPE stays null on its line.</summary>
        [Fact]
        public void TwoLayerJourneysJoinHomesToTheirCrimesByKey()
        {
            Points("homes", new[] { "REF" }, new object[] { 0.0, 0.0, "A" }, new object[] { 500.0, 500.0, "B" });
            Points("crimes", new[] { "REF", "TYPE" }, new object[] { 30.0, 40.0, "A", "BURGLARY" }, new object[] { 500.0, 0.0, "B", "THEFT" }, new object[] { 9.0, 9.0, "C", "ARSON" }, new object[] { 0.0, 100.0, "A", DBNull.Value });
            Journeys(form =>
            {
                Get<RadioButton>(form, "radTwoFC").Checked = true;
                Pick(form, "cboFromLayer", "homes");
                Pick(form, "cboToLayer", "crimes");
            });
            Assert.Equal(new[] { "A BURGLARY 50 70", "A  100 100", "B THEFT 500 500" }, Rows(Map.get_Layer(0), "REF", "TYPE", "Distance", "Manhattan"));
        }

        /// <summary>Both layers' ten-letter key is kept, the second as PERSON_REF_1 (eleven letters), each with its value.</summary>
        [Fact]
        public void TwoLayerJourneysKeepFieldsOfLongNames()
        {
            Points("homes", new[] { "PERSON_REF" }, new object[] { 0.0, 0.0, "A" });
            Points("crimes", new[] { "PERSON_REF" }, new object[] { 30.0, 40.0, "A" });
            Journeys(form =>
            {
                Get<RadioButton>(form, "radTwoFC").Checked = true;
                Pick(form, "cboFromLayer", "homes");
                Pick(form, "cboToLayer", "crimes");
            });
            Assert.Equal(new[] { "A A 50" }, Rows(Map.get_Layer(0), "PERSON_REF", "PERSON_REF_1", "Distance"));
        }

        /// <summary>Geographic data (WGS 1984): geodesic metres through the projection engine, one degree east and one north of (0, 0).</summary>
        [Fact]
        public void GeographicJourneysAreMeasuredOnTheEllipsoid()
        {
            m_sr = new SpatialReferenceEnvironmentClass().CreateSpatialReference(4326);
            Points("offences", new[] { "HOME_X", "HOME_Y" }, new object[] { 0.0, 0.0, 1.0, 1.0 });
            Journeys(form => Pick(form, "cboLayer", "offences"));
            Assert.Equal(new[] { "156899.57 221893.88" }, Rows(Map.get_Layer(0), "Distance", "Manhattan"));
        }

        /// <summary>Five dated incidents of two gangs (ids 0-4, the gang in the field named) and any more given, then the sequence form run on them to a line feature class
        /// (beforeFinish, if given, acts on the form's output page before Finish).</summary>
        private void Sequence(string group, string keep, string lines, bool numberIncidents, string gang = "GANG", Action<frmCASequence> beforeFinish = null, params object[][] more)
        {
            Points("incidents", new[] { gang, "DATE" }, new[] { new object[] { 0.0, 0.0, "A", new DateTime(2024, 1, 3) }, new object[] { 100.0, 0.0, "B", new DateTime(2023, 12, 31) },
                new object[] { 0.0, 100.0, "A", new DateTime(2024, 1, 1) }, new object[] { 100.0, 300.0, "B", new DateTime(2024, 1, 5) }, new object[] { 0.0, 300.0, "A", new DateTime(2024, 1, 2) } }.Concat(more).ToArray());
            ESRI.ArcGIS.Framework.IApplication app = m_app;
            using (new DialogCloser())
            using (frmCASequence form = new frmCASequence(ref app, new SequenceDefaults()))
            {
                Pick(form, "cboLayer", "incidents");
                Get<RadioButton>(form, "radDateStamp").Checked = true;
                Pick(form, "cboDateFld", "DATE");
                Pick(form, "cboGroupFld", group);
                Call(form, "btnOK_Click");
                Get<CheckBox>(form, "chkOutFC").Checked = true;
                Get<CheckBox>(form, "chkAddToLayer").Checked = numberIncidents;
                Get<RadioButton>(form, keep).Checked = true;
                Get<RadioButton>(form, lines).Checked = true;
                beforeFinish?.Invoke(form);
                Call(form, "btnOK_Click");
            }
        }

        /// <summary>Grouped by gang, straight lines: the group layer holds the lines (numbered in date order
        /// within each gang, with the fields of both ends) and the incidents labelled with the same numbers.</summary>
        [Fact]
        public void SequenceJoinsEachGroupsIncidentsInDateOrder()
        {
            Sequence("GANG", "radKeepAll", "radStraightLines", true);
            ICompositeLayer group = (ICompositeLayer)Map.get_Layer(0);
            Assert.Equal(new[] { "A 1 2 4 200", "A 2 4 0 300", "B 1 1 3 300" }, Rows(group.get_Layer(0), "Grouped", "CrimeOrder", "F_C_OID", "T_C_OID", "Distance"));
            IGeoFeatureLayer numbered = (IGeoFeatureLayer)group.get_Layer(1);
            Assert.True(numbered.DisplayAnnotation);
            Assert.Equal(new[] { "3", "1", "1", "2", "2" }, Rows(numbered, "CrimeOrder"));
        }

        /// <summary>A Finish that fails on a missing output folder, then Finish again keeping no fields: the failed
        /// attempt's field mappings are not carried over.</summary>
        [Fact]
        public void SequenceFinishedAgainAfterAFailureKeepsOnlyItsOwnFields()
        {
            Sequence("GANG", "radKeepAll", "radStraightLines", false, "GANG", form =>
            {
                FieldInfo folder = form.GetType().GetField("m_workSpacePath", BindingFlags.NonPublic | BindingFlags.Instance);
                string good = (string)folder.GetValue(form);
                folder.SetValue(form, Path.Combine(m_dir, "missing.gdb"));
                Call(form, "btnOK_Click");
                Assert.Equal(1, Map.LayerCount);
                folder.SetValue(form, good);
                Get<RadioButton>(form, "radKeepNone").Checked = true;
            });
            Assert.Equal(new[] { "A 1 200", "A 2 300", "B 1 300" }, Rows(Map.get_Layer(0), "Grouped", "CrimeOrder", "Distance"));
        }

        /// <summary>Ungrouped, by route length on the network, keeping no fields: one run of lines in date order, each
        /// along the streets from where its incidents snap to them ((100, 300) snaps to the highway at (0, 300)).
        /// The last incident, on the street no other joins, gets an unrouted line with Route_Dis -1.</summary>
        [Fact]
        public void SequenceByRouteKeepsNoFieldsWhenAskedForNone()
        {
            Network();
            Sequence("(None)", "radKeepNone", "radRouteLength", false, "GANG", null, new object[] { 1000.0, 1500.0, "B", new DateTime(2024, 1, 6) });
            ILayer lines = Map.get_Layer(0);
            Assert.Equal(new[] { "1 200", "2 200", "3 300", "4 300", "5 -1" }, Rows(lines, "CrimeOrder", "Route_Dis"));
            Assert.Equal(6, ((IFeatureLayer)lines).FeatureClass.Fields.FieldCount);   // with the Shape_Length the geodatabase keeps
        }

        /// <summary>Keeping all fields of a nine-letter gang field: each line holds it from both ends as F_GANG_NAME and T_GANG_NAME.
        /// An incident with no gang, where the one before it was (a repeat location), is null on both its lines; the first is empty.</summary>
        [Fact]
        public void SequenceKeepsFieldsOfLongNames()
        {
            Sequence("(None)", "radKeepAll", "radStraightLines", false, "GANG_NAME", null, new object[] { 0.0, 0.0, DBNull.Value, new DateTime(2024, 1, 4) });
            Assert.Equal(new[] { "1 B A 141.42", "2 A A 200", "3 A A 300", "4 A  0", "5  B 316.23" }, Rows(Map.get_Layer(0), "CrimeOrder", "F_GANG_NAME", "T_GANG_NAME", "Distance"));
        }
    }
}
