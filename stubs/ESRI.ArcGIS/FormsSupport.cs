// Stand-in for the ArcObjects members the forms and the data-clock window use besides the controls:
// the mouse cursor (esriFramework MouseCursor: sets the WinForms wait/default cursor), the rubber
// envelope (esriDisplay RubberEnvelope: there is no mouse capture here, so tracking ends at once as a
// click without a drag, an empty envelope), reconnecting a layer (IDataLayer), refreshing a map
// surround (drops legend items whose layer left the map) and the relationship query table interface.
using System;
using System.Linq;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Framework
{
    public partial interface IMouseCursor
    {
        void SetCursor(object cursorID);
    }

    /// <summary>Cursor 0 is the default cursor, 2 the hourglass; other ids keep the default.</summary>
    public partial class MouseCursorClass : StandInObject, IMouseCursor
    {
        public void SetCursor(object cursorID)
        {
            int id = cursorID is int ? (int)cursorID : 0;
            Cursor.Current = id == 2 ? Cursors.WaitCursor : Cursors.Default;
        }
    }
}

namespace ESRI.ArcGIS.Display
{
    public partial interface IRubberBand
    {
        IGeometry TrackNew(IScreenDisplay screenDisplay, ISymbol symbol);
        bool TrackExisting(IScreenDisplay screenDisplay, ISymbol symbol, IGeometry geometry);
    }

    public partial class RubberEnvelopeClass : StandInObject, IRubberBand
    {
        public IGeometry TrackNew(IScreenDisplay screenDisplay, ISymbol symbol)
        {
            EnvelopeClass e = new EnvelopeClass();
            e.SetEmpty();
            return e;
        }

        public bool TrackExisting(IScreenDisplay screenDisplay, ISymbol symbol, IGeometry geometry) { return false; }
    }
}

namespace ESRI.ArcGIS.Carto
{
    public partial interface IDataLayer
    {
        bool Connect(IName pOptRepairName);
    }

    public partial class FeatureLayerClass : IDataLayer
    {
        /// <summary>The layer keeps its feature class, so it is connected when it has one.</summary>
        public bool Connect(IName pOptRepairName) { return FeatureClass != null; }
    }

    public partial interface IMapSurround
    {
        void Refresh();
    }

    public partial class LegendClass
    {
        /// <summary>Drops the items whose layer is no longer in the map; labels are read from the renderers when drawn.</summary>
        public void Refresh()
        {
            if (Map == null) return;
            for (int i = ItemCount - 1; i >= 0; i--)
            {
                ILayer l = get_Item(i).Layer;
                bool inMap = false;
                for (int j = 0; j < Map.LayerCount && !inMap; j++) inMap = ReferenceEquals(Map.get_Layer(j), l);
                if (l != null && !inMap) RemoveItem(i);
            }
        }
    }
}

namespace ESRI.ArcGIS.Geodatabase
{
    public partial interface IRelQueryTable
    {
        ITable SourceTable { get; }
        ITable DestinationTable { get; }
    }
}

namespace ESRI.ArcGIS.DisplayUI
{
    using System.Collections.Generic;
    using System.Drawing;

    public partial interface IColorPalette
    {
        IColor Color { get; }
        bool TrackPopupMenu(ref tagRECT Rect, IColor currentColor, bool VerticalAlign, int hWnd);
    }

    /// <summary>The colour palette: a plain colour dialog; Color is the colour chosen (the current one on cancel).</summary>
    public partial class ColorPaletteClass : StandInObject, IColorPalette
    {
        public IColor Color { get; private set; }

        public bool TrackPopupMenu(ref tagRECT Rect, IColor currentColor, bool VerticalAlign, int hWnd)
        {
            // Rect, VerticalAlign and hWnd are ignored here. ArcObjects pops its palette menu up
            // at the given rectangle, while this stub opens a centred colour dialog.
            Color = currentColor;
            using (ColorDialog dlg = new ColorDialog { FullOpen = true })
            {
                if (currentColor != null) dlg.Color = ColorTranslator.FromWin32(currentColor.RGB);
                if (dlg.ShowDialog() != DialogResult.OK) return false;
                RgbColorClass picked = RgbColorClass.FromRgb(dlg.Color.R, dlg.Color.G, dlg.Color.B);
                if (currentColor != null) picked.Transparency = currentColor.Transparency;
                Color = picked;
                return true;
            }
        }
    }

