// Stand-in for ArcObjects esriDisplay (ESRI.ArcGIS.Display): colours and colour ramps (computed),
// symbols and line decorations (objects that hold what is set on them), the display transformation
// between device pixels and map units (computed), the screen display (records what is drawn), the cancel tracker and
// the style gallery interfaces (the gallery itself: Framework.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.esriSystem
{
    [StructLayout(LayoutKind.Sequential)]
    public struct tagRECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }
}

namespace ESRI.ArcGIS.Display
{

    [Flags]
    public enum esriDisplayTransformationEnum
    {
        esriTransformPosition = 1,
        esriTransformSize = 2,
        esriTransformToMap = 4,
        esriTransformToDevice = 8
    }

    public enum esriColorRampAlgorithm
    {
        esriHSVAlgorithm = 0,
        esriCIELabAlgorithm = 1,
        esriLabLChAlgorithm = 2
    }

    public enum esriSimpleMarkerStyle
    {
        esriSMSCircle = 0,
        esriSMSSquare = 1,
        esriSMSCross = 2,
        esriSMSX = 3,
        esriSMSDiamond = 4
    }

    public enum esriSimpleLineStyle
    {
        esriSLSSolid = 0,
        esriSLSDash = 1,
        esriSLSDot = 2,
        esriSLSDashDot = 3,
        esriSLSDashDotDot = 4,
        esriSLSNull = 5,
        esriSLSInsideFrame = 6
    }

    public enum esriSimpleFillStyle
    {
        esriSFSSolid = 0,
        esriSFSNull = 1,
        esriSFSHollow = 1,
        esriSFSHorizontal = 2,
        esriSFSVertical = 3,
        esriSFSForwardDiagonal = 4,
        esriSFSBackwardDiagonal = 5,
        esriSFSCross = 6,
        esriSFSDiagonalCross = 7
    }

    public enum esriLineCapStyle
    {
        esriLCSButt = 0,
        esriLCSRound = 1,
        esriLCSSquare = 2
    }

    public enum esriLineJoinStyle
    {
        esriLJSMitre = 0,
        esriLJSRound = 1,
        esriLJSBevel = 2
    }

    public enum esriArrowMarkerStyle
    {
        esriAMSPlain = 0
    }

    // ----- colours -----

    public partial interface IColor
    {
        int RGB { get; set; }
        byte Transparency { get; set; }
        bool NullColor { get; set; }
        bool UseWindowsDithering { get; set; }
    }

    public partial interface IRgbColor : IColor
    {
        int Red { get; set; }
        int Green { get; set; }
        int Blue { get; set; }
    }

    [ComImport, Guid("5B2D7C9E-3F1A-4E68-9C2B-7A4D1E8F3B52"), CoClass(typeof(RgbColorClass))]
    public partial interface RgbColor : IRgbColor { }

    /// <summary>RGB is the Windows COLORREF value: red + green*256 + blue*65536.</summary>
    public partial class RgbColorClass : StandInObject, RgbColor, IClone
    {
        private int m_red, m_green, m_blue;
        public RgbColorClass() { UseWindowsDithering = true; }
        public int Red { get { return m_red; } set { m_red = Clamp(value); } }
        public int Green { get { return m_green; } set { m_green = Clamp(value); } }
        public int Blue { get { return m_blue; } set { m_blue = Clamp(value); } }
        public byte Transparency { get; set; } = 255;
        public bool NullColor { get; set; }
        public bool UseWindowsDithering { get; set; }

        public int RGB
        {
            get { return m_red | (m_green << 8) | (m_blue << 16); }
            set { m_red = value & 0xFF; m_green = (value >> 8) & 0xFF; m_blue = (value >> 16) & 0xFF; }
        }

        private static int Clamp(int v) { return Math.Max(0, Math.Min(255, v)); }

        public static RgbColorClass FromRgb(int r, int g, int b) { return new RgbColorClass { Red = r, Green = g, Blue = b }; }

        public IClone Clone() { return (IClone)MemberwiseClone(); }
        public void Assign(IClone src) { RGB = ((IColor)src).RGB; }
        public bool IsEqual(IClone other) { IColor c = other as IColor; return c != null && c.RGB == RGB; }
        public bool IsIdentical(IClone other) { return ReferenceEquals(this, other); }
    }

