// Stand-in for ArcObjects esriGeometry (ESRI.ArcGIS.Geometry): the geometry and spatial-reference
// interfaces and enums. Implementations: GeometryImpl.cs (NetTopologySuite does the work) and
// SpatialReference.cs.
using System;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.Geometry
{
    /// <summary>
    /// This stub lists fewer geometry types than ArcObjects, which also defines TriangleStrip,
    /// TriangleFan, Ray, Sphere and Triangles; code that switches on those members will not compile
    /// against it.
    /// </summary>
    public enum esriGeometryType
    {
        esriGeometryNull = 0,
        esriGeometryPoint = 1,
        esriGeometryMultipoint = 2,
        esriGeometryPolyline = 3,
        esriGeometryPolygon = 4,
        esriGeometryEnvelope = 5,
        esriGeometryPath = 6,
        esriGeometryAny = 7,
        esriGeometryMultiPatch = 9,
        esriGeometryRing = 11,
        esriGeometryLine = 13,
        esriGeometryCircularArc = 14,
        esriGeometryBezier3Curve = 15,
        esriGeometryEllipticArc = 16,
        esriGeometryBag = 17
    }

    public enum esriGeometryDimension
    {
        esriGeometryNoDimension = -1,
        esriGeometry0Dimension = 1,
        esriGeometry1Dimension = 2,
        esriGeometry2Dimension = 4,
        esriGeometry25Dimension = 5,
        esriGeometry3Dimension = 6
    }

    public enum esriSegmentExtension
    {
        esriNoExtension = 0,
        esriExtendTangentAtFrom = 1,
        esriExtendTangentAtTo = 4,
        esriExtendEmbedded = 16,
        esriExtendTangents = 5
    }

    /// <summary>Well-known geographic coordinate system codes.</summary>
    public enum esriSRGeoCSType
    {
        /// <summary>
        /// Only four geographic systems are listed here, whereas the ArcObjects enum covers a much
        /// larger catalogue of geographic coordinate system codes.
        /// </summary>
        esriSRGeoCS_WGS1984 = 4326,
        esriSRGeoCS_OSGB1936 = 4277,
        esriSRGeoCS_ETRS1989 = 4258,
        esriSRGeoCS_TM65 = 4299
    }

    /// <summary>Well-known projected coordinate system codes.</summary>
    public enum esriSRProjCSType
    {
        esriSRProjCS_BritishNationalGrid = 27700,
        esriSRProjCS_TM65_IrishGrid = 29902,
        /// <summary>
        /// Here this member is 3857, but in ArcObjects it is 102100, the Esri code for the same Web
        /// Mercator system; an integer cast from this member gives a different factory code than
        /// under ArcObjects.
        /// </summary>
        esriSRProjCS_WGS1984WebMercatorMajorAuxSphere = 3857
    }

    public enum esriSRUnitType
    {
        /// <summary>
        /// Only four units are listed here, unlike the much longer ArcObjects unit enum.
        /// </summary>
        esriSRUnit_Meter = 9001,
        esriSRUnit_Foot = 9002,
        esriSRUnit_SurveyFoot = 9003,
        esriSRUnit_Kilometer = 9036
    }

    public partial interface IGeometry
    {
        esriGeometryType GeometryType { get; }
        esriGeometryDimension Dimension { get; }
        ISpatialReference SpatialReference { get; set; }
        bool IsEmpty { get; }
        void SetEmpty();
        IEnvelope Envelope { get; }
        void QueryEnvelope(IEnvelope outEnvelope);
        void Project(ISpatialReference newReferenceSystem);
        void SnapToSpatialReference();
        void GeoNormalize();
    }

    public partial interface IPoint : IGeometry
    {
        double X { get; set; }
        double Y { get; set; }
        double Z { get; set; }
        double M { get; set; }
        int ID { get; set; }
        void PutCoords(double X, double Y);
        void QueryCoords(out double X, out double Y);
        int Compare(IPoint otherPoint);
    }

    public partial interface IEnvelope : IGeometry
    {
        double XMin { get; set; }
        double YMin { get; set; }
        double XMax { get; set; }
        double YMax { get; set; }
        double Width { get; set; }
        double Height { get; set; }
        IPoint LowerLeft { get; set; }
        IPoint UpperRight { get; set; }
        IPoint LowerRight { get; set; }
        IPoint UpperLeft { get; set; }
        void PutCoords(double XMin, double YMin, double XMax, double YMax);
        void QueryCoords(out double XMin, out double YMin, out double XMax, out double YMax);
        void CenterAt(IPoint p);
        void Expand(double dx, double dy, bool asRatio);
        void Offset(double X, double Y);
        void Union(IEnvelope inEnvelope);
        void Intersect(IEnvelope inEnvelope);
    }

    public partial interface ICurve : IGeometry
    {
        double Length { get; }
        IPoint FromPoint { get; set; }
        IPoint ToPoint { get; set; }
        bool IsClosed { get; }
        void ReverseOrientation();
    }

    public partial interface ISegment : ICurve { }
    public partial interface ILine : ISegment
    {
        void PutCoords(IPoint from, IPoint to);
        double Angle { get; }
    }
    public partial interface IPath : ICurve { }
    public partial interface IRing : IPath
    {
        bool IsExterior { get; }
        void Close();
    }
    public partial interface IPolycurve : ICurve { }
    public partial interface IPolyline : IPolycurve { }
    public partial interface IPolygon : IPolycurve
    {
        int ExteriorRingCount { get; }
        void Close();
    }
    public partial interface IMultipoint : IGeometry { }

    public partial interface IPointCollection
    {
        int PointCount { get; }
        IPoint get_Point(int i);
        void AddPoint(IPoint inPoint, ref object before, ref object after);
        void UpdatePoint(int i, IPoint p);
        void QueryPoint(int Index, IPoint outPoint);
        void RemovePoints(int Index, int Count);
        void AddPointCollection(IPointCollection newPoints);
    }

    public partial interface ISegmentCollection
    {
        int SegmentCount { get; }
        ISegment get_Segment(int i);
        void AddSegment(ISegment inSegment, ref object before, ref object after);
        void SetRectangle(IEnvelope inEnvelope);
    }

    public partial interface IGeometryCollection
    {
        int GeometryCount { get; }
        IGeometry get_Geometry(int Index);
        void AddGeometry(IGeometry inGeometry, ref object before, ref object after);
        void RemoveGeometries(int Index, int Count);
        void GeometriesChanged();
    }

    public partial interface ITopologicalOperator
    {
        /// <summary>
        /// ArcObjects' ITopologicalOperator also declares Cut and QueryClipped, which this stub
        /// omits.
        /// </summary>
        bool IsKnownSimple { get; }
        bool IsSimple { get; }
        void Simplify();
        IGeometry Buffer(double distance);
        IGeometry Boundary { get; }
        IGeometry ConvexHull();
        void Clip(IEnvelope clipperEnvelope);
        IGeometry Difference(IGeometry other);
        IGeometry Intersect(IGeometry other, esriGeometryDimension resultDimension);
        IGeometry SymmetricDifference(IGeometry other);
        IGeometry Union(IGeometry other);
        void ConstructUnion(IEnumGeometry geometries);
    }

    public partial interface ITopologicalOperator2 : ITopologicalOperator
    {
        bool IsKnownSimple_2 { set; }
    }

    public partial interface IRelationalOperator
    {
        /// <summary>
        /// ArcObjects' IRelationalOperator also has Relation, which takes a relation string; this
        /// stub omits it.
        /// </summary>
        bool Contains(IGeometry other);
        bool Crosses(IGeometry other);
        bool Disjoint(IGeometry other);
        bool Equals(IGeometry other);
        bool Overlaps(IGeometry other);
        bool Touches(IGeometry other);
        bool Within(IGeometry other);
    }

    public partial interface IProximityOperator
    {
        double ReturnDistance(IGeometry other);
        IPoint ReturnNearestPoint(IPoint p, esriSegmentExtension extension);
    }

    public partial interface IArea
    {
        double Area { get; }
        IPoint Centroid { get; }
        IPoint LabelPoint { get; }
        void QueryCentroid(IPoint center);
    }

    public partial interface IZAware
    {
        bool ZAware { get; set; }
    }

    public partial interface IMAware
    {
        bool MAware { get; set; }
    }

    public partial interface IEnumGeometry
    {
        int Count { get; }
        IGeometry Next();
        void Reset();
    }

    // ----- spatial references -----

    public partial interface ISpatialReference
    {
        string Name { get; }
        string Alias { get; }
        string Abbreviation { get; }
        string Remarks { get; }
        int FactoryCode { get; }
        void SetDomain(double XMin, double XMax, double YMin, double YMax);
        void GetDomain(out double XMin, out double XMax, out double YMin, out double YMax);
        bool HasXYPrecision();
        void Changed();
    }

    public partial interface ISpatialReferenceResolution
    {
        double get_XYResolution(bool bStandardUnits);
        void set_XYResolution(bool bStandardUnits, double resolution);
        void SetDefaultXYResolution();
    }

    public partial interface ISpatialReferenceTolerance
    {
        double XYTolerance { get; set; }
        void SetDefaultXYTolerance();
    }

    public partial interface IUnit
    {
        string Name { get; }
        int FactoryCode { get; }
    }

    public partial interface ILinearUnit : IUnit
    {
        double MetersPerUnit { get; }
        double ConversionFactor { get; }
    }

    public partial interface IAngularUnit : IUnit
    {
        double RadiansPerUnit { get; }
    }

    public partial interface ISpheroid
    {
        string Name { get; }
        double SemiMajorAxis { get; }
        double SemiMinorAxis { get; }
        double Flattening { get; }
    }

    public partial interface IDatum
    {
        string Name { get; }
        ISpheroid Spheroid { get; }
    }

    public partial interface IGeographicCoordinateSystem : ISpatialReference
    {
        IDatum Datum { get; }
        IAngularUnit CoordinateUnit { get; }
    }

    public partial interface IProjectedCoordinateSystem : ISpatialReference
    {
        IGeographicCoordinateSystem GeographicCoordinateSystem { get; }
        ILinearUnit CoordinateUnit { get; }
        string ProjectionName { get; }
    }

    public partial interface IUnknownCoordinateSystem : ISpatialReference { }

    public partial interface IESRISpatialReferenceGEN
    {
        void ExportToESRISpatialReference(out string buffer, out int bytes);
        void ImportFromESRISpatialReference(string buffer, out int bytes);
    }

    public partial interface ISpatialReferenceFactory
    {
        ISpatialReference CreateSpatialReference(int spatialReferenceCode);
        IGeographicCoordinateSystem CreateGeographicCoordinateSystem(int gcsType);
        IProjectedCoordinateSystem CreateProjectedCoordinateSystem(int pcsType);
        ISpatialReference CreateESRISpatialReferenceFromPRJFile(string prjFile);
        ISpatialReference CreateESRISpatialReferenceFromPRJ(string prj);
        void CreateESRISpatialReference(string spatialReferenceInfo, out ISpatialReference spatialReference, out int bytesRead);
        IUnit CreateUnit(int unitType);
    }

    public partial interface ISpatialReferenceFactory2 : ISpatialReferenceFactory { }
    public partial interface ISpatialReferenceFactory3 : ISpatialReferenceFactory2 { }
}
