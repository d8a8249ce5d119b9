// Stand-in for the ArcObjects geodatabase and raster members the analysis engines call
// (esriGeodatabase / esriDataSourcesRaster): settable geometry definitions, feature ID sets, pixel
// blocks written into a raster through IRasterEdit, raster SaveAs (a copy of the pixels in the target
// raster workspace, written as a plain text grid, see Raster.cs), spatial reference changes of raster
// datasets, and in-memory relationship classes (the key fields a display join matches on).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    public partial interface IGeometryDefEdit
    {
        new esriGeometryType GeometryType { get; set; }
        new ISpatialReference SpatialReference { get; set; }
        new int GridCount { get; set; }
    }

    public partial interface IFieldEdit
    {
        new IGeometryDef GeometryDef { get; set; }
    }

    /// <summary>Describes a feature class for a tool (the engines create one and do not keep it).</summary>
    public partial class FeatureClassDescriptorClass : StandInObject
    {
    }

    // ----- statistics results -----

    public partial interface IStatisticsResults
    {
        int Count { get; }
        double Minimum { get; }
        double Maximum { get; }
        double Sum { get; }
        double Mean { get; }
        double StandardDeviation { get; }
    }

    // ----- rasters: pixel blocks, edits, SaveAs -----

    public partial interface IPixelBlock
    {
        int Width { get; }
        int Height { get; }
        int Planes { get; }
        rstPixelType get_PixelType(int plane);
        object get_SafeArray(int plane);
        void set_SafeArray(int plane, object Value);
    }

    public partial interface IPixelBlock3 : IPixelBlock
    {
        object get_PixelData(int plane);
        void set_PixelData(int plane, object Value);
    }

    public partial interface IRaster
    {
        IPixelBlock CreatePixelBlock(IPnt size);
        void Read(IPnt tlc, IPixelBlock block);
    }

    public partial interface IRasterEdit
    {
        bool CanEdit();
        void Write(IPnt tlc, IPixelBlock block);
        void Refresh();
    }

    public partial interface IRasterBandCollection
    {
        IDataset SaveAs(string Name, IWorkspace location, string Format);
    }

    public partial interface IGeoDatasetSchemaEdit
    {
        bool CanAlterSpatialReference { get; }
        void AlterSpatialReference(ISpatialReference spatialReference);
    }

    public partial interface IGeoDatasetSchemaEdit2 : IGeoDatasetSchemaEdit
    {
    }

    // ----- in-memory relationship classes -----

    public enum esriRelCardinality
    {
        esriRelCardinalityOneToOne = 1,
        esriRelCardinalityOneToMany = 2,
        esriRelCardinalityManyToMany = 3
    }

    public enum esriJoinType
    {
        esriLeftOuterJoin = 0,
        esriLeftInnerJoin = 1
    }

    public partial interface IRelationshipClass
    {
        IObjectClass OriginClass { get; }
        IObjectClass DestinationClass { get; }
        string OriginPrimaryKey { get; }
        string OriginForeignKey { get; }
        string ForwardPathLabel { get; }
        string BackwardPathLabel { get; }
        esriRelCardinality Cardinality { get; }
    }

    public partial interface IMemoryRelationshipClassFactory
    {
        IRelationshipClass Open(string Name, IObjectClass OriginForeignClass, string OriginPrimaryKey, IObjectClass DestinationForeignClass, string OriginForeignKey, string ForwardLabel, string BackwardLabel, esriRelCardinality Cardinality);
    }

    /// <summary>A relationship between two classes on a key field of each (origin primary key = destination key).</summary>
    public partial class MemoryRelationshipClassClass : StandInObject, IRelationshipClass, IDataset
    {
        private string m_name;
        internal MemoryRelationshipClassClass(string name) { m_name = name; }
        public IObjectClass OriginClass { get; internal set; }
        public IObjectClass DestinationClass { get; internal set; }
        public string OriginPrimaryKey { get; internal set; }
        public string OriginForeignKey { get; internal set; }
        public string ForwardPathLabel { get; internal set; }
        public string BackwardPathLabel { get; internal set; }
        public esriRelCardinality Cardinality { get; internal set; }

        string IDataset.Name { get { return m_name; } }
        string IDataset.BrowseName { get { return m_name; } set { } }
        string IDataset.Category { get { return "Memory Relationship Class"; } }
        esriDatasetType IDataset.Type { get { return esriDatasetType.esriDTRelationshipClass; } }
        IWorkspace IDataset.Workspace { get { return OriginClass is IDataset ? ((IDataset)OriginClass).Workspace : null; } }
        IName IDataset.FullName { get { return null; } }
        IPropertySet IDataset.PropertySet { get { return new PropertySetClass(); } }
        IEnumDataset IDataset.Subsets { get { return new EnumDatasetClass(new IDataset[0]); } }
        bool IDataset.CanCopy() { return false; }
        bool IDataset.CanDelete() { return false; }
        bool IDataset.CanRename() { return false; }
        IDataset IDataset.Copy(string copyName, IWorkspace copyWorkspace) { throw new COMException("Copy is not supported.", unchecked((int)0x80004001)); }
        void IDataset.Delete() { }
        void IDataset.Rename(string Name) { m_name = Name; }
    }

    [ComImport, Guid("3F6A9D2C-1B7E-4C58-9A3D-6E2F8B1C4D75"), CoClass(typeof(MemoryRelationshipClassFactoryClass))]
    public partial interface MemoryRelationshipClassFactory : IMemoryRelationshipClassFactory { }

    public partial class MemoryRelationshipClassFactoryClass : StandInObject, MemoryRelationshipClassFactory
    {
        public IRelationshipClass Open(string Name, IObjectClass OriginForeignClass, string OriginPrimaryKey, IObjectClass DestinationForeignClass, string OriginForeignKey, string ForwardLabel, string BackwardLabel, esriRelCardinality Cardinality)
        {
            if (OriginForeignClass == null || DestinationForeignClass == null || OriginForeignClass.FindField(OriginPrimaryKey) < 0 || DestinationForeignClass.FindField(OriginForeignKey) < 0)
            {
                throw new COMException("The relationship key fields were not found.", unchecked((int)0x80040309));
            }
            return new MemoryRelationshipClassClass(Name)
            {
                OriginClass = OriginForeignClass,
                DestinationClass = DestinationForeignClass,
                OriginPrimaryKey = OriginPrimaryKey,
                OriginForeignKey = OriginForeignKey,
                ForwardPathLabel = ForwardLabel,
                BackwardPathLabel = BackwardLabel,
                Cardinality = Cardinality
            };
        }
    }

    // ----- joined classes (the display table of a layer with a join) -----

    /// <summary>
    /// Builds the joined feature class of a display join: every field of the layer's class and of
    /// the joined class, named "Class.Field" with the plain name as alias; one feature per feature of
    /// the layer's class (same ObjectID and shape), with the values of the first joined row whose key
    /// matches (none for a left outer join without a match; the feature is dropped for an inner join).
    /// </summary>
    public static partial class JoinedClasses
    {
        public static IFeatureClass Join(IFeatureClass layerClass, IRelationshipClass relationship, esriJoinType joinType)
        {
            IObjectClass other = ReferenceEquals(relationship.DestinationClass, layerClass) ? relationship.OriginClass : relationship.DestinationClass;
            string layerKey = ReferenceEquals(relationship.DestinationClass, layerClass) ? relationship.OriginForeignKey : relationship.OriginPrimaryKey;
            string otherKey = ReferenceEquals(relationship.DestinationClass, layerClass) ? relationship.OriginPrimaryKey : relationship.OriginForeignKey;
            string layerName = ((IDataset)layerClass).Name, otherName = ((IDataset)other).Name;
            FieldsClass fields = new FieldsClass();
            List<KeyValuePair<int, int>> map = new List<KeyValuePair<int, int>>();
            AddFields(fields, layerClass.Fields, layerName, 0, map);
            AddFields(fields, other.Fields, otherName, 1, map);
            WorkspaceClass ws = WorkspaceClass.Get(WorkspaceKind.InMemory, "join\\" + layerName + "_" + otherName + "_" + Guid.NewGuid().ToString("N"), "esriDataSourcesGDB.InMemoryWorkspaceFactory.1");
            FeatureClassClass joined = new FeatureClassClass(ws, layerName, fields, layerName + "." + layerClass.ShapeFieldName, layerClass.FeatureType, 0);
            joined.AliasName = layerName;
            ws.Register(joined);

            Dictionary<string, IRow> byKey = new Dictionary<string, IRow>(StringComparer.OrdinalIgnoreCase);
            int otherKeyIndex = other.FindField(otherKey);
            ICursor oc = ((ITable)other).Search(null, false);
            for (IRow r = oc.NextRow(); r != null; r = oc.NextRow())
            {
                string k = Convert.ToString(r.get_Value(otherKeyIndex));
                if (!byKey.ContainsKey(k)) byKey[k] = r;
            }
            int layerKeyIndex = layerClass.FindField(layerKey);
            IFeatureCursor lc = layerClass.Search(null, false);
            for (IFeature f = lc.NextFeature(); f != null; f = lc.NextFeature())
            {
                IRow match;
                byKey.TryGetValue(Convert.ToString(f.get_Value(layerKeyIndex)), out match);
                if (match == null && joinType == esriJoinType.esriLeftInnerJoin) continue;
                RowClass values = joined.NewRow();
                values.PendingOid = f.OID;
                for (int i = 0; i < map.Count; i++)
                {
                    if (joined.m_fields.get_Field(i).Type == esriFieldType.esriFieldTypeOID) continue;
                    object v = map[i].Key == 0 ? f.get_Value(map[i].Value) : (match == null ? DBNull.Value : match.get_Value(map[i].Value));
                    values.set_Value(i, v);
                }
                joined.InsertValues(values);
                joined.NextOid = Math.Max(joined.NextOid, f.OID + 1);
            }
            return joined;
        }

        private static void AddFields(FieldsClass target, IFields source, string prefix, int side, List<KeyValuePair<int, int>> map)
        {
            for (int i = 0; i < source.FieldCount; i++)
            {
                IField f = source.get_Field(i);
                FieldClass c = (FieldClass)((IClone)f).Clone();
                c.Name = prefix + "." + f.Name;
                c.AliasName = f.AliasName;
                if (side == 1 && c.Type == esriFieldType.esriFieldTypeOID)
                {
                    c.Type = esriFieldType.esriFieldTypeInteger;
                    c.IsNullable = true;
                }
                target.AddField(c);
                map.Add(new KeyValuePair<int, int>(side, i));
            }
        }
    }
}

