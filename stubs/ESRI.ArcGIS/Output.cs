// Stand-in for ArcObjects esriOutput (ESRI.ArcGIS.Output) and for IActiveView.Output: an exporter
// holds its file name, resolution and pixel bounds; StartExporting gives a device handle whose
// picture the active view draws into (System.Drawing: feature layers with their renderer's fill,
// line and marker colours, text, groups, legends), and FinishExporting writes the file in its format
// (BMP, JPEG, GIF, PNG, TIFF as images; SVG, PDF, PostScript/AI and EMF with the picture embedded).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Output
{
    public partial interface IExport
    {
        string ExportFileName { get; set; }
        double Resolution { get; set; }
        IEnvelope PixelBounds { get; set; }
        string Name { get; }
        string Filter { get; }
        int StartExporting();
        void FinishExporting();
        void Cleanup();
    }

    public partial interface ISettingsInRegistry
    {
        void RestoreForCurrentUser(string Path);
        void StoreForCurrentUser(string Path);
    }

    /// <summary>Common part of the exporters (see the file comment).</summary>
    public abstract partial class ExportBase : StandInObject, IExport, ISettingsInRegistry
    {
        private static readonly Dictionary<int, Graphics> s_devices = new Dictionary<int, Graphics>();
        private static int s_nextDevice = 1000;
        private Bitmap m_bitmap;
        private Graphics m_graphics;
        private int m_device;

        public string ExportFileName { get; set; }
        public double Resolution { get; set; } = 96;
        public IEnvelope PixelBounds { get; set; }
        public abstract string Name { get; }
        public abstract string Filter { get; }
        /// <summary>
        /// Path is ignored here: restoring only puts Resolution back to 96, and StoreForCurrentUser
        /// does nothing at all. ArcObjects exporters read and write their settings under the
        /// registry path given.
        /// </summary>
        public void RestoreForCurrentUser(string Path) { Resolution = 96; }
        public void StoreForCurrentUser(string Path) { }

        /// <summary>The drawing surface of a device handle from StartExporting.</summary>
        internal static Graphics Device(int hDC)
        {
            lock (s_devices)
            {
                Graphics g;
                if (!s_devices.TryGetValue(hDC, out g)) throw new COMException("Not an export device.", unchecked((int)0x80070006));
                return g;
            }
        }

        /// <summary>
        /// The number returned is only a key that Device looks up in s_devices. It is not a Windows
        /// device context as in ArcObjects, so it works with the Output methods in this file but
        /// not with GDI calls.
        /// </summary>
        public int StartExporting()
        {
            if (string.IsNullOrEmpty(ExportFileName)) throw new COMException("The export file name is not set.", unchecked((int)0x80040701));
            IEnvelope b = PixelBounds;
            int w = b == null ? 800 : (int)Math.Max(1, Math.Round(Math.Abs(b.Width)));
            int h = b == null ? 600 : (int)Math.Max(1, Math.Round(Math.Abs(b.Height)));
            Cleanup();
            m_bitmap = new Bitmap(w, h, PixelFormat.Format24bppRgb);
            m_bitmap.SetResolution((float)Resolution, (float)Resolution);
            m_graphics = Graphics.FromImage(m_bitmap);
            m_graphics.Clear(Color.White);
            m_graphics.SmoothingMode = SmoothingMode.AntiAlias;
            lock (s_devices)
            {
                m_device = ++s_nextDevice;
                s_devices[m_device] = m_graphics;
            }
            return m_device;
        }

        public void FinishExporting()
        {
            if (m_bitmap == null) throw new COMException("StartExporting was not called.", unchecked((int)0x80040702));
            m_graphics.Flush();
            string path = Geodatabase.WorkspaceClass.LocalPath(ExportFileName);
            string dir = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path));
            if (!Directory.Exists(dir)) throw new COMException("The folder " + dir + " does not exist.", unchecked((int)0x80040703));
            using (FileStream fs = File.Create(path)) Write(m_bitmap, fs);
        }

        public void Cleanup()
        {
            lock (s_devices) s_devices.Remove(m_device);
            if (m_graphics != null) m_graphics.Dispose();
            if (m_bitmap != null) m_bitmap.Dispose();
            m_graphics = null;
            m_bitmap = null;
        }

        /// <summary>Writes the picture in the exporter's format.</summary>
        protected abstract void Write(Bitmap picture, Stream output);

        protected static byte[] Encode(Bitmap picture, ImageFormat format)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                picture.Save(ms, format);
                return ms.ToArray();
            }
        }
    }

    public abstract partial class ImageExportBase : ExportBase
    {
        protected abstract ImageFormat Format { get; }
        protected override void Write(Bitmap picture, Stream output) { picture.Save(output, Format); }
    }

    public partial class ExportBMPClass : ImageExportBase { public override string Name { get { return "BMP"; } } public override string Filter { get { return "BMP (*.bmp)|*.bmp"; } } protected override ImageFormat Format { get { return ImageFormat.Bmp; } } }
    public partial class ExportJPEGClass : ImageExportBase { public override string Name { get { return "JPEG"; } } public override string Filter { get { return "JPEG (*.jpg)|*.jpg"; } } protected override ImageFormat Format { get { return ImageFormat.Jpeg; } } }
    public partial class ExportGIFClass : ImageExportBase { public override string Name { get { return "GIF"; } } public override string Filter { get { return "GIF (*.gif)|*.gif"; } } protected override ImageFormat Format { get { return ImageFormat.Gif; } } }
    public partial class ExportPNGClass : ImageExportBase { public override string Name { get { return "PNG"; } } public override string Filter { get { return "PNG (*.png)|*.png"; } } protected override ImageFormat Format { get { return ImageFormat.Png; } } }
    public partial class ExportTIFFClass : ImageExportBase { public override string Name { get { return "TIFF"; } } public override string Filter { get { return "TIFF (*.tif)|*.tif"; } } protected override ImageFormat Format { get { return ImageFormat.Tiff; } } }

    /// <summary>SVG with the picture as an embedded PNG.</summary>
    public partial class ExportSVGClass : ExportBase
    {
        public override string Name { get { return "SVG"; } }
        public override string Filter { get { return "SVG (*.svg)|*.svg"; } }

        protected override void Write(Bitmap picture, Stream output)
        {
            string svg = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<svg xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" width=\"" + picture.Width + "\" height=\"" + picture.Height + "\">\n"
                + "<image width=\"" + picture.Width + "\" height=\"" + picture.Height + "\" xlink:href=\"data:image/png;base64," + Convert.ToBase64String(Encode(picture, ImageFormat.Png)) + "\"/>\n</svg>\n";
            byte[] b = Encoding.UTF8.GetBytes(svg);
            output.Write(b, 0, b.Length);
        }
    }

    /// <summary>A one-page PDF showing the picture (a JPEG image) at the export resolution.</summary>
    public partial class ExportPDFClass : ExportBase
    {
        public override string Name { get { return "PDF"; } }
        public override string Filter { get { return "PDF (*.pdf)|*.pdf"; } }

        /// <summary>
        /// The whole page becomes one JPEG image, so text and shapes end up as pixels. ArcObjects
        /// PDF export writes them as vector graphics.
        /// </summary>
        protected override void Write(Bitmap picture, Stream output)
        {
            byte[] jpeg = Encode(picture, ImageFormat.Jpeg);
            double w = picture.Width * 72.0 / Resolution, h = picture.Height * 72.0 / Resolution;
            string ws = w.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture), hs = h.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
            string content = "q " + ws + " 0 0 " + hs + " 0 0 cm /Im0 Do Q";
            List<long> offsets = new List<long>();
            MemoryStream pdf = new MemoryStream();
            Action<string> put = s => { byte[] b = Encoding.ASCII.GetBytes(s); pdf.Write(b, 0, b.Length); };
            put("%PDF-1.4\n");
            offsets.Add(pdf.Position); put("1 0 obj << /Type /Catalog /Pages 2 0 R >> endobj\n");
            offsets.Add(pdf.Position); put("2 0 obj << /Type /Pages /Kids [3 0 R] /Count 1 >> endobj\n");
            offsets.Add(pdf.Position); put("3 0 obj << /Type /Page /Parent 2 0 R /MediaBox [0 0 " + ws + " " + hs + "] /Resources << /XObject << /Im0 4 0 R >> >> /Contents 5 0 R >> endobj\n");
            offsets.Add(pdf.Position); put("4 0 obj << /Type /XObject /Subtype /Image /Width " + picture.Width + " /Height " + picture.Height + " /ColorSpace /DeviceRGB /BitsPerComponent 8 /Filter /DCTDecode /Length " + jpeg.Length + " >>\nstream\n");
            pdf.Write(jpeg, 0, jpeg.Length); put("\nendstream endobj\n");
            offsets.Add(pdf.Position); put("5 0 obj << /Length " + content.Length + " >>\nstream\n" + content + "\nendstream endobj\n");
            long xref = pdf.Position;
            StringBuilder sb = new StringBuilder("xref\n0 6\n0000000000 65535 f \n");
            foreach (long o in offsets) sb.Append(o.ToString("D10")).Append(" 00000 n \n");
            sb.Append("trailer << /Size 6 /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            put(sb.ToString());
            pdf.WriteTo(output);
        }
    }

    /// <summary>Encapsulated PostScript showing the picture (an RGB image in hex).</summary>
    public partial class ExportPSClass : ExportBase
    {
        public override string Name { get { return "PostScript"; } }
        public override string Filter { get { return "PostScript (*.ps;*.eps)|*.ps;*.eps"; } }

        protected override void Write(Bitmap picture, Stream output)
        {
            int w = picture.Width, h = picture.Height;
            int pw = (int)Math.Ceiling(w * 72.0 / Resolution), ph = (int)Math.Ceiling(h * 72.0 / Resolution);
            StringBuilder sb = new StringBuilder();
            sb.Append("%!PS-Adobe-3.0 EPSF-3.0\n%%BoundingBox: 0 0 ").Append(pw).Append(' ').Append(ph).Append("\n%%EndComments\n");
            sb.Append("gsave ").Append(pw).Append(' ').Append(ph).Append(" scale\n");
            sb.Append(w).Append(' ').Append(h).Append(" 8 [").Append(w).Append(" 0 0 -").Append(h).Append(" 0 ").Append(h).Append("]\n{currentfile ").Append(w * 3).Append(" string readhexstring pop} false 3 colorimage\n");
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    Color c = picture.GetPixel(x, y);
                    sb.Append(c.R.ToString("x2")).Append(c.G.ToString("x2")).Append(c.B.ToString("x2"));
                }
                sb.Append('\n');
            }
            sb.Append("grestore\nshowpage\n%%EOF\n");
            byte[] b = Encoding.ASCII.GetBytes(sb.ToString());
            output.Write(b, 0, b.Length);
        }
    }

    /// <summary>Adobe Illustrator output: the PostScript form.</summary>
    public partial class ExportAIClass : ExportPSClass
    {
        public override string Name { get { return "AI"; } }
        public override string Filter { get { return "AI (*.ai)|*.ai"; } }
    }

    /// <summary>An enhanced metafile with one record that stretches the picture (as a DIB) over the frame.</summary>
    public partial class ExportEMFClass : ExportBase
    {
        public override string Name { get { return "EMF"; } }
        public override string Filter { get { return "EMF (*.emf)|*.emf"; } }

        protected override void Write(Bitmap picture, Stream output)
        {
            int w = picture.Width, h = picture.Height, stride = ((w * 3 + 3) / 4) * 4;
            byte[] bits = new byte[stride * h];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    Color c = picture.GetPixel(x, h - 1 - y);
                    int o = y * stride + x * 3;
                    bits[o] = c.B; bits[o + 1] = c.G; bits[o + 2] = c.R;
                }
            }
            int mmW = (int)Math.Round(w * 2540.0 / Resolution), mmH = (int)Math.Round(h * 2540.0 / Resolution);
            MemoryStream body = new MemoryStream();
            BinaryWriter rec = new BinaryWriter(body);
            // EMR_STRETCHDIBITS (81)
            int bmiSize = 40, recSize = 80 + bmiSize + bits.Length;
            rec.Write(81); rec.Write(recSize);
            rec.Write(0); rec.Write(0); rec.Write(w - 1); rec.Write(h - 1);
            rec.Write(0); rec.Write(0); rec.Write(0); rec.Write(0); rec.Write(w); rec.Write(h);
            rec.Write(80); rec.Write(bmiSize); rec.Write(80 + bmiSize); rec.Write(bits.Length);
            rec.Write(0); rec.Write(0x00CC0020); rec.Write(w); rec.Write(h);
            rec.Write(40); rec.Write(w); rec.Write(h); rec.Write((short)1); rec.Write((short)24); rec.Write(0); rec.Write(bits.Length); rec.Write(0); rec.Write(0); rec.Write(0); rec.Write(0);
            rec.Write(bits);
            // EMR_EOF (14)
            rec.Write(14); rec.Write(20); rec.Write(0); rec.Write(16); rec.Write(20);
            rec.Flush();
            BinaryWriter o2 = new BinaryWriter(output);
            int headerSize = 88;
            o2.Write(1); o2.Write(headerSize);
            o2.Write(0); o2.Write(0); o2.Write(w - 1); o2.Write(h - 1);
            o2.Write(0); o2.Write(0); o2.Write(mmW); o2.Write(mmH);
            o2.Write(0x464D4520); o2.Write(0x00010000); o2.Write(headerSize + (int)body.Length); o2.Write(3);
            o2.Write((short)1); o2.Write((short)0); o2.Write(0); o2.Write(0); o2.Write(0);
            o2.Write(w); o2.Write(h); o2.Write((int)Math.Round(w * 25.4 / Resolution)); o2.Write((int)Math.Round(h * 25.4 / Resolution));
            o2.Write(body.ToArray());
            o2.Flush();
        }
    }
}

