// Stand-in for the ArcObjects geoprocessing framework (esriGeoprocessing / esriGeoDatabase GP types /
// esriGeoprocessingUI): GP values (strings, numbers, booleans, dates, value tables, feature layers,
// table views and data elements named by catalog path), their data types and domains (coded values,
// ranges, feature class geometry types, field types, composites), parameters, messages, the
// environment manager with its settings, the GP utilities (unpack/pack, internal validation, decoding
// layers and tables, opening, testing and deleting datasets by catalog path), function and data type
// names, toolboxes (.tbx files listing a factory's tools) and ArcToolbox. Datasets are opened through
// the workspace stand-ins (Workspace.cs); a layer value names a layer of the running map or a dataset.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.esriSystem
{
    public partial interface IEnumBSTR
    {
        string Next();
        void Reset();
    }

    public partial interface IBStringArray
    {
        int Count { get; }
        string get_Element(int index);
        void AddString(string str);
    }

    public partial interface IVariantStream
    {
        object Read();
        void Write(object Value);
    }

    public partial interface IPersistVariant
    {
        UID ID { get; }
        void Load(IVariantStream Stream);
        void Save(IVariantStream Stream);
    }

    public partial interface IXMLSerializeData
    {
        string TypeName { get; set; }
        string TypeNamespaceURI { get; set; }
        void AddString(string Name, string Value);
        int Find(string Name);
        string GetString(int Index);
    }

    public partial interface IXMLSerialize
    {
        void Serialize(IXMLSerializeData data);
        void Deserialize(IXMLSerializeData data);
    }
}

namespace ESRI.ArcGIS.Geodatabase
{
    // ----- messages -----

    public enum esriGPMessageType
    {
        esriGPMessageTypeEmpty = 0,
        esriGPMessageTypeInformative = 1,
        esriGPMessageTypeWarning = 50,
        esriGPMessageTypeError = 100,
        esriGPMessageTypeAbort = 101,
        esriGPMessageTypeGDBError = 102,
        esriGPMessageTypeProcessDefinition = 200,
        esriGPMessageTypeProcessStart = 201,
        esriGPMessageTypeProcessStop = 202
    }

    public partial interface IGPMessage
    {
        esriGPMessageType Type { get; set; }
        string Description { get; set; }
        int ErrorCode { get; set; }
        bool IsError();
        bool IsWarning();
        bool IsInformational();
    }

    public partial interface IGPMessages
    {
        int Count { get; }
        IArray Messages { get; }
        IGPMessage GetMessage(int Index);
        void Add(IGPMessage message);
        void AddMessage(string message);
        void AddWarning(string message);
        void AddError(int errorCode, string message);
        void AddAbort(string message);
        void AddMessages(IGPMessages messages);
        void Replace(int Index, IGPMessage message);
        void InitializeMessages(int Count);
        void Clear();
    }

    [ComImport, Guid("5A1E8C3D-9B2F-4D76-A3E1-7C4B2F9D6E18"), CoClass(typeof(GPMessageClass))]
    public partial interface GPMessage : IGPMessage { }

    public partial class GPMessageClass : StandInObject, GPMessage, IClone
    {
        public esriGPMessageType Type { get; set; }
        public string Description { get; set; } = "";
        public int ErrorCode { get; set; }
        public bool IsError() { return Type == esriGPMessageType.esriGPMessageTypeError || Type == esriGPMessageType.esriGPMessageTypeGDBError; }
        public bool IsWarning() { return Type == esriGPMessageType.esriGPMessageTypeWarning; }
        public bool IsInformational() { return Type == esriGPMessageType.esriGPMessageTypeInformative; }
        public override string ToString() { return Description; }
        public IClone Clone() { return (IClone)MemberwiseClone(); }
        public void Assign(IClone src) { GPMessageClass m = (GPMessageClass)src; Type = m.Type; Description = m.Description; ErrorCode = m.ErrorCode; }
        public bool IsEqual(IClone other) { GPMessageClass m = other as GPMessageClass; return m != null && m.Type == Type && m.Description == Description; }
        public bool IsIdentical(IClone other) { return ReferenceEquals(this, other); }

        internal static GPMessageClass Of(esriGPMessageType type, string description, int code = 0)
        {
            return new GPMessageClass { Type = type, Description = description ?? "", ErrorCode = code };
        }
    }

    [ComImport, Guid("8D3F1A6B-2C7E-4B95-9E1D-4A6C3F8B2D57"), CoClass(typeof(GPMessagesClass))]
    public partial interface GPMessages : IGPMessages { }

    /// <summary>A list of messages; as an IGPMessage it answers for its most severe message.</summary>
    public partial class GPMessagesClass : StandInObject, GPMessages, IGPMessage
    {
        private readonly List<IGPMessage> m_messages = new List<IGPMessage>();

        public int Count { get { return m_messages.Count; } }
        public IGPMessage GetMessage(int Index) { return m_messages[Index]; }

        public IArray Messages
        {
            get { ArrayClass a = new ArrayClass(); foreach (IGPMessage m in m_messages) a.Add(m); return a; }
        }

        /// <summary>Adds a message; a message list is added message by message.</summary>
        public void Add(IGPMessage message)
        {
            GPMessagesClass list = message as GPMessagesClass;
            if (list != null) m_messages.AddRange(list.m_messages);
            else m_messages.Add(message);
        }

        public void AddMessage(string message) { m_messages.Add(GPMessageClass.Of(esriGPMessageType.esriGPMessageTypeInformative, message)); }
        public void AddWarning(string message) { m_messages.Add(GPMessageClass.Of(esriGPMessageType.esriGPMessageTypeWarning, message)); }
        public void AddError(int errorCode, string message) { m_messages.Add(GPMessageClass.Of(esriGPMessageType.esriGPMessageTypeError, message, errorCode)); }
        public void AddAbort(string message) { m_messages.Add(GPMessageClass.Of(esriGPMessageType.esriGPMessageTypeAbort, message)); }

        public void AddMessages(IGPMessages messages)
        {
            for (int i = 0; i < messages.Count; i++) m_messages.Add(messages.GetMessage(i));
        }

        public void Replace(int Index, IGPMessage message)
        {
            while (m_messages.Count <= Index) m_messages.Add(new GPMessageClass());
            m_messages[Index] = message;
        }

        /// <summary>Starts the list with Count empty messages (one per parameter).</summary>
        public void InitializeMessages(int Count)
        {
            m_messages.Clear();
            for (int i = 0; i < Count; i++) m_messages.Add(new GPMessageClass());
        }

        public void Clear() { m_messages.Clear(); }

        private IGPMessage MostSevere
        {
            get
            {
                IGPMessage worst = null;
                foreach (IGPMessage m in m_messages)
                {
                    if (worst == null || Severity(m) > Severity(worst)) worst = m;
                }
                return worst;
            }
        }

        private static int Severity(IGPMessage m)
        {
            if (m.IsError()) return 3;
            if (m.Type == esriGPMessageType.esriGPMessageTypeAbort) return 2;
            return m.IsWarning() ? 1 : 0;
        }

        esriGPMessageType IGPMessage.Type { get { IGPMessage m = MostSevere; return m == null ? esriGPMessageType.esriGPMessageTypeEmpty : m.Type; } set { } }
        string IGPMessage.Description { get { IGPMessage m = MostSevere; return m == null ? "" : m.Description; } set { } }
        int IGPMessage.ErrorCode { get { IGPMessage m = MostSevere; return m == null ? 0 : m.ErrorCode; } set { } }
        bool IGPMessage.IsError() { return m_messages.Any(m => m.IsError()); }
        bool IGPMessage.IsWarning() { return !m_messages.Any(m => m.IsError()) && m_messages.Any(m => m.IsWarning()); }
        bool IGPMessage.IsInformational() { return m_messages.All(m => !m.IsError() && !m.IsWarning()); }

        public override string ToString() { return string.Join(Environment.NewLine, m_messages.Where(m => !string.IsNullOrEmpty(m.Description)).Select(m => m.Description)); }
    }

    // ----- values, data types, domains -----

    public partial interface IGPValue
    {
        IGPDataType DataType { get; }
        void Empty();
        bool IsEmpty();
        string GetAsText();
        IGPMessage SetAsText(string text);
    }

    public partial interface IGPDataType
    {
        string Name { get; }
        string DisplayName { get; }
        IName FullName { get; }
        UID ControlCLSID { get; }
        int HelpContext { get; }
        string HelpFile { get; }
        string MetadataFile { get; }
        IGPValue CreateValue(string text);
        IGPMessage ValidateDataType(IGPDataType Type);
        IGPMessage ValidateValue(IGPValue Value, IGPDomain Domain);
    }

    public partial interface IGPDomain
    {
        IGPMessage MemberOf(IGPValue Value);
    }

    public partial interface IGPCodedValueDomain : IGPDomain
    {
        int CodeCount { get; }
        IGPValue get_Value(int Index);
        string get_Name(int Index);
        void AddCode(IGPValue Value, string Name);
        void AddStringCode(string Value, string Name);
        IGPValue FindValue(string Name);
        string FindName(IGPValue Value);
        void Empty();
    }

    [ComImport, Guid("2E7C4A9B-1D3F-4F86-B5A2-8C1E6D3F9A42"), CoClass(typeof(GPCodedValueDomainClass))]
    public partial interface GPCodedValueDomain : IGPCodedValueDomain { }

    /// <summary>Codes (value and name) in the order added; a value belongs when its text is a code's value text.</summary>
    public partial class GPCodedValueDomainClass : StandInObject, GPCodedValueDomain, IGPDomain, IClone
    {
        private readonly List<KeyValuePair<IGPValue, string>> m_codes = new List<KeyValuePair<IGPValue, string>>();
        public int CodeCount { get { return m_codes.Count; } }
        public IGPValue get_Value(int Index) { return m_codes[Index].Key; }
        public string get_Name(int Index) { return m_codes[Index].Value; }
        public void AddCode(IGPValue Value, string Name) { m_codes.Add(new KeyValuePair<IGPValue, string>(Value, Name)); }
        public void AddStringCode(string Value, string Name) { AddCode(new Geoprocessing.GPStringClass { Value = Value }, Name); }
        public void Empty() { m_codes.Clear(); }

        /// <summary>The value of the code with this name (or, failing that, with this value text); null when none.</summary>
        public IGPValue FindValue(string Name)
        {
            foreach (KeyValuePair<IGPValue, string> c in m_codes) if (c.Value == Name) return c.Key;
            foreach (KeyValuePair<IGPValue, string> c in m_codes) if (c.Key != null && c.Key.GetAsText() == Name) return c.Key;
            return null;
        }

        /// <summary>The name of the code with this value text; null when none.</summary>
        public string FindName(IGPValue Value)
        {
            string t = Value == null ? null : Value.GetAsText();
            foreach (KeyValuePair<IGPValue, string> c in m_codes) if (c.Key != null && c.Key.GetAsText() == t) return c.Value;
            return null;
        }

        public IGPMessage MemberOf(IGPValue Value)
        {
            if (Value == null || Value.IsEmpty() || m_codes.Count == 0) return new GPMessageClass();
            Geoprocessing.IGPValueTable table = Value as Geoprocessing.IGPValueTable;
            if (table != null) return new GPMessageClass();
            if (FindName(Value) != null || FindValue(Value.GetAsText()) != null) return new GPMessageClass();
            return GPMessageClass.Of(esriGPMessageType.esriGPMessageTypeError, "The value " + Value.GetAsText() + " is not a member of " + string.Join(" | ", m_codes.Select(c => c.Value)) + ".", 800);
        }

