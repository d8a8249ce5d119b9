// Stand-in for ArcObjects esriArcMapUI (ESRI.ArcGIS.ArcMapUI): the running ArcMap application
// (MxApplicationClass: document, status bar, data windows, extensions; AppRef attaches to it), the map
// document (focus map, active view, contents views, selected item, style gallery) and table windows
// (hold what is set; shown windows are listed so that they can be found again).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.GeoDatabaseUI;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.ArcMapUI
{
    public enum esriTableSelectionActions
    {
        esriTableSelectionNew = 0,
        esriTableSelectionAdd = 1,
        esriTableSelectionSubtract = 2,
        esriTableSelectionAnd = 3,
        esriNoAction = 4
    }

    public partial interface IContentsView
    {
        string Name { get; }
        bool Visible { get; set; }
    }

    public partial class ContentsViewClass : StandInObject, IContentsView
    {
        public string Name { get; set; }
        public bool Visible { get; set; }
    }

    public partial interface IMxDocument
    {
        IMap FocusMap { get; set; }
        IActiveView ActiveView { get; set; }
        object SelectedItem { get; set; }
        ILayer SelectedLayer { get; }
        int ContentsViewCount { get; }
        IContentsView get_ContentsView(int Index);
        IContentsView CurrentContentsView { get; set; }
        void UpdateContents();
        IStyleGallery StyleGallery { get; }
        IPageLayout PageLayout { get; }
    }

    public partial interface IMxApplication { }

    public partial interface IApplicationWindows
    {
        ISet DataWindows { get; }
    }

    public partial interface IDataWindow
    {
        int hWnd { get; }
        object Application { get; set; }
        void Show(bool bShow);
        bool IsVisible();
        void Refresh();
    }

    public partial interface ITableWindow
    {
        ITable Table { get; set; }
        ILayer Layer { get; set; }
        IStandaloneTable StandaloneTable { get; set; }
        object Application { get; set; }
        bool ShowSelected { get; set; }
        bool ShowAliasNamesInColumnHeadings { get; set; }
        esriTableSelectionActions TableSelectionAction { get; set; }
        ITableControl TableControl { get; }
        void Show(bool bShow);
        bool IsVisible();
        void Refresh();
        ITableWindow FindViaLayer(ILayer Layer);
        ITableWindow FindViaStandaloneTable(IStandaloneTable Table);
        ITableWindow FindViaTable(ITable Table, bool bIsSelected);
    }

    public partial interface ITableWindow2 : ITableWindow { }

    /// <summary>A table window: holds what it shows; shown windows are listed in the application's data windows.</summary>
    public partial class TableWindowClass : StandInObject, ITableWindow2, IDataWindow
    {
        private static readonly List<TableWindowClass> s_open = new List<TableWindowClass>();
        private static int s_handles = 0x1000;
        /// <summary>
        /// Handles are counted up from a fixed start and no window is created for them; in ArcMap,
        /// hWnd is the handle of the table window's own window.
        /// </summary>
        private readonly int m_hwnd = ++s_handles;
        private readonly TableControlClass m_control = new TableControlClass();
        private bool m_visible;

        public ITable Table { get; set; }
        public ILayer Layer { get; set; }
        public IStandaloneTable StandaloneTable { get; set; }
        public object Application { get; set; }
        public bool ShowSelected { get; set; }
        public bool ShowAliasNamesInColumnHeadings { get; set; }
        public esriTableSelectionActions TableSelectionAction { get; set; }
        public ITableControl TableControl { get { return m_control; } }
        public int hWnd { get { return m_hwnd; } }
        public bool IsVisible() { return m_visible; }
        /// <summary>
        /// Does nothing here, whereas the ArcObjects table window redraws its rows.
        /// </summary>
        public void Refresh() { }

        public void Show(bool bShow)
        {
            // Showing only sets the flag and lists the window, and nothing appears on screen;
            // ArcMap opens or closes a real table window.
            m_visible = bShow;
            MxApplicationClass app = Application as MxApplicationClass ?? MxApplicationClass.Running;
            lock (s_open)
            {
                if (bShow && !s_open.Contains(this)) s_open.Add(this);
                if (!bShow) s_open.Remove(this);
            }
            if (app != null)
            {
                if (bShow) app.DataWindows.Add(this); else app.DataWindows.Remove(this);
            }
        }

        public ITableWindow FindViaLayer(ILayer Layer) { lock (s_open) return s_open.FirstOrDefault(w => w.Layer != null && ReferenceEquals(w.Layer, Layer)); }
        public ITableWindow FindViaStandaloneTable(IStandaloneTable Table) { lock (s_open) return s_open.FirstOrDefault(w => w.StandaloneTable != null && ReferenceEquals(w.StandaloneTable, Table)); }
        public ITableWindow FindViaTable(ITable Table, bool bIsSelected) { lock (s_open) return s_open.FirstOrDefault(w => ReferenceEquals(w.Table, Table) && w.ShowSelected == bIsSelected); }
    }

    [ComImport, Guid("6F2B8D4A-3C1E-4A97-B6D5-9E2C7F1A4B38"), CoClass(typeof(MxDocumentClass))]
    public partial interface MxDocument : IMxDocument { }

    /// <summary>The map document: one map (the focus map), the data view as active view, two contents views.</summary>
    public partial class MxDocumentClass : StandInObject, MxDocument, IDocument
    {
        private readonly List<IContentsView> m_views = new List<IContentsView> { new ContentsViewClass { Name = "Display", Visible = true }, new ContentsViewClass { Name = "Source" } };
        private IMap m_focusMap = new MapClass();
        private IActiveView m_activeView;
        private IContentsView m_current;
        private readonly StyleGalleryClass m_gallery = new StyleGalleryClass();
        private readonly PageLayoutClass m_pageLayout = new PageLayoutClass();
        internal IApplication m_parent;

        public MxDocumentClass()
        {
            m_activeView = (IActiveView)m_focusMap;
            m_current = m_views[0];
            m_pageLayout.AddMapFrame(m_focusMap);
        }

        public string Title { get; set; } = "Untitled";
        public IApplication Parent { get { return m_parent; } }

        public IMap FocusMap
        {
            get { return m_focusMap; }
            set { bool dataView = ReferenceEquals(m_activeView, m_focusMap); m_focusMap = value; if (dataView) m_activeView = (IActiveView)value; }
        }

        public IActiveView ActiveView { get { return m_activeView; } set { m_activeView = value; } }
        public object SelectedItem { get; set; }
        public ILayer SelectedLayer { get { return SelectedItem as ILayer; } }
        public int ContentsViewCount { get { return m_views.Count; } }
        public IContentsView get_ContentsView(int Index) { return m_views[Index]; }

        public IContentsView CurrentContentsView
        {
            get { return m_current; }
            set { foreach (ContentsViewClass v in m_views.OfType<ContentsViewClass>()) v.Visible = ReferenceEquals(v, value); m_current = value; }
        }

        public int UpdateCount { get; private set; }
        /// <summary>
        /// Only counts calls in UpdateCount, whereas ArcMap redraws its table of contents.
        /// </summary>
        public void UpdateContents() { UpdateCount++; }
        public IStyleGallery StyleGallery { get { return m_gallery; } }
        public IPageLayout PageLayout { get { return m_pageLayout; } }
    }

    /// <summary>State shared by the application object and every AppRef made while it runs.</summary>
    internal sealed class MxApplicationState
    {
        public MxDocumentClass Document;
        public StatusBarClass StatusBar = new StatusBarClass();
        public SetClass DataWindows = new SetClass();
        public List<IExtension> Extensions = new List<IExtension>();
        /// <summary>
        /// A fixed handle until SetMainWindow replaces it; in ArcMap this is the handle of its main
        /// window.
        /// </summary>
        public int hWnd = 0x100;
        public string Caption = "Untitled - ArcMap";
        public bool Visible = true;
    }

    /// <summary>The running ArcMap application; creating one makes it the running application.</summary>
    public partial class MxApplicationClass : StandInObject, IApplication, IMxApplication, IApplicationWindows, IExtensionManager
    {
        public static MxApplicationClass Running { get; private set; }
        internal readonly MxApplicationState m_state;

        public MxApplicationClass()
        {
            m_state = new MxApplicationState();
            m_state.Document = new MxDocumentClass { m_parent = this };
            Running = this;
        }

        /// <summary>An object that answers as an existing application (used by AppRef).</summary>
        protected MxApplicationClass(MxApplicationClass running)
        {
            if (running == null)
            {
                throw new COMException("ArcMap is not running.", unchecked((int)0x800401E3));
            }
            m_state = running.m_state;
        }

        public IDocument Document { get { return m_state.Document; } }
        public IStatusBar StatusBar { get { return m_state.StatusBar; } }
        public int hWnd { get { return m_state.hWnd; } }
        public string Name { get { return "ArcMap"; } }
        public string Caption { get { return m_state.Caption; } set { m_state.Caption = value; } }
        /// <summary>
        /// Setting Visible only stores the flag; ArcMap shows or hides its main window.
        /// </summary>
        public bool Visible { get { return m_state.Visible; } set { m_state.Visible = value; } }
        /// <summary>
        /// Does nothing here, whereas ArcMap repaints its application window.
        /// </summary>
        public void RefreshWindow() { }
        public ISet DataWindows { get { return m_state.DataWindows; } }

        /// <summary>Registers an extension so that FindExtension can find it.</summary>
        public void AddExtension(IExtension extension) { m_state.Extensions.Add(extension); }
        public int ExtensionCount { get { return m_state.Extensions.Count; } }
        public IExtension get_Extension(int index) { return m_state.Extensions[index]; }

        /// <summary>By name, or by the GUID in a UID (the extension class's Guid attribute).</summary>
        public IExtension FindExtension(object nameOrID)
        {
            UID uid = nameOrID as UID;
            if (uid != null)
            {
                Guid g;
                if (Guid.TryParse(Convert.ToString(uid.Value), out g)) return m_state.Extensions.FirstOrDefault(e => e.GetType().GUID == g);
                nameOrID = uid.Value;
            }
            string name = Convert.ToString(nameOrID);
            return m_state.Extensions.FirstOrDefault(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
