// Stand-in for ArcObjects esriDataSourcesGDB (ESRI.ArcGIS.DataSourcesGDB): the file, personal (Access),
// in-memory, scratch and SDE workspace factories. Geodatabase contents are kept in memory for the
// process (see Workspace.cs); there is no SDE server here, so opening an SDE workspace fails.
using System;
using System.IO;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.DataSourcesGDB
{
    [ComImport, Guid("0E6A2F3B-9C41-4D7E-8B25-6F1A3C9D2E84"), CoClass(typeof(FileGDBWorkspaceFactoryClass))]
    public partial interface FileGDBWorkspaceFactory : IWorkspaceFactory2 { }

    [ProgId("esriDataSourcesGDB.FileGDBWorkspaceFactory.1")]
    public partial class FileGDBWorkspaceFactoryClass : WorkspaceFactoryBase, FileGDBWorkspaceFactory
    {
        internal override WorkspaceKind Kind { get { return WorkspaceKind.FileGDB; } }
        internal override string ProgId { get { return "esriDataSourcesGDB.FileGDBWorkspaceFactory.1"; } }
        public override string get_WorkspaceDescription(bool plural) { return plural ? "File Geodatabases" : "File Geodatabase"; }

        public override bool IsWorkspace(string fileName)
        {
            string p = WorkspaceClass.LocalPath(fileName);
            return Directory.Exists(p) && p.TrimEnd('/', '\\').EndsWith(".gdb", StringComparison.OrdinalIgnoreCase);
        }
    }

    [ComImport, Guid("4B8E1D6C-2F3A-4C95-A7E0-9D2B5C8F1A36"), CoClass(typeof(AccessWorkspaceFactoryClass))]
    public partial interface AccessWorkspaceFactory : IWorkspaceFactory2 { }

    [ProgId("esriDataSourcesGDB.AccessWorkspaceFactory.1")]
    public partial class AccessWorkspaceFactoryClass : WorkspaceFactoryBase, AccessWorkspaceFactory
    {
        internal override WorkspaceKind Kind { get { return WorkspaceKind.AccessGDB; } }
        internal override string ProgId { get { return "esriDataSourcesGDB.AccessWorkspaceFactory.1"; } }
        public override string get_WorkspaceDescription(bool plural) { return plural ? "Personal Geodatabases" : "Personal Geodatabase"; }
        public override bool IsWorkspace(string fileName) { return File.Exists(WorkspaceClass.LocalPath(fileName)); }

        /// <summary>Creates the .mdb file (an empty marker; contents stay in memory).</summary>
        public override IWorkspaceName Create(string parentDirectory, string Name, IPropertySet ConnectionProperties, int hWnd)
        {
            if (!Name.EndsWith(".mdb", StringComparison.OrdinalIgnoreCase)) Name += ".mdb";
            string path = Path.Combine(WorkspaceClass.LocalPath(parentDirectory), Name);
            // Writes a zero-byte file here and returns its name. ArcObjects instead creates a real
            // Access database holding the geodatabase system tables.
            File.WriteAllBytes(path, new byte[0]);
            return new WorkspaceNameClass { PathName = path, WorkspaceFactoryProgID = ProgId, BrowseName = Name };
        }
    }

    [ProgId("esriDataSourcesGDB.InMemoryWorkspaceFactory.1")]
    public partial class InMemoryWorkspaceFactoryClass : WorkspaceFactoryBase
    {
        internal override WorkspaceKind Kind { get { return WorkspaceKind.InMemory; } }
        internal override string ProgId { get { return "esriDataSourcesGDB.InMemoryWorkspaceFactory.1"; } }
        public override string get_WorkspaceDescription(bool plural) { return plural ? "In Memory Workspaces" : "In Memory Workspace"; }
        public override bool IsWorkspace(string fileName) { return true; }

        public override IWorkspaceName Create(string parentDirectory, string Name, IPropertySet ConnectionProperties, int hWnd)
        {
            return new WorkspaceNameClass { PathName = "in_memory\\" + Name, WorkspaceFactoryProgID = ProgId, BrowseName = Name };
        }
    }

    public partial interface IScratchWorkspaceFactory
    {
        IWorkspace DefaultScratchWorkspace { get; }
        IWorkspace CreateNewScratchWorkspace();
    }

    public partial interface IScratchWorkspaceFactory2 : IScratchWorkspaceFactory
    {
        IWorkspace CurrentScratchWorkspace { get; set; }
    }

    /// <summary>Scratch workspaces: in-memory geodatabases.</summary>
    [ProgId("esriDataSourcesGDB.ScratchWorkspaceFactory.1")]
    public partial class ScratchWorkspaceFactoryClass : WorkspaceFactoryBase, IScratchWorkspaceFactory2
    {
        private static int s_count;
        private static IWorkspace s_current;
        internal override WorkspaceKind Kind { get { return WorkspaceKind.Scratch; } }
        internal override string ProgId { get { return "esriDataSourcesGDB.ScratchWorkspaceFactory.1"; } }
        public override string get_WorkspaceDescription(bool plural) { return plural ? "Scratch Workspaces" : "Scratch Workspace"; }
        public override bool IsWorkspace(string fileName) { return true; }
        /// <summary>
        /// Scratch workspaces here are in-memory workspaces keyed by a fixed or counted name.
        /// ArcObjects instead creates a personal geodatabase in the temporary folder.
        /// </summary>
        public IWorkspace DefaultScratchWorkspace { get { return WorkspaceClass.Get(WorkspaceKind.Scratch, "scratch\\default", ProgId); } }
        public IWorkspace CreateNewScratchWorkspace() { return WorkspaceClass.Get(WorkspaceKind.Scratch, "scratch\\" + (++s_count), ProgId); }
        public IWorkspace CurrentScratchWorkspace { get { return s_current ?? DefaultScratchWorkspace; } set { s_current = value; } }
    }

    /// <summary>SDE: there is no database server here, so every open fails.</summary>
    [ProgId("esriDataSourcesGDB.SdeWorkspaceFactory.1")]
    public partial class SdeWorkspaceFactoryClass : WorkspaceFactoryBase
    {
        internal override WorkspaceKind Kind { get { return WorkspaceKind.InMemory; } }
        internal override string ProgId { get { return "esriDataSourcesGDB.SdeWorkspaceFactory.1"; } }
        public override esriWorkspaceType WorkspaceType { get { return esriWorkspaceType.esriRemoteDatabaseWorkspace; } }
        public override string get_WorkspaceDescription(bool plural) { return plural ? "Spatial Database Connections" : "Spatial Database Connection"; }
        public override bool IsWorkspace(string fileName) { return false; }

        public override IWorkspace OpenFromFile(string fileName, int hWnd)
        {
            // Always throws here, whatever the file. ArcObjects instead reads the connection
            // properties from the .sde file and connects to the server.
            throw new COMException("Failed to connect to the database server.", unchecked((int)0x80040247));
        }
    }
}
