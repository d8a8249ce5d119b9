// Stand-in for the ArcObjects carto members the analysis engines call (esriCarto / esriCartoUI /
// esriControls / stdole): display tables of layers and stand-alone tables (search and select through
// the layer, display joins that build the joined class, see Geodatabase.Tools.cs), table selections,
// class-breaks and raster classify/stretch renderers (breaks, labels and symbols; a feature or value
// finds its class), legend infos, text/group/surround elements and legends, map frame bounds, the
// page, annotation layers over annotation classes, fonts. Elements and symbols hold what is set on
// them; sizes are measured from the text and the point size.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace stdole
{
    public partial interface IFontDisp
    {
        string Name { get; set; }
        decimal Size { get; set; }
        bool Bold { get; set; }
        bool Italic { get; set; }
        bool Underline { get; set; }
        bool Strikethrough { get; set; }
    }

    [ComImport, Guid("BEF6E003-A874-101A-8BBA-00AA00300CAB"), CoClass(typeof(StdFontClass))]
    public partial interface StdFont : IFontDisp { }

    /// <summary>A font description (name, size in points, style).</summary>
    public partial class StdFontClass : ESRI.ArcGIS.StandInObject, StdFont
    {
        public string Name { get; set; } = "MS Sans Serif";
        public decimal Size { get; set; } = 8.25m;
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool Underline { get; set; }
        public bool Strikethrough { get; set; }
    }
}

namespace ESRI.ArcGIS.Display
{
    public partial interface ITextSymbol : ISymbol
    {
        stdole.IFontDisp Font { get; set; }
        IColor Color { get; set; }
        double Size { get; set; }
        string Text { get; set; }
        double Angle { get; set; }
    }

    [ComImport, Guid("7C1E5B3A-9D2F-4E64-8A1B-3F6C2D9E5A17"), CoClass(typeof(TextSymbolClass))]
    public partial interface TextSymbol : ITextSymbol { }

    public partial class TextSymbolClass : SymbolBase, TextSymbol
    {
        private stdole.IFontDisp m_font = new stdole.StdFontClass { Name = "Arial", Size = 10 };
        private double m_size = 10;

        /// <summary>The font; its size follows the symbol size.</summary>
        public stdole.IFontDisp Font { get { return m_font; } set { m_font = value; if (value != null) m_size = (double)value.Size; } }
        public double Size { get { return m_size; } set { m_size = value; if (m_font != null) m_font.Size = (decimal)value; } }
        public IColor Color { get; set; } = RgbColorClass.FromRgb(0, 0, 0);
        public string Text { get; set; }
        public double Angle { get; set; }
    }
}

namespace ESRI.ArcGIS.Geometry
{
    public partial interface ITransform2D
    {
        void Move(double dx, double dy);
    }

    [ComImport, Guid("3B5D8F1A-6C2E-4A97-B1D3-8E4F2A6C9B51"), CoClass(typeof(ProjectedCoordinateSystemClass))]
    public partial interface ProjectedCoordinateSystem : IProjectedCoordinateSystem { }

    public partial class ProjectedCoordinateSystemClass : ProjectedCoordinateSystem { }

    public partial interface IPolycurve
    {
        void GetSubcurve(double fromDistance, double toDistance, bool asRatio, out ICurve outSubcurve);
    }

    public partial class PartsGeometry
    {
        /// <summary>The part of the curve between two distances along it (ratios of the length when asRatio).</summary>
        public void GetSubcurve(double fromDistance, double toDistance, bool asRatio, out ICurve outSubcurve)
        {
            NetTopologySuite.Geometries.Geometry g = ToNts();
            double length = g.Length;
            if (asRatio)
            {
                fromDistance *= length;
                toDistance *= length;
            }
            fromDistance = Math.Max(0, Math.Min(length, fromDistance));
            toDistance = Math.Max(fromDistance, Math.Min(length, toDistance));
            NetTopologySuite.Geometries.Geometry part = new NetTopologySuite.LinearReferencing.LengthIndexedLine(g).ExtractLine(fromDistance, toDistance);
            PolylineClass result = new PolylineClass();
            result.SetFromNts(part);
            result.SpatialReference = m_spatialReference;
            outSubcurve = result;
        }
    }

    public abstract partial class GeometryBase : ITransform2D
    {
        /// <summary>Moves every coordinate by (dx, dy).</summary>
        public virtual void Move(double dx, double dy)
        {
            if (IsEmpty) return;
            IEnvelope env = this as IEnvelope;
            if (env != null)
            {
                env.Offset(dx, dy);
                return;
            }
            SetFromNts(NetTopologySuite.Geometries.Utilities.AffineTransformation.TranslationInstance(dx, dy).Transform(ToNts()));
        }
    }
}

namespace ESRI.ArcGIS.Carto
{
    // ----- display tables -----

    public partial interface IDisplayTable
    {
        ITable DisplayTable { get; }
        ISelectionSet DisplaySelectionSet { get; }
        ICursor SearchDisplayTable(IQueryFilter pQueryFilter, bool Recycling);
        ISelectionSet SelectDisplayTable(IQueryFilter pQueryFilter, esriSelectionType selType, esriSelectionOption selOption, IWorkspace pSelWorkspace);
    }