    public partial interface IEnumColors
    {
        IColor Next();
        void Reset();
    }

    public partial class EnumColorsClass : StandInObject, IEnumColors
    {
        private readonly List<IColor> m_colors;
        private int m_pos;
        public EnumColorsClass(IEnumerable<IColor> colors) { m_colors = colors.ToList(); }
        public IColor Next() { return m_pos < m_colors.Count ? m_colors[m_pos++] : null; }
        public void Reset() { m_pos = 0; }
    }

    public partial interface IColorRamp
    {
        string Name { get; set; }
        int Size { get; set; }
        IEnumColors Colors { get; }
        IColor get_Color(int index);
        void CreateRamp(out bool ok);
    }

    public partial interface IAlgorithmicColorRamp : IColorRamp
    {
        IColor FromColor { get; set; }
        IColor ToColor { get; set; }
        esriColorRampAlgorithm Algorithm { get; set; }
    }

    public partial interface IMultiPartColorRamp : IColorRamp
    {
        int NumberOfRamps { get; }
        IColorRamp get_Ramp(int index);
        void AddRamp(IColorRamp ramp);
        void DeleteRamp(int index);
    }

    /// <summary>Common part of the ramps: CreateRamp fills the colour list.</summary>
    public abstract partial class ColorRampBase : StandInObject, IColorRamp, IClone
    {
        protected List<IColor> m_colors = new List<IColor>();
        public string Name { get; set; }
        public int Size { get; set; } = 2;
        public IEnumColors Colors { get { return new EnumColorsClass(m_colors); } }

        public IColor get_Color(int index)
        {
            if (index < 0 || index >= m_colors.Count) throw new ArgumentOutOfRangeException("index");
            return m_colors[index];
        }

        public void CreateRamp(out bool ok)
        {
            m_colors = Compute(Math.Max(0, Size));
            ok = m_colors.Count == Size;
        }

        protected abstract List<IColor> Compute(int size);

        public IClone Clone() { return (IClone)ObjectGraph.DeepCopy(this); }
        public void Assign(IClone src) { ObjectGraph.CopyInto(src, this); }
        public bool IsEqual(IClone other) { return other is ColorRampBase && ((ColorRampBase)other).Name == Name; }
        public bool IsIdentical(IClone other) { return ReferenceEquals(this, other); }

        /// <summary>Colour at t (0..1) between two colours, through HSV or straight RGB.</summary>
        internal static IColor Blend(IColor from, IColor to, double t, esriColorRampAlgorithm algorithm)
        {
            int a = from.RGB, b = to.RGB;
            double r1 = a & 0xFF, g1 = (a >> 8) & 0xFF, b1 = (a >> 16) & 0xFF;
            double r2 = b & 0xFF, g2 = (b >> 8) & 0xFF, b2 = (b >> 16) & 0xFF;
            if (algorithm == esriColorRampAlgorithm.esriHSVAlgorithm)
            {
                double h1, s1, v1, h2, s2, v2;
                ToHsv(r1, g1, b1, out h1, out s1, out v1);
                ToHsv(r2, g2, b2, out h2, out s2, out v2);
                if (s1 == 0) h1 = h2;
                if (s2 == 0) h2 = h1;
                double dh = h2 - h1;
                if (dh > 180) dh -= 360;
                if (dh < -180) dh += 360;
                double h = (h1 + dh * t + 360) % 360, s = s1 + (s2 - s1) * t, v = v1 + (v2 - v1) * t;
                double r, g, bl;
                FromHsv(h, s, v, out r, out g, out bl);
                return RgbColorClass.FromRgb((int)Math.Round(r), (int)Math.Round(g), (int)Math.Round(bl));
            }
            // In this stub, every algorithm other than HSV blends straight in RGB, including
            // esriCIELabAlgorithm and esriLabLChAlgorithm; ArcObjects interpolates those two in
            // the CIE Lab and LCh colour spaces.
            return RgbColorClass.FromRgb((int)Math.Round(r1 + (r2 - r1) * t), (int)Math.Round(g1 + (g2 - g1) * t), (int)Math.Round(b1 + (b2 - b1) * t));
        }

