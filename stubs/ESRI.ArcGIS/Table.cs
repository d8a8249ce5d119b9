// Stand-in for the ArcObjects tables and feature classes (esriGeodatabase): the rows of a table live
// in a System.Data.DataTable (one column per field); where clauses are evaluated with
// DataView.RowFilter after translating the little that differs ("FIELD" -> [FIELD], date '...'
// literals, UPPER/LOWER, which RowFilter's case-insensitive compare makes unnecessary). Rows, cursors
// (search, update, insert), spatial filters (NetTopologySuite) and selection sets (OID sets with set
// operations) work on it. Changes to tables of a shapefile workspace are written back to the files.
// Feature classes of file and personal geodatabases keep Shape_Length (lines, polygons) and Shape_Area
// (polygons) from each feature's geometry when it is stored; shapefiles have no such fields.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    public partial class TableClass : DatasetBase, ITable, IObjectClass, IObjectClassInfo2, ISchemaLock
    {
        private const string c_hiddenOid = "__OID__";
        internal FieldsClass m_fields = new FieldsClass();
        internal DataTable Data;
        internal DataColumn OidColumn;
        internal int NextOid;
        internal bool Dirty;
        private static int s_classIds;
        private readonly int m_classId = ++s_classIds;

        internal TableClass(WorkspaceClass workspace, string name, IFields fields, int firstOid)
            : base(workspace, name)
        {
            Data = new DataTable(name) { CaseSensitive = false, Locale = CultureInfo.InvariantCulture };
            NextOid = firstOid;
            for (int i = 0; i < fields.FieldCount; i++)
            {
                AddFieldInternal(fields.get_Field(i));
            }
            if (OidColumn == null)
            {
                OidColumn = Data.Columns.Add(c_hiddenOid, typeof(int));
            }
        }

        public override esriDatasetType Type { get { return esriDatasetType.esriDTTable; } }

        /// <summary>The .NET type of the DataTable column that holds a field's values.</summary>
        internal static Type ColumnType(esriFieldType t)
        {
            switch (t)
            {
                case esriFieldType.esriFieldTypeSmallInteger: return typeof(short);
                case esriFieldType.esriFieldTypeInteger:
                case esriFieldType.esriFieldTypeOID: return typeof(int);
                case esriFieldType.esriFieldTypeSingle: return typeof(float);
                case esriFieldType.esriFieldTypeDouble: return typeof(double);
                case esriFieldType.esriFieldTypeDate: return typeof(DateTime);
                case esriFieldType.esriFieldTypeString:
                case esriFieldType.esriFieldTypeGUID:
                case esriFieldType.esriFieldTypeGlobalID:
                case esriFieldType.esriFieldTypeXML: return typeof(string);
                default: return typeof(object);
            }
        }

        /// <summary>Converts a value to what a field stores, as ArcObjects does for variants.</summary>
        public static object ConvertValue(IField field, object value)
        {
            if (value == null || value is DBNull) return DBNull.Value;
            Type t = ColumnType(field.Type);
            if (t == typeof(object))
            {
                if (field.Type == esriFieldType.esriFieldTypeGeometry && !(value is IGeometry))
                {
                    throw new COMException("The value type is incompatible with the field type.", unchecked((int)0x80040952));
                }
                return value;
            }
            if (t.IsInstanceOfType(value)) return value;
            try
            {
                if (value is string && t != typeof(string))
                {
                    string s = ((string)value).Trim();
                    if (s.Length == 0) return DBNull.Value;
                    if (t == typeof(DateTime)) return DateTime.Parse(s, CultureInfo.CurrentCulture);
                    return Convert.ChangeType(double.Parse(s, NumberStyles.Any, CultureInfo.CurrentCulture), t, CultureInfo.InvariantCulture);
                }
                if (t == typeof(string)) return Convert.ToString(value, CultureInfo.CurrentCulture);
                return Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                throw new COMException("The value type is incompatible with the field type.", unchecked((int)0x80040952));
            }
        }

        internal virtual void AddFieldInternal(IField field)
        {
            if (field.Type == esriFieldType.esriFieldTypeOID)
            {
                IFieldEdit fe = field as IFieldEdit;
                if (fe != null)
                {
                    fe.Editable = false;
                    fe.IsNullable = false;
                }
            }
            m_fields.AddField(field);
            DataColumn col = Data.Columns.Add(field.Name, ColumnType(field.Type));
            if (field.Type == esriFieldType.esriFieldTypeOID)
            {
                if (OidColumn != null && OidColumn.ColumnName == c_hiddenOid)
                {
                    foreach (DataRow r in Data.Rows) r[col] = r[OidColumn];
                    Data.Columns.Remove(OidColumn);
                }
                OidColumn = col;
            }
        }

        internal DataColumn Column(int fieldIndex)
        {
            return Data.Columns[m_fields.get_Field(fieldIndex).Name];
        }

        // ----- IClass / IObjectClass -----

        public IFields Fields { get { return m_fields; } }
        public int FindField(string Name) { return m_fields.FindField(Name); }
        public bool HasOID { get { return OidColumn.ColumnName != c_hiddenOid; } }
        public string OIDFieldName { get { return HasOID ? OidColumn.ColumnName : ""; } }
        public int ObjectClassID { get { return m_classId; } }
        public string AliasName { get; set; }

        public void AddField(IField Field)
        {
            if (FindField(Field.Name) >= 0)
            {
                throw new COMException("Field already exists: " + Field.Name, unchecked((int)0x80040655));
            }
            AddFieldInternal(Field);
            Touch(true);
        }

        public void DeleteField(IField Field)
        {
            int i = FindField(Field.Name);
            if (i < 0) return;
            IField f = m_fields.get_Field(i);
            if (f.Type == esriFieldType.esriFieldTypeOID || f.Type == esriFieldType.esriFieldTypeGeometry)
            {
                throw new COMException("Cannot delete a required field.", unchecked((int)0x80040656));
            }
            Data.Columns.Remove(f.Name);
            m_fields.DeleteField(f);
            Touch(true);
        }

        public bool CanBypassEditSession() { return true; }
        public bool CanBypassStoreMethod() { return true; }

        // ----- changes -----

        /// <summary>Marks the table changed; writes it out now unless an edit session or buffered insert defers it.</summary>
        internal void Touch(bool writeNow)
        {
            Dirty = true;
            if (writeNow && !m_workspace.IsBeingEdited())
            {
                Persist();
            }
        }

        internal void Persist()
        {
            if (Dirty && !Deleted)
            {
                m_workspace.PersistDataset(this);
                Dirty = false;
            }
        }

        internal DataRow RowByOid(int oid)
        {
            foreach (DataRow r in Data.Rows)
            {
                if (r.RowState != DataRowState.Deleted && (int)r[OidColumn] == oid) return r;
            }
            return null;
        }

        internal int InsertValues(RowClass values)
        {
            DataRow dr = Data.NewRow();
            int oid = values != null && values.PendingOid >= 0 ? values.PendingOid : NextOid++;
            dr[OidColumn] = oid;
            WriteValues(dr, values);
            Data.Rows.Add(dr);
            return oid;
        }

        internal void WriteValues(DataRow dr, RowClass values)
        {
            if (values == null) return;
            for (int i = 0; i < m_fields.FieldCount; i++)
            {
                IField f = m_fields.get_Field(i);
                if (f.Type == esriFieldType.esriFieldTypeOID) continue;
                object v = values.ValueByName(f.Name);
                if (v is IGeometry)
                {
                    IGeometry g = (IGeometry)((IClone)v).Clone();
                    if (this is IGeoDataset) g.SpatialReference = ((IGeoDataset)this).SpatialReference;
                    v = g;
                }
                dr[f.Name] = ConvertValue(f, v);
            }
            FeatureClassClass fc = this as FeatureClassClass;
            IGeometry shape = fc == null ? null : dr[fc.ShapeFieldName] as IGeometry;
            if (fc != null && fc.LengthField != null) dr[fc.LengthField.Name] = shape == null ? DBNull.Value : (object)((ICurve)shape).Length;
            if (fc != null && fc.AreaField != null) dr[fc.AreaField.Name] = shape == null ? DBNull.Value : (object)((IArea)shape).Area;
        }

        // ----- queries -----

        /// <summary>The rows a filter selects, in OID order (or the ORDER BY of the postfix clause).</summary>
        internal List<DataRow> Query(IQueryFilter filter)
        {
            // The filter's SubFields are never read, so every field of each selected row keeps its
            // value; ArcObjects fetches only the fields listed in SubFields.
            string where = filter == null ? "" : WhereClauses.Translate(filter.WhereClause);
            string sort = "";
            IQueryFilterDefinition def = filter as IQueryFilterDefinition;
            if (def != null && !string.IsNullOrEmpty(def.PostfixClause))
            {
                Match m = Regex.Match(def.PostfixClause, @"ORDER\s+BY\s+(.+)$", RegexOptions.IgnoreCase);
                if (m.Success) sort = WhereClauses.Translate(m.Groups[1].Value);
            }
            List<DataRow> rows;
            try
            {
                DataView view = new DataView(Data, where, sort, DataViewRowState.CurrentRows);
                rows = view.Cast<DataRowView>().Select(v => v.Row).ToList();
            }
            catch (Exception ex) when (ex is EvaluateException || ex is SyntaxErrorException || ex is InvalidCastException || ex is FormatException || ex is IndexOutOfRangeException || ex is ArgumentException)
            {
                throw new COMException("An invalid SQL statement was used. [" + (filter == null ? "" : filter.WhereClause) + "] " + ex.Message, unchecked((int)0x80040358));
            }
            ISpatialFilter sf = filter as ISpatialFilter;
            if (sf != null && sf.Geometry != null && this is FeatureClassClass)
            {
                FeatureClassClass fc = (FeatureClassClass)this;
                string shapeField = string.IsNullOrEmpty(sf.GeometryField) ? fc.ShapeFieldName : sf.GeometryField;
                rows = rows.Where(r => SpatialMatch(r[shapeField] as IGeometry, sf)).ToList();
            }
            return rows;
        }

        private static bool SpatialMatch(IGeometry shape, ISpatialFilter sf)
        {
            if (shape == null || shape.IsEmpty) return false;
            NetTopologySuite.Geometries.Geometry q = GeometryBase.NtsOf(sf.Geometry), s = GeometryBase.NtsOf(shape);
            switch (sf.SpatialRel)
            {
                case esriSpatialRelEnum.esriSpatialRelEnvelopeIntersects:
                case esriSpatialRelEnum.esriSpatialRelIndexIntersects: return q.EnvelopeInternal.Intersects(s.EnvelopeInternal);
                case esriSpatialRelEnum.esriSpatialRelTouches: return q.Touches(s);
                case esriSpatialRelEnum.esriSpatialRelOverlaps: return q.Overlaps(s);
                case esriSpatialRelEnum.esriSpatialRelCrosses: return q.Crosses(s);
                case esriSpatialRelEnum.esriSpatialRelWithin: return s.Covers(q);
                case esriSpatialRelEnum.esriSpatialRelContains: return q.Covers(s);
                // esriSpatialRelRelation also lands here, so the filter's SpatialRelDescription is
                // never tested and any intersecting shape matches; ArcObjects evaluates that
                // relation string instead.
                default: return q.Intersects(s);
            }
        }

        // ----- ITable -----

        public IRow CreateRow()
        {
            RowClass r = NewRow();
            r.PendingOid = NextOid++;
            return r;
        }

        public IRowBuffer CreateRowBuffer() { return NewRow(); }

        internal virtual RowClass NewRow() { return new RowClass(this, null); }

        public IRow GetRow(int OID)
        {
            DataRow dr = RowByOid(OID);
            if (dr == null)
            {
                throw new COMException("A requested row object could not be located.", unchecked((int)0x80040950));
            }
            return new RowClass(this, dr);
        }

        public ICursor GetRows(object oids, bool Recycling)
        {
            HashSet<int> ids = new HashSet<int>(((System.Collections.IEnumerable)oids).Cast<object>().Select(Convert.ToInt32));
            return new CursorClass(this, Data.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted && ids.Contains((int)r[OidColumn])).ToList(), CursorKind.Search);
        }

        public int RowCount(IQueryFilter QueryFilter) { return Query(QueryFilter).Count; }
        /// <summary>
        /// Recycling is ignored here, in Update and in GetRows: NextRow builds a new RowClass for
        /// each row, while a recycling ArcObjects cursor hands back one row object and overwrites
        /// its values on each call.
        /// </summary>
        public ICursor Search(IQueryFilter QueryFilter, bool Recycling) { return new CursorClass(this, Query(QueryFilter), CursorKind.Search); }
        public ICursor Update(IQueryFilter QueryFilter, bool Recycling) { return new CursorClass(this, Query(QueryFilter), CursorKind.Update); }
        /// <summary>
        /// useBuffering is ignored: InsertRow adds each row to the DataTable at once, so searches
        /// see it before Flush, which here only writes the files; ArcObjects may hold buffered
        /// inserts until Flush or until the cursor is released.
        /// </summary>
        public ICursor Insert(bool useBuffering) { return new CursorClass(this, new List<DataRow>(), CursorKind.Insert); }

        /// <summary>
        /// selType and selectionContainer are ignored, and the result is always an in-memory OID
        /// set; ArcObjects uses them to choose ID-set, snapshot or hybrid storage and a scratch
        /// workspace.
        /// </summary>
        public ISelectionSet Select(IQueryFilter QueryFilter, esriSelectionType selType, esriSelectionOption selOption, IWorkspace selectionContainer)
        {
            SelectionSetClass set = new SelectionSetClass(this);
            if (selOption != esriSelectionOption.esriSelectionOptionEmpty)
            {
                foreach (DataRow r in Query(QueryFilter))
                {
                    set.Add((int)r[OidColumn]);
                    if (selOption == esriSelectionOption.esriSelectionOptionOnlyOne) break;
                }
            }
            return set;
        }

        public void DeleteSearchedRows(IQueryFilter QueryFilter)
        {
            foreach (DataRow r in Query(QueryFilter)) r.Delete();
            Data.AcceptChanges();
            Touch(true);
        }

        public void UpdateSearchedRows(IQueryFilter QueryFilter, IRowBuffer buffer)
        {
            foreach (DataRow r in Query(QueryFilter))
            {
                for (int i = 0; i < buffer.Fields.FieldCount; i++)
                {
                    IField f = buffer.Fields.get_Field(i);
                    object v = buffer.get_Value(i);
                    if (f.Type == esriFieldType.esriFieldTypeOID || v == null || v is DBNull) continue;
                    int j = FindField(f.Name);
                    if (j >= 0) r[m_fields.get_Field(j).Name] = ConvertValue(m_fields.get_Field(j), v);
                }
            }
            Touch(true);
        }

        /// <summary>Writes a dirty table before the process ends.</summary>
        internal void PersistAtExit()
        {
            try { Persist(); } catch (Exception) { }
        }
    }

    public partial class FeatureClassClass : TableClass, IFeatureClass, IGeoDataset
    {
        internal FeatureDatasetClass m_featureDataset;

        internal FeatureClassClass(WorkspaceClass workspace, string name, IFields fields, string shapeFieldName, esriFeatureType featureType, int firstOid)
            : base(workspace, name, fields, firstOid)
        {
            FeatureType = featureType;
            int i = FindField(shapeFieldName ?? "Shape");
            if (i < 0)
            {
                for (int j = 0; j < fields.FieldCount; j++)
                {
                    if (fields.get_Field(j).Type == esriFieldType.esriFieldTypeGeometry) { i = j; break; }
                }
            }
            if (i < 0)
            {
                throw new COMException("The shape field is missing.", unchecked((int)0x80040354));
            }
            ShapeFieldName = m_fields.get_Field(i).Name;
            // A geodatabase keeps each feature's length (lines and polygons) and area (polygons) in fields of its own.
            bool gdb = workspace.Kind == WorkspaceKind.FileGDB || workspace.Kind == WorkspaceKind.AccessGDB;
            if (gdb && (ShapeType == esriGeometryType.esriGeometryPolyline || ShapeType == esriGeometryType.esriGeometryPolygon)) LengthField = KeptField(ShapeFieldName + "_Length");
            if (gdb && ShapeType == esriGeometryType.esriGeometryPolygon) AreaField = KeptField(ShapeFieldName + "_Area");
        }

        private IField KeptField(string name)
        {
            if (FindField(name) < 0) AddFieldInternal(new FieldClass { Name = name, Type = esriFieldType.esriFieldTypeDouble, Editable = false });
            return m_fields.get_Field(FindField(name));
        }

        public override esriDatasetType Type { get { return esriDatasetType.esriDTFeatureClass; } }
        public string ShapeFieldName { get; private set; }
        public esriFeatureType FeatureType { get; private set; }
        public int FeatureClassID { get { return ObjectClassID; } }
        public IField AreaField { get; private set; }
        public IField LengthField { get; private set; }
        public IFeatureDataset FeatureDataset { get { return m_featureDataset; } }

        internal IGeometryDef GeometryDef { get { return m_fields.get_Field(FindField(ShapeFieldName)).GeometryDef; } }

        public esriGeometryType ShapeType
        {
            get { IGeometryDef d = GeometryDef; return d == null ? esriGeometryType.esriGeometryPoint : d.GeometryType; }
        }

        public ISpatialReference SpatialReference
        {
            get { IGeometryDef d = GeometryDef; return d == null ? null : d.SpatialReference; }
        }

        public IEnvelope Extent
        {
            get
            {
                EnvelopeClass env = new EnvelopeClass();
                env.SpatialReference = SpatialReference;
                foreach (DataRow r in Data.Rows)
                {
                    if (r.RowState == DataRowState.Deleted) continue;
                    IGeometry g = r[ShapeFieldName] as IGeometry;
                    if (g != null && !g.IsEmpty) env.Union(g.Envelope);
                }
                return env;
            }
        }

        internal override RowClass NewRow() { return new RowClass(this, null); }

        public IFeature CreateFeature() { return (IFeature)CreateRow(); }
        public IFeature GetFeature(int ID) { return (IFeature)GetRow(ID); }
        public IFeatureCursor GetFeatures(object fids, bool Recycling) { return (IFeatureCursor)GetRows(fids, Recycling); }
        public IFeatureBuffer CreateFeatureBuffer() { return NewRow(); }
        public int FeatureCount(IQueryFilter QueryFilter) { return RowCount(QueryFilter); }
        IFeatureCursor IFeatureClass.Search(IQueryFilter filter, bool Recycling) { return (IFeatureCursor)Search(filter, Recycling); }
        IFeatureCursor IFeatureClass.Update(IQueryFilter filter, bool Recycling) { return (IFeatureCursor)Update(filter, Recycling); }
        IFeatureCursor IFeatureClass.Insert(bool useBuffering) { return (IFeatureCursor)Insert(useBuffering); }
    }

    /// <summary>A row or feature of a stand-in table, or a row/feature buffer; edits reach the table on Store.</summary>
    public partial class RowClass : StandInObject, IObject, IFeature, IFeatureBuffer
    {
        internal readonly TableClass m_table;
        internal DataRow m_dataRow;
        internal int PendingOid = -1;
        private readonly object[] m_values;

        internal RowClass(TableClass table, DataRow dr)
        {
            m_table = table;
            m_dataRow = dr;
            m_values = new object[table.m_fields.FieldCount];
            for (int i = 0; i < m_values.Length; i++)
            {
                IField f = table.m_fields.get_Field(i);
                if (dr != null)
                {
                    object v = dr[f.Name];
                    m_values[i] = v is IClone && v is IGeometry ? ((IClone)v).Clone() : v;
                }
                else
                {
                    m_values[i] = f.DefaultValue == null ? (object)DBNull.Value : f.DefaultValue;
                }
            }
        }

        internal object ValueByName(string name)
        {
            int i = m_table.FindField(name);
            return i < 0 ? DBNull.Value : m_values[i];
        }

        public IFields Fields { get { return m_table.Fields; } }

        public object get_Value(int Index)
        {
            if (m_table.m_fields.get_Field(Index).Type == esriFieldType.esriFieldTypeOID)
            {
                return HasOID || PendingOid >= 0 ? (object)OID : DBNull.Value;
            }
            return m_values[Index] ?? DBNull.Value;
        }

        public void set_Value(int Index, object Value)
        {
            IField f = m_table.m_fields.get_Field(Index);
            if (f.Type == esriFieldType.esriFieldTypeOID)
            {
                return;
            }
            m_values[Index] = TableClass.ConvertValue(f, Value);
        }

        public bool HasOID { get { return m_table.HasOID; } }

        public int OID
        {
            get
            {
                if (m_dataRow != null && m_dataRow.RowState != DataRowState.Deleted && m_dataRow.RowState != DataRowState.Detached) return (int)m_dataRow[m_table.OidColumn];
                return PendingOid;
            }
        }

        public ITable Table { get { return m_table; } }
        public IObjectClass Class { get { return m_table; } }

        public void Store()
        {
            if (m_dataRow == null || m_dataRow.RowState == DataRowState.Detached)
            {
                int oid = m_table.InsertValues(this);
                m_dataRow = m_table.RowByOid(oid);
            }
            else
            {
                m_table.WriteValues(m_dataRow, this);
            }
            m_table.Touch(true);
        }

        public void Delete()
        {
            if (m_dataRow != null && m_dataRow.RowState != DataRowState.Detached && m_dataRow.RowState != DataRowState.Deleted)
            {
                PendingOid = OID;
                m_dataRow.Delete();
                m_table.Data.AcceptChanges();
                m_table.Touch(true);
            }
        }

        private int ShapeIndex
        {
            get
            {
                FeatureClassClass fc = m_table as FeatureClassClass;
                if (fc == null) throw new InvalidCastException("The row is not a feature.");
                return fc.FindField(fc.ShapeFieldName);
            }
        }

        public IGeometry Shape
        {
            get { return m_values[ShapeIndex] as IGeometry; }
            set
            {
                IGeometry g = value;
                if (g != null && g.SpatialReference == null) g.SpatialReference = ((FeatureClassClass)m_table).SpatialReference;
                m_values[ShapeIndex] = g == null ? (object)DBNull.Value : g;
            }
        }

        public IGeometry ShapeCopy { get { IGeometry g = Shape; return g == null ? null : (IGeometry)((IClone)g).Clone(); } }
        public IEnvelope Extent { get { IGeometry g = Shape; return g == null ? new EnvelopeClass() : g.Envelope; } }
        public esriFeatureType FeatureType { get { return ((FeatureClassClass)m_table).FeatureType; } }
    }

    internal enum CursorKind { Search, Update, Insert }

    public partial class CursorClass : StandInObject, ICursor, IFeatureCursor
    {
        private readonly TableClass m_table;
        private readonly List<DataRow> m_rows;
        /// <summary>
        /// The kind is stored but never checked, so a search cursor here accepts InsertRow,
        /// UpdateRow and DeleteRow, which ArcObjects refuses on a search cursor.
        /// </summary>
        private readonly CursorKind m_kind;
        private int m_pos;
        private RowClass m_current;
        private bool m_pending;

        internal CursorClass(TableClass table, List<DataRow> rows, CursorKind kind)
        {
            m_table = table;
            m_rows = rows;
            m_kind = kind;
        }

        public IFields Fields { get { return m_table.Fields; } }
        public int FindField(string Name) { return m_table.FindField(Name); }

        public IRow NextRow()
        {
            while (m_pos < m_rows.Count)
            {
                DataRow dr = m_rows[m_pos++];
                if (dr.RowState == DataRowState.Deleted || dr.RowState == DataRowState.Detached) continue;
                m_current = new RowClass(m_table, dr);
                return m_current;
            }
            m_current = null;
            return null;
        }

        public IFeature NextFeature() { return (IFeature)NextRow(); }

        public object InsertRow(IRowBuffer buffer)
        {
            RowClass values = buffer as RowClass;
            if (values == null || values.m_table != m_table)
            {
                values = m_table.NewRow();
                for (int i = 0; i < buffer.Fields.FieldCount; i++)
                {
                    int j = m_table.FindField(buffer.Fields.get_Field(i).Name);
                    if (j >= 0) values.set_Value(j, buffer.get_Value(i));
                }
            }
            int oid = m_table.InsertValues(values);
            values.PendingOid = -1;
            m_pending = true;
            m_table.Touch(false);
            return oid;
        }

        public object InsertFeature(IFeatureBuffer buffer) { return InsertRow(buffer); }
        public void UpdateRow(IRow Row) { Row.Store(); }
        public void UpdateFeature(IFeature Object) { Object.Store(); }

        public void DeleteRow()
        {
            if (m_current != null) m_current.Delete();
        }

        public void DeleteFeature() { DeleteRow(); }

        public void Flush()
        {
            if (m_pending && !m_table.m_workspace.IsBeingEdited())
            {
                m_table.Persist();
            }
            m_pending = false;
        }

        protected internal override void OnRelease()
        {
            Flush();
        }
    }

    public partial class SelectionSetClass : StandInObject, ISelectionSet2
    {
        private readonly TableClass m_table;
        private readonly SortedSet<int> m_oids = new SortedSet<int>();

        internal SelectionSetClass(TableClass table) { m_table = table; }
        internal SelectionSetClass(TableClass table, IEnumerable<int> oids) { m_table = table; foreach (int i in oids) m_oids.Add(i); }

        internal IEnumerable<int> Oids { get { return m_oids; } }
        public int Count { get { return m_oids.Count; } }
        public IEnumIDs IDs { get { return new EnumIDsClass(m_oids); } }
        public ITable Target { get { return m_table; } }
        public IName FullName { get { return m_table.FullName; } }
        public void Add(int OID) { m_oids.Add(OID); }

        public unsafe void AddList(int Count, ref int OIDList)
        {
            fixed (int* p = &OIDList) { for (int i = 0; i < Count; i++) m_oids.Add(p[i]); }
        }

        public unsafe void RemoveList(int Count, ref int OIDList)
        {
            fixed (int* p = &OIDList) { for (int i = 0; i < Count; i++) m_oids.Remove(p[i]); }
        }

        public void Combine(ISelectionSet otherSet, esriSetOperation setOp, out ISelectionSet resultSet)
        {
            SortedSet<int> other = new SortedSet<int>();
            IEnumIDs ids = otherSet.IDs;
            ids.Reset();
            for (int id = ids.Next(); id != -1; id = ids.Next()) other.Add(id);
            SelectionSetClass r = new SelectionSetClass(m_table, m_oids);
            switch (setOp)
            {
                case esriSetOperation.esriSetUnion: r.m_oids.UnionWith(other); break;
                case esriSetOperation.esriSetIntersection: r.m_oids.IntersectWith(other); break;
                case esriSetOperation.esriSetDifference: r.m_oids.ExceptWith(other); break;
                default: r.m_oids.SymmetricExceptWith(other); break;
            }
            resultSet = r;
        }

        private List<DataRow> Rows(IQueryFilter filter)
        {
            return m_table.Query(filter).Where(r => m_oids.Contains((int)r[m_table.OidColumn])).ToList();
        }

        public ISelectionSet Select(IQueryFilter QueryFilter, esriSelectionType selType, esriSelectionOption selOption, IWorkspace selectionContainer)
        {
            SelectionSetClass r = new SelectionSetClass(m_table);
            if (selOption == esriSelectionOption.esriSelectionOptionEmpty) return r;
            foreach (DataRow dr in Rows(QueryFilter))
            {
                r.m_oids.Add((int)dr[m_table.OidColumn]);
                if (selOption == esriSelectionOption.esriSelectionOptionOnlyOne) break;
            }
            return r;
        }

        public void Search(IQueryFilter QueryFilter, bool Recycling, out ICursor Cursor)
        {
            Cursor = new CursorClass(m_table, Rows(QueryFilter), CursorKind.Search);
        }

        public void Update(IQueryFilter QueryFilter, bool Recycling, out ICursor Cursor)
        {
            Cursor = new CursorClass(m_table, Rows(QueryFilter), CursorKind.Update);
        }

        /// <summary>Drops the OIDs of rows deleted since the selection was made.</summary>
        public void Refresh()
        {
            HashSet<int> live = new HashSet<int>(m_table.Data.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted).Select(r => (int)r[m_table.OidColumn]));
            m_oids.RemoveWhere(i => !live.Contains(i));
        }

        public void MakePermanent() { }
    }

    /// <summary>Translates ArcGIS SQL where clauses to DataView.RowFilter expressions.</summary>
    public static partial class WhereClauses
    {
        public static string Translate(string where)
        {
            if (string.IsNullOrWhiteSpace(where)) return "";
            StringBuilder sb = new StringBuilder();
            int i = 0;
            while (i < where.Length)
            {
                char c = where[i];
                if (c == '\'')
                {
                    int e = i + 1;
                    while (e < where.Length)
                    {
                        if (where[e] == '\'' && e + 1 < where.Length && where[e + 1] == '\'') { e += 2; continue; }
                        if (where[e] == '\'') break;
                        e++;
                    }
                    sb.Append(where, i, Math.Min(e, where.Length - 1) - i + 1);
                    i = e + 1;
                }
                else if (c == '"')
                {
                    int e = where.IndexOf('"', i + 1);
                    if (e < 0) e = where.Length;
                    sb.Append('[').Append(where, i + 1, e - i - 1).Append(']');
                    i = e + 1;
                }
                else if (c == '[')
                {
                    int e = where.IndexOf(']', i + 1);
                    if (e < 0) e = where.Length - 1;
                    sb.Append(where, i, e - i + 1);
                    i = e + 1;
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    int e = i;
                    while (e < where.Length && (char.IsLetterOrDigit(where[e]) || where[e] == '_' || where[e] == '.')) e++;
                    string word = where.Substring(i, e - i);
                    string upper = word.ToUpperInvariant();
                    int k = e;
                    while (k < where.Length && char.IsWhiteSpace(where[k])) k++;
                    if ((upper == "DATE" || upper == "TIMESTAMP") && k < where.Length && where[k] == '\'')
                    {
                        int end = where.IndexOf('\'', k + 1);
                        sb.Append('#').Append(where, k + 1, end - k - 1).Append('#');
                        i = end + 1;
                        continue;
                    }
                    if ((upper == "UPPER" || upper == "LOWER" || upper == "UCASE" || upper == "LCASE") && k < where.Length && where[k] == '(')
                    {
                        i = k;
                        continue;
                    }
                    if (word.Contains(".") && !Regex.IsMatch(word, "^[0-9.]+$"))
                    {
                        word = word.Substring(word.LastIndexOf('.') + 1);
                    }
                    sb.Append(word);
                    i = e;
                }
                else if (c == '!' && i + 1 < where.Length && where[i + 1] == '=')
                {
                    sb.Append("<>");
                    i += 2;
                }
                else
                {
                    sb.Append(c);
                    i++;
                }
            }
            return sb.ToString();
        }
    }
}
