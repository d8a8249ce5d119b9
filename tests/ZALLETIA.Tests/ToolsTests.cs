/*
 * Drives the analysis tools directly, without forms, on data built in a temp folder for each test.
 * It covers the hotspot creator on point shapefiles, crime counts per polygon, the data-clock
 * table, Excel import from workbooks written with ClosedXML, and the geoprocessing function
 * factory. Layer, Pt and Square build the shapefiles the tools read, and MakeWorkbook writes the
 * sheets opened through Excel.ExcelApplication. Dispose quits whatever that left running before
 * deleting the folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using Xunit;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Geoprocessing.GeoprocessingFactory;
using ZALLETIA.CrimeAnalyst.Tools;
using ZALLETIA.CrimeAnalyst.Tools.Excel;
using ZALLETIA.CrimeAnalyst.Tools.DataClock;
using ZALLETIA.CrimeAnalyst.Tools.Hotspot;

namespace ZALLETIA.Tests
{
    /// <summary>Tools (004) and geoprocessing (003) jobs on data made in a temp folder.</summary>
    public class ToolsTests : IDisposable
    {
        /// <summary>
        /// The folder name is unique per test instance, so shapefiles and rasters from different
        /// tests never share a workspace.
        /// </summary>
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "tools" + Guid.NewGuid().ToString("N"));

        public ToolsTests()
        {
            // Init runs first so the resource manager is set up before hotspot names are read from
            // it.
            TestSetup.Init();
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            // Excel is quit only when an Excel test left it running, so the next test starts with
            // no workbooks open.
            if (Excel.ExcelApplication.Running != null) Excel.ExcelApplication.Running.Quit();
            // An IOException from a file still held open is swallowed rather than failing the
            // test.
            try { Directory.Delete(m_dir, true); } catch (IOException) { }
        }

        /// <summary>A workbook with a header row and two data rows (an X column, a text and a two-decimal column).</summary>
        private string MakeWorkbook(string name)
        {
            string path = Path.Combine(m_dir, name);
            using (XLWorkbook book = new XLWorkbook())
            {
                IXLWorksheet sheet = book.AddWorksheet("Crimes");
                // The first row is the header. Column D lies outside every selection the tests
                // open.
                object[,] cells = { { "X", "Offence", "Value", "Ignored" }, { 1234, "BURGLARY", 12.5, "a" }, { 5678, "THEFT", 3.25, "b" } };
                for (int r = 0; r < 3; r++)
                    for (int c = 0; c < 4; c++)
                        sheet.Cell(r + 1, c + 1).Value = XLCellValue.FromObject(cells[r, c]);
                // The two-decimal format on column C is what makes the import report Value as
                // Double with two decimal places.
                sheet.Range("C2:C3").Style.NumberFormat.Format = "0.00";
                book.SaveAs(path);
            }
            return path;
        }

        /// <summary>A shapefile layer (British National Grid) with a text field and one feature per shape.</summary>
        private IFeatureLayer Layer(string name, esriGeometryType type, string field, params Tuple<IGeometry, string>[] rows)
        {
            IFeatureWorkspace ws = (IFeatureWorkspace)new ShapefileWorkspaceFactoryClass().OpenFromFile(m_dir, 0);
            IGeometryDefEdit def = new GeometryDefClass();
            def.GeometryType_2 = type;
            // Code 27700 is British National Grid, the reference every test shape uses.
            def.SpatialReference_2 = new SpatialReferenceEnvironmentClass().CreateSpatialReference(27700);
            IFieldsEdit fields = new FieldsClass();
            fields.AddField(new FieldClass { Name = "OBJECTID", Type = esriFieldType.esriFieldTypeOID });
            fields.AddField(new FieldClass { Name = "Shape", Type = esriFieldType.esriFieldTypeGeometry, GeometryDef = (IGeometryDef)def });
            // The text field is limited to 20 characters, enough for the offence and area names
            // stored here.
            fields.AddField(new FieldClass { Name = field, Type = esriFieldType.esriFieldTypeString, Length = 20 });
            IFeatureClass fc = ws.CreateFeatureClass(name, fields, null, null, esriFeatureType.esriFTSimple, "Shape", "");
            foreach (Tuple<IGeometry, string> r in rows)
            {
                IFeature f = fc.CreateFeature();
                f.Shape = r.Item1;
                f.set_Value(fc.FindField(field), r.Item2);
                f.Store();
            }
            // The layer is given no name; the tools here only read its feature class.
            return new FeatureLayerClass { FeatureClass = fc };
        }

        private static Tuple<IGeometry, string> Pt(double x, double y, string value)
        {
            return Tuple.Create((IGeometry)new PointClass { X = x, Y = y }, value);
        }

        private static Tuple<IGeometry, string> Square(double x, double y, double size, string value)
        {
            IPolygon p = new PolygonClass();
            ((ISegmentCollection)p).SetRectangle(new EnvelopeClass { XMin = x, YMin = y, XMax = x + size, YMax = y + size });
            return Tuple.Create((IGeometry)p, value);
        }

        private RasterDatasetClass Hotspot(string outputName, params Tuple<IGeometry, string>[] points)
        {
            IFeatureLayer incidents = Layer("incidents", esriGeometryType.esriGeometryPoint, "OFFENCE", points);
            MapClass map = new MapClass();
            map.AddLayer(incidents);
            CAResourceManager res = CAResourceManager.Instance;
            // A null outputName falls back to the temporary name from the resources. The settings
            // set the raster folder to the test folder, so a name without a folder is written
            // there.
            IRaster raster = new CAHotspotCreator(incidents, new FeatureLayerClass()).CreateHotspotNoSpatialAnalyst(map, outputName ?? res.GetResource("CrimeAnalyst", "Hotspot_Temporary"),
                res.GetResource("CrimeAnalyst", "Hotspot_VisExtent"), false, false, 10m, 50m, "", false, "", false, false, null, null, "GRID", false, new CAApplicationSettings { DefaultRasterLocation = m_dir });
            // The result is read through the Values grid of its dataset, indexed [row, column]
            // with row 0 at the top.
            return ((RasterClass)raster).Dataset;
        }

        [Fact]
        public void HotspotSurfacePeaksWhereIncidentsCluster()
        {
            // Two incidents 10 apart form the cluster, with one incident alone at each corner of
            // the extent.
            RasterDatasetClass grid = Hotspot(null, Pt(0, 0, "A"), Pt(200, 200, "A"), Pt(210, 200, "A"), Pt(400, 400, "A"));

            // Cells are 10 wide from (0, 410) down; the pair at y = 200 lies in row 21, columns 20 and 21.
            Assert.Equal(new[] { 41, 41 }, new[] { grid.Rows, grid.Columns });
            double peak = grid.Values.Cast<double>().Max();
            // The peak must fall in one of the two cells holding the pair.
            Assert.Equal(peak, Math.Max(grid.Values[21, 20], grid.Values[21, 21]));
            // Row 1, column 40 covers x 400..410 and y 390..400, beside the lone incident at (400,
            // 400). It must be non-zero but below three quarters of the peak, showing a single
            // incident counts for less than a pair.
            Assert.True(grid.Values[1, 40] < peak * 0.75 && grid.Values[1, 40] > 0);
            // Row 10, column 10 is centred at (105, 305), over 140 from every incident, so it must
            // stay 0.
            Assert.Equal(0, grid.Values[10, 10]);
            // With no name given, the output file must exist in the raster folder under its
            // generated name.
            Assert.True(File.Exists(Path.Combine(m_dir, grid.Name)));
        }

        /// <summary>
        /// West and south of the origin the left and bottom edges are floored too: cells are 10 wide from (-400, 10) down,
        /// and the pair at (-395, -395) lies in row 40, column 0. A name without a folder is saved in the raster folder.
        /// </summary>
        [Fact]
        public void HotspotGridCoversIncidentsAtNegativeCoordinates()
        {
            // Two incidents share (-395, -395), which doubles the weight there. (5, 5) falls in
            // row 0, column 40, so the extent reaches past the origin.
            RasterDatasetClass grid = Hotspot("hot1", Pt(-395, -395, "A"), Pt(-395, -395, "A"), Pt(-200, -200, "A"), Pt(5, 5, "A"));
            Assert.Equal(new[] { 41, 41 }, new[] { grid.Rows, grid.Columns });
            Assert.Equal(grid.Values.Cast<double>().Max(), grid.Values[40, 0]);
            // The GRID output named hot1 is stored as a folder inside the raster folder.
            Assert.True(Directory.Exists(Path.Combine(m_dir, "hot1")));
        }

        [Fact]
        public void CrimeCountsCountCategoriesBlanksAndTotalsPerPolygon()
        {
            // The two 100 x 100 squares meet at x = 100, so each has an area of 10000.
            IFeatureLayer areas = Layer("areas", esriGeometryType.esriGeometryPolygon, "NAME", Square(0, 0, 100, "North"), Square(100, 0, 100, "South"));
            // North holds four points: one matched burglary, one matched theft, one blank and one
            // arson that matches neither category. South holds one burglary, and (300, 50) lies in
            // neither square.
            IFeatureLayer points = Layer("points", esriGeometryType.esriGeometryPoint, "OFFENCE", Pt(10, 10, "BURGLARY"), Pt(20, 10, "THEFT"), Pt(30, 10, " "), Pt(40, 10, "ARSON"), Pt(150, 50, "BURGLARY"), Pt(300, 50, "BURGLARY"));
            CACrimeCountsProcessor counts = new CACrimeCountsProcessor(new List<CarryField> { new CarryField { oldFieldName = "NAME" } }, m_dir, "counts", 27700, new CAApplicationSettings().XYDomain, CAUtility.CADataTypes.ShapeFile, "", areas);
            counts.Simple = false;
            counts.ClassificationField = "OFFENCE";
            // Each search value is quoted, so it reads as a text literal to match against the
            // classification field.
            counts.OutFieldNames = new List<CrimeCountsField> { new CrimeCountsField { alias = "Burglary", searchValues = "'BURGLARY'" }, new CrimeCountsField { alias = "Theft", searchValues = "'THEFT'" } };
            counts.CreateOutputClass();
            counts.ProcessCrimeCounts(points);

            List<string> rows = new List<string>();
            // The output is reopened from the shapefile workspace, so the rows checked are the
            // stored ones.
            IFeatureCursor cursor = ((IFeatureWorkspace)new ShapefileWorkspaceFactoryClass().OpenFromFile(m_dir, 0)).OpenFeatureClass("counts").Search(null, false);
            for (IFeature f = cursor.NextFeature(); f != null; f = cursor.NextFeature())
                rows.Add(string.Join(" ", new[] { "NAME", "Burgla", "Theft", "No_Class", "Unmatched", "Total", "Shape_Area" }.Select(n => f.get_Value(f.Fields.FindField(n)).ToString())));
            // Columns are NAME, Burglary (stored as Burgla), Theft, No_Class, Unmatched, Total and
            // Shape_Area. North counts all four of its points; the point outside both squares is
            // in no row.
            Assert.Equal(new[] { "North 1 1 1 1 4 10000", "South 1 0 0 0 1 10000" }, rows);
            // Only the arson point is unmatched; the blank is counted under No_Class instead.
            Assert.Equal(1, counts.TotalUnmatched);
            Assert.Equal(new[] { "ARSON" }, counts.ShowValuesUnMatched(null, points));
        }

        [Fact]
        public void DataClockTableCountsIncidentsPerHourAndWeekday()
        {
            IFieldsEdit fields = new FieldsClass();
            fields.AddField(new FieldClass { Name = "OBJECTID", Type = esriFieldType.esriFieldTypeOID });
            fields.AddField(new FieldClass { Name = "WHEN", Type = esriFieldType.esriFieldTypeDate });
            // The table lives in a scratch workspace, so nothing is written to the test folder.
            // Field 0 is the OID and field 1 is WHEN.
            ITable events = ((IFeatureWorkspace)new ESRI.ArcGIS.DataSourcesGDB.ScratchWorkspaceFactoryClass().CreateNewScratchWorkspace()).CreateTable("events", fields, null, null, "");
            foreach (DateTime d in new[] { new DateTime(2024, 3, 4, 13, 30, 0), new DateTime(2024, 3, 4, 13, 45, 0), new DateTime(2024, 3, 10, 9, 0, 0) })
            {
                IRow r = events.CreateRow();
                // Index 1 is the WHEN date field.
                r.set_Value(1, d);
                r.Store();
            }
            // An index of -1 marks the to-date and time fields as absent, so each event is counted
            // only by its from-date.
            CADataClockCreator clock = new CADataClockCreator(events.Search(null, false), new CAApplicationSettings(), DateFormatting.DateStamp, DataClockStyle.Hour24,
                new DateFieldIndexes { fromDateFieldInd = 1, toDateFieldInd = -1, fromTimeFieldInd = -1, toTimeFieldInd = -1 }, new DateFieldTypes { dateFieldFD = true });
            int processed, excluded;
            Assert.True(clock.Create(out processed, out excluded, false));

            ITable table = clock.CreateClockTable();
            Dictionary<string, double> cells = new Dictionary<string, double>();
            ICursor cursor = table.Search(null, false);
            for (IRow r = cursor.NextRow(); r != null; r = cursor.NextRow()) cells[(string)r.get_Value(1)] = (double)r.get_Value(2);
            // There are 24 hours times 7 weekdays, so the table holds 168 cells, one per slot even
            // when empty.
            Assert.Equal(new[] { 3, 0, 168 }, new[] { processed, excluded, cells.Count });
            // Keys are hour then weekday. The two events in the same hour on a Monday give "13-1"
            // a count of 2. The third event, on a Sunday at 9, shows Sunday numbered 7.
            Assert.Equal(new[] { 2.0, 1.0, 3.0 }, new[] { cells["13-1"], cells["9-7"], cells.Values.Sum() });
        }

        [Fact]
        public void ExcelImportReadsFieldsTypesAndRowsOfTheSelection()
        {
            // Only A1:C3 is selected, so the Ignored column is left out.
            Excel.ExcelApplication.Open(MakeWorkbook("crimes.xlsx"), "Crimes", "A1:C3");
            CAApplicationSettings settings = new CAApplicationSettings { DefaultXCoordFields = new ArrayList { "X" }, DefaultYCoordFields = new ArrayList { "Y" } };
            using (new DialogCloser())
            using (ExcelWorkbookWrapper wrapper = ExcelWorkbookFactory.OpenExcelWorkbook(ref settings))
            {
                // Each field is listed as name:type, with the decimal places appended only when
                // there are some.
                Func<string[]> types = () => wrapper.GetFields().Cast<ExcelField>().Select(f => f.name + ":" + f.type + (f.decimalPlaces > 0 ? f.decimalPlaces.ToString() : "")).ToArray();
                Assert.Equal(new[] { "X:Integer", "Offence:Text", "Value:Double2" }, types());
                // Number formats come in US notation whatever the culture, so a comma-decimal culture reads the same types.
                System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                try { Assert.Equal(new[] { "X:Integer", "Offence:Text", "Value:Double2" }, types()); }
                finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
                // The header row counts as a row, so two data rows give 3.
                Assert.Equal(3, wrapper.RowCount);
                wrapper.Reset();
                List<string> rows = new List<string>();
                // Reading stops when the first column gives null, past the last row.
                for (wrapper.NextRow(); wrapper.GetValue(0) != null; wrapper.NextRow())
                    rows.Add(wrapper.GetValue(0) + "|" + wrapper.GetValue(1) + "|" + wrapper.GetValue(2));
                // The header comes back as the first row, and the values keep their worksheet
                // form.
                Assert.Equal(new[] { "X|Offence|Value", "1234|BURGLARY|12.5", "5678|THEFT|3.25" }, rows);
            }
        }

        [Fact]
        public void ExcelImportChooserCancelledGivesNoWorkbook()
        {
            // Two workbooks are open with no sheet named, so the import has to ask which to use.
            Excel.ExcelApplication.Open(MakeWorkbook("one.xlsx"), null, "A1:B2");
            Excel.ExcelApplication.Open(MakeWorkbook("two.xlsx"), null, "A1:B2");
            CAApplicationSettings settings = new CAApplicationSettings();
            using (DialogCloser closer = new DialogCloser())
            {
                // DialogCloser answers the single chooser dialog, and the refusal makes the
                // factory return null.
                Assert.Null(ExcelWorkbookFactory.OpenExcelWorkbook(ref settings));
                Assert.Equal(1, closer.Answered);
            }
        }

        [Fact]
        public void FunctionFactoryGivesEachToolByNameWithItsParameters()
        {
            IGPFunctionFactory factory = new CAGPFunctionFactory();
            IEnumGPName names = factory.GetFunctionNames();
            Dictionary<string, int> counts = new Dictionary<string, int>();
            using (new DialogCloser())
            {
                // The loop runs until Next gives null, so each name the factory lists is fetched
                // once.
                for (IGPName name = names.Next(); name != null; name = names.Next())
                {
                    IGPFunction tool = factory.GetFunction(name.Name);
                    Assert.Equal(name.Name, tool.Name);
                    IArray parameters = tool.ParameterInfo;
                    for (int i = 0; i < parameters.Count; i++)
                    {
                        IGPParameter p = (IGPParameter)parameters.get_Element(i);
                        // Every parameter must have a name and a data type; the message names the
                        // tool and the index that failed.
                        Assert.False(string.IsNullOrEmpty(p.Name) || p.DataType == null, name.Name + " parameter " + i);
                    }
                    counts[name.Name] = parameters.Count;
                }
            }
            // The factory must list exactly these eight tools, each with this many parameters, so
            // an added or removed parameter fails here.
            Assert.Equal(new Dictionary<string, int> { { "DataClock", 12 }, { "Hotspot", 7 }, { "SelectByDateTime", 14 }, { "RepeatVictimisationAttributes", 5 }, { "RepeatVictimisationLocations", 5 }, { "CrimeCountsSimple", 6 }, { "CrimeCountsClassified", 12 }, { "ExecuteQuery", 3 } }, counts);
            // An unknown tool name gives null.
            Assert.Null(factory.GetFunction("NoSuchTool"));
        }
    }
}