    public partial interface IDisplayRelationshipClass
    {
        IRelationshipClass RelationshipClass { get; }
        esriJoinType JoinType { get; }
        void DisplayRelationshipClass(IRelationshipClass relClass, esriJoinType JoinType);
    }

    public partial interface IFeatureRenderer
    {
        bool CanRender(IFeatureClass featClass, IDisplay Display);
        ISymbol get_SymbolByFeature(IFeature Feature);
    }

    public partial interface IGeoFeatureLayer
    {
        IFeatureRenderer Renderer { get; set; }
        IFeatureCursor SearchDisplayFeatures(IQueryFilter queryFilter, bool recycling);
    }

    /// <summary>
    /// The layer's display table is its feature class, or the joined class once a display join is
    /// made (then DisplayFeatureClass and the layer's fields are those of the joined class).
    /// </summary>
    public partial class FeatureLayerClass : IDisplayTable, IDisplayRelationshipClass
    {
        private IFeatureClass m_displayFc;
        private IRelationshipClass m_relationship;
        private esriJoinType m_joinType;

        public IFeatureRenderer Renderer { get; set; }
        public IRelationshipClass RelationshipClass { get { return m_relationship; } }
        public esriJoinType JoinType { get { return m_joinType; } }

        public void DisplayRelationshipClass(IRelationshipClass relClass, esriJoinType JoinType)
        {
            m_relationship = relClass;
            m_joinType = JoinType;
            m_displayFc = relClass == null ? null : JoinedClasses.Join(m_fc, relClass, JoinType);
            IFeatureClass shown = m_displayFc ?? m_fc;
            m_fieldInfos = shown == null ? null : new TableFieldsHelper(shown.Fields);
        }

        public ITable DisplayTable { get { return (ITable)DisplayFeatureClass; } }

        public ISelectionSet DisplaySelectionSet
        {
            get
            {
                ISelectionSet s = SelectionSet;
                if (m_displayFc == null || s == null) return s;
                return new SelectionSetClass((TableClass)m_displayFc, ((SelectionSetClass)s).Oids);
            }
        }

        public ICursor SearchDisplayTable(IQueryFilter pQueryFilter, bool Recycling)
        {
            if (m_displayFc == null) return (ICursor)Search(pQueryFilter, Recycling);
            return (ICursor)m_displayFc.Search(WithDefinition(pQueryFilter), Recycling);
        }

        public ISelectionSet SelectDisplayTable(IQueryFilter pQueryFilter, esriSelectionType selType, esriSelectionOption selOption, IWorkspace pSelWorkspace)
        {
            IFeatureClass fc = DisplayFeatureClass;
            ISelectionSet found = fc.Select(WithDefinition(pQueryFilter), selType, selOption, pSelWorkspace);
            if (DefinitionSelectionSet != null && m_displayFc == null)
            {
                found.Combine(DefinitionSelectionSet, esriSetOperation.esriSetIntersection, out found);
            }
            return found;
        }

        public IFeatureCursor SearchDisplayFeatures(IQueryFilter queryFilter, bool recycling)
        {
            return (IFeatureCursor)SearchDisplayTable(queryFilter, recycling);
        }
    }

    public partial interface ITableSelection
    {
        ISelectionSet SelectionSet { get; set; }
        void Clear();
        void SelectRows(IQueryFilter Filter, esriSelectionResultEnum Method, bool justOne);
        void SelectionChanged();
    }

    public partial class StandaloneTableClass : ITableSelection, IDisplayTable
    {
        private ISelectionSet m_selection;

        public ISelectionSet SelectionSet
        {
            get
            {
                if (m_selection == null && m_table != null) m_selection = m_table.Select(null, esriSelectionType.esriSelectionTypeIDSet, esriSelectionOption.esriSelectionOptionEmpty, null);
                return m_selection;
            }
            set { m_selection = value; }
        }

        public void Clear() { m_selection = null; }
        /// <summary>
        /// Does nothing here, unlike ArcObjects, where ITableSelection.SelectionChanged fires the
        /// table's selection-changed event, so no listener hears of a selection made through this
        /// table.
        /// </summary>
        public void SelectionChanged() { }

        private IQueryFilter WithDefinition(IQueryFilter filter)
        {
            if (string.IsNullOrEmpty(DefinitionExpression)) return filter;
            IQueryFilter f = filter == null ? new QueryFilterClass() : (IQueryFilter)((IClone)filter).Clone();
            f.WhereClause = string.IsNullOrEmpty(f.WhereClause) ? DefinitionExpression : "(" + f.WhereClause + ") AND (" + DefinitionExpression + ")";
            return f;
        }

