// Stand-in for the ArcMap application side an extension plugs into (ESRI.ArcGIS.ArcMapUI): the document's
// command bars, its events on the MxDocument coclass interface, and the application's extension lookup
// by CLSID, current tool, dockable-window manager and display (the active view's screen display).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.SystemUI;

namespace ESRI.ArcGIS.ArcMapUI
{
    public partial interface MxDocument : IDocumentEvents_Event { }

    public partial class MxDocumentClass
    {
        private CommandBarsClass m_commandBars;

        public ICommandBars CommandBars { get { lock (m_views) return m_commandBars ?? (m_commandBars = new CommandBarsClass(m_parent)); } }
    }

    public partial interface IAppDisplay : IScreenDisplay { }

    public partial interface IMxApplication
    {
        IAppDisplay Display { get; }
    }

    /// <summary>The application's display: the screen display of the active view.</summary>
    public partial class AppDisplayClass : StandInObject, IAppDisplay
    {
        private readonly IMxDocument m_doc;
        internal AppDisplayClass(IMxDocument doc) { m_doc = doc; }
        private IScreenDisplay D { get { return m_doc.ActiveView.ScreenDisplay; } }
        public IDisplayTransformation DisplayTransformation { get { return D.DisplayTransformation; } set { D.DisplayTransformation = value; } }
        public int hDC { get { return D.hDC; } }
        public int hWnd { get { return D.hWnd; } set { D.hWnd = value; } }
        public void StartDrawing(int hDC, short cacheID) { D.StartDrawing(hDC, cacheID); }
        public void FinishDrawing() { D.FinishDrawing(); }
        public void SetSymbol(ISymbol sym) { D.SetSymbol(sym); }
        public void DrawPoint(Geometry.IGeometry Point) { D.DrawPoint(Point); }
        public void DrawPolyline(Geometry.IGeometry polyline) { D.DrawPolyline(polyline); }
        public void DrawPolygon(Geometry.IGeometry polygon) { D.DrawPolygon(polygon); }
        public void DrawText(Geometry.IGeometry Geometry, string Text) { D.DrawText(Geometry, Text); }
        public void Invalidate(Geometry.IEnvelope rect, bool erase, short cacheID) { D.Invalidate(rect, erase, cacheID); }
        public void UpdateWindow() { D.UpdateWindow(); }
    }

    /// <summary>What the application holds beyond MxApplicationState (shared with every AppRef).</summary>
    internal sealed class MxHostState
    {
        public ICommandItem CurrentTool;
        public readonly Dictionary<Guid, DockableWindowClass> DockableWindows = new Dictionary<Guid, DockableWindowClass>();
    }

    public partial class MxApplicationClass : IDockableWindowManager
    {
        private static readonly ConditionalWeakTable<MxApplicationState, MxHostState> s_host = new ConditionalWeakTable<MxApplicationState, MxHostState>();
        private MxHostState Host { get { return s_host.GetValue(m_state, s => new MxHostState()); } }

        /// <summary>The handle of the host's main window (IApplication.hWnd).</summary>
        public void SetMainWindow(int hWnd) { m_state.hWnd = hWnd; }

        public IAppDisplay Display { get { return new AppDisplayClass(m_state.Document); } }

        /// <summary>A loaded extension by its class GUID or ProgID; an extension class that is loaded but
        /// not yet started (ArcMap's own extensions) is created, started and kept.</summary>
        public IExtension FindExtensionByCLSID(UID extensionCLSID)
        {
            Type t = ComClasses.Find(Convert.ToString(extensionCLSID.Value));
            if (t == null || !typeof(IExtension).IsAssignableFrom(t)) return null;
            lock (m_state.Extensions)
            {
                IExtension e = m_state.Extensions.FirstOrDefault(x => x.GetType() == t);
                if (e != null) return e;
                e = (IExtension)Activator.CreateInstance(t);
                object init = this;
                e.Startup(ref init);
                m_state.Extensions.Add(e);
                return e;
            }
        }

        public IExtension FindExtensionByName(string extensionName) { return FindExtension(extensionName); }

        /// <summary>Raised when the current tool changes.</summary>
        public event EventHandler CurrentToolChanged;

        /// <summary>Setting deactivates the current tool first; a tool that refuses stays current.</summary>
        public ICommandItem CurrentTool
        {
            get { return Host.CurrentTool; }
            set
            {
                CommandItemClass old = Host.CurrentTool as CommandItemClass;
                if (ReferenceEquals(old, value)) return;
                ITool oldTool = old == null ? null : old.Command as ITool;
                if (oldTool != null && !oldTool.Deactivate()) return;
                Host.CurrentTool = value;
                CurrentToolChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>The dockable window of a registered IDockableWindowDef class, created (OnCreate with
        /// the application) on first request; null when no such class is loaded.</summary>
        public IDockableWindow GetDockableWindow(UID dockWindowCLSID)
        {
            Type t = ComClasses.Find(Convert.ToString(dockWindowCLSID.Value));
            if (t == null || !typeof(IDockableWindowDef).IsAssignableFrom(t)) return null;
            DockableWindowClass w;
            lock (Host.DockableWindows)
            {
                if (Host.DockableWindows.TryGetValue(t.GUID, out w)) return w;
                IDockableWindowDef def = (IDockableWindowDef)Activator.CreateInstance(t);
                w = new DockableWindowClass(def, new UIDClass { Value = t.GUID.ToString("B") });
                Host.DockableWindows[t.GUID] = w;
            }
            w.Definition.OnCreate(this);
            return w;
        }

        /// <summary>The dockable windows created so far.</summary>
        public IList<DockableWindowClass> DockableWindows { get { lock (Host.DockableWindows) return Host.DockableWindows.Values.ToList(); } }
    }
}
