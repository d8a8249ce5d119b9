// Stand-in for the ArcObjects WinForms controls of the data-clock window (ESRI.ArcGIS.Controls in
// ESRI.ArcGIS.AxControls): the page layout control's current tool, mouse events (passed on to the
// current tool, as the real control does), element lookup by name and element selection; the toolbar
// control (a list of commands created from ProgIDs or UIDs, hooked to its buddy control); and the
// controls commands the window uses (select elements, group, ungroup). The page control paints its
// elements with the exporters' renderer (Output.cs).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.SystemUI;

namespace ESRI.ArcGIS.Carto
{
    public partial interface IEnumElement
    {
        IElement Next();
        void Reset();
    }

    public partial class EnumElementClass : StandInObject, IEnumElement
    {
        private readonly List<IElement> m_items;
        private int m_pos;
        public EnumElementClass(IEnumerable<IElement> items) { m_items = items.ToList(); }
        public IElement Next() { return m_pos < m_items.Count ? m_items[m_pos++] : null; }
        public void Reset() { m_pos = 0; }
    }

    public partial interface IGraphicsContainerSelect
    {
        int ElementSelectionCount { get; }
        IEnumElement SelectedElements { get; }
        bool ElementSelected(IElement Element);
        void SelectElement(IElement Element);
        void UnselectElement(IElement Element);
        void SelectAllElements();
        void UnselectAllElements();
    }

    /// <summary>The page layout's element selection; every change fires the element SelectionChanged.</summary>
    public partial class PageLayoutClass : IGraphicsContainerSelect
    {
        private readonly List<IElement> m_selected = new List<IElement>();

        public int ElementSelectionCount { get { m_selected.RemoveAll(e => !m_graphics.Elements.Contains(e)); return m_selected.Count; } }
        public IEnumElement SelectedElements { get { m_selected.RemoveAll(e => !m_graphics.Elements.Contains(e)); return new EnumElementClass(m_selected); } }
        public bool ElementSelected(IElement Element) { return m_selected.Contains(Element); }
        public void SelectElement(IElement Element) { if (Element != null && !m_selected.Contains(Element)) { m_selected.Add(Element); RaiseElementSelectionChanged(); } }
        public void UnselectElement(IElement Element) { if (m_selected.Remove(Element)) RaiseElementSelectionChanged(); }
        public void SelectAllElements() { m_selected.Clear(); m_selected.AddRange(m_graphics.Elements.Where(e => !(e is IMapFrame))); RaiseElementSelectionChanged(); }
        public void UnselectAllElements() { if (m_selected.Count > 0) { m_selected.Clear(); RaiseElementSelectionChanged(); } }

        /// <summary>The elements on the page, in drawing order.</summary>
        public IList<IElement> AllElements { get { return m_graphics.Elements; } }
    }
}

namespace ESRI.ArcGIS.Controls
{
    public class IPageLayoutControlEvents_OnMouseDownEvent
    {
        public int button;
        public int shift;
        public int x;
        public int y;
        public double pageX;
        public double pageY;

        public IPageLayoutControlEvents_OnMouseDownEvent(int button, int shift, int x, int y, double pageX, double pageY)
        {
            this.button = button; this.shift = shift; this.x = x; this.y = y; this.pageX = pageX; this.pageY = pageY;
        }
    }

    public delegate void IPageLayoutControlEvents_Ax_OnMouseDownEventHandler(object sender, IPageLayoutControlEvents_OnMouseDownEvent e);

    public partial class AxPageLayoutControl
    {
        private ITool m_currentTool;
        private bool m_mouseHooked;

        /// <summary>Raised for a mouse button pressed on the control (after the current tool had it).</summary>
        public new event IPageLayoutControlEvents_Ax_OnMouseDownEventHandler OnMouseDown;

        /// <summary>The tool that gets the control's mouse and key input.</summary>
        public ITool CurrentTool
        {
            get { return m_currentTool; }
            set
            {
                if (ReferenceEquals(m_currentTool, value)) return;
                if (m_currentTool != null) m_currentTool.Deactivate();
                m_currentTool = value;
            }
        }

