// Stand-in for the ArcMap framework objects an extension plugs into (ESRI.ArcGIS.Framework): command bars
// (the main menu bar and its menus, toolbars built from IToolBarDef/IMenuDef, command items created by
// CLSID or ProgID from the classes in the loaded assemblies, as ArcMap creates registered components),
// dockable windows made from IDockableWindowDef classes, and the window position of a dockable window.
// Nothing is drawn here: a host shows the items and windows and listens to Changed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.SystemUI;

namespace ESRI.ArcGIS
{
    /// <summary>The registered components: classes found by their [Guid] or [ProgId] in the loaded assemblies.</summary>
    public static partial class ComClasses
    {
        private static readonly Dictionary<string, Type> s_found = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, int> s_missed = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The class registered under a CLSID ("{...}") or ProgID; null when none is loaded.</summary>
        public static Type Find(string id)
        {
            if (string.IsNullOrEmpty(id)) return null;
            lock (s_found)
            {
                Type t;
                int missedAt;
                Assembly[] loaded = AppDomain.CurrentDomain.GetAssemblies();
                if (s_found.TryGetValue(id, out t)) return t;
                if (s_missed.TryGetValue(id, out missedAt) && missedAt == loaded.Length) return null;
                Guid g;
                bool byGuid = Guid.TryParse(id, out g);
                t = byGuid ? null : ComRuntime.FindProgId(id);
                foreach (Assembly a in loaded)
                {
                    if (t != null) break;
                    if (a.IsDynamic || a.GlobalAssemblyCache) continue;
                    Type[] types;
                    try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                    foreach (Type c in types)
                    {
                        if (!c.IsClass || c.IsAbstract) continue;
                        if (byGuid)
                        {
                            GuidAttribute ga = (GuidAttribute)Attribute.GetCustomAttribute(c, typeof(GuidAttribute), false);
                            if (ga != null && Guid.Parse(ga.Value) == g) { t = c; break; }
                        }
                        else
                        {
                            ProgIdAttribute pa = (ProgIdAttribute)Attribute.GetCustomAttribute(c, typeof(ProgIdAttribute), false);
                            if (pa != null && string.Equals(pa.Value, id, StringComparison.OrdinalIgnoreCase)) { t = c; break; }
                        }
                    }
                }
                if (t != null) s_found[id] = t; else s_missed[id] = loaded.Length;
                return t;
            }
        }

        /// <summary>True when identifier (UID, CLSID or ProgID) names the class t or equals the id text.</summary>
        public static bool Matches(object identifier, Type t, string id)
        {
            string s = Convert.ToString(identifier is UID ? ((UID)identifier).Value : identifier);
            if (string.Equals(s, id, StringComparison.OrdinalIgnoreCase)) return true;
            return t != null && Find(s) == t;
        }
    }
}

namespace ESRI.ArcGIS.Framework
{
    public partial interface IApplication
    {
        IExtension FindExtensionByCLSID(UID extensionCLSID);
        IExtension FindExtensionByName(string extensionName);
        ICommandItem CurrentTool { get; set; }
    }

    [ComImport, Guid("5C2E8A41-7D3B-4F96-A1E0-2B9C6D4F8E13"), CoClass(typeof(AppRefClass))]
    public partial interface AppRef : IApplication { }

    public partial class AppRefClass : AppRef { }

    public partial interface IDocument
    {
        ICommandBars CommandBars { get; }
    }

    public partial interface ICommandItem
    {
        string Caption { get; set; }
        string Name { get; }
        string Category { get; }
        string Message { get; }
        string Tooltip { get; }
        UID ID { get; }
        bool Group { get; set; }
        ICommandBar Parent { get; }
        void Execute();
        void Delete();
        void Refresh();
    }

    public partial interface ICommandBar
    {
        int Count { get; }
        ICommandItem Add(UID ID, ref object Index);
        ICommandItem Find(object identifier, bool noRecurse);
    }

    public partial interface ICommandBars
    {
        int Count { get; }
        ICommandItem Find(object identifier, bool noRecurse, bool noCreate);
    }

    /// <summary>A command item: a command or tool (ICommand, ITool), or a bar (IMenuDef, IToolBarDef)
    /// holding items; an ID that names no loaded class stays as a missing item without a command.</summary>
    public partial class CommandItemClass : StandInObject, ICommandItem, ICommandBar
    {
        private readonly CommandBarsClass m_bars;
        private readonly List<CommandItemClass> m_items = new List<CommandItemClass>();
        private string m_caption;
        internal CommandItemClass m_parent;

        internal CommandItemClass(CommandBarsClass bars, string id, object component, string caption)
        {
            m_bars = bars;
            ID = new UIDClass { Value = id };
            Component = component;
            m_caption = caption;
        }