namespace ESRI.ArcGIS.DataSourcesRaster
{
    using ESRI.ArcGIS.Geodatabase;

    /// <summary>A block of pixels, one array per plane indexed [column, row] (float for PT_FLOAT, else double).</summary>
    public partial class PixelBlockClass : StandInObject, IPixelBlock3
    {
        private readonly Array[] m_planes;
        private readonly rstPixelType m_type;

        internal PixelBlockClass(int width, int height, int planes, rstPixelType type)
        {
            Width = width;
            Height = height;
            m_type = type;
            m_planes = new Array[planes];
            // Every pixel type other than PT_FLOAT gets an array of double here. ArcObjects
            // instead hands out arrays whose element type matches the block's pixel type, such as
            // byte for PT_UCHAR.
            Type t = type == rstPixelType.PT_FLOAT ? typeof(float) : typeof(double);
            for (int p = 0; p < planes; p++) m_planes[p] = Array.CreateInstance(t, width, height);
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public int Planes { get { return m_planes.Length; } }
        public rstPixelType get_PixelType(int plane) { return m_type; }
        public object get_PixelData(int plane) { return m_planes[plane]; }
        public object get_SafeArray(int plane) { return m_planes[plane]; }

        public void set_PixelData(int plane, object Value)
        {
            Array a = (Array)Value;
            if (a.Rank != 2 || a.GetLength(0) != Width || a.GetLength(1) != Height)
            {
                throw new COMException("The pixel array does not match the block size.", unchecked((int)0x80070057));
            }
            m_planes[plane] = a;
        }

        public void set_SafeArray(int plane, object Value) { set_PixelData(plane, Value); }
        internal double Value(int plane, int col, int row) { return Convert.ToDouble(m_planes[plane].GetValue(col, row)); }
        internal void SetValue(int plane, int col, int row, double v) { m_planes[plane].SetValue(Convert.ChangeType(v, m_planes[plane].GetType().GetElementType()), col, row); }
    }

