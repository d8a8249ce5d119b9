/*
 * Builds a six-point incident shapefile in a new temporary folder, opens it in an ArcMap
 * application with the extension started, and drives the selection forms and dockable windows by
 * setting their private controls through reflection. Each test reads its result back from the
 * layer's selection set as sorted FIDs. The constructor's order matters: TestSetup's static setup
 * runs first, then the profile variables are redirected, and only then is the application set up.
 * xUnit builds a new instance for each test, so every test gets its own folder and application,
 * and Dispose puts the environment variables back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using Xunit;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Core.UI;
using ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration;
using ZALLETIA.CrimeAnalyst.Desktop.UI;
using ZALLETIA.CrimeAnalyst.Desktop.UI.QueryManager;

namespace ZALLETIA.Tests
{
    /// <summary>Select by date, comparative search, saved queries and the temporal slider, through their
    /// forms and windows in the example's application, on a dated incident layer (FID: offence, date, time):
    /// 0 BURGLARY Mon 4 Mar 10:00, 1 THEFT Mon 4 Mar 22:30, 2 BURGLARY Tue 5 Mar 11:00, 3 THEFT Mon 11 Mar 09:15,
    /// 4 BURGLARY Wed 20 Mar 10:30, 5 ASSAULT Mon 11 Mar 14:00 (2024).</summary>
    public class SelectionJobsTests : IDisposable
    {
        /// <summary>
        /// A GUID in "N" format is 32 hex digits with no hyphens, so each instance gets its own
        /// folder name.
        /// </summary>
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "sel" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Keeps the values the profile variables had before UseTempProfile replaced them; a null
        /// value here means the variable was unset.
        /// </summary>
        private readonly Dictionary<string, string> m_env = new Dictionary<string, string>();
        private readonly DialogCloser m_closer;
        private readonly MxApplicationClass m_app;
        private readonly CAExtension m_extension;
        private readonly IFeatureLayer m_layer;

        public SelectionJobsTests()
        {
            // Init does nothing itself, but calling it runs TestSetup's static constructor, which
            // registers the install folder and waits for the resources to load before anything
            // below uses CAResourceManager.
            TestSetup.Init();
            TestSetup.UseTempProfile(m_dir, m_env);
            string shp = Path.Combine(m_dir, "incidents.shp");
            // Each row holds the offence, the day of March 2024 and the time as text. Row i
            // becomes the feature with FID i.
            object[,] rows = { { "BURGLARY", 4, "10:00" }, { "THEFT", 4, "22:30" }, { "BURGLARY", 5, "11:00" }, { "THEFT", 11, "09:15" }, { "BURGLARY", 20, "10:30" }, { "ASSAULT", 11, "14:00" } };
            // The points at (i, i) only give each feature a geometry. FROM_DATE is stored as a
            // date, while FROM_TIME stays a string.
            Shapefile.WriteAllFeatures(Enumerable.Range(0, 6).Select(i => new Feature(new Point(i, i), new AttributesTable { { "OFFENCE", rows[i, 0] }, { "FROM_DATE", new DateTime(2024, 3, (int)rows[i, 1]) }, { "FROM_TIME", rows[i, 2] } })), shp);
            m_closer = new DialogCloser();
            m_app = ArcMapHost.Host.Setup(shp);
            m_extension = ArcMapHost.Host.Start(m_app);
            // The tests take the focus map's first layer to be the shapefile that Setup loaded.
            m_layer = (IFeatureLayer)((IMxDocument)m_app.Document).FocusMap.get_Layer(0);
        }

        public void Dispose()
        {
            m_closer.Dispose();
            // Writing back a null value deletes a variable that did not exist before the test.
            foreach (KeyValuePair<string, string> v in m_env) Environment.SetEnvironmentVariable(v.Key, v.Value);
            // Only IOException is ignored, for example when files are still held open, so a folder
            // that can't be deleted stays in the temp directory.
            try { Directory.Delete(m_dir, true); } catch (IOException) { }
        }

        private static T Get<T>(object o, string field)
        {
            // Reads a private instance field by name. A misspelt name makes GetField return null,
            // so GetValue throws; a wrong T throws InvalidCastException.
            return (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        private int[] Selected()
        {
            List<int> ids = new List<int>();
            IEnumIDs e = ((IFeatureSelection)m_layer).SelectionSet.IDs;
            // IEnumIDs.Next returns -1 after the last ID.
            for (int id = e.Next(); id != -1; id = e.Next()) ids.Add(id);
            // Sorting makes the assertions independent of the order the selection set yields IDs.
            ids.Sort();
            return ids.ToArray();
        }

        /// <summary>1 to 15 March, Mondays, 09:00 to 12:00, on separate date and time fields: FIDs 0 and 3. With
        /// all four field boxes in use, an empty to-time box disables Apply.</summary>
        [Fact]
        public void SelectByDateRangeWeekdayAndTimeWindow()
        {
            frmCASelectDate f = new frmCASelectDate(m_app);
            f.Show();
            Get<ComboBox>(f, "cboLayer").Text = "incidents";
            Get<RadioButton>(f, "radStartEnd").Checked = true;
            Get<RadioButton>(f, "radSingleEvent").Checked = true;
            Get<ComboBox>(f, "cboFromDateFld").Text = "FROM_DATE";
            Get<ComboBox>(f, "cboFromTimeFld").Text = "FROM_TIME";
            Get<CheckBox>(f, "chkByDate").Checked = true;
            Get<CheckBox>(f, "chkRangeDate").Checked = true;
            Get<DateTimePicker>(f, "dtpStartDate").Value = new DateTime(2024, 3, 1);
            Get<DateTimePicker>(f, "dtpFinishDate").Value = new DateTime(2024, 3, 15);
            Get<CheckBox>(f, "chkByTime").Checked = true;
            Get<StartAndEndTimeEntry>(f, "timeEntryTimeOfDay").StartTimeText = "09:00";
            Get<StartAndEndTimeEntry>(f, "timeEntryTimeOfDay").FinishTimeText = "12:00";
            Get<CheckBox>(f, "chkByWeek").Checked = true;
            // The day is passed as its localized resource string, so the match holds in whatever
            // language the resources load.
            Get<SelectByDayOfTheWeek>(f, "selectByDayOfTheWeek").SetCheckedDays(new ArrayList { CAResourceManager.Instance.GetResource("CrimeAnalyst2", "Monday") });
            Get<Button>(f, "btnApply").PerformClick();
            // 1 to 15 March drops FID 4 (20 Mar). Monday drops FID 2 (Tue 5 Mar). 09:00 to 12:00
            // drops 1 (22:30) and 5 (14:00), which leaves 0 and 3.
            Assert.Equal(new[] { 0, 3 }, Selected());

            Get<RadioButton>(f, "radSepDateTime").Checked = true;
            // SelectedIndex -1 clears the to-time field box.
            Get<ComboBox>(f, "cboToTimeFld").SelectedIndex = -1;
            Assert.False(Get<Button>(f, "btnApply").Enabled);
            f.Dispose();
        }

        /// <summary>OFFENCE = BURGLARY AND NOT FROM_TIME = 10:00 selects FIDs 2 and 4; the count shows on the
        /// status bar once the map has drawn.</summary>
        [Fact]
        public void ComparativeSearchWithAndNot()
        {
            frmCAComparative f = new frmCAComparative(m_app);
            f.Show();
            Get<ComboBox>(f, "cboLayer").Text = "incidents";
            // Search rows are taken in the panel's control order, and the code needs at least two
            // of them.
            SearchCriteria[] rows = Get<Panel>(f, "pnlSearchCritera").Controls.OfType<SearchCriteria>().ToArray();
            rows[0].Field = "OFFENCE";
            rows[0].SearchValue = "BURGLARY";
            rows[1].Field = "FROM_TIME";
            rows[1].SearchValue = "10:00";
            // Operator index 2 is the NOT combination. BURGLARY matches 0, 2 and 4; removing
            // FROM_TIME = 10:00 (FID 0) leaves 2 and 4.
            Get<ComboBox>(rows[1], "cboOperator").SelectedIndex = 2;
            Get<Button>(f, "btnApply").PerformClick();
            Assert.Equal(new[] { 2, 4 }, Selected());
            ((MapClass)((IMxDocument)m_app.Document).FocusMap).RaiseAfterDraw(null, esriViewDrawPhase.esriViewForeground);
            Assert.Equal("2 " + CAResourceManager.Instance.GetResource("Comparative", "FeaturesSelected"), m_app.StatusBar.get_Message(0));
            f.Dispose();
        }

        /// <summary>A UTF-16 query saved in the user folder appears in the query window's tree (its folder
        /// watcher); run with "add to selection" on FID 0 selected, it gives the union with its matches (1, 3).</summary>
        [Fact]
        public void SavedQueryAddsToSelection()
        {
            ucCAQueryWindow w = (ucCAQueryWindow)m_app.GetDockableWindow(new UIDClass { Value = "{117a4fbd-47de-40c1-8b66-d3da38967299}" }).UserData;
            CAApplicationSettings settings = new CAApplicationSettings();
            settings.LoadAppSettings();
            // Reading Handle creates the window's handle before the file is written, so its tree
            // and folder watcher are live.
            _ = w.Handle;
            // Encoding.Unicode writes UTF-16 with a byte-order mark.
            File.WriteAllText(settings.UserQueryDirectory + "\\Thefts.exp", "\"OFFENCE\" = 'THEFT'\r\n", Encoding.Unicode);
            TreeView tree = Get<TreeView>(w, "tvQueries");
            // Polls up to 100 times at 20 ms each (about 2 s), pumping messages so the watcher's
            // update reaches the user folder node (Nodes[1]). If the query never appears, Single
            // below throws.
            for (int i = 0; i < 100 && tree.Nodes[1].Nodes.Count == 0; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
            tree.SelectedNode = tree.Nodes[1].Nodes.Cast<TreeNode>().Single(n => n.Text == "Thefts");
            ((IMxDocument)m_app.Document).SelectedItem = m_layer;
            ((IFeatureSelection)m_layer).SelectFeatures(new QueryFilterClass { WhereClause = "FID = 0" }, esriSelectionResultEnum.esriSelectionResultNew, false);
            // Index 1 is "add to selection". THEFT matches 1 and 3, and the union with FID 0 gives
            // 0, 1, 3.
            Get<ComboBox>(w, "cboSelMethod").SelectedIndex = 1;
            // Calls the private double-click handler directly with a null sender instead of
            // simulating a mouse click.
            w.GetType().GetMethod("tvQueries_DoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(w, new object[] { null, EventArgs.Empty });
            Assert.Equal(new[] { 0, 1, 3 }, Selected());
            // Two attribute windows open and no caption names the active one: refused, not a crash.
            TableWindowClass first = new TableWindowClass { Layer = m_layer, Application = m_app }, second = new TableWindowClass { Layer = m_layer, Application = m_app };
            first.Show(true);
            second.Show(true);
            // With two attribute windows shown, GetUserTable returns null instead of picking one.
            Assert.Null(new CAUtility().GetUserTable(m_app));
            // Hides both windows again so neither stays open.
            first.Show(false);
            second.Show(false);
        }

        /// <summary>The slider on 1 to 31 March with its thumbs moved to days 10 and 4 selects 5 to 11 March (FIDs 2, 3, 5); its
        /// settings saved through the extension load back after they were replaced.</summary>
        [Fact]
        public void SliderRangeSelectsAndSettingsPersist()
        {
            ucCATemporalSlider slider = (ucCATemporalSlider)m_app.GetDockableWindow(new UIDClass { Value = "{D486FDA5-1661-4438-921D-E5B7AB550186}" }).UserData;
            // Hosting the slider in a shown Form gives its controls handles, so changing the range
            // value can act on the map.
            Form host = new Form();
            host.Controls.Add(slider);
            host.Show();
            // Dates are given as short-date text in the current culture.
            string first = new DateTime(2024, 3, 1).ToShortDateString();
            slider.TSDefaults = new TemporalSliderDefaults { Layer = "incidents", DateFormatStamp = true, DateRecordingSingle = true, StartDateFld = "FROM_DATE", StartDateRange = first, EndDateRange = new DateTime(2024, 3, 31).ToShortDateString(), AnalysisStartDateRange = first, AnalysisEndDateRange = first };
            Get<CheckBox>(slider, "chkApplySelection").Checked = true;
            Get<RangeTrackBarControl>(slider, "rangeTracker").Value = new TrackBarRange(0, 10);
            // Only the lower thumb moves, from 0 to 4. Counting days from 1 March, 4 is 5 March
            // and 10 is 11 March, which takes in FIDs 2, 3 and 5.
            Get<RangeTrackBarControl>(slider, "rangeTracker").Value = new TrackBarRange(4, 10);
            Assert.Equal(new[] { 2, 3, 5 }, Selected());

            TemporalSliderDefaults saved = slider.TSDefaults;
            IVariantStream stream = new VariantStreamIOClass();
            ((IPersistVariant)m_extension).Save(stream);
            // Replaces the settings with different values so that the assertion shows Load brought
            // the saved ones back.
            slider.TSDefaults = new TemporalSliderDefaults { StartDateRange = first, EndDateRange = first, AnalysisStartDateRange = first, AnalysisEndDateRange = first };
            ((IPersistVariant)m_extension).Load(stream);
            Assert.Equal(saved, slider.TSDefaults);
            host.Dispose();
        }

        /// <summary>Start and end dates held as date-time stamps need no separate time field.</summary>
        [Fact]
        public void SliderSettingsWithStartAndEndStampsNeedNoTimeField()
        {
            ucCATemporalSlider slider = (ucCATemporalSlider)m_app.GetDockableWindow(new UIDClass { Value = "{D486FDA5-1661-4438-921D-E5B7AB550186}" }).UserData;
            string first = new DateTime(2024, 3, 1).ToShortDateString();
            slider.TSDefaults = new TemporalSliderDefaults { Layer = "incidents", DateFormatStamp = true, DateRecordingSingle = false, StartDateFld = "FROM_DATE", EndDateFld = "FROM_DATE", StartDateRange = first, EndDateRange = new DateTime(2024, 3, 31).ToShortDateString(), AnalysisStartDateRange = first, AnalysisEndDateRange = first };
            // ValidateSettings is private and is invoked by reflection. With DateRecordingSingle
            // false, both start and end fields are set and no time field is given.
            Assert.True((bool)typeof(ucCATemporalSlider).GetMethod("ValidateSettings", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(slider, null));
        }
    }
}
