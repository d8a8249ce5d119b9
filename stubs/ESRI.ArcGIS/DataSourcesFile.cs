// Stand-in for ArcObjects esriDataSourcesFile (ESRI.ArcGIS.DataSourcesFile): the shapefile workspace
// factory (files through Shapefile.cs) and the StreetMap router (SMRouter*). The router reads a plain-text
// network (.rs), one street a line: its road type as esriSMRoadType names it without the prefix (Highway,
// MajorRoad, MinorRoad, LocalRoad), its speed in km/h and its polyline as WKT, e.g.
// "LocalRoad 30 LINESTRING (0 0, 300 0)"; streets that share a vertex are joined. Stops snap to the nearest
// point of a street and each leg is the least-cost path along the streets (Dijkstra).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Nts = NetTopologySuite.Geometries;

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
        /// <summary>The index of the street segment the flag lies on.</summary>
        internal int Segment;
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

    /// <summary>The plain router: legs follow the street segments, cheapest by time or length.</summary>
    public partial class SMRouterClass : StandInObject, ISMRouter, ISMFlagCreator
    {
        private readonly SMRoadPreferencesClass m_prefs = new SMRoadPreferencesClass();
        private readonly ISpatialReference m_sr;
        /// <summary>Each street's segments, with the street's road type and speed (metres per second).</summary>
        private readonly List<Nts.LineSegment> m_segments = new List<Nts.LineSegment>();
        private readonly List<esriSMRoadType> m_types = new List<esriSMRoadType>();
        private readonly List<double> m_speeds = new List<double>();

        internal SMRouterClass(string projection, string[] streets)
        {
            ProjectionString = projection;
            m_sr = SpatialReferenceEnvironmentClass.FromWkt(projection);
            NetTopologySuite.IO.WKTReader wkt = new NetTopologySuite.IO.WKTReader();
            foreach (string street in streets)
            {
                string[] f = street.Split(new[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
                Nts.Coordinate[] c = wkt.Read(f[2]).Coordinates;
                esriSMRoadType type = (esriSMRoadType)Enum.Parse(typeof(esriSMRoadType), "esriSMRoad" + f[0], true);
                double speed = double.Parse(f[1], CultureInfo.InvariantCulture) / 3.6;
                for (int i = 0; i + 1 < c.Length; i++)
                {
                    m_segments.Add(new Nts.LineSegment(c[i], c[i + 1]));
                    m_types.Add(type);
                    m_speeds.Add(speed);
                }
            }
        }

        public object Preferences { get { return m_prefs; } }
        public string NetAttributeName { get; set; } = "Time";
        public string ProjectionString { get; private set; }
        public object FlagCreator { get { return this; } }

        /// <summary>
        /// Snaps to the nearest parsed segment however far away it is. It throws only for NaN
        /// coordinates or an empty network.
        /// </summary>
        public SMFlag CreateFlag(SMRouterPoint point)
        {
            if (double.IsNaN(point.X) || double.IsNaN(point.Y) || m_segments.Count == 0)
            {
                throw new COMException("The point cannot be located on the network.", unchecked((int)0x80040E01));
            }
            Nts.Coordinate p = new Nts.Coordinate(point.X, point.Y);
            int nearest = Enumerable.Range(0, m_segments.Count).OrderBy(i => m_segments[i].Distance(p)).First();
            Nts.Coordinate at = m_segments[nearest].ClosestPoint(p);
            return new SMFlagClass { X = at.X, Y = at.Y, Segment = nearest };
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

        /// <summary>The cost of a piece of segment s by NetAttributeName; a road type's preference below 100
        /// makes it costlier (up to twice its cost at 0).</summary>
        private double Cost(Nts.Coordinate u, Nts.Coordinate v, int s)
        {
            double len = Metres(u.X, u.Y, v.X, v.Y);
            return (NetAttributeName == "Length" ? len : len / m_speeds[s]) * (2 - m_prefs[m_types[s]] / 100.0);
        }

        /// <summary>The cheapest path from one node to another (Dijkstra): each node with the segment that led to it.</summary>
        private List<KeyValuePair<Nts.Coordinate, int>> Path(Dictionary<Nts.Coordinate, List<KeyValuePair<Nts.Coordinate, int>>> graph, Nts.Coordinate from, Nts.Coordinate to)
        {
            Dictionary<Nts.Coordinate, double> costs = new Dictionary<Nts.Coordinate, double> { [from] = 0 };
            Dictionary<Nts.Coordinate, KeyValuePair<Nts.Coordinate, int>> prev = new Dictionary<Nts.Coordinate, KeyValuePair<Nts.Coordinate, int>>();
            HashSet<Nts.Coordinate> done = new HashSet<Nts.Coordinate>();
            for (Nts.Coordinate u = from; !u.Equals2D(to); u = costs.Keys.Where(k => !done.Contains(k)).OrderBy(k => costs[k]).FirstOrDefault()
                ?? throw new COMException("No path along the network joins the stops.", unchecked((int)0x80040E03)))
            {
                done.Add(u);
                foreach (KeyValuePair<Nts.Coordinate, int> e in graph[u])
                {
                    double c = costs[u] + Cost(u, e.Key, e.Value);
                    if (!costs.ContainsKey(e.Key) || c < costs[e.Key])
                    {
                        costs[e.Key] = c;
                        prev[e.Key] = new KeyValuePair<Nts.Coordinate, int>(u, e.Value);
                    }
                }
            }
            List<KeyValuePair<Nts.Coordinate, int>> path = new List<KeyValuePair<Nts.Coordinate, int>> { new KeyValuePair<Nts.Coordinate, int>(to, -1) };
            while (!path[0].Key.Equals2D(from))
            {
                path.Insert(0, prev[path[0].Key]);
            }
            return path;
        }

        /// <summary>
        /// Routes with the stub's own Dijkstra search over a graph built from the parsed segments,
        /// and leaves the progress argument unused. The StreetMap router instead uses its own
        /// routing engine. Each leg's time here adds the next stop's Duration in minutes, and fewer
        /// than two stops throws.
        /// </summary>
        public object Solve(SMStopsCollection stops, object progress)
        {
            if (stops.Count < 2)
            {
                throw new COMException("At least two stops are needed.", unchecked((int)0x80040E02));
            }
            // The graph: every segment's vertices, split at the flags on it, joined both ways.
            Dictionary<Nts.Coordinate, List<KeyValuePair<Nts.Coordinate, int>>> graph = new Dictionary<Nts.Coordinate, List<KeyValuePair<Nts.Coordinate, int>>>();
            for (int s = 0; s < m_segments.Count; s++)
            {
                List<Nts.Coordinate> nodes = Enumerable.Range(0, stops.Count).Select(i => (SMFlagClass)stops.get_Item(i).Flag).Where(f => f.Segment == s)
                    .Select(f => new Nts.Coordinate(f.X, f.Y)).Concat(new[] { m_segments[s].P0, m_segments[s].P1 }).OrderBy(m_segments[s].P0.Distance).ToList();
                for (int n = 0; n + 1 < nodes.Count; n++)
                {
                    foreach (Nts.Coordinate[] uv in new[] { new[] { nodes[n], nodes[n + 1] }, new[] { nodes[n + 1], nodes[n] } })
                    {
                        if (!graph.ContainsKey(uv[0])) graph[uv[0]] = new List<KeyValuePair<Nts.Coordinate, int>>();
                        graph[uv[0]].Add(new KeyValuePair<Nts.Coordinate, int>(uv[1], s));
                    }
                }
            }
            SMDirectionsClass dirs = new SMDirectionsClass();
            double seconds = 0, metres = 0;
            for (int i = 0; i + 1 < stops.Count; i++)
            {
                SMFlag a = stops.get_Item(i).Flag, b = stops.get_Item(i + 1).Flag;
                List<KeyValuePair<Nts.Coordinate, int>> path = Path(graph, new Nts.Coordinate(a.X, a.Y), new Nts.Coordinate(b.X, b.Y));
                SMPointsCollectionClass shape = new SMPointsCollectionClass();
                double len = 0, t = stops.get_Item(i + 1).Duration * 60;
                for (int n = 0; n < path.Count; n++)
                {
                    shape.Points.Add(new SMRouterPointClass { X = path[n].Key.X, Y = path[n].Key.Y });
                    if (n + 1 < path.Count)
                    {
                        double d = Metres(path[n].Key.X, path[n].Key.Y, path[n + 1].Key.X, path[n + 1].Key.Y);
                        len += d;
                        t += d / m_speeds[path[n].Value];
                    }
                }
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

    /// <summary>Opens a plain-text network file (.rs, one street a line); its coordinate system is the .prj beside it, else WGS 1984.</summary>
    public partial class SMRouterFactoryClass : StandInObject, ISMRouterFactory
    {
        /// <summary>
        /// Parses the .rs as plain text, one street a line, and takes the projection from a .prj
        /// beside it, or else WGS 1984. A missing or empty path throws a COMException. The
        /// StreetMap router instead loads its own compiled network from the file.
        /// </summary>
        public ISMRouter CreateRouter(string routerPath)
        {
            string path = WorkspaceClass.LocalPath(routerPath);
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                throw new COMException("The network " + routerPath + " cannot be opened.", unchecked((int)0x80040E00));
            }
            string prj = Path.ChangeExtension(path, ".prj");
            string wkt = File.Exists(prj) ? File.ReadAllText(prj) : ((SpatialReferenceBase)new SpatialReferenceEnvironmentClass().CreateSpatialReference(4326)).ToWkt();
            return new SMRouterClass(wkt, File.ReadAllLines(path));
        }
    }
}