        public IClone Clone() { return (IClone)ObjectGraph.DeepCopy(this); }
        public void Assign(IClone src) { ObjectGraph.CopyInto(src, this); }
        public bool IsEqual(IClone other) { return ReferenceEquals(this, other); }
        public bool IsIdentical(IClone other) { return ReferenceEquals(this, other); }
    }

    public partial interface IRangeDomain
    {
        object MinValue { get; set; }
        object MaxValue { get; set; }
    }

    // ----- names and factories -----

    public partial interface IGPName
    {
        string Name { get; set; }
        string DisplayName { get; set; }
        string Description { get; set; }
        string Category { get; set; }
        object Factory { get; set; }
    }

    public partial interface IGPFunctionName : IGPName
    {
        string HelpFile { get; set; }
        int HelpContext { get; set; }
    }

    public partial interface IEnumGPName
    {
        IGPName Next();
        void Reset();
    }

    /// <summary>The name of a tool or data type; Open() asks its factory for the object.</summary>
    public abstract partial class GPNameBase : StandInObject, IGPName, IName
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public object Factory { get; set; }
        public string NameString { get { return Name; } set { Name = value; } }
        public abstract object Open();
    }

    public partial class GPFunctionNameClass : GPNameBase, IGPFunctionName
    {
        public string HelpFile { get; set; }
        public int HelpContext { get; set; }
        public override object Open() { Geoprocessing.IGPFunctionFactory f = Factory as Geoprocessing.IGPFunctionFactory; return f == null ? null : f.GetFunction(Name); }
    }

    public partial class GPDataTypeNameClass : GPNameBase
    {
        public override object Open() { IGPDataTypeFactory f = Factory as IGPDataTypeFactory; return f == null ? null : f.GetDataType(Name); }
    }

    /// <summary>A list of names (an array that enumerates them).</summary>
    public partial class EnumGPNameClass : ArrayClass, IEnumGPName
    {
        private int m_pos;
        public IGPName Next() { return m_pos < Count ? (IGPName)get_Element(m_pos++) : null; }
        public new void Reset() { m_pos = 0; }
    }

    public partial interface IGPDataTypeFactory
    {
        UID CLSID { get; }
        IGPDataType GetDataType(string Name);
        IGPName GetDataTypeName(string Name);
        IEnumGPName GetDataTypeNames();
    }

    // ----- environments -----

    public partial interface IGPEnvironment
    {
        string Category { get; set; }
        string Name { get; set; }
        string DisplayName { get; set; }
        string MetadataFile { get; set; }
        IGPDataType DataType { get; set; }
        IGPValue Value { get; set; }
    }

    public partial class GPEnvironmentClass : StandInObject, IGPEnvironment
    {
        public string Category { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string MetadataFile { get; set; }
        public IGPDataType DataType { get; set; }
        public IGPValue Value { get; set; }
    }

    public partial interface IEnumGPEnvironment
    {
        IGPEnvironment Next();
        void Reset();
    }

    public partial class EnumGPEnvironmentClass : ArrayClass, IEnumGPEnvironment
    {
        private int m_pos;
        public IGPEnvironment Next() { return m_pos < Count ? (IGPEnvironment)get_Element(m_pos++) : null; }
        public new void Reset() { m_pos = 0; }
    }

    public partial interface IGPDescribe
    {
        object Describe(string Name);
    }

    // ----- data elements -----

    public partial interface IDataElement
    {
        string CatalogPath { get; set; }
        string Name { get; set; }
        string Type { get; }
        IArray Children { get; set; }
        bool ChildrenExpanded { get; set; }
        bool FullPropsRetrieved { get; set; }
        bool MetadataRetrieved { get; set; }
        string GetBaseName();
        string GetExtension();
        string GetFile();
        string GetPath();
    }

    public partial interface IDataElementType
    {
        IDataElement CreateOutputDataElement(string CatalogPath, string optionalWorkspace);
    }

    public partial interface IDETable
    {
        IFields Fields { get; set; }
    }

    public partial interface IDEFeatureClass
    {
        esriGeometryType ShapeType { get; set; }
    }

    public partial interface IDERasterDataset
    {
        string Format { get; set; }
    }

    public partial interface IDETextFile
    {
    }

    public partial interface IDEFolder
    {
    }

    public partial interface IDEFeatureClassType
    {
    }

    /// <summary>Splits catalog paths and opens what they name through the workspace stand-ins.</summary>
    public static partial class CatalogPaths
    {
        private static readonly char[] s_separators = { '\\', '/' };

        public static string Parent(string path)
        {
            if (string.IsNullOrEmpty(path)) return "";
            string p = path.TrimEnd(s_separators);
            int i = p.LastIndexOfAny(s_separators);
            return i < 0 ? "" : p.Substring(0, i);
        }

        public static string Leaf(string path)
        {
            if (string.IsNullOrEmpty(path)) return "";
            string p = path.TrimEnd(s_separators);
            int i = p.LastIndexOfAny(s_separators);
            return i < 0 ? p : p.Substring(i + 1);
        }

        public static string Combine(string parent, string leaf)
        {
            if (string.IsNullOrEmpty(parent)) return leaf;
            char sep = parent.IndexOf('/') >= 0 && parent.IndexOf('\\') < 0 ? '/' : '\\';
            return parent.TrimEnd(s_separators) + sep + leaf;
        }

        /// <summary>
        /// The workspace a dataset path lies in: the folder or geodatabase (.gdb folder, .mdb file),
        /// the feature dataset inside a geodatabase when there is one, and the dataset name.
        /// </summary>
        public static bool Split(string path, out string workspacePath, out string progId, out string featureDataset, out string name)
        {
            workspacePath = null; progId = null; featureDataset = null; name = null;
            if (string.IsNullOrWhiteSpace(path)) return false;
            string[] parts = path.Split(s_separators);
            for (int i = 0; i < parts.Length; i++)
            {
                string seg = parts[i];
                bool gdb = seg.EndsWith(".gdb", StringComparison.OrdinalIgnoreCase), mdb = seg.EndsWith(".mdb", StringComparison.OrdinalIgnoreCase), sde = seg.EndsWith(".sde", StringComparison.OrdinalIgnoreCase);
                if ((gdb || mdb || sde) && i < parts.Length - 1)
                {
                    workspacePath = path.Substring(0, path.IndexOf(seg, StringComparison.Ordinal) + seg.Length);
                    progId = gdb ? "esriDataSourcesGDB.FileGDBWorkspaceFactory.1" : mdb ? "esriDataSourcesGDB.AccessWorkspaceFactory.1" : "esriDataSourcesGDB.SdeWorkspaceFactory.1";
                    if (i < parts.Length - 2) featureDataset = parts[i + 1];
                    name = parts[parts.Length - 1];
                    return true;
                }
            }
            if (parts[0].Equals("in_memory", StringComparison.OrdinalIgnoreCase) && parts.Length > 1)
            {
                workspacePath = "in_memory";
                progId = "esriDataSourcesGDB.InMemoryWorkspaceFactory.1";
                name = parts[parts.Length - 1];
                return true;
            }
            workspacePath = Parent(path);
            progId = "esriDataSourcesFile.ShapefileWorkspaceFactory.1";
            name = Leaf(path);
            return workspacePath.Length > 0 || Path.IsPathRooted(WorkspaceClass.LocalPath(path)) || name.Length > 0;
        }

        /// <summary>Opens the feature class, table or raster a path names; null when it cannot be opened.</summary>
        public static IDataset Open(string path, esriDatasetType type)
        {
            string ws, progId, fds, name;
            if (!Split(path, out ws, out progId, out fds, out name)) return null;
            try
            {
                if (type == esriDatasetType.esriDTRasterDataset)
                {
                    DataSourcesRaster.IRasterWorkspace rws = (DataSourcesRaster.IRasterWorkspace)new DataSourcesRaster.RasterWorkspaceFactoryClass().OpenFromFile(ws, 0);
                    return (IDataset)rws.OpenRasterDataset(name);
                }
                IWorkspaceFactory f = (IWorkspaceFactory)ComRuntime.CreateFromProgId(progId);
                IFeatureWorkspace fw = (IFeatureWorkspace)f.OpenFromFile(ws, 0);
                if (type == esriDatasetType.esriDTTable) return (IDataset)fw.OpenTable(name);
                if (type == esriDatasetType.esriDTFeatureClass) return (IDataset)fw.OpenFeatureClass(name);
                return (IDataset)((WorkspaceClass)fw).OpenDataset(name, esriDatasetType.esriDTAny);
            }
            catch (COMException)
            {
                return null;
            }
        }

        /// <summary>The catalog path of a dataset (a shapefile or dBASE table keeps its extension).</summary>
        public static string Of(IDataset dataset)
        {
            WorkspaceClass ws = dataset.Workspace as WorkspaceClass;
            string name = dataset.Name;
            if (ws != null && ws.Kind == WorkspaceKind.Shapefile && Path.GetExtension(name) == "") name += dataset is IFeatureClass ? ".shp" : ".dbf";
            IFeatureClass fc = dataset as IFeatureClass;
            string parent = dataset.Workspace == null ? "" : dataset.Workspace.PathName;
            if (fc != null && fc.FeatureDataset != null) parent = Combine(parent, ((IDataset)fc.FeatureDataset).Name);
            return Combine(parent, name);
        }
    }

    /// <summary>A data element: a dataset, file or folder named by its catalog path.</summary>
    public abstract partial class DataElementBase : StandInObject, IGPValue, IDataElement, IGPDescribe, IClone
    {
        private string m_path = "";
        private IFields m_fields;

        public abstract IGPDataType DataType { get; }
        public abstract string Type { get; }
        internal abstract esriDatasetType DatasetType { get; }

        public string CatalogPath { get { return m_path; } set { m_path = value ?? ""; } }
        public IArray Children { get; set; } = new ArrayClass();
        public bool ChildrenExpanded { get; set; }
        public bool FullPropsRetrieved { get; set; }
        public bool MetadataRetrieved { get; set; }

        public string Name
        {
            get { return CatalogPaths.Leaf(m_path); }
            set { m_path = CatalogPaths.Combine(CatalogPaths.Parent(m_path), value); }
        }

        public string GetPath() { return CatalogPaths.Parent(m_path); }
        public string GetFile() { return CatalogPaths.Leaf(m_path); }
        public string GetBaseName() { string f = GetFile(); int i = f.LastIndexOf('.'); return i < 0 ? f : f.Substring(0, i); }
        public string GetExtension() { string f = GetFile(); int i = f.LastIndexOf('.'); return i < 0 ? "" : f.Substring(i + 1); }

        public void Empty() { m_path = ""; m_fields = null; }
        public bool IsEmpty() { return string.IsNullOrEmpty(m_path); }
        public string GetAsText() { return m_path; }
        public IGPMessage SetAsText(string text) { m_path = (text ?? "").Trim(); m_fields = null; return new GPMessageClass(); }

        /// <summary>The fields set on the element, else those of the dataset it names.</summary>
        public IFields Fields
        {
            get
            {
                if (m_fields != null) return m_fields;
                IDataset d = Open();
                return d is IClass ? ((IClass)d).Fields : null;
            }
            set { m_fields = value; }
        }

        internal virtual IDataset Open() { return IsEmpty() ? null : CatalogPaths.Open(m_path, DatasetType); }
        internal virtual bool Exists() { return Open() != null; }

        public object Describe(string Name)
        {
            switch ((Name ?? "").ToUpperInvariant())
            {
                case "CATALOGPATH": return CatalogPath;
                case "NAME": return this.Name;
                case "DATATYPE": return Type;
                case "PATH": return GetPath();
                default: return null;
            }
        }

        public override string ToString() { return m_path; }
        public IClone Clone() { DataElementBase c = (DataElementBase)MemberwiseClone(); return c; }
        public void Assign(IClone src) { DataElementBase s = (DataElementBase)src; m_path = s.m_path; m_fields = s.m_fields; }
        public bool IsEqual(IClone other) { DataElementBase o = other as DataElementBase; return o != null && o.GetType() == GetType() && o.m_path == m_path; }
        public bool IsIdentical(IClone other) { return ReferenceEquals(this, other); }
    }

    [ComImport, Guid("6B2E9D4A-3C1F-4E87-A2B5-9D7C1E3F5A64"), CoClass(typeof(DEFeatureClassClass))]
    public partial interface DEFeatureClass : IDEFeatureClass { }

    public partial class DEFeatureClassClass : DataElementBase, DEFeatureClass, IDETable
    {
        public override IGPDataType DataType { get { return new DEFeatureClassTypeClass(); } }
        public override string Type { get { return "Feature Class"; } }
        internal override esriDatasetType DatasetType { get { return esriDatasetType.esriDTFeatureClass; } }

        private esriGeometryType? m_shapeType;
        public esriGeometryType ShapeType
        {
            get { if (m_shapeType.HasValue) return m_shapeType.Value; IFeatureClass fc = Open() as IFeatureClass; return fc == null ? esriGeometryType.esriGeometryNull : fc.ShapeType; }
            set { m_shapeType = value; }
        }
    }

    [ComImport, Guid("9C4A1E7B-5D2F-4B38-8E6A-2F1D9C3B7E45"), CoClass(typeof(DETableClass))]
    public partial interface DETable : IDETable { }

    public partial class DETableClass : DataElementBase, DETable
    {
        public override IGPDataType DataType { get { return new DETableTypeClass(); } }
        public override string Type { get { return "Table"; } }
        internal override esriDatasetType DatasetType { get { return esriDatasetType.esriDTTable; } }
    }

    /// <summary>A dBASE table (a .dbf file in a folder).</summary>
    public partial class DEDbaseTableClass : DETableClass
    {
        public override string Type { get { return "DbaseTable"; } }
    }

    public partial class DERasterDatasetClass : DataElementBase, IDERasterDataset
    {
        public override IGPDataType DataType { get { return new DERasterDatasetTypeClass(); } }
        public override string Type { get { return "Raster Dataset"; } }
        internal override esriDatasetType DatasetType { get { return esriDatasetType.esriDTRasterDataset; } }
        public string Format { get; set; } = "GRID";
    }

    public partial class DEFolderClass : DataElementBase, IDEFolder
    {
        public override IGPDataType DataType { get { return new DEFolderTypeClass(); } }
        public override string Type { get { return "Folder"; } }
        internal override esriDatasetType DatasetType { get { return esriDatasetType.esriDTContainer; } }
        internal override IDataset Open() { return null; }
        internal override bool Exists() { return !IsEmpty() && Directory.Exists(WorkspaceClass.LocalPath(CatalogPath)); }
    }

    public partial class DETextFileClass : DataElementBase, IDETextFile
    {
        public override IGPDataType DataType { get { return new DETextFileTypeClass(); } }
        public override string Type { get { return "Text File"; } }
        internal override esriDatasetType DatasetType { get { return esriDatasetType.esriDTAny; } }
        internal override IDataset Open() { return null; }
        internal override bool Exists() { return !IsEmpty() && File.Exists(WorkspaceClass.LocalPath(CatalogPath)); }
    }

    /// <summary>Common part of the data types: a value of the type is made from text and checked against a domain.</summary>
    public abstract partial class GPDataTypeBase : StandInObject, IGPDataType, IClone
    {
        public abstract string Name { get; }
        public virtual string DisplayName { get { return Name; } }
        public IName FullName { get { return new GPDataTypeNameClass { Name = Name, DisplayName = DisplayName }; } }
        public UID ControlCLSID { get { return null; } }
        public int HelpContext { get { return 0; } }
        public string HelpFile { get { return null; } }
        public string MetadataFile { get { return null; } }
        protected abstract IGPValue NewValue();

        /// <summary>Whether a value is one this type holds.</summary>
        protected internal abstract bool Holds(IGPValue value);

        public virtual IGPValue CreateValue(string text)
        {
            IGPValue v = NewValue();
            IGPMessage m = v.SetAsText(text);
            if (m != null && m.IsError()) throw new COMException(m.Description, unchecked((int)0x80004005));
            return v;
        }

        public IGPMessage ValidateDataType(IGPDataType Type)
        {
            if (Type != null && Type.GetType() == GetType()) return new GPMessageClass();
            return GPMessageClass.Of(esriGPMessageType.esriGPMessageTypeError, "The data type " + (Type == null ? "" : Type.Name) + " is not " + Name + ".");
        }

        public IGPMessage ValidateValue(IGPValue Value, IGPDomain Domain)
        {
            if (Value != null && !Holds(Value)) return GPMessageClass.Of(esriGPMessageType.esriGPMessageTypeError, "The value " + Value.GetAsText() + " is not of type " + DisplayName + ".");
            return Domain == null ? new GPMessageClass() : Domain.MemberOf(Value);
        }

        public IClone Clone() { return (IClone)MemberwiseClone(); }
        public void Assign(IClone src) { }
        public bool IsEqual(IClone other) { return other != null && other.GetType() == GetType(); }
        public bool IsIdentical(IClone other) { return ReferenceEquals(this, other); }
    }

    [ComImport, Guid("1F8D3B6A-4E2C-4A97-9B5D-3C7E1A8F2D64"), CoClass(typeof(DEFeatureClassTypeClass))]
    public partial interface DEFeatureClassType : IDEFeatureClassType { }

    public partial class DEFeatureClassTypeClass : GPDataTypeBase, DEFeatureClassType, IDataElementType
    {
        public override string Name { get { return "DEFeatureClass"; } }
        public override string DisplayName { get { return "Feature Class"; } }
        protected override IGPValue NewValue() { return new DEFeatureClassClass(); }
        protected internal override bool Holds(IGPValue value) { return value is IDEFeatureClass; }
        public IDataElement CreateOutputDataElement(string CatalogPath, string optionalWorkspace) { return (IDataElement)CreateValue(CatalogPath); }
    }

    [ComImport, Guid("4D9A2C7E-6B1F-4E53-A8C2-5E3B9D1F7A86"), CoClass(typeof(DETableTypeClass))]
    public partial interface DETableType : IGPDataType { }

    public partial class DETableTypeClass : GPDataTypeBase, DETableType, IDataElementType
    {
        public override string Name { get { return "DETable"; } }
        public override string DisplayName { get { return "Table"; } }
        protected override IGPValue NewValue() { return new DETableClass(); }
        protected internal override bool Holds(IGPValue value) { return value is IDETable && !(value is IDEFeatureClass); }
        public IDataElement CreateOutputDataElement(string CatalogPath, string optionalWorkspace) { return (IDataElement)CreateValue(CatalogPath); }
    }

    public partial class DERasterDatasetTypeClass : GPDataTypeBase, IDataElementType
    {
        public override string Name { get { return "DERasterDataset"; } }
        public override string DisplayName { get { return "Raster Dataset"; } }
        protected override IGPValue NewValue() { return new DERasterDatasetClass(); }
        protected internal override bool Holds(IGPValue value) { return value is IDERasterDataset; }
        public IDataElement CreateOutputDataElement(string CatalogPath, string optionalWorkspace) { return (IDataElement)CreateValue(CatalogPath); }
    }

    public partial class DEFolderTypeClass : GPDataTypeBase, IDataElementType
    {
        public override string Name { get { return "DEFolder"; } }
        public override string DisplayName { get { return "Folder"; } }
        protected override IGPValue NewValue() { return new DEFolderClass(); }
        protected internal override bool Holds(IGPValue value) { return value is IDEFolder; }
        public IDataElement CreateOutputDataElement(string CatalogPath, string optionalWorkspace) { return (IDataElement)CreateValue(CatalogPath); }
    }

    public partial class DETextFileTypeClass : GPDataTypeBase, IDataElementType
    {
        public override string Name { get { return "DETextFile"; } }
        public override string DisplayName { get { return "Text File"; } }
        protected override IGPValue NewValue() { return new DETextFileClass(); }
        protected internal override bool Holds(IGPValue value) { return value is IDETextFile; }
        public IDataElement CreateOutputDataElement(string CatalogPath, string optionalWorkspace) { return (IDataElement)CreateValue(CatalogPath); }
    }

    // ----- toolboxes -----

    public partial interface IGPTool
    {
        string Name { get; }
        string DisplayName { get; }
        IGPToolbox Toolbox { get; }
    }

    public partial interface IEnumGPTool
    {
        IGPTool Next();
        void Reset();
    }

    public partial interface IGPToolbox
    {
        string Alias { get; }
        string DisplayName { get; }
        string PathName { get; }
        string HelpFile { get; }
        int HelpContext { get; }
        IEnumGPTool Tools { get; }
        void AlterHelpInfo(string HelpFile, int HelpContext);
    }

    public partial interface IGPToolbox2 : IGPToolbox
    {
        void AlterDisplayName(string DisplayName);
    }

    public partial interface IGPToolboxName
    {
        string PathName { get; }
        string Name { get; }
    }

    public partial interface IEnumGPToolboxName
    {
        IGPToolboxName Next();
        void Reset();
    }

    public partial interface IToolboxWorkspace
    {
        IEnumGPToolboxName ToolboxNames { get; }
        IGPToolbox OpenToolbox(string Name);
        void DeleteToolbox(string Name);
    }

    public partial class GPToolClass : StandInObject, IGPTool
    {
        public string Name { get; internal set; }
        public string DisplayName { get; internal set; }
        public IGPToolbox Toolbox { get; internal set; }
    }

    public partial class EnumGPToolClass : StandInObject, IEnumGPTool
    {
        private readonly List<IGPTool> m_tools;
        private int m_pos;
        internal EnumGPToolClass(IEnumerable<IGPTool> tools) { m_tools = tools.ToList(); }
        public IGPTool Next() { return m_pos < m_tools.Count ? m_tools[m_pos++] : null; }
        public void Reset() { m_pos = 0; }
    }

    /// <summary>
    /// A toolbox file (.tbx): plain text lines "alias=", "displayname=", "helpfile=",
    /// "helpcontext=", then one "tool=name|display name" line per tool.
    /// </summary>
    public partial class GPToolboxClass : StandInObject, IGPToolbox2
    {
        private readonly string m_file;
        private readonly Dictionary<string, string> m_props = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly List<KeyValuePair<string, string>> m_tools = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// ArcGIS stores .tbx toolboxes in a binary format, but this stub reads and writes only its
        /// own plain-text layout. A toolbox file made by ArcGIS is therefore not parsed here. A
        /// line without "=" is skipped, and a "tool=" line without "|" uses the tool name as its
        /// display name.
        /// </summary>
        internal GPToolboxClass(string file)
        {
            m_file = file;
            foreach (string line in File.ReadAllLines(file))
            {
                int eq = line.IndexOf('=');
                if (eq < 0) continue;
                string k = line.Substring(0, eq), v = line.Substring(eq + 1);
                if (k == "tool") { string[] t = v.Split('|'); m_tools.Add(new KeyValuePair<string, string>(t[0], t.Length > 1 ? t[1] : t[0])); }
                else m_props[k] = v;
            }
        }

        /// <summary>Writes a toolbox file.</summary>
        internal static void Write(string file, string alias, string displayName, IEnumerable<KeyValuePair<string, string>> tools)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("alias=" + alias).AppendLine("displayname=" + displayName);
            foreach (KeyValuePair<string, string> t in tools) sb.AppendLine("tool=" + t.Key + "|" + t.Value);
            File.WriteAllText(file, sb.ToString());
        }

        private string Prop(string k) { string v; return m_props.TryGetValue(k, out v) ? v : null; }

        private void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> p in m_props) sb.AppendLine(p.Key + "=" + p.Value);
            foreach (KeyValuePair<string, string> t in m_tools) sb.AppendLine("tool=" + t.Key + "|" + t.Value);
            FileAttributes a = File.GetAttributes(m_file);
            if ((a & FileAttributes.ReadOnly) != 0) throw new COMException("The toolbox " + m_file + " is read-only.", unchecked((int)0x80070005));
            File.WriteAllText(m_file, sb.ToString());
        }

        public string Alias { get { return Prop("alias"); } }
        public string DisplayName { get { return Prop("displayname"); } }
        public string PathName { get { return m_file; } }
        public string HelpFile { get { return Prop("helpfile"); } }
        public int HelpContext { get { int n; return int.TryParse(Prop("helpcontext"), out n) ? n : 0; } }
        public IEnumGPTool Tools { get { return new EnumGPToolClass(m_tools.Select(t => (IGPTool)new GPToolClass { Name = t.Key, DisplayName = t.Value, Toolbox = this })); } }
        public void AlterHelpInfo(string HelpFile, int HelpContext) { m_props["helpfile"] = HelpFile; m_props["helpcontext"] = HelpContext.ToString(CultureInfo.InvariantCulture); Save(); }
        public void AlterDisplayName(string DisplayName) { m_props["displayname"] = DisplayName; Save(); }
    }

    public partial class GPToolboxNameClass : StandInObject, IGPToolboxName
    {
        public string PathName { get; internal set; }
        public string Name { get { return CatalogPaths.Leaf(PathName); } }
    }

    public partial class EnumGPToolboxNameClass : StandInObject, IEnumGPToolboxName
    {
        private readonly List<IGPToolboxName> m_names;
        private int m_pos;
        internal EnumGPToolboxNameClass(IEnumerable<IGPToolboxName> names) { m_names = names.ToList(); }
        public IGPToolboxName Next() { return m_pos < m_names.Count ? m_names[m_pos++] : null; }
        public void Reset() { m_pos = 0; }
    }

    /// <summary>A folder of toolbox files; toolbox names are the file paths without ".tbx".</summary>
    public partial class ToolboxWorkspaceClass : StandInObject, IWorkspace, IToolboxWorkspace
    {
        internal ToolboxWorkspaceClass(string path) { PathName = path; }
        public string PathName { get; private set; }
        private string Dir { get { return WorkspaceClass.LocalPath(PathName); } }
        public esriWorkspaceType Type { get { return esriWorkspaceType.esriFileSystemWorkspace; } }
        public IWorkspaceFactory WorkspaceFactory { get { return new ToolboxWorkspaceFactoryClass(); } }
        public IPropertySet ConnectionProperties { get { PropertySetClass p = new PropertySetClass(); p.SetProperty("DATABASE", PathName); return p; } }
        public IEnumDataset get_Datasets(esriDatasetType DatasetType) { return new EnumDatasetClass(new IDataset[0]); }
        public IEnumDatasetName get_DatasetNames(esriDatasetType DatasetType) { return new EnumDatasetNameClass(new IDatasetName[0]); }
        public bool IsDirectory() { return true; }
        public bool Exists() { return Directory.Exists(Dir); }
        public void ExecuteSQL(string sqlStmt) { throw new COMException("SQL is not supported by this workspace.", unchecked((int)0x80004001)); }

        public IEnumGPToolboxName ToolboxNames
        {
            get
            {
                return new EnumGPToolboxNameClass(Directory.GetFiles(Dir, "*.tbx").OrderBy(f => f, StringComparer.OrdinalIgnoreCase)
                    .Select(f => (IGPToolboxName)new GPToolboxNameClass { PathName = CatalogPaths.Combine(PathName, Path.GetFileNameWithoutExtension(f)) }));
            }
        }

        private string FileOf(string name)
        {
            if (!name.EndsWith(".tbx", StringComparison.OrdinalIgnoreCase)) name += ".tbx";
            return Path.Combine(Dir, name);
        }

        public IGPToolbox OpenToolbox(string Name)
        {
            string f = FileOf(Name);
            if (!File.Exists(f)) throw new COMException("The toolbox " + Name + " does not exist.", unchecked((int)0x80040351));
            return new GPToolboxClass(f);
        }

        public void DeleteToolbox(string Name)
        {
            string f = FileOf(Name);
            if (File.Exists(f)) File.Delete(f);
        }
    }

    [ProgId("esriGeoprocessing.ToolboxWorkspaceFactory.1")]
    public partial class ToolboxWorkspaceFactoryClass : WorkspaceFactoryBase
    {
        internal override WorkspaceKind Kind { get { return WorkspaceKind.Shapefile; } }
        internal override string ProgId { get { return "esriGeoprocessing.ToolboxWorkspaceFactory.1"; } }
        public override string get_WorkspaceDescription(bool plural) { return plural ? "Toolbox Folders" : "Toolbox Folder"; }

        public override IWorkspace OpenFromFile(string fileName, int hWnd)
        {
            if (!IsWorkspace(fileName)) throw new COMException("The folder " + fileName + " cannot be opened.", unchecked((int)0x80040228));
            return new ToolboxWorkspaceClass(fileName);
        }
    }
}

