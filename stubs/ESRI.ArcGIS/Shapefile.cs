// Stand-in for the ArcObjects shapefile data source (esriDataSourcesFile): reads and writes real
// .shp/.shx/.dbf/.prj files (and stand-alone dBASE tables) through the served package
// NetTopologySuite.IO.Esri.Shapefile. Field types map as in ArcGIS: FID (OID) and Shape are implicit,
// N(<=4,0) SmallInteger, N(<=9,0) Integer, other numbers Double (F(<=13) Single), C String, D Date.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Dbf;
using NetTopologySuite.IO.Esri.Dbf.Fields;
using NetTopologySuite.IO.Esri.Shapefiles.Writers;
using Nts = NetTopologySuite.Geometries;

namespace ESRI.ArcGIS.Geodatabase
{
    public static partial class ShapefileStore
    {
        private static readonly string[] s_parts = { ".shp", ".shx", ".dbf", ".prj", ".cpg", ".sbn", ".sbx", ".shp.xml", ".qix", ".fbn", ".fbx", ".ain", ".aih", ".atx", ".ixs", ".mxs", ".dbf.xml" };

        public static bool IsPartOfShapefile(string fileName, string name)
        {
            string rest = fileName.Substring(name.Length);
            return s_parts.Any(p => string.Equals(p, rest, StringComparison.OrdinalIgnoreCase));
        }

        private static FieldClass Field(string name, esriFieldType type, int length)
        {
            return new FieldClass { Name = name, Type = type, Length = length };
        }

        /// <summary>The fields a new shapefile (or dBASE table) gets for the fields asked for:
        /// FID/OID first, then Shape, then the attributes with names cut to 10 characters.</summary>
        internal static IFields ShapefileFields(IFields asked, bool withShape)
        {
            FieldsClass f = new FieldsClass();
            f.AddField(Field(withShape ? "FID" : "OID", esriFieldType.esriFieldTypeOID, 4));
            if (withShape)
            {
                for (int i = 0; i < asked.FieldCount; i++)
                {
                    IField g = asked.get_Field(i);
                    if (g.Type == esriFieldType.esriFieldTypeGeometry)
                    {
                        FieldClass s = Field(g.Name, esriFieldType.esriFieldTypeGeometry, 0);
                        s.GeometryDef = g.GeometryDef;
                        f.AddField(s);
                        break;
                    }
                }
            }
            for (int i = 0; i < asked.FieldCount; i++)
            {
                IField a = asked.get_Field(i);
                if (a.Type == esriFieldType.esriFieldTypeOID || a.Type == esriFieldType.esriFieldTypeGeometry || a.Type == esriFieldType.esriFieldTypeBlob || a.Type == esriFieldType.esriFieldTypeRaster)
                {
                    continue;
                }
                string name = a.Name.Length > 10 ? a.Name.Substring(0, 10) : a.Name;
                esriFieldType t = a.Type == esriFieldType.esriFieldTypeGUID || a.Type == esriFieldType.esriFieldTypeGlobalID || a.Type == esriFieldType.esriFieldTypeXML ? esriFieldType.esriFieldTypeString : a.Type;
                FieldClass c = Field(name, t, t == esriFieldType.esriFieldTypeString ? (a.Length > 0 ? Math.Min(a.Length, 254) : 50) : a.Length);
                c.AliasName = a.AliasName == a.Name ? name : a.AliasName;
                c.Precision = a.Precision;
                c.Scale = a.Scale;
                if (f.FindField(name) < 0) f.AddField(c);
            }
            if (f.FieldCount == (withShape ? 2 : 1))
            {
                f.AddField(Field("Id", esriFieldType.esriFieldTypeInteger, 9));
            }
            return f;
        }

        private static esriGeometryType GeometryTypeOf(ShapeType t)
        {
            if (t.IsPoint()) return esriGeometryType.esriGeometryPoint;
            if (t.IsMultiPoint()) return esriGeometryType.esriGeometryMultipoint;
            if (t.IsPolyLine()) return esriGeometryType.esriGeometryPolyline;
            return esriGeometryType.esriGeometryPolygon;
        }

        private static ShapeType ShapeTypeOf(esriGeometryType t)
        {
            switch (t)
            {
                case esriGeometryType.esriGeometryPoint: return ShapeType.Point;
                case esriGeometryType.esriGeometryMultipoint: return ShapeType.MultiPoint;
                case esriGeometryType.esriGeometryPolyline: return ShapeType.PolyLine;
                default: return ShapeType.Polygon;
            }
        }