        private static void ToHsv(double r, double g, double b, out double h, out double s, out double v)
        {
            double max = Math.Max(r, Math.Max(g, b)), min = Math.Min(r, Math.Min(g, b)), d = max - min;
            v = max;
            s = max == 0 ? 0 : d / max;
            if (d == 0) h = 0;
            else if (max == r) h = 60 * (((g - b) / d) % 6);
            else if (max == g) h = 60 * ((b - r) / d + 2);
            else h = 60 * ((r - g) / d + 4);
            if (h < 0) h += 360;
        }

        private static void FromHsv(double h, double s, double v, out double r, out double g, out double b)
        {
            double c = v * s, x = c * (1 - Math.Abs((h / 60) % 2 - 1)), m = v - c;
            double[] rgb;
            if (h < 60) rgb = new[] { c, x, 0.0 };
            else if (h < 120) rgb = new[] { x, c, 0.0 };
            else if (h < 180) rgb = new[] { 0.0, c, x };
            else if (h < 240) rgb = new[] { 0.0, x, c };
            else if (h < 300) rgb = new[] { x, 0.0, c };
            else rgb = new[] { c, 0.0, x };
            r = rgb[0] + m;
            g = rgb[1] + m;
            b = rgb[2] + m;
        }
    }

    [ComImport, Guid("9E3B1F7A-4C2D-4B86-A5E1-3D8C6F2A9B17"), CoClass(typeof(AlgorithmicColorRampClass))]
    public partial interface AlgorithmicColorRamp : IAlgorithmicColorRamp { }

    public partial class AlgorithmicColorRampClass : ColorRampBase, AlgorithmicColorRamp
    {
        public IColor FromColor { get; set; }
        public IColor ToColor { get; set; }
        public esriColorRampAlgorithm Algorithm { get; set; } = esriColorRampAlgorithm.esriHSVAlgorithm;

        protected override List<IColor> Compute(int size)
        {
            List<IColor> list = new List<IColor>();
            if (FromColor == null || ToColor == null) return list;
            for (int i = 0; i < size; i++) list.Add(Blend(FromColor, ToColor, size == 1 ? 0 : (double)i / (size - 1), Algorithm));
            return list;
        }
    }

    [ComImport, Guid("1C7E4A2B-8D3F-4F59-B2C6-5A9E1D3B7C84"), CoClass(typeof(MultiPartColorRampClass))]
    public partial interface MultiPartColorRamp : IMultiPartColorRamp { }

    /// <summary>Ramps joined end to end; the colours are shared out evenly between the parts.</summary>
    public partial class MultiPartColorRampClass : ColorRampBase, MultiPartColorRamp
    {
        private readonly List<IColorRamp> m_ramps = new List<IColorRamp>();
        public int NumberOfRamps { get { return m_ramps.Count; } }
        public IColorRamp get_Ramp(int index) { return m_ramps[index]; }
        public void AddRamp(IColorRamp ramp) { m_ramps.Add(ramp); }
        public void DeleteRamp(int index) { m_ramps.RemoveAt(index); }

        protected override List<IColor> Compute(int size)
        {
            List<IColor> list = new List<IColor>();
            if (m_ramps.Count == 0) return list;
            for (int i = 0; i < size; i++)
            {
                double pos = size == 1 ? 0 : (double)i / (size - 1) * m_ramps.Count;
                int part = Math.Min((int)pos, m_ramps.Count - 1);
                IAlgorithmicColorRamp r = m_ramps[part] as IAlgorithmicColorRamp;
                if (r != null)
                {
                    list.Add(Blend(r.FromColor, r.ToColor, pos - part, r.Algorithm));
                }
                else
                {
                    IColorRamp other = m_ramps[part];
                    bool ok;
                    if (other.Size < 2) other.Size = 2;
                    other.CreateRamp(out ok);
                    list.Add(other.get_Color((int)Math.Round((pos - part) * (other.Size - 1))));
                }
            }
            return list;
        }
    }

    // ----- symbols -----

    public partial interface ISymbol
    {
        int ROP2 { get; set; }
        void SetupDC(int hDC, ITransformation Transformation);
        void ResetDC();
        void Draw(IGeometry Geometry);
    }

    public partial interface ITransformation { }

