// Stand-in for the ArcObjects data classification and histogram objects (esriSystem NaturalBreaks,
// StandardDeviation, EqualInterval, NumericFormat; esriCartoUI TableHistogram): the histogram of a
// table field (distinct values in ascending order with their frequencies, optionally normalised by a
// second field) with its statistics, and the class breaks computed from it (Jenks natural breaks,
// standard-deviation intervals around the mean, equal intervals).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.esriSystem
{
    public partial interface IClassify
    {
        void SetHistogramData(object doubleArrayValues, object longArrayFrequencies);
        void Classify(ref int numClasses);
        object ClassBreaks { get; }
        UID ClassID { get; }
        string MethodName { get; }
    }

    public partial interface IClassifyGEN
    {
        void Classify(object doubleArrayValues, object longArrayFrequencies, ref int numClasses);
        object ClassBreaks { get; }
        UID ClassID { get; }
        string MethodName { get; }
    }

    public partial interface IDeviationInterval
    {
        double DeviationInterval { get; set; }
        double Mean { get; set; }
        double StandardDev { get; set; }
    }

    /// <summary>Common part of the classifications: the histogram data and the breaks (class count + 1 values, minimum first).</summary>
    public abstract partial class ClassifyBase : StandInObject, IClassify, IClassifyGEN
    {
        protected double[] m_values = new double[0];
        protected long[] m_frequencies = new long[0];
        protected double[] m_breaks = new double[0];

        public object ClassBreaks { get { return (double[])m_breaks.Clone(); } }
        public abstract string MethodName { get; }
        protected abstract string ProgId { get; }
        public UID ClassID { get { UIDClass u = new UIDClass(); u.Value = ProgId; return u; } }

        public void SetHistogramData(object doubleArrayValues, object longArrayFrequencies)
        {
            m_values = ((Array)doubleArrayValues).Cast<object>().Select(Convert.ToDouble).ToArray();
            m_frequencies = longArrayFrequencies == null ? m_values.Select(v => 1L).ToArray() : ((Array)longArrayFrequencies).Cast<object>().Select(Convert.ToInt64).ToArray();
        }

        public void Classify(ref int numClasses)
        {
            List<double> data = new List<double>();
            for (int i = 0; i < m_values.Length; i++)
            {
                long n = i < m_frequencies.Length ? m_frequencies[i] : 1;
                for (long k = 0; k < n; k++) data.Add(m_values[i]);
            }
            data.Sort();
            m_breaks = Compute(data, ref numClasses);
        }

        public void Classify(object doubleArrayValues, object longArrayFrequencies, ref int numClasses)
        {
            SetHistogramData(doubleArrayValues, longArrayFrequencies);
            Classify(ref numClasses);
        }

        /// <summary>The breaks for sorted data; may lower numClasses.</summary>
        protected abstract double[] Compute(List<double> sorted, ref int numClasses);
    }

    [ComImport, Guid("62144BE9-E05E-11D1-AAAE-00C04FA334B3"), CoClass(typeof(NaturalBreaksClass))]
    public partial interface NaturalBreaks : IClassifyGEN { }

    public partial class NaturalBreaksClass : ClassifyBase, NaturalBreaks
    {
        public override string MethodName { get { return "Natural Breaks (Jenks)"; } }
        protected override string ProgId { get { return "esriSystem.NaturalBreaks"; } }
        protected override double[] Compute(List<double> sorted, ref int numClasses) { return ClassBreaksMath.NaturalBreaks(sorted, ref numClasses); }
    }

    [ComImport, Guid("DC6C7C0C-E05E-11D1-AAAE-00C04FA334B3"), CoClass(typeof(EqualIntervalClass))]
    public partial interface EqualInterval : IClassifyGEN { }

    public partial class EqualIntervalClass : ClassifyBase, EqualInterval
    {
        public override string MethodName { get { return "Equal Interval"; } }
        protected override string ProgId { get { return "esriSystem.EqualInterval"; } }

        protected override double[] Compute(List<double> sorted, ref int numClasses)
        {
            if (sorted.Count == 0) { numClasses = 0; return new double[0]; }
            double min = sorted[0], max = sorted[sorted.Count - 1];
            if (min == max) { numClasses = 1; return new[] { min, max }; }
            double[] b = new double[numClasses + 1];
            for (int i = 0; i <= numClasses; i++) b[i] = min + (max - min) * i / numClasses;
            b[numClasses] = max;
            return b;
        }
    }

    /// <summary>
    /// Breaks one DeviationInterval (in standard deviations) apart, centred on the mean (a class
    /// straddles the mean), cut to the data range; the class count follows from the range. Mean and
    /// standard deviation come from the data unless set.
    /// </summary>
    public partial class StandardDeviationClass : ClassifyBase, IDeviationInterval
    {
        private double? m_mean, m_sd;
        public double DeviationInterval { get; set; } = 1;
        public double Mean { get { return m_mean ?? 0; } set { m_mean = value; } }
        public double StandardDev { get { return m_sd ?? 0; } set { m_sd = value; } }
        public override string MethodName { get { return "Standard Deviation"; } }
        protected override string ProgId { get { return "esriSystem.StandardDeviation"; } }

        protected override double[] Compute(List<double> sorted, ref int numClasses)
        {
            if (sorted.Count == 0) { numClasses = 0; return new double[0]; }
            double min = sorted[0], max = sorted[sorted.Count - 1];
            double mean = m_mean ?? sorted.Average();
            double sd = m_sd ?? Math.Sqrt(sorted.Sum(v => (v - mean) * (v - mean)) / sorted.Count);
            double step = sd * (DeviationInterval <= 0 ? 1 : DeviationInterval);
            if (step <= 0 || min == max) { numClasses = 1; return new[] { min, max }; }
            List<double> b = new List<double> { min };
            double k = Math.Floor((min - (mean - step / 2)) / step) + 1;
            for (double x = mean - step / 2 + k * step; x < max; x += step)
            {
                if (x > min) b.Add(x);
            }
            b.Add(max);
            numClasses = b.Count - 1;
            return b.ToArray();
        }
    }

    /// <summary>The classification arithmetic shared by the classes and the raster renderers.</summary>
    public static partial class ClassBreaksMath
    {
        /// <summary>
        /// Jenks natural breaks of the values (any order): numClasses + 1 breaks, the minimum first and
        /// each class's largest value after it. numClasses drops to the number of distinct values when
        /// there are fewer.
        /// </summary>
        public static double[] NaturalBreaks(IEnumerable<double> values, ref int numClasses)
        {
            double[] data = values.OrderBy(v => v).ToArray();
            if (data.Length == 0) { numClasses = 0; return new double[0]; }
            int distinct = data.Distinct().Count();
            int k = Math.Max(1, Math.Min(numClasses, distinct));
            numClasses = k;
            if (k == 1) return new[] { data[0], data[data.Length - 1] };
            // Jenks on the distinct values weighted by their counts.
            double[] v = data.Distinct().ToArray();
            long[] w = v.Select(x => (long)data.Count(d => d == x)).ToArray();
            int n = v.Length;
            double[,] cost = new double[k + 1, n + 1];
            int[,] from = new int[k + 1, n + 1];
            double[] sw = new double[n + 1], swx = new double[n + 1], swxx = new double[n + 1];
            for (int i = 1; i <= n; i++)
            {
                sw[i] = sw[i - 1] + w[i - 1];
                swx[i] = swx[i - 1] + w[i - 1] * v[i - 1];
                swxx[i] = swxx[i - 1] + w[i - 1] * v[i - 1] * v[i - 1];
            }
            Func<int, int, double> ssd = (a, b) =>
            {
                double c = sw[b] - sw[a], s = swx[b] - swx[a];
                return (swxx[b] - swxx[a]) - s * s / c;
            };
            for (int i = 1; i <= n; i++) { cost[1, i] = ssd(0, i); from[1, i] = 0; }
            for (int c = 2; c <= k; c++)
            {
                for (int i = c; i <= n; i++)
                {
                    double best = double.MaxValue;
                    int arg = c - 1;
                    for (int j = c - 1; j < i; j++)
                    {
                        double t = cost[c - 1, j] + ssd(j, i);
                        if (t < best) { best = t; arg = j; }
                    }
                    cost[c, i] = best;
                    from[c, i] = arg;
                }
            }
            double[] breaks = new double[k + 1];
            breaks[0] = v[0];
            int end = n;
            for (int c = k; c >= 1; c--)
            {
                breaks[c] = v[end - 1];
                end = from[c, end];
            }
            return breaks;
        }
    }

    // ----- number formats -----

    public partial interface INumberFormat
    {
        string ValueToString(double Value);
        double StringToValue(string str);
    }

    public partial interface INumericFormat
    {
        int RoundingValue { get; set; }
        bool ShowPlusSign { get; set; }
        bool UseSeparator { get; set; }
        bool ZeroPad { get; set; }
    }

    [ComImport, Guid("7E4F9C3B-2A1D-4E58-B6C2-9D3A5F1E7B84"), CoClass(typeof(NumericFormatClass))]
    public partial interface NumericFormat : INumericFormat { }

    /// <summary>Formats numbers to RoundingValue decimal places.</summary>
    public partial class NumericFormatClass : StandInObject, NumericFormat, INumberFormat
    {
        public int RoundingValue { get; set; } = 6;
        public bool ShowPlusSign { get; set; }
        public bool UseSeparator { get; set; }
        public bool ZeroPad { get; set; }

        public string ValueToString(double Value)
        {
            string s = Math.Round(Value, RoundingValue).ToString((UseSeparator ? "#,0." : "0.") + new string(ZeroPad ? '0' : '#', RoundingValue), CultureInfo.CurrentCulture).TrimEnd(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator.ToCharArray());
            return ShowPlusSign && Value > 0 ? "+" + s : s;
        }

        public double StringToValue(string str) { return double.Parse(str, CultureInfo.CurrentCulture); }
    }
}

