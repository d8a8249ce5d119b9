// Stand-in for what ArcObjects' screen display (esriDisplay ScreenDisplay) draws: there is no screen
// renderer here, so the display records each drawing call (points, lines, polygons, text) with a copy
// of its geometry and of the symbol set at that moment (a renderer may change a symbol between
// calls). StartDrawing begins a new record.
using System.Collections.Generic;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Display
{
    /// <summary>One drawing call on the display.</summary>
    public sealed class DrawnItem
    {
        /// <summary>"Point", "Polyline", "Polygon" or "Text".</summary>
        public string Kind { get; internal set; }
        public IGeometry Geometry { get; internal set; }
        public ISymbol Symbol { get; internal set; }
        /// <summary>The text of a DrawText call.</summary>
        public string Text { get; internal set; }
    }

    public partial class ScreenDisplayClass
    {
        private ISymbol m_symbol;

        /// <summary>The drawing calls since the last StartDrawing, in order.</summary>
        public List<DrawnItem> Drawn { get; } = new List<DrawnItem>();

        private void Record(string kind, IGeometry geometry, string text)
        {
            Drawn.Add(new DrawnItem
            {
                Kind = kind,
                Geometry = geometry is IClone ? (IGeometry)((IClone)geometry).Clone() : geometry,
                Symbol = m_symbol is IClone ? (ISymbol)((IClone)m_symbol).Clone() : m_symbol,
                Text = text
            });
        }
    }
}