namespace ESRI.ArcGIS.Geoprocessing
{
    public enum esriGPParameterType
    {
        esriGPParameterTypeRequired = 0,
        esriGPParameterTypeOptional = 1,
        esriGPParameterTypeDerived = 2
    }

    public enum esriGPParameterDirection
    {
        esriGPParameterDirectionInput = 0,
        esriGPParameterDirectionOutput = 1
    }

    // ----- functions -----

    public partial interface IGPFunction
    {
        string Name { get; }
        string DisplayName { get; }
        IName FullName { get; }
        IArray ParameterInfo { get; }
        UID DialogCLSID { get; }
        string MetadataFile { get; }
        string HelpFile { get; }
        int HelpContext { get; }
        bool IsLicensed();
        IGPMessages Validate(IArray paramvalues, bool updateValues, IGPEnvironmentManager envMgr);
        void Execute(IArray paramvalues, ITrackCancel trackcancel, IGPEnvironmentManager envMgr, IGPMessages message);
        object GetRenderer(IGPParameter pParam);
    }

    public partial interface IGPFunctionFactory
    {
        string Name { get; }
        string Alias { get; }
        UID CLSID { get; }
        IGPFunction GetFunction(string Name);
        IGPName GetFunctionName(string Name);
        IEnumGPName GetFunctionNames();
        IEnumGPEnvironment GetFunctionEnvironments();
    }