        public void SelectRows(IQueryFilter Filter, esriSelectionResultEnum Method, bool justOne)
        {
            ISelectionSet found = SelectDisplayTable(Filter, esriSelectionType.esriSelectionTypeIDSet, justOne ? esriSelectionOption.esriSelectionOptionOnlyOne : esriSelectionOption.esriSelectionOptionNormal, null);
            ISelectionSet current = SelectionSet, result;
            switch (Method)
            {
                case esriSelectionResultEnum.esriSelectionResultAdd: current.Combine(found, esriSetOperation.esriSetUnion, out result); break;
                case esriSelectionResultEnum.esriSelectionResultSubtract: current.Combine(found, esriSetOperation.esriSetDifference, out result); break;
                case esriSelectionResultEnum.esriSelectionResultAnd: current.Combine(found, esriSetOperation.esriSetIntersection, out result); break;
                case esriSelectionResultEnum.esriSelectionResultXOR: current.Combine(found, esriSetOperation.esriSetSymDifference, out result); break;
                default: result = found; break;
            }
            m_selection = result;
        }

        public ITable DisplayTable { get { return m_table; } }
        public ISelectionSet DisplaySelectionSet { get { return SelectionSet; } }
        public ICursor SearchDisplayTable(IQueryFilter pQueryFilter, bool Recycling) { return m_table.Search(WithDefinition(pQueryFilter), Recycling); }

        public ISelectionSet SelectDisplayTable(IQueryFilter pQueryFilter, esriSelectionType selType, esriSelectionOption selOption, IWorkspace pSelWorkspace)
        {
            ISelectionSet found = m_table.Select(WithDefinition(pQueryFilter), selType, selOption, pSelWorkspace);
            if (DefinitionSelectionSet != null) found.Combine(DefinitionSelectionSet, esriSetOperation.esriSetIntersection, out found);
            return found;
        }
    }

    // ----- legend infos -----

    public partial interface ILegendClass
    {
        string Label { get; set; }
        string Description { get; set; }
        ISymbol Symbol { get; set; }
    }

    public partial class LegendClassClass : StandInObject, ILegendClass
    {
        public string Label { get; set; }
        public string Description { get; set; }
        public ISymbol Symbol { get; set; }
    }

    public partial interface ILegendGroup
    {
        string Heading { get; set; }
        bool Visible { get; set; }
        bool Editable { get; set; }
        int ClassCount { get; }
        ILegendClass get_Class(int Index);
    }

    public partial class LegendGroupClass : StandInObject, ILegendGroup
    {
        internal ClassBreaksRendererClass Renderer;
        private List<ILegendClass> Classes() { return Renderer == null ? m_classes : Renderer.LegendClasses(); }
        public string Heading { get; set; } = "";
        public bool Visible { get; set; } = true;
        public bool Editable { get; set; } = true;
        public int ClassCount { get { return Classes().Count; } }
        public ILegendClass get_Class(int Index) { return Classes()[Index]; }
    }

    public partial interface ILegendInfo
    {
        int LegendGroupCount { get; }
        ILegendGroup get_LegendGroup(int Index);
        bool SymbolsAreGraduated { get; set; }
    }

    // ----- class-breaks renderer -----

    public partial interface IClassBreaksRenderer
    {
        string Field { get; set; }
        string NormField { get; set; }
        int BreakCount { get; set; }
        double MinimumBreak { get; set; }
        bool SortClassesAscending { get; set; }
        double get_Break(int Index);
        void set_Break(int Index, double Value);
        string get_Label(int Index);
        void set_Label(int Index, string Label);
        string get_Description(int Index);
        void set_Description(int Index, string Text);
        ISymbol get_Symbol(int Index);
        void set_Symbol(int Index, ISymbol Symbol);
        ISymbol BackgroundSymbol { get; set; }
    }

    public partial interface IClassBreaksUIProperties
    {
        string ColorRamp { get; set; }
        UID Method { get; set; }
        double DeviationInterval { get; set; }
        INumberFormat NumberFormat { get; set; }
        bool ShowClassGaps { get; set; }
        double get_LowBreak(int Index);
        void set_LowBreak(int Index, double Value);
    }

    [ComImport, Guid("CAD64DB5-5C4B-4A7E-B8A7-2E1C5D9F3A60"), CoClass(typeof(ClassBreaksRendererClass))]
    public partial interface ClassBreaksRenderer : IClassBreaksRenderer { }

    /// <summary>
    /// Classes by breaks: class i takes the values above break i-1 (or from the minimum break) up to
    /// break i. Symbols are copied when set, as ArcObjects does.
    /// </summary>
    public partial class ClassBreaksRendererClass : StandInObject, ClassBreaksRenderer, IFeatureRenderer, IClassBreaksUIProperties, ILegendInfo, IClone
    {
        private double[] m_breaks = new double[0];
        private double[] m_lowBreaks = new double[0];
        private string[] m_labels = new string[0];
        private string[] m_descriptions = new string[0];
        private ISymbol[] m_symbols = new ISymbol[0];
        private readonly LegendGroupClass m_group = new LegendGroupClass();

        public ClassBreaksRendererClass()
        {
            m_group.Renderer = this;
        }

        internal List<ILegendClass> LegendClasses()
        {
            return Enumerable.Range(0, BreakCount).Select(i => (ILegendClass)new LegendClassClass { Label = m_labels[i], Description = m_descriptions[i], Symbol = m_symbols[i] }).ToList();
        }

