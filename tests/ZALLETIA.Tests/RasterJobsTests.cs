using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Xunit;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Desktop.UI;

namespace ZALLETIA.Tests
{
    /// <summary>The raster jobs (hotspot, contour, raster calculator) through their forms, on data made in a temp folder.</summary>
    public class RasterJobsTests : IDisposable
    {
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "raster" + Guid.NewGuid().ToString("N"));
        private readonly Dictionary<string, string> m_env = new Dictionary<string, string>();
        private readonly ISpatialReference m_bng = new SpatialReferenceEnvironmentClass().CreateSpatialReference(27700);

        public RasterJobsTests()
        {
            TestSetup.Init();
            Directory.CreateDirectory(m_dir);
            TestSetup.UseTempProfile(m_dir, m_env);
            Settings(Path.Combine(m_dir, "rasters"));
        }

        public void Dispose()
        {
            foreach (KeyValuePair<string, string> v in m_env) Environment.SetEnvironmentVariable(v.Key, v.Value);
            try { Directory.Delete(m_dir, true); } catch (IOException) { }
        }

        /// <summary>Saves the settings with the given raster folder (created; written with backslashes, as the
        /// hotspot form refuses a '/') and the default directory.</summary>
        private void Settings(string rasterFolder)
        {
            Directory.CreateDirectory(rasterFolder);
            CAApplicationSettings s = new CAApplicationSettings();
            s.LoadAppSettings();
            s.DefaultRasterLocation = rasterFolder.Replace('/', '\\');
            s.DefaultDirectory = m_dir;
            s.SaveAppSettings();
        }