    // ----- parameters -----

    public partial interface IGPParameter
    {
        string Name { get; }
        string DisplayName { get; }
        IGPDataType DataType { get; }
        IGPValue Value { get; }
        esriGPParameterDirection Direction { get; }
        esriGPParameterType ParameterType { get; }
        IGPDomain Domain { get; }
        bool Enabled { get; }
        bool Altered { get; }
        bool HasBeenValidated { get; }
        string Category { get; }
        UID ControlCLSID { get; }
        int DisplayOrder { get; }
        IEnumBSTR ParameterDependencies { get; }
    }

    public partial interface IGPParameterEdit : IGPParameter
    {
        new string Name { get; set; }
        new string DisplayName { get; set; }
        new IGPDataType DataType { get; set; }
        new IGPValue Value { get; set; }
        new esriGPParameterDirection Direction { get; set; }
        new esriGPParameterType ParameterType { get; set; }
        new IGPDomain Domain { get; set; }
        new bool Enabled { get; set; }
        new bool Altered { get; set; }
        new bool HasBeenValidated { get; set; }
        new string Category { get; set; }
        new UID ControlCLSID { get; set; }
        new int DisplayOrder { get; set; }
        new IEnumBSTR ParameterDependencies { get; set; }
        void AddDependency(string parameterName);
    }

    public partial interface IGPParameterEdit3 : IGPParameterEdit
    {
    }

    [ComImport, Guid("3C7A2E9D-1B5F-4A68-8D3C-6E9B2F4A1D57"), CoClass(typeof(GPParameterClass))]
    public partial interface GPParameter : IGPParameterEdit3 { }

    /// <summary>A tool parameter: definition (name, type, direction, domain, dependencies) and its value.</summary>
    public partial class GPParameterClass : StandInObject, GPParameter, IClone
    {
        private readonly List<string> m_dependencies = new List<string>();
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public IGPDataType DataType { get; set; }
        public IGPValue Value { get; set; }
        public esriGPParameterDirection Direction { get; set; }
        public esriGPParameterType ParameterType { get; set; }
        public IGPDomain Domain { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Altered { get; set; }
        public bool HasBeenValidated { get; set; }
        public string Category { get; set; }
        public UID ControlCLSID { get; set; }
        public int DisplayOrder { get; set; }

        /// <summary>The names of the parameters this one depends on.</summary>
        public IEnumBSTR ParameterDependencies
        {
            get { EnumBSTRClass e = new EnumBSTRClass(); foreach (string d in m_dependencies) e.AddString(d); return e; }
            set
            {
                m_dependencies.Clear();
                if (value == null) return;
                value.Reset();
                for (string s = value.Next(); s != null; s = value.Next()) m_dependencies.Add(s);
            }
        }

        public void AddDependency(string parameterName) { m_dependencies.Add(parameterName); }

        public IClone Clone() { return (IClone)ObjectGraph.DeepCopy(this); }
        public void Assign(IClone src) { ObjectGraph.CopyInto(src, this); }
        public bool IsEqual(IClone other) { return ReferenceEquals(this, other); }
        public bool IsIdentical(IClone other) { return ReferenceEquals(this, other); }
        public override string ToString() { return Name + " = " + (Value == null ? "" : Value.GetAsText()); }
    }

    // ----- environments -----

    public partial interface IGPEnvironmentManager
    {
        IGPEnvironment FindEnvironment(string Name);
        IArray GetEnvironments();
    }

    public partial interface IGeoProcessorSettings
    {
        bool OverwriteOutput { get; set; }
        bool AddOutputsToMap { get; set; }
    }

    /// <summary>The environments of a run (by name) and the geoprocessing settings.</summary>
    public partial class GPEnvironmentManagerClass : StandInObject, IGPEnvironmentManager, IGeoProcessorSettings
    {
        private readonly List<IGPEnvironment> m_environments = new List<IGPEnvironment>();
        public bool OverwriteOutput { get; set; }
        public bool AddOutputsToMap { get; set; } = true;

