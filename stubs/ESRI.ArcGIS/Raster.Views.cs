// Stand-in for the ArcObjects raster's own view of its dataset (IRasterProps Extent, Width and Height
// set on a raster, as the raster calculator clips its inputs): the raster then shows its dataset's
// pixels over that extent at that size, nearest neighbour, NoData outside the dataset. Setting the
// dataset's own extent and size again shows the dataset itself.
using System;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.DataSourcesRaster
{
    public partial class RasterClass
    {
        /// <summary>The dataset the raster shows while a view of it is set (else null).</summary>
        internal RasterDatasetClass m_source;
        private IEnvelope m_viewExtent;

        /// <summary>Shows the dataset over extent (null: the extent shown now) at columns x rows.</summary>
        internal void SetView(IEnvelope extent, int columns, int rows)
        {
            RasterDatasetClass src = m_source ?? m_dataset;
            extent = extent ?? m_viewExtent ?? m_dataset.Extent;
            IEnvelope e = src.Extent;
            if (columns == src.Columns && rows == src.Rows && extent.XMin == e.XMin && extent.YMin == e.YMin && extent.XMax == e.XMax && extent.YMax == e.YMax)
            {
                m_dataset = src;
                m_source = null;
                m_viewExtent = null;
                return;
            }
            columns = Math.Max(1, columns);
            rows = Math.Max(1, rows);
            double cw = extent.Width / columns, ch = extent.Height / rows;
            RasterDatasetClass view = new RasterDatasetClass(src.m_workspace, src.Name, columns, rows, extent.XMin, extent.YMin, cw, src.PixelType, src.SpatialReference) { NoData = src.NoData };
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < columns; c++)
                {
                    int sc = (int)Math.Floor((extent.XMin + (c + 0.5) * cw - src.XMin) / src.CellSize);
                    int sr = src.Rows - 1 - (int)Math.Floor((extent.YMax - (r + 0.5) * ch - src.YMin) / src.CellSize);
                    view.Values[r, c] = sc >= 0 && sr >= 0 && sc < src.Columns && sr < src.Rows ? src.Values[sr, sc] : src.NoData;
                }
            }
            m_source = src;
            m_viewExtent = new EnvelopeClass();
            m_viewExtent.PutCoords(extent.XMin, extent.YMin, extent.XMax, extent.YMax);
            m_dataset = view;
        }
    }
}