namespace ESRI.ArcGIS.Carto
{
    public partial interface IActiveView
    {
        void Output(int hDC, int Dpi, ref tagRECT pixelBounds, IEnvelope VisibleBounds, ITrackCancel TrackCancel);
    }

    public partial class MapClass
    {
        /// <summary>
        /// In this stub the map's Output never consults TrackCancel, so drawing a map cannot be
        /// stopped partway. In ArcObjects the track cancel can end the output, and
        /// PageLayoutClass.Output below checks it between elements.
        /// </summary>
        public void Output(int hDC, int Dpi, ref tagRECT pixelBounds, IEnvelope VisibleBounds, ITrackCancel TrackCancel)
        {
            ViewRenderer r = new ViewRenderer(global::ESRI.ArcGIS.Output.ExportBase.Device(hDC), pixelBounds, VisibleBounds ?? Extent, Dpi);
            r.DrawMap(this);
            Reset();
            for (IElement e = Next(); e != null; e = Next()) r.DrawElement(e);
        }
    }

    public partial class PageLayoutClass
    {
        public void Output(int hDC, int Dpi, ref tagRECT pixelBounds, IEnvelope VisibleBounds, ITrackCancel TrackCancel)
        {
            ViewRenderer r = new ViewRenderer(global::ESRI.ArcGIS.Output.ExportBase.Device(hDC), pixelBounds, VisibleBounds ?? Extent, Dpi);
            foreach (IElement e in m_graphics.Elements.ToList())
            {
                if (TrackCancel != null && !TrackCancel.Continue()) return;
                r.DrawElement(e);
            }
        }
    }