        /// <summary>Adds an environment (a function factory's GetFunctionEnvironments, for instance).</summary>
        public void AddEnvironment(IGPEnvironment environment) { m_environments.Add(environment); }

        public IGPEnvironment FindEnvironment(string Name)
        {
            return m_environments.FirstOrDefault(e => string.Equals(e.Name, Name, StringComparison.OrdinalIgnoreCase));
        }

        public IArray GetEnvironments()
        {
            ArrayClass a = new ArrayClass();
            foreach (IGPEnvironment e in m_environments) a.Add(e);
            return a;
        }
    }

    // ----- values -----

    public partial interface IGPString : IGPValue { string Value { get; set; } }
    public partial interface IGPLong : IGPValue { int Value { get; set; } }
    public partial interface IGPBoolean : IGPValue { bool Value { get; set; } }
    public partial interface IGPDate : IGPValue { object Value { get; set; } }

    /// <summary>Common part of the scalar values.</summary>
    public abstract partial class GPValueBase : StandInObject, IGPValue, IClone
    {
        public abstract IGPDataType DataType { get; }
        public abstract void Empty();
        public abstract bool IsEmpty();
        public abstract string GetAsText();
        public abstract IGPMessage SetAsText(string text);
        public override string ToString() { return GetAsText(); }
        public IClone Clone() { return (IClone)ObjectGraph.DeepCopy(this); }
        public void Assign(IClone src) { ObjectGraph.CopyInto(src, this); }
        public bool IsEqual(IClone other) { IGPValue v = other as IGPValue; return v != null && other.GetType() == GetType() && v.GetAsText() == GetAsText(); }
        public bool IsIdentical(IClone other) { return ReferenceEquals(this, other); }

        protected static IGPMessage Bad(string text, string what)
        {
            return GPMessageClass.Of(esriGPMessageType.esriGPMessageTypeError, "The value " + text + " is not a valid " + what + ".");
        }
    }

    [ComImport, Guid("7E2B9A4C-3D1F-4C86-A5E2-1B8D6F3C9A24"), CoClass(typeof(GPStringClass))]
    public partial interface GPString : IGPString { }

    public partial class GPStringClass : GPValueBase, GPString
    {
        private string m_value;
        public string Value { get { return m_value; } set { m_value = value; } }
        public override IGPDataType DataType { get { return new GPStringTypeClass(); } }
        public override void Empty() { m_value = null; }
        public override bool IsEmpty() { return string.IsNullOrEmpty(m_value); }
        public override string GetAsText() { return m_value ?? ""; }
        public override IGPMessage SetAsText(string text) { m_value = text; return new GPMessageClass(); }
    }

    public partial class GPLongClass : GPValueBase, IGPLong
    {
        private int? m_value;
        public int Value { get { return m_value ?? 0; } set { m_value = value; } }
        public override IGPDataType DataType { get { return new GPLongTypeClass(); } }
        public override void Empty() { m_value = null; }
        public override bool IsEmpty() { return !m_value.HasValue; }
        public override string GetAsText() { return m_value.HasValue ? m_value.Value.ToString(CultureInfo.CurrentCulture) : ""; }

        public override IGPMessage SetAsText(string text)
        {
            int n;
            if (string.IsNullOrWhiteSpace(text)) { m_value = null; return new GPMessageClass(); }
            if (!int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.CurrentCulture, out n)) return Bad(text, "long");
            m_value = n;
            return new GPMessageClass();
        }
    }

    [ComImport, Guid("2A8C5E1D-7B3F-4D94-9C6A-4E1F8B2D5C73"), CoClass(typeof(GPBooleanClass))]
    public partial interface GPBoolean : IGPBoolean { }

    public partial class GPBooleanClass : GPValueBase, GPBoolean
    {
        private bool? m_value;
        public bool Value { get { return m_value ?? false; } set { m_value = value; } }
        public override IGPDataType DataType { get { return new GPBooleanTypeClass(); } }
        public override void Empty() { m_value = null; }
        public override bool IsEmpty() { return !m_value.HasValue; }
        public override string GetAsText() { return m_value.HasValue ? (m_value.Value ? "true" : "false") : ""; }

        public override IGPMessage SetAsText(string text)
        {
            bool b;
            string t = (text ?? "").Trim();
            if (t.Length == 0) { m_value = null; return new GPMessageClass(); }
            if (bool.TryParse(t, out b)) m_value = b;
            else if (t == "1") m_value = true;
            else if (t == "0") m_value = false;
            else return Bad(text, "boolean");
            return new GPMessageClass();
        }
    }

    /// <summary>A date; Value holds a DateTime (or the text it was given).</summary>
    public partial class GPDateClass : GPValueBase, IGPDate
    {
        public object Value { get; set; }
        public override IGPDataType DataType { get { return new GPDateTypeClass(); } }
        public override void Empty() { Value = null; }
        public override bool IsEmpty() { return Value == null || string.IsNullOrEmpty(Value.ToString()); }
        public override string GetAsText() { return Value == null ? "" : Value.ToString(); }