        public string Field { get; set; }
        public string NormField { get; set; }
        public double MinimumBreak { get; set; }
        public bool SortClassesAscending { get; set; } = true;
        public ISymbol BackgroundSymbol { get; set; }
        public string ColorRamp { get; set; }
        public UID Method { get; set; }
        public double DeviationInterval { get; set; }
        public INumberFormat NumberFormat { get; set; }
        public bool ShowClassGaps { get; set; }
        public bool SymbolsAreGraduated { get; set; }
        public int LegendGroupCount { get { return 1; } }
        public ILegendGroup get_LegendGroup(int Index) { if (Index != 0) throw new ArgumentOutOfRangeException("Index"); return m_group; }

        public int BreakCount
        {
            get { return m_breaks.Length; }
            set
            {
                Array.Resize(ref m_breaks, value);
                Array.Resize(ref m_lowBreaks, value);
                Array.Resize(ref m_labels, value);
                Array.Resize(ref m_descriptions, value);
                Array.Resize(ref m_symbols, value);
            }
        }

        public double get_Break(int Index) { return m_breaks[Index]; }
        public void set_Break(int Index, double Value) { m_breaks[Index] = Value; }
        public string get_Label(int Index) { return m_labels[Index]; }
        public void set_Label(int Index, string Label) { m_labels[Index] = Label; }
        public string get_Description(int Index) { return m_descriptions[Index]; }
        public void set_Description(int Index, string Text) { m_descriptions[Index] = Text; }
        public ISymbol get_Symbol(int Index) { return m_symbols[Index]; }
        public void set_Symbol(int Index, ISymbol Symbol) { m_symbols[Index] = Symbol is IClone ? (ISymbol)((IClone)Symbol).Clone() : Symbol; }
        public double get_LowBreak(int Index) { return m_lowBreaks[Index]; }
        public void set_LowBreak(int Index, double Value) { m_lowBreaks[Index] = Value; }

        public bool CanRender(IFeatureClass featClass, IDisplay Display) { return featClass != null && featClass.FindField(Field) >= 0; }

        /// <summary>The class of a value: the first class whose break is not below it; -1 below the minimum or above the last break.</summary>
        public int ClassOf(double value)
        {
            if (m_breaks.Length == 0 || value < MinimumBreak) return -1;
            for (int i = 0; i < m_breaks.Length; i++)
            {
                if (value <= m_breaks[i]) return i;
            }
            return -1;
        }

        /// <summary>The symbol of the feature's class (the value of Field, divided by NormField when set).</summary>
        public ISymbol get_SymbolByFeature(IFeature Feature)
        {
            int f = Feature.Fields.FindField(Field);
            if (f < 0) return null;
            object v = Feature.get_Value(f);
            if (v == null || v is DBNull) return BackgroundSymbol;
            double value = Convert.ToDouble(v);
            if (!string.IsNullOrEmpty(NormField))
            {
                int n = Feature.Fields.FindField(NormField);
                object d = n < 0 ? null : Feature.get_Value(n);
                if (d == null || d is DBNull || Convert.ToDouble(d) == 0) return BackgroundSymbol;
                value /= Convert.ToDouble(d);
            }
            int c = ClassOf(value);
            return c < 0 ? BackgroundSymbol : m_symbols[c];
        }

        public IClone Clone() { return (IClone)ObjectGraph.DeepCopy(this); }
        public void Assign(IClone src) { ObjectGraph.CopyInto(src, this); }
        /// <summary>
        /// Objects count as equal here only when they are the same object, unlike ArcObjects, where
        /// IClone.IsEqual compares properties, so a fresh clone equals its source there but not
        /// here.
        /// </summary>
        public bool IsEqual(IClone other) { return ReferenceEquals(this, other); }
        public bool IsIdentical(IClone other) { return ReferenceEquals(this, other); }
    }

    // ----- raster renderers -----

    public partial interface IRasterClassifyColorRampRenderer
    {
        int ClassCount { get; set; }
        bool SortClassesAscending { get; set; }
        double get_Break(int Index);
        void set_Break(int Index, double Value);
        string get_Label(int Index);
        void set_Label(int Index, string Label);
        ISymbol get_Symbol(int Index);
        void set_Symbol(int Index, ISymbol Symbol);
    }

    public partial interface IRasterClassifyUIProperties
    {
        string ColorRamp { get; set; }
        bool ShowClassGaps { get; set; }
        UID ClassificationMethod { get; set; }
    }

    public partial interface IRasterDisplayProps
    {
        IColor NoDataColor { get; set; }
        int TransparencyValue { get; set; }
    }

    [ComImport, Guid("9C2E5A7D-3B1F-4D68-A4C9-7E2B6D1F8A35"), CoClass(typeof(RasterClassifyColorRampRendererClass))]
    public partial interface RasterClassifyColorRampRenderer : IRasterClassifyColorRampRenderer { }

    /// <summary>
    /// Classifies the raster's pixels (NoData left out) by natural breaks into ClassCount classes on
    /// Update; ClassCount drops to the number of distinct values when there are fewer. Breaks run
    /// upwards (break 0 is the minimum, break i the top of class i-1); with SortClassesAscending false
    /// symbol and label 0 belong to the highest class.
    /// </summary>
    public partial class RasterClassifyColorRampRendererClass : StandInObject, RasterClassifyColorRampRenderer, IRasterRenderer, IRasterClassifyUIProperties, IRasterDisplayProps
    {
        private int m_classCount = 5;
        private int m_classifiedCount = -1;
        private IRaster m_classifiedRaster;
        private double[] m_breaks = new double[0];
        private string[] m_labels = new string[0];
        private ISymbol[] m_symbols = new ISymbol[0];