    public partial interface IMarkerSymbol
    {
        IColor Color { get; set; }
        double Size { get; set; }
        double Angle { get; set; }
        double XOffset { get; set; }
        double YOffset { get; set; }
    }

    public partial interface ISimpleMarkerSymbol : IMarkerSymbol
    {
        esriSimpleMarkerStyle Style { get; set; }
        bool Outline { get; set; }
        IColor OutlineColor { get; set; }
        double OutlineSize { get; set; }
    }

    public partial interface IArrowMarkerSymbol : IMarkerSymbol
    {
        double Length { get; set; }
        double Width { get; set; }
        esriArrowMarkerStyle Style { get; set; }
    }

    public partial interface ILineSymbol
    {
        IColor Color { get; set; }
        double Width { get; set; }
    }

    public partial interface ISimpleLineSymbol : ILineSymbol
    {
        esriSimpleLineStyle Style { get; set; }
    }

    public partial interface ICartographicLineSymbol : ILineSymbol
    {
        esriLineCapStyle Cap { get; set; }
        esriLineJoinStyle Join { get; set; }
        double MiterLimit { get; set; }
    }

    public partial interface ILineProperties
    {
        ILineDecoration LineDecoration { get; set; }
        double Offset { get; set; }
        bool DecorationOnTop { get; set; }
    }

    public partial interface ILineDecorationElement { }

    public partial interface ILineDecoration
    {
        int ElementCount { get; }
        ILineDecorationElement get_Element(int index);
        void AddElement(ILineDecorationElement element);
        void DeleteElement(int index);
        void ClearElements();
    }

    public partial interface ISimpleLineDecorationElement : ILineDecorationElement
    {
        IMarkerSymbol MarkerSymbol { get; set; }
        int PositionCount { get; }
        double get_Position(int index);
        void AddPosition(double position);
        void ClearPositions();
        bool FlipAll { get; set; }
        bool FlipFirst { get; set; }
        bool PositionAsRatio { get; set; }
        bool Rotate { get; set; }
    }

    public partial interface IFillSymbol
    {
        IColor Color { get; set; }
        ILineSymbol Outline { get; set; }
    }

    public partial interface ISimpleFillSymbol : IFillSymbol
    {
        esriSimpleFillStyle Style { get; set; }
    }

    /// <summary>Common part of the symbols: drawing is plain (there is no screen renderer here).</summary>
    public abstract partial class SymbolBase : StandInObject, ISymbol, IClone
    {
        public int ROP2 { get; set; } = 13;
        /// <summary>
        /// SetupDC, ResetDC and Draw do nothing in this stub. In ArcObjects, SetupDC prepares the
        /// device context, Draw renders the geometry on it with this symbol, and ResetDC restores
        /// the context.
        /// </summary>
        public void SetupDC(int hDC, ITransformation Transformation) { }
        public void ResetDC() { }
        public void Draw(IGeometry Geometry) { }
        public IClone Clone() { return (IClone)ObjectGraph.DeepCopy(this); }
        public void Assign(IClone src) { ObjectGraph.CopyInto(src, this); }
        public bool IsEqual(IClone other) { return other != null && other.GetType() == GetType() && ObjectGraph.ToXml(other) == ObjectGraph.ToXml(this); }
        public bool IsIdentical(IClone other) { return ReferenceEquals(this, other); }
    }

    public abstract partial class MarkerSymbolBase : SymbolBase, IMarkerSymbol
    {
        private IColor m_color = RgbColorClass.FromRgb(0, 0, 0);
        /// <summary>Set by value, as ArcObjects does: the symbol keeps a copy of the colour it is given.</summary>
        public IColor Color { get { return m_color; } set { m_color = value is IClone ? (IColor)((IClone)value).Clone() : value; } }
        public double Size { get; set; } = 8;
        public double Angle { get; set; }
        public double XOffset { get; set; }
        public double YOffset { get; set; }
    }

    [ComImport, Guid("6A1F3D8C-2B9E-4C57-8D4A-1E7B3C9F5A26"), CoClass(typeof(SimpleMarkerSymbolClass))]
    public partial interface SimpleMarkerSymbol : ISimpleMarkerSymbol { }