    /// <summary>Draws maps and elements from map (or page) units into a pixel rectangle.</summary>
    internal sealed class ViewRenderer
    {
        private readonly Graphics m_g;
        private readonly RectangleF m_px;
        private readonly IEnvelope m_view;
        private readonly int m_dpi;

        internal ViewRenderer(Graphics g, tagRECT px, IEnvelope view, int dpi)
        {
            m_g = g;
            m_px = RectangleF.FromLTRB(Math.Min(px.left, px.right), Math.Min(px.top, px.bottom), Math.Max(px.left, px.right), Math.Max(px.top, px.bottom));
            m_view = view;
            m_dpi = dpi <= 0 ? 96 : dpi;
        }

        private PointF ToPx(double x, double y)
        {
            double sx = m_px.Width / Math.Max(1e-12, m_view.Width), sy = m_px.Height / Math.Max(1e-12, m_view.Height);
            return new PointF((float)(m_px.Left + (x - m_view.XMin) * sx), (float)(m_px.Top + (m_view.YMax - y) * sy));
        }

        private static Color ColorOf(IColor c, Color fallback)
        {
            if (c == null || c.NullColor) return fallback;
            if (c.Transparency == 0) return Color.Transparent;
            int rgb = c.RGB;
            return Color.FromArgb(rgb & 0xFF, (rgb >> 8) & 0xFF, (rgb >> 16) & 0xFF);
        }