        private static FieldClass FieldOf(DbfField d)
        {
            if (d is DbfCharacterField) return Field(d.Name, esriFieldType.esriFieldTypeString, d.Length);
            if (d is DbfDateField) return Field(d.Name, esriFieldType.esriFieldTypeDate, 8);
            if (d is DbfLogicalField) return Field(d.Name, esriFieldType.esriFieldTypeString, 1);
            FieldClass f;
            if (d.NumericScale == 0 && d.FieldType != DbfType.Float)
            {
                f = Field(d.Name, d.Length <= 4 ? esriFieldType.esriFieldTypeSmallInteger : d.Length <= 9 ? esriFieldType.esriFieldTypeInteger : esriFieldType.esriFieldTypeDouble, d.Length);
            }
            else
            {
                f = Field(d.Name, d.FieldType == DbfType.Float && d.Length <= 13 ? esriFieldType.esriFieldTypeSingle : esriFieldType.esriFieldTypeDouble, d.Length);
            }
            f.Precision = d.Length;
            f.Scale = d.NumericScale;
            return f;
        }

        private static ISpatialReference ReadPrj(string projection)
        {
            if (string.IsNullOrWhiteSpace(projection)) return new UnknownCoordinateSystemClass();
            try { return SpatialReferenceEnvironmentClass.FromWkt(projection); }
            catch (FormatException) { return new UnknownCoordinateSystemClass(); }
        }

        /// <summary>
        /// Every record is read into an in-memory table when the class is opened. ArcObjects
        /// instead reads shapefile rows from disk through cursors, so edits to the files made after
        /// this call are not seen here.
        /// </summary>
        internal static FeatureClassClass ReadFeatureClass(WorkspaceClass ws, string name, string shpPath)
        {
            using (var reader = Shapefile.OpenRead(shpPath))
            {
                esriGeometryType gt = GeometryTypeOf(reader.ShapeType);
                ISpatialReference sr = ReadPrj(reader.Projection);
                FieldsClass fields = new FieldsClass();
                fields.AddField(Field("FID", esriFieldType.esriFieldTypeOID, 4));
                FieldClass shape = Field("Shape", esriFieldType.esriFieldTypeGeometry, 0);
                shape.GeometryDef = new GeometryDefClass { GeometryType = gt, SpatialReference = sr, HasZ = reader.ShapeType.HasZ(), HasM = reader.ShapeType.HasM() };
                fields.AddField(shape);
                List<DbfField> dbf = new List<DbfField>();
                for (int i = 0; i < reader.Fields.Count; i++)
                {
                    dbf.Add(reader.Fields[i]);
                    fields.AddField(FieldOf(reader.Fields[i]));
                }
                FeatureClassClass fc = new FeatureClassClass(ws, name, fields, "Shape", esriFeatureType.esriFTSimple, 0);
                int fid = 0;
                bool deleted;
                while (reader.Read(out deleted))
                {
                    if (deleted) continue;
                    DataRow dr = fc.Data.NewRow();
                    dr[fc.OidColumn] = fid++;
                    Nts.Geometry g = reader.Geometry;
                    dr["Shape"] = g == null || g.IsEmpty ? (object)DBNull.Value : GeometryBase.FromNts(g, gt, sr);
                    for (int i = 0; i < dbf.Count; i++)
                    {
                        dr[i + 2] = TableClass.ConvertValue(fields.get_Field(i + 2), dbf[i].Value);
                    }
                    fc.Data.Rows.Add(dr);
                }
                fc.Data.AcceptChanges();
                fc.NextOid = fid;
                return fc;
            }
        }

        internal static TableClass ReadTable(WorkspaceClass ws, string name, string dbfPath)
        {
            using (DbfReader reader = new DbfReader(dbfPath, null))
            {
                FieldsClass fields = new FieldsClass();
                fields.AddField(Field("OID", esriFieldType.esriFieldTypeOID, 4));
                List<DbfField> dbf = new List<DbfField>();
                for (int i = 0; i < reader.Fields.Count; i++)
                {
                    dbf.Add(reader.Fields[i]);
                    fields.AddField(FieldOf(reader.Fields[i]));
                }
                TableClass t = new TableClass(ws, name, fields, 0);
                int oid = 0;
                bool deleted;
                while (reader.Read(out deleted))
                {
                    if (deleted) continue;
                    DataRow dr = t.Data.NewRow();
                    dr[t.OidColumn] = oid++;
                    for (int i = 0; i < dbf.Count; i++) dr[i + 1] = TableClass.ConvertValue(fields.get_Field(i + 1), dbf[i].Value);
                    t.Data.Rows.Add(dr);
                }
                t.Data.AcceptChanges();
                t.NextOid = oid;
                return t;
            }
        }