    public partial class SimpleMarkerSymbolClass : MarkerSymbolBase, SimpleMarkerSymbol
    {
        public esriSimpleMarkerStyle Style { get; set; }
        public bool Outline { get; set; }
        public IColor OutlineColor { get; set; } = RgbColorClass.FromRgb(0, 0, 0);
        public double OutlineSize { get; set; } = 1;
    }

    public partial class ArrowMarkerSymbolClass : MarkerSymbolBase, IArrowMarkerSymbol
    {
        public double Length { get; set; } = 8;
        public double Width { get; set; } = 6;
        public esriArrowMarkerStyle Style { get; set; }
    }

    public abstract partial class LineSymbolBase : SymbolBase, ILineSymbol
    {
        /// <summary>
        /// This line symbol keeps the colour object it is given, and so does the fill symbol,
        /// whereas ArcObjects copies the colour on set, as MarkerSymbolBase does here.
        /// </summary>
        public IColor Color { get; set; } = RgbColorClass.FromRgb(0, 0, 0);
        public double Width { get; set; } = 1;
    }

    [ComImport, Guid("3E8B5A1D-7C2F-4A96-B3D1-9F4C2E7A6B58"), CoClass(typeof(SimpleLineSymbolClass))]
    public partial interface SimpleLineSymbol : ISimpleLineSymbol { }

    public partial class SimpleLineSymbolClass : LineSymbolBase, SimpleLineSymbol
    {
        public esriSimpleLineStyle Style { get; set; }
    }

    public partial class CartographicLineSymbolClass : LineSymbolBase, ICartographicLineSymbol, ILineProperties
    {
        public esriLineCapStyle Cap { get; set; }
        public esriLineJoinStyle Join { get; set; }
        public double MiterLimit { get; set; } = 2;
        public ILineDecoration LineDecoration { get; set; }
        public double Offset { get; set; }
        public bool DecorationOnTop { get; set; }
    }

    public partial class LineDecorationClass : StandInObject, ILineDecoration, IClone
    {
        private readonly List<ILineDecorationElement> m_elements = new List<ILineDecorationElement>();
        public int ElementCount { get { return m_elements.Count; } }
        public ILineDecorationElement get_Element(int index) { return m_elements[index]; }
        public void AddElement(ILineDecorationElement element) { m_elements.Add(element); }
        public void DeleteElement(int index) { m_elements.RemoveAt(index); }
        public void ClearElements() { m_elements.Clear(); }
        public IClone Clone() { return (IClone)ObjectGraph.DeepCopy(this); }
        public void Assign(IClone src) { ObjectGraph.CopyInto(src, this); }
        public bool IsEqual(IClone other) { return other is LineDecorationClass && ((LineDecorationClass)other).ElementCount == ElementCount; }
        public bool IsIdentical(IClone other) { return ReferenceEquals(this, other); }
    }

    public partial class SimpleLineDecorationElementClass : StandInObject, ISimpleLineDecorationElement
    {
        private readonly List<double> m_positions = new List<double>();
        public IMarkerSymbol MarkerSymbol { get; set; }
        public int PositionCount { get { return m_positions.Count; } }
        public double get_Position(int index) { return m_positions[index]; }
        public void AddPosition(double position) { m_positions.Add(position); }
        public void ClearPositions() { m_positions.Clear(); }
        public bool FlipAll { get; set; }
        public bool FlipFirst { get; set; }
        public bool PositionAsRatio { get; set; } = true;
        public bool Rotate { get; set; } = true;
    }

    public abstract partial class FillSymbolBase : SymbolBase, IFillSymbol
    {
        public IColor Color { get; set; } = RgbColorClass.FromRgb(128, 128, 128);
        public ILineSymbol Outline { get; set; } = new SimpleLineSymbolClass();
    }

    [ComImport, Guid("8D2A6E3C-1F7B-4D85-9A2E-4C6B8F1D3E79"), CoClass(typeof(SimpleFillSymbolClass))]
    public partial interface SimpleFillSymbol : ISimpleFillSymbol { }

    public partial class SimpleFillSymbolClass : FillSymbolBase, SimpleFillSymbol
    {
        public esriSimpleFillStyle Style { get; set; }
    }

    // ----- display -----