        public IRaster Raster { get; set; }
        public bool SortClassesAscending { get; set; } = true;
        public string ColorRamp { get; set; }
        public bool ShowClassGaps { get; set; }
        public UID ClassificationMethod { get; set; }
        public IColor NoDataColor { get; set; }
        public int TransparencyValue { get; set; }

        public int ClassCount
        {
            get { return m_classCount; }
            set { m_classCount = value; Resize(); }
        }

        private void Resize()
        {
            Array.Resize(ref m_breaks, m_classCount + 1);
            Array.Resize(ref m_labels, m_classCount);
            Array.Resize(ref m_symbols, m_classCount);
        }

        public void Update()
        {
            if (Raster == null || (m_classifiedCount == m_classCount && ReferenceEquals(m_classifiedRaster, Raster))) return;
            DataSourcesRaster.RasterDatasetClass ds = ((DataSourcesRaster.RasterClass)Raster).Dataset;
            List<double> values = new List<double>();
            foreach (double v in ds.Values)
            {
                if (v != ds.NoData && !double.IsNaN(v)) values.Add(v);
            }
            int n = m_classCount;
            // ClassificationMethod is never read: the breaks here are always natural breaks,
            // unlike ArcObjects, where Update classifies by the method that UID names.
            double[] breaks = ClassBreaksMath.NaturalBreaks(values, ref n);
            m_classCount = n;
            Resize();
            for (int i = 0; i < m_breaks.Length; i++) m_breaks[i] = i < breaks.Length ? breaks[i] : breaks[breaks.Length - 1];
            m_classifiedCount = m_classCount;
            m_classifiedRaster = Raster;
        }

        public double get_Break(int Index) { return m_breaks[Index]; }
        public void set_Break(int Index, double Value) { m_breaks[Index] = Value; }
        public string get_Label(int Index) { return m_labels[Index]; }
        public void set_Label(int Index, string Label) { m_labels[Index] = Label; }
        public ISymbol get_Symbol(int Index) { return m_symbols[Index]; }
        public void set_Symbol(int Index, ISymbol Symbol) { m_symbols[Index] = Symbol is IClone ? (ISymbol)((IClone)Symbol).Clone() : Symbol; }

        /// <summary>The symbol index of a pixel value (-1 for NoData or outside the breaks).</summary>
        public int SymbolIndexOf(double value)
        {
            if (m_breaks.Length < 2 || value < m_breaks[0]) return -1;
            for (int c = 0; c < m_classCount; c++)
            {
                if (value <= m_breaks[c + 1]) return SortClassesAscending ? c : m_classCount - 1 - c;
            }
            return -1;
        }
    }

    public partial interface IRasterStretchColorRampRenderer
    {
        string ColorScheme { get; set; }
    }

    public partial interface IRasterStretch
    {
        bool Background { get; set; }
        IColor BackgroundColor { get; set; }
    }

    public partial class RasterStretchColorRampRendererClass : IRasterDisplayProps
    {
        public string ColorScheme { get; set; }
        public bool Background { get; set; }
        public IColor BackgroundColor { get; set; }
        public IColor NoDataColor { get; set; }
        public int TransparencyValue { get; set; }
    }

    // ----- elements -----

    public partial interface IElement
    {
        void QueryBounds(IDisplay Display, IEnvelope Bounds);
        void Activate(IDisplay Display);
        void Deactivate();
    }

    public partial interface IElementProperties
    {
        string Name { get; set; }
        object CustomProperty { get; set; }
    }

    public partial interface IElementProperties3 : IElementProperties
    {
        double ReferenceScale { get; set; }
        bool AutoTransform { get; set; }
    }

    public abstract partial class ElementBase : IElementProperties3, ITransform2D, IClone
    {
        public string Name { get; set; }
        public object CustomProperty { get; set; }
        public double ReferenceScale { get; set; }
        public bool AutoTransform { get; set; } = true;
        internal IDisplay ActiveDisplay;

        /// <summary>The envelope of the element's geometry.</summary>
        public virtual void QueryBounds(IDisplay Display, IEnvelope Bounds)
        {
            if (Geometry == null || Geometry.IsEmpty) { Bounds.SetEmpty(); return; }
            Geometry.QueryEnvelope(Bounds);
        }

        public void Activate(IDisplay Display) { ActiveDisplay = Display; }
        public void Deactivate() { ActiveDisplay = null; }
        public virtual void Move(double dx, double dy) { if (Geometry is ITransform2D) ((ITransform2D)Geometry).Move(dx, dy); }
        public IClone Clone() { return (IClone)ObjectGraph.DeepCopy(this); }
        public void Assign(IClone src) { ObjectGraph.CopyInto(src, this); }
        /// <summary>
        /// Equal here only when it is the same object, unlike ArcObjects, where IClone.IsEqual
        /// compares the elements' properties, so a clone is not equal to its source here.
        /// </summary>
        public bool IsEqual(IClone other) { return ReferenceEquals(this, other); }
        public bool IsIdentical(IClone other) { return ReferenceEquals(this, other); }
    }

