// Stand-in for the ArcObjects geometry coclasses (PointClass, EnvelopeClass, LineClass, PathClass,
// RingClass, PolylineClass, PolygonClass, MultipointClass, GeometryBagClass). Coordinates are held
// here; topological and relational work (buffer, union, contains, distance, area, length) is done by
// NetTopologySuite. Projecting between different systems is plain: the geometry is re-tagged only.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;
using Nts = NetTopologySuite.Geometries;
using NetTopologySuite.Algorithm;

namespace ESRI.ArcGIS.Geometry
{
    /// <summary>Common base of the stand-in geometries.</summary>
    public abstract partial class GeometryBase : StandInObject, IGeometry, IClone, IRelationalOperator, IProximityOperator, ITopologicalOperator2, IZAware, IMAware
    {
        internal static readonly Nts.GeometryFactory Factory = new Nts.GeometryFactory();
        protected ISpatialReference m_spatialReference;

        public abstract esriGeometryType GeometryType { get; }
        public virtual esriGeometryDimension Dimension { get { return esriGeometryDimension.esriGeometry0Dimension; } }
        public ISpatialReference SpatialReference { get { return m_spatialReference; } set { m_spatialReference = value; } }
        public abstract bool IsEmpty { get; }
        public abstract void SetEmpty();
        public bool ZAware { get; set; }
        public bool MAware { get; set; }

        /// <summary>This geometry as a NetTopologySuite geometry.</summary>
        public abstract Nts.Geometry ToNts();

        /// <summary>Replaces this geometry's coordinates with those of an NTS geometry of the same kind.</summary>
        public abstract void SetFromNts(Nts.Geometry g);

        public virtual IEnvelope Envelope
        {
            get
            {
                EnvelopeClass env = new EnvelopeClass();
                env.SpatialReference = m_spatialReference;
                if (!IsEmpty)
                {
                    Nts.Envelope e = ToNts().EnvelopeInternal;
                    env.PutCoords(e.MinX, e.MinY, e.MaxX, e.MaxY);
                }
                return env;
            }
        }

        public void QueryEnvelope(IEnvelope outEnvelope)
        {
            IEnvelope e = Envelope;
            if (e.IsEmpty) outEnvelope.SetEmpty();
            else outEnvelope.PutCoords(e.XMin, e.YMin, e.XMax, e.YMax);
            outEnvelope.SpatialReference = m_spatialReference;
        }

        /// <summary>Plain projection: the geometry takes the new reference, coordinates unchanged.</summary>
        public virtual void Project(ISpatialReference newReferenceSystem)
        {
            m_spatialReference = newReferenceSystem;
        }

        /// <summary>
        /// Empty in this stub, so coordinates stay exactly as given; ArcObjects instead moves each
        /// vertex so that it can be represented at the precision of the geometry's spatial
        /// reference.
        /// </summary>
        public void SnapToSpatialReference() { }
        /// <summary>
        /// Empty in this stub, so longitudes are never shifted; ArcObjects moves the longitudes of
        /// a geographic geometry into one continuous 360-degree range where needed.
        /// </summary>
        public void GeoNormalize() { }

        // ----- IClone -----
        public virtual IClone Clone() { return (IClone)ObjectGraph.DeepCopy(this); }
        public void Assign(IClone src) { ObjectGraph.CopyInto(src, this); }
        public bool IsEqual(IClone other) { return other is IGeometry && ((IRelationalOperator)this).Equals((IGeometry)other); }
        public bool IsIdentical(IClone other) { return ReferenceEquals(this, other); }

        // ----- helpers -----
        internal static Nts.Geometry NtsOf(IGeometry g)
        {
            GeometryBase b = g as GeometryBase;
            if (b == null)
            {
                throw new ArgumentException("Not a stand-in geometry");
            }
            return b.ToNts();
        }

        /// <summary>A stand-in geometry for an NTS result; the preferred type decides polyline vs. polygon etc.</summary>
        public static IGeometry FromNts(Nts.Geometry g, esriGeometryType preferred, ISpatialReference sr)
        {
            GeometryBase result;
            if (g is Nts.Point && preferred != esriGeometryType.esriGeometryMultipoint)
            {
                result = new PointClass();
            }
            else if (g is Nts.Point || g is Nts.MultiPoint)
            {
                result = new MultipointClass();
            }
            else if (g is Nts.LineString || g is Nts.MultiLineString)
            {
                result = new PolylineClass();
            }
            else if (g is Nts.Polygon || g is Nts.MultiPolygon)
            {
                result = new PolygonClass();
            }
            else
            {
                // Mixed collection or empty: take the kind asked for.
                switch (preferred)
                {
                    case esriGeometryType.esriGeometryPoint: result = new PointClass(); break;
                    case esriGeometryType.esriGeometryMultipoint: result = new MultipointClass(); break;
                    case esriGeometryType.esriGeometryPolyline: result = new PolylineClass(); break;
                    default: result = new PolygonClass(); break;
                }
                g = Filter(g, result.GeometryType);
            }
            result.SetFromNts(g);
            result.m_spatialReference = sr;
            return result;
        }