        private static object Field(object o, string name) { return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o); }
        private static void Call(object o, string handler) { o.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, new object[] { null, EventArgs.Empty }); }

        private static MxApplicationClass App(params ILayer[] layers)
        {
            MxApplicationClass app = new MxApplicationClass();
            foreach (ILayer l in layers) ((IMxDocument)app.Document).FocusMap.AddLayer(l);
            return app;
        }

        private static IMap Map(MxApplicationClass app) { return ((IMxDocument)app.Document).FocusMap; }

        /// <summary>A float raster layer with the given values ([row, column], row 0 at the top) and lower-left corner.</summary>
        private IRasterLayer Grid(string name, double x, double y, double cell, float[,] values, rstPixelType type = rstPixelType.PT_FLOAT)
        {
            IRasterWorkspace2 ws = (IRasterWorkspace2)new RasterWorkspaceFactoryClass().OpenFromFile(m_dir, 0);
            int rows = values.GetLength(0), cols = values.GetLength(1);
            IRasterDataset ds = ws.CreateRasterDataset(name, "GRID", new PointClass { X = x, Y = y }, cols, rows, cell, cell, 1, type, m_bng, true);
            IRaster raster = ds.CreateDefaultRaster();
            IPnt size = new PntClass();
            size.SetCoords(cols, rows);
            IPixelBlock3 block = (IPixelBlock3)raster.CreatePixelBlock(size);
            Array pixels = (Array)block.get_PixelData(0);
            for (int r = 0; r < rows; r++)
                for (int c = 0; c < cols; c++)
                    pixels.SetValue(Convert.ChangeType(values[r, c], pixels.GetType().GetElementType()), c, r);
            block.set_PixelData(0, pixels);
            ((IRasterEdit)raster).Write(new PntClass(), (IPixelBlock)block);
            IRasterLayer layer = new RasterLayerClass();
            layer.CreateFromDataset(ws.OpenRasterDataset(name));
            layer.Name = name;
            return layer;
        }

        private IFeatureLayer Layer(string name, esriGeometryType type, params IGeometry[] shapes)
        {
            IFeatureWorkspace ws = (IFeatureWorkspace)new ShapefileWorkspaceFactoryClass().OpenFromFile(m_dir, 0);
            IGeometryDefEdit def = new GeometryDefClass();
            def.GeometryType_2 = type;
            def.SpatialReference_2 = m_bng;
            IFieldsEdit fields = new FieldsClass();
            fields.AddField(new FieldClass { Name = "OBJECTID", Type = esriFieldType.esriFieldTypeOID });
            fields.AddField(new FieldClass { Name = "Shape", Type = esriFieldType.esriFieldTypeGeometry, GeometryDef = (IGeometryDef)def });
            fields.AddField(new FieldClass { Name = "Weight", Type = esriFieldType.esriFieldTypeDouble });
            IFeatureClass fc = ws.CreateFeatureClass(name, fields, null, null, esriFeatureType.esriFTSimple, "Shape", "");
            for (int i = 0; i < shapes.Length; i++)
            {
                IFeature f = fc.CreateFeature();
                f.Shape = shapes[i];
                f.set_Value(fc.FindField("Weight"), i + 1);
                f.Store();
            }
            return new FeatureLayerClass { FeatureClass = fc, Name = name };
        }

        /// <summary>A closed ring through the given x, y pairs.</summary>
        private static IPolygon Ring(params double[] xy)
        {
            IPointCollection p = new PolygonClass();
            object m = Type.Missing;
            for (int i = 0; i <= xy.Length; i += 2) p.AddPoint(new PointClass { X = xy[i % xy.Length], Y = xy[(i + 1) % xy.Length] }, ref m, ref m);
            return (IPolygon)p;
        }

        /// <summary>Opens frmCAHotspot on three weighted incidents and the mask, and presses OK (bandwidth 250, cells of 100).</summary>
        private MxApplicationClass Hotspot(IPolygon mask)
        {
            IFeatureLayer incidents = Layer("CrimeData", esriGeometryType.esriGeometryPoint, new PointClass { X = 1050, Y = 1050 }, new PointClass { X = 950, Y = 950 }, new PointClass { X = 1250, Y = 850 });
            MxApplicationClass app = App(incidents, Layer("Area", esriGeometryType.esriGeometryPolygon, mask));
            using (new DialogCloser())
            using (frmCAHotspot form = new frmCAHotspot(app, new HotspotDefaults()))
            {
                ((NumericUpDown)Field(form, "nudBandWidth")).Value = 250;
                ((NumericUpDown)Field(form, "nudCellSize")).Value = 100;
                ((ComboBox)Field(form, "cboMask")).Text = "Area";
                ((ComboBox)Field(form, "cboWeightFld")).Text = "Weight";
                Call(form, "btnOK_Click");
            }
            return app;
        }

        /// <summary>
        /// frmCAHotspot's OK on three weighted incidents inside a mask triangle, bandwidth 250 and cells of 100:
        /// the whole quartic disc (radius 2.5 cells, so its outer ring is at 2 cells) is stamped around each
        /// incident, the cells sum to the weights (the kernel normaliser is the whole disc), the
        /// surface peaks at the heaviest incident, and cells outside the mask are NoData.
        /// </summary>
        [Fact]
        public void HotspotFormStampsTheWholeWeightedKernelInsideTheMask()
        {
            MxApplicationClass app = Hotspot(Ring(0, 0, 2600, 0, 0, 2600));
            IRasterLayer layer = (IRasterLayer)Map(app).get_Layer(0);
            RasterDatasetClass grid = ((RasterClass)layer.Raster).Dataset;
            Assert.IsAssignableFrom<IRasterStretchColorRampRenderer>(layer.Renderer);

            double[] cells = grid.Values.Cast<double>().Where(v => v != grid.NoData).ToArray();
            Assert.Equal(1 + 2 + 3, cells.Sum(), 4);
            Assert.Equal(new[] { 27, 27 }, new[] { grid.Rows, grid.Columns });
            Assert.Equal(cells.Max(), grid.Values[18, 12]);
            Assert.Equal(grid.NoData, grid.Values[0, 0]);
            Assert.Equal(grid.NoData, grid.Values[5, 20]);
            Assert.NotEqual(grid.NoData, grid.Values[20, 5]);
        }

        /// <summary>
        /// frmCAHotspot's OK with an L-shaped mask, the square 1000..2000 without its top-right quarter, on the 11 x 11
        /// grid from (1000, 1000): exactly the cells whose centres lie inside the L keep a value, the row just below the
        /// inner corner included; all others are NoData.
        /// </summary>
        [Fact]
        public void HotspotFormKeepsTheCellsCentredInsideAnLShapedMask()
        {
            RasterDatasetClass grid = ((RasterClass)((IRasterLayer)Map(Hotspot(Ring(1000, 1000, 2000, 1000, 2000, 1500, 1500, 1500, 1500, 2000, 1000, 2000))).get_Layer(0)).Raster).Dataset;
            Assert.Equal(new[] { 11, 11 }, new[] { grid.Rows, grid.Columns });
            for (int r = 0; r < 11; r++)
                for (int c = 0; c < 11; c++)
                    Assert.True((r > 0 && c < 10 && (r > 5 || c < 5)) == (grid.Values[r, c] != grid.NoData), r + "," + c);
        }

        /// <summary>A raster folder whose path holds a space: OK warns and stops, and no raster is made or added.</summary>
        [Fact]
        public void HotspotFormStopsOnAnInvalidRasterFolder()
        {
            Settings(Path.Combine(m_dir, "my rasters"));
            MxApplicationClass app = Hotspot(Ring(0, 0, 2600, 0, 0, 2600));
            Assert.Equal(2, Map(app).LayerCount);
            Assert.Empty(Directory.GetFiles(Path.Combine(m_dir, "my rasters")));
        }

        /// <summary>A 10 x 10 field of 0 with a 3 x 3 plateau of 100 in rows 3-5, columns 4-6.</summary>
        private static float[,] Plateau()
        {
            float[,] v = new float[10, 10];
            for (int r = 3; r <= 5; r++)
                for (int c = 4; c <= 6; c++)
                    v[r, c] = 100;
            return v;
        }

        /// <summary>
        /// frmCAContour on a float raster with a 3 x 3 plateau of 100 and a cell of 40 in a field of 0: the top 10%
        /// contour (cut-off 90) is drawn as a group graphic whose rings enclose the centres of exactly the plateau
        /// cells; a pick on the 40 cell sets the percentage to 60.
        /// </summary>
        [Fact]
        public void ContourFormEnclosesTheCellsAboveTheCutOff()
        {
            float[,] v = Plateau();
            v[7, 2] = 40;
            MxApplicationClass app = App(Grid("hot", 1000, 1000, 10, v));
            using (new DialogCloser())
            using (frmCAContour form = new frmCAContour(app))
            {
                NumericUpDown percent = (NumericUpDown)Field(form, "nudValue");
                percent.Value = 10;
                IGraphicsContainer graphics = ((IMxDocument)app.Document).ActiveView.GraphicsContainer;
                graphics.Reset();
                IGroupElement group = (IGroupElement)graphics.Next();
                List<IRelationalOperator> rings = new List<IRelationalOperator>();
                for (int i = 0; i < group.ElementCount; i++)
                {
                    IPointCollection ring = new PolygonClass();
                    ring.AddPointCollection((IPointCollection)group.get_Element(i).Geometry);
                    rings.Add((IRelationalOperator)ring);
                }
                for (int r = 0; r < 10; r++)
                    for (int c = 0; c < 10; c++)
                        Assert.True(v[r, c] > 90 == rings.Any(g => g.Contains(new PointClass { X = 1005 + 10 * c, Y = 1095 - 10 * r })), r + "," + c);
                new CAContourEvents().OnContourSelected(new PointClass { X = 1025, Y = 1025 });
                Assert.Equal(60, percent.Value);
            }
        }

        private static IEnumerable<Control> All(Control c) { return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x))); }

        /// <summary>
        /// frmCAContour on a double copy of the plateau draws the top 10% contour around it; Save hides the form, and
        /// shown again on the same layer and cut-off it draws the contour again with Save enabled.
        /// </summary>
        [Fact]
        public void ContourFormDrawsOnADoubleRasterAndAgainAfterSave()
        {
            float[,] v = Plateau();
            MxApplicationClass app = App(Grid("hotd", 1000, 1000, 10, v, rstPixelType.PT_DOUBLE));
            using (DialogCloser closer = new DialogCloser())
            using (frmCAContour form = new frmCAContour(app))
            {
                form.Show();
                ((NumericUpDown)Field(form, "nudValue")).Value = 10;
                IGraphicsContainer graphics = ((IMxDocument)app.Document).ActiveView.GraphicsContainer;
                graphics.Reset();
                IPointCollection ring = new PolygonClass();
                ring.AddPointCollection((IPointCollection)((IGroupElement)graphics.Next()).get_Element(0).Geometry);
                Assert.True(((IRelationalOperator)ring).Contains(new PointClass { X = 1055, Y = 1055 }));
                closer.Answers["Save"] = d => All(d).OfType<Button>().First(b => b.Text.Replace("&", "") == "Save").PerformClick();
                Call(form, "btnOK_Click");
                Assert.False(form.Visible);
                form.Show();
                graphics.Reset();
                Assert.IsAssignableFrom<IGroupElement>(graphics.Next());
                Assert.True(((Button)Field(form, "btnOK")).Enabled);
            }
        }

        /// <summary>
        /// frmCARasterCalculator dividing a 4 x 4 raster of 10 m cells (2 x 2 blocks of one value) by a 3 x 3 raster of
        /// 20 m cells reaching further up and right: the result covers exactly the shared extent at 20 m, each cell the
        /// quotient of the two cells there, and is added to the map. A division before it by a raster of zeros over
        /// part of the first stops with its message and leaves the first at its own extent.
        /// </summary>
        [Fact]
        public void RasterCalculatorDividesTheSharedCellsAfterResampling()
        {
            IRasterLayer a = Grid("a", 1000, 1000, 10, new float[,] { { 8, 8, 6, 6 }, { 8, 8, 6, 6 }, { 4, 4, 2, 2 }, { 4, 4, 2, 2 } });
            IRasterLayer b = Grid("b", 1000, 1000, 20, new float[,] { { 9, 9, 9 }, { 2, 1, 9 }, { 4, 2, 9 } });
            IRasterLayer zeros = Grid("zeros", 1020, 1020, 10, new float[,] { { 0, 0, 0 }, { 0, 0, 0 }, { 0, 0, 0 } });
            MxApplicationClass app = App(a, b, zeros);
            foreach (string divisor in new[] { "zeros", "b" })
                using (new DialogCloser())
                using (frmCARasterCalculator form = new frmCARasterCalculator(app))
                {
                    Call(form, "frmCARasterCalculator_Load");
                    ((ComboBox)Field(form, "cboRaster1")).SelectedItem = "a";
                    ((ComboBox)Field(form, "cboRaster2")).SelectedItem = divisor;
                    ((ComboBox)Field(form, "cboOperator")).SelectedIndex = 2;
                    Call(form, "btnCalculate_Click");
                }
            Assert.Equal(4, Map(app).LayerCount);
            RasterDatasetClass result = ((RasterClass)((IRasterLayer)Map(app).get_Layer(0)).Raster).Dataset;
            Assert.Equal(new double[,] { { 4, 6 }, { 1, 1 } }, result.Values);
            Assert.Equal(20, result.CellSize);
            Assert.Equal(new double[] { 1000, 1000 }, new[] { result.XMin, result.YMin });
            Assert.Equal(4, ((IRasterProps)a.Raster).Width);
        }

        /// <summary>A bandwidth not above the cell size is refused and put back to the form's default.</summary>
        [Fact]
        public void HotspotFormPutsARefusedBandwidthBackToItsDefault()
        {
            using (new DialogCloser())
            using (frmCAHotspot form = new frmCAHotspot(App(), new HotspotDefaults()))
            {
                NumericUpDown band = (NumericUpDown)Field(form, "nudBandWidth");
                band.Value = 5;
                System.ComponentModel.CancelEventArgs e = new System.ComponentModel.CancelEventArgs();
                form.GetType().GetMethod("nudBandWidth_Validating", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { band, e });
                Assert.True(e.Cancel);
                Assert.Equal(100m, band.Value);
            }
        }
    }
}