        public override IGPMessage SetAsText(string text)
        {
            DateTime d;
            if (string.IsNullOrWhiteSpace(text)) { Value = null; return new GPMessageClass(); }
            if (!DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out d)) return Bad(text, "date");
            Value = d;
            return new GPMessageClass();
        }
    }

    public partial interface IGPValueTable : IGPValue
    {
        int RecordCount { get; }
        int DataTypeCount { get; }
        void AddDataType(IGPDataType DataType);
        IGPDataType get_DataType(int Index);
        void AddRecord(IArray record);
        IArray GetRecord(int Index);
        void RemoveRecord(int Index);
        IGPValue GetValue(int Row, int Column);
        void SetValue(int Row, int Column, IGPValue Value);
    }

    [ComImport, Guid("6D1F4B8A-2C9E-4E37-B5A1-7F3D2C8E1B96"), CoClass(typeof(GPValueTableClass))]
    public partial interface GPValueTable : IGPValueTable { }

    /// <summary>
    /// Rows of values, one column per data type. As text, rows are separated by ";" and values by
    /// spaces; a value with spaces is quoted with single quotes.
    /// </summary>
    public partial class GPValueTableClass : GPValueBase, GPValueTable
    {
        private readonly List<IGPDataType> m_types = new List<IGPDataType>();
        private readonly List<List<IGPValue>> m_rows = new List<List<IGPValue>>();

        public override IGPDataType DataType
        {
            get { GPValueTableTypeClass t = new GPValueTableTypeClass(); foreach (IGPDataType d in m_types) t.AddDataType(d, d.Name, 0, null); return t; }
        }

        public int RecordCount { get { return m_rows.Count; } }
        public int DataTypeCount { get { return m_types.Count; } }
        public void AddDataType(IGPDataType DataType) { m_types.Add(DataType); }
        public IGPDataType get_DataType(int Index) { return m_types[Index]; }

        public void AddRecord(IArray record)
        {
            List<IGPValue> row = new List<IGPValue>();
            for (int i = 0; i < record.Count; i++) row.Add((IGPValue)record.get_Element(i));
            m_rows.Add(row);
        }

        public IArray GetRecord(int Index)
        {
            ArrayClass a = new ArrayClass();
            foreach (IGPValue v in m_rows[Index]) a.Add(v);
            return a;
        }

        public void RemoveRecord(int Index) { m_rows.RemoveAt(Index); }
        public IGPValue GetValue(int Row, int Column) { return m_rows[Row][Column]; }

        public void SetValue(int Row, int Column, IGPValue Value)
        {
            List<IGPValue> row = m_rows[Row];
            while (row.Count <= Column) row.Add(null);
            row[Column] = Value;
        }

        public override void Empty() { m_rows.Clear(); }
        public override bool IsEmpty() { return m_rows.Count == 0; }

        private static string Quote(string s) { return s.IndexOf(' ') >= 0 || s.Length == 0 ? "'" + s + "'" : s; }

        public override string GetAsText()
        {
            return string.Join(";", m_rows.Select(r => string.Join(" ", r.Select(v => Quote(v == null ? "" : v.GetAsText())))));
        }

        public override IGPMessage SetAsText(string text)
        {
            m_rows.Clear();
            if (string.IsNullOrWhiteSpace(text)) return new GPMessageClass();
            foreach (string rowText in text.Split(';'))
            {
                List<string> cells = new List<string>();
                StringBuilder cur = new StringBuilder();
                bool quoted = false, any = false;
                foreach (char c in rowText)
                {
                    if (c == '\'') { quoted = !quoted; any = true; }
                    else if (c == ' ' && !quoted) { if (any || cur.Length > 0) cells.Add(cur.ToString()); cur.Clear(); any = false; }
                    else { cur.Append(c); any = true; }
                }
                if (any || cur.Length > 0) cells.Add(cur.ToString());
                List<IGPValue> row = new List<IGPValue>();
                for (int i = 0; i < cells.Count; i++)
                {
                    IGPDataType t = i < m_types.Count ? m_types[i] : new GPStringTypeClass();
                    row.Add(t.CreateValue(cells[i]));
                }
                m_rows.Add(row);
            }
            return new GPMessageClass();
        }
    }

    public partial interface IGPFeatureLayer
    {
        IDEFeatureClass DEFeatureClass { get; set; }
        string WhereClause { get; set; }
    }

    public partial interface IGPTableView
    {
        IDETable DETable { get; set; }
        string WhereClause { get; set; }
    }

    /// <summary>
    /// A layer value: the name of a layer of the running map, or the catalog path of a dataset (or a
    /// layer object given directly). DEFeatureClass is the feature class the layer shows.
    /// </summary>
    public abstract partial class GPLayerValueBase : GPValueBase
    {
        internal string Text = "";
        internal object LayerObject;
        public string WhereClause { get; set; }

        public override void Empty() { Text = ""; LayerObject = null; }
        public override bool IsEmpty() { return LayerObject == null && string.IsNullOrEmpty(Text); }
        public override string GetAsText() { return LayerObject is ILayer ? ((ILayer)LayerObject).Name : LayerObject is IStandaloneTable ? ((IStandaloneTable)LayerObject).Name : Text; }
        public override IGPMessage SetAsText(string text) { Text = (text ?? "").Trim(); LayerObject = null; return new GPMessageClass(); }

        /// <summary>The map layer (or stand-alone table) of this name in the running application, if any.</summary>
        internal object FindInMap()
        {
            if (LayerObject != null) return LayerObject;
            ArcMapUI.MxApplicationClass app = ArcMapUI.MxApplicationClass.Running;
            ArcMapUI.IMxDocument doc = app == null ? null : app.Document as ArcMapUI.IMxDocument;
            if (doc == null || doc.FocusMap == null || string.IsNullOrEmpty(Text)) return null;
            IEnumLayer layers = doc.FocusMap.get_Layers(null, true);
            for (ILayer l = layers.Next(); l != null; l = layers.Next())
            {
                if (string.Equals(l.Name, Text, StringComparison.OrdinalIgnoreCase)) return l;
            }
            IStandaloneTableCollection tables = doc.FocusMap as IStandaloneTableCollection;
            if (tables != null)
            {
                for (int i = 0; i < tables.StandaloneTableCount; i++)
                {
                    if (string.Equals(tables.get_StandaloneTable(i).Name, Text, StringComparison.OrdinalIgnoreCase)) return tables.get_StandaloneTable(i);
                }
            }
            return null;
        }
    }

    [ComImport, Guid("9B3D6F2A-4E1C-4A75-8C9D-2B5E7A1F3D68"), CoClass(typeof(GPFeatureLayerClass))]
    public partial interface GPFeatureLayer : IGPFeatureLayer { }

    public partial class GPFeatureLayerClass : GPLayerValueBase, GPFeatureLayer
    {
        private IDEFeatureClass m_de;
        public override IGPDataType DataType { get { return new GPFeatureLayerTypeClass(); } }

        /// <summary>The layer the value names: a map layer, else a new layer over the dataset at the path.</summary>
        internal IFeatureLayer Layer()
        {
            IFeatureLayer l = FindInMap() as IFeatureLayer;
            if (l != null) return l;
            string path = m_de != null && !((IGPValue)m_de).IsEmpty() ? ((IGPValue)m_de).GetAsText() : Text;
            IFeatureClass fc = CatalogPaths.Open(path, esriDatasetType.esriDTFeatureClass) as IFeatureClass;
            if (fc == null) return null;
            FeatureLayerClass layer = new FeatureLayerClass();
            layer.FeatureClass = fc;
            if (!string.IsNullOrEmpty(WhereClause)) layer.DefinitionExpression = WhereClause;
            return layer;
        }

        public IDEFeatureClass DEFeatureClass
        {
            get
            {
                if (m_de != null) return m_de;
                IFeatureLayer l = FindInMap() as IFeatureLayer;
                DEFeatureClassClass de = new DEFeatureClassClass();
                if (l != null && l.FeatureClass != null) de.CatalogPath = CatalogPaths.Of((IDataset)l.FeatureClass);
                else if (!string.IsNullOrEmpty(Text)) de.CatalogPath = Text;
                else return null;
                return de;
            }
            set { m_de = value; }
        }

        public override IGPMessage SetAsText(string text) { m_de = null; return base.SetAsText(text); }
    }

    public partial class GPTableViewClass : GPLayerValueBase, IGPTableView
    {
        private IDETable m_de;
        public override IGPDataType DataType { get { return new GPTableViewTypeClass(); } }

        public IDETable DETable
        {
            get
            {
                if (m_de != null) return m_de;
                object o = FindInMap();
                ITable t = o is IStandaloneTable ? ((IStandaloneTable)o).Table : o is IFeatureLayer ? (ITable)((IFeatureLayer)o).FeatureClass : null;
                DataElementBase de = t is IFeatureClass ? (DataElementBase)new DEFeatureClassClass() : new DETableClass();
                if (t != null) de.CatalogPath = CatalogPaths.Of((IDataset)t);
                else if (!string.IsNullOrEmpty(Text)) de.CatalogPath = Text;
                else return null;
                return (IDETable)de;
            }
            set { m_de = value; }
        }

        public override IGPMessage SetAsText(string text) { m_de = null; return base.SetAsText(text); }
    }

    // ----- data types -----

    [ComImport, Guid("4F1A7C3E-8B2D-4E69-9A1C-5D3E8F2B6A47"), CoClass(typeof(GPStringTypeClass))]
    public partial interface GPStringType : IGPDataType { }

    public partial class GPStringTypeClass : GPDataTypeBase, GPStringType
    {
        public override string Name { get { return "GPString"; } }
        public override string DisplayName { get { return "String"; } }
        protected override IGPValue NewValue() { return new GPStringClass(); }
        protected internal override bool Holds(IGPValue value) { return value is IGPString; }
    }

    public partial class GPLongTypeClass : GPDataTypeBase
    {
        public override string Name { get { return "GPLong"; } }
        public override string DisplayName { get { return "Long"; } }
        protected override IGPValue NewValue() { return new GPLongClass(); }
        protected internal override bool Holds(IGPValue value) { return value is IGPLong; }
    }

    [ComImport, Guid("8A4C1E6B-3D2F-4B97-A6E3-9C2D5F1B8E74"), CoClass(typeof(GPBooleanTypeClass))]
    public partial interface GPBooleanType : IGPDataType { }

    public partial class GPBooleanTypeClass : GPDataTypeBase, GPBooleanType
    {
        public override string Name { get { return "GPBoolean"; } }
        public override string DisplayName { get { return "Boolean"; } }
        protected override IGPValue NewValue() { return new GPBooleanClass(); }
        protected internal override bool Holds(IGPValue value) { return value is IGPBoolean; }
    }

    public partial class GPDateTypeClass : GPDataTypeBase
    {
        public override string Name { get { return "GPDate"; } }
        public override string DisplayName { get { return "Date"; } }
        protected override IGPValue NewValue() { return new GPDateClass(); }
        protected internal override bool Holds(IGPValue value) { return value is IGPDate; }
    }

    [ComImport, Guid("2D6B9F3A-5C1E-4A84-8B7D-3E9A1C6F2D58"), CoClass(typeof(GPFeatureLayerTypeClass))]
    public partial interface GPFeatureLayerType : IGPDataType { }

    /// <summary>Feature layers; a feature class path is taken as well (as ArcGIS does).</summary>
    public partial class GPFeatureLayerTypeClass : GPDataTypeBase, GPFeatureLayerType
    {
        public override string Name { get { return "GPFeatureLayer"; } }
        public override string DisplayName { get { return "Feature Layer"; } }
        protected override IGPValue NewValue() { return new GPFeatureLayerClass(); }
        protected internal override bool Holds(IGPValue value) { return value is IGPFeatureLayer || value is IDEFeatureClass; }
    }

    public partial class GPTableViewTypeClass : GPDataTypeBase
    {
        public override string Name { get { return "GPTableView"; } }
        public override string DisplayName { get { return "Table View"; } }
        protected override IGPValue NewValue() { return new GPTableViewClass(); }
        protected internal override bool Holds(IGPValue value) { return value is IGPTableView || value is IGPFeatureLayer || value is IDETable; }
    }

    public partial interface IGPValueTableType
    {
        int Count { get; }
        void AddDataType(IGPDataType DataType, string Name, int Width, object reserved);
        IGPDataType get_DataType(int Index);
    }

    [ComImport, Guid("5C2E8A1F-9D3B-4C67-B4A2-1F8E6D3C9B45"), CoClass(typeof(GPValueTableTypeClass))]
    public partial interface GPValueTableType : IGPValueTableType { }

    public partial class GPValueTableTypeClass : GPDataTypeBase, GPValueTableType
    {
        private readonly List<IGPDataType> m_types = new List<IGPDataType>();
        private readonly List<string> m_names = new List<string>();
        public override string Name { get { return "GPValueTable"; } }
        public override string DisplayName { get { return "Value Table"; } }
        public int Count { get { return m_types.Count; } }
        public void AddDataType(IGPDataType DataType, string Name, int Width, object reserved) { m_types.Add(DataType); m_names.Add(Name); }
        public IGPDataType get_DataType(int Index) { return m_types[Index]; }

        protected override IGPValue NewValue()
        {
            GPValueTableClass t = new GPValueTableClass();
            foreach (IGPDataType d in m_types) t.AddDataType(d);
            return t;
        }

        protected internal override bool Holds(IGPValue value) { return value is IGPValueTable; }
    }

    public partial interface IGPCompositeDataType
    {
        int Count { get; }
        void AddDataType(IGPDataType DataType);
        void RemoveDataType(int Index);
        IGPDataType get_DataType(int Index);
    }

    [ComImport, Guid("7B4E1C9A-3F2D-4A58-9E6B-2C8D5A1F4E93"), CoClass(typeof(GPCompositeDataTypeClass))]
    public partial interface GPCompositeDataType : IGPCompositeDataType { }

    /// <summary>A value of any of its types; from text, the type whose kind the extension suggests (.dbf a table, .shp a feature class), else the first.</summary>
    public partial class GPCompositeDataTypeClass : GPDataTypeBase, GPCompositeDataType
    {
        private readonly List<IGPDataType> m_types = new List<IGPDataType>();
        public override string Name { get { return "GPComposite"; } }
        public override string DisplayName { get { return string.Join(", ", m_types.Select(t => t.DisplayName)); } }
        public int Count { get { return m_types.Count; } }
        public void AddDataType(IGPDataType DataType) { m_types.Add(DataType); }
        public void RemoveDataType(int Index) { m_types.RemoveAt(Index); }
        public IGPDataType get_DataType(int Index) { return m_types[Index]; }

        protected override IGPValue NewValue() { return m_types.Count == 0 ? new GPStringClass() : m_types[0].CreateValue(""); }

        public override IGPValue CreateValue(string text)
        {
            string ext = Path.GetExtension(text ?? "").ToLowerInvariant();
            IGPDataType t = null;
            if (ext == ".dbf") t = m_types.FirstOrDefault(x => x is DETableTypeClass);
            else if (ext == ".shp") t = m_types.FirstOrDefault(x => x is DEFeatureClassTypeClass);
            t = t ?? m_types.FirstOrDefault();
            return t == null ? base.CreateValue(text) : t.CreateValue(text);
        }

        protected internal override bool Holds(IGPValue value) { return m_types.OfType<GPDataTypeBase>().Any(t => t.Holds(value)) || m_types.Any(t => !(t is GPDataTypeBase)); }
    }

    // ----- domains -----

    public partial interface IGPFeatureClassDomain : IGPDomain
    {
        void AddType(esriGeometryType Type);
        void AddFeatureType(esriFeatureType Type);
    }

    [ComImport, Guid("1E9C4A7B-6D3F-4B82-A5C1-8F2E7D3B9A64"), CoClass(typeof(GPFeatureClassDomainClass))]
    public partial interface GPFeatureClassDomain : IGPFeatureClassDomain { }

    /// <summary>Feature classes (or layers) of the given geometry and feature types.</summary>
    public partial class GPFeatureClassDomainClass : StandInObject, GPFeatureClassDomain, IGPDomain
    {
        private readonly List<esriGeometryType> m_types = new List<esriGeometryType>();
        private readonly List<esriFeatureType> m_featureTypes = new List<esriFeatureType>();
        public void AddType(esriGeometryType Type) { m_types.Add(Type); }
        public void AddFeatureType(esriFeatureType Type) { m_featureTypes.Add(Type); }

        public IGPMessage MemberOf(IGPValue Value)
        {
            if (Value == null || Value.IsEmpty()) return new GPMessageClass();
            IFeatureClass fc = GPUtilitiesClass.FeatureClassOf(Value);
            if (fc == null) return new GPMessageClass();
            if (m_types.Count > 0 && !m_types.Contains(fc.ShapeType)) return GPMessageClass.Of(esriGPMessageType.esriGPMessageTypeError, "The input " + Value.GetAsText() + " has an invalid geometry type.", 872);
            if (m_featureTypes.Count > 0 && !m_featureTypes.Contains(fc.FeatureType)) return GPMessageClass.Of(esriGPMessageType.esriGPMessageTypeError, "The input " + Value.GetAsText() + " has an invalid feature type.", 872);
            return new GPMessageClass();
        }
    }

    public partial interface IGPFieldDomain : IGPDomain
    {
        void AddType(esriFieldType Type);
        IArray MakeList(IGPValue Value);
    }

    [ComImport, Guid("6A3D9E1C-2B7F-4E45-9C8A-4D1B6F3E2A79"), CoClass(typeof(GPFieldDomainClass))]
    public partial interface GPFieldDomain : IGPFieldDomain { }

    /// <summary>Fields of the given types; MakeList gives those of a layer or table (null when it has none).</summary>
    public partial class GPFieldDomainClass : StandInObject, GPFieldDomain, IGPDomain
    {
        private readonly List<esriFieldType> m_types = new List<esriFieldType>();
        public void AddType(esriFieldType Type) { m_types.Add(Type); }

        public IArray MakeList(IGPValue Value)
        {
            IFields fields = GPUtilitiesClass.FieldsOf(Value);
            if (fields == null) return null;
            ArrayClass list = new ArrayClass();
            for (int i = 0; i < fields.FieldCount; i++)
            {
                IField f = fields.get_Field(i);
                if (m_types.Count == 0 || m_types.Contains(f.Type)) list.Add(f);
            }
            return list.Count == 0 ? null : list;
        }

        public IGPMessage MemberOf(IGPValue Value) { return new GPMessageClass(); }
    }

    public partial interface IGPRangeDomain
    {
    }

    /// <summary>Numbers between MinValue and MaxValue (inclusive).</summary>
    public partial class GPRangeDomainClass : StandInObject, IGPRangeDomain, IGPDomain, IRangeDomain
    {
        public object MinValue { get; set; }
        public object MaxValue { get; set; }

        public IGPMessage MemberOf(IGPValue Value)
        {
            double v;
            if (Value == null || Value.IsEmpty() || !double.TryParse(Value.GetAsText(), NumberStyles.Any, CultureInfo.CurrentCulture, out v)) return new GPMessageClass();
            if ((MinValue != null && v < Convert.ToDouble(MinValue)) || (MaxValue != null && v > Convert.ToDouble(MaxValue)))
            {
                return GPMessageClass.Of(esriGPMessageType.esriGPMessageTypeError, "The value " + Value.GetAsText() + " is out of the range from " + MinValue + " to " + MaxValue + ".", 854);
            }
            return new GPMessageClass();
        }
    }

    public partial interface IGPCompositeDomain : IGPDomain
    {
        int DomainCount { get; }
        void AddDomain(IGPDomain Domain);
        void ReplaceDomain(int Index, IGPDomain Domain);
        IGPDomain get_Domain(int Index);
    }

    [ComImport, Guid("3B8E2D6A-1C4F-4A97-B3E5-6D9C2A8F1E34"), CoClass(typeof(GPCompositeDomainClass))]
    public partial interface GPCompositeDomain : IGPCompositeDomain { }

    /// <summary>Several domains (one per column of a value table, for instance); a value belongs when one domain takes it.</summary>
    public partial class GPCompositeDomainClass : StandInObject, GPCompositeDomain, IGPDomain
    {
        private readonly List<IGPDomain> m_domains = new List<IGPDomain>();
        public int DomainCount { get { return m_domains.Count; } }
        public void AddDomain(IGPDomain Domain) { m_domains.Add(Domain); }
        public void ReplaceDomain(int Index, IGPDomain Domain) { m_domains[Index] = Domain; }
        public IGPDomain get_Domain(int Index) { return m_domains[Index]; }

        public IGPMessage MemberOf(IGPValue Value)
        {
            if (Value == null || Value.IsEmpty() || m_domains.Count == 0 || Value is IGPValueTable) return new GPMessageClass();
            IGPMessage first = null;
            foreach (IGPDomain d in m_domains)
            {
                IGPMessage m = d.MemberOf(Value);
                if (!m.IsError()) return m;
                first = first ?? m;
            }
            return first;
        }
    }

    public partial interface IGPVirtualTableDomain
    {
    }

    /// <summary>Layers and tables (any that can be opened).</summary>
    public partial class GPVirtualTableDomainClass : StandInObject, IGPVirtualTableDomain, IGPDomain
    {
        public IGPMessage MemberOf(IGPValue Value) { return new GPMessageClass(); }
    }

    [ComImport, Guid("9D2F5B8A-4E1C-4C63-A7B9-1E6D3F8C2A57"), CoClass(typeof(EnumBSTRClass))]
    public partial interface EnumBSTR : IEnumBSTR { }

    /// <summary>A list of strings (names of parameters a parameter depends on, for instance).</summary>
    public partial class EnumBSTRClass : StandInObject, EnumBSTR, IBStringArray
    {
        private readonly List<string> m_items = new List<string>();
        private int m_pos;
        public int Count { get { return m_items.Count; } }
        public string get_Element(int index) { return m_items[index]; }
        public void AddString(string str) { m_items.Add(str); }
        public string Next() { return m_pos < m_items.Count ? m_items[m_pos++] : null; }
        public void Reset() { m_pos = 0; }
    }

    // ----- utilities -----

    public partial interface IGPUtilities
    {
        IGPValue UnpackGPValue(object pObject);
        void PackGPValue(IGPValue pValue, IGPParameter pParameter);
        IGPValue MakeGPValueFromObject(object pObject);
        IGPMessages InternalValidate(IArray pParamDefs, IArray pParamValues, bool updateValues, bool forValidation, IGPEnvironmentManager pEnvironmentManager);
        void DecodeFeatureLayer(IGPValue pGPValue, out IFeatureClass ppFeatureClass, out IQueryFilter ppQueryFilter);
        object DecodeLayer(IGPValue pGPValue);
        object DecodeStandaloneTable(IGPValue pGPValue);
        IDETable DecodeDETable(IGPValue pGPValue);
        IDataset OpenDataset(IGPValue pGPValue);
        bool Exists(IGPValue pGPValue);
        void Delete(IGPValue pGPValue);
        IName CreateParentFromCatalogPath(string CatalogPath);
    }

    public partial interface IGPUtilities2 : IGPUtilities
    {
        object CreateToolboxFromFactory(string factoryAlias, string outputFolder, string toolboxName);
    }

    public partial interface IGPUtilities3 : IGPUtilities2
    {
    }

    [ComImport, Guid("4E8A2C6D-7B1F-4D39-9A5E-2C7F1B4D8E63"), CoClass(typeof(GPUtilitiesClass))]
    public partial interface GPUtilities : IGPUtilities3 { }

    /// <summary>See the file comment; validation gives one message per parameter.</summary>
    public partial class GPUtilitiesClass : StandInObject, GPUtilities
    {
        public IGPValue UnpackGPValue(object pObject)
        {
            IGPParameter p = pObject as IGPParameter;
            if (p != null) return p.Value;
            return pObject as IGPValue;
        }

        public void PackGPValue(IGPValue pValue, IGPParameter pParameter) { ((IGPParameterEdit)pParameter).Value = pValue; }

        /// <summary>A value for a layer, stand-alone table or dataset.</summary>
        public IGPValue MakeGPValueFromObject(object pObject)
        {
            if (pObject is IFeatureLayer) return new GPFeatureLayerClass { LayerObject = pObject };
            if (pObject is IStandaloneTable) return new GPTableViewClass { LayerObject = pObject };
            IDataset d = pObject as IDataset;
            if (d == null) throw new COMException("No value can be made from this object.", unchecked((int)0x80070057));
            DataElementBase de = d is IFeatureClass ? new DEFeatureClassClass() : d is IRasterDataset ? new DERasterDatasetClass() : (DataElementBase)new DETableClass();
            de.CatalogPath = CatalogPaths.Of(d);
            return de;
        }

        /// <summary>The feature class a layer value or feature class path names (null when it cannot be opened).</summary>
        internal static IFeatureClass FeatureClassOf(IGPValue value)
        {
            GPFeatureLayerClass layer = value as GPFeatureLayerClass;
            if (layer != null) { IFeatureLayer l = layer.Layer(); return l == null ? null : l.FeatureClass; }
            GPTableViewClass view = value as GPTableViewClass;
            if (view != null) { IFeatureLayer l = view.FindInMap() as IFeatureLayer; return l == null ? null : l.FeatureClass; }
            DataElementBase de = value as DataElementBase;
            return de == null ? null : de.Open() as IFeatureClass;
        }

        /// <summary>The fields of a layer (its display fields), table view or dataset value.</summary>
        internal static IFields FieldsOf(IGPValue value)
        {
            GPFeatureLayerClass layer = value as GPFeatureLayerClass;
            if (layer != null) { IFeatureLayer l = layer.Layer(); return l == null ? null : ((IGeoFeatureLayer)l).DisplayFeatureClass.Fields; }
            GPTableViewClass view = value as GPTableViewClass;
            if (view != null)
            {
                object o = view.FindInMap();
                if (o is IDisplayTable) return ((IDisplayTable)o).DisplayTable.Fields;
                IDETable de = view.DETable;
                return de == null ? null : de.Fields;
            }
            DataElementBase e = value as DataElementBase;
            return e == null ? null : e.Fields;
        }

        /// <summary>
        /// In ArcGIS, InternalValidate checks each value against its definition in pParamDefs. This
        /// stub ignores pParamDefs, updateValues and forValidation. It casts each entry of
        /// pParamValues to IGPParameter and reads both the definition and the value from it, so a
        /// bare IGPValue in that array throws InvalidCastException. The result has one message per
        /// entry, in order; an entry that passes gets an empty message.
        /// </summary>
        public IGPMessages InternalValidate(IArray pParamDefs, IArray pParamValues, bool updateValues, bool forValidation, IGPEnvironmentManager pEnvironmentManager)
        {
            GPMessagesClass messages = new GPMessagesClass();
            bool overwrite = pEnvironmentManager is IGeoProcessorSettings && ((IGeoProcessorSettings)pEnvironmentManager).OverwriteOutput;
            for (int i = 0; i < pParamValues.Count; i++)
            {
                messages.Add(ValidateParameter((IGPParameter)pParamValues.get_Element(i), overwrite));
            }
            return messages;
        }

        private IGPMessage ValidateParameter(IGPParameter p, bool overwrite)
        {
            if (!p.Enabled || p.ParameterType == esriGPParameterType.esriGPParameterTypeDerived) return new GPMessageClass();
            IGPValue v = p.Value;
            string name = p.DisplayName ?? p.Name;
            if (v == null || v.IsEmpty())
            {
                return p.ParameterType == esriGPParameterType.esriGPParameterTypeRequired
                    ? GPMessageClass.Of(esriGPMessageType.esriGPMessageTypeError, name + ": Value is required", 735)
                    : new GPMessageClass();
            }
            if (p.DataType != null)
            {
                IGPMessage m = p.DataType.ValidateValue(v, null);
                if (m.IsError()) return m;
            }
            if (p.Direction == esriGPParameterDirection.esriGPParameterDirectionInput)
            {
                bool dataset = v is DataElementBase || v is GPLayerValueBase;
                if (dataset && !Exists(v))
                {
                    return GPMessageClass.Of(esriGPMessageType.esriGPMessageTypeError, name + ": Dataset " + v.GetAsText() + " does not exist or is not supported", 732);
                }
            }
            else if ((v is DataElementBase) && Exists(v) && !overwrite)
            {
                return GPMessageClass.Of(esriGPMessageType.esriGPMessageTypeError, name + ": Dataset " + v.GetAsText() + " already exists.", 725);
            }
            if (p.Domain != null)
            {
                IGPMessage m = p.Domain.MemberOf(v);
                if (m != null && m.IsError()) return m;
            }
            return new GPMessageClass();
        }

        public void DecodeFeatureLayer(IGPValue pGPValue, out IFeatureClass ppFeatureClass, out IQueryFilter ppQueryFilter)
        {
            ppFeatureClass = null;
            ppQueryFilter = null;
            IFeatureLayer l = DecodeLayer(pGPValue) as IFeatureLayer;
            if (l != null)
            {
                ppFeatureClass = l.FeatureClass;
                ITableDefinition def = l as ITableDefinition;
                if (def != null && !string.IsNullOrEmpty(def.DefinitionExpression)) ppQueryFilter = new QueryFilterClass { WhereClause = def.DefinitionExpression };
            }
            else
            {
                ppFeatureClass = OpenDataset(pGPValue) as IFeatureClass;
            }
            if (ppFeatureClass == null) throw new COMException("The feature layer " + (pGPValue == null ? "" : pGPValue.GetAsText()) + " cannot be opened.", unchecked((int)0x80040351));
        }

        /// <summary>The layer a layer value names (a map layer, else a new layer over the dataset); null when none.</summary>
        public object DecodeLayer(IGPValue pGPValue)
        {
            GPFeatureLayerClass layer = pGPValue as GPFeatureLayerClass;
            if (layer != null) return layer.Layer();
            GPTableViewClass view = pGPValue as GPTableViewClass;
            if (view != null) return view.FindInMap() as ILayer;
            IFeatureClass fc = pGPValue is DEFeatureClassClass ? ((DEFeatureClassClass)pGPValue).Open() as IFeatureClass : null;
            if (fc == null) return null;
            FeatureLayerClass fl = new FeatureLayerClass();
            fl.FeatureClass = fc;
            return fl;
        }

        /// <summary>The stand-alone table a table view names (a map table, else a new one over the table); null when none.</summary>
        public object DecodeStandaloneTable(IGPValue pGPValue)
        {
            GPTableViewClass view = pGPValue as GPTableViewClass;
            object o = view == null ? null : view.FindInMap();
            if (o is IStandaloneTable) return o;
            IDETable de = view != null ? view.DETable : pGPValue as IDETable;
            ITable t = de == null ? null : ((DataElementBase)de).Open() as ITable;
            if (t == null) return null;
            StandaloneTableClass st = new StandaloneTableClass();
            st.Table = t;
            return st;
        }

        public IDETable DecodeDETable(IGPValue pGPValue)
        {
            if (pGPValue is IGPFeatureLayer) return (IDETable)((IGPFeatureLayer)pGPValue).DEFeatureClass;
            if (pGPValue is IGPTableView) return ((IGPTableView)pGPValue).DETable;
            return pGPValue as IDETable;
        }

        public IDataset OpenDataset(IGPValue pGPValue)
        {
            if (pGPValue == null || pGPValue.IsEmpty()) return null;
            if (pGPValue is GPFeatureLayerClass) { IFeatureLayer l = ((GPFeatureLayerClass)pGPValue).Layer(); return l == null ? null : (IDataset)l.FeatureClass; }
            if (pGPValue is GPTableViewClass)
            {
                IDETable de = ((GPTableViewClass)pGPValue).DETable;
                return de == null ? null : ((DataElementBase)de).Open();
            }
            DataElementBase e = pGPValue as DataElementBase;
            return e == null ? null : e.Open();
        }

        public bool Exists(IGPValue pGPValue)
        {
            if (pGPValue == null || pGPValue.IsEmpty()) return false;
            if (pGPValue is GPLayerValueBase) return ((GPLayerValueBase)pGPValue).FindInMap() != null || OpenDataset(pGPValue) != null;
            DataElementBase e = pGPValue as DataElementBase;
            return e != null && e.Exists();
        }

        public void Delete(IGPValue pGPValue)
        {
            DataElementBase e = pGPValue as DataElementBase;
            if (e == null) throw new COMException("Only datasets can be deleted.", unchecked((int)0x80070057));
            if (e is DETextFileClass) { File.Delete(WorkspaceClass.LocalPath(e.CatalogPath)); return; }
            IDataset d = e.Open();
            if (d != null) d.Delete();
        }

        /// <summary>The name of the workspace (or feature dataset) that holds the dataset at a path.</summary>
        public IName CreateParentFromCatalogPath(string CatalogPath)
        {
            string ws, progId, fds, name;
            if (!CatalogPaths.Split(CatalogPath, out ws, out progId, out fds, out name)) return null;
            WorkspaceNameClass wsName = new WorkspaceNameClass { PathName = ws, WorkspaceFactoryProgID = progId, BrowseName = CatalogPaths.Leaf(ws) };
            if (fds == null) return wsName;
            FeatureDatasetNameClass f = (FeatureDatasetNameClass)DatasetNameClass.For(esriDatasetType.esriDTFeatureDataset);
            f.Name = fds;
            f.WorkspaceName = wsName;
            return f;
        }

        /// <summary>Writes a toolbox file listing the tools of the loaded function factory with this alias.</summary>
        public object CreateToolboxFromFactory(string factoryAlias, string outputFolder, string toolboxName)
        {
            IGPFunctionFactory factory = null;
            // ArcGIS finds the factory with this alias among those registered in the GP function
            // factory component category. This stub instead scans the assemblies already loaded in
            // the application domain. It creates each concrete IGPFunctionFactory class that has a
            // parameterless constructor and stops at the first whose Alias matches, ignoring case.
            // A factory in an assembly not yet loaded is not found, and every factory class
            // scanned before the match is instantiated.
            foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a.IsDynamic) continue;
                Type[] types;
                try { types = a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
                foreach (Type t in types)
                {
                    if (!t.IsClass || t.IsAbstract || !typeof(IGPFunctionFactory).IsAssignableFrom(t) || t.GetConstructor(Type.EmptyTypes) == null) continue;
                    IGPFunctionFactory f = (IGPFunctionFactory)Activator.CreateInstance(t);
                    if (string.Equals(f.Alias, factoryAlias, StringComparison.OrdinalIgnoreCase)) { factory = f; break; }
                }
                if (factory != null) break;
            }
            if (factory == null) throw new COMException("No function factory has the alias " + factoryAlias + ".", unchecked((int)0x80040154));
            List<KeyValuePair<string, string>> tools = new List<KeyValuePair<string, string>>();
            IEnumGPName names = factory.GetFunctionNames();
            names.Reset();
            for (IGPName n = names.Next(); n != null; n = names.Next()) tools.Add(new KeyValuePair<string, string>(n.Name, n.DisplayName));
            string file = Path.Combine(WorkspaceClass.LocalPath(outputFolder), toolboxName + ".tbx");
            GPToolboxClass.Write(file, factoryAlias, toolboxName, tools);
            return new GPToolboxClass(file);
        }
    }

    // ----- ArcToolbox -----

    public partial interface IArcToolbox
    {
        void AddToolbox(IGPToolbox Toolbox);
        void RemoveToolbox(IGPToolbox Toolbox);
        IGPTool GetToolbyNameString(string Name);
    }

    public partial interface IArcToolboxExtension
    {
        IArcToolbox ArcToolbox { get; }
    }

    /// <summary>The toolboxes shown in ArcToolbox; a tool is found by "name_alias".</summary>
    public partial class ArcToolboxClass : StandInObject, IArcToolbox
    {
        private readonly List<IGPToolbox> m_toolboxes = new List<IGPToolbox>();
        internal IEnumerable<IGPToolbox> Toolboxes { get { return m_toolboxes; } }
        public void AddToolbox(IGPToolbox Toolbox) { m_toolboxes.Add(Toolbox); }
        public void RemoveToolbox(IGPToolbox Toolbox) { m_toolboxes.RemoveAll(t => t.PathName == Toolbox.PathName); }

        public IGPTool GetToolbyNameString(string Name)
        {
            foreach (IGPToolbox box in m_toolboxes)
            {
                IEnumGPTool tools = box.Tools;
                for (IGPTool t = tools.Next(); t != null; t = tools.Next())
                {
                    if (string.Equals(t.Name + "_" + box.Alias, Name, StringComparison.OrdinalIgnoreCase) || string.Equals(t.Name, Name, StringComparison.OrdinalIgnoreCase)) return t;
                }
            }
            throw new COMException("The tool " + Name + " was not found.", unchecked((int)0x80040351));
        }
    }

    /// <summary>The ArcToolbox extension of the application (holds ArcToolbox).</summary>
    [Guid("D4D8B9A5-6F1C-4B1E-9A3D-2C7E5F8B1A94"), ProgId("esriGeoprocessingUI.ArcToolboxExtension")]
    public partial class ArcToolboxExtensionClass : StandInObject, IExtension, IArcToolboxExtension
    {
        private readonly ArcToolboxClass m_toolbox = new ArcToolboxClass();
        public string Name { get { return "ArcToolbox"; } }
        public IArcToolbox ArcToolbox { get { return m_toolbox; } }
        public void Startup(ref object initializationData) { }
        public void Shutdown() { }
    }
}

