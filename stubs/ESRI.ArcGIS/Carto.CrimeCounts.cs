// Stand-in for ITable (esriGeoDatabase) as ArcMap's feature layers and stand-alone tables implement it:
// the layer or table answers as the table it shows, so its rows, fields, counts and selections are
// those of its display table (joins included), with its definition query applied to searches,
// counts and selections.
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.Carto
{
    public partial class FeatureLayerClass : ITable
    {
        private ITable Shown { get { return DisplayTable; } }

        IFields IClass.Fields { get { return Shown.Fields; } }
        int IClass.FindField(string Name) { return Shown.FindField(Name); }
        bool IClass.HasOID { get { return Shown.HasOID; } }
        string IClass.OIDFieldName { get { return Shown.OIDFieldName; } }
        void IClass.AddField(IField Field) { Shown.AddField(Field); }
        void IClass.DeleteField(IField Field) { Shown.DeleteField(Field); }
        IRow ITable.CreateRow() { return Shown.CreateRow(); }
        IRowBuffer ITable.CreateRowBuffer() { return Shown.CreateRowBuffer(); }
        IRow ITable.GetRow(int OID) { return Shown.GetRow(OID); }
        ICursor ITable.GetRows(object oids, bool Recycling) { return Shown.GetRows(oids, Recycling); }
        ICursor ITable.Search(IQueryFilter QueryFilter, bool Recycling) { return SearchDisplayTable(QueryFilter, Recycling); }
        int ITable.RowCount(IQueryFilter QueryFilter) { return SelectDisplayTable(QueryFilter, esriSelectionType.esriSelectionTypeIDSet, esriSelectionOption.esriSelectionOptionNormal, null).Count; }
        ISelectionSet ITable.Select(IQueryFilter QueryFilter, esriSelectionType selType, esriSelectionOption selOption, IWorkspace selectionContainer) { return SelectDisplayTable(QueryFilter, selType, selOption, selectionContainer); }
        ICursor ITable.Update(IQueryFilter QueryFilter, bool Recycling) { return Shown.Update(WithDefinition(QueryFilter), Recycling); }
        ICursor ITable.Insert(bool useBuffering) { return Shown.Insert(useBuffering); }
        void ITable.DeleteSearchedRows(IQueryFilter QueryFilter) { Shown.DeleteSearchedRows(WithDefinition(QueryFilter)); }
        void ITable.UpdateSearchedRows(IQueryFilter QueryFilter, IRowBuffer buffer) { Shown.UpdateSearchedRows(WithDefinition(QueryFilter), buffer); }
    }

    public partial class StandaloneTableClass : ITable
    {
        IRow ITable.CreateRow() { return m_table.CreateRow(); }
        IRowBuffer ITable.CreateRowBuffer() { return m_table.CreateRowBuffer(); }
        IRow ITable.GetRow(int OID) { return m_table.GetRow(OID); }
        ICursor ITable.GetRows(object oids, bool Recycling) { return m_table.GetRows(oids, Recycling); }
        ICursor ITable.Search(IQueryFilter QueryFilter, bool Recycling) { return SearchDisplayTable(QueryFilter, Recycling); }
        int ITable.RowCount(IQueryFilter QueryFilter) { return SelectDisplayTable(QueryFilter, esriSelectionType.esriSelectionTypeIDSet, esriSelectionOption.esriSelectionOptionNormal, null).Count; }
        ISelectionSet ITable.Select(IQueryFilter QueryFilter, esriSelectionType selType, esriSelectionOption selOption, IWorkspace selectionContainer) { return SelectDisplayTable(QueryFilter, selType, selOption, selectionContainer); }
        ICursor ITable.Update(IQueryFilter QueryFilter, bool Recycling) { return m_table.Update(WithDefinition(QueryFilter), Recycling); }
        ICursor ITable.Insert(bool useBuffering) { return m_table.Insert(useBuffering); }
        void ITable.DeleteSearchedRows(IQueryFilter QueryFilter) { m_table.DeleteSearchedRows(WithDefinition(QueryFilter)); }
        void ITable.UpdateSearchedRows(IQueryFilter QueryFilter, IRowBuffer buffer) { m_table.UpdateSearchedRows(WithDefinition(QueryFilter), buffer); }
    }
}
