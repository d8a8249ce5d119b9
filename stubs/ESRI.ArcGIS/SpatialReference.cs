// Stand-in for the ArcObjects spatial references (esriGeometry): projected, geographic and unknown
// coordinate systems carrying a name, factory code, units, datum/spheroid and XY domain, read from and
// written to ESRI well-known text (.prj). SpatialReferenceEnvironmentClass knows a few factory codes
// (WGS84, OSGB36, ETRS89, TM65, British National Grid, Irish Grid, Web Mercator, UTM on WGS84).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace ESRI.ArcGIS.Geometry
{
    public partial class LinearUnitClass : StandInObject, ILinearUnit
    {
        public string Name { get; set; }
        public int FactoryCode { get; set; }
        public double MetersPerUnit { get; set; }
        public double ConversionFactor { get { return MetersPerUnit; } }
    }

    public partial class AngularUnitClass : StandInObject, IAngularUnit
    {
        public string Name { get; set; }
        public int FactoryCode { get; set; }
        public double RadiansPerUnit { get; set; }
    }

    public partial class SpheroidClass : StandInObject, ISpheroid
    {
        public string Name { get; set; }
        public double SemiMajorAxis { get; set; }
        /// <summary>Inverse flattening as written in WKT (0 for a sphere).</summary>
        public double InverseFlattening { get; set; }
        public double Flattening { get { return InverseFlattening == 0 ? 0 : 1.0 / InverseFlattening; } }
        public double SemiMinorAxis { get { return SemiMajorAxis * (1 - Flattening); } }
    }

    public partial class DatumClass : StandInObject, IDatum
    {
        public string Name { get; set; }
        public ISpheroid Spheroid { get; set; }
    }

    /// <summary>Common part of the coordinate systems: name, code, domain, tolerance and WKT.</summary>
    public abstract partial class SpatialReferenceBase : StandInObject, ISpatialReference, ISpatialReferenceResolution, ISpatialReferenceTolerance, IESRISpatialReferenceGEN, esriSystem.IClone
    {
        protected double m_xmin = -1e9, m_xmax = 1e9, m_ymin = -1e9, m_ymax = 1e9;
        private bool m_hasDomain;
        private double m_resolution = 0.0001;
        private double m_tolerance = 0.001;

        public string Name { get; set; }
        public string Alias { get; set; }
        public string Abbreviation { get; set; }
        public string Remarks { get; set; }
        public int FactoryCode { get; set; }

        public void SetDomain(double XMin, double XMax, double YMin, double YMax)
        {
            m_xmin = XMin; m_xmax = XMax; m_ymin = YMin; m_ymax = YMax;
            m_hasDomain = true;
        }

        public void GetDomain(out double XMin, out double XMax, out double YMin, out double YMax)
        {
            XMin = m_xmin; XMax = m_xmax; YMin = m_ymin; YMax = m_ymax;
        }

        public bool HasXYPrecision() { return m_hasDomain; }
        /// <summary>
        /// Changed has an empty body in this stub. ArcObjects expects it to be called after a
        /// spatial reference's properties are modified so that the object can update itself.
        /// </summary>
        public void Changed() { }
        /// <summary>
        /// The bStandardUnits flag is ignored by both the getter and the setter, so the same stored
        /// value is used whichever units the caller asks for. ArcObjects uses the flag to choose
        /// the units in which the resolution is given.
        /// </summary>
        public double get_XYResolution(bool bStandardUnits) { return m_resolution; }
        public void set_XYResolution(bool bStandardUnits, double resolution) { m_resolution = resolution; }
        public void SetDefaultXYResolution() { m_resolution = this is IGeographicCoordinateSystem ? 1e-9 : 0.0001; }
        public double XYTolerance { get { return m_tolerance; } set { m_tolerance = value; } }
        public void SetDefaultXYTolerance() { m_tolerance = this is IGeographicCoordinateSystem ? 8.98315284119521e-09 : 0.001; }

        /// <summary>The ESRI well-known text of this coordinate system.</summary>
        public abstract string ToWkt();

        public void ExportToESRISpatialReference(out string buffer, out int bytes)
        {
            buffer = ToWkt();
            bytes = buffer.Length;
        }

        public void ImportFromESRISpatialReference(string buffer, out int bytes)
        {
            ISpatialReference sr = SpatialReferenceEnvironmentClass.FromWkt(buffer);
            ObjectGraph.CopyInto(sr, this);
            bytes = buffer.Length;
        }

        public esriSystem.IClone Clone() { return (esriSystem.IClone)ObjectGraph.DeepCopy(this); }
        public void Assign(esriSystem.IClone src) { ObjectGraph.CopyInto(src, this); }
        public bool IsEqual(esriSystem.IClone other) { return other is SpatialReferenceBase && ((SpatialReferenceBase)other).ToWkt() == ToWkt(); }
        public bool IsIdentical(esriSystem.IClone other) { return ReferenceEquals(this, other); }

        internal static string N(double d) { return d.ToString("R", CultureInfo.InvariantCulture); }
    }

    public partial class GeographicCoordinateSystemClass : SpatialReferenceBase, IGeographicCoordinateSystem
    {
        public IDatum Datum { get; set; }
        public IAngularUnit CoordinateUnit { get; set; }
        public string PrimeMeridianName { get; set; } = "Greenwich";
        public double PrimeMeridianLongitude { get; set; }

        public override string ToWkt()
        {
            ISpheroid s = Datum.Spheroid;
            double invf = s.Flattening == 0 ? 0 : 1 / s.Flattening;
            return "GEOGCS[\"" + Name + "\",DATUM[\"" + Datum.Name + "\",SPHEROID[\"" + s.Name + "\"," + N(s.SemiMajorAxis) + "," + N(invf) + "]],PRIMEM[\"" + PrimeMeridianName + "\"," + N(PrimeMeridianLongitude) + "],UNIT[\"" + CoordinateUnit.Name + "\"," + N(CoordinateUnit.RadiansPerUnit) + "]]";
        }
    }

    public partial class ProjectedCoordinateSystemClass : SpatialReferenceBase, IProjectedCoordinateSystem
    {
        public IGeographicCoordinateSystem GeographicCoordinateSystem { get; set; }
        public ILinearUnit CoordinateUnit { get; set; }
        public string ProjectionName { get; set; }
        /// <summary>Projection parameters in WKT order (name, value).</summary>
        public List<KeyValuePair<string, double>> Parameters { get; set; } = new List<KeyValuePair<string, double>>();

        public override string ToWkt()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("PROJCS[\"").Append(Name).Append("\",").Append(((SpatialReferenceBase)GeographicCoordinateSystem).ToWkt());
            sb.Append(",PROJECTION[\"").Append(ProjectionName).Append("\"]");
            foreach (KeyValuePair<string, double> p in Parameters) sb.Append(",PARAMETER[\"").Append(p.Key).Append("\",").Append(N(p.Value)).Append(']');
            sb.Append(",UNIT[\"").Append(CoordinateUnit.Name).Append("\",").Append(N(CoordinateUnit.MetersPerUnit)).Append("]]");
            return sb.ToString();
        }
    }

    public partial class UnknownCoordinateSystemClass : SpatialReferenceBase, IUnknownCoordinateSystem
    {
        public UnknownCoordinateSystemClass() { Name = "Unknown"; }
        public override string ToWkt() { return "{B286C06B-0879-11D2-AACA-00C04FA33C20}"; }
    }

    [ComImport, Guid("B4C6E5F8-0A62-4D8B-8F43-3A8E8D2A9C11"), CoClass(typeof(SpatialReferenceEnvironmentClass))]
    public partial interface SpatialReferenceEnvironment : ISpatialReferenceFactory3 { }

    /// <summary>Creates spatial references from factory codes, PRJ files and ESRI WKT strings.</summary>
    public partial class SpatialReferenceEnvironmentClass : StandInObject, SpatialReferenceEnvironment
    {
        private const double c_degree = 0.0174532925199433;

        /// <summary>
        /// Only the codes handled in ByCode are known here: four geographic systems, British
        /// National Grid, Irish Grid, Web Mercator, and WGS 1984 UTM zones 1 to 60 north and south.
        /// Any other code throws ArgumentException. ArcObjects accepts its full set of predefined
        /// coordinate system codes.
        /// </summary>
        public ISpatialReference CreateSpatialReference(int spatialReferenceCode)
        {
            ISpatialReference sr = ByCode(spatialReferenceCode);
            if (sr == null)
            {
                throw new ArgumentException("The spatial reference code " + spatialReferenceCode + " is not known.");
            }
            return sr;
        }

        public IGeographicCoordinateSystem CreateGeographicCoordinateSystem(int gcsType)
        {
            IGeographicCoordinateSystem g = ByCode(gcsType) as IGeographicCoordinateSystem;
            if (g == null) throw new ArgumentException("Not a geographic coordinate system code: " + gcsType);
            return g;
        }

        public IProjectedCoordinateSystem CreateProjectedCoordinateSystem(int pcsType)
        {
            IProjectedCoordinateSystem p = ByCode(pcsType) as IProjectedCoordinateSystem;
            if (p == null) throw new ArgumentException("Not a projected coordinate system code: " + pcsType);
            return p;
        }

        public ISpatialReference CreateESRISpatialReferenceFromPRJFile(string prjFile)
        {
            return FromWkt(File.ReadAllText(prjFile));
        }

        public ISpatialReference CreateESRISpatialReferenceFromPRJ(string prj)
        {
            return FromWkt(prj);
        }

        public void CreateESRISpatialReference(string spatialReferenceInfo, out ISpatialReference spatialReference, out int bytesRead)
        {
            spatialReference = FromWkt(spatialReferenceInfo);
            bytesRead = spatialReferenceInfo.Length;
        }

        /// <summary>
        /// Only five unit codes are known here, and any other code throws ArgumentException.
        /// ArcObjects defines many more linear and angular units.
        /// </summary>
        public IUnit CreateUnit(int unitType)
        {
            switch (unitType)
            {
                case 9001: return Meter();
                case 9002: return new LinearUnitClass { Name = "Foot", FactoryCode = 9002, MetersPerUnit = 0.3048 };
                case 9003: return new LinearUnitClass { Name = "Foot_US", FactoryCode = 9003, MetersPerUnit = 1200.0 / 3937.0 };
                case 9036: return new LinearUnitClass { Name = "Kilometer", FactoryCode = 9036, MetersPerUnit = 1000 };
                case 9102: return Degree();
                default: throw new ArgumentException("Unknown unit code " + unitType);
            }
        }

        private static LinearUnitClass Meter() { return new LinearUnitClass { Name = "Meter", FactoryCode = 9001, MetersPerUnit = 1.0 }; }
        private static AngularUnitClass Degree() { return new AngularUnitClass { Name = "Degree", FactoryCode = 9102, RadiansPerUnit = c_degree }; }

        private static GeographicCoordinateSystemClass Gcs(int code, string name, string datum, string spheroid, double a, double invf)
        {
            return new GeographicCoordinateSystemClass
            {
                Name = name,
                FactoryCode = code,
                Datum = new DatumClass { Name = datum, Spheroid = new SpheroidClass { Name = spheroid, SemiMajorAxis = a, InverseFlattening = invf } },
                CoordinateUnit = Degree()
            };
        }

        private static ProjectedCoordinateSystemClass Pcs(int code, string name, IGeographicCoordinateSystem gcs, string projection, params object[] parameters)
        {
            ProjectedCoordinateSystemClass p = new ProjectedCoordinateSystemClass { Name = name, FactoryCode = code, GeographicCoordinateSystem = gcs, ProjectionName = projection, CoordinateUnit = Meter() };
            for (int i = 0; i < parameters.Length; i += 2) p.Parameters.Add(new KeyValuePair<string, double>((string)parameters[i], Convert.ToDouble(parameters[i + 1], CultureInfo.InvariantCulture)));
            return p;
        }

        private static ISpatialReference ByCode(int code)
        {
            switch (code)
            {
                case 4326: return Gcs(4326, "GCS_WGS_1984", "D_WGS_1984", "WGS_1984", 6378137.0, 298.257223563);
                case 4277: return Gcs(4277, "GCS_OSGB_1936", "D_OSGB_1936", "Airy_1830", 6377563.396, 299.3249646);
                case 4258: return Gcs(4258, "GCS_ETRS_1989", "D_ETRS_1989", "GRS_1980", 6378137.0, 298.257222101);
                case 4299: return Gcs(4299, "GCS_TM65", "D_TM65", "Airy_Modified", 6377340.189, 299.3249646);
                case 27700:
                    return Pcs(27700, "British_National_Grid", (IGeographicCoordinateSystem)ByCode(4277), "Transverse_Mercator",
                        "False_Easting", 400000.0, "False_Northing", -100000.0, "Central_Meridian", -2.0, "Scale_Factor", 0.9996012717, "Latitude_Of_Origin", 49.0);
                case 29902:
                    return Pcs(29902, "TM65_Irish_Grid", (IGeographicCoordinateSystem)ByCode(4299), "Transverse_Mercator",
                        "False_Easting", 200000.0, "False_Northing", 250000.0, "Central_Meridian", -8.0, "Scale_Factor", 1.000035, "Latitude_Of_Origin", 53.5);
                case 3857:
                    return Pcs(3857, "WGS_1984_Web_Mercator_Auxiliary_Sphere", (IGeographicCoordinateSystem)ByCode(4326), "Mercator_Auxiliary_Sphere",
                        "False_Easting", 0.0, "False_Northing", 0.0, "Central_Meridian", 0.0, "Standard_Parallel_1", 0.0, "Auxiliary_Sphere_Type", 0.0);
            }
            if ((code > 32600 && code <= 32660) || (code > 32700 && code <= 32760))
            {
                int zone = code % 100;
                bool south = code > 32700;
                return Pcs(code, "WGS_1984_UTM_Zone_" + zone + (south ? "S" : "N"), (IGeographicCoordinateSystem)ByCode(4326), "Transverse_Mercator",
                    "False_Easting", 500000.0, "False_Northing", south ? 10000000.0 : 0.0, "Central_Meridian", -183.0 + 6 * zone, "Scale_Factor", 0.9996, "Latitude_Of_Origin", 0.0);
            }
            return null;
        }

        // ----- WKT -----

        private sealed class Node
        {
            public string Key;
            public List<object> Items = new List<object>();
            public Node Child(string key) { foreach (object o in Items) { Node n = o as Node; if (n != null && string.Equals(n.Key, key, StringComparison.OrdinalIgnoreCase)) return n; } return null; }
            public IEnumerable<Node> Children(string key) { foreach (object o in Items) { Node n = o as Node; if (n != null && string.Equals(n.Key, key, StringComparison.OrdinalIgnoreCase)) yield return n; } }
            public string Text(int i) { return Items.Count > i ? Items[i] as string : null; }
            public double Num(int i) { return Items.Count > i && Items[i] is double ? (double)Items[i] : 0; }
        }

        private static Node Parse(string s, ref int i)
        {
            Node n = new Node();
            int start = i;
            while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_')) i++;
            n.Key = s.Substring(start, i - start).Trim();
            while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
            if (i >= s.Length || (s[i] != '[' && s[i] != '(')) throw new FormatException("Bad WKT near " + i);
            i++;
            while (i < s.Length)
            {
                while (i < s.Length && (char.IsWhiteSpace(s[i]) || s[i] == ',')) i++;
                if (i >= s.Length) break;
                char c = s[i];
                if (c == ']' || c == ')') { i++; return n; }
                if (c == '"')
                {
                    int e = s.IndexOf('"', i + 1);
                    n.Items.Add(s.Substring(i + 1, e - i - 1));
                    i = e + 1;
                }
                else if (char.IsDigit(c) || c == '-' || c == '+' || c == '.')
                {
                    int st = i;
                    while (i < s.Length && (char.IsDigit(s[i]) || "+-.eE".IndexOf(s[i]) >= 0)) i++;
                    n.Items.Add(double.Parse(s.Substring(st, i - st), NumberStyles.Float, CultureInfo.InvariantCulture));
                }
                else
                {
                    n.Items.Add(Parse(s, ref i));
                }
            }
            return n;
        }

        /// <summary>A coordinate system from ESRI WKT (PROJCS or GEOGCS); anything else is unknown.</summary>
        public static ISpatialReference FromWkt(string wkt)
        {
            if (wkt == null) throw new ArgumentNullException("wkt");
            wkt = wkt.Trim();
            if (!(wkt.StartsWith("PROJCS", StringComparison.OrdinalIgnoreCase) || wkt.StartsWith("GEOGCS", StringComparison.OrdinalIgnoreCase)))
            {
                if (wkt.StartsWith("{") || wkt.Length == 0) return new UnknownCoordinateSystemClass();
                throw new FormatException("Not a coordinate system: " + wkt);
            }
            int i = 0;
            Node root = Parse(wkt, ref i);
            ISpatialReference sr = root.Key.ToUpperInvariant() == "PROJCS" ? (ISpatialReference)Projected(root) : Geographic(root);
            ((SpatialReferenceBase)sr).FactoryCode = CodeFor(sr);
            return sr;
        }

        private static int CodeFor(ISpatialReference sr)
        {
            foreach (int c in new[] { 4326, 4277, 4258, 4299, 27700, 29902, 3857 })
            {
                if (string.Equals(ByCode(c).Name, sr.Name, StringComparison.OrdinalIgnoreCase)) return c;
            }
            return 0;
        }

        private static GeographicCoordinateSystemClass Geographic(Node g)
        {
            Node datum = g.Child("DATUM");
            Node sph = datum == null ? null : datum.Child("SPHEROID");
            Node unit = g.Child("UNIT");
            Node prime = g.Child("PRIMEM");
            return new GeographicCoordinateSystemClass
            {
                Name = g.Text(0),
                Datum = new DatumClass { Name = datum == null ? "" : datum.Text(0), Spheroid = new SpheroidClass { Name = sph == null ? "" : sph.Text(0), SemiMajorAxis = sph == null ? 0 : sph.Num(1), InverseFlattening = sph == null ? 0 : sph.Num(2) } },
                CoordinateUnit = new AngularUnitClass { Name = unit == null ? "Degree" : unit.Text(0), FactoryCode = 9102, RadiansPerUnit = unit == null ? c_degree : unit.Num(1) },
                PrimeMeridianName = prime == null ? "Greenwich" : prime.Text(0),
                PrimeMeridianLongitude = prime == null ? 0 : prime.Num(1)
            };
        }

        private static ProjectedCoordinateSystemClass Projected(Node p)
        {
            Node unit = null;
            foreach (Node u in p.Children("UNIT")) unit = u;
            Node proj = p.Child("PROJECTION");
            ProjectedCoordinateSystemClass pcs = new ProjectedCoordinateSystemClass
            {
                Name = p.Text(0),
                GeographicCoordinateSystem = Geographic(p.Child("GEOGCS")),
                ProjectionName = proj == null ? "" : proj.Text(0),
                CoordinateUnit = new LinearUnitClass { Name = unit == null ? "Meter" : unit.Text(0), MetersPerUnit = unit == null ? 1 : unit.Num(1), FactoryCode = unit != null && unit.Num(1) == 1 ? 9001 : 0 }
            };
            foreach (Node par in p.Children("PARAMETER")) pcs.Parameters.Add(new KeyValuePair<string, double>(par.Text(0), par.Num(1)));
            return pcs;
        }
    }
}