namespace ESRI.ArcGIS.GeoprocessingUI
{
    public partial interface IMdElementEditor
    {
        IGPValue GetValue(string Name);
        void SetValue(string Name, IGPValue Value);
        IGPDomain GetDomain(string Name);
        bool GetEnabled(string Name);
        void ApplyChanges();
    }

    public partial interface IMdElementCtrl
    {
        void Initialize(IMdElementEditor pEditor, string PropertyName, string Dependencies);
        void Uninitialize();
        void Refresh();
    }

    public partial interface IMdElementCtrl2
    {
        void Apply();
    }

    /// <summary>The tool dialog's editor over a tool's parameters: values are set on the parameters, ApplyChanges counts the changes applied.</summary>
    public partial class MdElementEditorClass : StandInObject, IMdElementEditor
    {
        private readonly IArray m_parameters;
        public MdElementEditorClass(IArray parameters) { m_parameters = parameters; }
        public int ChangesApplied { get; private set; }

        private Geoprocessing.IGPParameterEdit Find(string name)
        {
            for (int i = 0; i < m_parameters.Count; i++)
            {
                Geoprocessing.IGPParameterEdit p = (Geoprocessing.IGPParameterEdit)m_parameters.get_Element(i);
                if (string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)) return p;
            }
            throw new COMException("No parameter is named " + name + ".", unchecked((int)0x80070057));
        }

