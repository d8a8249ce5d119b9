// Stand-in for ArcObjects esriDataSourcesRaster (ESRI.ArcGIS.DataSourcesRaster): raster workspaces
// (folders of plain text grids), raster properties and the raster workspace factory.
// The raster datasets themselves: Raster.cs.
using System;
using System.IO;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.DataSourcesRaster
{
    public partial interface IRasterProps
    {
        int Width { get; set; }
        int Height { get; set; }
        rstPixelType PixelType { get; set; }
        IEnvelope Extent { get; set; }
        ISpatialReference SpatialReference { get; set; }
        object NoDataValue { get; set; }
        IPnt MeanCellSize();
    }

    public partial interface IPnt
    {
        double X { get; set; }
        double Y { get; set; }
        void SetCoords(double X, double Y);
    }

    public partial class PntClass : StandInObject, IPnt
    {
        public double X { get; set; }
        public double Y { get; set; }
        public void SetCoords(double X, double Y) { this.X = X; this.Y = Y; }
    }

    public partial interface IRasterWorkspace
    {
        IRasterDataset OpenRasterDataset(string Name);
    }

    public partial interface IRasterWorkspace2 : IRasterWorkspace
    {
        IRasterDataset CreateRasterDataset(string Name, string Format, IPoint Origin, int ColumnCount, int RowCount, double cellsizeX, double cellsizeY, int NumBands, rstPixelType PixelType, ISpatialReference SpatialReference, bool Permanent);
    }

    [ComImport, Guid("7E1D4C9B-2A6F-4E83-B5D0-1C9E8F3A2B47"), CoClass(typeof(RasterWorkspaceFactoryClass))]
    public partial interface RasterWorkspaceFactory : IWorkspaceFactory2 { }

    /// <summary>Opens a folder as a raster workspace (its text grids are the raster datasets, see Raster.cs).</summary>
    [ProgId("esriDataSourcesRaster.RasterWorkspaceFactory.1")]
    public partial class RasterWorkspaceFactoryClass : WorkspaceFactoryBase, RasterWorkspaceFactory
    {
        internal override WorkspaceKind Kind { get { return WorkspaceKind.Raster; } }
        internal override string ProgId { get { return "esriDataSourcesRaster.RasterWorkspaceFactory.1"; } }
        public override string get_WorkspaceDescription(bool plural) { return plural ? "Raster Folders" : "Raster Folder"; }
    }
}

namespace ESRI.ArcGIS.DataSourcesRaster
{
    /// <summary>A raster folder: the only kind of workspace that is an IRasterWorkspace.</summary>
    public partial class RasterWorkspaceClass : WorkspaceClass, IRasterWorkspace2
    {
        internal RasterWorkspaceClass(string path, string progId) : base(WorkspaceKind.Raster, path, progId) { }

        public IRasterDataset OpenRasterDataset(string Name)
        {
            IRasterDataset r = OpenDataset(Name, esriDatasetType.esriDTRasterDataset) as IRasterDataset;
            if (r == null) throw new COMException(Name + " is not a raster dataset.", unchecked((int)0x80040351));
            return r;
        }

        public IRasterDataset CreateRasterDataset(string Name, string Format, IPoint Origin, int ColumnCount, int RowCount, double cellsizeX, double cellsizeY, int NumBands, rstPixelType PixelType, ISpatialReference SpatialReference, bool Permanent)
        {
            // Only cellsizeX sets the cell size, and NumBands and Permanent are not used in this
            // stub; ArcObjects takes cellsizeY as a separate Y cell size, creates NumBands bands
            // and makes a temporary dataset when Permanent is false.
            RasterDatasetClass r = new RasterDatasetClass(this, Name, ColumnCount, RowCount, Origin.X, Origin.Y, cellsizeX, PixelType, SpatialReference);
            r.FormatName = Format;
            Register(r);
            PersistDataset(r);
            return r;
        }
    }
}