    public partial interface ITextElement
    {
        string Text { get; set; }
        ITextSymbol Symbol { get; set; }
        bool ScaleText { get; set; }
    }

    [ComImport, Guid("5E8A1C3D-2F7B-4A96-9D1E-4B3C7F2A8E61"), CoClass(typeof(TextElementClass))]
    public partial interface TextElement : ITextElement { }

    /// <summary>Text at a point (or along a line); its bounds come from the text and the point size.</summary>
    public partial class TextElementClass : ElementBase, TextElement
    {
        private ITextSymbol m_symbol = new TextSymbolClass();
        public string Text { get; set; } = "";
        public ITextSymbol Symbol { get { return m_symbol; } set { m_symbol = value == null ? null : (ITextSymbol)((IClone)value).Clone(); } }
        public bool ScaleText { get; set; }

        /// <summary>Text size in points: about half the point size per character across, 1.2 times it per line down.</summary>
        internal void SizeInPoints(out double width, out double height)
        {
            double size = m_symbol == null ? 10 : m_symbol.Size;
            string[] lines = (Text ?? "").Replace("\r", "").Split('\n');
            // Sizes are estimated from character counts, unlike ArcObjects, which measures the
            // text in its font; a 10-point symbol with the lines "ab" and "abcd" gives 4 × 10 ×
            // 0.5 = 20 points across and 2 × 10 × 1.2 = 24 points down.
            width = lines.Max(l => l.Length) * size * 0.5;
            height = lines.Length * size * 1.2;
        }

        public override void QueryBounds(IDisplay Display, IEnvelope Bounds)
        {
            if (Geometry == null || Geometry.IsEmpty) { Bounds.SetEmpty(); return; }
            IEnvelope g = Geometry.Envelope;
            double w, h;
            SizeInPoints(out w, out h);
            double mw = Display == null ? w : Display.DisplayTransformation.FromPoints(w);
            double mh = Display == null ? h : Display.DisplayTransformation.FromPoints(h);
            double cx = (g.XMin + g.XMax) / 2, cy = (g.YMin + g.YMax) / 2;
            // The box is centred on the geometry whatever the symbol's alignment or angle, unlike
            // ArcObjects, which places the text by its horizontal and vertical alignment and turns
            // its bounds with the angle.
            Bounds.PutCoords(cx - mw / 2, cy - mh / 2, cx + mw / 2, cy + mh / 2);
        }
    }

    public partial interface IGroupElement
    {
        int ElementCount { get; }
        IElement get_Element(int Index);
        void AddElement(IElement Element);
        void ClearElements();
    }

    [ComImport, Guid("8B4D2F6A-1C9E-4E37-A5B2-6D1F3C8E9A42"), CoClass(typeof(GroupElementClass))]
    public partial interface GroupElement : IGroupElement { }

    /// <summary>A group of elements; its bounds are those of its members.</summary>
    public partial class GroupElementClass : ElementBase, GroupElement
    {
        private readonly List<IElement> m_elements = new List<IElement>();
        public int ElementCount { get { return m_elements.Count; } }
        public IElement get_Element(int Index) { return m_elements[Index]; }
        public void AddElement(IElement Element) { m_elements.Add(Element); }
        public void ClearElements() { m_elements.Clear(); }

        public override void QueryBounds(IDisplay Display, IEnvelope Bounds)
        {
            Bounds.SetEmpty();
            foreach (IElement e in m_elements)
            {
                EnvelopeClass b = new EnvelopeClass();
                e.QueryBounds(Display, b);
                if (!b.IsEmpty) Bounds.Union(b);
            }
        }

        public override void Move(double dx, double dy)
        {
            foreach (IElement e in m_elements)
            {
                if (e is ITransform2D) ((ITransform2D)e).Move(dx, dy);
            }
        }
    }

    // ----- map frames, surrounds and legends -----

    public enum esriExtentTypeEnum
    {
        esriExtentDefault = 0,
        esriExtentScale = 1,
        esriExtentBounds = 2
    }

    public partial interface IBorder
    {
        double Gap { get; set; }
    }

    public partial interface IMapFrame
    {
        esriExtentTypeEnum ExtentType { get; set; }
        IEnvelope MapBounds { get; set; }
        IBorder Border { get; set; }
        IMapSurroundFrame CreateSurroundFrame(UID CLSID, object optionalStyle);
    }

    public partial class MapFrameClass
    {
        private IEnvelope m_mapBounds;
        public esriExtentTypeEnum ExtentType { get; set; }
        public IBorder Border { get; set; }

        /// <summary>The map area the frame shows (the map's extent until bounds are set).</summary>
        public IEnvelope MapBounds
        {
            get
            {
                IEnvelope e = m_mapBounds ?? (Map is IActiveView ? ((IActiveView)Map).Extent : new EnvelopeClass());
                return (IEnvelope)((IClone)e).Clone();
            }
            set { m_mapBounds = value == null ? null : (IEnvelope)((IClone)value).Clone(); }
        }

