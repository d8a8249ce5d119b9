// Stand-in for the ArcObjects layer, renderer, labelling and table members the analysis forms use
// (esriCarto, esriCartoUI, esriDisplay, esriGeoDatabase): layer descriptions and transparency, layer
// definitions (selection layers), selection symbols, the simple and unique-value renderers (symbol per
// feature, computed), renderer property-page class ids, label-engine settings (objects holding what
// is set on them), a random colour ramp (seeded, computed), table capabilities, SQL syntax of a
// workspace, edit operations and the network dataset state. Nothing is drawn.
using System;
using ESRI.ArcGIS.CartoUI;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    public partial interface ITableCapabilities
    {
        bool CanSelect { get; }
    }

    /// <summary>A table can select its rows when it has an ObjectID.</summary>
    public partial class TableClass : ITableCapabilities, IDatasetEdit
    {
        public bool CanSelect { get { return HasOID; } }
        public bool IsBeingEdited() { return Workspace is IWorkspaceEdit && ((IWorkspaceEdit)Workspace).IsBeingEdited(); }
    }

    public partial interface IDatasetEdit
    {
        bool IsBeingEdited();
    }

    public partial interface IEventSource { }

    public enum esriSQLSpecialCharacters
    {
        esriSQL_WildcardManyMatch = 0,
        esriSQL_WildcardSingleMatch = 1,
        esriSQL_DelimitedIdentifierPrefix = 2,
        esriSQL_DelimitedIdentifierSuffix = 3,
        esriSQL_EscapeKeyPrefix = 4,
        esriSQL_EscapeKeySuffix = 5
    }

    public partial interface ISQLSyntax
    {
        string GetSpecialCharacter(esriSQLSpecialCharacters sqlSC);
        int GetSupportedPredicates();
    }

    public partial interface IWorkspaceEdit2 : IWorkspaceEdit
    {
        bool IsInEditOperation { get; }
    }

    /// <summary>Where clauses are evaluated the same way for every workspace kind: % and _ wildcards, double-quoted names.</summary>
    public partial class WorkspaceClass : ISQLSyntax, IWorkspaceEdit2
    {
        private bool m_inEditOperation;

        /// <summary>
        /// Every workspace answers the same characters here, and the escape-key prefix and suffix
        /// fall to the default empty string; in ArcObjects the answer depends on the workspace
        /// type, so a personal geodatabase, for example, gives * and ? as its wildcards.
        /// </summary>
        public string GetSpecialCharacter(esriSQLSpecialCharacters sqlSC)
        {
            switch (sqlSC)
            {
                case esriSQLSpecialCharacters.esriSQL_WildcardManyMatch: return "%";
                case esriSQLSpecialCharacters.esriSQL_WildcardSingleMatch: return "_";
                case esriSQLSpecialCharacters.esriSQL_DelimitedIdentifierPrefix:
                case esriSQLSpecialCharacters.esriSQL_DelimitedIdentifierSuffix: return "\"";
                default: return "";
            }
        }

        /// <summary>All predicates (=, <>, >, <, >=, <=, IS NULL, LIKE, IN, BETWEEN, NOT).</summary>
        public int GetSupportedPredicates() { return 0x7FF; }

        public bool IsInEditOperation { get { return m_inEditOperation; } }
        void IWorkspaceEdit.StartEditOperation() { StartEditOperation(); m_inEditOperation = true; }
        void IWorkspaceEdit.StopEditOperation() { StopEditOperation(); m_inEditOperation = false; }
        void IWorkspaceEdit.AbortEditOperation() { AbortEditOperation(); m_inEditOperation = false; }
    }

    public enum esriNetworkDatasetState
    {
        esriNDSStateNotBuilt = 0,
        esriNDSStateBuilt = 1,
        esriNDSStateBuilding = 2
    }

    public partial interface INetworkDataset
    {
        esriNetworkDatasetState State { get; }
    }
}