    public partial class RasterClass : IRasterEdit
    {
        /// <summary>A new block of the given size; its pixels start at 0.</summary>
        public IPixelBlock CreatePixelBlock(IPnt size)
        {
            // The block always has a single plane, whatever the raster's band count. ArcObjects
            // creates one plane per band of the raster.
            return new PixelBlockClass(Math.Max(0, (int)size.X), Math.Max(0, (int)size.Y), 1, m_dataset.PixelType);
        }

        /// <summary>Fills the block with the pixels whose top-left corner is tlc (outside the raster: NoData).</summary>
        public void Read(IPnt tlc, IPixelBlock block)
        {
            PixelBlockClass b = (PixelBlockClass)block;
            for (int c = 0; c < b.Width; c++)
            {
                for (int r = 0; r < b.Height; r++)
                {
                    int col = (int)tlc.X + c, row = (int)tlc.Y + r;
                    bool inside = col >= 0 && row >= 0 && col < m_dataset.Columns && row < m_dataset.Rows;
                    b.SetValue(0, c, r, inside ? m_dataset.Values[row, col] : m_dataset.NoData);
                }
            }
        }

        public bool CanEdit() { return true; }

        /// <summary>Writes the block's pixels into the dataset from tlc (column, row); cells beyond the raster are dropped.</summary>
        public void Write(IPnt tlc, IPixelBlock block)
        {
            PixelBlockClass b = (PixelBlockClass)block;
            for (int c = 0; c < b.Width; c++)
            {
                for (int r = 0; r < b.Height; r++)
                {
                    int col = (int)tlc.X + c, row = (int)tlc.Y + r;
                    if (col < 0 || row < 0 || col >= m_dataset.Columns || row >= m_dataset.Rows) continue;
                    double v = b.Value(0, c, r);
                    m_dataset.Values[row, col] = (float)v == (float)m_dataset.NoData ? m_dataset.NoData : v;
                }
            }
            m_dataset.m_workspace.PersistDataset(m_dataset);
        }