        /// <summary>The component behind the item (ICommand, IMenuDef or IToolBarDef); null when missing.</summary>
        public object Component { get; private set; }
        public ICommand Command { get { return Component as ICommand; } }
        public bool IsBar { get { return Component is IMenuDef || Component is IToolBarDef || Component == null && m_items.Count > 0; } }
        public IList<CommandItemClass> Items { get { lock (m_bars) return m_items.ToList(); } }
        /// <summary>True for an ID that names no loaded class (ArcMap lists it as missing).</summary>
        public bool IsMissing { get { return Component == null && m_caption == null; } }
        public UID ID { get; private set; }
        public bool Group { get; set; }
        public ICommandBar Parent { get { return m_parent; } }

        public string Caption
        {
            get
            {
                if (m_caption != null) return m_caption;
                if (Command != null) return Command.Caption;
                if (Component is IMenuDef) return ((IMenuDef)Component).Caption;
                if (Component is IToolBarDef) return ((IToolBarDef)Component).Caption;
                return "Missing: " + ID.Value;
            }
            set { m_caption = value; }
        }

        public string Name
        {
            get
            {
                if (Command != null) return Command.Name;
                if (Component is IMenuDef) return ((IMenuDef)Component).Name;
                if (Component is IToolBarDef) return ((IToolBarDef)Component).Name;
                return Convert.ToString(ID.Value);
            }
        }

        public string Category { get { return Command == null ? "" : Command.Category; } }
        public string Message { get { return Command == null ? "" : Command.Message; } }
        public string Tooltip { get { return Command == null ? "" : Command.Tooltip; } }

        /// <summary>Runs the command when it is enabled; a tool also becomes the current tool.</summary>
        public void Execute()
        {
            ICommand c = Command;
            if (c == null || !c.Enabled) return;
            c.OnClick();
            if (c is ITool && m_bars.Application != null) m_bars.Application.CurrentTool = this;
        }

        public void Delete()
        {
            if (m_parent == null) return;
            lock (m_bars) m_parent.m_items.Remove(this);
            m_parent = null;
            m_bars.OnChanged();
        }

        public void Refresh() { m_bars.OnChanged(); }

        public int Count { get { lock (m_bars) return m_items.Count; } }

        /// <summary>Creates the item for ID and inserts it at Index (at the end when Index is missing).</summary>
        public ICommandItem Add(UID ID, ref object Index)
        {
            CommandItemClass item = m_bars.Create(Convert.ToString(ID.Value));
            int at = Index == null || Index == Type.Missing ? Count : Convert.ToInt32(Index);
            Insert(item, at);
            return item;
        }

        internal void Insert(CommandItemClass item, int at)
        {
            lock (m_bars)
            {
                item.m_parent = this;
                m_items.Insert(Math.Max(0, Math.Min(at, m_items.Count)), item);
            }
            m_bars.OnChanged();
        }

        public ICommandItem Find(object identifier, bool noRecurse)
        {
            foreach (CommandItemClass i in Items)
            {
                if (i.Matches(identifier)) return i;
                if (!noRecurse)
                {
                    ICommandItem found = i.Find(identifier, false);
                    if (found != null) return found;
                }
            }
            return null;
        }

        internal bool Matches(object identifier)
        {
            return ComClasses.Matches(identifier, Component == null ? null : Component.GetType(), Convert.ToString(ID.Value));
        }
    }

    /// <summary>The command bars of a document: the main menu bar ("esriArcMapUI.MxMenuBar", holding
    /// ArcMap's own top-level menus), the toolbars, and every command created so far (one object per
    /// CLSID, created on first use and given the application as hook in OnCreate).</summary>
    public partial class CommandBarsClass : StandInObject, ICommandBars
    {
        private readonly List<CommandItemClass> m_bars = new List<CommandItemClass>();
        private readonly Dictionary<Type, object> m_components = new Dictionary<Type, object>();

        public CommandBarsClass(IApplication application)
        {
            Application = application;
            CommandItemClass menuBar = new CommandItemClass(this, "esriArcMapUI.MxMenuBar", null, "Main Menu");
            foreach (string menu in new[] { "File", "Edit", "View", "Bookmarks", "Insert", "Selection", "Geoprocessing", "Customize", "Windows", "Help" })
            {
                menuBar.Insert(new CommandItemClass(this, "esriArcMapUI.Mx" + menu + "Menu", null, menu), menuBar.Count);
            }
            m_bars.Add(menuBar);
        }

        public IApplication Application { get; private set; }

        /// <summary>Raised (on the caller's thread) when an item is added, deleted or refreshed.</summary>
        public event EventHandler Changed;
        internal void OnChanged() { EventHandler h = Changed; if (h != null) h(this, EventArgs.Empty); }

        public IList<CommandItemClass> Bars { get { lock (this) return m_bars.ToList(); } }
        public int Count { get { lock (this) return m_bars.Count; } }

