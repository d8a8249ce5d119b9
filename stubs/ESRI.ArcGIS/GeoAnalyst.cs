// Stand-in for ArcObjects esriGeoAnalyst (ESRI.ArcGIS.GeoAnalyst): the raster analysis environment
// (cell size, extent, output spatial reference and workspace) and the feature-to-raster conversion:
// each cell takes the ObjectID of the first feature at its centre (points and lines: the cells they
// pass through), NoData elsewhere; the grid is written to the output workspace (see Raster.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Nts = NetTopologySuite.Geometries;

namespace ESRI.ArcGIS.GeoAnalyst
{
    public enum esriRasterEnvSettingEnum
    {
        esriRasterEnvMinOf = 1,
        esriRasterEnvMaxOf = 2,
        esriRasterEnvValue = 3,
        esriRasterEnvIntersectionOf = 4,
        esriRasterEnvUnionOf = 5
    }

    public partial interface IRasterAnalysisEnvironment
    {
        void SetCellSize(esriRasterEnvSettingEnum envType, ref object cellSizeProvider);
        void GetCellSize(out esriRasterEnvSettingEnum envType, out object cellSizeProvider);
        void SetExtent(esriRasterEnvSettingEnum envType, ref object extentProvider, ref object snapRasterData);
        void GetExtent(out esriRasterEnvSettingEnum envType, out object extentProvider);
        ISpatialReference OutSpatialReference { get; set; }
        IWorkspace OutWorkspace { get; set; }
        IGeoDataset Mask { get; set; }
        void Reset();
    }

    /// <summary>The analysis settings (as RasterAnalysisClass and as the base of the operators).</summary>
    public partial class RasterAnalysisClass : StandInObject, IRasterAnalysisEnvironment
    {
        internal esriRasterEnvSettingEnum CellSizeType = esriRasterEnvSettingEnum.esriRasterEnvMaxOf;
        internal object CellSizeProvider;
        internal esriRasterEnvSettingEnum ExtentType = esriRasterEnvSettingEnum.esriRasterEnvIntersectionOf;
        internal object ExtentProvider;
        public ISpatialReference OutSpatialReference { get; set; }
        public IWorkspace OutWorkspace { get; set; }
        public IGeoDataset Mask { get; set; }
        /// <summary>
        /// The setting type is stored but never consulted; CellSizeFor uses the provider alone, so
        /// MinOf, MaxOf and Value give the same size.
        /// </summary>
        public void SetCellSize(esriRasterEnvSettingEnum envType, ref object cellSizeProvider) { CellSizeType = envType; CellSizeProvider = cellSizeProvider; }
        public void GetCellSize(out esriRasterEnvSettingEnum envType, out object cellSizeProvider) { envType = CellSizeType; cellSizeProvider = CellSizeProvider; }
        /// <summary>
        /// snapRasterData is ignored, so the extent is never snapped to a raster's cells as it is
        /// in ArcObjects.
        /// </summary>
        public void SetExtent(esriRasterEnvSettingEnum envType, ref object extentProvider, ref object snapRasterData) { ExtentType = envType; ExtentProvider = extentProvider; }
        public void GetExtent(out esriRasterEnvSettingEnum envType, out object extentProvider) { envType = ExtentType; extentProvider = ExtentProvider; }
        public void Reset() { CellSizeProvider = null; ExtentProvider = null; OutSpatialReference = null; OutWorkspace = null; Mask = null; }

        /// <summary>The cell size to use for an input extent (250 cells across the longer side when not set).</summary>
        internal double CellSizeFor(IEnvelope extent)
        {
            if (CellSizeProvider is double || CellSizeProvider is float || CellSizeProvider is int) return Convert.ToDouble(CellSizeProvider);
            RasterClass r = CellSizeProvider as RasterClass;
            if (r != null) return r.Dataset.CellSize;
            // ArcGIS divides the shorter side of the extent by 250, but this stub divides the
            // longer side, so an elongated extent gets coarser cells. For example, a 1000 by 250
            // extent gives a cell size of 4 here instead of 1.
            return Math.Max(extent.Width, extent.Height) / 250.0;
        }