        public void Refresh() { }

        public IDataset SaveAs(string Name, IWorkspace location, string Format) { return m_dataset.SaveAs(Name, location, Format); }
    }

    public partial class RasterDatasetClass : IGeoDatasetSchemaEdit2
    {
        public bool CanAlterSpatialReference { get { return true; } }
        public void AlterSpatialReference(ISpatialReference spatialReference) { m_sr = spatialReference; }

        /// <summary>Copies the pixels into a new raster dataset of the target raster workspace.</summary>
        public IDataset SaveAs(string Name, IWorkspace location, string Format)
        {
            WorkspaceClass ws = location as WorkspaceClass;
            if (ws == null || ws.Kind != WorkspaceKind.Raster)
            {
                throw new COMException("Rasters can be saved to a raster folder only.", unchecked((int)0x80040351));
            }
            if (ws.get_NameExists(esriDatasetType.esriDTRasterDataset, Name))
            {
                throw new COMException("The raster " + Name + " already exists.", unchecked((int)0x80040353));
            }
            RasterDatasetClass copy = new RasterDatasetClass(ws, Name, Columns, Rows, XMin, YMin, CellSize, PixelType, m_sr) { NoData = NoData };
            copy.Values = (double[,])Values.Clone();
            copy.FormatName = string.IsNullOrEmpty(Format) ? FormatName : Format;
            ws.Register(copy);
            ws.PersistDataset(copy);
            return copy;
        }
    }

    /// <summary>A band answers for the raster properties (NoData is a float for float rasters).</summary>
    public partial class RasterBandClass : IRasterProps
    {
        private RasterDatasetClass Ds { get { return m_dataset; } }
        public int Width { get { return Ds.Columns; } set { } }
        public int Height { get { return Ds.Rows; } set { } }
        public rstPixelType PixelType { get { return Ds.PixelType; } set { Ds.PixelType = value; } }
        public IEnvelope Extent { get { return Ds.Extent; } set { } }
        public ISpatialReference SpatialReference { get { return Ds.SpatialReference; } set { Ds.SpatialReference = value; } }

        public object NoDataValue
        {
            get { return Ds.PixelType == rstPixelType.PT_FLOAT ? (object)(float)Ds.NoData : Ds.NoData; }
            set { Ds.NoData = Convert.ToDouble(value); }
        }

        public IPnt MeanCellSize()
        {
            PntClass p = new PntClass();
            p.SetCoords(Ds.CellSize, Ds.CellSize);
            return p;
        }
    }
}