        internal void DrawMap(IMap map)
        {
            // Only visible feature layers that are not annotation layers are drawn here, and
            // raster and other kinds of layer are skipped. ArcObjects draws every visible layer.
            for (int i = map.LayerCount - 1; i >= 0; i--)
            {
                IGeoFeatureLayer layer = map.get_Layer(i) as IGeoFeatureLayer;
                if (layer == null || !layer.Visible || layer.DisplayFeatureClass == null || layer is IAnnotationLayer) continue;
                IFeatureCursor c = layer.SearchDisplayFeatures(null, false);
                for (IFeature f = c.NextFeature(); f != null; f = c.NextFeature())
                {
                    ISymbol s = layer.Renderer == null ? null : layer.Renderer.get_SymbolByFeature(f);
                    DrawGeometry(f.Shape, s);
                }
            }
        }

        private void DrawGeometry(IGeometry g, ISymbol symbol)
        {
            if (g == null || g.IsEmpty) return;
            NetTopologySuite.Geometries.Geometry n = GeometryBase.NtsOf(g);
            for (int i = 0; i < n.NumGeometries; i++)
            {
                NetTopologySuite.Geometries.Geometry part = n.GetGeometryN(i);
                if (part is NetTopologySuite.Geometries.Polygon)
                {
                    NetTopologySuite.Geometries.Polygon p = (NetTopologySuite.Geometries.Polygon)part;
                    using (GraphicsPath path = new GraphicsPath(FillMode.Alternate))
                    {
                        path.AddPolygon(p.ExteriorRing.Coordinates.Select(c => ToPx(c.X, c.Y)).ToArray());
                        foreach (NetTopologySuite.Geometries.LineString hole in p.InteriorRings) path.AddPolygon(hole.Coordinates.Select(c => ToPx(c.X, c.Y)).ToArray());
                        IFillSymbol fs = symbol as IFillSymbol;
                        // Every fill is a solid colour, so hatched, line, marker or picture fill
                        // symbols lose their pattern. ArcObjects draws those patterns.
                        using (Brush b = new SolidBrush(ColorOf(fs == null ? null : fs.Color, Color.LightGray))) m_g.FillPath(b, path);
                        using (Pen pen = new Pen(ColorOf(fs == null || fs.Outline == null ? null : fs.Outline.Color, Color.Black), 1)) m_g.DrawPath(pen, path);
                    }
                }
                else if (part is NetTopologySuite.Geometries.LineString)
                {
                    ILineSymbol ls = symbol as ILineSymbol;
                    PointF[] pts = part.Coordinates.Select(c => ToPx(c.X, c.Y)).ToArray();
                    if (pts.Length >= 2) using (Pen pen = new Pen(ColorOf(ls == null ? null : ls.Color, Color.Black), (float)Math.Max(1, (ls == null ? 1 : ls.Width) * m_dpi / 72.0))) m_g.DrawLines(pen, pts);
                }
                else
                {
                    // Each point becomes a filled circle in the symbol's colour, whatever the
                    // marker's style. ArcObjects draws the marker symbol's own shape.
                    IMarkerSymbol ms = symbol as IMarkerSymbol;
                    float size = (float)((ms == null ? 6 : ms.Size) * m_dpi / 72.0);
                    PointF pt = ToPx(part.Coordinate.X, part.Coordinate.Y);
                    using (Brush b = new SolidBrush(ColorOf(ms == null ? null : ms.Color, Color.Black))) m_g.FillEllipse(b, pt.X - size / 2, pt.Y - size / 2, size, size);
                }
            }
        }