        /// <summary>A surround frame holding a new surround of the class the UID names (a legend for "esriCarto.Legend").</summary>
        public IMapSurroundFrame CreateSurroundFrame(UID CLSID, object optionalStyle)
        {
            string what = Convert.ToString(CLSID == null ? null : CLSID.Value) ?? "";
            // Every surround but a legend is refused here, unlike ArcObjects, where
            // CreateSurroundFrame makes whatever map surround the CLSID names, such as a north
            // arrow or scale bar; any UID value containing "Legend" counts as a legend.
            if (what.IndexOf("Legend", StringComparison.OrdinalIgnoreCase) < 0)
            {
                throw new COMException("Only legends can be made here: " + what, unchecked((int)0x80040154));
            }
            LegendClass legend = new LegendClass { Map = Map };
            legend.AutoAddItems();
            return new MapSurroundFrameClass { MapSurround = legend, MapFrame = this };
        }
    }

    public partial interface IMapSurround
    {
        string Name { get; set; }
        IMap Map { get; set; }
    }

    public partial interface IMapSurroundFrame
    {
        IMapSurround MapSurround { get; set; }
        IMapFrame MapFrame { get; set; }
    }

    public partial class MapSurroundFrameClass : ElementBase, IMapSurroundFrame
    {
        public IMapSurround MapSurround { get; set; }
        public IMapFrame MapFrame { get; set; }
    }

    public partial interface IQuerySize
    {
        void QuerySize(ref double widthPoints, ref double heightPoints);
    }

    public partial interface ILegendItem
    {
        ILayer Layer { get; set; }
        bool ShowHeading { get; set; }
        bool ShowLayerName { get; set; }
        bool ShowLabels { get; set; }
    }

    public partial class LegendItemClass : StandInObject, ILegendItem
    {
        public ILayer Layer { get; set; }
        public bool ShowHeading { get; set; } = true;
        public bool ShowLayerName { get; set; } = true;
        public bool ShowLabels { get; set; } = true;
    }

    public partial interface ILegendFormat
    {
        ITextSymbol TitleSymbol { get; set; }
        bool ShowTitle { get; set; }
    }

    public partial class LegendFormatClass : StandInObject, ILegendFormat
    {
        private ITextSymbol m_title = new TextSymbolClass { Size = 14 };
        public ITextSymbol TitleSymbol { get { return m_title; } set { m_title = value; } }
        public bool ShowTitle { get; set; } = true;
    }

    public partial interface ILegend : IMapSurround
    {
        string Title { get; set; }
        int ItemCount { get; }
        ILegendItem get_Item(int Index);
        void AddItem(ILegendItem Item);
        void RemoveItem(int Index);
        void ClearItems();
        ILegendFormat Format { get; set; }
    }

    /// <summary>A legend: one item per layer of the map (in drawing order); its size is measured from the items' classes.</summary>
    public partial class LegendClass : StandInObject, ILegend, IQuerySize
    {
        private readonly List<ILegendItem> m_items = new List<ILegendItem>();
        public string Name { get; set; } = "Legend";
        public string Title { get; set; } = "Legend";
        public IMap Map { get; set; }
        public ILegendFormat Format { get; set; } = new LegendFormatClass();
        public int ItemCount { get { return m_items.Count; } }
        public ILegendItem get_Item(int Index) { return m_items[Index]; }
        public void AddItem(ILegendItem Item) { m_items.Add(Item); }
        public void RemoveItem(int Index) { m_items.RemoveAt(Index); }
        public void ClearItems() { m_items.Clear(); }

        internal void AutoAddItems()
        {
            if (Map == null) return;
            for (int i = 0; i < Map.LayerCount; i++) m_items.Add(new LegendItemClass { Layer = Map.get_Layer(i) });
        }

        /// <summary>The labels the legend shows for an item (its renderer's classes).</summary>
        internal static List<string> LabelsOf(ILegendItem item)
        {
            List<string> labels = new List<string>();
            IGeoFeatureLayer gl = item.Layer as IGeoFeatureLayer;
            ILegendInfo info = gl == null ? null : gl.Renderer as ILegendInfo;
            if (info == null) return labels;
            for (int g = 0; g < info.LegendGroupCount; g++)
            {
                ILegendGroup group = info.get_LegendGroup(g);
                for (int c = 0; c < group.ClassCount; c++) labels.Add(group.get_Class(c).Label ?? "");
            }
            return labels;
        }

        /// <summary>Title line plus one 14-point line per heading, layer name and class; width from the longest text.</summary>
        public void QuerySize(ref double widthPoints, ref double heightPoints)
        {
            double titleSize = Format.TitleSymbol == null ? 14 : Format.TitleSymbol.Size;
            double height = Format.ShowTitle ? titleSize * 1.2 : 0;
            double width = Format.ShowTitle ? (Title ?? "").Length * titleSize * 0.5 : 0;
            foreach (ILegendItem item in m_items)
            {
                // Layer names take 5 points per character and class labels 24 points plus 5 per
                // character (a label "Low" needs 39), estimates unlike ArcObjects, which measures
                // the drawn legend with its fonts and patches; ShowHeading and ShowLabels are not
                // read here.
                if (item.ShowLayerName && item.Layer != null) { height += 14; width = Math.Max(width, item.Layer.Name.Length * 5); }
                foreach (string label in LabelsOf(item))
                {
                    height += 14;
                    width = Math.Max(width, 24 + label.Length * 5);
                }
            }
            widthPoints = width;
            heightPoints = height;
        }
    }

