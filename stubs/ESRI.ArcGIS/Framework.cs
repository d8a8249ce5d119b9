// Stand-in for ArcObjects esriFramework (ESRI.ArcGIS.Framework): the application and document
// interfaces, the status bar, the progress dialog (holds its state; there is no real window), the
// AppRef object (answers as the running application, see ArcMapUI.MxApplicationClass) and the style
// gallery, which holds a set of named colour ramps.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.Framework
{
    public enum esriProgressAnimationTypes
    {
        esriProgressSpiral = 0,
        esriProgressGlobe = 1,
        esriDownloadFile = 2,
        esriProgressAnimationGlobe = 1
    }

    public partial interface IApplication
    {
        IDocument Document { get; }
        IStatusBar StatusBar { get; }
        int hWnd { get; }
        string Name { get; }
        string Caption { get; set; }
        bool Visible { get; set; }
        void RefreshWindow();
    }

    public partial interface IDocument
    {
        string Title { get; set; }
        IApplication Parent { get; }
    }

    public partial interface IStatusBar
    {
        string get_Message(int pane);
        void set_Message(int pane, string message);
        IStepProgressor ProgressBar { get; }
        void ShowProgressBar(string message, int min, int max, int step, bool onePanel);
        void StepProgressBar();
        void HideProgressBar();
    }

    /// <summary>The status bar: holds its pane messages and progress bar state.</summary>
    public partial class StatusBarClass : StandInObject, IStatusBar
    {
        private readonly Dictionary<int, string> m_messages = new Dictionary<int, string>();
        private readonly ProgressDialogClass m_progress = new ProgressDialogClass();
        public string get_Message(int pane) { string m; return m_messages.TryGetValue(pane, out m) ? m : ""; }
        public void set_Message(int pane, string message) { m_messages[pane] = message ?? ""; }
        public IStepProgressor ProgressBar { get { return m_progress; } }
        public void ShowProgressBar(string message, int min, int max, int step, bool onePanel) { m_progress.Message = message; m_progress.MinRange = min; m_progress.MaxRange = max; m_progress.StepValue = step; m_progress.Position = min; m_progress.Show(); }
        public void StepProgressBar() { m_progress.Step(); }
        public void HideProgressBar() { m_progress.Hide(); }
    }

    public partial interface IProgressDialog2
    {
        bool CancelEnabled { get; set; }
        string Title { get; set; }
        string Description { get; set; }
        esriProgressAnimationTypes Animation { get; set; }
        void ShowDialog();
        void HideDialog();
    }

    public partial interface IProgressDialogFactory
    {
        IStepProgressor Create(ITrackCancel trackCancel, int hWnd);
    }

    /// <summary>A progress dialog/step progressor: holds range, position, message and visibility.</summary>
    public partial class ProgressDialogClass : StandInObject, IProgressDialog2, IStepProgressor
    {
        public bool CancelEnabled { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public esriProgressAnimationTypes Animation { get; set; }
        public bool IsShown { get; private set; }
        public string Message { get; set; }
        public int MinRange { get; set; }
        public int MaxRange { get; set; } = 100;
        public int StepValue { get; set; } = 1;
        public int Position { get; set; }
        internal ITrackCancel TrackCancel;
        public void ShowDialog() { IsShown = true; }
        public void HideDialog() { IsShown = false; }
        public void Show() { IsShown = true; }
        public void Hide() { IsShown = false; }
        public void Step() { Position = Math.Min(MaxRange, Position + StepValue); }
        public int OffsetPosition(int offsetValue) { int old = Position; Position = Math.Max(MinRange, Math.Min(MaxRange, Position + offsetValue)); return old; }
    }

    public partial class ProgressDialogFactoryClass : StandInObject, IProgressDialogFactory
    {
        /// <summary>
        /// hWnd is ignored here; in ArcObjects it is the parent window of the dialog.
        /// </summary>
        public IStepProgressor Create(ITrackCancel trackCancel, int hWnd)
        {
            ProgressDialogClass p = new ProgressDialogClass { TrackCancel = trackCancel };
            if (trackCancel != null) trackCancel.Progressor = p;
            return p;
        }
    }

    /// <summary>The AppRef object: the running application (ArcMapUI.MxApplicationClass.Running).</summary>
    [ProgId("esriFramework.AppRef")]
    public partial class AppRefClass : ArcMapUI.MxApplicationClass
    {
        public AppRefClass() : base(ArcMapUI.MxApplicationClass.Running) { }
    }

    [ComImport, Guid("0A7D3E1F-5B2C-4E98-9F6A-3C1B8D2E5F47"), CoClass(typeof(StyleGalleryClass))]
    public partial interface StyleGallery : IStyleGallery { }

    /// <summary>The style gallery: items by class name ("Color Ramps", ...), with a default set of
    /// named colour ramps in the category "Default Ramps".</summary>
    public partial class StyleGalleryClass : StandInObject, StyleGallery, IStyleGalleryStorage
    {
        private readonly List<KeyValuePair<string, IStyleGalleryItem>> m_items = new List<KeyValuePair<string, IStyleGalleryItem>>();
        private readonly List<string> m_files = new List<string>();

        public StyleGalleryClass()
        {
            AddRamp("Spectrum-Full Bright", Rgb(255, 0, 0), Rgb(255, 255, 0), Rgb(0, 255, 0), Rgb(0, 255, 255), Rgb(0, 0, 255));
            AddRamp("Slope", Rgb(56, 168, 0), Rgb(255, 255, 0), Rgb(255, 0, 0));
            AddRamp("Yellow to Red", Rgb(255, 255, 128), Rgb(255, 0, 0));
            AddRamp("Yellow to Dark Red", Rgb(255, 255, 128), Rgb(107, 0, 0));
            AddRamp("Green to Blue", Rgb(204, 255, 204), Rgb(0, 38, 115));
            AddRamp("Blue to Red", Rgb(0, 0, 255), Rgb(255, 0, 0));
            AddRamp("Cold to Hot Diverging", Rgb(69, 117, 181), Rgb(255, 255, 191), Rgb(214, 47, 39));
            AddRamp("Black to White", Rgb(0, 0, 0), Rgb(255, 255, 255));
            AddRamp("White to Black", Rgb(255, 255, 255), Rgb(0, 0, 0));
            AddRamp("Precipitation", Rgb(194, 82, 60), Rgb(255, 255, 191), Rgb(11, 44, 122));
            AddRamp("Elevation #1", Rgb(175, 240, 233), Rgb(255, 255, 179), Rgb(0, 128, 64), Rgb(128, 64, 0), Rgb(255, 255, 255));
        }

        private static IColor Rgb(int r, int g, int b) { return RgbColorClass.FromRgb(r, g, b); }

        private void AddRamp(string name, params IColor[] stops)
        {
            IColorRamp ramp;
            if (stops.Length == 2)
            {
                ramp = new AlgorithmicColorRampClass { FromColor = stops[0], ToColor = stops[1], Algorithm = esriColorRampAlgorithm.esriHSVAlgorithm };
            }
            else
            {
                MultiPartColorRampClass m = new MultiPartColorRampClass();
                for (int i = 0; i + 1 < stops.Length; i++) m.AddRamp(new AlgorithmicColorRampClass { FromColor = stops[i], ToColor = stops[i + 1], Algorithm = esriColorRampAlgorithm.esriHSVAlgorithm });
                ramp = m;
            }
            ramp.Name = name;
            ramp.Size = 2 * stops.Length;
            bool ok;
            ramp.CreateRamp(out ok);
            m_items.Add(new KeyValuePair<string, IStyleGalleryItem>("Color Ramps", new StyleGalleryItemClass { Name = name, Category = "Default Ramps", Item = ramp }));
        }

        /// <summary>Items of a class; each item is a copy, so callers may change it freely.</summary>
        public IEnumStyleGalleryItem get_Items(string ClassName, string styleSet, string Category)
        {
            // styleSet is ignored, so items come from every style, while ArcObjects limits them to
            // the named style file.
            return new EnumStyleGalleryItemClass(m_items
                .Where(p => string.Equals(p.Key, ClassName, StringComparison.OrdinalIgnoreCase) && (string.IsNullOrEmpty(Category) || p.Value.Category == Category))
                .Select(p => (IStyleGalleryItem)new StyleGalleryItemClass { Name = p.Value.Name, Category = p.Value.Category, Item = ObjectGraph.DeepCopy(p.Value.Item) }));
        }

        /// <summary>
        /// The item is kept in memory only and TargetFile is not written, whereas ArcObjects stores
        /// the item in the style file named by TargetFile.
        /// </summary>
        public void AddItem(IStyleGalleryItem item)
        {
            string cls = item.Item is IColorRamp ? "Color Ramps" : item.Item is IMarkerSymbol ? "Marker Symbols" : item.Item is ILineSymbol ? "Line Symbols" : item.Item is IFillSymbol ? "Fill Symbols" : item.Item is IColor ? "Colors" : "Other";
            m_items.Add(new KeyValuePair<string, IStyleGalleryItem>(cls, item));
        }

        public void RemoveItem(IStyleGalleryItem item) { m_items.RemoveAll(p => p.Value.Name == item.Name && p.Value.Category == item.Category); }
        public void Clear() { m_items.Clear(); }
        public string TargetFile { get; set; }
        /// <summary>
        /// This is the application's base directory, not the installed styles folder that
        /// ArcObjects gives.
        /// </summary>
        public string DefaultStylePath { get { return AppDomain.CurrentDomain.BaseDirectory; } }
        public int FileCount { get { return m_files.Count; } }
        public string get_File(int index) { return m_files[index]; }
        /// <summary>
        /// Only the path is recorded; no items are read from the file, unlike ArcObjects, which
        /// loads the style's items into the gallery.
        /// </summary>
        public void AddFile(string Path) { if (!m_files.Contains(Path)) m_files.Add(Path); }
        public void RemoveFile(string Path) { m_files.Remove(Path); }
    }
}