    public partial interface IDisplayTransformation
    {
        tagRECT DeviceFrame { get; set; }
        IEnvelope VisibleBounds { get; set; }
        IEnvelope Bounds { get; set; }
        IPoint ToMapPoint(int X, int Y);
        void FromMapPoint(IPoint mapPoint, out int X, out int Y);
        double ToPoints(double dist);
        double FromPoints(double dist);
        void TransformRect(IEnvelope mapRect, ref tagRECT deviceRect, int Options);
        double Resolution { get; set; }
        esriUnits Units { get; set; }
        ISpatialReference SpatialReference { get; set; }
    }

    /// <summary>Maps device pixels (DeviceFrame) to map units (VisibleBounds), y running down on the device.</summary>
    public partial class DisplayTransformationClass : StandInObject, IDisplayTransformation
    {
        private tagRECT m_frame = new tagRECT { left = 0, top = 0, right = 800, bottom = 600 };
        private IEnvelope m_visible;

        public DisplayTransformationClass()
        {
            EnvelopeClass e = new EnvelopeClass();
            e.PutCoords(0, 0, 800, 600);
            m_visible = e;
            Bounds = (IEnvelope)e.Clone();
        }

        public tagRECT DeviceFrame { get { return m_frame; } set { m_frame = value; } }
        public IEnvelope VisibleBounds { get { return (IEnvelope)((IClone)m_visible).Clone(); } set { m_visible = (IEnvelope)((IClone)value).Clone(); } }
        public IEnvelope Bounds { get; set; }
        public double Resolution { get; set; } = 96;
        public esriUnits Units { get; set; } = esriUnits.esriMeters;
        public ISpatialReference SpatialReference { get; set; }

        private double ScaleX { get { return m_visible.Width / Math.Max(1, m_frame.right - m_frame.left); } }
        private double ScaleY { get { return m_visible.Height / Math.Max(1, m_frame.bottom - m_frame.top); } }

        public IPoint ToMapPoint(int X, int Y)
        {
            PointClass p = new PointClass();
            p.PutCoords(m_visible.XMin + (X - m_frame.left) * ScaleX, m_visible.YMax - (Y - m_frame.top) * ScaleY);
            p.SpatialReference = SpatialReference;
            return p;
        }

        public void FromMapPoint(IPoint mapPoint, out int X, out int Y)
        {
            X = m_frame.left + (int)Math.Round((mapPoint.X - m_visible.XMin) / ScaleX);
            Y = m_frame.top + (int)Math.Round((m_visible.YMax - mapPoint.Y) / ScaleY);
        }

        public double ToPoints(double dist) { return dist / ScaleX * 72.0 / Resolution; }
        public double FromPoints(double dist) { return dist * Resolution / 72.0 * ScaleX; }

        public void TransformRect(IEnvelope mapRect, ref tagRECT deviceRect, int Options)
        {
            esriDisplayTransformationEnum o = (esriDisplayTransformationEnum)Options;
            if ((o & esriDisplayTransformationEnum.esriTransformToDevice) != 0)
            {
                PointClass ll = new PointClass(), ur = new PointClass();
                ll.PutCoords(mapRect.XMin, mapRect.YMin);
                ur.PutCoords(mapRect.XMax, mapRect.YMax);
                int x1, y1, x2, y2;
                FromMapPoint(ll, out x1, out y1);
                FromMapPoint(ur, out x2, out y2);
                deviceRect = new tagRECT { left = x1, bottom = y1, right = x2, top = y2 };
            }
            else
            {
                IPoint a = ToMapPoint(deviceRect.left, deviceRect.bottom), b = ToMapPoint(deviceRect.right, deviceRect.top);
                mapRect.PutCoords(a.X, a.Y, b.X, b.Y);
            }
        }
    }

    public partial interface IDisplay
    {
        IDisplayTransformation DisplayTransformation { get; set; }
        int hDC { get; }
        void StartDrawing(int hDC, short cacheID);
        void FinishDrawing();
        void SetSymbol(ISymbol sym);
        void DrawPoint(IGeometry Point);
        void DrawPolyline(IGeometry polyline);
        void DrawPolygon(IGeometry polygon);
    }

    public partial interface IScreenDisplay : IDisplay
    {
        int hWnd { get; set; }
        void Invalidate(IEnvelope rect, bool erase, short cacheID);
        void UpdateWindow();
    }