namespace ESRI.ArcGIS.Carto
{
    public partial interface ITableHistogram
    {
        ITable Table { get; set; }
        string Field { get; set; }
        string NormField { get; set; }
        bool Sample { get; set; }
    }
}

namespace ESRI.ArcGIS.CartoUI
{
    public partial interface IHistogram
    {
        void GetHistogram(out object doubleArrayValues, out object longArrayFrequencies);
    }

    [ComImport, Guid("3D5E8A1C-7B2F-4C96-A1E3-5F9B2D6C8A47"), CoClass(typeof(TableHistogramClass))]
    public partial interface TableHistogram : Carto.ITableHistogram { }

    /// <summary>
    /// The distinct values of a field (divided by NormField when set; rows with a null or zero
    /// normaliser or a null value are left out) in ascending order with their frequencies, and the
    /// statistics of those values.
    /// </summary>
    public partial class TableHistogramClass : StandInObject, TableHistogram, IHistogram, IStatisticsResults
    {
        public ITable Table { get; set; }
        public string Field { get; set; }
        public string NormField { get; set; }
        /// <summary>
        /// Sample is ignored by this stub, which always reads every row. In ArcObjects it makes the
        /// histogram use a sample of the rows.
        /// </summary>
        public bool Sample { get; set; }

        private List<double> Values()
        {
            List<double> values = new List<double>();
            int f = Table.FindField(Field);
            if (f < 0) throw new COMException("The field " + Field + " was not found.", unchecked((int)0x80040207));
            int n = string.IsNullOrEmpty(NormField) ? -1 : Table.FindField(NormField);
            ICursor c = Table.Search(null, false);
            for (IRow r = c.NextRow(); r != null; r = c.NextRow())
            {
                object v = r.get_Value(f);
                if (v == null || v is DBNull) continue;
                double x = Convert.ToDouble(v, CultureInfo.InvariantCulture);
                if (n >= 0)
                {
                    object d = r.get_Value(n);
                    if (d == null || d is DBNull || Convert.ToDouble(d) == 0) continue;
                    x /= Convert.ToDouble(d);
                }
                values.Add(x);
            }
            return values;
        }

        public void GetHistogram(out object doubleArrayValues, out object longArrayFrequencies)
        {
            List<IGrouping<double, double>> groups = Values().GroupBy(v => v).OrderBy(g => g.Key).ToList();
            doubleArrayValues = groups.Select(g => g.Key).ToArray();
            longArrayFrequencies = groups.Select(g => (long)g.Count()).ToArray();
        }

        public int Count { get { return Values().Count; } }
        public double Minimum { get { List<double> v = Values(); return v.Count == 0 ? 0 : v.Min(); } }
        public double Maximum { get { List<double> v = Values(); return v.Count == 0 ? 0 : v.Max(); } }
        public double Sum { get { return Values().Sum(); } }
        public double Mean { get { List<double> v = Values(); return v.Count == 0 ? 0 : v.Average(); } }

        public double StandardDeviation
        {
            get
            {
                List<double> v = Values();
                if (v.Count == 0) return 0;
                double m = v.Average();
                return Math.Sqrt(v.Sum(x => (x - m) * (x - m)) / v.Count);
            }
        }
    }
}