        public IGPValue GetValue(string Name) { return Find(Name).Value; }
        public void SetValue(string Name, IGPValue Value) { Geoprocessing.IGPParameterEdit p = Find(Name); p.Value = Value; p.Altered = true; }
        public IGPDomain GetDomain(string Name) { return Find(Name).Domain; }
        public bool GetEnabled(string Name) { return Find(Name).Enabled; }
        public void ApplyChanges() { ChangesApplied++; }
    }
}

namespace ESRI.ArcGIS.ADF.CATIDs
{
    public static partial class GPFunctionFactories
    {
        public static void Register(string regKey) { CategoryRegistrations.Set("ESRI GP Function Factories", regKey, true); }
        public static void Unregister(string regKey) { CategoryRegistrations.Set("ESRI GP Function Factories", regKey, false); }
    }

    public static partial class GPDataTypeFactories
    {
        public static void Register(string regKey) { CategoryRegistrations.Set("ESRI GP Data Type Factories", regKey, true); }
        public static void Unregister(string regKey) { CategoryRegistrations.Set("ESRI GP Data Type Factories", regKey, false); }
    }

    public static partial class GxExtensions
    {
        public static void Register(string regKey) { CategoryRegistrations.Set("ESRI Gx Extensions", regKey, true); }
        public static void Unregister(string regKey) { CategoryRegistrations.Set("ESRI Gx Extensions", regKey, false); }
    }
}