        private static DbfField DbfFieldOf(IField f)
        {
            string name = f.Name.Length > 10 ? f.Name.Substring(0, 10) : f.Name;
            switch (f.Type)
            {
                case esriFieldType.esriFieldTypeSmallInteger: return new DbfNumericInt32Field(name, 4);
                case esriFieldType.esriFieldTypeInteger: return new DbfNumericInt32Field(name, 9);
                case esriFieldType.esriFieldTypeSingle: return new DbfFloatField(name, 13, 6);
                case esriFieldType.esriFieldTypeDouble: return new DbfNumericDoubleField(name, 19, Math.Max(f.Scale, 11));
                case esriFieldType.esriFieldTypeDate: return new DbfDateField(name, 8);
                default: return new DbfCharacterField(name, f.Length > 0 ? Math.Min(f.Length, 254) : 254);
            }
        }

        private static void SetValue(DbfField d, object v)
        {
            if (v == null || v is DBNull)
            {
                d.Value = null;
                return;
            }
            if (d is DbfNumericInt32Field) ((DbfNumericInt32Field)d).NumericValue = Convert.ToInt32(v);
            else if (d is DbfFloatField) ((DbfFloatField)d).NumericValue = Convert.ToDouble(v);
            else if (d is DbfNumericDoubleField) ((DbfNumericDoubleField)d).NumericValue = Convert.ToDouble(v);
            else if (d is DbfDateField) ((DbfDateField)d).DateValue = Convert.ToDateTime(v);
            else
            {
                string s = Convert.ToString(v);
                if (s.Length > d.Length) s = s.Substring(0, d.Length);
                ((DbfCharacterField)d).StringValue = s;
            }
        }

        /// <summary>An empty shape of the class's type (written as a null shape).</summary>
        private static Nts.Geometry EmptyOf(esriGeometryType t)
        {
            Nts.GeometryFactory f = GeometryBase.Factory;
            switch (t)
            {
                case esriGeometryType.esriGeometryPoint: return f.CreatePoint();
                case esriGeometryType.esriGeometryMultipoint: return f.CreateMultiPoint();
                case esriGeometryType.esriGeometryPolyline: return f.CreateMultiLineString();
                default: return f.CreateMultiPolygon();
            }
        }

        /// <summary>Writes the rows of a table to a shapefile (feature class) or dBASE file (table).</summary>
        internal static void Write(TableClass table, string path)
        {
            List<int> attr = new List<int>();
            List<DbfField> dbf = new List<DbfField>();
            for (int i = 0; i < table.m_fields.FieldCount; i++)
            {
                IField f = table.m_fields.get_Field(i);
                if (f.Type == esriFieldType.esriFieldTypeOID || f.Type == esriFieldType.esriFieldTypeGeometry || f.Type == esriFieldType.esriFieldTypeBlob || f.Type == esriFieldType.esriFieldTypeRaster) continue;
                attr.Add(i);
                dbf.Add(DbfFieldOf(f));
            }
            List<DataRow> rows = table.Data.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted).OrderBy(r => (int)r[table.OidColumn]).ToList();
            FeatureClassClass fc = table as FeatureClassClass;
            if (fc == null)
            {
                using (DbfWriter w = new DbfWriter(path, dbf, Encoding.UTF8))
                {
                    foreach (DataRow r in rows)
                    {
                        for (int k = 0; k < attr.Count; k++) SetValue(dbf[k], r[table.m_fields.get_Field(attr[k]).Name]);
                        w.Write();
                    }
                }
                return;
            }
            ShapefileWriterOptions options = new ShapefileWriterOptions(ShapeTypeOf(fc.ShapeType), dbf.ToArray());
            options.Encoding = Encoding.UTF8;
            SpatialReferenceBase sr = fc.SpatialReference as SpatialReferenceBase;
            if (sr != null && !(sr is UnknownCoordinateSystemClass)) options.Projection = sr.ToWkt();
            string prj = Path.ChangeExtension(path, ".prj");
            if (File.Exists(prj)) File.Delete(prj);
            using (ShapefileWriter w = Shapefile.OpenWrite(path, options))
            {
                foreach (DataRow r in rows)
                {
                    for (int k = 0; k < attr.Count; k++) SetValue(w.Fields[k], r[table.m_fields.get_Field(attr[k]).Name]);
                    IGeometry g = r[fc.ShapeFieldName] as IGeometry;
                    w.Geometry = g == null || g.IsEmpty ? EmptyOf(fc.ShapeType) : GeometryBase.NtsOf(g);
                    w.Write();
                }
            }
        }
    }
}