        private static Nts.Geometry Filter(Nts.Geometry g, esriGeometryType t)
        {
            List<Nts.Geometry> keep = new List<Nts.Geometry>();
            for (int i = 0; i < g.NumGeometries; i++)
            {
                Nts.Geometry p = g.GetGeometryN(i);
                if ((t == esriGeometryType.esriGeometryPolygon && p is Nts.Polygon) || (t == esriGeometryType.esriGeometryPolyline && p is Nts.LineString) || ((t == esriGeometryType.esriGeometryMultipoint || t == esriGeometryType.esriGeometryPoint) && p is Nts.Point))
                {
                    keep.Add(p);
                }
            }
            return Factory.BuildGeometry(keep);
        }

        // ----- IRelationalOperator -----
        public bool Contains(IGeometry other) { return ToNts().Covers(NtsOf(other)) && !NtsOf(other).IsEmpty; }
        public bool Crosses(IGeometry other) { return ToNts().Crosses(NtsOf(other)); }
        public bool Disjoint(IGeometry other) { return ToNts().Disjoint(NtsOf(other)); }
        bool IRelationalOperator.Equals(IGeometry other) { return other != null && ToNts().EqualsTopologically(NtsOf(other)); }
        public bool Overlaps(IGeometry other) { return ToNts().Overlaps(NtsOf(other)); }
        public bool Touches(IGeometry other) { return ToNts().Touches(NtsOf(other)); }
        public bool Within(IGeometry other) { return NtsOf(other).Covers(ToNts()) && !IsEmpty; }

        // ----- IProximityOperator -----
        public double ReturnDistance(IGeometry other) { return ToNts().Distance(NtsOf(other)); }
        /// <summary>
        /// The extension argument is ignored here, so segments are never extended past their ends,
        /// whereas ArcObjects honours extension values such as tangent extension. The result is the
        /// first of the pair NTS DistanceOp returns, which is the point on this geometry nearest
        /// the given point. It carries X and Y only.
        /// </summary>
        public IPoint ReturnNearestPoint(IPoint p, esriSegmentExtension extension)
        {
            Nts.Coordinate[] c = NetTopologySuite.Operation.Distance.DistanceOp.NearestPoints(ToNts(), NtsOf(p));
            PointClass r = new PointClass();
            r.PutCoords(c[0].X, c[0].Y);
            r.SpatialReference = m_spatialReference;
            return r;
        }

        // ----- ITopologicalOperator -----
        public bool IsKnownSimple { get; protected set; }
        public bool IsKnownSimple_2 { set { IsKnownSimple = value; } }
        public bool IsSimple { get { return IsEmpty || ToNts().IsValid; } }

        /// <summary>
        /// In this base version the geometry is only flagged as known simple and no coordinate
        /// changes. ArcObjects Simplify instead alters the geometry as needed to make it
        /// topologically correct. Polylines and polygons override this with their own partial
        /// rework.
        /// </summary>
        public virtual void Simplify()
        {
            IsKnownSimple = true;
        }

        public IGeometry Buffer(double distance)
        {
            Nts.Geometry b = ToNts().Buffer(distance);
            return FromNts(b, esriGeometryType.esriGeometryPolygon, m_spatialReference);
        }

        public IGeometry Boundary
        {
            get
            {
                Nts.Geometry b = ToNts().Boundary;
                esriGeometryType t = Dimension == esriGeometryDimension.esriGeometry2Dimension ? esriGeometryType.esriGeometryPolyline : esriGeometryType.esriGeometryMultipoint;
                return FromNts(b, t, m_spatialReference);
            }
        }

        public IGeometry ConvexHull()
        {
            Nts.Geometry h = ToNts().ConvexHull();
            return FromNts(h, h is Nts.Polygon ? esriGeometryType.esriGeometryPolygon : GeometryType, m_spatialReference);
        }

        public void Clip(IEnvelope clipperEnvelope)
        {
            Nts.Geometry r = ToNts().Intersection(NtsOf(clipperEnvelope));
            SetFromNts(FilterSame(r));
        }

        private Nts.Geometry FilterSame(Nts.Geometry g)
        {
            if (GeometryType == esriGeometryType.esriGeometryPoint || g is Nts.GeometryCollection && !(g is Nts.MultiPoint || g is Nts.MultiLineString || g is Nts.MultiPolygon))
            {
                return Filter(g, GeometryType);
            }
            return g;
        }

        public IGeometry Difference(IGeometry other) { return FromNts(ToNts().Difference(NtsOf(other)), GeometryType, m_spatialReference); }
        public IGeometry SymmetricDifference(IGeometry other) { return FromNts(ToNts().SymmetricDifference(NtsOf(other)), GeometryType, m_spatialReference); }
        public IGeometry Union(IGeometry other) { return FromNts(ToNts().Union(NtsOf(other)), GeometryType, m_spatialReference); }

