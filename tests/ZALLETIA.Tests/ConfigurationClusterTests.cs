/*
 * Tests drive the configuration form, the help command and the point-cluster renderer with its
 * property page through their private controls and click handlers, reached by reflection. They
 * check the outcome by loading saved settings back, reading a call counter from the native help
 * stub and comparing the symbols a renderer draws. Each test instance gets its own temporary
 * folder, created in the constructor and deleted in Dispose, which also writes back every
 * environment variable recorded in m_env. Dialogs opened during a test go through a DialogCloser,
 * whose Answers are keyed by a string such as "Symbol Selector".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.SystemUI;
using NetTopologySuite.Features;
using NetTopologySuite.IO.Esri;
using Xunit;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration;
using ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration.ClusterRenderer;
using ZALLETIA.CrimeAnalyst.Desktop.UI;

namespace ZALLETIA.Tests
{
    /// <summary>Configure (frmConfig), Help and the point-cluster renderer with its property page.</summary>
    public class ConfigurationClusterTests : IDisposable
    {
        /// <summary>
        /// A GUID without hyphens makes the folder unique per test instance, so runs never share
        /// files.
        /// </summary>
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "cfg" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Passed to TestSetup.UseTempProfile; Dispose sets each name it holds back to its stored
        /// value, so the entries must hold the values to restore.
        /// </summary>
        private readonly Dictionary<string, string> m_env = new Dictionary<string, string>();

        public ConfigurationClusterTests()
        {
            TestSetup.Init();
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            foreach (KeyValuePair<string, string> v in m_env) Environment.SetEnvironmentVariable(v.Key, v.Value);
            // An IOException while deleting, such as from a file still in use, is ignored so that
            // a leftover folder does not fail the test.
            try { Directory.Delete(m_dir, true); } catch (IOException) { }
        }

        /// <summary>
        /// Reads a private instance field by its exact name; if the field is renamed, GetField
        /// gives null and this throws a NullReferenceException.
        /// </summary>
        private static T Field<T>(object o, string name) { return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o); }

        /// <summary>
        /// Invokes a private event handler with a null sender and null event arguments, so the
        /// handlers called this way must not read either.
        /// </summary>
        private static void Call(object o, string handler) { o.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, new object[] { null, null }); }

        /// <summary>Settings changed on frmConfig's pages (query folders, classes, ramp, journey symbol
        /// through the symbol selector) and saved by its Save load back, the query window listening to
        /// ConfigurationChanged lists the new user folder's query, and the help pane shows the page's help.</summary>
        [Fact]
        public void ConfigurationSavedThroughTheFormLoadsBackAndListenersPickItUp()
        {
            TestSetup.UseTempProfile(m_dir, m_env);
            string std = Directory.CreateDirectory(Path.Combine(m_dir, "std")).FullName, user = Directory.CreateDirectory(Path.Combine(m_dir, "user")).FullName;
            File.WriteAllText(Path.Combine(user, "Burglary.exp"), "\"TYPE\" = 'BURGLARY'");
            IApplication app = new MxApplicationClass();
            string ramp;
            using (DialogCloser closer = new DialogCloser())
            using (var queries = new CrimeAnalyst.Desktop.UI.QueryManager.ucCAQueryWindow(app))
            using (frmConfig f = new frmConfig(ref app))
            {
                f.Show();
                Call(f, "btnShowHelp_Click");
                Assert.EndsWith("::/ConfigDirectories.htm", Field<ZALLETIA.AxSHDocVw.AxWebBrowser>(f, "axWebBrowser").LocationURL);
                Field<TextBox>(f, "txtStandard").Text = std;
                Field<TextBox>(f, "txtUser").Text = user;
                Field<NumericUpDown>(f, "nudCCClasses").Value = 7;
                RampSelector hotspots = Field<RampSelector>(f, "rampHotspots");
                hotspots.SelectedIndex = 2;
                ramp = hotspots.GetColorRampAsString();
                // The delegate receives the opened dialog, sets the width of the symbol shown in
                // its first PropertyGrid to 4.5 and accepts with OK; that 4.5 is checked at the
                // end against the loaded JTCSymbol.
                closer.Answers["Symbol Selector"] = d => { ((ILineSymbol)d.Controls.OfType<PropertyGrid>().First().SelectedObjects[0]).Width = 4.5; d.DialogResult = DialogResult.OK; };
                Call(f, "btnJourneySymbol_Click");
                Call(f, "btnSave_Click");
                Assert.False(Field<Button>(f, "btnSave").Enabled);
                // The second root node is taken to be the user folder's node.
                TreeNode userNode = Field<TreeView>(queries, "tvQueries").Nodes[1];
                Assert.Equal(new[] { "Burglary" }, userNode.Nodes.Cast<TreeNode>().Select(n => n.Text));
                // Reading Handle forces the query window's handle to be created before Theft.exp
                // is written.
                _ = queries.Handle;
                File.WriteAllText(Path.Combine(user, "Theft.exp"), "\"TYPE\" = 'THEFT'");
                TreeView tree = Field<TreeView>(queries, "tvQueries");
                // Polls at most 100 times, 20 ms apart (about two seconds), pumping messages in
                // between, and stops as soon as the user node lists two queries.
                for (int i = 0; i < 100 && tree.Nodes[1].Nodes.Count < 2; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
                // Sorted, so the order in which the tree lists the queries is not asserted.
                Assert.Equal(new[] { "Burglary", "Theft" }, tree.Nodes[1].Nodes.Cast<TreeNode>().Select(n => n.Text).OrderBy(t => t));
            }
            // A fresh settings object reads back what the form saved, once the form and windows
            // are disposed; CCClasses is compared as a byte, so the 7 must come back typed as
            // byte.
            CAApplicationSettings loaded = new CAApplicationSettings();
            loaded.LoadAppSettings();
            Assert.Equal(new object[] { user, (byte)7, ramp, 4.5 }, new object[] { loaded.UserQueryDirectory, loaded.CCClasses, loaded.HSColourRamp, ((ILineSymbol)loaded.JTCSymbol).Width });
        }

        [DllImport("hhctrl.ocx")]
        private static extern int stub_last_htmlhelp(out IntPtr file, out uint command, out IntPtr data);

        [Fact]
        public void HelpCommandOpensTheHelpFile()
        {
            ICommand help = new CACmdHelp();
            help.OnCreate(ArcMapHost.Host.Setup());
            IntPtr file, data;
            uint command;
            // The stub returns how many HtmlHelp calls it has seen so far and the arguments of the
            // last one; the click must add exactly one call.
            int calls = stub_last_htmlhelp(out file, out command, out data);
            help.OnClick();
            Assert.Equal(calls + 1, stub_last_htmlhelp(out file, out command, out data));
            Assert.EndsWith(@"Help\CrimeAnalyst.chm", Marshal.PtrToStringAnsi(file));
        }

        /// <summary>A cancel tracker that lets the given number of checks through.</summary>
        private sealed class CancelAfter : ITrackCancel
        {
            private int m_left;
            public CancelAfter(int calls) { m_left = calls; }
            public bool CancelOnClick { get; set; }
            public bool CancelOnKeyPress { get; set; }
            public int CheckTime { get; set; }
            public IProgressor Progressor { get; set; }
            /// <summary>
            /// Compares the value before the decrement: CancelAfter(3) answers true three times (3,
            /// 2, 1 &gt; 0), then false from the fourth call on.
            /// </summary>
            public bool Continue() { return m_left-- > 0; }
            public void Cancel() { m_left = 0; }
            public void Reset() { }
            public void StartTimer(int hWnd, int Milliseconds) { }
            public void StopTimer() { }
        }

        /// <summary>Each drawn symbol as "x y size colour".</summary>
        private static string[] Draw(CAPointClusterRenderer renderer, IFeatureLayer layer)
        {
            ScreenDisplayClass display = new ScreenDisplayClass();
            renderer.Draw(layer.Search(null, false), esriDrawPhase.esriDPGeography, display, null);
            // Colour is IColor.RGB, with red in the low byte: 255 is pure red and 65280 pure
            // green.
            return display.Drawn.Select(d => ((IPoint)d.Geometry).X + " " + ((IPoint)d.Geometry).Y + " " + ((IMarkerSymbol)d.Symbol).Size + " " + ((IMarkerSymbol)d.Symbol).Color.RGB).ToArray();
        }

        /// <summary>Three clusters (2, 4 and 7 points) and a single point, renderer set up as ArcMap's layer
        /// properties do through the page (graduated, 5 classes, sizes 10-50): the single point in the red
        /// non-cluster symbol, the clusters in green sized by class; the same after a save and load through
        /// IPersistVariant; rounded to 100 m the single point joins the cluster of four.</summary>
        [Fact]
        public void ClusterRendererSetThroughItsPageDrawsClustersSizedByCountAndPersists()
        {
            string shp = Path.Combine(m_dir, "crimes.shp");
            List<Feature> points = new List<Feature>();
            // Each row gives x, y and a point count: four points at (1000,1000), one at
            // (1040,980), two at (2000,2000) and seven at (3000,1000), 14 features with IDs 0 to
            // 13.
            foreach (double[] c in new[] { new[] { 1000, 1000, 4.0 }, new[] { 1040, 980, 1.0 }, new[] { 2000, 2000, 2.0 }, new[] { 3000, 1000, 7.0 } })
                for (int i = 0; i < c[2]; i++) points.Add(new Feature(new NetTopologySuite.Geometries.Point(c[0], c[1]), new AttributesTable { { "ID", points.Count } }));
            Shapefile.WriteAllFeatures(points, shp);
            using (new DialogCloser())
            {
                IMap map = ((IMxDocument)ArcMapHost.Host.Setup(shp).Document).FocusMap;
                // Meters, so the rounding chosen later works in 100 m steps of map units.
                map.MapUnits = esriUnits.esriMeters;
                IGeoFeatureLayer layer = (IGeoFeatureLayer)map.get_Layer(0);
                CAPointClusterRendererPropertyPage page = new CAPointClusterRendererPropertyPage();
                CAPointClusterRenderer renderer = (CAPointClusterRenderer)page.CreateCompatibleObject(layer.Renderer);
                ISet objects = new SetClass();
                objects.Add(map);
                objects.Add(layer);
                objects.Add(renderer);
                Assert.True(page.Applies(objects));
                page.SetObjects(objects);
                page.Activate();
                // The page's form is only reachable through its private field, which is why it is
                // disposed by hand at the end.
                Form form = Field<Form>(page, "m_PropertyPage");
                Field<RadioButton>(form, "radGraduatedSymbol").Checked = true;
                page.Apply();
                layer.Renderer = renderer;
                // Expected draw: the lone point at size 10 in red; the clusters in green at 10 for
                // two points, 20 for four and 50 for seven.
                Assert.Equal(new[] { "1040 980 10 255", "2000 2000 10 65280", "1000 1000 20 65280", "3000 1000 50 65280" }, Draw(renderer, layer));
                // A draw cancelled after the cluster of four (14 feature checks, then two clusters) leaves the symbol at its own size.
                renderer.Draw(layer.Search(null, false), esriDrawPhase.esriDPGeography, new ScreenDisplayClass(), new CancelAfter(14 + 2));
                Assert.Equal(10, ((IMarkerSymbol)renderer.MarkerSymbol).Size);

                IVariantStream stream = new VariantStreamIOClass();
                renderer.Save(stream);
                CAPointClusterRenderer loaded = new CAPointClusterRenderer();
                loaded.Load(stream);
                // A renderer saved and loaded through the variant stream must draw exactly what
                // the original draws.
                Assert.Equal(Draw(renderer, layer), Draw(loaded, layer));

                Field<CheckBox>(form, "chkRoundLocationToNearest").Checked = true;
                // Index 2 is the 100 m rounding.
                Field<ComboBox>(form, "cboRounding").SelectedIndex = 2;
                page.Apply();
                // Rounding moves (1040,980) to (1000,1000), so the lone red point joins the
                // cluster of four, which becomes five points and size 30.
                Assert.Equal(new[] { "2000 2000 10 65280", "1000 1000 30 65280", "3000 1000 50 65280" }, Draw(renderer, layer));
                form.Dispose();
            }
        }
    }
}
