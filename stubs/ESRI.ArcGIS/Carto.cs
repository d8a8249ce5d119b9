// Stand-in for ArcObjects esriCarto (ESRI.ArcGIS.Carto): maps (layers, stand-alone tables, graphics,
// selection, active view), feature/raster/group/network layers with definition queries, feature
// selection and identify, stand-alone tables, elements and map frames, raster renderers. Layers and
// maps hold what is set on them; selection, identify and layer enumeration do the real work.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Carto
{
    public enum esriViewDrawPhase
    {
        esriViewNone = 0,
        esriViewBackground = 1,
        esriViewGeography = 2,
        esriViewGeoSelection = 4,
        esriViewGraphics = 8,
        esriViewGraphicSelection = 16,
        esriViewForeground = 32,
        esriViewAll = 255
    }

    public enum esriSelectionResultEnum
    {
        esriSelectionResultNew = 0,
        esriSelectionResultAdd = 1,
        esriSelectionResultSubtract = 2,
        esriSelectionResultAnd = 3,
        esriSelectionResultXOR = 4
    }

    public enum esriRasterStretchTypesEnum
    {
        esriRasterStretch_NONE = 0,
        esriRasterStretch_DefaultFromSource = 1,
        esriRasterStretch_Custom = 2,
        esriRasterStretch_StandardDeviations = 3,
        esriRasterStretch_HistogramEqualize = 4,
        esriRasterStretch_MinimumMaximum = 5,
        esriRasterStretch_HistogramSpecification = 6
    }

    // ----- layers -----

    public partial interface ILayer
    {
        string Name { get; set; }
        bool Visible { get; set; }
        bool Valid { get; }
        IEnvelope AreaOfInterest { get; }
        ISpatialReference SpatialReference { set; }
        double MinimumScale { get; set; }
        double MaximumScale { get; set; }
        bool ShowTips { get; set; }
        bool Cached { get; set; }
    }

    [Guid("40A9E885-5533-11D0-98BE-00805F7CED21")]
    public partial interface IFeatureLayer : ILayer
    {
        IFeatureClass FeatureClass { get; set; }
        string DisplayField { get; set; }
        bool Selectable { get; set; }
        string DataSourceType { get; set; }
        IFeatureCursor Search(IQueryFilter queryFilter, bool recycling);
    }

    public partial interface IGeoFeatureLayer : IFeatureLayer
    {
        IFeatureClass DisplayFeatureClass { get; }
        bool DisplayAnnotation { get; set; }
    }

    public partial interface IFeatureSelection
    {
        ISelectionSet SelectionSet { get; set; }
        void Clear();
        void Add(IFeature Feature);
        void SelectFeatures(IQueryFilter Filter, esriSelectionResultEnum Method, bool justOne);
        void SelectionChanged();
    }

    public partial interface ITableDefinition
    {
        string DefinitionExpression { get; set; }
        ISelectionSet DefinitionSelectionSet { get; set; }
    }

    public partial interface IIdentify
    {
        IArray Identify(IGeometry pGeom);
    }

    public partial interface IIdentify2 : IIdentify
    {
        IArray Identify(IGeometry pGeom, ITrackCancel pTrackCancel);
    }

    public partial interface IIdentifyObj
    {
        ILayer Layer { get; }
        string Name { get; }
    }

    public partial interface IFeatureIdentifyObj
    {
        IFeature Feature { set; }
    }

    public partial interface IRowIdentifyObject
    {
        IRow Row { get; set; }
    }

    [Guid("D02371C7-35F7-11D2-B1F2-00C04F8EDEFF")]
    public partial interface IRasterLayer : ILayer
    {
        IRaster Raster { get; }
        string FilePath { get; }
        IRasterRenderer Renderer { get; set; }
        void CreateFromRaster(IRaster raster);
        void CreateFromDataset(IRasterDataset rasterDataset);
        void CreateFromFilePath(string FilePath);
    }

    [Guid("82870538-E09E-42C0-9228-CBCB244B91BA")]
    public partial interface INetworkLayer : ILayer
    {
        INetworkDataset NetworkDataset { get; set; }
    }

    public partial interface ICompositeLayer
    {
        int Count { get; }
        ILayer get_Layer(int Index);
    }

    public partial interface IGroupLayer : ICompositeLayer, ILayer
    {
        void Add(ILayer Layer);
        void Delete(ILayer Layer);
        void Clear();
    }

    public partial interface IEnumLayer
    {
        ILayer Next();
        void Reset();
    }

    public partial class EnumLayerClass : StandInObject, IEnumLayer
    {
        private readonly List<ILayer> m_layers;
        private int m_pos;
        public EnumLayerClass(IEnumerable<ILayer> layers) { m_layers = layers.ToList(); }
        public ILayer Next() { return m_pos < m_layers.Count ? m_layers[m_pos++] : null; }
        public void Reset() { m_pos = 0; }
    }

    /// <summary>Common part of the layers.</summary>
    public abstract partial class LayerBase : StandInObject, ILayer
    {
        public string Name { get; set; } = "";
        public bool Visible { get; set; } = true;
        public virtual bool Valid { get { return true; } }
        public virtual IEnvelope AreaOfInterest { get { return new EnvelopeClass(); } }
        public ISpatialReference SpatialReference { set { DisplaySpatialReference = value; } }
        internal ISpatialReference DisplaySpatialReference;
        public double MinimumScale { get; set; }
        public double MaximumScale { get; set; }
        public bool ShowTips { get; set; }
        public bool Cached { get; set; }
    }

    public partial class FeatureLayerClass : LayerBase, IGeoFeatureLayer, IFeatureSelection, ITableDefinition, IIdentify2, ITableFields, IDataset
    {
        private IFeatureClass m_fc;
        private ISelectionSet m_selection;
        private TableFieldsHelper m_fieldInfos;

        public IFeatureClass FeatureClass
        {
            get { return m_fc; }
            set
            {
                m_fc = value;
                m_selection = null;
                m_fieldInfos = value == null ? null : new TableFieldsHelper(value.Fields);
                if (string.IsNullOrEmpty(Name) && value is IDataset) Name = ((IDataset)value).Name;
            }
        }

        public override bool Valid { get { return m_fc != null; } }
        public override IEnvelope AreaOfInterest { get { return m_fc == null ? new EnvelopeClass() : ((IGeoDataset)m_fc).Extent; } }
        public IFeatureClass DisplayFeatureClass { get { return m_displayFc ?? m_fc; } }
        public bool DisplayAnnotation { get; set; }
        public string DisplayField { get; set; }
        public bool Selectable { get; set; } = true;
        public string DataSourceType { get; set; }
        public string DefinitionExpression { get; set; } = "";
        public ISelectionSet DefinitionSelectionSet { get; set; }

        /// <summary>A filter that also applies the definition query.</summary>
        internal IQueryFilter WithDefinition(IQueryFilter filter)
        {
            if (string.IsNullOrEmpty(DefinitionExpression)) return filter;
            IQueryFilter f = filter == null ? new QueryFilterClass() : (IQueryFilter)((IClone)filter).Clone();
            f.WhereClause = string.IsNullOrEmpty(f.WhereClause) ? DefinitionExpression : "(" + f.WhereClause + ") AND (" + DefinitionExpression + ")";
            return f;
        }

        public IFeatureCursor Search(IQueryFilter queryFilter, bool recycling)
        {
            IQueryFilter f = WithDefinition(queryFilter);
            if (DefinitionSelectionSet != null)
            {
                ICursor c;
                DefinitionSelectionSet.Search(f, recycling, out c);
                return (IFeatureCursor)c;
            }
            return m_fc.Search(f, recycling);
        }

        // ----- IFeatureSelection -----

        public ISelectionSet SelectionSet
        {
            get
            {
                if (m_selection == null && m_fc != null) m_selection = m_fc.Select(null, esriSelectionType.esriSelectionTypeIDSet, esriSelectionOption.esriSelectionOptionEmpty, null);
                return m_selection;
            }
            set { m_selection = value; }
        }

        public void Clear() { m_selection = null; }
        public void Add(IFeature Feature) { SelectionSet.Add(Feature.OID); }
        public void SelectionChanged() { RaiseFeatureLayerSelectionChanged(); }

        public void SelectFeatures(IQueryFilter Filter, esriSelectionResultEnum Method, bool justOne)
        {
            ISelectionSet found = m_fc.Select(WithDefinition(Filter), esriSelectionType.esriSelectionTypeIDSet, justOne ? esriSelectionOption.esriSelectionOptionOnlyOne : esriSelectionOption.esriSelectionOptionNormal, null);
            if (DefinitionSelectionSet != null)
            {
                DefinitionSelectionSet.Combine(found, esriSetOperation.esriSetIntersection, out found);
            }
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

        // ----- IIdentify -----

        public IArray Identify(IGeometry pGeom) { return Identify(pGeom, null); }

        public IArray Identify(IGeometry pGeom, ITrackCancel pTrackCancel)
        {
            SpatialFilterClass sf = new SpatialFilterClass { Geometry = pGeom, SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects };
            IFeatureCursor cursor = (IFeatureCursor)SearchDisplayTable(sf, false);
            ArrayClass result = new ArrayClass();
            for (IFeature f = cursor.NextFeature(); f != null; f = cursor.NextFeature())
            {
                result.Add(new FeatureIdentifyObjClass { LayerOf = this, Row = f });
            }
            return result.Count == 0 ? null : result;
        }

        // ----- ITableFields (through the layer's field infos) -----

        public int FieldCount { get { return m_fieldInfos == null ? 0 : m_fieldInfos.FieldCount; } }
        public IField get_Field(int Index) { return m_fieldInfos.get_Field(Index); }
        public IFieldInfo get_FieldInfo(int Index) { return m_fieldInfos.get_FieldInfo(Index); }
        public int FindField(string FieldName) { return m_fieldInfos == null ? -1 : m_fieldInfos.FindField(FieldName); }

        // ----- IDataset (of the feature class) -----

        private IDataset Ds { get { return (IDataset)m_fc; } }
        string IDataset.Name { get { return Ds.Name; } }
        string IDataset.BrowseName { get { return Ds.BrowseName; } set { Ds.BrowseName = value; } }
        string IDataset.Category { get { return Ds.Category; } }
        esriDatasetType IDataset.Type { get { return Ds.Type; } }
        IWorkspace IDataset.Workspace { get { return Ds.Workspace; } }
        IName IDataset.FullName { get { return Ds.FullName; } }
        IPropertySet IDataset.PropertySet { get { return Ds.PropertySet; } }
        IEnumDataset IDataset.Subsets { get { return Ds.Subsets; } }
        bool IDataset.CanCopy() { return Ds.CanCopy(); }
        bool IDataset.CanDelete() { return Ds.CanDelete(); }
        bool IDataset.CanRename() { return Ds.CanRename(); }
        IDataset IDataset.Copy(string copyName, IWorkspace copyWorkspace) { return Ds.Copy(copyName, copyWorkspace); }
        void IDataset.Delete() { Ds.Delete(); }
        void IDataset.Rename(string Name) { Ds.Rename(Name); }
    }

    public partial class FeatureIdentifyObjClass : StandInObject, IFeatureIdentifyObj, IRowIdentifyObject, IIdentifyObj
    {
        internal ILayer LayerOf;
        public IRow Row { get; set; }
        public IFeature Feature { set { Row = value; } }
        public ILayer Layer { get { return LayerOf; } }
        public string Name { get { return Row == null ? "" : Row.OID.ToString(); } }
    }

    /// <summary>Field infos (alias, visibility) over a field collection, as layers and tables keep them.</summary>
    public partial class TableFieldsHelper : StandInObject, ITableFields
    {
        private readonly IFields m_fields;
        private readonly List<FieldInfoClass> m_infos = new List<FieldInfoClass>();

        public TableFieldsHelper(IFields fields)
        {
            m_fields = fields;
            for (int i = 0; i < fields.FieldCount; i++) m_infos.Add(new FieldInfoClass { Alias = fields.get_Field(i).AliasName, Visible = true });
        }

        public int FieldCount { get { return m_fields.FieldCount; } }
        public IField get_Field(int Index) { return m_fields.get_Field(Index); }

        public IFieldInfo get_FieldInfo(int Index)
        {
            while (m_infos.Count < m_fields.FieldCount) m_infos.Add(new FieldInfoClass { Alias = m_fields.get_Field(m_infos.Count).AliasName, Visible = true });
            return m_infos[Index];
        }

        public int FindField(string FieldName) { return m_fields.FindField(FieldName); }
    }

    public partial class RasterLayerClass : LayerBase, RasterLayer
    {
        private IRaster m_raster;
        public IRaster Raster { get { return m_raster; } }
        public string FilePath { get; private set; }
        public IRasterRenderer Renderer { get; set; }
        public override bool Valid { get { return m_raster != null; } }
        public override IEnvelope AreaOfInterest { get { return m_raster == null ? new EnvelopeClass() : ((IGeoDataset)m_raster).Extent; } }

        public void CreateFromRaster(IRaster raster)
        {
            m_raster = raster;
            DataSourcesRaster.RasterClass r = raster as DataSourcesRaster.RasterClass;
            if (r != null && string.IsNullOrEmpty(Name)) Name = r.Dataset.Name;
        }

        public void CreateFromDataset(IRasterDataset rasterDataset) { CreateFromRaster(rasterDataset.CreateDefaultRaster()); }

        public void CreateFromFilePath(string FilePath)
        {
            string p = WorkspaceClass.LocalPath(FilePath);
            IWorkspace ws = new DataSourcesRaster.RasterWorkspaceFactoryClass().OpenFromFile(System.IO.Path.GetDirectoryName(p), 0);
            CreateFromDataset(((DataSourcesRaster.IRasterWorkspace)ws).OpenRasterDataset(System.IO.Path.GetFileName(p)));
            this.FilePath = FilePath;
        }
    }

    [ComImport, Guid("4C8A2E6F-1D3B-4F97-A5C2-7E9B1D4F3A68"), CoClass(typeof(RasterLayerClass))]
    public partial interface RasterLayer : IRasterLayer { }

    public partial class NetworkLayerClass : LayerBase, INetworkLayer
    {
        public INetworkDataset NetworkDataset { get; set; }
        public override bool Valid { get { return NetworkDataset != null; } }
    }

    public partial class GroupLayerClass : LayerBase, IGroupLayer
    {
        private readonly List<ILayer> m_layers = new List<ILayer>();
        public int Count { get { return m_layers.Count; } }
        public ILayer get_Layer(int Index) { return m_layers[Index]; }
        public void Add(ILayer Layer) { m_layers.Add(Layer); }
        public void Delete(ILayer Layer) { m_layers.Remove(Layer); }
        public void Clear() { m_layers.Clear(); }
    }

    // ----- stand-alone tables -----

    public partial interface IStandaloneTable
    {
        string Name { get; set; }
        ITable Table { get; set; }
        bool Valid { get; }
    }

    public partial interface IStandaloneTableCollection
    {
        int StandaloneTableCount { get; }
        IStandaloneTable get_StandaloneTable(int Index);
        void AddStandaloneTable(IStandaloneTable table);
        void RemoveStandaloneTable(IStandaloneTable table);
        void RemoveAllStandaloneTables();
    }

    [ComImport, Guid("7A3E9C1B-6D2F-4B85-8E4A-2C9D5F1B3E76"), CoClass(typeof(StandaloneTableClass))]
    public partial interface StandaloneTable : IStandaloneTable { }

    public partial class StandaloneTableClass : StandInObject, StandaloneTable, ITableDefinition, ITableFields, IClass
    {
        private ITable m_table;
        private TableFieldsHelper m_fieldInfos;
        public string Name { get; set; } = "";

        public ITable Table
        {
            get { return m_table; }
            set
            {
                m_table = value;
                m_fieldInfos = value == null ? null : new TableFieldsHelper(value.Fields);
                if (string.IsNullOrEmpty(Name) && value is IDataset) Name = ((IDataset)value).Name;
            }
        }

        public bool Valid { get { return m_table != null; } }
        public string DefinitionExpression { get; set; } = "";
        public ISelectionSet DefinitionSelectionSet { get; set; }
        public int FieldCount { get { return m_fieldInfos == null ? 0 : m_fieldInfos.FieldCount; } }
        public IField get_Field(int Index) { return m_fieldInfos.get_Field(Index); }
        public IFieldInfo get_FieldInfo(int Index) { return m_fieldInfos.get_FieldInfo(Index); }
        public int FindField(string FieldName) { return m_table == null ? -1 : m_table.FindField(FieldName); }
        public IFields Fields { get { return m_table.Fields; } }
        public bool HasOID { get { return m_table.HasOID; } }
        public string OIDFieldName { get { return m_table.OIDFieldName; } }
        public void AddField(IField Field) { m_table.AddField(Field); }
        public void DeleteField(IField Field) { m_table.DeleteField(Field); }
    }

    // ----- elements and graphics -----

    public partial interface IElement
    {
        IGeometry Geometry { get; set; }
        bool Locked { get; set; }
    }

    public partial interface IGraphicsContainer
    {
        void AddElement(IElement Element, int zorder);
        void DeleteElement(IElement Element);
        void DeleteAllElements();
        IElement Next();
        void Reset();
    }

    public partial interface IPageLayout { }

    public partial interface IMapFrame : IElement
    {
        IMap Map { get; set; }
    }

    public abstract partial class ElementBase : StandInObject, IElement
    {
        public IGeometry Geometry { get; set; }
        public bool Locked { get; set; }
    }

    public partial class MapFrameClass : ElementBase, IMapFrame
    {
        public IMap Map { get; set; }
    }

    /// <summary>A list of elements, enumerated in drawing order.</summary>
    public partial class GraphicsContainerHelper : StandInObject, IGraphicsContainer
    {
        private readonly List<IElement> m_elements = new List<IElement>();
        private int m_pos;
        internal List<IElement> Elements { get { return m_elements; } }
        public void AddElement(IElement Element, int zorder) { m_elements.Add(Element); }
        public void DeleteElement(IElement Element) { m_elements.Remove(Element); }
        public void DeleteAllElements() { m_elements.Clear(); }
        public IElement Next() { return m_pos < m_elements.Count ? m_elements[m_pos++] : null; }
        public void Reset() { m_pos = 0; }
    }

    // ----- map and active view -----

    public partial interface IActiveView
    {
        IMap FocusMap { get; set; }
        IEnvelope Extent { get; set; }
        IEnvelope FullExtent { get; set; }
        IScreenDisplay ScreenDisplay { get; }
        IGraphicsContainer GraphicsContainer { get; }
        bool IsActive();
        void Activate(int hWnd);
        void Deactivate();
        void Refresh();
        void PartialRefresh(esriViewDrawPhase phase, object data, IEnvelope envelope);
        void ContentsChanged();
    }

    public partial interface IMap
    {
        string Name { get; set; }
        int LayerCount { get; }
        ILayer get_Layer(int Index);
        IEnumLayer get_Layers(UID uid, bool recursive);
        void AddLayer(ILayer Layer);
        void DeleteLayer(ILayer Layer);
        void MoveLayer(ILayer Layer, int toIndex);
        void ClearLayers();
        ISpatialReference SpatialReference { get; set; }
        esriUnits MapUnits { get; set; }
        esriUnits DistanceUnits { get; set; }
        double MapScale { get; set; }
        void SelectFeature(ILayer Layer, IFeature Feature);
        void ClearSelection();
        int SelectionCount { get; }
    }

    [ComImport, Guid("1E4B7C3A-9D2F-4A86-B5C1-3F8E2A6D9B74"), CoClass(typeof(MapClass))]
    public partial interface Map : IMap { }

    /// <summary>The map: layers in drawing order (index 0 on top), stand-alone tables, graphics, selection.</summary>
    public partial class MapClass : StandInObject, Map, IActiveView, IStandaloneTableCollection, IGraphicsContainer
    {
        private readonly List<ILayer> m_layers = new List<ILayer>();
        private readonly List<IStandaloneTable> m_tables = new List<IStandaloneTable>();
        private readonly GraphicsContainerHelper m_graphics = new GraphicsContainerHelper();
        private ISpatialReference m_sr;
        private esriUnits? m_mapUnits;

        public string Name { get; set; } = "Layers";
        public int LayerCount { get { return m_layers.Count; } }
        public ILayer get_Layer(int Index) { return m_layers[Index]; }

        /// <summary>Layers implementing the interface whose GUID the UID holds (all when uid is null).</summary>
        public IEnumLayer get_Layers(UID uid, bool recursive)
        {
            Guid? g = null;
            if (uid != null)
            {
                Guid parsed;
                if (!Guid.TryParse(Convert.ToString(uid.Value), out parsed))
                {
                    throw new COMException("Invalid interface identifier.", unchecked((int)0x80070057));
                }
                g = parsed;
            }
            List<ILayer> found = new List<ILayer>();
            Collect(m_layers, g, recursive, found);
            return new EnumLayerClass(found);
        }

        private static void Collect(IEnumerable<ILayer> layers, Guid? g, bool recursive, List<ILayer> found)
        {
            foreach (ILayer l in layers)
            {
                if (g == null || l.GetType().GetInterfaces().Any(i => i.GUID == g.Value)) found.Add(l);
                ICompositeLayer c = l as ICompositeLayer;
                if (recursive && c != null)
                {
                    List<ILayer> children = new List<ILayer>();
                    for (int i = 0; i < c.Count; i++) children.Add(c.get_Layer(i));
                    Collect(children, g, recursive, found);
                }
            }
        }

        public void AddLayer(ILayer Layer)
        {
            m_layers.Insert(0, Layer);
            if (m_sr == null)
            {
                IFeatureLayer fl = Layer as IFeatureLayer;
                if (fl != null && fl.FeatureClass is IGeoDataset) m_sr = ((IGeoDataset)fl.FeatureClass).SpatialReference;
                IRasterLayer rl = Layer as IRasterLayer;
                if (rl != null && rl.Raster is IGeoDataset) m_sr = ((IGeoDataset)rl.Raster).SpatialReference;
            }
            RaiseItemAdded(Layer);
        }

        public void DeleteLayer(ILayer Layer) { if (m_layers.Remove(Layer)) RaiseItemDeleted(Layer); }
        public void MoveLayer(ILayer Layer, int toIndex) { if (m_layers.Remove(Layer)) m_layers.Insert(Math.Min(toIndex, m_layers.Count), Layer); }
        public void ClearLayers() { m_layers.Clear(); }
        public ISpatialReference SpatialReference { get { return m_sr; } set { m_sr = value; } }

        /// <summary>From the spatial reference unless set: metres (or the projection's unit), degrees, unknown.</summary>
        public esriUnits MapUnits
        {
            get
            {
                if (m_mapUnits.HasValue) return m_mapUnits.Value;
                if (m_sr is IGeographicCoordinateSystem) return esriUnits.esriDecimalDegrees;
                IProjectedCoordinateSystem p = m_sr as IProjectedCoordinateSystem;
                if (p == null) return esriUnits.esriUnknownUnits;
                double m = p.CoordinateUnit.MetersPerUnit;
                if (Math.Abs(m - 0.3048) < 1e-6) return esriUnits.esriFeet;
                if (Math.Abs(m - 1000) < 1e-6) return esriUnits.esriKilometers;
                return esriUnits.esriMeters;
            }
            set { m_mapUnits = value; }
        }

        public esriUnits DistanceUnits { get; set; } = esriUnits.esriMeters;
        public double MapScale { get; set; } = 10000;

        public void SelectFeature(ILayer Layer, IFeature Feature)
        {
            IFeatureSelection fs = Layer as IFeatureSelection;
            if (fs != null) fs.Add(Feature);
        }

        public void ClearSelection()
        {
            IEnumLayer e = get_Layers(null, true);
            for (ILayer l = e.Next(); l != null; l = e.Next())
            {
                IFeatureSelection fs = l as IFeatureSelection;
                if (fs != null) fs.Clear();
            }
        }

        public int SelectionCount
        {
            get
            {
                int n = 0;
                IEnumLayer e = get_Layers(null, true);
                for (ILayer l = e.Next(); l != null; l = e.Next())
                {
                    IFeatureSelection fs = l as IFeatureSelection;
                    if (fs != null && fs.SelectionSet != null) n += fs.SelectionSet.Count;
                }
                return n;
            }
        }

        // ----- IStandaloneTableCollection -----
        public int StandaloneTableCount { get { return m_tables.Count; } }
        public IStandaloneTable get_StandaloneTable(int Index) { return m_tables[Index]; }
        public void AddStandaloneTable(IStandaloneTable table) { m_tables.Add(table); RaiseItemAdded(table); }
        public void RemoveStandaloneTable(IStandaloneTable table) { m_tables.Remove(table); }
        public void RemoveAllStandaloneTables() { m_tables.Clear(); }

        // ----- IGraphicsContainer -----
        public void AddElement(IElement Element, int zorder) { m_graphics.AddElement(Element, zorder); }
        public void DeleteElement(IElement Element) { m_graphics.DeleteElement(Element); }
        public void DeleteAllElements() { m_graphics.DeleteAllElements(); }
        public IElement Next() { return m_graphics.Next(); }
        public void Reset() { m_graphics.Reset(); }

        // ----- IActiveView -----
        private IEnvelope m_extent;
        private readonly ScreenDisplayClass m_display = new ScreenDisplayClass();
        private bool m_active;

        public IMap FocusMap { get { return this; } set { } }

        public IEnvelope Extent
        {
            get { return m_extent ?? FullExtent; }
            set { m_extent = value; m_display.DisplayTransformation.VisibleBounds = value; }
        }

        public IEnvelope FullExtent
        {
            get
            {
                EnvelopeClass e = new EnvelopeClass();
                foreach (ILayer l in m_layers) e.Union(l.AreaOfInterest);
                e.SpatialReference = m_sr;
                return e;
            }
            // The FullExtent setter ignores the value in this stub, so the getter always
            // recomputes the union of the layers' areas of interest; in ArcObjects a set full
            // extent is kept.
            set { }
        }

        public IScreenDisplay ScreenDisplay { get { return m_display; } }
        public IGraphicsContainer GraphicsContainer { get { return this; } }
        public bool IsActive() { return m_active; }
        public void Activate(int hWnd) { m_active = true; m_display.hWnd = hWnd; }
        public void Deactivate() { m_active = false; }
        /// <summary>
        /// This stub's Refresh has an empty body and draws nothing, unlike ArcObjects, where
        /// Refresh redraws the whole active view.
        /// </summary>
        public virtual void Refresh() { }
        /// <summary>
        /// PartialRefresh is also empty here and ignores the phase, data and envelope, whereas
        /// ArcObjects redraws the given phase within the given envelope.
        /// </summary>
        public virtual void PartialRefresh(esriViewDrawPhase phase, object data, IEnvelope envelope) { }
        public virtual void ContentsChanged() { RaiseContentsChanged(); }
    }

    // ----- raster renderers -----

    public partial interface IRasterRenderer
    {
        IRaster Raster { get; set; }
        void Update();
    }

    public partial interface IRasterStretchColorRampRenderer
    {
        int BandIndex { get; set; }
        IColorRamp ColorRamp { get; set; }
        string LabelHigh { get; set; }
        string LabelLow { get; set; }
    }

    public partial interface IRasterStretch
    {
        esriRasterStretchTypesEnum StretchType { get; set; }
        double StandardDeviationsParam { get; set; }
        bool Invert { get; set; }
    }

    public partial class RasterStretchColorRampRendererClass : StandInObject, IRasterRenderer, IRasterStretchColorRampRenderer, IRasterStretch
    {
        public IRaster Raster { get; set; }
        /// <summary>
        /// Update has an empty body in this stub, so changes to the stretch, ramp or band are not
        /// applied to any raster, unlike ArcObjects, where Update applies the renderer's changed
        /// settings.
        /// </summary>
        public void Update() { }
        public int BandIndex { get; set; }
        public IColorRamp ColorRamp { get; set; }
        public string LabelHigh { get; set; }
        public string LabelLow { get; set; }
        public esriRasterStretchTypesEnum StretchType { get; set; } = esriRasterStretchTypesEnum.esriRasterStretch_DefaultFromSource;
        public double StandardDeviationsParam { get; set; } = 2;
        public bool Invert { get; set; }
    }
}

namespace ESRI.ArcGIS.Carto
{
    /// <summary>The page layout: a graphics container of elements (map frames first) and an active view.</summary>
    public partial class PageLayoutClass : StandInObject, IPageLayout, IActiveView, IGraphicsContainer
    {
        private readonly GraphicsContainerHelper m_graphics = new GraphicsContainerHelper();
        private readonly ScreenDisplayClass m_display = new ScreenDisplayClass();
        private IEnvelope m_extent;
        private bool m_active;

        public PageLayoutClass()
        {
            EnvelopeClass page = new EnvelopeClass();
            page.PutCoords(0, 0, 21, 29.7);
            m_extent = page;
            m_display.DisplayTransformation.VisibleBounds = page;
        }

        internal void AddMapFrame(IMap map)
        {
            MapFrameClass frame = new MapFrameClass { Map = map };
            EnvelopeClass box = new EnvelopeClass();
            box.PutCoords(1, 1, 20, 28.7);
            frame.Geometry = box;
            m_graphics.AddElement(frame, 0);
        }

        public IMap FocusMap
        {
            get { IMapFrame f = m_graphics.Elements.OfType<IMapFrame>().FirstOrDefault(); return f == null ? null : f.Map; }
            set { IMapFrame f = m_graphics.Elements.OfType<IMapFrame>().FirstOrDefault(); if (f != null) f.Map = value; else AddMapFrame(value); }
        }

        public IEnvelope Extent { get { return (IEnvelope)((IClone)m_extent).Clone(); } set { m_extent = value; m_display.DisplayTransformation.VisibleBounds = value; } }
        public IEnvelope FullExtent { get { return m_extent; } set { } }
        public IScreenDisplay ScreenDisplay { get { return m_display; } }
        public IGraphicsContainer GraphicsContainer { get { return this; } }
        public bool IsActive() { return m_active; }
        public void Activate(int hWnd) { m_active = true; m_display.hWnd = hWnd; }
        public void Deactivate() { m_active = false; }
        /// <summary>
        /// Refresh and PartialRefresh on this page layout have empty bodies and draw nothing,
        /// unlike ArcObjects, where they redraw the layout view.
        /// </summary>
        public virtual void Refresh() { }
        public virtual void PartialRefresh(esriViewDrawPhase phase, object data, IEnvelope envelope) { }
        public virtual void ContentsChanged() { }
        public void AddElement(IElement Element, int zorder) { m_graphics.AddElement(Element, zorder); }
        public void DeleteElement(IElement Element) { m_graphics.DeleteElement(Element); }
        public void DeleteAllElements() { m_graphics.DeleteAllElements(); }
        public IElement Next() { return m_graphics.Next(); }
        public void Reset() { m_graphics.Reset(); }
    }
}