        public IGeometry Intersect(IGeometry other, esriGeometryDimension resultDimension)
        {
            Nts.Geometry r = ToNts().Intersection(NtsOf(other));
            esriGeometryType t;
            switch (resultDimension)
            {
                case esriGeometryDimension.esriGeometry0Dimension: t = esriGeometryType.esriGeometryMultipoint; break;
                case esriGeometryDimension.esriGeometry1Dimension: t = esriGeometryType.esriGeometryPolyline; break;
                default: t = esriGeometryType.esriGeometryPolygon; break;
            }
            if (!(r is Nts.GeometryCollection) || r is Nts.MultiPoint || r is Nts.MultiLineString || r is Nts.MultiPolygon)
            {
                // keep single-kind results unless the kind does not match the dimension asked for
                int dim = (int)r.Dimension;
                int want = t == esriGeometryType.esriGeometryMultipoint ? 0 : t == esriGeometryType.esriGeometryPolyline ? 1 : 2;
                if (!r.IsEmpty && dim != want) r = Factory.BuildGeometry(new Nts.Geometry[0]);
            }
            return FromNts(r, t, m_spatialReference);
        }

        /// <summary>Replaces this geometry by the union of the enumerated geometries.</summary>
        public void ConstructUnion(IEnumGeometry geometries)
        {
            List<Nts.Geometry> parts = new List<Nts.Geometry>();
            geometries.Reset();
            IGeometry g = geometries.Next();
            while (g != null)
            {
                if (m_spatialReference == null) m_spatialReference = g.SpatialReference;
                if (!g.IsEmpty) parts.Add(NtsOf(g));
                g = geometries.Next();
            }
            Nts.Geometry u = parts.Count == 0 ? Factory.BuildGeometry(parts) : NetTopologySuite.Operation.Union.UnaryUnionOp.Union(parts);
            SetFromNts(FilterSame(u));
        }

        internal static Nts.Coordinate C(IPoint p) { return new Nts.Coordinate(p.X, p.Y); }

        internal static PointClass P(Nts.Coordinate c, ISpatialReference sr)
        {
            PointClass p = new PointClass();
            p.PutCoords(c.X, c.Y);
            if (!double.IsNaN(c.Z)) p.Z = c.Z;
            p.SpatialReference = sr;
            return p;
        }
    }