    /// <summary>The screen display: holds its transformation; drawing calls are recorded (Display.Recording.cs).</summary>
    public partial class ScreenDisplayClass : StandInObject, IScreenDisplay
    {
        public IDisplayTransformation DisplayTransformation { get; set; } = new DisplayTransformationClass();
        /// <summary>
        /// hDC is always 0 in this stub; in ArcObjects it is the device context the display draws
        /// on between StartDrawing and FinishDrawing.
        /// </summary>
        public int hDC { get { return 0; } }
        public int hWnd { get; set; }
        /// <summary>
        /// StartDrawing only clears the record of drawing calls, and the Draw methods below add to
        /// that record instead of painting; ArcObjects paints them on the device context.
        /// </summary>
        public void StartDrawing(int hDC, short cacheID) { Drawn.Clear(); }
        public void FinishDrawing() { }
        public void SetSymbol(ISymbol sym) { m_symbol = sym; }
        public void DrawPoint(IGeometry Point) { Record("Point", Point, null); }
        public void DrawPolyline(IGeometry polyline) { Record("Polyline", polyline, null); }
        public void DrawPolygon(IGeometry polygon) { Record("Polygon", polygon, null); }
        /// <summary>
        /// Invalidate and UpdateWindow do nothing in this stub; in ArcObjects they mark an area of
        /// the window for redrawing and then redraw it.
        /// </summary>
        public void Invalidate(IEnvelope rect, bool erase, short cacheID) { }
        public void UpdateWindow() { }
    }

    // ----- cancel tracker -----

    [ComImport, Guid("2D9F6B3E-5A1C-4E78-B4F2-8C3A1D7E9B65"), CoClass(typeof(CancelTrackerClass))]
    public partial interface CancelTracker : ITrackCancel { }

    /// <summary>Continue() is true until Cancel() is called (or the progress dialog's cancel).</summary>
    public partial class CancelTrackerClass : StandInObject, CancelTracker
    {
        private bool m_cancelled;
        /// <summary>
        /// CancelOnClick and CancelOnKeyPress are stored here, but Continue ignores them, and
        /// StartTimer and StopTimer do nothing; in ArcObjects, with these set, a click or key press
        /// makes Continue return false.
        /// </summary>
        public bool CancelOnClick { get; set; }
        public bool CancelOnKeyPress { get; set; }
        public int CheckTime { get; set; }
        public IProgressor Progressor { get; set; }
        public bool Continue() { return !m_cancelled; }
        public void Cancel() { m_cancelled = true; }
        public void Reset() { m_cancelled = false; }
        public void StartTimer(int hWnd, int Milliseconds) { }
        public void StopTimer() { }
    }

    // ----- style gallery (implementation: Framework.StyleGalleryClass) -----

    public partial interface IStyleGalleryItem
    {
        string Name { get; set; }
        string Category { get; set; }
        object Item { get; set; }
        int ID { get; }
    }

    public partial class StyleGalleryItemClass : StandInObject, IStyleGalleryItem
    {
        private static int s_ids;
        private readonly int m_id = ++s_ids;
        public string Name { get; set; }
        public string Category { get; set; }
        public object Item { get; set; }
        public int ID { get { return m_id; } }
    }

    public partial interface IEnumStyleGalleryItem
    {
        IStyleGalleryItem Next();
        void Reset();
    }

    public partial class EnumStyleGalleryItemClass : StandInObject, IEnumStyleGalleryItem
    {
        private readonly List<IStyleGalleryItem> m_items;
        private int m_pos;
        public EnumStyleGalleryItemClass(IEnumerable<IStyleGalleryItem> items) { m_items = items.ToList(); }
        public IStyleGalleryItem Next() { return m_pos < m_items.Count ? m_items[m_pos++] : null; }
        public void Reset() { m_pos = 0; }
    }

    public partial interface IStyleGallery
    {
        IEnumStyleGalleryItem get_Items(string ClassName, string styleSet, string Category);
        void AddItem(IStyleGalleryItem item);
        void RemoveItem(IStyleGalleryItem item);
        void Clear();
    }

    public partial interface IStyleGalleryStorage
    {
        string TargetFile { get; set; }
        string DefaultStylePath { get; }
        int FileCount { get; }
        string get_File(int index);
        void AddFile(string Path);
        void RemoveFile(string Path);
    }
}