namespace ESRI.ArcGIS.Display
{
    public partial interface IRandomColorRamp : IColorRamp
    {
        int Seed { get; set; }
        int StartHue { get; set; }
        int EndHue { get; set; }
        int MinSaturation { get; set; }
        int MaxSaturation { get; set; }
        int MinValue { get; set; }
        int MaxValue { get; set; }
    }

    [ComImport, Guid("3F9A1C6E-7B2D-4E58-9C4A-1E6B8D2F5A39"), CoClass(typeof(RandomColorRampClass))]
    public partial interface RandomColorRamp : IRandomColorRamp { }

    /// <summary>Colours drawn from the hue/saturation/value ranges with a seeded generator (the same seed gives the same colours).</summary>
    public partial class RandomColorRampClass : ColorRampBase, RandomColorRamp
    {
        public int Seed { get; set; } = 1;
        public int StartHue { get; set; } = 0;
        public int EndHue { get; set; } = 360;
        public int MinSaturation { get; set; } = 33;
        public int MaxSaturation { get; set; } = 66;
        public int MinValue { get; set; } = 76;
        public int MaxValue { get; set; } = 100;

        protected override List<IColor> Compute(int size)
        {
            Random random = new Random(Seed);
            List<IColor> list = new List<IColor>();
            for (int i = 0; i < size; i++)
            {
                double h = StartHue + random.NextDouble() * (EndHue - StartHue);
                double s = (MinSaturation + random.NextDouble() * (MaxSaturation - MinSaturation)) / 100.0;
                double v = (MinValue + random.NextDouble() * (MaxValue - MinValue)) / 100.0 * 255;
                double c = v * s, x = c * (1 - Math.Abs((h / 60) % 2 - 1)), m = v - c;
                double r = 0, g = 0, b = 0;
                if (h < 60) { r = c; g = x; } else if (h < 120) { r = x; g = c; } else if (h < 180) { g = c; b = x; }
                else if (h < 240) { g = x; b = c; } else if (h < 300) { r = x; b = c; } else { r = c; b = x; }
                list.Add(RgbColorClass.FromRgb((int)Math.Round(r + m), (int)Math.Round(g + m), (int)Math.Round(b + m)));
            }
            return list;
        }
    }

    public partial interface ITextBackground { }

    public partial interface IMarkerTextBackground : ITextBackground
    {
        bool ScaleToFit { get; set; }
        IMarkerSymbol Symbol { get; set; }
    }

    [ComImport, Guid("6B2E9D4A-1C7F-4A38-8E5B-2D9C4F1A7E63"), CoClass(typeof(MarkerTextBackgroundClass))]
    public partial interface MarkerTextBackground : IMarkerTextBackground { }

    public partial class MarkerTextBackgroundClass : StandInObject, MarkerTextBackground
    {
        public bool ScaleToFit { get; set; }
        public IMarkerSymbol Symbol { get; set; }
    }

    public partial interface IFormattedTextSymbol : ITextSymbol
    {
        ITextBackground Background { get; set; }
    }

    public partial class TextSymbolClass : IFormattedTextSymbol
    {
        public ITextBackground Background { get; set; }
    }
}

namespace ESRI.ArcGIS.Carto
{
    public partial interface ILayerGeneralProperties
    {
        string LayerDescription { get; set; }
    }

    public partial interface ILayerEffects
    {
        bool SupportsTransparency { get; }
        short Transparency { get; set; }
    }

    public abstract partial class LayerBase : ILayerGeneralProperties, ILayerEffects
    {
        private short m_transparency;
        public string LayerDescription { get; set; } = "";
        public bool SupportsTransparency { get { return true; } }
        public short Transparency { get { return m_transparency; } set { m_transparency = (short)Math.Max(0, Math.Min(100, (int)value)); } }
    }

    public partial class GroupLayerClass
    {
        public bool Expanded { get; set; }
    }

    public partial interface IGroupLayer
    {
        bool Expanded { get; set; }
    }

    public partial interface IFeatureLayerDefinition
    {
        string DefinitionExpression { get; set; }
        IFeatureLayer CreateSelectionLayer(string LayerName, bool useCurrentSelection, string joinTableNames, string Expression);
    }