    // ----- page -----

    public partial interface IPage
    {
        esriUnits Units { get; set; }
        void PutCustomSize(double Width, double Height);
        void QuerySize(out double Width, out double Height);
    }

    /// <summary>The page of a page layout; its size is the layout's extent (in centimetres unless set).</summary>
    public partial class PageClass : StandInObject, IPage
    {
        internal PageLayoutClass Layout;
        public esriUnits Units { get; set; } = esriUnits.esriCentimeters;

        public void PutCustomSize(double Width, double Height)
        {
            EnvelopeClass e = new EnvelopeClass();
            e.PutCoords(0, 0, Width, Height);
            Layout.Extent = e;
        }

        public void QuerySize(out double Width, out double Height)
        {
            IEnvelope e = Layout.FullExtent;
            Width = e.Width;
            Height = e.Height;
        }
    }

    public partial interface IPageLayout
    {
        IPage Page { get; }
    }

    public partial class PageLayoutClass
    {
        private PageClass m_page;
        public IPage Page { get { return m_page ?? (m_page = new PageClass { Layout = this }); } }
    }

    // ----- annotation -----

    public partial interface IAnnotationLayer
    {
    }

    /// <summary>A layer over an annotation class: each feature holds its text element in the Element field.</summary>
    public partial class FDOGraphicsLayerClass : FeatureLayerClass, IAnnotationLayer
    {
    }

    public partial interface IAnnotationFeature
    {
        IElement Annotation { get; set; }
        int LinkedFeatureID { get; set; }
    }

    public partial interface IAnnotationFeature2 : IAnnotationFeature
    {
        int AnnotationClassID { get; set; }
    }

    public partial interface IAnnotationLayerFactory
    {
        IAnnotationLayer OpenAnnotationLayer(IFeatureWorkspace pWorkspace, IFeatureDataset pFeatureDataset, string annotationFeatureClassName);
    }

    [ComImport, Guid("4A2C7E9B-5D1F-4B63-8E2A-9C6D3F1B7E58"), CoClass(typeof(FDOGraphicsLayerFactoryClass))]
    public partial interface FDOGraphicsLayerFactory : IAnnotationLayerFactory { }

    public partial class FDOGraphicsLayerFactoryClass : StandInObject, FDOGraphicsLayerFactory
    {
        public IAnnotationLayer OpenAnnotationLayer(IFeatureWorkspace pWorkspace, IFeatureDataset pFeatureDataset, string annotationFeatureClassName)
        {
            IFeatureClass fc = pWorkspace.OpenFeatureClass(annotationFeatureClassName);
            if (fc.FeatureType != esriFeatureType.esriFTAnnotation && fc.FindField("Element") < 0)
            {
                throw new COMException(annotationFeatureClassName + " is not an annotation class.", unchecked((int)0x80040351));
            }
            FDOGraphicsLayerClass layer = new FDOGraphicsLayerClass();
            layer.FeatureClass = fc;
            return layer;
        }
    }
}

namespace ESRI.ArcGIS.Geodatabase
{
    public partial class RowClass : Carto.IAnnotationFeature2
    {
        private int AnnotationField(string name) { return m_table.FindField(name); }

        /// <summary>The text element an annotation feature holds (its Element field).</summary>
        public Carto.IElement Annotation
        {
            get { int i = AnnotationField("Element"); return i < 0 ? null : get_Value(i) as Carto.IElement; }
            set { int i = AnnotationField("Element"); if (i >= 0) m_values[i] = value; }
        }

        public int LinkedFeatureID
        {
            get { int i = AnnotationField("FeatureID"); object v = i < 0 ? null : get_Value(i); return v == null || v is DBNull ? -1 : Convert.ToInt32(v); }
            set { int i = AnnotationField("FeatureID"); if (i >= 0) set_Value(i, value); }
        }

        public int AnnotationClassID
        {
            get { int i = AnnotationField("AnnotationClassID"); object v = i < 0 ? null : get_Value(i); return v == null || v is DBNull ? 0 : Convert.ToInt32(v); }
            set { int i = AnnotationField("AnnotationClassID"); if (i >= 0) set_Value(i, value); }
        }
    }
}

namespace ESRI.ArcGIS.Controls
{
    public enum esriControlsBorderStyle
    {
        esriNoBorder = 0,
        esriBorder = 1
    }

    public partial class AxPageLayoutControl : ISupportInitialize
    {
        public esriControlsBorderStyle BorderStyle { get; set; } = esriControlsBorderStyle.esriBorder;
        public Carto.IPage Page { get { return m_pageLayout.Page; } }
        public IEnvelope Extent { get { return m_pageLayout.Extent; } set { m_pageLayout.Extent = value; } }

        /// <summary>The saved control state of the designer (none is kept here).</summary>
        public System.Windows.Forms.AxHost.State OcxState { get; set; }

        public void BeginInit() { }
        public void EndInit() { }
    }
}