        /// <summary>The underlying control object (the hook of controls commands).</summary>
        public object Object { get { return this; } }

        /// <summary>The occurrence-th element of the page (1 = first) whose name (or surround's name) is name.</summary>
        public IElement FindElementByName(string name, int occurrence)
        {
            int n = 0;
            foreach (IElement e in ((PageLayoutClass)PageLayout).AllElements)
            {
                string elementName = e is IElementProperties ? ((IElementProperties)e).Name : null;
                if (string.IsNullOrEmpty(elementName) && e is IMapSurroundFrame && ((IMapSurroundFrame)e).MapSurround != null) elementName = ((IMapSurroundFrame)e).MapSurround.Name;
                if (string.Equals(elementName, name, StringComparison.OrdinalIgnoreCase) && ++n >= Math.Max(1, occurrence)) return e;
            }
            return null;
        }

        /// <summary>Page coordinates of a pixel of the control.</summary>
        public IPoint ToPagePoint(int x, int y)
        {
            return ActiveView.ScreenDisplay.DisplayTransformation.ToMapPoint(x, y);
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            if (m_mouseHooked) return;
            m_mouseHooked = true;
            MouseDown += (s, e) =>
            {
                IPoint p = ToPagePoint(e.X, e.Y);
                if (m_currentTool != null) m_currentTool.OnMouseDown(ButtonOf(e), ShiftOf(), e.X, e.Y);
                if (OnMouseDown != null) OnMouseDown(this, new IPageLayoutControlEvents_OnMouseDownEvent(ButtonOf(e), ShiftOf(), e.X, e.Y, p.X, p.Y));
            };
            MouseMove += (s, e) => { if (m_currentTool != null) m_currentTool.OnMouseMove(ButtonOf(e), ShiftOf(), e.X, e.Y); };
            MouseUp += (s, e) => { if (m_currentTool != null) m_currentTool.OnMouseUp(ButtonOf(e), ShiftOf(), e.X, e.Y); };
            DoubleClick += (s, e) => { if (m_currentTool != null) m_currentTool.OnDblClick(); };
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            ActiveView.ScreenDisplay.DisplayTransformation.DeviceFrame = new tagRECT { left = 0, top = 0, right = Math.Max(1, ClientSize.Width), bottom = Math.Max(1, ClientSize.Height) };
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.Clear(Color.White);
            PageLayoutClass layout = PageLayout as PageLayoutClass;
            if (layout != null && layout.Extent != null && !layout.Extent.IsEmpty)
            {
                // Draws only the elements, over a white background and at a fixed 96 dpi whatever
                // the screen's resolution; the ArcObjects control draws the page through its own
                // display.
                ViewRenderer r = new ViewRenderer(e.Graphics, new tagRECT { left = 0, top = 0, right = ClientSize.Width, bottom = ClientSize.Height }, layout.Extent, 96);
                foreach (IElement element in layout.AllElements.ToList()) r.DrawElement(element);
            }
            ControlPaint.DrawBorder(e.Graphics, ClientRectangle, Color.Gray, ButtonBorderStyle.Solid);
        }

        private static int ButtonOf(MouseEventArgs e)
        {
            return (e.Button & MouseButtons.Left) != 0 ? 1 : (e.Button & MouseButtons.Right) != 0 ? 2 : (e.Button & MouseButtons.Middle) != 0 ? 4 : 0;
        }

        private static int ShiftOf()
        {
            Keys k = Control.ModifierKeys;
            return ((k & Keys.Shift) != 0 ? 1 : 0) | ((k & Keys.Control) != 0 ? 2 : 0) | ((k & Keys.Alt) != 0 ? 4 : 0);
        }
    }

    public partial interface ICommandPool
    {
        int Count { get; }
        ICommand get_Command(int index);
    }

    public partial class CommandPoolClass : StandInObject, ICommandPool
    {
        internal readonly List<ICommand> Commands = new List<ICommand>();
        public int Count { get { return Commands.Count; } }
        public ICommand get_Command(int index) { return Commands[index]; }
    }

