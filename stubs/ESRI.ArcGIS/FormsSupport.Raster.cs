// Stand-in for the ArcObjects raster, graphic-element and geometry members the contour, hotspot and
// raster-calculator forms use: raster cursors over a raster's pixel blocks, raw pixel reads of a band,
// nearest-neighbour resampling (the raster then shows a resampled copy of its pixels), raster layer
// sizes and identify (the pixel value under a point), polygon and line graphic elements, polygon
// components (NetTopologySuite), plain reprojection with a transformation, the spatial reference
// dialog (a list of the known coordinate systems) and the Spatial Analyst operations, which answer as
// ArcMap does without the Spatial Analyst extension.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Nts = NetTopologySuite.Geometries;

namespace ESRI.ArcGIS.Geodatabase
{
    public partial interface IRasterCursor
    {
        IPixelBlock PixelBlock { get; }
        IPnt TopLeft { get; }
        bool Next();
        void Reset();
    }

    public partial interface IRaster
    {
        IRasterCursor CreateCursor();
    }

    public partial interface IPixelBlock3
    {
        object get_PixelDataByRef(int plane);
    }

    public partial interface IRawPixels
    {
        IPixelBlock CreatePixelBlock(IPnt size);
        void Read(IPnt pTlc, IPixelBlock pPixelBlock);
    }

    public partial interface IRasterBand
    {
        IRasterDataset RasterDataset { get; }
    }

    public partial interface IRasterDataset
    {
        string CompleteName { get; }
    }

    public enum rstResamplingTypes
    {
        RSP_NearestNeighbor = 0,
        RSP_BilinearInterpolation = 1,
        RSP_CubicConvolution = 2,
        RSP_Majority = 3
    }
}

namespace ESRI.ArcGIS.DataSourcesRaster
{
    /// <summary>Strips of up to 128 full rows, from the top of the raster.</summary>
    public partial class RasterCursorClass : StandInObject, IRasterCursor
    {
        private const int c_rows = 128;
        private readonly RasterClass m_raster;
        private int m_row;

        internal RasterCursorClass(RasterClass raster) { m_raster = raster; }

        public IPixelBlock PixelBlock
        {
            get
            {
                PntClass size = new PntClass();
                size.SetCoords(m_raster.Width, Math.Min(c_rows, Math.Max(0, m_raster.Height - m_row)));
                IPixelBlock block = m_raster.CreatePixelBlock(size);
                m_raster.Read(TopLeft, block);
                return block;
            }
        }

        public IPnt TopLeft { get { PntClass p = new PntClass(); p.SetCoords(0, m_row); return p; } }

        public bool Next()
        {
            m_row += c_rows;
            return m_row < m_raster.Height;
        }

        public void Reset() { m_row = 0; }
    }

    public partial class RasterClass
    {
        /// <summary>A raster with no pixels yet (it takes those of a raster assigned to it).</summary>
        public RasterClass() { }

        public IRasterCursor CreateCursor() { return new RasterCursorClass(this); }
    }

    public partial class PixelBlockClass
    {
        /// <summary>The block's own array: changes made to it are the block's pixels.</summary>
        public object get_PixelDataByRef(int plane) { return get_PixelData(plane); }
    }

    public partial class RasterBandClass : IRawPixels
    {
        public IRasterDataset RasterDataset { get { return m_dataset; } }
        public IPixelBlock CreatePixelBlock(IPnt size) { return new RasterClass(m_dataset).CreatePixelBlock(size); }
        public void Read(IPnt pTlc, IPixelBlock pPixelBlock) { new RasterClass(m_dataset).Read(pTlc, pPixelBlock); }
    }

    public partial class RasterDatasetClass
    {
        /// <summary>The file of the dataset (its workspace folder and name) or, in memory, its name.</summary>
        public string CompleteName { get { return m_workspace.FileOf(this) ?? Name; } }
    }

    public partial interface IRasterGeometryProc
    {
        void Resample(rstResamplingTypes ResampleType, double newCellsize, IRaster Raster);
    }