    public partial interface ISymbolSelector
    {
        bool AddSymbol(ISymbol symbol);
        bool SelectSymbol(int hWnd);
        ISymbol GetSymbolAt(int index);
    }

    /// <summary>The symbol selector: a plain property grid over a copy of each symbol; OK keeps the edited copies.</summary>
    public partial class SymbolSelectorClass : StandInObject, ISymbolSelector
    {
        private readonly List<ISymbol> m_symbols = new List<ISymbol>();

        public bool AddSymbol(ISymbol symbol)
        {
            if (symbol == null) return false;
            m_symbols.Add(symbol);
            return true;
        }

        public ISymbol GetSymbolAt(int index) { return m_symbols[index]; }

        public bool SelectSymbol(int hWnd)
        {
            // The hWnd argument is ignored here: the form opens with no owner.
            if (m_symbols.Count == 0) return false;
            object[] copies = m_symbols.ConvertAll(s => s is IClone ? (object)((IClone)s).Clone() : s).ToArray();
            using (Form f = new Form { Text = "Symbol Selector", ClientSize = new Size(360, 400), StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false, MinimizeBox = false, MaximizeBox = false })
            {
                PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObjects = copies };
                Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 36 };
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(196, 6), Size = new Size(75, 23) };
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(277, 6), Size = new Size(75, 23) };
                buttons.Controls.Add(ok);
                buttons.Controls.Add(cancel);
                f.Controls.Add(grid);
                f.Controls.Add(buttons);
                f.AcceptButton = ok;
                f.CancelButton = cancel;
                if (f.ShowDialog() != DialogResult.OK) return false;
            }
            for (int i = 0; i < copies.Length; i++) m_symbols[i] = (ISymbol)copies[i];
            return true;
        }
    }
}

namespace ESRI.ArcGIS.Geometry
{
    using System.Collections.Generic;

    public enum esriTransformDirection
    {
        esriTransformForward = 0,
        esriTransformReverse = 1
    }

    public partial interface IGeoTransformation
    {
        void GetSpatialReferences(out ISpatialReference from, out ISpatialReference to);
    }

    public partial interface IGeoTransformationOperationSet
    {
        int Count { get; }
        void Set(esriTransformDirection direction, IGeoTransformation transformation);
        void Next(out esriTransformDirection direction, out IGeoTransformation transformation);
        void Reset();
        void RemoveAll();
    }

    /// <summary>The geographic transformations stored on a map, in the order they were set.</summary>
    public partial class GeoTransformationOperationSetClass : StandInObject, IGeoTransformationOperationSet
    {
        private readonly List<KeyValuePair<esriTransformDirection, IGeoTransformation>> m_items = new List<KeyValuePair<esriTransformDirection, IGeoTransformation>>();
        private int m_pos;
        public int Count { get { return m_items.Count; } }
        public void Set(esriTransformDirection direction, IGeoTransformation transformation) { m_items.RemoveAll(p => ReferenceEquals(p.Value, transformation)); m_items.Add(new KeyValuePair<esriTransformDirection, IGeoTransformation>(direction, transformation)); }
        public void Reset() { m_pos = 0; }
        public void RemoveAll() { m_items.Clear(); m_pos = 0; }

        public void Next(out esriTransformDirection direction, out IGeoTransformation transformation)
        {
            direction = esriTransformDirection.esriTransformForward;
            transformation = null;
            if (m_pos >= m_items.Count) return;
            direction = m_items[m_pos].Key;
            transformation = m_items[m_pos++].Value;
        }
    }
}

namespace ESRI.ArcGIS.Carto
{
    public partial interface IMapGeographicTransformations
    {
        IGeoTransformationOperationSet GeographicTransformations { get; set; }
    }

    public partial class MapClass : IMapGeographicTransformations
    {
        private IGeoTransformationOperationSet m_geoTransformations = new GeoTransformationOperationSetClass();
        public IGeoTransformationOperationSet GeographicTransformations { get { return m_geoTransformations; } set { m_geoTransformations = value; } }
    }
}

