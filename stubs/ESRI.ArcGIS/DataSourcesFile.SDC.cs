// Stand-in for an SDC (compressed street) network dataset as ArcMap opens it from its .rs file, for the
// network layer the routing jobs look for. Its plainest form: the .rs file itself (this class does not
// read its content) and, optionally, a .prj beside it giving the network's coordinate system (else WGS
// 1984); the stand-in router (SMRouterFactoryClass, DataSourcesFile.cs) opens the same file and reads its
// streets, one a line (README). Always built.
using System.IO;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.DataSourcesFile
{
    /// <summary>The network dataset of an .rs file; its workspace is the file's folder, its name the file's name.</summary>
    public partial class SDCNetworkDatasetClass : DatasetBase, INetworkDataset
    {
        private SDCNetworkDatasetClass(WorkspaceClass workspace, string name) : base(workspace, name) { }

        /// <summary>Opens the network of an .rs file, as adding the file to ArcMap does.</summary>
        public static INetworkDataset Open(string rsPath)
        {
            string path = Path.GetFullPath(WorkspaceClass.LocalPath(rsPath));
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("The network " + rsPath + " does not exist.", path);
            }
            WorkspaceClass folder = WorkspaceClass.Get(WorkspaceKind.Shapefile, Path.GetDirectoryName(path), "esriDataSourcesFile.ShapefileWorkspaceFactory.1");
            return new SDCNetworkDatasetClass(folder, Path.GetFileNameWithoutExtension(path));
        }

        public override esriDatasetType Type { get { return esriDatasetType.esriDTNetworkDataset; } }
        public esriNetworkDatasetType NetworkType { get { return esriNetworkDatasetType.esriNDTSDC; } }
        public esriNetworkDatasetState State { get { return esriNetworkDatasetState.esriNDSStateBuilt; } }
    }
}