    public partial class RasterGeometryProcClass : StandInObject, IRasterGeometryProc
    {
        /// <summary>The raster shows its pixels at the new cell size (nearest neighbour, same lower-left corner); the dataset is unchanged.</summary>
        public void Resample(rstResamplingTypes ResampleType, double newCellsize, IRaster Raster)
        {
            // The ResampleType argument is ignored here: every type, bilinear, cubic and majority
            // included, takes the nearest source cell. ArcObjects resamples with the method asked
            // for.
            RasterClass r = (RasterClass)Raster;
            RasterDatasetClass src = r.m_dataset;
            if (newCellsize <= 0 || newCellsize == src.CellSize) return;
            int cols = Math.Max(1, (int)Math.Round(src.Columns * src.CellSize / newCellsize));
            int rows = Math.Max(1, (int)Math.Round(src.Rows * src.CellSize / newCellsize));
            RasterDatasetClass copy = new RasterDatasetClass(src.m_workspace, src.Name, cols, rows, src.XMin, src.YMin, newCellsize, src.PixelType, src.SpatialReference) { NoData = src.NoData };
            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < cols; col++)
                {
                    double x = src.XMin + (col + 0.5) * newCellsize, yFromTop = (rows - row - 0.5) * newCellsize;
                    int sc = (int)((x - src.XMin) / src.CellSize);
                    int sr = src.Rows - 1 - (int)(yFromTop / src.CellSize);
                    copy.Values[row, col] = sc >= 0 && sr >= 0 && sc < src.Columns && sr < src.Rows ? src.Values[sr, sc] : src.NoData;
                }
            }
            r.m_source = r.m_source ?? src;
            r.m_dataset = copy;
        }
    }
}

namespace ESRI.ArcGIS.Carto
{
    public partial interface IRasterLayer
    {
        IEnvelope VisibleExtent { get; }
        int ColumnCount { get; }
        int RowCount { get; }
    }

    public partial interface IRasterIdentifyObj
    {
        string Name { get; }
        string MapTip { get; }
        IPoint Location { get; }
    }

    public partial class RasterIdentifyObjClass : StandInObject, IRasterIdentifyObj, IIdentifyObj
    {
        public string Name { get; internal set; }
        public string MapTip { get; internal set; }
        public IPoint Location { get; internal set; }
        public ILayer Layer { get; internal set; }
    }

    /// <summary>A raster layer's size is that of its raster; identify reports the pixel value at a point ("NoData" outside the data).</summary>
    public partial class RasterLayerClass : IIdentify
    {
        public IEnvelope VisibleExtent { get { return AreaOfInterest; } }
        public int ColumnCount { get { return Raster == null ? 0 : ((IRasterProps)Raster).Width; } }
        public int RowCount { get { return Raster == null ? 0 : ((IRasterProps)Raster).Height; } }

        public IArray Identify(IGeometry pGeom)
        {
            RasterClass r = Raster as RasterClass;
            IPoint p = pGeom as IPoint ?? (pGeom == null || pGeom.IsEmpty ? null : ((IArea)pGeom.Envelope).Centroid);
            if (r == null || p == null) return null;
            RasterDatasetClass d = r.Dataset;
            int col = (int)Math.Floor((p.X - d.XMin) / d.CellSize);
            int row = d.Rows - 1 - (int)Math.Floor((p.Y - d.YMin) / d.CellSize);
            if (col < 0 || row < 0 || col >= d.Columns || row >= d.Rows) return null;
            double v = d.Values[row, col];
            string name = v == d.NoData || double.IsNaN(v) ? "NoData" : v.ToString(System.Globalization.CultureInfo.CurrentCulture);
            IArray result = new ArrayClass();
            result.Add(new RasterIdentifyObjClass { Name = name, MapTip = name, Location = p, Layer = this });
            return result;
        }
    }

    public partial interface IGraphicElement
    {
        ISpatialReference SpatialReference { get; set; }
    }

    public partial interface IFillShapeElement
    {
        IFillSymbol Symbol { get; set; }
    }

    public partial interface ILineElement
    {
        ILineSymbol Symbol { get; set; }
    }

    public abstract partial class ElementBase : IGraphicElement
    {
        /// <summary>The spatial reference the element's geometry is given in.</summary>
        public ISpatialReference SpatialReference { get; set; }
    }

    [ComImport, Guid("2D7A9E4B-6C1F-4B38-A5D2-9E4C1B7F3A65"), CoClass(typeof(PolygonElementClass))]
    public partial interface PolygonElement : IFillShapeElement { }

    public partial class PolygonElementClass : ElementBase, PolygonElement, IElement
    {
        public IFillSymbol Symbol { get; set; } = new SimpleFillSymbolClass();
    }

    [ComImport, Guid("7E3C1A9D-4B2F-4E86-B1C5-3A8D6F2E9B14"), CoClass(typeof(LineElementClass))]
    public partial interface LineElement : ILineElement { }

    public partial class LineElementClass : ElementBase, LineElement, IElement
    {
        public ILineSymbol Symbol { get; set; } = new SimpleLineSymbolClass();
    }
}

namespace ESRI.ArcGIS.Geometry
{
    public partial interface IGeometryBag : IGeometry { }

    public partial class GeometryBagClass : IGeometryBag { }

