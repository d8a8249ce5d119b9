// Stand-in for the contents of ArcObjects personal geodatabases (esriDataSourcesGDB
// AccessWorkspaceFactory, an Access .mdb): a .mdb file that holds the plain text form below is read
// into the workspace's in-memory datasets the first time the workspace is opened in the process; an
// empty .mdb (as Create makes it) holds nothing. Nothing is written back to the file. The form, one
// item a line ('#' starts a comment line):
//   DATASET <name>                                  a feature dataset; the classes below belong to it
//   CLASS <name> POLYGON|POLYLINE|ANNOTATION [<field>:String|Double|Integer ...]
//   <WKT shape>|<value>|...                          a feature: its shape, then the declared fields
//   TABLE <name> [<field>:String|Double|Integer ...] a standalone table (outside any dataset)
//   <value>|<value>|...                              a row of the table: the declared fields
// Every class has OBJECTID and Shape first, then the declared fields (a table: OBJECTID first). An
// annotation class also has an Element field holding each feature's text element: its text is
// TextString, its size FontSize and its geometry the feature's shape (the text's baseline).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.DataSourcesGDB
{
    public partial class AccessWorkspaceFactoryClass
    {
        private static readonly HashSet<IWorkspace> s_read = new HashSet<IWorkspace>();

        /// <summary>Opens the personal geodatabase, reading its text form on the first open.</summary>
        public override IWorkspace OpenFromFile(string fileName, int hWnd)
        {
            IWorkspace ws = base.OpenFromFile(fileName, hWnd);
            lock (s_read)
            {
                if (s_read.Add(ws)) PersonalGeodatabaseText.Read((IFeatureWorkspace)ws, WorkspaceClass.LocalPath(fileName));
            }
            return ws;
        }
    }

    /// <summary>Reads the text form of a personal geodatabase (see the file comment).</summary>
    internal static class PersonalGeodatabaseText
    {
        internal static void Read(IFeatureWorkspace ws, string path)
        {
            ISpatialReference sr = new UnknownCoordinateSystemClass();
            NetTopologySuite.IO.WKTReader wkt = new NetTopologySuite.IO.WKTReader();
            IFeatureDataset dataset = null;
            IFeatureClass fc = null;
            ITable table = null;
            esriGeometryType shapeType = esriGeometryType.esriGeometryPolygon;
            bool annotation = false;
            int n = 0;
            foreach (string raw in File.ReadAllLines(path))
            {
                n++;
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words[0] == "DATASET")
                {
                    dataset = ws.CreateFeatureDataset(words[1], sr);
                    table = null;
                }
                else if (words[0] == "TABLE")
                {
                    IFieldsEdit fields = new FieldsClass();
                    fields.AddField(new FieldClass { Name = "OBJECTID", Type = esriFieldType.esriFieldTypeOID });
                    AddDeclared(fields, words, 2);
                    table = ws.CreateTable(words[1], (IFields)fields, null, null, "");
                    fc = null;
                }
                else if (words[0] == "CLASS")
                {
                    table = null;
                    annotation = words[2] == "ANNOTATION";
                    shapeType = words[2] == "POLYGON" ? esriGeometryType.esriGeometryPolygon : esriGeometryType.esriGeometryPolyline;
                    IGeometryDefEdit def = new GeometryDefClass();
                    def.GeometryType_2 = shapeType;
                    def.SpatialReference_2 = sr;
                    IFieldsEdit fields = new FieldsClass();
                    fields.AddField(new FieldClass { Name = "OBJECTID", Type = esriFieldType.esriFieldTypeOID });
                    fields.AddField(new FieldClass { Name = "Shape", Type = esriFieldType.esriFieldTypeGeometry, GeometryDef = (IGeometryDef)def });
                    AddDeclared(fields, words, 3);
                    if (annotation) fields.AddField(new FieldClass { Name = "Element", Type = esriFieldType.esriFieldTypeBlob });
                    esriFeatureType ft = annotation ? esriFeatureType.esriFTAnnotation : esriFeatureType.esriFTSimple;
                    fc = dataset != null ? dataset.CreateFeatureClass(words[1], (IFields)fields, null, null, ft, "Shape", "")
                        : ws.CreateFeatureClass(words[1], (IFields)fields, null, null, ft, "Shape", "");
                }
                else if (table != null)
                {
                    IRow row = table.CreateRow();
                    string[] parts = line.Split('|');
                    for (int i = 0; i < parts.Length; i++)
                    {
                        IField field = table.Fields.get_Field(i + 1);
                        row.set_Value(i + 1, field.Type == esriFieldType.esriFieldTypeString ? (object)parts[i] : double.Parse(parts[i], CultureInfo.InvariantCulture));
                    }
                    row.Store();
                }
                else
                {
                    if (fc == null) throw new InvalidDataException(path + " line " + n + ": a feature before any CLASS.");
                    string[] parts = line.Split('|');
                    IFeature f = fc.CreateFeature();
                    IGeometry shape = GeometryBase.FromNts(wkt.Read(parts[0]), shapeType, sr);
                    f.Shape = shape;
                    for (int i = 1; i < parts.Length; i++)
                    {
                        IField field = fc.Fields.get_Field(i + 1);
                        f.set_Value(i + 1, field.Type == esriFieldType.esriFieldTypeString ? (object)parts[i] : double.Parse(parts[i], CultureInfo.InvariantCulture));
                    }
                    if (annotation)
                    {
                        ITextSymbol symbol = new TextSymbolClass { Size = Convert.ToDouble(f.get_Value(fc.FindField("FontSize"))) };
                        ITextElement text = new TextElementClass { Text = (string)f.get_Value(fc.FindField("TextString")), Symbol = symbol };
                        ((IElement)text).Geometry = (IGeometry)((ESRI.ArcGIS.esriSystem.IClone)shape).Clone();
                        f.set_Value(fc.FindField("Element"), text);
                    }
                    f.Store();
                }
            }
        }

        /// <summary>Adds the fields declared as name:type from words[first] on.</summary>
        private static void AddDeclared(IFieldsEdit fields, string[] words, int first)
        {
            for (int i = first; i < words.Length; i++)
            {
                string[] nt = words[i].Split(':');
                esriFieldType t = nt[1] == "Double" ? esriFieldType.esriFieldTypeDouble : nt[1] == "Integer" ? esriFieldType.esriFieldTypeInteger : esriFieldType.esriFieldTypeString;
                fields.AddField(new FieldClass { Name = nt[0], Type = t, Length = t == esriFieldType.esriFieldTypeString ? 255 : 0 });
            }
        }
    }
}
