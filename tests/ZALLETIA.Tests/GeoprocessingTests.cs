/*
 * Tests the crime-analysis geoprocessing tools end to end. Each test builds point and polygon
 * shapefiles in its own temp folder, has GPHost.Fill turn strings into a tool's parameters, then
 * validates and executes the tool under a DialogCloser. It reads the results back through Rows,
 * the raster's cells or the picture's pixels. The constructor moves the user profile into the
 * folder, and Dispose writes every variable in m_env back to the environment before deleting the
 * folder. Some tests drive a tool's parameter controls on a form, reaching private combo boxes by
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using ArcMapHost;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.GeoprocessingUI;
using Xunit;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Geoprocessing;
using ZALLETIA.CrimeAnalyst.Geoprocessing.GeoprocessingFactory;

namespace ZALLETIA.Tests
{
    /// <summary>
    /// The eight geoprocessing tools (003) from their factory, filled as ArcMapHost --gp fills them,
    /// validated and executed behind the licence check, on shapefiles in a temp folder (and a temp
    /// user profile, so the tools read first-run settings).
    /// </summary>
    public class GeoprocessingTests : IDisposable
    {
        /// <summary>
        /// The GUID in "N" form has no hyphens, and each test instance gets its own folder, so
        /// tests never share shapefiles or outputs.
        /// </summary>
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "gp" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Filled by TestSetup.UseTempProfile; Dispose sets each stored key back to its stored
        /// value.
        /// </summary>
        private readonly Dictionary<string, string> m_env = new Dictionary<string, string>();
        /// <summary>
        /// Full .shp paths from Shapefile, assigned only here in the constructor.
        /// </summary>
        private readonly string m_incidents, m_areas;

        /// <summary>
        /// xUnit creates a new instance for every fact, so each test gets fresh settings, folder
        /// and data.
        /// </summary>
        public GeoprocessingTests()
        {
            TestSetup.Init();
            Host.Setup();   // InstallDir and ArcGIS's own key, as the host sets them before --gp
            // The folder must exist before the profile is placed in it and before the shapefile
            // workspace opens it.
            Directory.CreateDirectory(m_dir);
            TestSetup.UseTempProfile(m_dir, m_env);
            // The settings are loaded from the temp profile, changed and saved, so tools that load
            // settings themselves see the new raster location.
            CAApplicationSettings settings = new CAApplicationSettings();
            settings.LoadAppSettings();
            // Path.Combine with an empty name yields the folder itself, so rasters go to the temp
            // folder by default.
            settings.DefaultRasterLocation = Out("");
            settings.SaveAppSettings();
            // Mondays 4 March (13:30, 13:45 at one spot), 11 March and 26 February; Tuesday 5 March; Sunday 10 March.
            m_incidents = Shapefile("incidents", esriGeometryType.esriGeometryPoint,
                Row(Pt(10, 10), "BURGLARY", "HIGH ST", new DateTime(2024, 3, 4), "13:30"), Row(Pt(10, 10), "THEFT", "HIGH ST", new DateTime(2024, 3, 4), "13:45"),
                Row(Pt(20, 10), "THEFT", "LOW RD", new DateTime(2024, 3, 5), "22:15"), Row(Pt(40, 10), "ARSON", "HIGH ST", new DateTime(2024, 3, 11), "09:00"),
                Row(Pt(150, 50), "BURGLARY", "LOW RD", new DateTime(2024, 3, 10), "10:00"), Row(Pt(300, 50), "BURGLARY", "MILL LN", new DateTime(2024, 2, 26), "01:00"));
            // Two 100-unit squares side by side: North spans x 0-100 and South x 100-200. Four
            // incidents fall in North, the one at x 150 in South, and the one at x 300 in neither.
            m_areas = Shapefile("areas", esriGeometryType.esriGeometryPolygon, Row(Square(0, 0), "North"), Row(Square(100, 0), "South"));
        }

        public void Dispose()
        {
            // Restores each environment variable the temp profile changed, even when the test
            // failed.
            foreach (KeyValuePair<string, string> v in m_env) Environment.SetEnvironmentVariable(v.Key, v.Value);
            // Only an IOException, such as a file still held open, is swallowed, so cleanup does
            // not fail a passed test.
            try { Directory.Delete(m_dir, true); } catch (IOException) { }
        }

        /// <summary>
        /// Each row is the geometry at index 0, then field values in the order Shapefile adds the
        /// fields.
        /// </summary>
        private static object[] Row(params object[] values) { return values; }
        private static IGeometry Pt(double x, double y) { return new PointClass { X = x, Y = y }; }

        /// <summary>
        /// The lower-left corner is at (x, y) with a side of 100; SetRectangle gives the polygon
        /// the envelope's four sides.
        /// </summary>
        private static IGeometry Square(double x, double y)
        {
            IPolygon p = new PolygonClass();
            ((ISegmentCollection)p).SetRectangle(new EnvelopeClass { XMin = x, YMin = y, XMax = x + 100, YMax = y + 100 });
            return p;
        }

        /// <summary>A shapefile (British National Grid) with OFFENCE, STREET, FROM_DATE (date) and FROM_TIME fields, or NAME for polygons.</summary>
        private string Shapefile(string name, esriGeometryType type, params object[][] rows)
        {
            IGeometryDefEdit def = new GeometryDefClass();
            def.GeometryType_2 = type;
            def.SpatialReference_2 = new SpatialReferenceEnvironmentClass().CreateSpatialReference(27700);
            IFieldsEdit fields = new FieldsClass();
            // OBJECTID and Shape take field positions 0 and 1, which the value loop below relies
            // on.
            fields.AddField(new FieldClass { Name = "OBJECTID", Type = esriFieldType.esriFieldTypeOID });
            fields.AddField(new FieldClass { Name = "Shape", Type = esriFieldType.esriFieldTypeGeometry, GeometryDef = (IGeometryDef)def });
            // Points get four attribute fields and polygons only NAME. All are 20-character
            // strings except FROM_DATE, which is a date, so FROM_TIME holds text such as "13:30".
            foreach (string f in type == esriGeometryType.esriGeometryPoint ? new[] { "OFFENCE", "STREET", "FROM_DATE", "FROM_TIME" } : new[] { "NAME" })
                fields.AddField(new FieldClass { Name = f, Type = f == "FROM_DATE" ? esriFieldType.esriFieldTypeDate : esriFieldType.esriFieldTypeString, Length = 20 });
            IFeatureClass fc = ((IFeatureWorkspace)new ShapefileWorkspaceFactoryClass().OpenFromFile(m_dir, 0)).CreateFeatureClass(name, fields, null, null, esriFeatureType.esriFTSimple, "Shape", "");
            foreach (object[] row in rows)
            {
                IFeature f = fc.CreateFeature();
                f.Shape = (IGeometry)row[0];
                // row[i] goes to definition field i+1 because fields 0 and 1 are OBJECTID and
                // Shape. For example, row[1] "BURGLARY" maps to field 2, OFFENCE. The index is
                // then looked up by name in the created class.
                for (int i = 1; i < row.Length; i++) f.set_Value(fc.FindField(fields.get_Field(i + 1).Name), row[i]);
                // Without Store the feature is never written to the shapefile.
                f.Store();
            }
            // The tools take this full .shp path as their input dataset.
            return Path.Combine(m_dir, name + ".shp");
        }

        /// <summary>A path in the temp folder written as on Windows (the raster name check refuses '/').</summary>
        private string Out(string name) { return Path.Combine(m_dir, name).Replace('/', '\\'); }

        /// <summary>
        /// Each Run overwrites it, so after a Run it holds that call's parameters; the DataClock
        /// test reads element 10 from it.
        /// </summary>
        private IArray m_parameters;

        /// <summary>The tool from the factory, filled as the host fills it (kept in m_parameters), validated (no error, no message box) and executed (no error message).</summary>
        private IGPFunction Run(string tool, params string[] values)
        {
            IGPFunctionFactory factory = new CAGPFunctionFactory();
            IGPFunction function = factory.GetFunction(tool);
            // The "#" arguments used by the tests follow the geoprocessing convention for an
            // optional value left unset.
            IArray parameters = m_parameters = GPHost.Fill(function, values);
            GPEnvironmentManagerClass environment = GPHost.Environments(factory);
            // Answered counts the dialogs the closer dealt with, so a message box during
            // validation fails the test just like an error.
            using (DialogCloser closer = new DialogCloser())
            {
                IGPMessages validation = function.Validate(parameters, true, environment);
                // The message collection is tested as one message; its text becomes the failure
                // message.
                Assert.False(((IGPMessage)validation).IsError() || closer.Answered > 0, validation.ToString());
                IGPMessages messages = new GPMessagesClass();
                // A fresh cancel tracker is never cancelled, so Execute always runs to the end.
                function.Execute(parameters, new CancelTrackerClass(), environment, messages);
                Assert.False(((IGPMessage)messages).IsError(), messages.ToString());
            }
            // Returned so a test can query the tool's renderer or its class.
            return function;
        }

        /// <summary>The rows of a shapefile or dBASE table in the temp folder, each as its field values joined by spaces.</summary>
        private List<string> Rows(string name, params string[] fields)
        {
            IFeatureWorkspace ws = (IFeatureWorkspace)new ShapefileWorkspaceFactoryClass().OpenFromFile(m_dir, 0);
            // A matching .shp means a feature class; any other name is opened as a standalone
            // table, such as the .dbf outputs.
            ITable table = File.Exists(Path.Combine(m_dir, name + ".shp")) ? (ITable)ws.OpenFeatureClass(name) : ws.OpenTable(name);
            List<string> rows = new List<string>();
            // A null filter returns every row, in the order the assertions expect.
            ICursor cursor = table.Search(null, false);
            for (IRow r = cursor.NextRow(); r != null; r = cursor.NextRow())
                rows.Add(string.Join(" ", fields.Select(f => Convert.ToString(r.get_Value(r.Fields.FindField(f))))));
            return rows;
        }

        /// <summary>
        /// The COM ProgId the type declares, used to match a parameter's control CLSID value and to
        /// compare tool classes.
        /// </summary>
        private static string ProgId(Type type) { return ((ProgIdAttribute)Attribute.GetCustomAttribute(type, typeof(ProgIdAttribute))).Value; }

        [Fact]
        public void CatalogExtensionAddsTheFactorysToolboxToArcToolbox()
        {
            MxApplicationClass app = new MxApplicationClass();
            object init = app;
            // Startup gets the application as its initialisation object and may show dialogs,
            // which the closer dismisses.
            using (new DialogCloser()) new CAGPArcCatExt().Startup(ref init);
            // The toolbox is found through one of its tools, Hotspot_CrimeAnalyst, and then taken
            // as that tool's parent.
            IGPToolbox box = ((IArcToolboxExtension)app.FindExtensionByCLSID(new UIDClass { Value = "esriGeoprocessingUI.ArcToolboxExtension" })).ArcToolbox.GetToolbyNameString("Hotspot_CrimeAnalyst").Toolbox;
            IEnumGPTool tools = box.Tools;
            // The enumerator returns null after the last tool, so the count is the number of tools
            // in the box.
            int count = 0;
            while (tools.Next() != null) count++;
            Assert.Equal(new object[] { "Crime Analyst Tools", 8 }, new object[] { box.DisplayName, count });
        }

        /// <summary>
        /// Depth-first list of every nested control, each one before its own children.
        /// </summary>
        private static IEnumerable<Control> Descendants(Control c) { return c.Controls.Cast<Control>().SelectMany(k => new[] { k }.Concat(Descendants(k))); }

        /// <summary>Every control a tool's parameter names (ControlCLSID) opens on its validated parameter in the
        /// dialog's editor; a control with radio buttons writes the choice picked to the parameter.</summary>
        [Fact]
        public void ParameterControlsOpenOnTheirParameterAndWriteTheChoice()
        {
            // Puts the incidents data in the host's map, so the bare layer name "incidents" can
            // fill each tool's first parameter.
            Host.Setup(m_incidents);
            IGPFunctionFactory factory = new CAGPFunctionFactory();
            IEnumGPName names = factory.GetFunctionNames();
            int opened = 0, written = 0;
            using (new DialogCloser())
                for (IGPName name = names.Next(); name != null; name = names.Next())
                {
                    IGPFunction tool = factory.GetFunction(name.Name);
                    // Only the input is given; Validate sees the rest as the tool leaves them.
                    IArray parameters = GPHost.Fill(tool, "incidents");
                    tool.Validate(parameters, true, GPHost.Environments(factory));
                    // Only parameters that name a custom control are exercised.
                    foreach (IGPParameter p in Enumerable.Range(0, parameters.Count).Select(i => (IGPParameter)parameters.get_Element(i)).Where(p => p.ControlCLSID != null))
                        using (Form form = new Form())
                        {
                            // Single throws unless exactly one type in the tools' assembly carries
                            // the CLSID value as its ProgId.
                            IMdElementCtrl control = (IMdElementCtrl)Activator.CreateInstance(typeof(GPUtility).Assembly.GetTypes().Single(t => t.IsDefined(typeof(ProgIdAttribute), false) && ProgId(t) == (string)p.ControlCLSID.Value));
                            form.Controls.Add((Control)control);
                            form.Show();
                            // The editor wraps the whole parameter array, and the control is told
                            // which parameter it edits by name.
                            control.Initialize(new MdElementEditorClass(parameters), p.Name, "");
                            opened++;
                            // Takes the first radio button not already checked. A control without
                            // one counts as opened but not as written.
                            RadioButton choice = Descendants((Control)control).OfType<RadioButton>().FirstOrDefault(r => !r.Checked);
                            if (choice == null) continue;
                            string before = p.Value.GetAsText();
                            choice.Checked = true;
                            // Picking another choice must change the parameter's text.
                            Assert.NotEqual(before, p.Value.GetAsText());
                            written++;
                        }
                }
            // Totals across all the factory's tools: 22 controls opened and 10 with a choice
            // written. Adding or removing a control changes these numbers.
            Assert.Equal(new[] { 22, 10 }, new[] { opened, written });
        }

        [Fact]
        public void HotspotWritesItsSurfaceRaster()
        {
            IGPFunction tool = Run("Hotspot", m_incidents, "50", "10", Out("hot"));
            RasterDatasetClass grid = (RasterDatasetClass)((IRasterWorkspace)new RasterWorkspaceFactoryClass().OpenFromFile(m_dir, 0)).OpenRasterDataset("hot");
            // The densest cell lies by the three incidents around (10, 10)-(20, 10).
            int peak = Enumerable.Range(0, grid.Values.Length).OrderByDescending(i => grid.Values[i / grid.Columns, i % grid.Columns]).First();
            // Turns the flat index into a cell centre. The column is peak % Columns and the row
            // from the top is peak / Columns, so y counts down from the top edge. For example,
            // with YMin 0, cell size 10 and 5 rows, a peak in row 0 gives y = 45.
            double x = grid.XMin + (peak % grid.Columns + 0.5) * grid.CellSize, y = grid.YMin + (grid.Rows - peak / grid.Columns - 0.5) * grid.CellSize;
            // Accepts a peak centre anywhere in x 0-30 and y 0-20.
            Assert.True(Math.Abs(x - 15) <= 15 && Math.Abs(y - 10) <= 10, x + " " + y);
            // The tool must supply a renderer for its out_raster parameter.
            Assert.NotNull(tool.GetRenderer(new GPParameterClass { Name = "out_raster" }));
        }

        [Fact]
        public void DataClockWritesClockFeatureClassAndPicture()
        {
            Run("DataClock", m_incidents, "false", "true", "FROM_DATE", "#", "FROM_TIME", "#", "true", "Crimes", "5", Out("clock.shp"), Out("clock.png"));
            // One cell per hour and day: two on Monday 13:00, six in all.
            Dictionary<string, double> cells = Rows("clock", "Time_ID", "Incidents").Select(r => r.Split(' ')).ToDictionary(r => r[0], r => double.Parse(r[1]));
            // 168 cells are 24 hours times 7 days, so empty cells are written too. Their Incidents
            // sum to the six incidents.
            Assert.Equal(new[] { 168, 2, 6.0 }, new[] { cells.Count, cells["13-1"], cells.Values.Sum() });
            // The output's schema, set at validation, and its rows carry the template's Hours (one per hour cell).
            IFields schema = ((IDETable)((IGPParameter)m_parameters.get_Element(10)).Value).Fields;
            // FindField returns -1 for an absent field, so >= 0 means the field is present.
            Assert.True(schema.FindField("Hours") >= 0 && schema.FindField("Time_ID") >= 0);
            // Every hour cell's Hours value is 1.
            Assert.All(Rows("clock", "Hours"), h => Assert.Equal("1", h));
            Assert.True(new FileInfo(Out("clock.png")).Length > 0);
            // The picture alone: its empty cells take the configured zero colour.
            CAApplicationSettings settings = new CAApplicationSettings();
            settings.LoadAppSettings();
            // Changed in the saved settings before the second run, so the tool must read the
            // colour when it runs.
            settings.DCZeroColour = System.Drawing.Color.Magenta.ToArgb();
            settings.SaveAppSettings();
            // "#" for the feature class output means this run writes only the picture.
            Run("DataClock", m_incidents, "false", "true", "FROM_DATE", "#", "FROM_TIME", "#", "true", "Crimes", "5", "#", Out("zero.png"));
            // The pixels are scanned row by row, and the test passes on the first pixel in the
            // zero colour.
            using (System.Drawing.Bitmap picture = new System.Drawing.Bitmap(Path.Combine(m_dir, "zero.png")))
                Assert.Contains(Enumerable.Range(0, picture.Width * picture.Height), i => picture.GetPixel(i % picture.Width, i / picture.Width).ToArgb() == settings.DCZeroColour);
        }

        [Fact]
        public void SelectByDateTimeExportsTheRecordsOutsideTheWindow()
        {
            Run("SelectByDateTime", m_incidents, "RemoveSelection", "false", "true", "FROM_DATE", "#", "FROM_TIME", "#", Out("rest.shp"), "2024-03-04", "2024-03-10", "#", "#", "Monday");
            // The two Monday incidents at the one spot are the only ones inside the window. The
            // Tuesday and Sunday incidents and the Mondays before and after the window remain, in
            // file order.
            Assert.Equal(new[] { "THEFT", "ARSON", "BURGLARY", "BURGLARY" }, Rows("rest", "OFFENCE"));
        }

        [Fact]
        public void RepeatVictimisationByAttributeWritesTheRepeatsTable()
        {
            IGPFunction tool = Run("RepeatVictimisationAttributes", m_incidents, "STREET false", "All records", "#", Out("repeats.dbf"));
            // The factory must give this name a class other than the Hotspot tool's.
            Assert.NotEqual(ProgId(typeof(GPHotspot)), ProgId(tool.GetType()));
            // HIGH ST has three incidents and LOW RD two. MILL LN has only one, so it is not a
            // repeat.
            Assert.Equal(new[] { "3 HIGH ST", "2 LOW RD" }, Rows("repeats", "Tot_Count", "STREET"));
        }

        [Fact]
        public void RepeatVictimisationByLocationWritesTheRepeatPoints()
        {
            Run("RepeatVictimisationLocations", m_incidents, "false", "true", "#", Out("spots.shp"));
            // Only (10, 10) holds more than one incident.
            Assert.Equal(new[] { "2 10 10" }, Rows("spots", "Tot_Count", "Easting", "Northing"));
        }

        [Fact]
        public void CrimeCountsSimpleCountsPointsPerArea()
        {
            Run("CrimeCountsSimple", m_incidents, m_areas, "NAME", "false", Out("counts.shp"));
            // Four incidents fall in North and one in South; the one at x 300 is counted in
            // neither.
            Assert.Equal(new[] { "North 4", "South 1" }, Rows("counts", "NAME", "Total"));
        }

        [Fact]
        public void HostEndsAToolThatDoesNotValidateWithExitCode1()
        {
            // GPHost.Run returns the host's exit code; a transfer field the areas do not have must
            // end in code 1.
            IGPFunctionFactory factory = new CAGPFunctionFactory();
            IGPFunction function = factory.GetFunction("CrimeCountsSimple");
            using (new DialogCloser())   // the tool's box for the transfer field the areas lack; its Validate then returns null
                Assert.Equal(1, GPHost.Run(function, GPHost.Fill(function, m_incidents, m_areas, "NOPE", "false", Out("counts.shp")), GPHost.Environments(factory)));
        }

        [Fact]
        public void CrimeCountsClassifiedCountsClassesAndReportsUnmatchedValues()
        {
            Run("CrimeCountsClassified", m_incidents, m_areas, "NAME", "true", "#", "OFFENCE", "BURGLARY;THEFT", "true", Out("classes.dbf"), "#", "#", Out("unmatched.txt"));
            // In North: one burglary, two thefts and the arson, which is unmatched, for 4 in all.
            // In South: one burglary.
            Assert.Equal(new[] { "North 1 2 1 4", "South 1 0 0 1" }, Rows("classes", "NAME", "BURGLA", "THEFT", "Unmatched", "Total"));
            // Offence values outside the given classes are written to the text file.
            Assert.Contains("ARSON", File.ReadAllText(Out("unmatched.txt")));
        }

        [Fact]
        public void ExecuteQueryExportsTheRecordsOfASavedQuery()
        {
            CAApplicationSettings settings = new CAApplicationSettings();
            settings.LoadAppSettings();
            // The saved query holds a where clause and is written as UTF-16 into the query folder
            // of the temp profile.
            File.WriteAllText(settings.UserQueryDirectory + "\\Thefts.exp", "\"OFFENCE\" = 'THEFT'\r\n", Encoding.Unicode);
            // A saved query is named by the resource's tree node text, then the file name without
            // its extension.
            Run("ExecuteQuery", m_incidents, CAResourceManager.Instance.GetResource("Queries", "TreeNodeText2") + "\\Thefts", Out("thefts.shp"));
            // The two thefts are on HIGH ST and LOW RD.
            Assert.Equal(new[] { "HIGH ST", "LOW RD" }, Rows("thefts", "STREET"));
            Assert.True(File.Exists(Out("thefts.shp")));
        }

        /// <summary>Validated first on the map's layer, then on a dataset path, the tool leaves the map's layers on their own data.</summary>
        [Fact]
        public void HotspotOnAPathAfterAMapLayerLeavesTheMapLayerAlone()
        {
            string other = Shapefile("others", esriGeometryType.esriGeometryPoint, Row(Pt(5, 5), "THEFT", "HIGH ST", new DateTime(2024, 3, 4), "10:00"));
            string otherAreas = Shapefile("otherareas", esriGeometryType.esriGeometryPolygon, Row(Square(0, 0), "West"));
            // The host's map holds both layers, which the final check reads back.
            ESRI.ArcGIS.Carto.IMap map = ((IMxDocument)Host.Setup(m_incidents, m_areas).Document).FocusMap;
            IGPFunctionFactory factory = new CAGPFunctionFactory();
            IGPFunction tool = factory.GetFunction("Hotspot");
            IArray parameters = GPHost.Fill(tool, "incidents", "50", "10", Out("hot"), "areas");
            using (new DialogCloser())
            {
                // This first validation runs while parameters 0 and 4 still name the map's layers;
                // the next two lines replace them with dataset paths.
                tool.Validate(parameters, true, GPHost.Environments(factory));
                ((IGPParameterEdit)parameters.get_Element(0)).Value = new DEFeatureClassClass { CatalogPath = other };
                ((IGPParameterEdit)parameters.get_Element(4)).Value = new DEFeatureClassClass { CatalogPath = otherAreas };
                tool.Validate(parameters, true, GPHost.Environments(factory));
            }
            // OrderBy puts "incidents" first, because false sorts before true, so the check does
            // not depend on layer order.
            Assert.Equal(new[] { "incidents", "areas" }, Enumerable.Range(0, map.LayerCount).Select(i => ((IDataset)((ESRI.ArcGIS.Carto.IFeatureLayer)map.get_Layer(i)).FeatureClass).Name).OrderBy(n => n != "incidents"));
        }

        /// <summary>A "do not use" row ahead of a field does not shift the fields' exclude-nulls flags: blank streets stay out.</summary>
        [Fact]
        public void RepeatVictimisationByAttributeKeepsEachFieldsExcludeNullsFlag()
        {
            // Two incidents have a blank street and two are on HIGH ST.
            string blanks = Shapefile("blanks", esriGeometryType.esriGeometryPoint,
                Row(Pt(1, 1), "THEFT", "", new DateTime(2024, 3, 4), "10:00"), Row(Pt(2, 2), "THEFT", "", new DateTime(2024, 3, 5), "11:00"),
                Row(Pt(3, 3), "THEFT", "HIGH ST", new DateTime(2024, 3, 6), "12:00"), Row(Pt(4, 4), "THEFT", "HIGH ST", new DateTime(2024, 3, 7), "13:00"));
            string dontUse = CAResourceManager.Instance.GetResource("Geoprocessing", "DontUse").ToString();
            // Entries are separated by ';', each a field and its exclude-nulls flag. The quoted
            // "do not use" entry comes first, then STREET with true.
            Run("RepeatVictimisationAttributes", blanks, "'" + dontUse + "' false;STREET true", "All records", "#", Out("blankrep.dbf"));
            // If the flags shifted, STREET would take false and the blank-street pair would appear
            // as a second repeat.
            Assert.Equal(new[] { "2 HIGH ST" }, Rows("blankrep", "Tot_Count", "STREET"));
        }

        /// <summary>Field 2 set back to "do not use" greys out field 3, and the stored choice drops it too.</summary>
        [Fact]
        public void FieldsSelectionDropsTheGreyedThirdField()
        {
            Host.Setup(m_incidents);
            IGPFunctionFactory factory = new CAGPFunctionFactory();
            IGPFunction tool = factory.GetFunction("RepeatVictimisationAttributes");
            IArray parameters = GPHost.Fill(tool, "incidents");
            using (new DialogCloser())
            using (Form form = new Form())
            {
                tool.Validate(parameters, true, GPHost.Environments(factory));
                // The single parameter whose control is the fields selection.
                IGPParameter p = Enumerable.Range(0, parameters.Count).Select(i => (IGPParameter)parameters.get_Element(i)).Single(q => q.ControlCLSID != null && (string)q.ControlCLSID.Value == "CrimeAnalyst.CAGPFieldsSelection");
                ZALLETIA.CrimeAnalyst.Geoprocessing.UI.CAGPFieldsSelection control = new ZALLETIA.CrimeAnalyst.Geoprocessing.UI.CAGPFieldsSelection();
                form.Controls.Add(control);
                form.Show();
                ((IMdElementCtrl)control).Initialize(new MdElementEditorClass(parameters), p.Name, "");
                // Reads a private combo box by its field name, so renaming that field breaks this
                // test.
                Func<string, ComboBox> combo = n => (ComboBox)typeof(ZALLETIA.CrimeAnalyst.Geoprocessing.UI.CAGPFieldsSelection).GetField(n, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(control);
                string dontUse = CAResourceManager.Instance.GetResource("Geoprocessing", "DontUse").ToString();
                combo("cboMultpleField1").Text = "OFFENCE";
                combo("cboMultpleField2").Text = "STREET";
                combo("cboMultpleField3").Text = "FROM_DATE";
                // The order matters: all three fields are set before field 2 is reset.
                combo("cboMultpleField2").Text = dontUse;
                Assert.False(combo("cboMultpleField3").Enabled);
                // Only OFFENCE with its false flag stays; STREET and the greyed FROM_DATE are
                // dropped.
                Assert.Equal("OFFENCE false", p.Value.GetAsText());
            }
        }
    }
}