    public partial interface IGeometry3 : IGeometry
    {
        void ProjectEx(ISpatialReference newReferenceSystem, esriTransformDirection direction, IGeoTransformation GeoTransformation, bool bAngularDensify, double maxSegmentLength, double maxDeviation);
    }

    public partial interface ITopologicalOperator4 : ITopologicalOperator2
    {
        new bool IsKnownSimple { get; set; }
    }

    public partial interface IPointCollection4 : IPointCollection { }

    public partial interface ISegmentCollection
    {
        void AddSegmentCollection(ISegmentCollection newSegments);
    }

    public partial interface IPolygon4 : IPolygon
    {
        IGeometryBag ExteriorRingBag { get; }
        IGeometryBag get_InteriorRingBag(IRing exteriorRing);
        IGeometryBag ConnectedComponentBag { get; }
        IGeometryBag OutermostComponentBag { get; }
    }

    /// <summary>Reprojection is plain here (see Project); the transformation is not applied.</summary>
    public abstract partial class GeometryBase : IGeometry3, ITopologicalOperator4
    {
        public void ProjectEx(ISpatialReference newReferenceSystem, esriTransformDirection direction, IGeoTransformation GeoTransformation, bool bAngularDensify, double maxSegmentLength, double maxDeviation)
        {
            // The direction, transformation and densify arguments are ignored here, so the result
            // is the plain Project. ArcObjects applies the given geographic transformation in the
            // given direction.
            Project(newReferenceSystem);
        }

        bool ITopologicalOperator4.IsKnownSimple { get { return IsKnownSimple; } set { IsKnownSimple_2 = value; } }
    }

    public partial class PathClass
    {
        public void AddSegmentCollection(ISegmentCollection newSegments)
        {
            object m = Type.Missing;
            for (int i = 0; i < newSegments.SegmentCount; i++) AddSegment(newSegments.get_Segment(i), ref m, ref m);
        }
    }

    public abstract partial class PartsGeometry : IPointCollection4
    {
        public void AddSegmentCollection(ISegmentCollection newSegments)
        {
            object m = Type.Missing;
            for (int i = 0; i < newSegments.SegmentCount; i++) AddSegment(newSegments.get_Segment(i), ref m, ref m);
        }
    }

    /// <summary>Components: each shell with the holes inside it is one polygon (outermost components are the same here).</summary>
    public partial class PolygonClass : IPolygon4
    {
        private IGeometryBag Bag(IEnumerable<Nts.Geometry> parts, bool asRings)
        {
            GeometryBagClass bag = new GeometryBagClass();
            bag.SpatialReference = m_spatialReference;
            object m = Type.Missing;
            foreach (Nts.Geometry g in parts)
            {
                IGeometry item;
                if (asRings)
                {
                    RingClass r = new RingClass();
                    r.SetFromNts(g);
                    item = r;
                }
                else
                {
                    PolygonClass p = new PolygonClass();
                    p.SetFromNts(g);
                    item = p;
                }
                item.SpatialReference = m_spatialReference;
                bag.AddGeometry(item, ref m, ref m);
            }
            return bag;
        }

        private IEnumerable<Nts.Polygon> NtsPolygons()
        {
            if (IsEmpty) yield break;
            Nts.Geometry g = ToNts();
            for (int i = 0; i < g.NumGeometries; i++) if (g.GetGeometryN(i) is Nts.Polygon) yield return (Nts.Polygon)g.GetGeometryN(i);
        }

        public IGeometryBag ExteriorRingBag { get { return Bag(NtsPolygons().Select(p => (Nts.Geometry)p.ExteriorRing), true); } }
        public IGeometryBag ConnectedComponentBag { get { return Bag(NtsPolygons(), false); } }
        public IGeometryBag OutermostComponentBag { get { return ConnectedComponentBag; } }

        public IGeometryBag get_InteriorRingBag(IRing exteriorRing)
        {
            Nts.Geometry shell = exteriorRing == null ? null : Factory.CreatePolygon(((RingClass)exteriorRing).ClosedCoordinates());
            return Bag(NtsPolygons().Where(p => shell != null && p.Shell.EqualsTopologically(((Nts.Polygon)shell).Shell)).SelectMany(p => p.Holes).Cast<Nts.Geometry>(), true);
        }
    }
}

namespace ESRI.ArcGIS.CatalogUI
{
    public partial interface ISpatialReferenceDialog2
    {
        ISpatialReference DoModalEdit(ISpatialReference spatialReference, bool isNew, bool noModeless, bool showXYPrecision, bool showZPrecision, bool showMPrecision, bool isHighPrecision, bool showVertical, int hWnd);
    }