        private Font FontOf(ITextSymbol s)
        {
            stdole.IFontDisp f = s == null ? null : s.Font;
            FontStyle style = FontStyle.Regular;
            if (f != null && f.Bold) style |= FontStyle.Bold;
            if (f != null && f.Italic) style |= FontStyle.Italic;
            if (f != null && f.Underline) style |= FontStyle.Underline;
            float px = (float)Math.Max(1, (s == null ? 10 : s.Size) * m_dpi / 72.0);
            return new Font(f == null ? "Arial" : f.Name, px, style, GraphicsUnit.Pixel);
        }

        private void DrawText(string text, ITextSymbol symbol, IGeometry at, bool centred)
        {
            if (string.IsNullOrEmpty(text) || at == null || at.IsEmpty) return;
            IEnvelope e = at.Envelope;
            PointF p = ToPx((e.XMin + e.XMax) / 2, (e.YMin + e.YMax) / 2);
            using (Font font = FontOf(symbol))
            using (Brush b = new SolidBrush(ColorOf(symbol == null ? null : symbol.Color, Color.Black)))
            using (StringFormat sf = new StringFormat { Alignment = centred ? StringAlignment.Center : StringAlignment.Near, LineAlignment = StringAlignment.Center })
            {
                m_g.DrawString(text, font, b, p, sf);
            }
        }