    public partial interface IFeatureSelection
    {
        ISymbol SelectionSymbol { get; set; }
        bool SetSelectionSymbol { get; set; }
    }

    public partial interface IGeoFeatureLayer
    {
        UID RendererPropertyPageClassID { get; set; }
        IAnnotateLayerPropertiesCollection AnnotationProperties { get; set; }
    }

    public partial class FeatureLayerClass : IFeatureLayerDefinition
    {
        private ISymbol m_selectionSymbol;
        private IAnnotateLayerPropertiesCollection m_annotation;

        /// <summary>A new layer on the same feature class limited to the current selection (and to the expression, when given).</summary>
        public IFeatureLayer CreateSelectionLayer(string LayerName, bool useCurrentSelection, string joinTableNames, string Expression)
        {
            // joinTableNames is never read in this stub, whereas ArcObjects uses it to name the
            // joined tables that the new layer keeps.
            FeatureLayerClass layer = new FeatureLayerClass();
            layer.FeatureClass = FeatureClass;
            layer.Name = LayerName;
            layer.DefinitionExpression = Expression ?? "";
            if (useCurrentSelection) layer.DefinitionSelectionSet = SelectionSet;
            return layer;
        }

        /// <summary>The symbol of selected features: a fill, line or marker symbol for the layer's shape type unless set.</summary>
        public ISymbol SelectionSymbol
        {
            get
            {
                if (m_selectionSymbol == null)
                {
                    esriGeometryType t = FeatureClass == null ? esriGeometryType.esriGeometryPoint : FeatureClass.ShapeType;
                    IRgbColor cyan = RgbColorClass.FromRgb(0, 255, 255);
                    if (t == esriGeometryType.esriGeometryPolygon || t == esriGeometryType.esriGeometryEnvelope) m_selectionSymbol = new SimpleFillSymbolClass { Color = cyan };
                    else if (t == esriGeometryType.esriGeometryPolyline || t == esriGeometryType.esriGeometryLine) m_selectionSymbol = new SimpleLineSymbolClass { Color = cyan };
                    else m_selectionSymbol = new SimpleMarkerSymbolClass { Color = cyan };
                }
                return m_selectionSymbol;
            }
            set { m_selectionSymbol = value; }
        }

        public bool SetSelectionSymbol { get; set; }
        public UID RendererPropertyPageClassID { get; set; }

        public IAnnotateLayerPropertiesCollection AnnotationProperties
        {
            get
            {
                if (m_annotation == null)
                {
                    m_annotation = new AnnotateLayerPropertiesCollectionClass();
                    m_annotation.Add(new LabelEngineLayerPropertiesClass());
                }
                return m_annotation;
            }
            set { m_annotation = value; }
        }
    }

    // ----- renderers -----

    public partial interface ISimpleRenderer
    {
        ISymbol Symbol { get; set; }
        string Label { get; set; }
        string Description { get; set; }
    }

    [ComImport, Guid("2A6D8F1C-4E9B-4B73-A1D5-8C3E7F2B9A46"), CoClass(typeof(SimpleRendererClass))]
    public partial interface SimpleRenderer : ISimpleRenderer { }

    /// <summary>One symbol for every feature.</summary>
    public partial class SimpleRendererClass : StandInObject, SimpleRenderer, IFeatureRenderer
    {
        public ISymbol Symbol { get; set; }
        public string Label { get; set; } = "";
        public string Description { get; set; } = "";
        public bool CanRender(IFeatureClass featClass, IDisplay Display) { return featClass != null; }
        public ISymbol get_SymbolByFeature(IFeature Feature) { return Symbol; }
    }

    public partial interface IUniqueValueRenderer
    {
        int FieldCount { get; set; }
        string get_Field(int index);
        void set_Field(int index, string Field);
        bool get_FieldType(int index);
        void set_FieldType(int index, bool isString);
        string FieldDelimiter { get; set; }
        ISymbol DefaultSymbol { get; set; }
        string DefaultLabel { get; set; }
        bool UseDefaultSymbol { get; set; }
        int ValueCount { get; }
        string get_Value(int index);
        void AddValue(string Value, string Heading, ISymbol Symbol);
        void RemoveValue(string Value);
        void RemoveAllValues();
        string get_Label(string Value);
        void set_Label(string Value, string Label);
        ISymbol get_Symbol(string Value);
        void set_Symbol(string Value, ISymbol Symbol);
        string ColorScheme { get; set; }
    }