namespace ESRI.ArcGIS.DataSourcesRaster
{
    public delegate void IRasterStatusEvent_StartEventHandler(int Step, int Max);
    public delegate void IRasterStatusEvent_StepEventHandler(int pos);
    public delegate void IRasterStatusEvent_StopEventHandler();
    public delegate void IRasterStatusEvent2_ContinueEventHandler(out bool bContinue);
    public delegate void IRasterStatusEvent2_MessageEventHandler(string Message);
    public delegate void IRasterStatusEvent2_TitleEventHandler(string Title);

    public partial interface IRasterStatusEvent_Event
    {
        event IRasterStatusEvent_StartEventHandler Start;
        event IRasterStatusEvent_StepEventHandler Step;
        event IRasterStatusEvent_StopEventHandler Stop;
    }

    public partial interface IRasterStatusEvent2_Event
    {
        event IRasterStatusEvent2_ContinueEventHandler Continue;
        event IRasterStatusEvent2_MessageEventHandler Message;
        event IRasterStatusEvent2_TitleEventHandler Title;
    }
}

namespace ESRI.ArcGIS.Framework
{
    public partial interface IComPropertyPageSite
    {
        void PageChanged();
    }

    public partial interface IPropertyPageSite
    {
        void OnStatusChange(int dwFlags);
    }

    public partial interface IPropertyPage
    {
        void SetPageSite(IPropertyPageSite pageSite);
        void Show(int nCmdShow);
        void Apply();
    }

    public partial interface IPropertyPageSiteConfig
    {
        int hWnd { get; set; }
        IPropertyPage Page { get; set; }
    }

    /// <summary>Hosts a property page in the window whose handle it holds.</summary>
    public partial class ComPropertyPageSiteClass : StandInObject, IPropertyPageSiteConfig, IPropertyPageSite
    {
        public int hWnd { get; set; }
        public IPropertyPage Page { get; set; }
        public int StatusChanges { get; private set; }
        public void OnStatusChange(int dwFlags) { StatusChanges++; }
    }
}

namespace ESRI.ArcGIS.GeoDatabaseUI
{
    using ESRI.ArcGIS.Framework;

    public partial interface IQueryPropertyPage
    {
        ITable Table { get; set; }
        string Expression { get; set; }
        IQueryFilter QueryFilter { get; }
    }

    /// <summary>
    /// The query page: shown in its site's window, a list of the table's fields (a double click adds
    /// the quoted name) above the where-clause box; QueryFilter holds the clause typed.
    /// </summary>
    public partial class QueryPropertyPageClass : StandInObject, IQueryPropertyPage, IPropertyPage
    {
        private readonly TextBox m_text = new TextBox { Multiline = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Vertical };
        private readonly ListBox m_fields = new ListBox { Dock = DockStyle.Top, Height = 90 };
        private ITable m_table;

        public QueryPropertyPageClass()
        {
            m_fields.DoubleClick += (s, e) => { if (m_fields.SelectedItem != null) m_text.SelectedText = "\"" + m_fields.SelectedItem + "\" "; };
        }

        public ITable Table
        {
            get { return m_table; }
            set
            {
                m_table = value;
                m_fields.Items.Clear();
                if (value != null) for (int i = 0; i < value.Fields.FieldCount; i++) m_fields.Items.Add(value.Fields.get_Field(i).Name);
            }
        }

        public string Expression { get { return m_text.Text; } set { m_text.Text = value ?? ""; } }

        public IQueryFilter QueryFilter
        {
            get { IQueryFilter q = new QueryFilterClass(); q.WhereClause = Expression; return q; }
        }

        public void SetPageSite(IPropertyPageSite pageSite)
        {
            IPropertyPageSiteConfig config = pageSite as IPropertyPageSiteConfig;
            Control host = config == null ? null : Control.FromHandle(new IntPtr(config.hWnd));
            if (host == null) return;
            Panel page = new Panel { Dock = DockStyle.Fill };
            page.Controls.Add(m_text);
            page.Controls.Add(m_fields);
            host.Controls.Add(page);
        }

        public void Show(int nCmdShow) { m_text.Parent?.Show(); }
        public void Apply() { }
    }
}