        /// <summary>Adds the toolbar (or menu) registered under id as a bar of its own.</summary>
        public CommandItemClass AddBar(string id)
        {
            CommandItemClass bar = Create(id);
            lock (this) m_bars.Add(bar);
            OnChanged();
            return bar;
        }

        /// <summary>A bar or an item on one; unless noCreate, a command not on any bar is created.</summary>
        public ICommandItem Find(object identifier, bool noRecurse, bool noCreate)
        {
            foreach (CommandItemClass bar in Bars)
            {
                if (bar.Matches(identifier)) return bar;
                ICommandItem found = noRecurse ? null : bar.Find(identifier, false);
                if (found != null) return found;
            }
            if (noCreate) return null;
            string id = Convert.ToString(identifier is UID ? ((UID)identifier).Value : identifier);
            CommandItemClass item = Create(id);
            return item.Component == null ? null : item;
        }

        /// <summary>The item for a CLSID or ProgID; a bar definition gets its items from GetItemInfo.</summary>
        internal CommandItemClass Create(string id)
        {
            Type t = ComClasses.Find(id);
            object component = null;
            bool created = false;
            if (t != null)
            {
                lock (this)
                {
                    if (!m_components.TryGetValue(t, out component))
                    {
                        m_components[t] = component = Activator.CreateInstance(t);
                        created = true;
                    }
                }
                if (created && component is ICommand) ((ICommand)component).OnCreate(Application);
            }
            CommandItemClass item = new CommandItemClass(this, id, component, null);
            IMenuDef menu = component as IMenuDef;
            IToolBarDef bar = component as IToolBarDef;
            int n = menu != null ? menu.ItemCount : bar != null ? bar.ItemCount : 0;
            for (int i = 0; i < n; i++)
            {
                ItemDefClass def = new ItemDefClass();
                if (menu != null) menu.GetItemInfo(i, def); else bar.GetItemInfo(i, def);
                CommandItemClass child = Create(def.ID);
                child.Group = def.Group;
                item.Insert(child, item.Count);
            }
            return item;
        }
    }

    public enum esriDockFlags
    {
        esriDockShow = 0,
        esriDockHide = 1,
        esriDockLeft = 2,
        esriDockRight = 4,
        esriDockTop = 8,
        esriDockBottom = 16,
        esriDockTabbed = 32,
        esriDockFloat = 64
    }

    public partial interface IDockableWindowDef
    {
        int ChildHWND { get; }
        string Caption { get; }
        string Name { get; }
        object UserData { get; }
        void OnCreate(object hook);
        void OnDestroy();
    }

    public partial interface IDockableWindow
    {
        string Caption { get; set; }
        string Name { get; }
        UID ID { get; }
        object UserData { get; }
        void Show(bool Show);
        bool IsVisible();
        void Dock(esriDockFlags dockFlags);
    }

    public partial interface IDockableWindowManager
    {
        IDockableWindow GetDockableWindow(UID dockWindowCLSID);
    }

    public partial interface IWindowPosition
    {
        int Left { get; set; }
        int Top { get; set; }
        int Width { get; set; }
        int Height { get; set; }
        void Move(int Left, int Top, int Width, int Height);
    }

    /// <summary>A dockable window over its definition: the child window is the control behind ChildHWND;
    /// it starts hidden, as a new dockable window does.</summary>
    public partial class DockableWindowClass : StandInObject, IDockableWindow, IWindowPosition
    {
        private bool m_visible;
        private string m_caption;

        public DockableWindowClass(IDockableWindowDef definition, UID id)
        {
            Definition = definition;
            ID = id;
        }

        public IDockableWindowDef Definition { get; private set; }
        public Control Child { get { return Control.FromHandle(new IntPtr(Definition.ChildHWND)); } }
        public UID ID { get; private set; }
        public string Caption { get { return m_caption ?? Definition.Caption; } set { m_caption = value; } }
        public string Name { get { return Definition.Name; } }
        public object UserData { get { return Definition.UserData; } }
        public esriDockFlags DockFlags { get; private set; } = esriDockFlags.esriDockRight;
        public bool IsVisible() { return m_visible; }

        /// <summary>Raised when the window is shown or hidden, or its position changes.</summary>
        public event EventHandler Changed;

        public void Show(bool Show)
        {
            m_visible = Show;
            EventHandler h = Changed;
            if (h != null) h(this, EventArgs.Empty);
        }

        public void Dock(esriDockFlags dockFlags)
        {
            DockFlags = dockFlags;
            Show(dockFlags != esriDockFlags.esriDockHide);
        }

        public int Left { get; set; }
        public int Top { get; set; }
        private int m_width = 200, m_height = 300;
        public int Width { get { return m_width; } set { m_width = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public int Height { get { return m_height; } set { m_height = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public void Move(int Left, int Top, int Width, int Height) { this.Left = Left; this.Top = Top; m_width = Width; this.Height = Height; }
    }
}