    [ComImport, Guid("8E4B2C7A-3D1F-4A95-B6E2-9C5D1A7F3E48"), CoClass(typeof(UniqueValueRendererClass))]
    public partial interface UniqueValueRenderer : IUniqueValueRenderer { }

    /// <summary>A symbol per value of the renderer's fields (joined by the delimiter); other values get the default symbol when it is used.</summary>
    public partial class UniqueValueRendererClass : StandInObject, UniqueValueRenderer, IFeatureRenderer
    {
        private readonly string[] m_fields = new string[3];
        private readonly bool[] m_fieldTypes = new bool[3];
        private readonly List<string> m_values = new List<string>();
        private readonly Dictionary<string, ISymbol> m_symbols = new Dictionary<string, ISymbol>();
        private readonly Dictionary<string, string> m_labels = new Dictionary<string, string>();
        private readonly Dictionary<string, string> m_headings = new Dictionary<string, string>();

        public int FieldCount { get; set; }
        public string get_Field(int index) { return m_fields[index]; }
        public void set_Field(int index, string Field) { m_fields[index] = Field; }
        public bool get_FieldType(int index) { return m_fieldTypes[index]; }
        public void set_FieldType(int index, bool isString) { m_fieldTypes[index] = isString; }
        public string FieldDelimiter { get; set; } = ", ";
        public ISymbol DefaultSymbol { get; set; }
        public string DefaultLabel { get; set; } = "<all other values>";
        public bool UseDefaultSymbol { get; set; } = true;
        public string ColorScheme { get; set; } = "";
        public int ValueCount { get { return m_values.Count; } }
        public string get_Value(int index) { return m_values[index]; }

        public void AddValue(string Value, string Heading, ISymbol Symbol)
        {
            if (!m_values.Contains(Value)) m_values.Add(Value);
            m_headings[Value] = Heading;
            m_symbols[Value] = Symbol;
            if (!m_labels.ContainsKey(Value)) m_labels[Value] = Value;
        }

        public void RemoveValue(string Value) { m_values.Remove(Value); m_symbols.Remove(Value); m_labels.Remove(Value); m_headings.Remove(Value); }
        public void RemoveAllValues() { m_values.Clear(); m_symbols.Clear(); m_labels.Clear(); m_headings.Clear(); }
        public string get_Label(string Value) { string l; return m_labels.TryGetValue(Value, out l) ? l : ""; }
        public void set_Label(string Value, string Label) { m_labels[Value] = Label; }
        public ISymbol get_Symbol(string Value) { ISymbol s; return m_symbols.TryGetValue(Value, out s) ? s : null; }
        public void set_Symbol(string Value, ISymbol Symbol) { m_symbols[Value] = Symbol; }
        public bool CanRender(IFeatureClass featClass, IDisplay Display) { return featClass != null && FieldCount > 0; }

        public ISymbol get_SymbolByFeature(IFeature Feature)
        {
            List<string> parts = new List<string>();
            for (int i = 0; i < FieldCount; i++)
            {
                int f = Feature.Fields.FindField(m_fields[i]);
                object v = f < 0 ? null : Feature.get_Value(f);
                parts.Add(v == null || v is DBNull ? "<Null>" : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
            }
            ISymbol s;
            if (m_symbols.TryGetValue(string.Join(FieldDelimiter, parts), out s)) return s;
            return UseDefaultSymbol ? DefaultSymbol : null;
        }
    }

    /// <summary>Base of the renderer property pages: ClassID is the page class's GUID; the page edits renderers of its kind.</summary>
    public abstract partial class RendererPropertyPageBase : StandInObject, IRendererPropertyPage
    {
        public UID ClassID { get { UIDClass u = new UIDClass(); u.Value = GetType().GUID.ToString("B").ToUpperInvariant(); return u; } }
        public abstract string Name { get; }
        public string Description { get { return Name; } }
        public abstract bool CanEdit(IFeatureRenderer renderer);
    }