    /// <summary>A plain choice among the known coordinate systems; null on cancel.</summary>
    public partial class SpatialReferenceDialogClass : StandInObject, ISpatialReferenceDialog2
    {
        public ISpatialReference DoModalEdit(ISpatialReference spatialReference, bool isNew, bool noModeless, bool showXYPrecision, bool showZPrecision, bool showMPrecision, bool isHighPrecision, bool showVertical, int hWnd)
        {
            // The hWnd, modeless and precision arguments are ignored here. The form opens with no
            // owner and offers only the coordinate system, where ArcObjects shows its full
            // properties dialog with the precision tabs these flags turn on.
            SpatialReferenceEnvironmentClass env = new SpatialReferenceEnvironmentClass();
            List<ISpatialReference> known = new List<ISpatialReference> { new UnknownCoordinateSystemClass() };
            foreach (int code in Enum.GetValues(typeof(esriSRGeoCSType)).Cast<int>().Concat(Enum.GetValues(typeof(esriSRProjCSType)).Cast<int>()).Distinct())
            {
                try { known.Add(env.CreateSpatialReference(code)); } catch (COMException) { }
            }
            using (Form f = new Form { Text = "Spatial Reference Properties", ClientSize = new Size(360, 110), StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false, MinimizeBox = false, MaximizeBox = false, FormBorderStyle = FormBorderStyle.FixedDialog })
            {
                ComboBox list = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(12, 30), Size = new Size(336, 21) };
                foreach (ISpatialReference sr in known) list.Items.Add(sr.Name + (sr.FactoryCode != 0 ? " (" + sr.FactoryCode + ")" : ""));
                int current = spatialReference == null ? 0 : known.FindIndex(sr => sr.FactoryCode == spatialReference.FactoryCode && sr.Name == spatialReference.Name);
                list.SelectedIndex = Math.Max(0, current);
                Label label = new Label { Text = "Coordinate system:", Location = new Point(12, 10), AutoSize = true };
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(192, 75), Size = new Size(75, 23) };
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(273, 75), Size = new Size(75, 23) };
                f.Controls.AddRange(new Control[] { label, list, ok, cancel });
                f.AcceptButton = ok;
                f.CancelButton = cancel;
                if (f.ShowDialog() != DialogResult.OK) return null;
                return known[list.SelectedIndex];
            }
        }
    }
}

namespace ESRI.ArcGIS.GeoAnalyst
{
    public partial interface ISurfaceOp
    {
        IGeoDataset ContourList(IGeoDataset geoDataset, ref object cutoffValues);
    }

    public partial interface ISurfaceOp2 : ISurfaceOp { }

    public partial interface IRemap { }

    public partial interface INumberRemap : IRemap
    {
        void MapRange(double fromValue, double toValue, int outValue);
        void MapRangeToNoData(double fromValue, double toValue);
    }

    /// <summary>Ranges of input values and the value each maps to (NoData when null).</summary>
    public partial class NumberRemapClass : StandInObject, INumberRemap
    {
        internal readonly List<Tuple<double, double, int?>> Ranges = new List<Tuple<double, double, int?>>();
        public void MapRange(double fromValue, double toValue, int outValue) { Ranges.Add(Tuple.Create(fromValue, toValue, (int?)outValue)); }
        public void MapRangeToNoData(double fromValue, double toValue) { Ranges.Add(Tuple.Create(fromValue, toValue, (int?)null)); }
    }

    public partial interface IReclassOp
    {
        IGeoDataset ReclassByRemap(IGeoDataset geoDataset, IRemap remap, bool noDataToNoData);
    }

    public partial interface IConversionOp
    {
        IGeoDataset RasterDataToPolygonFeatureData(IGeoDataset geoDataset, IWorkspace outWorkspace, string outName, bool weed);
    }

    /// <summary>The Spatial Analyst operations: without the extension (as here) ArcMap refuses them.</summary>
    internal static class SpatialAnalyst
    {
        internal static COMException NotAvailable() { return new COMException("The Spatial Analyst extension is not available.", unchecked((int)0x80040202)); }
    }

    public partial class RasterSurfaceOpClass : RasterAnalysisClass, ISurfaceOp2
    {
        public IGeoDataset ContourList(IGeoDataset geoDataset, ref object cutoffValues) { throw SpatialAnalyst.NotAvailable(); }
    }

    public partial class RasterReclassOpClass : RasterAnalysisClass, IReclassOp
    {
        public IGeoDataset ReclassByRemap(IGeoDataset geoDataset, IRemap remap, bool noDataToNoData) { throw SpatialAnalyst.NotAvailable(); }
    }

    public partial class RasterConversionOpClass
    {
        public IGeoDataset RasterDataToPolygonFeatureData(IGeoDataset geoDataset, IWorkspace outWorkspace, string outName, bool weed) { throw SpatialAnalyst.NotAvailable(); }
    }
}
