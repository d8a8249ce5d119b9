// Stand-in for ArcObjects esriDataSourcesFile (ESRI.ArcGIS.DataSourcesFile): the shapefile workspace
// factory (files through Shapefile.cs) and the StreetMap router (SMRouter*): a plain router whose
// route is the polyline through the given stops, with its length and a time from a fixed speed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.DataSourcesFile
{
    [ComImport, Guid("9A3C6E2D-1B7F-4A58-8C4E-2D6B9F1E3A75"), CoClass(typeof(ShapefileWorkspaceFactoryClass))]
    public partial interface ShapefileWorkspaceFactory : IWorkspaceFactory2 { }

    /// <summary>Opens a folder as a shapefile workspace.</summary>
    [ProgId("esriDataSourcesFile.ShapefileWorkspaceFactory.1")]
    public partial class ShapefileWorkspaceFactoryClass : WorkspaceFactoryBase, ShapefileWorkspaceFactory
    {
        internal override WorkspaceKind Kind { get { return WorkspaceKind.Shapefile; } }
        internal override string ProgId { get { return "esriDataSourcesFile.ShapefileWorkspaceFactory.1"; } }
        public override string get_WorkspaceDescription(bool plural) { return plural ? "Shapefiles" : "Shapefile"; }
    }

    // ----- StreetMap router -----

    public enum esriSMRoadType
    {
        esriSMRoadHighway = 0,
        esriSMRoadMajorRoad = 1,
        esriSMRoadMinorRoad = 2,
        esriSMRoadLocalRoad = 3
    }

    public partial interface ISMRouterPoint
    {
        double X { get; set; }
        double Y { get; set; }
    }

    [ComImport, Guid("3F7B2A9C-6D1E-4C85-9A3B-8E2F1D6C4B90"), CoClass(typeof(SMRouterPointClass))]
    public partial interface SMRouterPoint : ISMRouterPoint { }

    public partial class SMRouterPointClass : StandInObject, SMRouterPoint
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    public partial interface ISMFlag
    {
        double X { get; }
        double Y { get; }
    }

    [ComImport, Guid("8C1E5B3A-2D9F-4E76-B1A4-5C3D8E2F9A61"), CoClass(typeof(SMFlagClass))]
    public partial interface SMFlag : ISMFlag { }

    public partial class SMFlagClass : StandInObject, SMFlag
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    public partial interface ISMFlagCreator
    {
        SMFlag CreateFlag(SMRouterPoint point);
    }

    public partial interface ISMStop
    {
        int StopID { get; set; }
        double Duration { get; set; }
        SMFlag Flag { get; set; }
        string Description { get; set; }
    }

    [ComImport, Guid("2E9D4A7B-5C3F-4B81-A6E2-9F1C3B8D5A47"), CoClass(typeof(SMStopClass))]
    public partial interface SMStop : ISMStop { }

    public partial class SMStopClass : StandInObject, SMStop
    {
        public int StopID { get; set; }
        public double Duration { get; set; }
        public SMFlag Flag { get; set; }
        public string Description { get; set; }
    }

    public partial interface ISMStopsCollection
    {
        int Count { get; }
        void Add(SMStop stop);
        SMStop get_Item(int index);
    }

    [ComImport, Guid("6B4F1C8E-3A2D-4E97-8F5B-1D7C9A3E2B64"), CoClass(typeof(SMStopsCollectionClass))]
    public partial interface SMStopsCollection : ISMStopsCollection { }

    public partial class SMStopsCollectionClass : StandInObject, SMStopsCollection
    {
        private readonly List<SMStop> m_stops = new List<SMStop>();
        public int Count { get { return m_stops.Count; } }
        public void Add(SMStop stop) { m_stops.Add(stop); }
        public SMStop get_Item(int index) { return m_stops[index]; }
    }

    public partial interface ISMPointsCollection
    {
        int Count { get; }
        ISMRouterPoint this[int index] { get; }
    }

    public partial class SMPointsCollectionClass : StandInObject, ISMPointsCollection
    {
        internal readonly List<ISMRouterPoint> Points = new List<ISMRouterPoint>();
        public int Count { get { return Points.Count; } }
        public ISMRouterPoint this[int index] { get { return Points[index]; } }
    }

    public partial interface ISMDirItem
    {
        ISMPointsCollection Shape { get; }
        double Length { get; }
        double Duration { get; }
        string Text { get; }
    }

    public partial class SMDirItemClass : StandInObject, ISMDirItem
    {
        public ISMPointsCollection Shape { get; internal set; }
        public double Length { get; internal set; }
        public double Duration { get; internal set; }
        public string Text { get; internal set; }
    }

    public partial interface ISMDirections
    {
        int Count { get; }
        ISMDirItem this[int index] { get; }
        DateTime TotalTime { get; }
        double TotalLength { get; }
    }

    public partial class SMDirectionsClass : StandInObject, ISMDirections
    {
        internal readonly List<ISMDirItem> Items = new List<ISMDirItem>();
        public int Count { get { return Items.Count; } }
        public ISMDirItem this[int index] { get { return Items[index]; } }
        /// <summary>The travel time as an OLE date (1899-12-30 plus the duration, to the second).</summary>
        public DateTime TotalTime { get; internal set; }
        public double TotalLength { get; internal set; }
    }

    public partial interface ISMRoadPreferences
    {
        short this[esriSMRoadType roadType] { get; set; }
    }

    public partial class SMRoadPreferencesClass : StandInObject, ISMRoadPreferences
    {
        private readonly Dictionary<esriSMRoadType, short> m_prefs = new Dictionary<esriSMRoadType, short>();
        public short this[esriSMRoadType roadType] { get { short v; return m_prefs.TryGetValue(roadType, out v) ? v : (short)50; } set { m_prefs[roadType] = value; } }
    }

    public partial interface ISMRouter
    {
        object Preferences { get; }
        string NetAttributeName { get; set; }
        string ProjectionString { get; }
        object FlagCreator { get; }
        object Solve(SMStopsCollection stops, object progress);
    }

    /// <summary>The plain router: legs are straight lines between the stops at a fixed speed.</summary>
    public partial class SMRouterClass : StandInObject, ISMRouter, ISMFlagCreator
    {
        /// <summary>The fixed travel speed, metres per second (50 km/h).</summary>
        public static double SpeedMetresPerSecond = 50000.0 / 3600.0;
        private readonly SMRoadPreferencesClass m_prefs = new SMRoadPreferencesClass();
        private readonly ISpatialReference m_sr;

        internal SMRouterClass(string projection)
        {
            ProjectionString = projection;
            m_sr = SpatialReferenceEnvironmentClass.FromWkt(projection);
        }

        public object Preferences { get { return m_prefs; } }
        public string NetAttributeName { get; set; } = "Time";
        public string ProjectionString { get; private set; }
        public object FlagCreator { get { return this; } }

        public SMFlag CreateFlag(SMRouterPoint point)
        {
            if (double.IsNaN(point.X) || double.IsNaN(point.Y))
            {
                throw new COMException("The point cannot be located on the network.", unchecked((int)0x80040E01));
            }
            return new SMFlagClass { X = point.X, Y = point.Y };
        }

        /// <summary>Length of a leg in metres: great-circle for geographic networks, planar otherwise.</summary>
        private double Metres(double x1, double y1, double x2, double y2)
        {
            IGeographicCoordinateSystem gcs = m_sr as IGeographicCoordinateSystem;
            if (gcs != null)
            {
                double r = gcs.Datum.Spheroid.SemiMajorAxis;
                double d2r = Math.PI / 180;
                double dLat = (y2 - y1) * d2r, dLon = (x2 - x1) * d2r;
                double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(y1 * d2r) * Math.Cos(y2 * d2r) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
                return 2 * r * Math.Asin(Math.Min(1, Math.Sqrt(a)));
            }
            IProjectedCoordinateSystem pcs = m_sr as IProjectedCoordinateSystem;
            double perUnit = pcs == null ? 1 : pcs.CoordinateUnit.MetersPerUnit;
            return Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1)) * perUnit;
        }

        public object Solve(SMStopsCollection stops, object progress)
        {
            if (stops.Count < 2)
            {
                throw new COMException("At least two stops are needed.", unchecked((int)0x80040E02));
            }
            SMDirectionsClass dirs = new SMDirectionsClass();
            double seconds = 0, metres = 0;
            for (int i = 0; i + 1 < stops.Count; i++)
            {
                SMFlag a = stops.get_Item(i).Flag, b = stops.get_Item(i + 1).Flag;
                SMPointsCollectionClass shape = new SMPointsCollectionClass();
                shape.Points.Add(new SMRouterPointClass { X = a.X, Y = a.Y });
                shape.Points.Add(new SMRouterPointClass { X = b.X, Y = b.Y });
                double len = Metres(a.X, a.Y, b.X, b.Y);
                double t = len / SpeedMetresPerSecond + stops.get_Item(i + 1).Duration * 60;
                dirs.Items.Add(new SMDirItemClass { Shape = shape, Length = len, Duration = t / 60, Text = stops.get_Item(i).Description + " - " + stops.get_Item(i + 1).Description });
                seconds += t;
                metres += len;
            }
            dirs.TotalLength = metres;
            dirs.TotalTime = DateTime.FromOADate(Math.Round(seconds) / 86400.0);
            return dirs;
        }
    }

    public partial interface ISMRouterFactory
    {
        ISMRouter CreateRouter(string routerPath);
    }

    /// <summary>Opens a network file (.rs); its coordinate system is the .prj beside it, else WGS 1984.</summary>
    public partial class SMRouterFactoryClass : StandInObject, ISMRouterFactory
    {
        public ISMRouter CreateRouter(string routerPath)
        {
            string path = WorkspaceClass.LocalPath(routerPath);
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                throw new COMException("The network " + routerPath + " cannot be opened.", unchecked((int)0x80040E00));
            }
            string prj = Path.ChangeExtension(path, ".prj");
            string wkt = File.Exists(prj) ? File.ReadAllText(prj) : ((SpatialReferenceBase)new SpatialReferenceEnvironmentClass().CreateSpatialReference(4326)).ToWkt();
            return new SMRouterClass(wkt);
        }
    }
}