    [Guid("6CA416B1-E160-11D2-9F4E-00C04F6BC78E")]
    public partial class SingleSymbolPropertyPageClass : RendererPropertyPageBase
    {
        public override string Name { get { return "Single Symbol"; } }
        public override bool CanEdit(IFeatureRenderer renderer) { return renderer is ISimpleRenderer; }
    }

    [Guid("683C994E-A17B-11D1-8816-080009EC732A")]
    public partial class UniqueValuePropertyPageClass : RendererPropertyPageBase
    {
        public override string Name { get { return "Unique Values"; } }
        public override bool CanEdit(IFeatureRenderer renderer) { return renderer is IUniqueValueRenderer; }
    }

    [Guid("BB2A9AE5-9E7A-11D1-8812-080009EC732A")]
    public partial class GraduatedColorPropertyPageClass : RendererPropertyPageBase
    {
        public override string Name { get { return "Graduated Colors"; } }
        public override bool CanEdit(IFeatureRenderer renderer) { return renderer is IClassBreaksRenderer; }
    }

    [ComImport, Guid("BB2A9AE7-9E7A-11D1-8812-080009EC732A"), CoClass(typeof(GraduatedSymbolPropertyPageClass))]
    public partial interface GraduatedSymbolPropertyPage : IRendererPropertyPage { }

    [Guid("C6B5A3D2-4E1F-4F87-9A2C-7B8E1D5F3C94")]
    public partial class GraduatedSymbolPropertyPageClass : RendererPropertyPageBase, GraduatedSymbolPropertyPage
    {
        public override string Name { get { return "Graduated Symbols"; } }
        public override bool CanEdit(IFeatureRenderer renderer) { return renderer is IClassBreaksRenderer; }
    }

    // ----- labelling -----

    public partial interface IElementCollection
    {
        int Count { get; }
        void Add(IElement element, int Attributes);
        void QueryItem(int index, out IElement element, out int Attributes);
        void Clear();
    }

    public partial class ElementCollectionClass : StandInObject, IElementCollection
    {
        private readonly List<IElement> m_items = new List<IElement>();
        public int Count { get { return m_items.Count; } }
        /// <summary>
        /// The Attributes value is dropped and QueryItem always reports 0, unlike the ArcObjects
        /// element collection, which returns the value each element was added with.
        /// </summary>
        public void Add(IElement element, int Attributes) { m_items.Add(element); }
        public void QueryItem(int index, out IElement element, out int Attributes) { element = m_items[index]; Attributes = 0; }
        public void Clear() { m_items.Clear(); }
    }

    public partial interface IAnnotateLayerProperties
    {
        string Class { get; set; }
        bool DisplayAnnotation { get; set; }
        string WhereClause { get; set; }
    }

    public partial interface IAnnotateLayerPropertiesCollection
    {
        int Count { get; }
        void Add(IAnnotateLayerProperties item);
        void Clear();
        void QueryItem(int index, out IAnnotateLayerProperties item, out IElementCollection placedElements, out IElementCollection unplacedElements);
    }

    public partial class AnnotateLayerPropertiesCollectionClass : StandInObject, IAnnotateLayerPropertiesCollection
    {
        private readonly List<IAnnotateLayerProperties> m_items = new List<IAnnotateLayerProperties>();
        public int Count { get { return m_items.Count; } }
        public void Add(IAnnotateLayerProperties item) { m_items.Add(item); }
        public void Clear() { m_items.Clear(); }

        public void QueryItem(int index, out IAnnotateLayerProperties item, out IElementCollection placedElements, out IElementCollection unplacedElements)
        {
            item = m_items[index];
            placedElements = new ElementCollectionClass();
            unplacedElements = new ElementCollectionClass();
        }
    }

    public partial interface ILineLabelPosition
    {
        bool OnTop { get; set; }
        bool Above { get; set; }
        bool Below { get; set; }
        bool Horizontal { get; set; }
        bool Parallel { get; set; }
        bool Perpendicular { get; set; }
    }