    /// <summary>A toolbar of commands hooked to a buddy control; items are listed as plain buttons.</summary>
    public partial class AxToolbarControl : Control, ISupportInitialize
    {
        private readonly CommandPoolClass m_pool = new CommandPoolClass();
        private readonly FlowLayoutPanel m_panel = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false };
        private object m_buddy;

        static AxToolbarControl()
        {
            ComRuntime.Install();
        }

        public AxToolbarControl()
        {
            Controls.Add(m_panel);
        }

        /// <summary>The saved control state of the designer (none is kept here).</summary>
        public AxHost.State OcxState { get; set; }
        public ICommandPool CommandPool { get { return m_pool; } }
        public int Count { get { return m_pool.Count; } }
        public object Buddy { get { return m_buddy; } }
        public void SetBuddyControl(object buddy) { m_buddy = buddy; }

        /// <summary>Adds a command (an ICommand, a ProgID or a UID), created on the buddy; returns its index.</summary>
        public int AddItem(object item, int SubType, int index, bool beginGroup, int GroupSpacing, esriCommandStyles Style)
        {
            // SubType, beginGroup, GroupSpacing and Style are ignored, so every item becomes a
            // plain text button. The ToolbarControl uses them for the subtype of multi-item
            // commands, group separators and icon or caption display.
            ICommand command = item as ICommand;
            if (command == null)
            {
                string id = Convert.ToString(item is UID ? ((UID)item).Value : item);
                Type t = ComRuntime.FindProgId(id) ?? ComClasses.Find(id);
                if (t == null) throw new System.Runtime.InteropServices.COMException("Class not registered: " + id, unchecked((int)0x80040154));
                command = (ICommand)Activator.CreateInstance(t);
            }
            command.OnCreate(m_buddy);
            int at = index < 0 || index > m_pool.Commands.Count ? m_pool.Commands.Count : index;
            m_pool.Commands.Insert(at, command);
            Button b = new Button { Text = command.Caption ?? "", AutoSize = true, Tag = command };
            // A click runs OnClick without asking Enabled, and buttons are never greyed out,
            // unlike the ToolbarControl, which disables items whose command reports Enabled false.
            // A tool becomes the buddy's current tool only after its OnClick has run.
            b.Click += (s, e) =>
            {
                ICommand c = (ICommand)((Button)s).Tag;
                c.OnClick();
                AxPageLayoutControl layout = m_buddy as AxPageLayoutControl;
                if (c is ITool && layout != null) layout.CurrentTool = (ITool)c;
            };
            m_panel.Controls.Add(b);
            m_panel.Controls.SetChildIndex(b, at);
            return at;
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>Base of the controls commands: hooked to a page layout control (or its toolbar's buddy).</summary>
    public abstract partial class ControlsCommandBase : StandInObject, ICommand
    {
        protected AxPageLayoutControl m_hook;
        /// <summary>
        /// No icon is given (Bitmap is 0), while the ArcObjects controls commands carry their own
        /// bitmaps.
        /// </summary>
        public virtual int Bitmap { get { return 0; } }
        public abstract string Caption { get; }
        public string Category { get { return "Page Layout"; } }
        public bool Checked { get { return false; } }
        public virtual bool Enabled { get { return m_hook != null; } }
        public int HelpContextID { get { return 0; } }
        public string HelpFile { get { return ""; } }
        public string Message { get { return Caption; } }
        public string Name { get { return GetType().Name; } }
        public string Tooltip { get { return Caption; } }
        public virtual void OnClick() { }

        public void OnCreate(object hook)
        {
            m_hook = hook as AxPageLayoutControl ?? (hook is AxToolbarControl ? ((AxToolbarControl)hook).Buddy as AxPageLayoutControl : null);
        }

        protected PageLayoutClass Layout { get { return m_hook == null ? null : (PageLayoutClass)m_hook.PageLayout; } }
    }

    /// <summary>The element select tool: a click selects the topmost element under the pointer (shift adds).</summary>
    [System.Runtime.InteropServices.ProgId("esriControls.ControlsSelectTool")]
    public partial class ControlsSelectToolClass : ControlsCommandBase, ITool
    {
        public override string Caption { get { return "Select Elements"; } }
        public int Cursor { get { return 0; } }
        public bool Deactivate() { return true; }
        public bool OnContextMenu(int x, int y) { return false; }
        public void OnDblClick() { }
        public void OnKeyDown(int keyCode, int shift) { }
        public void OnKeyUp(int keyCode, int shift) { }
        /// <summary>
        /// Moving the pointer and releasing the button do nothing, so this tool cannot drag a
        /// selection box or move and resize elements as the ArcObjects select tool does.
        /// </summary>
        public void OnMouseMove(int button, int shift, int x, int y) { }
        public void OnMouseUp(int button, int shift, int x, int y) { }
        public void Refresh(int hdc) { }

        /// <summary>
        /// Only a left click counts. The hit is the last element in drawing order whose bounds
        /// contain the point. With shift held and no hit, the selection stays as it was. Map frames
        /// are never hit here, though the ArcObjects select tool selects data frames too.
        /// </summary>
        public void OnMouseDown(int button, int shift, int x, int y)
        {
            if (button != 1 || Layout == null) return;
            IPoint p = m_hook.ToPagePoint(x, y);
            IElement hit = null;
            foreach (IElement e in Layout.AllElements)
            {
                if (e is IMapFrame) continue;
                EnvelopeClass b = new EnvelopeClass();
                e.QueryBounds(m_hook.ActiveView.ScreenDisplay, b);
                if (!b.IsEmpty && p.X >= b.XMin && p.X <= b.XMax && p.Y >= b.YMin && p.Y <= b.YMax) hit = e;
            }
            if ((shift & 1) == 0) Layout.UnselectAllElements();
            if (hit != null) Layout.SelectElement(hit);
        }
    }

    /// <summary>Groups the selected elements into one group element.</summary>
    [System.Runtime.InteropServices.ProgId("esriControls.ControlsGroupCommand")]
    public partial class ControlsGroupCommandClass : ControlsCommandBase
    {
        public override string Caption { get { return "Group"; } }
        public override bool Enabled { get { return Layout != null && Layout.ElementSelectionCount >= 2; } }

        public override void OnClick()
        {
            if (!Enabled) return;
            List<IElement> selected = new List<IElement>();
            IEnumElement en = Layout.SelectedElements;
            for (IElement e = en.Next(); e != null; e = en.Next()) selected.Add(e);
            GroupElementClass group = new GroupElementClass();
            foreach (IElement e in selected)
            {
                group.AddElement(e);
                Layout.DeleteElement(e);
            }
            Layout.AddElement(group, 0);
            Layout.UnselectAllElements();
            Layout.SelectElement(group);
        }
    }

    /// <summary>Replaces each selected group element by its members.</summary>
    [System.Runtime.InteropServices.ProgId("esriControls.ControlsUngroupCommand")]
    public partial class ControlsUngroupCommandClass : ControlsCommandBase
    {
        public override string Caption { get { return "Ungroup"; } }

        /// <summary>
        /// Enabled is not overridden, so the command is enabled whenever it is hooked, even when no
        /// group is selected; the ArcObjects Ungroup command is enabled only when a selected
        /// element is a group.
        /// </summary>
        public override void OnClick()
        {
            if (Layout == null) return;
            List<IGroupElement> groups = new List<IGroupElement>();
            IEnumElement en = Layout.SelectedElements;
            for (IElement e = en.Next(); e != null; e = en.Next()) if (e is IGroupElement) groups.Add((IGroupElement)e);
            foreach (IGroupElement g in groups)
            {
                Layout.DeleteElement((IElement)g);
                for (int i = 0; i < g.ElementCount; i++)
                {
                    Layout.AddElement(g.get_Element(i), 0);
                    Layout.SelectElement(g.get_Element(i));
                }
            }
        }
    }
}
