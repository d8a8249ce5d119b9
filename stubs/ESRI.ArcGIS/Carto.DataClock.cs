// Stand-in for the ArcObjects page layout behaviour the data-clock window and picture rely on
// (esriCarto PageLayout / MapFrame in esriControls PageLayoutControl): the map of the control's map
// frame has a display transformation tied to the frame, so its map bounds, widened or heightened
// about their centre to the frame's shape (one scale across and down, as a map frame draws), fill
// the pixels the page display gives the frame's rectangle (map points, page points and control
// pixels then agree, as in layout view).
using System;
using System.Linq;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Carto
{
    /// <summary>The display transformation of a map frame's map (see the file comment).</summary>
    public partial class MapFrameDisplayTransformation : DisplayTransformationClass, IDisplayTransformation
    {
        private readonly IMapFrame m_frame;
        private readonly IActiveView m_page;

        internal MapFrameDisplayTransformation(IMapFrame frame, IActiveView page)
        {
            m_frame = frame;
            m_page = page;
        }

        /// <summary>Ties the map of the layout's first map frame to that frame.</summary>
        internal static void Attach(PageLayoutClass layout)
        {
            IMapFrame frame = layout.AllElements.OfType<IMapFrame>().FirstOrDefault();
            IActiveView map = frame == null ? null : frame.Map as IActiveView;
            if (map != null) map.ScreenDisplay.DisplayTransformation = new MapFrameDisplayTransformation(frame, layout);
        }

        /// <summary>Device frame = the frame's rectangle in the page display; visible bounds = the map bounds.</summary>
        private void Sync()
        {
            IGeometry g = m_frame.Geometry;
            if (g == null || g.IsEmpty) return;
            IEnvelope box = g.Envelope;
            IDisplayTransformation page = m_page.ScreenDisplay.DisplayTransformation;
            int l, t, r, b;
            page.FromMapPoint(new PointClass { X = box.XMin, Y = box.YMax }, out l, out t);
            page.FromMapPoint(new PointClass { X = box.XMax, Y = box.YMin }, out r, out b);
            base.DeviceFrame = new tagRECT { left = l, top = t, right = r, bottom = b };
            base.VisibleBounds = Fitted(m_frame.MapBounds, base.DeviceFrame);
        }

        /// <summary>The bounds grown about their centre to the shape of the pixel rectangle.</summary>
        internal static IEnvelope Fitted(IEnvelope bounds, tagRECT px)
        {
            double w = Math.Abs(px.right - px.left), h = Math.Abs(px.bottom - px.top);
            if (bounds == null || bounds.IsEmpty || w < 1 || h < 1 || bounds.Width <= 0 || bounds.Height <= 0) return bounds;
            double scale = Math.Max(bounds.Width / w, bounds.Height / h), cx = (bounds.XMin + bounds.XMax) / 2, cy = (bounds.YMin + bounds.YMax) / 2;
            EnvelopeClass e = new EnvelopeClass();
            e.PutCoords(cx - w * scale / 2, cy - h * scale / 2, cx + w * scale / 2, cy + h * scale / 2);
            e.SpatialReference = bounds.SpatialReference;
            return e;
        }

        public new tagRECT DeviceFrame { get { Sync(); return base.DeviceFrame; } set { base.DeviceFrame = value; } }
        public new IEnvelope VisibleBounds { get { Sync(); return base.VisibleBounds; } set { base.VisibleBounds = value; } }
        public new IPoint ToMapPoint(int X, int Y) { Sync(); return base.ToMapPoint(X, Y); }
        public new void FromMapPoint(IPoint mapPoint, out int X, out int Y) { Sync(); base.FromMapPoint(mapPoint, out X, out Y); }
        public new double ToPoints(double dist) { Sync(); return base.ToPoints(dist); }
        public new double FromPoints(double dist) { Sync(); return base.FromPoints(dist); }
        public new void TransformRect(IEnvelope mapRect, ref tagRECT deviceRect, int Options) { Sync(); base.TransformRect(mapRect, ref deviceRect, Options); }
    }
}