    public partial class LineLabelPositionClass : StandInObject, ILineLabelPosition
    {
        public bool OnTop { get; set; }
        public bool Above { get; set; } = true;
        public bool Below { get; set; }
        public bool Horizontal { get; set; }
        public bool Parallel { get; set; } = true;
        public bool Perpendicular { get; set; }
    }

    public partial interface IOverposterLayerProperties { }

    public partial interface IBasicOverposterLayerProperties : IOverposterLayerProperties
    {
        ILineLabelPosition LineLabelPosition { get; set; }
        bool PointPlacementOnTop { get; set; }
        int NumLabelsOption { get; set; }
    }

    public partial class BasicOverposterLayerPropertiesClass : StandInObject, IBasicOverposterLayerProperties
    {
        public ILineLabelPosition LineLabelPosition { get; set; } = new LineLabelPositionClass();
        public bool PointPlacementOnTop { get; set; }
        public int NumLabelsOption { get; set; }
    }

    public enum esriMaplexPointPlacementMethod
    {
        esriMaplexAroundPoint = 0,
        esriMaplexCenteredOnPoint = 1,
        esriMaplexNorthOfPoint = 2
    }

    public partial interface IMaplexOverposterLayerProperties : IOverposterLayerProperties
    {
        esriMaplexPointPlacementMethod PointPlacementMethod { get; set; }
    }

    public partial interface ILabelEngineLayerProperties
    {
        ITextSymbol Symbol { get; set; }
        string Expression { get; set; }
        bool IsExpressionSimple { get; set; }
        IBasicOverposterLayerProperties BasicOverposterLayerProperties { get; set; }
    }

    public partial interface ILabelEngineLayerProperties2 : ILabelEngineLayerProperties
    {
        IOverposterLayerProperties OverposterLayerProperties { get; set; }
    }

    /// <summary>Label settings of a layer (the standard label engine: basic overposter properties).</summary>
    public partial class LabelEngineLayerPropertiesClass : StandInObject, ILabelEngineLayerProperties2, IAnnotateLayerProperties
    {
        private IBasicOverposterLayerProperties m_basic = new BasicOverposterLayerPropertiesClass();
        public ITextSymbol Symbol { get; set; } = new TextSymbolClass();
        public string Expression { get; set; } = "";
        public bool IsExpressionSimple { get; set; } = true;
        public IBasicOverposterLayerProperties BasicOverposterLayerProperties { get { return m_basic; } set { m_basic = value; } }
        /// <summary>
        /// A value that is not an IBasicOverposterLayerProperties, such as Maplex placement
        /// settings, is silently ignored and the previous basic settings stay, whereas ArcObjects
        /// stores the overposter properties it is given.
        /// </summary>
        public IOverposterLayerProperties OverposterLayerProperties { get { return m_basic; } set { m_basic = value as IBasicOverposterLayerProperties ?? m_basic; } }
        public string Class { get; set; } = "Default";
        public bool DisplayAnnotation { get; set; } = true;
        public string WhereClause { get; set; } = "";
    }
}

namespace ESRI.ArcGIS.Geodatabase
{
    /// <summary>A feature dataset is also a dataset (as the forms use it).</summary>
    public partial interface IFeatureDataset : IDataset { }
}

namespace ESRI.ArcGIS.Carto
{
    /// <summary>A class-breaks renderer is also a feature renderer (as the forms use it).</summary>
    public partial interface IClassBreaksRenderer : IFeatureRenderer { }
}

namespace ESRI.ArcGIS.Carto
{
    /// <summary>A feature layer answers as a geodataset: the extent and spatial reference of its features.</summary>
    public partial class FeatureLayerClass : IGeoDataset
    {
        ISpatialReference IGeoDataset.SpatialReference { get { return DisplaySpatialReference ?? (FeatureClass is IGeoDataset ? ((IGeoDataset)FeatureClass).SpatialReference : null); } }
        IEnvelope IGeoDataset.Extent { get { return AreaOfInterest; } }
    }
}
