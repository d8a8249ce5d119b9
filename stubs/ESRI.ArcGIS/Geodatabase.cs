// Stand-in for ArcObjects esriGeodatabase (ESRI.ArcGIS.Geodatabase): the interfaces and enums of
// tables, rows, cursors, filters, selection sets, datasets, names and workspaces, plus the small
// coclasses (fields, geometry definitions, query/spatial filters, field checker, ID enumerators).
// Tables, rows, cursors and selection sets: Table.cs; workspaces and names: Workspace.cs; shapefile
// files: Shapefile.cs; rasters: Raster.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    public enum esriFieldType
    {
        esriFieldTypeSmallInteger = 0,
        esriFieldTypeInteger = 1,
        esriFieldTypeSingle = 2,
        esriFieldTypeDouble = 3,
        esriFieldTypeString = 4,
        esriFieldTypeDate = 5,
        esriFieldTypeOID = 6,
        esriFieldTypeGeometry = 7,
        esriFieldTypeBlob = 8,
        esriFieldTypeRaster = 9,
        esriFieldTypeGUID = 10,
        esriFieldTypeGlobalID = 11,
        esriFieldTypeXML = 12
    }

    public enum esriDatasetType
    {
        esriDTAny = 1,
        esriDTContainer = 2,
        esriDTGeo = 3,
        esriDTFeatureDataset = 4,
        esriDTFeatureClass = 5,
        esriDTTable = 10,
        esriDTRelationshipClass = 11,
        esriDTRasterDataset = 12,
        esriDTRasterBand = 13,
        esriDTNetworkDataset = 19
    }

    public enum esriFeatureType
    {
        esriFTSimple = 1,
        esriFTSimpleJunction = 7,
        esriFTSimpleEdge = 8,
        esriFTComplexJunction = 9,
        esriFTComplexEdge = 10,
        esriFTAnnotation = 11,
        esriFTCoverageAnnotation = 12,
        esriFTDimension = 13,
        esriFTRasterCatalogItem = 14
    }

    public enum esriSelectionType
    {
        esriSelectionTypeIDSet = 1,
        esriSelectionTypeSnapshot = 2,
        esriSelectionTypeHybrid = 3
    }

    public enum esriSelectionOption
    {
        esriSelectionOptionNormal = 1,
        esriSelectionOptionOnlyOne = 2,
        esriSelectionOptionEmpty = 3
    }

    public enum esriSetOperation
    {
        esriSetUnion = 1,
        esriSetIntersection = 2,
        esriSetDifference = 3,
        esriSetSymDifference = 4
    }

    public enum esriSpatialRelEnum
    {
        esriSpatialRelUndefined = 0,
        esriSpatialRelIntersects = 1,
        esriSpatialRelEnvelopeIntersects = 2,
        esriSpatialRelIndexIntersects = 3,
        esriSpatialRelTouches = 4,
        esriSpatialRelOverlaps = 5,
        esriSpatialRelCrosses = 6,
        esriSpatialRelWithin = 7,
        esriSpatialRelContains = 8,
        esriSpatialRelRelation = 9
    }

    public enum esriSearchOrder
    {
        esriSearchOrderSpatial = 0,
        esriSearchOrderAttribute = 1
    }

    public enum esriWorkspaceType
    {
        esriFileSystemWorkspace = 0,
        esriLocalDatabaseWorkspace = 1,
        esriRemoteDatabaseWorkspace = 2
    }

    public enum esriNetworkDatasetType
    {
        esriNDTGeodatabase = 1,
        esriNDTShapefile = 2,
        esriNDTSDC = 3
    }

    public enum esriFieldNameErrorType
    {
        esriNoFieldError = 0,
        esriSQLReservedWord = 1,
        esriDuplicatedFieldName = 2,
        esriInvalidCharacter = 3,
        esriInvalidFieldNameLength = 4
    }

    // ----- fields -----

    public partial interface IField
    {
        string Name { get; }
        string AliasName { get; }
        esriFieldType Type { get; }
        int Length { get; }
        int Precision { get; }
        int Scale { get; }
        bool IsNullable { get; }
        bool Editable { get; }
        bool Required { get; }
        object DefaultValue { get; }
        IGeometryDef GeometryDef { get; }
        bool CheckValue(object Value);
    }

    public partial interface IFieldEdit : IField
    {
        new string Name { get; set; }
        new string AliasName { get; set; }
        new esriFieldType Type { get; set; }
        new int Length { get; set; }
        new int Precision { get; set; }
        new int Scale { get; set; }
        new bool IsNullable { get; set; }
        new bool Editable { get; set; }
        new bool Required { get; set; }
        new object DefaultValue { get; set; }
        string Name_2 { set; }
        string AliasName_2 { set; }
        esriFieldType Type_2 { set; }
        int Length_2 { set; }
        int Precision_2 { set; }
        int Scale_2 { set; }
        bool IsNullable_2 { set; }
        bool Editable_2 { set; }
        bool Required_2 { set; }
        object DefaultValue_2 { set; }
        IGeometryDef GeometryDef_2 { set; }
    }

    public partial interface IFields
    {
        int FieldCount { get; }
        IField get_Field(int Index);
        int FindField(string Name);
        int FindFieldByAliasName(string Name);
    }

    public partial interface IFieldsEdit : IFields
    {
        void AddField(IField Field);
        void DeleteField(IField Field);
        void DeleteAllFields();
        int FieldCount_2 { set; }
        void set_Field(int Index, IField Field);
    }

    public partial interface IGeometryDef
    {
        esriGeometryType GeometryType { get; }
        ISpatialReference SpatialReference { get; }
        bool HasZ { get; }
        bool HasM { get; }
        int GridCount { get; }
        double get_GridSize(int Index);
        int AvgNumPoints { get; }
    }

    public partial interface IGeometryDefEdit : IGeometryDef
    {
        esriGeometryType GeometryType_2 { set; }
        ISpatialReference SpatialReference_2 { set; }
        bool HasZ_2 { set; }
        bool HasM_2 { set; }
        int GridCount_2 { set; }
        void set_GridSize(int Index, double size);
        int AvgNumPoints_2 { set; }
    }

    // ----- classes, tables, rows -----

    public partial interface IClass
    {
        IFields Fields { get; }
        int FindField(string Name);
        bool HasOID { get; }
        string OIDFieldName { get; }
        void AddField(IField Field);
        void DeleteField(IField Field);
    }

    public partial interface IObjectClass : IClass
    {
        int ObjectClassID { get; }
        string AliasName { get; }
    }

    public partial interface ITable : IClass
    {
        IRow CreateRow();
        IRowBuffer CreateRowBuffer();
        IRow GetRow(int OID);
        ICursor GetRows(object oids, bool Recycling);
        int RowCount(IQueryFilter QueryFilter);
        ICursor Search(IQueryFilter QueryFilter, bool Recycling);
        ICursor Update(IQueryFilter QueryFilter, bool Recycling);
        ICursor Insert(bool useBuffering);
        ISelectionSet Select(IQueryFilter QueryFilter, esriSelectionType selType, esriSelectionOption selOption, IWorkspace selectionContainer);
        void DeleteSearchedRows(IQueryFilter QueryFilter);
        void UpdateSearchedRows(IQueryFilter QueryFilter, IRowBuffer buffer);
    }

    public partial interface IFeatureClass : IObjectClass
    {
        esriGeometryType ShapeType { get; }
        esriFeatureType FeatureType { get; }
        string ShapeFieldName { get; }
        IField AreaField { get; }
        IField LengthField { get; }
        IFeatureDataset FeatureDataset { get; }
        int FeatureClassID { get; }
        IFeature CreateFeature();
        IFeature GetFeature(int ID);
        IFeatureCursor GetFeatures(object fids, bool Recycling);
        IFeatureBuffer CreateFeatureBuffer();
        int FeatureCount(IQueryFilter QueryFilter);
        IFeatureCursor Search(IQueryFilter filter, bool Recycling);
        IFeatureCursor Update(IQueryFilter filter, bool Recycling);
        IFeatureCursor Insert(bool useBuffering);
        ISelectionSet Select(IQueryFilter QueryFilter, esriSelectionType selType, esriSelectionOption selOption, IWorkspace selectionContainer);
    }

    public partial interface IRowBuffer
    {
        object get_Value(int Index);
        void set_Value(int Index, object Value);
        IFields Fields { get; }
    }

    public partial interface IRow : IRowBuffer
    {
        bool HasOID { get; }
        int OID { get; }
        ITable Table { get; }
        void Store();
        void Delete();
    }

    public partial interface IObject : IRow
    {
        IObjectClass Class { get; }
    }

    public partial interface IFeatureBuffer : IRowBuffer
    {
        IGeometry Shape { get; set; }
    }

    public partial interface IFeature : IObject
    {
        IGeometry Shape { get; set; }
        IGeometry ShapeCopy { get; }
        IEnvelope Extent { get; }
        esriFeatureType FeatureType { get; }
    }

    public partial interface ICursor
    {
        IFields Fields { get; }
        int FindField(string Name);
        IRow NextRow();
        object InsertRow(IRowBuffer buffer);
        void UpdateRow(IRow Row);
        void DeleteRow();
        void Flush();
    }

    public partial interface IFeatureCursor
    {
        IFields Fields { get; }
        int FindField(string Name);
        IFeature NextFeature();
        object InsertFeature(IFeatureBuffer buffer);
        void UpdateFeature(IFeature Object);
        void DeleteFeature();
        void Flush();
    }

    public partial interface IQueryFilter
    {
        string WhereClause { get; set; }
        string SubFields { get; set; }
        ISpatialReference get_OutputSpatialReference(string FieldName);
        void set_OutputSpatialReference(string FieldName, ISpatialReference OutputSpatialReference);
        void AddField(string SubField);
    }

    public partial interface IQueryFilterDefinition
    {
        string PostfixClause { get; set; }
    }

    public partial interface ISpatialFilter : IQueryFilter
    {
        IGeometry Geometry { get; set; }
        string GeometryField { get; set; }
        esriSpatialRelEnum SpatialRel { get; set; }
        string SpatialRelDescription { get; set; }
        esriSearchOrder SearchOrder { get; set; }
    }

    public partial interface IEnumIDs
    {
        int Next();
        void Reset();
    }

    public partial interface ISelectionSet
    {
        int Count { get; }
        IEnumIDs IDs { get; }
        ITable Target { get; }
        IName FullName { get; }
        void Add(int OID);
        void AddList(int Count, ref int OIDList);
        void RemoveList(int Count, ref int OIDList);
        void Combine(ISelectionSet otherSet, esriSetOperation setOp, out ISelectionSet resultSet);
        ISelectionSet Select(IQueryFilter QueryFilter, esriSelectionType selType, esriSelectionOption selOption, IWorkspace selectionContainer);
        void Search(IQueryFilter QueryFilter, bool Recycling, out ICursor Cursor);
        void Refresh();
        void MakePermanent();
    }

    public partial interface ISelectionSet2 : ISelectionSet
    {
        void Update(IQueryFilter QueryFilter, bool Recycling, out ICursor Cursor);
    }

    // ----- datasets, names, workspaces -----

    public partial interface IDataset
    {
        string Name { get; }
        string BrowseName { get; set; }
        string Category { get; }
        esriDatasetType Type { get; }
        IWorkspace Workspace { get; }
        IName FullName { get; }
        IPropertySet PropertySet { get; }
        IEnumDataset Subsets { get; }
        bool CanCopy();
        bool CanDelete();
        bool CanRename();
        IDataset Copy(string copyName, IWorkspace copyWorkspace);
        void Delete();
        void Rename(string Name);
    }

    public partial interface IGeoDataset
    {
        ISpatialReference SpatialReference { get; }
        IEnvelope Extent { get; }
    }

    public partial interface IEnumDataset
    {
        IDataset Next();
        void Reset();
    }

    public partial interface IDatasetName
    {
        string Name { get; set; }
        esriDatasetType Type { get; }
        string Category { get; set; }
        IWorkspaceName WorkspaceName { get; set; }
        IEnumDatasetName SubsetNames { get; }
    }

    public partial interface IEnumDatasetName
    {
        IDatasetName Next();
        void Reset();
    }

    public partial interface IFeatureDatasetName
    {
        IEnumDatasetName FeatureClassNames { get; }
    }

    public partial interface IFeatureClassName
    {
        IDatasetName FeatureDatasetName { get; set; }
        esriFeatureType FeatureType { get; set; }
        esriGeometryType ShapeType { get; set; }
        string ShapeFieldName { get; set; }
    }

    public partial interface ITableName { }

    public partial interface IFeatureDataset
    {
        IFeatureClass CreateFeatureClass(string Name, IFields Fields, UID CLSID, UID EXTCLSID, esriFeatureType FeatureType, string ShapeFieldName, string ConfigKeyword);
    }

    public partial interface IFeatureClassContainer
    {
        int ClassCount { get; }
        IFeatureClass get_Class(int Index);
        IFeatureClass get_ClassByName(string Name);
        IEnumFeatureClass Classes { get; }
    }

    public partial interface IEnumFeatureClass
    {
        IFeatureClass Next();
        void Reset();
    }

    public partial interface IWorkspace
    {
        string PathName { get; }
        esriWorkspaceType Type { get; }
        IWorkspaceFactory WorkspaceFactory { get; }
        IPropertySet ConnectionProperties { get; }
        IEnumDataset get_Datasets(esriDatasetType DatasetType);
        IEnumDatasetName get_DatasetNames(esriDatasetType DatasetType);
        bool IsDirectory();
        bool Exists();
        void ExecuteSQL(string sqlStmt);
    }

    public partial interface IWorkspace2 : IWorkspace
    {
        bool get_NameExists(esriDatasetType Type, string Name);
    }

    public partial interface IFeatureWorkspace
    {
        ITable OpenTable(string Name);
        IFeatureClass OpenFeatureClass(string Name);
        IFeatureDataset OpenFeatureDataset(string Name);
        ITable CreateTable(string Name, IFields Fields, UID CLSID, UID EXTCLSID, string ConfigKeyword);
        IFeatureClass CreateFeatureClass(string Name, IFields Fields, UID CLSID, UID EXTCLSID, esriFeatureType FeatureType, string ShapeFieldName, string ConfigKeyword);
        IFeatureDataset CreateFeatureDataset(string Name, ISpatialReference SpatialReference);
    }

    public partial interface IWorkspaceEdit
    {
        void StartEditing(bool withUndoRedo);
        void StopEditing(bool saveEdits);
        void StartEditOperation();
        void StopEditOperation();
        void AbortEditOperation();
        bool IsBeingEdited();
    }

    public partial interface IWorkspaceFactory
    {
        IWorkspace Open(IPropertySet ConnectionProperties, int hWnd);
        IWorkspace OpenFromFile(string fileName, int hWnd);
        IWorkspaceName Create(string parentDirectory, string Name, IPropertySet ConnectionProperties, int hWnd);
        bool IsWorkspace(string fileName);
        bool ContainsWorkspace(string parentDirectory, IFileNames fileNames);
        IWorkspaceName GetWorkspaceName(string parentDirectory, IFileNames fileNames);
        esriWorkspaceType WorkspaceType { get; }
        UID GetClassID();
        string get_WorkspaceDescription(bool plural);
        IPropertySet ReadConnectionPropertiesFromFile(string fileName);
    }

    public partial interface IWorkspaceFactory2 : IWorkspaceFactory
    {
        IWorkspace OpenFromString(string connectStr, int hWnd);
    }

    public partial interface IFileNames
    {
        void Add(string Name);
        string Next();
        void Reset();
        bool IsDirectory();
    }

    public partial interface IWorkspaceName
    {
        string PathName { get; set; }
        string WorkspaceFactoryProgID { get; set; }
        IWorkspaceFactory WorkspaceFactory { get; }
        IPropertySet ConnectionProperties { get; set; }
        esriWorkspaceType Type { get; }
        string Category { get; }
        string BrowseName { get; set; }
    }

    public partial interface IVersionedObject
    {
        bool IsRegisteredAsVersioned { get; }
        void RegisterAsVersioned(bool Value);
    }

    public partial interface IObjectClassInfo2
    {
        bool CanBypassEditSession();
        bool CanBypassStoreMethod();
    }

    public partial interface ISchemaLock { }

    // ----- field checker -----

    public partial interface IFieldError
    {
        int FieldIndex { get; }
        esriFieldNameErrorType FieldError { get; }
    }

    public partial interface IEnumFieldError
    {
        IFieldError Next();
        void Reset();
    }

    public partial interface IFieldChecker
    {
        IWorkspace InputWorkspace { get; set; }
        IWorkspace ValidateWorkspace { get; set; }
        void Validate(IFields Fields, out IEnumFieldError Error, out IFields FixedFields);
        void ValidateField(int FieldIndex, IFields Fields, out IEnumFieldError Error, out IFields FixedFields);
        void ValidateTableName(string TableName, out string FixedName);
    }

    public partial interface IEnumGeometryBind
    {
        void BindGeometrySource(IQueryFilter outputFilter, object Source);
    }

    public partial interface INetworkDataset
    {
        esriNetworkDatasetType NetworkType { get; }
    }

    public partial interface IFieldInfo
    {
        string Alias { get; set; }
        bool Visible { get; set; }
        bool Highlight { get; set; }
        bool Readonly { get; set; }
    }

    public partial class FieldInfoClass : StandInObject, IFieldInfo
    {
        public string Alias { get; set; }
        public bool Visible { get; set; } = true;
        public bool Highlight { get; set; }
        public bool Readonly { get; set; }
    }

    /// <summary>The fields of a layer or stand-alone table with their display infos.</summary>
    public partial interface ITableFields
    {
        int FieldCount { get; }
        IField get_Field(int Index);
        IFieldInfo get_FieldInfo(int Index);
        int FindField(string FieldName);
    }

    // ----- rasters (implementations: Raster.cs) -----

    public enum rstPixelType
    {
        PT_U1 = 0,
        PT_U2 = 1,
        PT_U4 = 2,
        PT_UCHAR = 3,
        PT_CHAR = 4,
        PT_USHORT = 5,
        PT_SHORT = 6,
        PT_ULONG = 7,
        PT_LONG = 8,
        PT_FLOAT = 9,
        PT_DOUBLE = 10,
        PT_COMPLEX = 11,
        PT_DCOMPLEX = 12,
        PT_CSHORT = 13,
        PT_CLONG = 14,
        PT_UNKNOWN = -1
    }

    public partial interface IRaster { }

    public partial interface IRasterDataset
    {
        string Format { get; }
        string CompressionType { get; }
        IRaster CreateDefaultRaster();
    }

    public partial interface IRasterBand
    {
        IRasterStatistics Statistics { get; }
        void ComputeStatsAndHist();
    }

    public partial interface IRasterStatistics
    {
        double Minimum { get; }
        double Maximum { get; }
        double Mean { get; }
        double StandardDeviation { get; }
        bool IsValid { get; }
        void Recalculate();
    }

    public partial interface IRasterBandCollection
    {
        int Count { get; }
        IRasterBand Item(int Index);
    }

    // ----- small coclasses -----

    public partial class FieldClass : StandInObject, Field, IClone
    {
        private string m_alias;
        public FieldClass() { IsNullable = true; Editable = true; Length = 0; }
        public string Name { get; set; }
        public string AliasName { get { return string.IsNullOrEmpty(m_alias) ? Name : m_alias; } set { m_alias = value; } }
        public esriFieldType Type { get; set; }
        public int Length { get; set; }
        public int Precision { get; set; }
        public int Scale { get; set; }
        public bool IsNullable { get; set; }
        public bool Editable { get; set; }
        public bool Required { get; set; }
        public object DefaultValue { get; set; }
        public IGeometryDef GeometryDef { get; set; }
        public string Name_2 { set { Name = value; } }
        public string AliasName_2 { set { AliasName = value; } }
        public esriFieldType Type_2 { set { Type = value; } }
        public int Length_2 { set { Length = value; } }
        public int Precision_2 { set { Precision = value; } }
        public int Scale_2 { set { Scale = value; } }
        public bool IsNullable_2 { set { IsNullable = value; } }
        public bool Editable_2 { set { Editable = value; } }
        public bool Required_2 { set { Required = value; } }
        public object DefaultValue_2 { set { DefaultValue = value; } }
        public IGeometryDef GeometryDef_2 { set { GeometryDef = value; } }

        public bool CheckValue(object Value)
        {
            if (Value == null || Value is DBNull) return IsNullable;
            try { TableClass.ConvertValue(this, Value); return true; } catch (Exception) { return false; }
        }

        public IClone Clone()
        {
            FieldClass f = (FieldClass)MemberwiseClone();
            if (GeometryDef is IClone) f.GeometryDef = (IGeometryDef)((IClone)GeometryDef).Clone();
            return f;
        }

        public void Assign(IClone src) { ObjectGraph.CopyInto(src, this); }
        public bool IsEqual(IClone other) { IField o = other as IField; return o != null && string.Equals(o.Name, Name, StringComparison.OrdinalIgnoreCase) && o.Type == Type; }
        public bool IsIdentical(IClone other) { return ReferenceEquals(this, other); }
    }

    [ComImport, Guid("A1B38C2E-5E0D-4F7A-9C7B-2D1F0E3B4A51"), CoClass(typeof(FieldClass))]
    public partial interface Field : IFieldEdit { }

    public partial class FieldsClass : StandInObject, Fields, IClone
    {
        private readonly List<IField> m_fields = new List<IField>();

        public int FieldCount { get { return m_fields.Count; } }
        public int FieldCount_2 { set { while (m_fields.Count < value) m_fields.Add(null); while (m_fields.Count > value) m_fields.RemoveAt(m_fields.Count - 1); } }
        public IField get_Field(int Index) { return m_fields[Index]; }
        public void set_Field(int Index, IField Field) { m_fields[Index] = Field; }
        public void AddField(IField Field) { m_fields.Add(Field); }
        public void DeleteField(IField Field) { m_fields.Remove(Field); }
        public void DeleteAllFields() { m_fields.Clear(); }

        /// <summary>Finds by name ignoring case; a qualified name (OWNER.FIELD) also matches its last part.</summary>
        public int FindField(string Name)
        {
            if (Name == null) return -1;
            int i = m_fields.FindIndex(f => f != null && string.Equals(f.Name, Name, StringComparison.OrdinalIgnoreCase));
            if (i < 0 && Name.Contains("."))
            {
                string last = Name.Substring(Name.LastIndexOf('.') + 1);
                i = m_fields.FindIndex(f => f != null && string.Equals(f.Name, last, StringComparison.OrdinalIgnoreCase));
            }
            return i;
        }

        public int FindFieldByAliasName(string Name)
        {
            return m_fields.FindIndex(f => f != null && string.Equals(f.AliasName, Name, StringComparison.OrdinalIgnoreCase));
        }

        public IClone Clone()
        {
            FieldsClass c = new FieldsClass();
            foreach (IField f in m_fields) c.m_fields.Add(f is IClone ? (IField)((IClone)f).Clone() : f);
            return c;
        }

        public void Assign(IClone src) { m_fields.Clear(); m_fields.AddRange(((FieldsClass)src).m_fields); }
        public bool IsEqual(IClone other) { FieldsClass o = other as FieldsClass; return o != null && o.m_fields.Count == m_fields.Count; }
        public bool IsIdentical(IClone other) { return ReferenceEquals(this, other); }
    }

    [ComImport, Guid("6E5C4B3F-8A2D-4C1E-B9F0-7D3E2A1C5B68"), CoClass(typeof(FieldsClass))]
    public partial interface Fields : IFieldsEdit { }

    public partial class GeometryDefClass : StandInObject, GeometryDef, IClone
    {
        private readonly List<double> m_grid = new List<double>();
        public esriGeometryType GeometryType { get; set; }
        public ISpatialReference SpatialReference { get; set; }
        public bool HasZ { get; set; }
        public bool HasM { get; set; }
        public int GridCount { get { return m_grid.Count; } set { while (m_grid.Count < value) m_grid.Add(0); while (m_grid.Count > value) m_grid.RemoveAt(m_grid.Count - 1); } }
        public int AvgNumPoints { get; set; }
        public esriGeometryType GeometryType_2 { set { GeometryType = value; } }
        public ISpatialReference SpatialReference_2 { set { SpatialReference = value; } }
        public bool HasZ_2 { set { HasZ = value; } }
        public bool HasM_2 { set { HasM = value; } }
        public int GridCount_2 { set { GridCount = value; } }
        public int AvgNumPoints_2 { set { AvgNumPoints = value; } }
        public double get_GridSize(int Index) { return m_grid[Index]; }
        public void set_GridSize(int Index, double size) { if (Index >= m_grid.Count) GridCount = Index + 1; m_grid[Index] = size; }
        public IClone Clone() { GeometryDefClass g = (GeometryDefClass)ObjectGraph.DeepCopy(this); return g; }
        public void Assign(IClone src) { ObjectGraph.CopyInto(src, this); }
        public bool IsEqual(IClone other) { IGeometryDef o = other as IGeometryDef; return o != null && o.GeometryType == GeometryType; }
        public bool IsIdentical(IClone other) { return ReferenceEquals(this, other); }
    }

    [ComImport, Guid("3D9A7E21-6C4B-4F58-A0E3-9B8C1D2E4F70"), CoClass(typeof(GeometryDefClass))]
    public partial interface GeometryDef : IGeometryDefEdit { }

    public partial class QueryFilterClass : StandInObject, QueryFilter, IQueryFilterDefinition, IClone
    {
        private readonly Dictionary<string, ISpatialReference> m_outSr = new Dictionary<string, ISpatialReference>(StringComparer.OrdinalIgnoreCase);
        private string m_subFields = "*";
        public string WhereClause { get; set; } = "";
        public string SubFields { get { return m_subFields; } set { m_subFields = value; } }
        public string PostfixClause { get; set; } = "";
        public ISpatialReference get_OutputSpatialReference(string FieldName) { ISpatialReference sr; return m_outSr.TryGetValue(FieldName ?? "", out sr) ? sr : null; }
        public void set_OutputSpatialReference(string FieldName, ISpatialReference OutputSpatialReference) { m_outSr[FieldName ?? ""] = OutputSpatialReference; }

        public void AddField(string SubField)
        {
            if (m_subFields == "*" || string.IsNullOrEmpty(m_subFields)) m_subFields = SubField;
            else m_subFields += "," + SubField;
        }

        public IClone Clone() { return (IClone)ObjectGraph.DeepCopy(this); }
        public void Assign(IClone src) { ObjectGraph.CopyInto(src, this); }
        public bool IsEqual(IClone other) { IQueryFilter o = other as IQueryFilter; return o != null && o.WhereClause == WhereClause; }
        public bool IsIdentical(IClone other) { return ReferenceEquals(this, other); }
    }

    [ComImport, Guid("8F4E2C1A-7B3D-4E5F-9A1B-0C2D3E4F5A6B"), CoClass(typeof(QueryFilterClass))]
    public partial interface QueryFilter : IQueryFilter { }

    public partial class SpatialFilterClass : QueryFilterClass, SpatialFilter
    {
        public IGeometry Geometry { get; set; }
        public string GeometryField { get; set; }
        public esriSpatialRelEnum SpatialRel { get; set; } = esriSpatialRelEnum.esriSpatialRelIntersects;
        public string SpatialRelDescription { get; set; }
        public esriSearchOrder SearchOrder { get; set; }
    }

    [ComImport, Guid("2B7C9D4E-1A3F-4B6C-8D0E-5F7A9B1C3D2E"), CoClass(typeof(SpatialFilterClass))]
    public partial interface SpatialFilter : ISpatialFilter { }

    public partial class EnumIDsClass : StandInObject, IEnumIDs
    {
        private readonly List<int> m_ids;
        private int m_pos;
        public EnumIDsClass(IEnumerable<int> ids) { m_ids = ids.ToList(); }
        public int Next() { return m_pos < m_ids.Count ? m_ids[m_pos++] : -1; }
        public void Reset() { m_pos = 0; }
    }

    public partial class FieldErrorClass : StandInObject, IFieldError
    {
        public int FieldIndex { get; set; }
        public esriFieldNameErrorType FieldError { get; set; }
    }

    public partial class EnumFieldErrorClass : StandInObject, IEnumFieldError
    {
        private readonly List<IFieldError> m_errors;
        private int m_pos;
        public EnumFieldErrorClass(List<IFieldError> errors) { m_errors = errors; }
        public IFieldError Next() { return m_pos < m_errors.Count ? m_errors[m_pos++] : null; }
        public void Reset() { m_pos = 0; }
    }

    /// <summary>Checks field names against the target workspace: length (10 for shapefiles and dBASE
    /// tables, 64 otherwise), characters (letters, digits, underscore; no leading digit), reserved
    /// words and duplicates. Fixed names replace bad characters by "_" and cut to the length.</summary>
    public partial class FieldCheckerClass : StandInObject, IFieldChecker
    {
        /// <summary>
        /// This is a fixed list of 30 words, used for every workspace. The ArcObjects field checker
        /// takes its reserved words from the workspace it validates against.
        /// </summary>
        private static readonly string[] s_reserved = { "ADD", "ALL", "ALTER", "AND", "AS", "ASC", "BETWEEN", "BY", "CREATE", "DELETE", "DESC", "DROP", "EXISTS", "FROM", "GROUP", "IN", "INSERT", "INTO", "IS", "LIKE", "NOT", "NULL", "OR", "ORDER", "SELECT", "SET", "TABLE", "UPDATE", "VALUES", "WHERE" };
        public IWorkspace InputWorkspace { get; set; }
        public IWorkspace ValidateWorkspace { get; set; }

        private int MaxLength { get { WorkspaceClass w = ValidateWorkspace as WorkspaceClass; return w != null && w.Kind == WorkspaceKind.Shapefile ? 10 : 64; } }

        public void Validate(IFields Fields, out IEnumFieldError Error, out IFields FixedFields)
        {
            Check(Fields, Enumerable.Range(0, Fields.FieldCount), out Error, out FixedFields);
        }

        public void ValidateField(int FieldIndex, IFields Fields, out IEnumFieldError Error, out IFields FixedFields)
        {
            Check(Fields, new[] { FieldIndex }, out Error, out FixedFields);
        }

        private void Check(IFields fields, IEnumerable<int> which, out IEnumFieldError error, out IFields fixedFields)
        {
            FieldsClass fixd = (FieldsClass)((IClone)fields).Clone();
            List<IFieldError> errors = new List<IFieldError>();
            HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            List<int> check = which.ToList();
            for (int i = 0; i < fixd.FieldCount; i++)
            {
                IFieldEdit f = (IFieldEdit)fixd.get_Field(i);
                if (!check.Contains(i)) { seen.Add(f.Name); continue; }
                string name = f.Name ?? "";
                esriFieldNameErrorType e = esriFieldNameErrorType.esriNoFieldError;
                if (Regex.IsMatch(name, "[^A-Za-z0-9_]") || (name.Length > 0 && char.IsDigit(name[0])))
                {
                    e = esriFieldNameErrorType.esriInvalidCharacter;
                    name = Regex.Replace(name, "[^A-Za-z0-9_]", "_");
                    if (name.Length > 0 && char.IsDigit(name[0])) name = "F" + name;
                }
                if (name.Length > MaxLength) { if (e == esriFieldNameErrorType.esriNoFieldError) e = esriFieldNameErrorType.esriInvalidFieldNameLength; name = name.Substring(0, MaxLength); }
                if (s_reserved.Contains(name.ToUpperInvariant())) { if (e == esriFieldNameErrorType.esriNoFieldError) e = esriFieldNameErrorType.esriSQLReservedWord; name = name + "_"; }
                if (seen.Contains(name)) { if (e == esriFieldNameErrorType.esriNoFieldError) e = esriFieldNameErrorType.esriDuplicatedFieldName; string b = name.Length >= MaxLength ? name.Substring(0, MaxLength - 2) : name; int n = 1; while (seen.Contains(b + "_" + n)) n++; name = b + "_" + n; }
                seen.Add(name);
                if (e != esriFieldNameErrorType.esriNoFieldError)
                {
                    errors.Add(new FieldErrorClass { FieldIndex = i, FieldError = e });
                    f.Name = name;
                }
            }
            error = errors.Count == 0 ? null : new EnumFieldErrorClass(errors);
            fixedFields = fixd;
        }

        public void ValidateTableName(string TableName, out string FixedName)
        {
            // Only characters outside letters, digits and underscore are replaced, and a leading
            // digit gets a "T" prefix. No length limit or reserved-word check is applied, unlike
            // the ArcObjects field checker, which also fixes table names that are reserved words.
            string n = Regex.Replace(TableName ?? "", "[^A-Za-z0-9_]", "_");
            if (n.Length > 0 && char.IsDigit(n[0])) n = "T" + n;
            FixedName = n;
        }
    }

    /// <summary>Enumerates the shapes of a feature class or selection set (after BindGeometrySource).</summary>
    public partial class EnumFeatureGeometryClass : StandInObject, IEnumGeometry, IEnumGeometryBind
    {
        private List<IGeometry> m_shapes = new List<IGeometry>();
        private int m_pos;

        public void BindGeometrySource(IQueryFilter outputFilter, object Source)
        {
            m_shapes = new List<IGeometry>();
            m_pos = 0;
            ICursor cursor;
            if (Source is ISelectionSet)
            {
                ((ISelectionSet)Source).Search(outputFilter, false, out cursor);
            }
            else
            {
                cursor = ((ITable)Source).Search(outputFilter, false);
            }
            IRow row = cursor.NextRow();
            while (row != null)
            {
                IGeometry g = ((IFeature)row).Shape;
                if (g != null) m_shapes.Add(g);
                row = cursor.NextRow();
            }
        }

        public int Count { get { return m_shapes.Count; } }
        public IGeometry Next() { return m_pos < m_shapes.Count ? m_shapes[m_pos++] : null; }
        public void Reset() { m_pos = 0; }
    }
}
