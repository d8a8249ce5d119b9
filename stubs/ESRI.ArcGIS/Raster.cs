// Stand-in for ArcObjects raster datasets and rasters (esriDataSourcesRaster RasterDataset/Raster):
// pixel values are an array in memory with origin, cell size, pixel type, NoData and spatial
// reference; band statistics are computed from the values. Saving writes the values as a plain text
// grid (ESRI ASCII grid layout) to the dataset's own path, <workspace folder>/<name> (a GRID "KD_000001",
// a TIFF "hot.tif"); <name>.asc grids are read too.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.DataSourcesRaster
{
    public partial class RasterDatasetClass : DatasetBase, IRasterDataset, IGeoDataset, IRasterBandCollection
    {
        /// <summary>Pixel values, [row, column], row 0 at the top.</summary>
        public double[,] Values;
        public double XMin, YMin, CellSize;
        public double NoData = -9999;
        public rstPixelType PixelType;
        private ISpatialReference m_sr;
        internal string FormatName = "GRID";

        internal RasterDatasetClass(WorkspaceClass ws, string name, int columns, int rows, double xmin, double ymin, double cellSize, rstPixelType pixelType, ISpatialReference sr)
            : base(ws, name)
        {
            Values = new double[rows, columns];
            for (int r = 0; r < rows; r++) for (int c = 0; c < columns; c++) Values[r, c] = NoData;
            XMin = xmin;
            YMin = ymin;
            CellSize = cellSize;
            PixelType = pixelType;
            m_sr = sr;
        }

        public override esriDatasetType Type { get { return esriDatasetType.esriDTRasterDataset; } }
        public int Columns { get { return Values.GetLength(1); } }
        public int Rows { get { return Values.GetLength(0); } }
        public string Format { get { return FormatName; } }
        /// <summary>
        /// Fixed at NONE in this stub; ArcObjects reports the dataset's actual compression.
        /// </summary>
        public string CompressionType { get { return "NONE"; } }
        public ISpatialReference SpatialReference { get { return m_sr; } internal set { m_sr = value; } }

        public IEnvelope Extent
        {
            get
            {
                EnvelopeClass e = new EnvelopeClass();
                e.PutCoords(XMin, YMin, XMin + Columns * CellSize, YMin + Rows * CellSize);
                e.SpatialReference = m_sr;
                return e;
            }
        }

        public IRaster CreateDefaultRaster() { return new RasterClass(this); }
        /// <summary>
        /// Always one band here, and Item ignores Index; ArcObjects datasets can hold several
        /// bands, each reached by its index.
        /// </summary>
        public int Count { get { return 1; } }
        public IRasterBand Item(int Index) { return new RasterBandClass(this); }

        /// <summary>Writes the grid as plain text.</summary>
        public void Save(string path)
        {
            // Writes ASCII grid text whatever FormatName is, so a path ending in .tif still gets
            // text; ArcObjects writes the dataset's own format.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("ncols " + Columns);
            sb.AppendLine("nrows " + Rows);
            sb.AppendLine("xllcorner " + XMin.ToString("R", CultureInfo.InvariantCulture));
            sb.AppendLine("yllcorner " + YMin.ToString("R", CultureInfo.InvariantCulture));
            sb.AppendLine("cellsize " + CellSize.ToString("R", CultureInfo.InvariantCulture));
            sb.AppendLine("NODATA_value " + NoData.ToString("R", CultureInfo.InvariantCulture));
            for (int r = 0; r < Rows; r++)
            {
                for (int c = 0; c < Columns; c++)
                {
                    if (c > 0) sb.Append(' ');
                    string t = Values[r, c].ToString("R", CultureInfo.InvariantCulture);
                    // A float raster's whole values keep a decimal point, so the pixel type reads back.
                    sb.Append(PixelType == rstPixelType.PT_FLOAT && t.IndexOfAny(new[] { '.', 'E', 'N', 'I' }) < 0 ? t + ".0" : t);
                }
                sb.AppendLine();
            }
            File.WriteAllText(path, sb.ToString());
            SpatialReferenceBase sr = m_sr as SpatialReferenceBase;
            string prj = Path.ChangeExtension(path, ".prj");
            if (sr != null && !(sr is UnknownCoordinateSystemClass)) File.WriteAllText(prj, sr.ToWkt());
        }

        /// <summary>Reads a grid written by Save.</summary>
        internal static RasterDatasetClass Read(WorkspaceClass ws, string name, string path)
        {
            string[] tokens = File.ReadAllText(path).Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            int i = 0;
            int cols = 0, rows = 0;
            double x = 0, y = 0, cell = 1, nodata = -9999;
            while (i + 1 < tokens.Length && char.IsLetter(tokens[i][0]))
            {
                string k = tokens[i].ToLowerInvariant();
                double v = double.Parse(tokens[i + 1], CultureInfo.InvariantCulture);
                if (k == "ncols") cols = (int)v;
                else if (k == "nrows") rows = (int)v;
                else if (k == "xllcorner" || k == "xllcenter") x = v;
                else if (k == "yllcorner" || k == "yllcenter") y = v;
                else if (k == "cellsize") cell = v;
                else if (k == "nodata_value") nodata = v;
                i += 2;
            }
            string prj = Path.ChangeExtension(path, ".prj");
            ISpatialReference sr = File.Exists(prj) ? SpatialReferenceEnvironmentClass.FromWkt(File.ReadAllText(prj)) : new UnknownCoordinateSystemClass();
            RasterDatasetClass d = new RasterDatasetClass(ws, name, cols, rows, x, y, cell, rstPixelType.PT_FLOAT, sr) { NoData = nodata };
            bool allInt = true;
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < cols; c++)
                {
                    double v = double.Parse(tokens[i], CultureInfo.InvariantCulture);
                    d.Values[r, c] = v;
                    if (tokens[i++].IndexOfAny(new[] { '.', 'E', 'e' }) >= 0) allInt = false;
                }
            }
            // The pixel type is guessed from the text: any token with a point or exponent, such as
            // 3.0, makes PT_FLOAT, otherwise PT_LONG; ArcObjects reads the stored type.
            d.PixelType = allInt ? rstPixelType.PT_LONG : rstPixelType.PT_FLOAT;
            return d;
        }
    }

    /// <summary>A raster: a view of a raster dataset's pixels.</summary>
    public partial class RasterClass : StandInObject, IRaster, IRasterProps, IRasterBandCollection, IGeoDataset
    {
        internal RasterDatasetClass m_dataset;

        internal RasterClass(RasterDatasetClass dataset) { m_dataset = dataset; }

        public RasterDatasetClass Dataset { get { return m_dataset; } }
        public int Width { get { return m_dataset.Columns; } set { SetView(null, value, Height); } }
        public int Height { get { return m_dataset.Rows; } set { SetView(null, Width, value); } }
        public rstPixelType PixelType { get { return m_dataset.PixelType; } set { m_dataset.PixelType = value; } }
        public IEnvelope Extent { get { return m_dataset.Extent; } set { SetView(value, Width, Height); } }
        public ISpatialReference SpatialReference { get { return m_dataset.SpatialReference; } set { m_dataset.SpatialReference = value; } }
        public object NoDataValue { get { return m_dataset.NoData; } set { m_dataset.NoData = Convert.ToDouble(value); } }

        /// <summary>
        /// Both coordinates get the one CellSize, since cells are square in this stub; in
        /// ArcObjects the X and Y cell sizes can differ.
        /// </summary>
        public IPnt MeanCellSize()
        {
            PntClass p = new PntClass();
            p.SetCoords(m_dataset.CellSize, m_dataset.CellSize);
            return p;
        }

        public int Count { get { return 1; } }
        public IRasterBand Item(int Index) { return new RasterBandClass(m_dataset); }
    }

    public partial class RasterBandClass : StandInObject, IRasterBand
    {
        private readonly RasterDatasetClass m_dataset;
        internal RasterBandClass(RasterDatasetClass d) { m_dataset = d; }
        public IRasterStatistics Statistics { get { RasterStatisticsClass s = new RasterStatisticsClass(m_dataset); s.Recalculate(); return s; } }
        /// <summary>
        /// Does nothing in this stub, because Statistics recomputes from the pixel values on every
        /// read; in ArcObjects the statistics come from what ComputeStatsAndHist has stored.
        /// </summary>
        public void ComputeStatsAndHist() { }
    }

    /// <summary>Statistics of the non-NoData pixels.</summary>
    public partial class RasterStatisticsClass : StandInObject, IRasterStatistics
    {
        private readonly RasterDatasetClass m_dataset;
        internal RasterStatisticsClass(RasterDatasetClass d) { m_dataset = d; }
        public double Minimum { get; private set; }
        public double Maximum { get; private set; }
        public double Mean { get; private set; }
        public double StandardDeviation { get; private set; }
        public bool IsValid { get; private set; }

        public void Recalculate()
        {
            double[] v = m_dataset.Values.Cast<double>().Where(x => x != m_dataset.NoData && !double.IsNaN(x)).ToArray();
            IsValid = v.Length > 0;
            if (!IsValid) return;
            Minimum = v.Min();
            Maximum = v.Max();
            Mean = v.Average();
            double mean = Mean;
            StandardDeviation = Math.Sqrt(v.Sum(x => (x - mean) * (x - mean)) / v.Length);
        }
    }
}