        internal IEnvelope ExtentFor(IEnvelope input)
        {
            IEnvelope e = ExtentProvider as IEnvelope;
            if (e == null && ExtentProvider is IGeoDataset) e = ((IGeoDataset)ExtentProvider).Extent;
            return e ?? input;
        }
    }

    public partial interface IConversionOp
    {
        IRasterDataset ToRasterDataset(IGeoDataset inputGeoDataset, string rasterFormat, IWorkspace outWorkspace, string outName);
    }

    [ComImport, Guid("2A6C9E4B-7D1F-4B83-A2E5-8C3F1B6D9E42"), CoClass(typeof(RasterConversionOpClass))]
    public partial interface RasterConversionOp : IConversionOp { }

    public partial class RasterConversionOpClass : RasterAnalysisClass, RasterConversionOp
    {
        public IRasterDataset ToRasterDataset(IGeoDataset inputGeoDataset, string rasterFormat, IWorkspace outWorkspace, string outName)
        {
            IFeatureClass fc = inputGeoDataset as IFeatureClass;
            if (fc == null)
            {
                throw new COMException("Only feature classes can be converted here.", unchecked((int)0x80004001));
            }
            IEnvelope extent = ExtentFor(inputGeoDataset.Extent);
            if (extent.IsEmpty)
            {
                throw new COMException("The input has no extent.", unchecked((int)0x80040301));
            }
            double cell = CellSizeFor(extent);
            int cols = Math.Max(1, (int)Math.Ceiling(extent.Width / cell));
            int rows = Math.Max(1, (int)Math.Ceiling(extent.Height / cell));
            RasterDatasetClass r = new RasterDatasetClass((WorkspaceClass)outWorkspace, outName, cols, rows, extent.XMin, extent.YMin, cell, rstPixelType.PT_LONG, OutSpatialReference ?? inputGeoDataset.SpatialReference);
            r.FormatName = rasterFormat;
            Nts.GeometryFactory f = new Nts.GeometryFactory();
            IFeatureCursor cursor = fc.Search(null, false);
            for (IFeature feat = cursor.NextFeature(); feat != null; feat = cursor.NextFeature())
            {
                IGeometry shape = feat.Shape;
                if (shape == null || shape.IsEmpty) continue;
                Nts.Geometry g = GeometryBase.NtsOf(shape);
                Nts.Envelope e = g.EnvelopeInternal;
                int c0 = Math.Max(0, (int)Math.Floor((e.MinX - r.XMin) / cell)), c1 = Math.Min(cols - 1, (int)Math.Floor((e.MaxX - r.XMin) / cell));
                int r0 = Math.Max(0, rows - 1 - (int)Math.Floor((e.MaxY - r.YMin) / cell)), r1 = Math.Min(rows - 1, rows - 1 - (int)Math.Floor((e.MinY - r.YMin) / cell));
                bool areal = g.Dimension == NetTopologySuite.Geometries.Dimension.Surface;
                for (int row = r0; row <= r1; row++)
                {
                    for (int col = c0; col <= c1; col++)
                    {
                        if (r.Values[row, col] != r.NoData) continue;
                        double x0 = r.XMin + col * cell, y0 = r.YMin + (rows - 1 - row) * cell;
                        bool hit = areal ? g.Covers(f.CreatePoint(new Nts.Coordinate(x0 + cell / 2, y0 + cell / 2))) : g.Intersects(f.ToGeometry(new Nts.Envelope(x0, x0 + cell, y0, y0 + cell)));
                        if (hit) r.Values[row, col] = feat.OID;
                    }
                }
            }
            WorkspaceClass ws = (WorkspaceClass)outWorkspace;
            ws.Register(r);
            ws.PersistDataset(r);
            return r;
        }
    }
}
