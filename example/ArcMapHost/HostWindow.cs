/*
 * Shows an application object's command bars, layers, dockable windows and status text in a
 * Windows Forms window, and passes mouse input on the map panel to the current tool. Events from
 * the application, the command bars, the dockable windows and the map are queued onto the UI
 * thread through Post, which rebuilds the affected part. A half-second timer re-reads each
 * command's Enabled and Checked state through the item Tags, which link every menu and toolbar
 * entry back to its command item. The map view paints the features itself and then raises the
 * map's after-draw notification.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.SystemUI;

namespace ArcMapHost
{
    /// <summary>The ArcMap window: menu bar, toolbars, table of contents, map view, dockable windows (shown
    /// while IsVisible) and status bar. Commands are polled for Enabled and Checked as ArcMap does on idle;
    /// a missing command (no class for its CLSID) stays disabled.</summary>
    internal sealed class HostWindow : Form
    {
        private readonly MxApplicationClass m_app;
        private readonly CommandBarsClass m_bars;
        private readonly MenuStrip m_menu = new MenuStrip();
        private readonly ToolStrip m_tools = new ToolStrip { LayoutStyle = ToolStripLayoutStyle.Flow };
        private readonly ListBox m_layers = new ListBox { Dock = DockStyle.Left, Width = 160 };
        /// <summary>
        /// Typed as Panel but created as MapView, whose OnPaint draws the map.
        /// </summary>
        private readonly Panel m_view = new MapView { Dock = DockStyle.Fill, BackColor = Color.White };
        /// <summary>
        /// Its visibility and width are set by ShowDockWindows from the visible dockable windows.
        /// </summary>
        private readonly Panel m_dock = new Panel { Dock = DockStyle.Right, Width = 280 };
        private readonly ToolStripStatusLabel m_status = new ToolStripStatusLabel();
        /// <summary>
        /// A Windows Forms timer, so Tick runs on the UI thread and can touch the controls
        /// directly.
        /// </summary>
        private readonly Timer m_poll = new Timer { Interval = 500 };

        public HostWindow(MxApplicationClass app)
        {
            m_app = app;
            // Cast to the concrete class because Bars and the Changed event are used from it.
            m_bars = (CommandBarsClass)app.Document.CommandBars;
            Text = app.Caption;
            Size = new Size(1200, 760);
            StatusStrip status = new StatusStrip();
            status.Items.Add(m_status);
            // Every dockable window gets its pane here, tagged with the window, so ShowDockWindows
            // only has to toggle visibility.
            foreach (DockableWindowClass w in app.DockableWindows)
            {
                GroupBox pane = new GroupBox { Text = w.Caption, Dock = DockStyle.Top, Height = 340, Tag = w };
                Control child = w.Child;
                child.Dock = DockStyle.Fill;
                pane.Controls.Add(child);
                m_dock.Controls.Add(pane);
                // Post queues the work on the window's message loop, so it runs on the UI thread
                // after the raising code returns.
                w.Changed += (s, e) => Post(ShowDockWindows);
            }
            // Controls later in the collection dock first, so the status strip, menu and toolbar
            // take their edges before the layer list and dock panel, and the Fill view gets the
            // rest.
            Controls.AddRange(new Control[] { m_view, m_dock, m_layers, m_tools, m_menu, status });
            MainMenuStrip = m_menu;
            m_bars.Changed += (s, e) => Post(BuildBars);
            app.CurrentToolChanged += (s, e) => Post(Poll);
            IActiveViewEvents_Event mapEvents = (IActiveViewEvents_Event)Map;
            mapEvents.ItemAdded += item => Post(ListLayers);
            mapEvents.ItemDeleted += item => Post(ListLayers);
            // Shifting the modifier flags down by 16 turns Shift, Control and Alt into 1, 2 and 4
            // for the tool's shift argument; e.g. Shift+Ctrl gives 3.
            m_view.MouseDown += (s, e) => WithTool(t => t.OnMouseDown(Button(e), (int)ModifierKeys >> 16, e.X, e.Y));
            m_view.MouseMove += (s, e) => WithTool(t => t.OnMouseMove(Button(e), (int)ModifierKeys >> 16, e.X, e.Y));
            m_view.MouseUp += (s, e) => WithTool(t => t.OnMouseUp(Button(e), (int)ModifierKeys >> 16, e.X, e.Y));
            // The handle is passed on only once it exists, and again if the handle is ever
            // recreated.
            HandleCreated += (s, e) => m_app.SetMainWindow(Handle.ToInt32());
            m_poll.Tick += (s, e) => Poll();
            // Called directly because the handle does not exist yet, and Post would drop the call.
            BuildBars();
            ListLayers();
            ShowDockWindows();
            m_poll.Start();
        }

        /// <summary>
        /// Read through the document on every use rather than cached.
        /// </summary>
        private IMap Map { get { return ((IMxDocument)m_app.Document).FocusMap; } }

        private void Post(Action a)
        {
            // Calls made before the handle exists or after disposal are dropped, since BeginInvoke
            // would throw then.
            if (IsHandleCreated && !IsDisposed) BeginInvoke(a);
        }

        private void ListLayers()
        {
            // Rebuilt whole on each add or delete: layers first, then standalone tables, each in
            // map order by name.
            m_layers.Items.Clear();
            for (int i = 0; i < Map.LayerCount; i++) m_layers.Items.Add(Map.get_Layer(i).Name);
            for (int i = 0; i < ((IStandaloneTableCollection)Map).StandaloneTableCount; i++) m_layers.Items.Add(((IStandaloneTableCollection)Map).get_StandaloneTable(i).Name);
            // Repaints because the set of drawn layers may have changed.
            m_view.Invalidate();
        }

        private void ShowDockWindows()
        {
            // Each pane's Tag holds the dockable window set in the constructor.
            foreach (Control pane in m_dock.Controls)
            {
                DockableWindowClass w = (DockableWindowClass)pane.Tag;
                pane.Visible = w.IsVisible();
            }
            m_dock.Visible = m_app.DockableWindows.Any(w => w.IsVisible());
            // The width follows the widest visible window but never drops below 250;
            // DefaultIfEmpty(0) keeps Max from throwing when none is visible. E.g. widths 200 and
            // 300 give 300, and none gives 250.
            m_dock.Width = Math.Max(250, m_app.DockableWindows.Where(w => w.IsVisible()).Select(w => w.Width).DefaultIfEmpty(0).Max());
        }

        /// <summary>The main menu bar's menus on the menu strip, every other bar on the toolbar strip.</summary>
        private void BuildBars()
        {
            // Both strips are rebuilt from scratch on each bar change, and the Poll at the end
            // restores Enabled and Checked.
            m_menu.Items.Clear();
            m_tools.Items.Clear();
            foreach (CommandItemClass bar in m_bars.Bars)
            {
                // Only the main menu bar goes to the menu strip; every other bar is flattened onto
                // the single tool strip, introduced by a label with its caption.
                bool menuBar = Convert.ToString(bar.ID.Value) == "esriArcMapUI.MxMenuBar";
                if (menuBar)
                {
                    foreach (CommandItemClass item in bar.Items) m_menu.Items.Add(MenuItem(item));
                    continue;
                }
                m_tools.Items.Add(new ToolStripLabel(bar.Caption));
                foreach (CommandItemClass item in bar.Items)
                {
                    // A separator goes before a grouped item, and before the first item when the
                    // strip holds only the label; Count == 1 holds only for the first bar's first
                    // item.
                    if (item.Group || m_tools.Items.Count == 1) m_tools.Items.Add(new ToolStripSeparator());
                    ToolStripItem button;
                    // Nested bars become drop-downs whose entries are menu items built
                    // recursively.
                    if (item.IsBar)
                    {
                        ToolStripDropDownButton drop = new ToolStripDropDownButton(item.Caption) { Tag = item };
                        AddItems(drop.DropDownItems, item);
                        button = drop;
                    }
                    else
                    {
                        // Missing commands start out disabled.
                        button = new ToolStripButton(item.Caption) { Tag = item, ToolTipText = item.Tooltip, Enabled = !item.IsMissing };
                        button.Click += (s, e) => Execute(item);
                    }
                    m_tools.Items.Add(button);
                }
            }
            // Brings the new items' Enabled and Checked state up to date at once.
            Poll();
        }

        private ToolStripMenuItem MenuItem(CommandItemClass item)
        {
            // AddItems calls back here for nested bars, so menus of any depth are built.
            ToolStripMenuItem mi = new ToolStripMenuItem(item.Caption) { Tag = item, Enabled = !item.IsMissing };
            if (item.IsBar) AddItems(mi.DropDownItems, item);
            else mi.Click += (s, e) => Execute(item);
            return mi;
        }

        private void AddItems(ToolStripItemCollection items, CommandItemClass bar)
        {
            foreach (CommandItemClass child in bar.Items)
            {
                // A grouped child gets a separator only when it would not be the first entry.
                if (child.Group && items.Count > 0) items.Add(new ToolStripSeparator());
                items.Add(MenuItem(child));
            }
        }

        private void Execute(CommandItemClass item)
        {
            // Polls at once so the command's effect on enablement and checks shows without waiting
            // for the timer.
            item.Execute();
            Poll();
        }

        /// <summary>Enabled and Checked of every command; the current tool shows checked.</summary>
        private void Poll()
        {
            // The status text comes from the status bar's first pane, and the cursor is a cross
            // while any tool is current.
            Poll(m_tools.Items);
            Poll(m_menu.Items);
            m_status.Text = m_app.StatusBar.get_Message(0);
            m_view.Cursor = m_app.CurrentTool == null ? Cursors.Default : Cursors.Cross;
        }

        private void Poll(ToolStripItemCollection items)
        {
            foreach (ToolStripItem ti in items)
            {
                CommandItemClass item = ti.Tag as CommandItemClass;
                if (item != null && item.Command != null)
                {
                    try
                    {
                        ICommand c = item.Command;
                        ti.Enabled = c.Enabled;
                        // An entry shows checked when its command reports Checked or when its item
                        // is the application's current tool, compared by reference.
                        bool on = c.Checked || ReferenceEquals(m_app.CurrentTool, item);
                        if (ti is ToolStripButton) ((ToolStripButton)ti).Checked = on;
                        if (ti is ToolStripMenuItem) ((ToolStripMenuItem)ti).Checked = on;
                    }
                    catch (Exception)
                    {
                        // A command that throws from Enabled or Checked is shown disabled, and
                        // polling of the other entries goes on.
                        ti.Enabled = false;
                    }
                }
                // Recurses into drop-downs of both strips, whether or not the entry itself has a
                // command.
                if (ti is ToolStripDropDownItem) Poll(((ToolStripDropDownItem)ti).DropDownItems);
            }
        }

        private static int Button(MouseEventArgs e)
        {
            // Maps the mouse button to the tool's button code: left 1, right 2, middle 4, anything
            // else 0.
            return e.Button == MouseButtons.Left ? 1 : e.Button == MouseButtons.Right ? 2 : e.Button == MouseButtons.Middle ? 4 : 0;
        }

        private void WithTool(Action<ITool> action)
        {
            // Mouse input reaches only a current command item whose command implements ITool;
            // otherwise it is ignored.
            CommandItemClass current = m_app.CurrentTool as CommandItemClass;
            ITool tool = current == null ? null : current.Command as ITool;
            if (tool != null) action(tool);
        }

        /// <summary>The data view: draws the features of the visible layers into the map's extent, then
        /// raises the map's AfterDraw as ArcMap's view does after drawing.</summary>
        private sealed class MapView : Panel
        {
            /// <summary>
            /// The whole map is redrawn on every paint, so double buffering avoids flicker, and
            /// ResizeRedraw repaints on resize because the extent is refitted to the new size.
            /// </summary>
            public MapView() { DoubleBuffered = true; ResizeRedraw = true; }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                HostWindow host = (HostWindow)FindForm();
                IActiveView view = (IActiveView)host.Map;
                IDisplayTransformation t = view.ScreenDisplay.DisplayTransformation;
                // The device frame matches the client area, so map-to-screen conversion spans the
                // whole panel.
                t.DeviceFrame = new tagRECT { left = 0, top = 0, right = ClientSize.Width, bottom = ClientSize.Height };
                IEnvelope extent = view.FullExtent;
                if (!extent.IsEmpty)
                {
                    // Scales the full extent by 1.1 about its centre as a margin; e.g. a 100 by 50
                    // extent becomes 110 by 55. The bounds are set only when both sides are
                    // positive.
                    extent.Expand(1.1, 1.1, true);
                    if (extent.Width > 0 && extent.Height > 0) t.VisibleBounds = extent;
                }
                // Layers are drawn from last to first, so the first layer in the map ends up on
                // top.
                for (int i = host.Map.LayerCount - 1; i >= 0; i--)
                {
                    IFeatureLayer layer = host.Map.get_Layer(i) as IFeatureLayer;
                    if (layer == null || !layer.Visible || layer.FeatureClass == null) continue;
                    // A null filter returns every feature, and each feature is drawn as it is
                    // read.
                    IFeatureCursor cursor = layer.FeatureClass.Search(null, false);
                    for (IFeature f = cursor.NextFeature(); f != null; f = cursor.NextFeature()) Draw(e.Graphics, t, f.Shape);
                }
                ((MapClass)host.Map).RaiseAfterDraw(view.ScreenDisplay, esriViewDrawPhase.esriViewForeground);
            }

            private static void Draw(Graphics g, IDisplayTransformation t, IGeometry shape)
            {
                int x, y;
                if (shape is IPoint)
                {
                    // A point becomes a 7-pixel dot centred on its screen position.
                    t.FromMapPoint((IPoint)shape, out x, out y);
                    g.FillEllipse(Brushes.DarkRed, x - 3, y - 3, 7, 7);
                    return;
                }
                // Multipart shapes are split into their parts, and a single-part shape is used as
                // it is; each part with points is drawn as connected lines, not filled.
                IGeometryCollection parts = shape as IGeometryCollection;
                List<IGeometry> list = new List<IGeometry>();
                if (parts != null) for (int i = 0; i < parts.GeometryCount; i++) list.Add(parts.get_Geometry(i));
                else if (shape != null) list.Add(shape);
                foreach (IPointCollection pc in list.OfType<IPointCollection>())
                {
                    Point[] pts = new Point[pc.PointCount];
                    for (int i = 0; i < pts.Length; i++) { t.FromMapPoint(pc.get_Point(i), out x, out y); pts[i] = new Point(x, y); }
                    // A part with fewer than two points draws nothing, since DrawLines needs at
                    // least two.
                    if (pts.Length > 1) g.DrawLines(Pens.DarkBlue, pts);
                }
            }
        }
    }
}
