/*
 * Builds an ArcMap document in a temp folder and drives the crime counts and classification forms
 * on it. The constructor writes two shapefiles with NetTopologySuite, areas and crime points, and
 * adds them to the focus map as layers. A timer answers every modal dialog with OK and keeps the
 * lines of any MessageBoxLog. Tests set private controls and call private click handlers by
 * reflection: CountsForm steps through the pages, and Finish reads the output layer's rows back.
 * Dispose writes back the environment values kept in m_env and removes the folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.Geodatabase;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using Xunit;
using ZALLETIA.CrimeAnalyst.Configuration;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Desktop.UI.CrimeCounts;
using IFeature = ESRI.ArcGIS.Geodatabase.IFeature;

namespace ZALLETIA.Tests
{
    /// <summary>Crime counts and their schemes (002 forms → 004 processor, 001 schemes) on a map made in a temp folder.</summary>
    public class CrimeCountsTests : IDisposable
    {
        /// <summary>
        /// A new folder for each test instance ("N" gives the Guid's 32 hex digits with no
        /// hyphens), so tests never share shapefiles or settings.
        /// </summary>
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "cc" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Passed to TestSetup.UseTempProfile; Dispose writes each entry back as an environment
        /// variable.
        /// </summary>
        private readonly Dictionary<string, string> m_env = new Dictionary<string, string>();
        private readonly IMap m_map;
        private readonly MxApplicationClass m_app = new MxApplicationClass();
        /// <summary>
        /// A WinForms timer ticks on the test's thread inside any modal message loop, so it can
        /// answer dialogs that a handler opens while that handler is still running.
        /// </summary>
        private readonly Timer m_closer = new Timer { Interval = 50 };
        /// <summary>
        /// Set only when a MessageBoxLog appears, so Finish returns null if none was shown.
        /// </summary>
        private string[] m_unmatched;

        /// <summary>Profile folders in the temp folder; a map with three areas (North four times the others) and a dozen points
        /// (three outside every area, one blank and one empty class, ARSON and FRAUD in no class).
        /// Every modal dialog is answered OK; the values a MessageBoxLog lists are kept.</summary>
        public CrimeCountsTests()
        {
            TestSetup.Init();
            m_closer.Tick += (s, e) =>
            {
                // The snapshot from ToList matters because setting DialogResult closes the form,
                // which changes Application.OpenForms during the loop.
                foreach (Form modal in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    if (modal is MessageBoxLog) m_unmatched = modal.Controls.OfType<TextBox>().Single().Lines;
                    modal.DialogResult = DialogResult.OK;
                }
            };
            m_closer.Start();
            TestSetup.UseTempProfile(m_dir, m_env);
            // Creates an out.gdb folder first so the saved default directory already exists.
            new CAApplicationSettings { DefaultDirectory = Directory.CreateDirectory(Path.Combine(m_dir, "out.gdb")).FullName }.SaveAppSettings();
            m_map = ((IMxDocument)m_app.Document).FocusMap;
            // Ring i spans x from i*100 to i*100+100 and is closed by repeating its first corner.
            // North (i=0) is 400 high, giving 40000 square units; South and East are 100 high,
            // giving 10000 each.
            AddLayer("areas", "NAME", new[] { "North", "South", "East" }.Select((n, i) => Tuple.Create((Geometry)new Polygon(new LinearRing(new[] { new Coordinate(i * 100, 0), new Coordinate(i * 100, i == 0 ? 400 : 100), new Coordinate(i * 100 + 100, i == 0 ? 400 : 100), new Coordinate(i * 100 + 100, 0), new Coordinate(i * 100, 0) })), n)));
            // Each entry is "OFFENCE,x,y". An empty offence becomes null, while " " stays a single
            // space. Points (-50,-50), (500,500) and (150,150) fall outside all three areas.
            AddLayer("crimes", "OFFENCE", new[] { "BURGLARY,10,10", "THEFT,20,20", "BURGLARY,30,30", " ,40,40", "ARSON,50,50", "THEFT,150,50", ",160,50", "ROBBERY,170,50", "BURGLARY,250,50", "FRAUD,500,500", "THEFT,-50,-50", "ARSON,150,150" }
                .Select(s => s.Split(',')).Select(p => Tuple.Create((Geometry)new Point(double.Parse(p[1]), double.Parse(p[2])), p[0] == "" ? null : p[0])));
        }

        public void Dispose()
        {
            m_closer.Dispose();
            foreach (KeyValuePair<string, string> v in m_env) Environment.SetEnvironmentVariable(v.Key, v.Value);
            try { Directory.Delete(m_dir, true); } catch (IOException) { }
        }

        /// <summary>
        /// The shapefile gets one text field named after the field argument. The workspace opens
        /// the whole temp folder and finds the class by its name without ".shp". The tests treat
        /// map layer 0 as the last layer added.
        /// </summary>
        private void AddLayer(string name, string field, IEnumerable<Tuple<Geometry, string>> rows)
        {
            Shapefile.WriteAllFeatures(rows.Select(r => new Feature(r.Item1, new AttributesTable { { field, r.Item2 } })), Path.Combine(m_dir, name + ".shp"));
            IFeatureWorkspace ws = (IFeatureWorkspace)new ShapefileWorkspaceFactoryClass().OpenFromFile(m_dir, 0);
            m_map.AddLayer(new FeatureLayerClass { FeatureClass = ws.OpenFeatureClass(name), Name = name });
        }

        private static T Get<T>(object form, string name)
        {
            // Reads a private instance field. A misspelt name makes GetField return null, so the
            // cast line fails with NullReferenceException.
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        private static void Call(object form, string handler)
        {
            // Runs a private handler synchronously with a null sender. Dialogs it opens are closed
            // by the timer.
            form.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
        }

        /// <summary>Runs the counts form to its output page with the given method; the selection box
        /// is ticked (it stays disabled while the layer has no selection).</summary>
        private frmCACrimeCounts CountsForm(string method, string template = null)
        {
            frmCACrimeCounts form = new frmCACrimeCounts(m_app, new CrimeCountsDefaults());
            Get<RadioButton>(form, method).Checked = true;
            Get<CheckBox>(form, "chkSelection").Checked = true;
            Get<ComboBox>(form, "cboClassTemplate").Text = template;
            // The first OK leaves the options page. The second OK, after NAME is ticked as a carry
            // field, reaches the output page. If NAME is missing, IndexOf gives -1 and
            // SetItemChecked throws.
            Call(form, "btnOK_Click");
            CheckedListBox carry = Get<CheckedListBox>(form, "clbCarryFields");
            carry.SetItemChecked(carry.Items.IndexOf("NAME"), true);
            Call(form, "btnOK_Click");
            return form;
        }

        /// <summary>Finishes the form with a feature class output and the unmatched values shown;
        /// gives the output layer's rows (field alias=value, leaving out the fields the geodatabase keeps) and the values MessageBoxLog listed.</summary>
        private Tuple<string[], string[]> Finish(frmCACrimeCounts form, string normalise = "<None>")
        {
            Call(form, "btnOK_Click");
            Get<ComboBox>(form, "cboNormalise").Text = normalise;
            Get<RadioButton>(form, "radFC").Checked = true;
            Get<CheckBox>(form, "chkShowUnmatched").Checked = true;
            Call(form, "btnOK_Click");
            IFeatureLayer output = (IFeatureLayer)m_map.get_Layer(0);
            Assert.Equal("Crime Counts", output.Name);
            Assert.IsAssignableFrom<IClassBreaksRenderer>(((IGeoFeatureLayer)output).Renderer);
            IFields fields = output.FeatureClass.Fields;
            List<string> rows = new List<string>();
            IFeatureCursor cursor = output.FeatureClass.Search(null, false);
            // Skips the geometry field and the non-editable fields, such as the object ID and the
            // area and length fields, so each row shows only the carried and counted values.
            for (IFeature f = cursor.NextFeature(); f != null; f = cursor.NextFeature())
                rows.Add(string.Join(" ", Enumerable.Range(0, fields.FieldCount).Where(i => fields.get_Field(i).Type != esriFieldType.esriFieldTypeGeometry && fields.get_Field(i).Editable)
                    .Select(i => fields.get_Field(i).AliasName + "=" + f.get_Value(i))));
            return Tuple.Create(rows.ToArray(), m_unmatched);
        }

        [Fact]
        public void SchemeSavedByConfigurationCountsEachAreaByClass()
        {
            frmCACrimeCountsConfiguration config = new frmCACrimeCountsConfiguration(m_app);
            Call(config, "btnOK_Click");
            TreeList values = Get<TreeList>(config, "treeListSelect");
            values.AppendNode(new object[] { true, "Burglary", "BURGLARY" }, -1);
            // A newline splits a class's values, so THEFT and ROBBERY both count as Theft.
            values.AppendNode(new object[] { true, "Theft", "THEFT\nROBBERY" }, -1);
            Call(config, "btnOK_Click");
            Call(config, "btnOK_Click");
            Get<TextBox>(config, "txtName").Text = "Mine";
            Call(config, "btnOK_Click");
            config.Dispose();

            frmCACrimeCounts form = CountsForm("radClassified", "Mine");
            Assert.Equal(new[] { "Mine" }, Get<ComboBox>(form, "cboClassTemplate").Items.Cast<string>());
            Tuple<string[], string[]> result = Finish(form);
            // North holds BURGLARY ×2, THEFT, " " (No_Class) and ARSON (Unmatched), which totals
            // 5. South holds THEFT, null (No_Class) and ROBBERY (Theft), which totals 3. East
            // holds one BURGLARY.
            Assert.Equal(new[] {
                "NAME=North Burglary=2 Theft=1 No_Class=1 Unmatched=1 Total=5",
                "NAME=South Burglary=0 Theft=2 No_Class=1 Unmatched=0 Total=3",
                "NAME=East Burglary=1 Theft=0 No_Class=0 Unmatched=0 Total=1" }, result.Item1);
            // FRAUD lies in no area yet is still listed, so the list is not limited to points
            // inside areas.
            Assert.Equal(new[] { "ARSON", "FRAUD" }, result.Item2);
        }

        private static void SelectOnly(TreeList tree, params TreeListNode[] nodes)
        {
            tree.ClearSelection();
            foreach (DataGridViewRow row in tree.Rows)
                row.Selected = nodes.Contains(row.Tag);
        }

        /// <summary>Two groups made on the configuration's class page; the first renamed and ungrouped gives back its own classes.</summary>
        [Fact]
        public void RenamedGroupUngroupsIntoItsOwnClasses()
        {
            frmCACrimeCountsConfiguration config = new frmCACrimeCountsConfiguration(m_app);
            Call(config, "btnOK_Click");
            TreeList values = Get<TreeList>(config, "treeListSelect");
            TreeListNode[] n = new[] { "BURGLARY", "THEFT", "ARSON", "FRAUD" }.Select(v => values.AppendNode(new object[] { true, v, v }, -1)).ToArray();
            SelectOnly(values, n[0], n[1]);
            Call(config, "mnuGroup_Click");
            SelectOnly(values, n[2], n[3]);
            Call(config, "mnuGroup_Click");
            TreeListNode first = values.Nodes[0];
            first.SetValue(1, "Property");
            SelectOnly(values, first);
            Call(config, "mnuUnGroup_Click");
            // The renamed group gives back BURGLARY and THEFT, while the second group keeps its
            // joined name.
            Assert.Equal(new[] { "BURGLARY", "THEFT", "ARSON & FRAUD" }, values.Nodes.Select(x => (string)x.GetValue(1)));
            config.Dispose();
        }

        /// <summary>Normalised by Shape_Area into the file geodatabase: the top break is South's 3 crimes ÷ 10000, not North's 5.</summary>
        [Fact]
        public void NormalisingByShapeAreaBreaksOnCountsPerArea()
        {
            Finish(CountsForm("radDynamic"), "<Shape_Area>");
            IClassBreaksRenderer renderer = (IClassBreaksRenderer)((IGeoFeatureLayer)m_map.get_Layer(0)).Renderer;
            // The ratios are North 5/40000 = 0.000125, South 3/10000 = 0.0003 and East 1/10000 =
            // 0.0001. The highest break is South's, checked to 10 decimals.
            Assert.Equal(3.0 / 10000, renderer.get_Break(renderer.BreakCount - 1), 10);
        }

        [Fact]
        public void DynamicClassesComeFromTheWholeLayerWhenTheSelectionBoxIsDisabled()
        {
            frmCACrimeCounts form = CountsForm("radDynamic");
            // With no selection, every point's value is listed. One <Null> entry stands for the
            // empty offence, and the single-space value has no entry of its own.
            Assert.Equal(new[] { "<Null>", "ARSON", "BURGLARY", "FRAUD", "ROBBERY", "THEFT" }, Get<TreeList>(form, "treeListSelect").Nodes.Cast<TreeListNode>().Select(n => n.GetValue(1).ToString()));
        }

        /// <summary>Saves a custom scheme "Theft" with one class of THEFT and ROBBERY.</summary>
        private static void AddTheftScheme()
        {
            CACrimeCountsClasses schemes = new CACrimeCountsClasses();
            schemes.LoadAppSettings();
            // Adds to the schemes already loaded from the temp profile, marked with the custom
            // version string.
            schemes.AppendNewClassification(new Classification { name = "Theft", version = CACrimeCountsClasses.c_customString, elements = new[] { new ClassificationElement { alias = "Theft", possibleValues = new ArrayList { "THEFT", "ROBBERY" } } } });
        }

        [Fact]
        public void SelectedPointsOnlyAreCountedAndListed()
        {
            ((IFeatureSelection)m_map.get_Layer(0)).SelectFeatures(new QueryFilterClass { WhereClause = "OFFENCE <> 'FRAUD' AND OFFENCE <> 'ROBBERY'" }, esriSelectionResultEnum.esriSelectionResultNew, false);
            AddTheftScheme();
            Tuple<string[], string[]> result = Finish(CountsForm("radClassified", "Theft"));
            // The <> filter also leaves out the null offence, since a comparison with NULL is
            // never true in SQL. North keeps THEFT, " ", BURGLARY ×2 and ARSON. South keeps only
            // THEFT. East keeps BURGLARY.
            Assert.Equal(new[] { "NAME=North Theft=1 No_Class=1 Unmatched=3 Total=5", "NAME=South Theft=1 No_Class=0 Unmatched=0 Total=1", "NAME=East Theft=0 No_Class=0 Unmatched=1 Total=1" }, result.Item1);
            // FRAUD is not selected, so only ARSON and BURGLARY remain unmatched.
            Assert.Equal(new[] { "ARSON", "BURGLARY" }, result.Item2);
        }

        /// <summary>A definition query with an OR (burglary or arson) limits each class count, not only the total.</summary>
        [Fact]
        public void DefinitionQueryWithAnOrLimitsEachClassCount()
        {
            ((ITableDefinition)m_map.get_Layer(0)).DefinitionExpression = "OFFENCE = 'BURGLARY' OR OFFENCE = 'ARSON'";
            AddTheftScheme();
            // Only BURGLARY and ARSON rows pass the query: North has 2 BURGLARY and 1 ARSON, South
            // has none, and East has 1 BURGLARY. None of them belongs to the Theft class.
            Assert.Equal(new[] { "NAME=North Theft=0 No_Class=0 Unmatched=3 Total=3", "NAME=South Theft=0 No_Class=0 Unmatched=0 Total=0", "NAME=East Theft=0 No_Class=0 Unmatched=1 Total=1" },
                Finish(CountsForm("radClassified", "Theft")).Item1);
        }
    }
}
