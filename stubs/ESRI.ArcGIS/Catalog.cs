// Stand-in for ArcObjects esriCatalog (ESRI.ArcGIS.Catalog): catalog objects (GxObject) for folders,
// files and datasets by path, the catalog root with its "Database Connections" and "Database Servers"
// folders (empty: there are no database servers here), and the object filters used by GxDialog
// (each knows which files it shows).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.Catalog
{
    public enum esriDoubleClickResult
    {
        esriDCRDefault = 0,
        esriDCRChooseAndDismiss = 1,
        esriDCRShowChildren = 2
    }

    public partial interface IGxObject
    {
        string Name { get; }
        string FullName { get; }
        string BaseName { get; }
        string Category { get; }
        IName InternalObjectName { get; set; }
        IGxObject Parent { get; }
        bool IsValid { get; }
        void Refresh();
    }

    public partial interface IEnumGxObject
    {
        IGxObject Next();
        void Reset();
    }

    public partial interface IGxObjectContainer
    {
        IEnumGxObject Children { get; }
        bool HasChildren { get; }
        bool AreChildrenViewable { get; }
        IGxObject AddChild(IGxObject child);
        void DeleteChild(IGxObject child);
    }

    public partial interface IGxGDSConnection
    {
        bool IsConnected { get; }
        void Connect();
        void Disconnect();
    }

    public partial interface IGxDataset
    {
        IDataset Dataset { get; }
        IDatasetName DatasetName { get; }
        esriDatasetType Type { get; }
    }

    public partial interface IGxFile
    {
        string Path { get; set; }
    }

    public partial interface IGxCatalog
    {
        IGxObject GetObjectFromFullName(string Name, out int numFound);
    }

    public partial class EnumGxObjectClass : StandInObject, IEnumGxObject
    {
        private readonly List<IGxObject> m_items;
        private int m_pos;
        public EnumGxObjectClass(IEnumerable<IGxObject> items) { m_items = items.ToList(); }
        public IGxObject Next() { return m_pos < m_items.Count ? m_items[m_pos++] : null; }
        public void Reset() { m_pos = 0; }
    }

    /// <summary>A catalog object: a named container, folder, file or dataset.</summary>
    public partial class GxObjectClass : StandInObject, IGxObject, IGxObjectContainer, IGxFile, IGxDataset
    {
        private readonly List<IGxObject> m_children = new List<IGxObject>();
        public string Name { get; set; }
        public string FullName { get; set; }
        public string BaseName { get { return System.IO.Path.GetFileNameWithoutExtension(Name ?? ""); } }
        public string Category { get; set; }
        public IName InternalObjectName { get; set; }
        public IGxObject Parent { get; set; }
        /// <summary>
        /// IsValid is always true in this stub, even when the path is gone. The ArcObjects property
        /// reports whether the object is still valid.
        /// </summary>
        public bool IsValid { get { return true; } }
        /// <summary>
        /// Refresh does nothing in this stub. The ArcObjects method rereads the object from its
        /// source.
        /// </summary>
        public void Refresh() { }
        public string Path { get { return FullName; } set { FullName = value; } }
        public IEnumGxObject Children { get { return new EnumGxObjectClass(m_children); } }
        public bool HasChildren { get { return m_children.Count > 0; } }
        public bool AreChildrenViewable { get { return true; } }
        public IGxObject AddChild(IGxObject child) { m_children.Add(child); return child; }
        public void DeleteChild(IGxObject child) { m_children.Remove(child); }
        public IDataset Dataset { get { return InternalObjectName == null ? null : InternalObjectName.Open() as IDataset; } }
        public IDatasetName DatasetName { get { return InternalObjectName as IDatasetName; } }
        public esriDatasetType Type { get { IDatasetName n = DatasetName; return n == null ? esriDatasetType.esriDTAny : n.Type; } }

        /// <summary>The catalog object for a path: category from the extension or folder kind.</summary>
        public static GxObjectClass ForPath(string path)
        {
            string local = WorkspaceClass.LocalPath(path ?? "").TrimEnd('/', '\\');
            string ext = System.IO.Path.GetExtension(local).ToLowerInvariant();
            string category;
            IName name = null;
            string parent = System.IO.Path.GetDirectoryName(local);
            string baseName = System.IO.Path.GetFileNameWithoutExtension(local);
            if (Directory.Exists(local) && ext == ".gdb") { category = "File Geodatabase"; name = new WorkspaceNameClass { PathName = path, WorkspaceFactoryProgID = "esriDataSourcesGDB.FileGDBWorkspaceFactory.1" }; }
            else if (Directory.Exists(local)) { category = "Folder"; name = new WorkspaceNameClass { PathName = path, WorkspaceFactoryProgID = "esriDataSourcesFile.ShapefileWorkspaceFactory.1" }; }
            else if (ext == ".mdb") { category = "Personal Geodatabase"; name = new WorkspaceNameClass { PathName = path, WorkspaceFactoryProgID = "esriDataSourcesGDB.AccessWorkspaceFactory.1" }; }
            else if (ext == ".shp") { category = "Shapefile"; name = DatasetNameIn(parent, baseName, esriDatasetType.esriDTFeatureClass, "esriDataSourcesFile.ShapefileWorkspaceFactory.1"); }
            else if (ext == ".dbf") { category = "dBASE Table"; name = DatasetNameIn(parent, baseName, esriDatasetType.esriDTTable, "esriDataSourcesFile.ShapefileWorkspaceFactory.1"); }
            else if (ext == ".asc") { category = "Raster Dataset"; name = DatasetNameIn(parent, baseName, esriDatasetType.esriDTRasterDataset, "esriDataSourcesRaster.RasterWorkspaceFactory.1"); }
            else if (ext == ".xls" || ext == ".xlsx") { category = "Microsoft Excel Workbook"; }
            else { category = "File"; }
            return new GxObjectClass { Name = System.IO.Path.GetFileName(local), FullName = path, Category = category, InternalObjectName = name };
        }

        private static IName DatasetNameIn(string folder, string name, esriDatasetType type, string progId)
        {
            DatasetNameClass n = DatasetNameClass.For(type);
            n.Name = name;
            n.WorkspaceName = new WorkspaceNameClass { PathName = folder, WorkspaceFactoryProgID = progId };
            return n;
        }
    }

    public partial class GxGDSConnectionClass : GxObjectClass, IGxGDSConnection
    {
        public bool IsConnected { get; private set; }
        /// <summary>
        /// Connect always throws in this stub, so IsConnected never becomes true. The ArcObjects
        /// class opens a connection to the database server.
        /// </summary>
        public void Connect() { throw new COMException("Failed to connect to the database server.", unchecked((int)0x80040247)); }
        public void Disconnect() { IsConnected = false; }
    }

    [ComImport, Guid("5E9A3C1D-8B2F-4D76-A1E4-6C3B9F2D7A85"), CoClass(typeof(GxCatalogClass))]
    public partial interface GxCatalog : IGxCatalog { }

    /// <summary>The catalog root: "Database Connections" and "Database Servers" (both empty here).</summary>
    public partial class GxCatalogClass : GxObjectClass, GxCatalog
    {
        public GxCatalogClass()
        {
            Name = "Catalog";
            FullName = "Catalog";
            Category = "Catalog";
            AddChild(new GxObjectClass { Name = "Database Connections", FullName = "Database Connections", Category = "Database Connections", Parent = this });
            AddChild(new GxObjectClass { Name = "Database Servers", FullName = "Database Servers", Category = "Database Servers", Parent = this });
        }

        public IGxObject GetObjectFromFullName(string Name, out int numFound)
        {
            string local = WorkspaceClass.LocalPath(Name);
            bool exists = File.Exists(local) || Directory.Exists(local);
            numFound = exists ? 1 : 0;
            return exists ? ForPath(Name) : null;
        }
    }

    // ----- object filters -----

    public partial interface IGxObjectFilter
    {
        string Name { get; }
        string Description { get; }
        bool CanDisplayObject(IGxObject @object);
        bool CanChooseObject(IGxObject @object, ref esriDoubleClickResult result);
        bool CanSaveObject(IGxObject Location, string newObjectName, ref bool objectAlreadyExists);
    }

    public partial interface IGxObjectFilterCollection
    {
        void AddFilter(IGxObjectFilter filter, bool defaultFilter);
        void RemoveAllFilters();
    }

    /// <summary>A filter by file extensions (what a standard file dialog can show).</summary>
    public abstract partial class GxFilterBase : StandInObject, IGxObjectFilter
    {
        public abstract string Name { get; }
        public string Description { get { return Name; } }
        /// <summary>Extensions shown, with the dot ("" stands for folders such as .gdb).</summary>
        public abstract string[] Extensions { get; }
        /// <summary>The file dialog filter line, e.g. "Shapefiles (*.shp)|*.shp".</summary>
        public string FileDialogFilter { get { string pats = string.Join(";", Extensions.Select(e => "*" + e)); return Name + " (" + pats + ")|" + pats; } }
        /// <summary>
        /// In this stub an object is shown only when its FullName ends with one of the extensions,
        /// so plain folders are not shown. The ArcObjects filters also display containers such as
        /// folders, so the user can browse into them.
        /// </summary>
        public bool CanDisplayObject(IGxObject @object) { return Extensions.Any(e => (@object.FullName ?? "").EndsWith(e, StringComparison.OrdinalIgnoreCase)); }
        public bool CanChooseObject(IGxObject @object, ref esriDoubleClickResult result) { return CanDisplayObject(@object); }

        public bool CanSaveObject(IGxObject Location, string newObjectName, ref bool objectAlreadyExists)
        {
            string dir = WorkspaceClass.LocalPath(Location.FullName);
            objectAlreadyExists = Extensions.Any(e => File.Exists(System.IO.Path.Combine(dir, newObjectName + e)));
            return true;
        }
    }

    public partial class GxFilterShapefilesClass : GxFilterBase { public override string Name { get { return "Shapefiles"; } } public override string[] Extensions { get { return new[] { ".shp" }; } } }
    public partial class GxFilterFeatureClassesClass : GxFilterBase { public override string Name { get { return "Feature classes"; } } public override string[] Extensions { get { return new[] { ".shp" }; } } }
    public partial class GxFilterTablesClass : GxFilterBase { public override string Name { get { return "Tables"; } } public override string[] Extensions { get { return new[] { ".dbf" }; } } }
    public partial class GxFilterRasterDatasetsClass : GxFilterBase { public override string Name { get { return "Raster datasets"; } } public override string[] Extensions { get { return new[] { ".asc" }; } } }
    public partial class GxFilterPersonalGeodatabasesClass : GxFilterBase { public override string Name { get { return "Personal geodatabases"; } } public override string[] Extensions { get { return new[] { ".mdb" }; } } }
    public partial class GxFilterFileGeodatabasesClass : GxFilterBase { public override string Name { get { return "File geodatabases"; } } public override string[] Extensions { get { return new[] { ".gdb" }; } } }
    public partial class GxFilterDatasetsAndLayersClass : GxFilterBase { public override string Name { get { return "Datasets and layers"; } } public override string[] Extensions { get { return new[] { ".shp", ".dbf", ".asc", ".lyr" }; } } }
    public partial class GxFilterSpatialDatabaseConnectionsClass : GxFilterBase { public override string Name { get { return "Spatial database connections"; } } public override string[] Extensions { get { return new[] { ".sde" }; } } }
    public partial class GxFilterExcelTablesClass : GxFilterBase { public override string Name { get { return "Excel workbooks"; } } public override string[] Extensions { get { return new[] { ".xls", ".xlsx" }; } } }
}