        /// <summary>
        /// Only map frames, text, groups and legend frames are drawn. Other elements, such as
        /// shapes, pictures, north arrows and scale bars, are skipped here, whereas ArcObjects
        /// draws each element on the page.
        /// </summary>
        internal void DrawElement(IElement e)
        {
            if (e is IMapFrame)
            {
                IMapFrame frame = (IMapFrame)e;
                if (e.Geometry == null || frame.Map == null) return;
                IEnvelope fe = e.Geometry.Envelope;
                PointF a = ToPx(fe.XMin, fe.YMax), b = ToPx(fe.XMax, fe.YMin);
                tagRECT inner = new tagRECT { left = (int)a.X, top = (int)a.Y, right = (int)b.X, bottom = (int)b.Y };
                GraphicsState state = m_g.Save();
                m_g.SetClip(RectangleF.FromLTRB(a.X, a.Y, b.X, b.Y));
                new ViewRenderer(m_g, inner, MapFrameDisplayTransformation.Fitted(frame.MapBounds, inner), m_dpi).DrawMap(frame.Map);
                m_g.Restore(state);
            }
            else if (e is ITextElement)
            {
                DrawText(((ITextElement)e).Text, ((ITextElement)e).Symbol, e.Geometry, true);
            }
            else if (e is IGroupElement)
            {
                IGroupElement g = (IGroupElement)e;
                for (int i = 0; i < g.ElementCount; i++) DrawElement(g.get_Element(i));
            }
            else if (e is IMapSurroundFrame && ((IMapSurroundFrame)e).MapSurround is LegendClass && e.Geometry != null)
            {
                DrawLegend((LegendClass)((IMapSurroundFrame)e).MapSurround, e.Geometry.Envelope);
            }
        }

        private void DrawLegend(LegendClass legend, IEnvelope box)
        {
            PointF p = ToPx(box.XMin, box.YMax);
            float line = (float)(14 * m_dpi / 72.0);
            using (Font title = FontOf(legend.Format.TitleSymbol))
            using (Font text = new Font("Arial", line * 0.7f, GraphicsUnit.Pixel))
            {
                if (legend.Format.ShowTitle)
                {
                    m_g.DrawString(legend.Title ?? "", title, Brushes.Black, p);
                    p.Y += title.GetHeight(m_g);
                }
                for (int i = 0; i < legend.ItemCount; i++)
                {
                    ILegendItem item = legend.get_Item(i);
                    if (item.ShowLayerName && item.Layer != null) { m_g.DrawString(item.Layer.Name, text, Brushes.Black, p); p.Y += line; }
                    IGeoFeatureLayer gl = item.Layer as IGeoFeatureLayer;
                    ILegendInfo info = gl == null ? null : gl.Renderer as ILegendInfo;
                    if (info == null) continue;
                    for (int g = 0; g < info.LegendGroupCount; g++)
                    {
                        ILegendGroup group = info.get_LegendGroup(g);
                        for (int c = 0; c < group.ClassCount; c++)
                        {
                            ILegendClass lc = group.get_Class(c);
                            IFillSymbol fs = lc.Symbol as IFillSymbol;
                            using (Brush b = new SolidBrush(ColorOf(fs == null ? null : fs.Color, Color.Gray))) m_g.FillRectangle(b, p.X, p.Y + line * 0.15f, line * 1.2f, line * 0.7f);
                            m_g.DrawRectangle(Pens.Black, p.X, p.Y + line * 0.15f, line * 1.2f, line * 0.7f);
                            m_g.DrawString(lc.Label ?? "", text, Brushes.Black, p.X + line * 1.6f, p.Y);
                            p.Y += line;
                        }
                    }
                }
            }
        }
    }
}