    public partial class PointClass : GeometryBase, IPoint
    {
        private double m_x = double.NaN, m_y = double.NaN, m_z, m_m = double.NaN;
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryPoint; } }
        public double X { get { return m_x; } set { m_x = value; } }
        public double Y { get { return m_y; } set { m_y = value; } }
        public double Z { get { return m_z; } set { m_z = value; } }
        public double M { get { return m_m; } set { m_m = value; } }
        public int ID { get; set; }
        public override bool IsEmpty { get { return double.IsNaN(m_x) || double.IsNaN(m_y); } }
        public override void SetEmpty() { m_x = m_y = double.NaN; }
        public void PutCoords(double X, double Y) { m_x = X; m_y = Y; }
        public void QueryCoords(out double X, out double Y) { X = m_x; Y = m_y; }
        public int Compare(IPoint otherPoint)
        {
            int c = m_x.CompareTo(otherPoint.X);
            return c != 0 ? c : m_y.CompareTo(otherPoint.Y);
        }

        public override Nts.Geometry ToNts()
        {
            return IsEmpty ? (Nts.Geometry)Factory.CreatePoint() : Factory.CreatePoint(new Nts.Coordinate(m_x, m_y));
        }

        public override void SetFromNts(Nts.Geometry g)
        {
            if (g == null || g.IsEmpty) { SetEmpty(); return; }
            Nts.Coordinate c = g.Coordinate;
            m_x = c.X;
            m_y = c.Y;
        }
    }

    public partial class EnvelopeClass : GeometryBase, IEnvelope, IArea
    {
        private double m_xmin = double.NaN, m_ymin = double.NaN, m_xmax = double.NaN, m_ymax = double.NaN;
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryEnvelope; } }
        public override esriGeometryDimension Dimension { get { return esriGeometryDimension.esriGeometry2Dimension; } }
        public override bool IsEmpty { get { return double.IsNaN(m_xmin) || double.IsNaN(m_ymin) || double.IsNaN(m_xmax) || double.IsNaN(m_ymax); } }
        public override void SetEmpty() { m_xmin = m_ymin = m_xmax = m_ymax = double.NaN; }
        public double XMin { get { return m_xmin; } set { m_xmin = value; } }
        public double YMin { get { return m_ymin; } set { m_ymin = value; } }
        public double XMax { get { return m_xmax; } set { m_xmax = value; } }
        public double YMax { get { return m_ymax; } set { m_ymax = value; } }

        /// <summary>Setting the width keeps the centre.</summary>
        public double Width
        {
            get { return IsEmpty ? 0 : m_xmax - m_xmin; }
            set { double cx = (m_xmin + m_xmax) / 2; m_xmin = cx - value / 2; m_xmax = cx + value / 2; }
        }

        public double Height
        {
            get { return IsEmpty ? 0 : m_ymax - m_ymin; }
            set { double cy = (m_ymin + m_ymax) / 2; m_ymin = cy - value / 2; m_ymax = cy + value / 2; }
        }

        private PointClass Corner(double x, double y) { PointClass p = new PointClass(); p.PutCoords(x, y); p.SpatialReference = m_spatialReference; return p; }
        public IPoint LowerLeft { get { return Corner(m_xmin, m_ymin); } set { m_xmin = value.X; m_ymin = value.Y; } }
        public IPoint UpperRight { get { return Corner(m_xmax, m_ymax); } set { m_xmax = value.X; m_ymax = value.Y; } }
        public IPoint LowerRight { get { return Corner(m_xmax, m_ymin); } set { m_xmax = value.X; m_ymin = value.Y; } }
        public IPoint UpperLeft { get { return Corner(m_xmin, m_ymax); } set { m_xmin = value.X; m_ymax = value.Y; } }

        public void PutCoords(double XMin, double YMin, double XMax, double YMax)
        {
            m_xmin = Math.Min(XMin, XMax); m_xmax = Math.Max(XMin, XMax);
            m_ymin = Math.Min(YMin, YMax); m_ymax = Math.Max(YMin, YMax);
        }

        public void QueryCoords(out double XMin, out double YMin, out double XMax, out double YMax)
        {
            XMin = m_xmin; YMin = m_ymin; XMax = m_xmax; YMax = m_ymax;
        }

        public void CenterAt(IPoint p)
        {
            double w = Width, h = Height;
            if (IsEmpty) { w = 0; h = 0; }
            m_xmin = p.X - w / 2; m_xmax = p.X + w / 2; m_ymin = p.Y - h / 2; m_ymax = p.Y + h / 2;
        }

        public void Expand(double dx, double dy, bool asRatio)
        {
            double w = Width, h = Height;
            double nw = asRatio ? w * dx : w + 2 * dx;
            double nh = asRatio ? h * dy : h + 2 * dy;
            Width = nw;
            Height = nh;
        }

        public void Offset(double X, double Y) { m_xmin += X; m_xmax += X; m_ymin += Y; m_ymax += Y; }

        public void Union(IEnvelope inEnvelope)
        {
            if (inEnvelope == null || inEnvelope.IsEmpty) return;
            if (IsEmpty) { PutCoords(inEnvelope.XMin, inEnvelope.YMin, inEnvelope.XMax, inEnvelope.YMax); return; }
            PutCoords(Math.Min(m_xmin, inEnvelope.XMin), Math.Min(m_ymin, inEnvelope.YMin), Math.Max(m_xmax, inEnvelope.XMax), Math.Max(m_ymax, inEnvelope.YMax));
        }

        public void Intersect(IEnvelope inEnvelope)
        {
            if (IsEmpty || inEnvelope == null || inEnvelope.IsEmpty) { SetEmpty(); return; }
            double x1 = Math.Max(m_xmin, inEnvelope.XMin), y1 = Math.Max(m_ymin, inEnvelope.YMin);
            double x2 = Math.Min(m_xmax, inEnvelope.XMax), y2 = Math.Min(m_ymax, inEnvelope.YMax);
            if (x1 > x2 || y1 > y2) SetEmpty(); else PutCoords(x1, y1, x2, y2);
        }

        public override IEnvelope Envelope { get { return (IEnvelope)Clone(); } }
        public double Area { get { return Width * Height; } }
        public IPoint Centroid { get { return Corner((m_xmin + m_xmax) / 2, (m_ymin + m_ymax) / 2); } }
        public IPoint LabelPoint { get { return Centroid; } }
        public void QueryCentroid(IPoint center) { center.PutCoords((m_xmin + m_xmax) / 2, (m_ymin + m_ymax) / 2); }

        public override Nts.Geometry ToNts()
        {
            if (IsEmpty) return Factory.CreatePolygon();
            if (Width == 0 || Height == 0)
            {
                return Factory.CreateLineString(new[] { new Nts.Coordinate(m_xmin, m_ymin), new Nts.Coordinate(m_xmax, m_ymax) });
            }
            return Factory.ToGeometry(new Nts.Envelope(m_xmin, m_xmax, m_ymin, m_ymax));
        }

        public override void SetFromNts(Nts.Geometry g)
        {
            if (g == null || g.IsEmpty) { SetEmpty(); return; }
            Nts.Envelope e = g.EnvelopeInternal;
            PutCoords(e.MinX, e.MinY, e.MaxX, e.MaxY);
        }
    }

    /// <summary>A geometry made of one ordered list of vertices (path, ring, multipoint).</summary>
    public abstract partial class PointListGeometry : GeometryBase, IPointCollection
    {
        protected List<PointClass> m_points = new List<PointClass>();

        internal List<PointClass> Points { get { return m_points; } }
        public override bool IsEmpty { get { return m_points.Count == 0; } }
        public override void SetEmpty() { m_points.Clear(); }
        public int PointCount { get { return m_points.Count; } }

        public IPoint get_Point(int i)
        {
            PointClass p = (PointClass)m_points[i].Clone();
            p.SpatialReference = m_spatialReference;
            return p;
        }

        public void AddPoint(IPoint inPoint, ref object before, ref object after)
        {
            PointClass p = new PointClass();
            p.PutCoords(inPoint.X, inPoint.Y);
            p.Z = inPoint.Z;
            p.M = inPoint.M;
            if (m_spatialReference == null) m_spatialReference = inPoint.SpatialReference;
            int? b = Index(before), a = Index(after);
            if (b.HasValue) m_points.Insert(b.Value, p);
            else if (a.HasValue) m_points.Insert(a.Value + 1, p);
            else m_points.Add(p);
        }

        internal static int? Index(object o)
        {
            if (o == null || o == Type.Missing || o is System.Reflection.Missing) return null;
            return Convert.ToInt32(o);
        }

        public void UpdatePoint(int i, IPoint p) { m_points[i].PutCoords(p.X, p.Y); }
        public void QueryPoint(int Index, IPoint outPoint) { outPoint.PutCoords(m_points[Index].X, m_points[Index].Y); }
        public void RemovePoints(int Index, int Count) { m_points.RemoveRange(Index, Count); }

        public void AddPointCollection(IPointCollection newPoints)
        {
            object missing = Type.Missing;
            for (int i = 0; i < newPoints.PointCount; i++) AddPoint(newPoints.get_Point(i), ref missing, ref missing);
        }

        internal Nts.Coordinate[] Coordinates()
        {
            return m_points.Select(p => new Nts.Coordinate(p.X, p.Y)).ToArray();
        }

        internal void SetCoordinates(IEnumerable<Nts.Coordinate> coords)
        {
            m_points = coords.Select(c => P(c, null)).ToList();
        }
    }

    public partial class MultipointClass : PointListGeometry, IMultipoint, IGeometryCollection
    {
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryMultipoint; } }

        public override Nts.Geometry ToNts()
        {
            return Factory.CreateMultiPoint(m_points.Select(p => Factory.CreatePoint(new Nts.Coordinate(p.X, p.Y))).ToArray());
        }

        public override void SetFromNts(Nts.Geometry g)
        {
            SetCoordinates(g == null ? new Nts.Coordinate[0] : g.Coordinates);
        }

        public int GeometryCount { get { return m_points.Count; } }
        public IGeometry get_Geometry(int Index) { return m_points[Index]; }
        public void AddGeometry(IGeometry inGeometry, ref object before, ref object after) { AddPoint((IPoint)inGeometry, ref before, ref after); }
        public void RemoveGeometries(int Index, int Count) { RemovePoints(Index, Count); }
        public void GeometriesChanged() { }
    }

    /// <summary>A path: connected vertices; its segments are lines between consecutive vertices.</summary>
    public partial class PathClass : PointListGeometry, IPath, ISegmentCollection
    {
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryPath; } }
        public override esriGeometryDimension Dimension { get { return esriGeometryDimension.esriGeometry1Dimension; } }
        public double Length { get { return m_points.Count < 2 ? 0 : Factory.CreateLineString(Coordinates()).Length; } }
        public IPoint FromPoint { get { return m_points.Count == 0 ? new PointClass() : get_Point(0); } set { object m = Type.Missing; if (m_points.Count == 0) AddPoint(value, ref m, ref m); else UpdatePoint(0, value); } }
        /// <summary>On a path of one vertex (only its from point set) the to point is a second vertex.</summary>
        public IPoint ToPoint { get { return m_points.Count == 0 ? new PointClass() : get_Point(m_points.Count - 1); } set { object m = Type.Missing; if (m_points.Count < 2) AddPoint(value, ref m, ref m); else UpdatePoint(m_points.Count - 1, value); } }
        public bool IsClosed { get { return m_points.Count > 2 && m_points[0].X == m_points[m_points.Count - 1].X && m_points[0].Y == m_points[m_points.Count - 1].Y; } }
        public void ReverseOrientation() { m_points.Reverse(); }

        public override Nts.Geometry ToNts()
        {
            return m_points.Count < 2 ? Factory.CreateLineString() : Factory.CreateLineString(Coordinates());
        }

        public override void SetFromNts(Nts.Geometry g)
        {
            SetCoordinates(g == null ? new Nts.Coordinate[0] : g.Coordinates);
        }

        public int SegmentCount { get { return Math.Max(0, m_points.Count - 1); } }

        public ISegment get_Segment(int i)
        {
            LineClass l = new LineClass();
            l.PutCoords(get_Point(i), get_Point(i + 1));
            l.SpatialReference = m_spatialReference;
            return l;
        }

        public void AddSegment(ISegment inSegment, ref object before, ref object after)
        {
            object m = Type.Missing;
            if (m_points.Count == 0) AddPoint(inSegment.FromPoint, ref m, ref m);
            AddPoint(inSegment.ToPoint, ref m, ref m);
        }

        public void SetRectangle(IEnvelope e)
        {
            m_points.Clear();
            object m = Type.Missing;
            AddPoint(e.LowerLeft, ref m, ref m);
            AddPoint(e.UpperLeft, ref m, ref m);
            AddPoint(e.UpperRight, ref m, ref m);
            AddPoint(e.LowerRight, ref m, ref m);
            AddPoint(e.LowerLeft, ref m, ref m);
        }
    }

    /// <summary>A ring: a closed path; exterior rings run clockwise.</summary>
    public partial class RingClass : PathClass, IRing
    {
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryRing; } }
        public bool IsExterior { get { return m_points.Count < 3 || !Orientation.IsCCW(ClosedCoordinates()); } }

        public void Close()
        {
            if (m_points.Count > 0 && !IsClosed)
            {
                m_points.Add((PointClass)m_points[0].Clone());
            }
        }

        internal Nts.Coordinate[] ClosedCoordinates()
        {
            List<Nts.Coordinate> c = Coordinates().ToList();
            if (c.Count > 0 && !c[0].Equals2D(c[c.Count - 1])) c.Add(c[0].Copy());
            return c.ToArray();
        }

        internal bool IsValidRing { get { return ClosedCoordinates().Length >= 4; } }
    }

    public partial class LineClass : GeometryBase, ILine
    {
        private PointClass m_from = new PointClass(), m_to = new PointClass();
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryLine; } }
        public override esriGeometryDimension Dimension { get { return esriGeometryDimension.esriGeometry1Dimension; } }
        public override bool IsEmpty { get { return m_from.IsEmpty || m_to.IsEmpty; } }
        public override void SetEmpty() { m_from.SetEmpty(); m_to.SetEmpty(); }
        public IPoint FromPoint { get { return (IPoint)m_from.Clone(); } set { m_from.PutCoords(value.X, value.Y); } }
        public IPoint ToPoint { get { return (IPoint)m_to.Clone(); } set { m_to.PutCoords(value.X, value.Y); } }
        public double Length { get { return IsEmpty ? 0 : Math.Sqrt(Math.Pow(m_to.X - m_from.X, 2) + Math.Pow(m_to.Y - m_from.Y, 2)); } }
        public bool IsClosed { get { return false; } }
        public double Angle { get { return Math.Atan2(m_to.Y - m_from.Y, m_to.X - m_from.X); } }
        public void ReverseOrientation() { PointClass t = m_from; m_from = m_to; m_to = t; }
        public void PutCoords(IPoint from, IPoint to) { m_from.PutCoords(from.X, from.Y); m_to.PutCoords(to.X, to.Y); }
        public override Nts.Geometry ToNts() { return IsEmpty ? Factory.CreateLineString() : Factory.CreateLineString(new[] { C(m_from), C(m_to) }); }
        public override void SetFromNts(Nts.Geometry g)
        {
            Nts.Coordinate[] c = g.Coordinates;
            if (c.Length < 2) { SetEmpty(); return; }
            m_from.PutCoords(c[0].X, c[0].Y);
            m_to.PutCoords(c[c.Length - 1].X, c[c.Length - 1].Y);
        }
    }

    /// <summary>A geometry made of parts (paths or rings): the polyline and the polygon.</summary>
    public abstract partial class PartsGeometry : GeometryBase, IPointCollection, IGeometryCollection, ISegmentCollection, IPolycurve
    {
        protected List<PathClass> m_parts = new List<PathClass>();

        protected abstract PathClass NewPart();
        public override esriGeometryDimension Dimension { get { return esriGeometryDimension.esriGeometry1Dimension; } }
        public override bool IsEmpty { get { return m_parts.All(p => p.IsEmpty); } }
        public override void SetEmpty() { m_parts.Clear(); }

        internal IEnumerable<PathClass> Parts { get { return m_parts; } }

        private PathClass LastPart()
        {
            if (m_parts.Count == 0) m_parts.Add(NewPart());
            return m_parts[m_parts.Count - 1];
        }

        private void Locate(int i, out PathClass part, out int j)
        {
            foreach (PathClass p in m_parts)
            {
                if (i < p.PointCount) { part = p; j = i; return; }
                i -= p.PointCount;
            }
            throw new ArgumentOutOfRangeException("i");
        }

        // IPointCollection over all parts
        public int PointCount { get { return m_parts.Sum(p => p.PointCount); } }
        public IPoint get_Point(int i) { PathClass p; int j; Locate(i, out p, out j); IPoint r = p.get_Point(j); r.SpatialReference = m_spatialReference; return r; }

        public void AddPoint(IPoint inPoint, ref object before, ref object after)
        {
            if (m_spatialReference == null) m_spatialReference = inPoint.SpatialReference;
            int? b = PointListGeometry.Index(before), a = PointListGeometry.Index(after);
            if (b.HasValue || a.HasValue)
            {
                int at = b.HasValue ? b.Value : a.Value + 1;
                if (at >= PointCount) { object m = Type.Missing; LastPart().AddPoint(inPoint, ref m, ref m); return; }
                PathClass p; int j; Locate(at, out p, out j);
                object bj = j, m2 = Type.Missing;
                p.AddPoint(inPoint, ref bj, ref m2);
                return;
            }
            object missing = Type.Missing;
            LastPart().AddPoint(inPoint, ref missing, ref missing);
        }

        public void UpdatePoint(int i, IPoint pt) { PathClass p; int j; Locate(i, out p, out j); p.UpdatePoint(j, pt); }
        public void QueryPoint(int Index, IPoint outPoint) { PathClass p; int j; Locate(Index, out p, out j); p.QueryPoint(j, outPoint); }

        public void RemovePoints(int Index, int Count)
        {
            for (int k = 0; k < Count; k++) { PathClass p; int j; Locate(Index, out p, out j); p.RemovePoints(j, 1); }
            m_parts.RemoveAll(p => p.PointCount == 0);
        }

        public void AddPointCollection(IPointCollection newPoints)
        {
            object m = Type.Missing;
            for (int i = 0; i < newPoints.PointCount; i++) AddPoint(newPoints.get_Point(i), ref m, ref m);
        }

        // IGeometryCollection over parts
        public int GeometryCount { get { return m_parts.Count; } }
        public IGeometry get_Geometry(int Index) { m_parts[Index].SpatialReference = m_spatialReference; return m_parts[Index]; }

        public void AddGeometry(IGeometry inGeometry, ref object before, ref object after)
        {
            PathClass part = NewPart();
            IPointCollection src = (IPointCollection)inGeometry;
            part.AddPointCollection(src);
            if (m_spatialReference == null) m_spatialReference = inGeometry.SpatialReference;
            int? b = PointListGeometry.Index(before), a = PointListGeometry.Index(after);
            if (b.HasValue) m_parts.Insert(b.Value, part);
            else if (a.HasValue) m_parts.Insert(a.Value + 1, part);
            else m_parts.Add(part);
        }

        public void RemoveGeometries(int Index, int Count) { m_parts.RemoveRange(Index, Count); }
        public void GeometriesChanged() { }

        // ISegmentCollection over parts
        public int SegmentCount { get { return m_parts.Sum(p => p.SegmentCount); } }

        public ISegment get_Segment(int i)
        {
            foreach (PathClass p in m_parts)
            {
                if (i < p.SegmentCount) { ISegment s = p.get_Segment(i); s.SpatialReference = m_spatialReference; return s; }
                i -= p.SegmentCount;
            }
            throw new ArgumentOutOfRangeException("i");
        }

        public void AddSegment(ISegment inSegment, ref object before, ref object after)
        {
            PathClass last = LastPart();
            object m = Type.Missing;
            if (last.PointCount > 0)
            {
                IPoint end = last.ToPoint;
                if (end.X != inSegment.FromPoint.X || end.Y != inSegment.FromPoint.Y)
                {
                    last = NewPart();
                    m_parts.Add(last);
                }
            }
            last.AddSegment(inSegment, ref m, ref m);
        }

        public void SetRectangle(IEnvelope inEnvelope)
        {
            m_parts.Clear();
            PathClass p = NewPart();
            p.SetRectangle(inEnvelope);
            m_parts.Add(p);
            m_spatialReference = inEnvelope.SpatialReference;
        }

        // ICurve
        public double Length { get { return ToNts().Length; } }
        public IPoint FromPoint { get { return m_parts.Count == 0 ? new PointClass() : m_parts[0].FromPoint; } set { LastPart().FromPoint = value; } }
        public IPoint ToPoint { get { return m_parts.Count == 0 ? new PointClass() : m_parts[m_parts.Count - 1].ToPoint; } set { LastPart().ToPoint = value; } }
        public bool IsClosed { get { return m_parts.Count > 0 && m_parts.All(p => p.IsClosed); } }
        public void ReverseOrientation() { foreach (PathClass p in m_parts) p.ReverseOrientation(); m_parts.Reverse(); }
    }

    public partial class PolylineClass : PartsGeometry, IPolyline
    {
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryPolyline; } }
        protected override PathClass NewPart() { return new PathClass(); }

        public override Nts.Geometry ToNts()
        {
            Nts.LineString[] lines = m_parts.Where(p => p.PointCount >= 2).Select(p => (Nts.LineString)p.ToNts()).ToArray();
            return lines.Length == 1 ? (Nts.Geometry)lines[0] : Factory.CreateMultiLineString(lines);
        }

        public override void SetFromNts(Nts.Geometry g)
        {
            m_parts.Clear();
            if (g == null) return;
            for (int i = 0; i < g.NumGeometries; i++)
            {
                Nts.Geometry part = g.GetGeometryN(i);
                if (part is Nts.LineString && !part.IsEmpty)
                {
                    PathClass p = new PathClass();
                    p.SetFromNts(part);
                    m_parts.Add(p);
                }
            }
        }

        public override void Simplify()
        {
            base.Simplify();
            m_parts.RemoveAll(p => p.PointCount < 2);
        }
    }

    public partial class PolygonClass : PartsGeometry, IPolygon, IArea
    {
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryPolygon; } }
        public override esriGeometryDimension Dimension { get { return esriGeometryDimension.esriGeometry2Dimension; } }
        protected override PathClass NewPart() { return new RingClass(); }
        public int ExteriorRingCount { get { return m_parts.Cast<RingClass>().Count(r => r.IsExterior); } }
        public void Close() { foreach (RingClass r in m_parts) r.Close(); }
        public new double Length { get { return ToNts().Length; } }

        /// <summary>Clockwise rings are shells, counter-clockwise ones holes of the shell holding them
        /// (all rings are shells when none runs clockwise).</summary>
        public override Nts.Geometry ToNts()
        {
            List<RingClass> rings = m_parts.Cast<RingClass>().Where(r => r.IsValidRing).ToList();
            List<RingClass> shells = rings.Where(r => r.IsExterior).ToList();
            List<RingClass> holes = rings.Where(r => !r.IsExterior).ToList();
            if (shells.Count == 0) { shells = holes; holes = new List<RingClass>(); }
            List<Nts.Polygon> polys = new List<Nts.Polygon>();
            foreach (RingClass s in shells)
            {
                Nts.LinearRing shell = Factory.CreateLinearRing(s.ClosedCoordinates());
                Nts.Polygon shellPoly = Factory.CreatePolygon(shell);
                List<Nts.LinearRing> inner = new List<Nts.LinearRing>();
                foreach (RingClass h in holes.ToList())
                {
                    Nts.LinearRing hr = Factory.CreateLinearRing(h.ClosedCoordinates());
                    if (shellPoly.Contains(Factory.CreatePoint(hr.GetCoordinateN(0))) || shellPoly.Covers(hr))
                    {
                        inner.Add(hr);
                        holes.Remove(h);
                    }
                }
                polys.Add(Factory.CreatePolygon(shell, inner.ToArray()));
            }
            return polys.Count == 1 ? (Nts.Geometry)polys[0] : Factory.CreateMultiPolygon(polys.ToArray());
        }

        public override void SetFromNts(Nts.Geometry g)
        {
            m_parts.Clear();
            if (g == null) return;
            for (int i = 0; i < g.NumGeometries; i++)
            {
                Nts.Polygon poly = g.GetGeometryN(i) as Nts.Polygon;
                if (poly == null || poly.IsEmpty) continue;
                AddRing(poly.ExteriorRing.Coordinates, true);
                foreach (Nts.LineString hole in poly.InteriorRings) AddRing(hole.Coordinates, false);
            }
        }

        private void AddRing(Nts.Coordinate[] coords, bool exterior)
        {
            Nts.Coordinate[] c = (Nts.Coordinate[])coords.Clone();
            bool ccw = Orientation.IsCCW(c);
            if (exterior == ccw) System.Array.Reverse(c);
            RingClass r = new RingClass();
            r.SetFromNts(Factory.CreateLineString(c));
            m_parts.Add(r);
        }

        /// <summary>Closes the rings and rebuilds them as valid polygon rings.</summary>
        public override void Simplify()
        {
            base.Simplify();
            Close();
            if (IsEmpty) return;
            Nts.Geometry g = ToNts();
            if (!g.IsValid) g = g.Buffer(0);
            SetFromNts(g);
        }

        public double Area { get { return IsEmpty ? 0 : ToNts().Area; } }
        public IPoint Centroid { get { return P(ToNts().Centroid.Coordinate, m_spatialReference); } }
        public IPoint LabelPoint { get { return P(ToNts().InteriorPoint.Coordinate, m_spatialReference); } }
        public void QueryCentroid(IPoint center) { Nts.Coordinate c = ToNts().Centroid.Coordinate; center.PutCoords(c.X, c.Y); }
    }

    /// <summary>An unordered collection of geometries; also enumerates them.</summary>
    public partial class GeometryBagClass : GeometryBase, IGeometryCollection, IEnumGeometry
    {
        private List<IGeometry> m_geometries = new List<IGeometry>();
        private int m_pos;
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryBag; } }
        public override bool IsEmpty { get { return m_geometries.All(g => g.IsEmpty); } }
        public override void SetEmpty() { m_geometries.Clear(); }
        public int GeometryCount { get { return m_geometries.Count; } }
        public IGeometry get_Geometry(int Index) { return m_geometries[Index]; }

        public void AddGeometry(IGeometry inGeometry, ref object before, ref object after)
        {
            int? b = PointListGeometry.Index(before), a = PointListGeometry.Index(after);
            if (m_spatialReference == null) m_spatialReference = inGeometry.SpatialReference;
            if (b.HasValue) m_geometries.Insert(b.Value, inGeometry);
            else if (a.HasValue) m_geometries.Insert(a.Value + 1, inGeometry);
            else m_geometries.Add(inGeometry);
        }

        public void RemoveGeometries(int Index, int Count) { m_geometries.RemoveRange(Index, Count); }
        public void GeometriesChanged() { }
        public int Count { get { return m_geometries.Count; } }
        public IGeometry Next() { return m_pos < m_geometries.Count ? m_geometries[m_pos++] : null; }
        public void Reset() { m_pos = 0; }

        public override Nts.Geometry ToNts()
        {
            return Factory.BuildGeometry(m_geometries.Where(g => !g.IsEmpty).Select(NtsOf).ToList());
        }

        public override void SetFromNts(Nts.Geometry g)
        {
            m_geometries.Clear();
            for (int i = 0; i < g.NumGeometries; i++)
            {
                m_geometries.Add(FromNts(g.GetGeometryN(i), esriGeometryType.esriGeometryAny, m_spatialReference));
            }
        }
    }
}
