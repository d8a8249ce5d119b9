// Stand-in for the ArcObjects workspaces, datasets and name objects (esriGeodatabase). A workspace is
// found by its path: shapefile folders are read and written as real .shp/.dbf files (Shapefile.cs);
// raster folders hold plain text grids (Raster.cs); file and personal geodatabases, scratch and
// in-memory workspaces are kept in memory for the life of the process (the .gdb folder or .mdb file is
// created so that the path exists, but their tables are not written to it). The same path always
// gives the same workspace object, and a workspace gives the same dataset object for the same name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    public enum WorkspaceKind
    {
        Shapefile,
        Raster,
        FileGDB,
        AccessGDB,
        InMemory,
        Scratch
    }

    /// <summary>Common part of tables, feature classes, feature datasets and raster datasets.</summary>
    public abstract partial class DatasetBase : StandInObject, IDataset
    {
        internal WorkspaceClass m_workspace;
        private string m_name;
        internal bool Deleted;

        protected DatasetBase(WorkspaceClass workspace, string name)
        {
            m_workspace = workspace;
            m_name = name;
            BrowseName = name;
        }

        public string Name { get { return m_name; } }
        public string BrowseName { get; set; }
        public abstract esriDatasetType Type { get; }
        public IWorkspace Workspace { get { return m_workspace; } }
        public IPropertySet PropertySet { get { return new PropertySetClass(); } }
        public IEnumDataset Subsets { get { return new EnumDatasetClass(SubsetList()); } }
        internal virtual IEnumerable<IDataset> SubsetList() { return new IDataset[0]; }

        public string Category
        {
            get
            {
                string what = Type == esriDatasetType.esriDTFeatureClass ? "Feature Class" : Type == esriDatasetType.esriDTFeatureDataset ? "Feature Dataset" : Type == esriDatasetType.esriDTRasterDataset ? "Raster Dataset" : "Table";
                switch (m_workspace.Kind)
                {
                    case WorkspaceKind.Shapefile: return Type == esriDatasetType.esriDTFeatureClass ? "Shapefile Feature Class" : "dBASE Table";
                    case WorkspaceKind.FileGDB: return "File Geodatabase " + what;
                    case WorkspaceKind.AccessGDB: return "Personal Geodatabase " + what;
                    case WorkspaceKind.Raster: return "Raster Dataset";
                    default: return what;
                }
            }
        }

        public IName FullName
        {
            get
            {
                DatasetNameClass n = DatasetNameClass.For(Type);
                n.Name = Name;
                n.WorkspaceName = (IWorkspaceName)((IDataset)m_workspace).FullName;
                return n;
            }
        }

        public bool CanCopy() { return false; }
        public bool CanDelete() { return !Deleted; }
        public bool CanRename() { return true; }
        public IDataset Copy(string copyName, IWorkspace copyWorkspace) { throw new COMException("Copy is not supported.", unchecked((int)0x80004001)); }
        public void Delete() { m_workspace.DeleteDataset(this); }

        public void Rename(string Name)
        {
            m_workspace.RenameDataset(this, Name);
            m_name = Name;
        }
    }

    public partial class EnumDatasetClass : StandInObject, IEnumDataset
    {
        private readonly List<IDataset> m_items;
        private int m_pos;
        public EnumDatasetClass(IEnumerable<IDataset> items) { m_items = items.ToList(); }
        public IDataset Next() { return m_pos < m_items.Count ? m_items[m_pos++] : null; }
        public void Reset() { m_pos = 0; }
    }

    public partial class EnumDatasetNameClass : StandInObject, IEnumDatasetName
    {
        private readonly List<IDatasetName> m_items;
        private int m_pos;
        public EnumDatasetNameClass(IEnumerable<IDatasetName> items) { m_items = items.ToList(); }
        public IDatasetName Next() { return m_pos < m_items.Count ? m_items[m_pos++] : null; }
        public void Reset() { m_pos = 0; }
    }

    public partial class EnumFeatureClassClass : StandInObject, IEnumFeatureClass
    {
        private readonly List<IFeatureClass> m_items;
        private int m_pos;
        public EnumFeatureClassClass(IEnumerable<IFeatureClass> items) { m_items = items.ToList(); }
        public IFeatureClass Next() { return m_pos < m_items.Count ? m_items[m_pos++] : null; }
        public void Reset() { m_pos = 0; }
    }

    /// <summary>Name of a dataset; Open() opens it from its workspace.</summary>
    public partial class DatasetNameClass : StandInObject, IName, IDatasetName
    {
        private esriDatasetType m_type;
        public string Name { get; set; }
        public esriDatasetType Type { get { return m_type; } }
        public string Category { get; set; }
        public IWorkspaceName WorkspaceName { get; set; }
        public virtual IEnumDatasetName SubsetNames { get { return new EnumDatasetNameClass(new IDatasetName[0]); } }
        public string NameString { get { return (WorkspaceName == null ? "" : WorkspaceName.PathName) + "|" + Name; } set { } }

        internal static DatasetNameClass For(esriDatasetType type)
        {
            DatasetNameClass n;
            switch (type)
            {
                case esriDatasetType.esriDTFeatureClass: n = new FeatureClassNameClass(); break;
                case esriDatasetType.esriDTFeatureDataset: n = new FeatureDatasetNameClass(); break;
                case esriDatasetType.esriDTRasterDataset: n = new RasterDatasetNameClass(); break;
                case esriDatasetType.esriDTTable: n = new TableNameClass(); break;
                default: n = new DatasetNameClass(); break;
            }
            n.m_type = type;
            return n;
        }

        internal WorkspaceClass OpenWorkspace() { return (WorkspaceClass)((IName)WorkspaceName).Open(); }
        public object Open() { return OpenWorkspace().OpenDataset(Name, m_type); }
    }

    public partial class TableNameClass : DatasetNameClass, ITableName { }

    public partial class FeatureClassNameClass : DatasetNameClass, IFeatureClassName
    {
        public IDatasetName FeatureDatasetName { get; set; }
        public esriFeatureType FeatureType { get; set; } = esriFeatureType.esriFTSimple;
        public esriGeometryType ShapeType { get; set; }
        public string ShapeFieldName { get; set; } = "Shape";
    }

    public partial class FeatureDatasetNameClass : DatasetNameClass, IFeatureDatasetName
    {
        public IEnumDatasetName FeatureClassNames
        {
            get
            {
                FeatureDatasetClass fd = (FeatureDatasetClass)Open();
                return new EnumDatasetNameClass(fd.Classes().Select(c => (IDatasetName)c.FullName));
            }
        }

        public override IEnumDatasetName SubsetNames { get { return FeatureClassNames; } }
    }

    public partial class RasterDatasetNameClass : DatasetNameClass { }

    [ComImport, Guid("5C2E8A71-3B9D-4F6E-A1C0-8D7B2E4F6A93"), CoClass(typeof(WorkspaceNameClass))]
    public partial interface WorkspaceName : IWorkspaceName { }

    /// <summary>Name of a workspace: path plus factory ProgID; Open() opens it through that factory.</summary>
    public partial class WorkspaceNameClass : StandInObject, WorkspaceName, IName, IDatasetName
    {
        public string PathName { get; set; }
        public string WorkspaceFactoryProgID { get; set; }
        public IPropertySet ConnectionProperties { get; set; }
        public string BrowseName { get; set; }
        public IWorkspaceFactory WorkspaceFactory { get { return (IWorkspaceFactory)ComRuntime.CreateFromProgId(WorkspaceFactoryProgID); } }
        public esriWorkspaceType Type { get { return WorkspaceFactory.WorkspaceType; } }
        public string Category { get { return WorkspaceFactory.get_WorkspaceDescription(false); } set { } }
        public string NameString { get { return PathName; } set { PathName = value; } }
        string IDatasetName.Name { get { return Path.GetFileName(PathName); } set { } }
        esriDatasetType IDatasetName.Type { get { return esriDatasetType.esriDTContainer; } }
        IWorkspaceName IDatasetName.WorkspaceName { get { return this; } set { } }
        IEnumDatasetName IDatasetName.SubsetNames { get { return ((IWorkspace)Open()).get_DatasetNames(esriDatasetType.esriDTAny); } }

        public object Open()
        {
            IWorkspaceFactory f = WorkspaceFactory;
            if (string.IsNullOrEmpty(PathName) && ConnectionProperties != null)
            {
                return f.Open(ConnectionProperties, 0);
            }
            return f.OpenFromFile(PathName, 0);
        }
    }

    public partial class FeatureDatasetClass : DatasetBase, IFeatureDataset, IGeoDataset, IFeatureClassContainer
    {
        private readonly ISpatialReference m_sr;

        internal FeatureDatasetClass(WorkspaceClass workspace, string name, ISpatialReference sr) : base(workspace, name) { m_sr = sr; }

        public override esriDatasetType Type { get { return esriDatasetType.esriDTFeatureDataset; } }
        public ISpatialReference SpatialReference { get { return m_sr; } }

        public IEnvelope Extent
        {
            get { EnvelopeClass e = new EnvelopeClass(); foreach (FeatureClassClass c in Classes()) e.Union(c.Extent); e.SpatialReference = m_sr; return e; }
        }

        internal IEnumerable<FeatureClassClass> Classes()
        {
            return m_workspace.LoadedDatasets().OfType<FeatureClassClass>().Where(c => c.m_featureDataset == this);
        }

        internal override IEnumerable<IDataset> SubsetList() { return Classes().Cast<IDataset>(); }

        public IFeatureClass CreateFeatureClass(string Name, IFields Fields, UID CLSID, UID EXTCLSID, esriFeatureType FeatureType, string ShapeFieldName, string ConfigKeyword)
        {
            FeatureClassClass fc = (FeatureClassClass)m_workspace.CreateFeatureClass(Name, Fields, CLSID, EXTCLSID, FeatureType, ShapeFieldName, ConfigKeyword);
            fc.m_featureDataset = this;
            return fc;
        }

        public int ClassCount { get { return Classes().Count(); } }
        public IFeatureClass get_Class(int Index) { return Classes().ElementAt(Index); }
        public IFeatureClass get_ClassByName(string Name) { return Classes().FirstOrDefault(c => string.Equals(c.Name, Name, StringComparison.OrdinalIgnoreCase)); }
        IEnumFeatureClass IFeatureClassContainer.Classes { get { return new EnumFeatureClassClass(Classes()); } }
    }

    /// <summary>A workspace (see the file comment for where its datasets live).</summary>
    public partial class WorkspaceClass : StandInObject, IWorkspace2, IFeatureWorkspace, IWorkspaceEdit, IDataset
    {
        private static readonly Dictionary<string, WorkspaceClass> s_registry = new Dictionary<string, WorkspaceClass>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, DatasetBase> m_datasets = new Dictionary<string, DatasetBase>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, DateTime> m_loadedAt = new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);
        private bool m_editing;
        private readonly string m_progId;

        public WorkspaceKind Kind { get; private set; }
        public string PathName { get; private set; }
        public IPropertySet ConnectionProperties { get; private set; }

        static WorkspaceClass()
        {
            AppDomain.CurrentDomain.ProcessExit += (s, e) => SaveAll();
        }

        private protected WorkspaceClass(WorkspaceKind kind, string path, string progId)
        {
            Kind = kind;
            PathName = path;
            m_progId = progId;
            PropertySetClass props = new PropertySetClass();
            props.SetProperty("DATABASE", path);
            ConnectionProperties = props;
        }

        /// <summary>The path as the file system of this machine spells it.</summary>
        public static string LocalPath(string path)
        {
            if (path == null) return null;
            if (Path.DirectorySeparatorChar == '/') path = path.Replace('\\', '/');
            return path;
        }

        private static string Key(WorkspaceKind kind, string path)
        {
            string p = LocalPath(path ?? "");
            try { p = Path.GetFullPath(p); } catch (Exception) { }
            return kind + "|" + p.TrimEnd('/', '\\');
        }

        /// <summary>The workspace of this kind at this path, opened once per process.</summary>
        public static WorkspaceClass Get(WorkspaceKind kind, string path, string progId)
        {
            lock (s_registry)
            {
                string key = Key(kind, path);
                WorkspaceClass ws;
                if (!s_registry.TryGetValue(key, out ws))
                {
                    ws = kind == WorkspaceKind.Raster ? new DataSourcesRaster.RasterWorkspaceClass(path, progId) : new WorkspaceClass(kind, path, progId);
                    s_registry[key] = ws;
                }
                return ws;
            }
        }

        /// <summary>Writes every changed shapefile (used at process exit).</summary>
        public static void SaveAll()
        {
            List<WorkspaceClass> all;
            lock (s_registry) all = s_registry.Values.ToList();
            foreach (WorkspaceClass w in all)
            {
                foreach (TableClass t in w.m_datasets.Values.OfType<TableClass>().ToList()) t.PersistAtExit();
            }
        }

        public esriWorkspaceType Type
        {
            get
            {
                return Kind == WorkspaceKind.Shapefile || Kind == WorkspaceKind.Raster ? esriWorkspaceType.esriFileSystemWorkspace : esriWorkspaceType.esriLocalDatabaseWorkspace;
            }
        }

        public IWorkspaceFactory WorkspaceFactory { get { return (IWorkspaceFactory)ComRuntime.CreateFromProgId(m_progId); } }
        public bool IsDirectory() { return Kind == WorkspaceKind.Shapefile || Kind == WorkspaceKind.Raster || Kind == WorkspaceKind.FileGDB; }
        public bool Exists() { return Kind == WorkspaceKind.InMemory || Kind == WorkspaceKind.Scratch || Directory.Exists(LocalPath(PathName)) || File.Exists(LocalPath(PathName)); }
        /// <summary>
        /// Always throws in this stub, for geodatabase workspaces too, whereas ArcObjects runs the
        /// SQL statement against a personal or file geodatabase.
        /// </summary>
        public void ExecuteSQL(string sqlStmt) { throw new COMException("SQL is not supported by this workspace.", unchecked((int)0x80004001)); }

        private bool IsFileBased { get { return Kind == WorkspaceKind.Shapefile || Kind == WorkspaceKind.Raster; } }

        // ----- dataset bookkeeping -----

        internal IEnumerable<DatasetBase> LoadedDatasets()
        {
            return m_datasets.Values.Where(d => !d.Deleted);
        }

        /// <summary>Names and types of the datasets at the top level of the workspace.</summary>
        private List<KeyValuePair<string, esriDatasetType>> Listing()
        {
            List<KeyValuePair<string, esriDatasetType>> list = new List<KeyValuePair<string, esriDatasetType>>();
            if (IsFileBased)
            {
                string dir = LocalPath(PathName);
                if (Directory.Exists(dir))
                {
                    if (Kind == WorkspaceKind.Shapefile)
                    {
                        foreach (string f in Directory.GetFiles(dir).OrderBy(x => x, StringComparer.OrdinalIgnoreCase))
                        {
                            string ext = Path.GetExtension(f).ToLowerInvariant();
                            string name = Path.GetFileNameWithoutExtension(f);
                            if (ext == ".shp") list.Add(new KeyValuePair<string, esriDatasetType>(name, esriDatasetType.esriDTFeatureClass));
                            else if (ext == ".dbf" && !File.Exists(Path.ChangeExtension(f, ".shp")) && !File.Exists(Path.ChangeExtension(f, ".SHP"))) list.Add(new KeyValuePair<string, esriDatasetType>(name, esriDatasetType.esriDTTable));
                        }
                    }
                    else
                    {
                        // A raster is the text grid at its own path ("KD_000001", "hot.tif"), or <name>.asc.
                        foreach (string f in Directory.GetFiles(dir).Where(x => new[] { "", ".asc", ".tif", ".img", ".jpg", ".bmp" }.Contains(Path.GetExtension(x).ToLowerInvariant())).OrderBy(x => x, StringComparer.OrdinalIgnoreCase))
                        {
                            list.Add(new KeyValuePair<string, esriDatasetType>(Path.GetExtension(f).ToLowerInvariant() == ".asc" ? Path.GetFileNameWithoutExtension(f) : Path.GetFileName(f), esriDatasetType.esriDTRasterDataset));
                        }
                    }
                }
                foreach (DatasetBase d in LoadedDatasets())
                {
                    if (!list.Any(p => string.Equals(p.Key, d.Name, StringComparison.OrdinalIgnoreCase))) list.Add(new KeyValuePair<string, esriDatasetType>(d.Name, d.Type));
                }
            }
            else
            {
                foreach (DatasetBase d in LoadedDatasets())
                {
                    FeatureClassClass fc = d as FeatureClassClass;
                    if (fc != null && fc.m_featureDataset != null) continue;
                    list.Add(new KeyValuePair<string, esriDatasetType>(d.Name, d.Type));
                }
            }
            return list;
        }

        private static bool Matches(esriDatasetType wanted, esriDatasetType actual)
        {
            return wanted == esriDatasetType.esriDTAny || wanted == actual
                || (wanted == esriDatasetType.esriDTGeo && (actual == esriDatasetType.esriDTFeatureClass || actual == esriDatasetType.esriDTFeatureDataset || actual == esriDatasetType.esriDTRasterDataset));
        }

        public IEnumDatasetName get_DatasetNames(esriDatasetType DatasetType)
        {
            IWorkspaceName wsName = (IWorkspaceName)((IDataset)this).FullName;
            List<IDatasetName> names = new List<IDatasetName>();
            foreach (KeyValuePair<string, esriDatasetType> p in Listing())
            {
                if (!Matches(DatasetType, p.Value)) continue;
                DatasetNameClass n = DatasetNameClass.For(p.Value);
                n.Name = p.Key;
                n.WorkspaceName = wsName;
                names.Add(n);
            }
            return new EnumDatasetNameClass(names);
        }

        public IEnumDataset get_Datasets(esriDatasetType DatasetType)
        {
            return new EnumDatasetClass(Listing().Where(p => Matches(DatasetType, p.Value)).Select(p => (IDataset)OpenDataset(p.Key, p.Value)));
        }

        public bool get_NameExists(esriDatasetType Type, string Name)
        {
            if (Listing().Any(p => Matches(Type, p.Value) && string.Equals(p.Key, Name, StringComparison.OrdinalIgnoreCase))) return true;
            return LoadedDatasets().Any(d => Matches(Type, d.Type) && string.Equals(d.Name, Name, StringComparison.OrdinalIgnoreCase));
        }

        private string FilePath(string name, string ext)
        {
            return Path.Combine(LocalPath(PathName), name + ext);
        }

        /// <summary>Opens a dataset by name (from the files of a folder workspace, else from memory).</summary>
        public object OpenDataset(string name, esriDatasetType type)
        {
            if (IsFileBased && name != null)
            {
                string ext = Path.GetExtension(name).ToLowerInvariant();
                if (ext == ".shp" || ext == ".dbf" || ext == ".asc") name = Path.GetFileNameWithoutExtension(name);
            }
            DatasetBase d;
            if (m_datasets.TryGetValue(name ?? "", out d) && !d.Deleted)
            {
                if (IsFileBased && d is TableClass && !((TableClass)d).Dirty)
                {
                    string file = FileOf(d);
                    DateTime loaded;
                    if (file != null && File.Exists(file) && m_loadedAt.TryGetValue(d.Name, out loaded) && File.GetLastWriteTimeUtc(file) > loaded)
                    {
                        m_datasets.Remove(d.Name);
                        return OpenDataset(name, type);
                    }
                }
                return d;
            }
            if (Kind == WorkspaceKind.Shapefile)
            {
                string shp = FilePath(name, ".shp"), dbf = FilePath(name, ".dbf");
                if (File.Exists(shp) && type != esriDatasetType.esriDTTable)
                {
                    d = ShapefileStore.ReadFeatureClass(this, name, shp);
                }
                else if (File.Exists(dbf))
                {
                    d = ShapefileStore.ReadTable(this, name, dbf);
                }
            }
            else if (Kind == WorkspaceKind.Raster)
            {
                string asc = File.Exists(FilePath(name, "")) ? FilePath(name, "") : FilePath(name, ".asc");
                if (File.Exists(asc)) d = DataSourcesRaster.RasterDatasetClass.Read(this, name, asc);
            }
            if (d == null)
            {
                throw new COMException("The dataset " + name + " was not found in " + PathName + ".", unchecked((int)0x80040351));
            }
            Register(d);
            return d;
        }

        internal string FileOf(DatasetBase d)
        {
            if (Kind == WorkspaceKind.Shapefile) return d is FeatureClassClass ? FilePath(d.Name, ".shp") : FilePath(d.Name, ".dbf");
            if (Kind == WorkspaceKind.Raster) return FilePath(d.Name, "");
            return null;
        }

        internal void Register(DatasetBase d)
        {
            m_datasets[d.Name] = d;
            m_loadedAt[d.Name] = DateTime.UtcNow;
        }

        /// <summary>Writes a dataset to its files (folder workspaces only).</summary>
        internal void PersistDataset(DatasetBase d)
        {
            if (Kind == WorkspaceKind.Shapefile && d is TableClass)
            {
                ShapefileStore.Write((TableClass)d, FileOf(d));
                m_loadedAt[d.Name] = DateTime.UtcNow.AddSeconds(1);
            }
            else if (Kind == WorkspaceKind.Raster && d is DataSourcesRaster.RasterDatasetClass)
            {
                ((DataSourcesRaster.RasterDatasetClass)d).Save(FileOf(d));
                m_loadedAt[d.Name] = DateTime.UtcNow.AddSeconds(1);
            }
        }

        internal void DeleteDataset(DatasetBase d)
        {
            if (d is FeatureDatasetClass)
            {
                foreach (FeatureClassClass c in ((FeatureDatasetClass)d).Classes().ToList()) DeleteDataset(c);
            }
            d.Deleted = true;
            m_datasets.Remove(d.Name);
            if (IsFileBased)
            {
                string dir = LocalPath(PathName);
                if (Directory.Exists(dir))
                {
                    foreach (string f in Directory.GetFiles(dir))
                    {
                        string fn = Path.GetFileName(f);
                        if ((fn.StartsWith(d.Name + ".", StringComparison.OrdinalIgnoreCase) || (Kind == WorkspaceKind.Raster && string.Equals(fn, d.Name, StringComparison.OrdinalIgnoreCase))) && (Kind == WorkspaceKind.Raster || ShapefileStore.IsPartOfShapefile(fn, d.Name)))
                        {
                            File.Delete(f);
                        }
                    }
                }
            }
        }

        internal void RenameDataset(DatasetBase d, string newName)
        {
            if (IsFileBased)
            {
                string dir = LocalPath(PathName);
                foreach (string f in Directory.GetFiles(dir))
                {
                    string fn = Path.GetFileName(f);
                    if (fn.StartsWith(d.Name + ".", StringComparison.OrdinalIgnoreCase) || string.Equals(fn, d.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        File.Move(f, Path.Combine(dir, newName + fn.Substring(d.Name.Length)));
                    }
                }
            }
            m_datasets.Remove(d.Name);
            m_datasets[newName] = d;
        }

        // ----- IFeatureWorkspace -----

        public ITable OpenTable(string Name)
        {
            object d = OpenDataset(Name, esriDatasetType.esriDTTable);
            ITable t = d as ITable;
            if (t == null) throw new COMException(Name + " is not a table.", unchecked((int)0x80040351));
            return t;
        }

        public IFeatureClass OpenFeatureClass(string Name)
        {
            IFeatureClass fc = OpenDataset(Name, esriDatasetType.esriDTFeatureClass) as IFeatureClass;
            if (fc == null) throw new COMException(Name + " is not a feature class.", unchecked((int)0x80040351));
            return fc;
        }

        public IFeatureDataset OpenFeatureDataset(string Name)
        {
            IFeatureDataset fd = OpenDataset(Name, esriDatasetType.esriDTFeatureDataset) as IFeatureDataset;
            if (fd == null) throw new COMException(Name + " is not a feature dataset.", unchecked((int)0x80040351));
            return fd;
        }

        private void CheckNewName(string name)
        {
            if (string.IsNullOrEmpty(name)) throw new COMException("The name is empty.", unchecked((int)0x80040352));
            if (get_NameExists(esriDatasetType.esriDTAny, name) || LoadedDatasets().Any(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase)))
            {
                throw new COMException("The table already exists.", unchecked((int)0x80040353));
            }
        }

        public ITable CreateTable(string Name, IFields Fields, UID CLSID, UID EXTCLSID, string ConfigKeyword)
        {
            Name = DatasetName(Name);
            CheckNewName(Name);
            IFields fields = Kind == WorkspaceKind.Shapefile ? ShapefileStore.ShapefileFields(Fields, false) : Fields;
            TableClass t = new TableClass(this, Name, fields, FirstOid);
            Register(t);
            t.Touch(true);
            return t;
        }

        public IFeatureClass CreateFeatureClass(string Name, IFields Fields, UID CLSID, UID EXTCLSID, esriFeatureType FeatureType, string ShapeFieldName, string ConfigKeyword)
        {
            Name = DatasetName(Name);
            CheckNewName(Name);
            IFields fields = Kind == WorkspaceKind.Shapefile ? ShapefileStore.ShapefileFields(Fields, true) : Fields;
            FeatureClassClass fc = new FeatureClassClass(this, Name, fields, ShapeFieldName, FeatureType, FirstOid);
            Register(fc);
            fc.Touch(true);
            return fc;
        }

        public IFeatureDataset CreateFeatureDataset(string Name, ISpatialReference SpatialReference)
        {
            if (IsFileBased) throw new COMException("Feature datasets are not supported by this workspace.", unchecked((int)0x80004001));
            CheckNewName(Name);
            FeatureDatasetClass fd = new FeatureDatasetClass(this, Name, SpatialReference);
            Register(fd);
            return fd;
        }

        /// <summary>Shapefile FIDs start at 0, geodatabase ObjectIDs at 1.</summary>
        internal int FirstOid { get { return Kind == WorkspaceKind.Shapefile ? 0 : 1; } }

        // ----- IWorkspaceEdit -----

        public void StartEditing(bool withUndoRedo) { m_editing = true; }

        /// <summary>
        /// With saveEdits false only the editing flag is cleared. Nothing is written, and nothing
        /// here undoes changes already made to the loaded tables, whereas ArcObjects discards the
        /// edits of the session.
        /// </summary>
        public void StopEditing(bool saveEdits)
        {
            m_editing = false;
            if (saveEdits)
            {
                foreach (TableClass t in LoadedDatasets().OfType<TableClass>().ToList()) t.Persist();
            }
        }

        /// <summary>
        /// The three edit-operation methods do nothing in this stub, so AbortEditOperation leaves
        /// the operation's edits in place, unlike ArcObjects, where it rolls them back.
        /// StartEditing likewise only sets the flag and ignores withUndoRedo, so no undo or redo is
        /// kept.
        /// </summary>
        public void StartEditOperation() { }
        public void StopEditOperation() { }
        public void AbortEditOperation() { }
        public bool IsBeingEdited() { return m_editing; }

        // ----- IDataset (a workspace is also a dataset) -----

        string IDataset.Name { get { return Path.GetFileName((PathName ?? "").TrimEnd('\\', '/')); } }
        string IDataset.BrowseName { get { return ((IDataset)this).Name; } set { } }
        string IDataset.Category { get { return WorkspaceFactory.get_WorkspaceDescription(false); } }
        esriDatasetType IDataset.Type { get { return esriDatasetType.esriDTContainer; } }
        IWorkspace IDataset.Workspace { get { return this; } }
        IPropertySet IDataset.PropertySet { get { return ConnectionProperties; } }
        IEnumDataset IDataset.Subsets { get { return get_Datasets(esriDatasetType.esriDTAny); } }
        bool IDataset.CanCopy() { return false; }
        bool IDataset.CanDelete() { return false; }
        bool IDataset.CanRename() { return false; }
        IDataset IDataset.Copy(string copyName, IWorkspace copyWorkspace) { throw new COMException("Copy is not supported.", unchecked((int)0x80004001)); }
        void IDataset.Delete() { throw new COMException("Delete is not supported.", unchecked((int)0x80004001)); }
        void IDataset.Rename(string Name) { throw new COMException("Rename is not supported.", unchecked((int)0x80004001)); }

        IName IDataset.FullName
        {
            get { return new WorkspaceNameClass { PathName = PathName, WorkspaceFactoryProgID = m_progId, BrowseName = PathName }; }
        }
    }

    public partial class FileNamesClass : StandInObject, IFileNames
    {
        private readonly List<string> m_names = new List<string>();
        private int m_pos;
        public void Add(string Name) { m_names.Add(Name); }
        public string Next() { return m_pos < m_names.Count ? m_names[m_pos++] : null; }
        public void Reset() { m_pos = 0; }
        public bool IsDirectory() { string n = m_pos > 0 ? m_names[m_pos - 1] : null; return n != null && Directory.Exists(WorkspaceClass.LocalPath(n)); }
    }

    /// <summary>Common part of the workspace factories.</summary>
    public abstract partial class WorkspaceFactoryBase : StandInObject, IWorkspaceFactory2
    {
        internal abstract WorkspaceKind Kind { get; }
        internal abstract string ProgId { get; }
        public abstract string get_WorkspaceDescription(bool plural);

        public virtual esriWorkspaceType WorkspaceType { get { return Kind == WorkspaceKind.Shapefile || Kind == WorkspaceKind.Raster ? esriWorkspaceType.esriFileSystemWorkspace : esriWorkspaceType.esriLocalDatabaseWorkspace; } }

        public UID GetClassID()
        {
            UIDClass u = new UIDClass();
            u.Value = ProgId;
            return u;
        }

        /// <summary>Whether a workspace of this kind can be opened at the path.</summary>
        public virtual bool IsWorkspace(string fileName)
        {
            string p = WorkspaceClass.LocalPath(fileName);
            return Directory.Exists(p);
        }

        public virtual IWorkspace OpenFromFile(string fileName, int hWnd)
        {
            if (!IsWorkspace(fileName))
            {
                throw new COMException("The workspace " + fileName + " cannot be opened.", unchecked((int)0x80040228));
            }
            return WorkspaceClass.Get(Kind, fileName, ProgId);
        }

        public IWorkspace Open(IPropertySet ConnectionProperties, int hWnd)
        {
            object path;
            try { path = ConnectionProperties.GetProperty("DATABASE"); }
            catch (COMException) { throw new COMException("The connection properties name no DATABASE.", unchecked((int)0x80040228)); }
            return OpenFromFile(Convert.ToString(path), hWnd);
        }

        public IWorkspace OpenFromString(string connectStr, int hWnd)
        {
            string path = connectStr;
            foreach (string part in connectStr.Split(';'))
            {
                string[] kv = part.Split(new[] { '=' }, 2);
                if (kv.Length == 2 && kv[0].Trim().Equals("DATABASE", StringComparison.OrdinalIgnoreCase)) path = kv[1].Trim();
            }
            return OpenFromFile(path, hWnd);
        }

        public virtual IWorkspaceName Create(string parentDirectory, string Name, IPropertySet ConnectionProperties, int hWnd)
        {
            string path = Path.Combine(WorkspaceClass.LocalPath(parentDirectory), Name);
            Directory.CreateDirectory(path);
            return new WorkspaceNameClass { PathName = path, WorkspaceFactoryProgID = ProgId, BrowseName = Name };
        }

        public bool ContainsWorkspace(string parentDirectory, IFileNames fileNames)
        {
            fileNames.Reset();
            for (string f = fileNames.Next(); f != null; f = fileNames.Next())
            {
                if (IsWorkspace(Path.Combine(WorkspaceClass.LocalPath(parentDirectory), f))) return true;
            }
            return false;
        }

        public IWorkspaceName GetWorkspaceName(string parentDirectory, IFileNames fileNames)
        {
            fileNames.Reset();
            for (string f = fileNames.Next(); f != null; f = fileNames.Next())
            {
                string p = Path.Combine(parentDirectory, f);
                if (IsWorkspace(p)) return new WorkspaceNameClass { PathName = p, WorkspaceFactoryProgID = ProgId, BrowseName = f };
            }
            return null;
        }

        public IPropertySet ReadConnectionPropertiesFromFile(string fileName)
        {
            throw new COMException("No connection file can be read here.", unchecked((int)0x80040228));
        }
    }
}
