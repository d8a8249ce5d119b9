// Stand-in for DevExpress.XtraTreeList: TreeList (unbound nodes, columns, in-place check/text/memo
// editors, selection, focused node, node dragging), TreeListColumn and TreeListNode. Built on a
// DataGridView: each node is a row (shown in tree order, indented by level), each visible column a
// grid column. Nodes hold their values; the grid only shows them and posts edits back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListOptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
        public bool ReadOnly { get; set; }
        public bool AllowFocus { get; set; } = true;
        public bool AllowMove { get; set; } = true;
        public bool AllowSize { get; set; } = true;
        public bool AllowSort { get; set; } = true;
        public bool AllowMoveToCustomizationForm { get; set; } = true;
        public bool ShowInCustomizationForm { get; set; } = true;
    }

    public class TreeListColumn : Component
    {
        internal TreeList owner;
        string caption = "";
        int width = 75, visibleIndex = -1;
        RepositoryItem columnEdit;

        public string Name { get; set; }
        public string FieldName { get; set; }
        public FormatInfo Format { get; } = new FormatInfo();
        public TreeListOptionsColumn OptionsColumn { get; } = new TreeListOptionsColumn();
        public string Caption { get { return caption; } set { caption = value ?? ""; Changed(); } }
        public int Width { get { return width; } set { width = value; Changed(); } }
        public int VisibleIndex { get { return visibleIndex; } set { visibleIndex = value; Changed(); } }
        public bool Visible
        {
            get { return visibleIndex >= 0; }
            set { if (value != Visible) VisibleIndex = value ? (owner == null ? 0 : owner.Columns.Count) : -1; }
        }
        public RepositoryItem ColumnEdit { get { return columnEdit; } set { columnEdit = value; Changed(); } }
        /// <summary>Position in the TreeList's Columns: the index of this column's value in each node.</summary>
        public int AbsoluteIndex { get { return owner == null ? -1 : owner.Columns.IndexOf(this); } }

        void Changed() { owner?.RefreshColumns(); }
    }

    public class TreeListColumnCollection : IEnumerable<TreeListColumn>
    {
        readonly List<TreeListColumn> list = new List<TreeListColumn>();
        readonly TreeList owner;

        internal TreeListColumnCollection(TreeList owner) { this.owner = owner; }

        public int Count { get { return list.Count; } }
        public TreeListColumn this[int index] { get { return list[index]; } }
        public TreeListColumn this[string fieldName] { get { return list.FirstOrDefault(c => c.FieldName == fieldName); } }
        public int IndexOf(TreeListColumn column) { return list.IndexOf(column); }

        public void Add(TreeListColumn column) { AddRange(new[] { column }); }

        public void AddRange(TreeListColumn[] columns)
        {
            foreach (TreeListColumn column in columns)
            {
                column.owner = owner;
                list.Add(column);
            }
            owner.RefreshColumns();
        }

        public IEnumerator<TreeListColumn> GetEnumerator() { return list.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return list.GetEnumerator(); }
    }
}

namespace DevExpress.XtraTreeList.Nodes
{
    public class TreeListNodes : IEnumerable<TreeListNode>
    {
        internal readonly List<TreeListNode> list = new List<TreeListNode>();
        readonly TreeList tree;

        internal TreeListNodes(TreeList tree) { this.tree = tree; }

        public int Count { get { return list.Count; } }
        public TreeListNode this[int index] { get { return list[index]; } }
        public void Remove(TreeListNode node) { tree.DeleteNode(node); }

        public IEnumerator<TreeListNode> GetEnumerator() { return list.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return list.GetEnumerator(); }
    }

    public class TreeListNode
    {
        internal object[] values;

        internal TreeListNode(TreeList tree, int id, object[] values)
        {
            TreeList = tree;
            Id = id;
            this.values = values;
            Nodes = new TreeListNodes(tree);
        }

        public TreeList TreeList { get; }
        public int Id { get; }
        public TreeListNode ParentNode { get; internal set; }
        public TreeListNodes Nodes { get; }
        public object Tag { get; set; }
        public bool HasChildren { get { return Nodes.Count > 0; } }
        public int Level { get { return ParentNode == null ? 0 : ParentNode.Level + 1; } }
        public TreeListNode FirstNode { get { return Nodes.Count > 0 ? Nodes[0] : null; } }

        /// <summary>The next node with the same parent.</summary>
        public TreeListNode NextNode
        {
            get
            {
                List<TreeListNode> siblings = Owner.list;
                int index = siblings.IndexOf(this);
                return index >= 0 && index + 1 < siblings.Count ? siblings[index + 1] : null;
            }
        }

        internal TreeListNodes Owner { get { return ParentNode != null ? ParentNode.Nodes : TreeList.Nodes; } }

        public object GetValue(object columnID)
        {
            int index = TreeList.ColumnIndex(columnID);
            return index >= 0 && index < values.Length ? values[index] : null;
        }

        public void SetValue(object columnID, object value)
        {
            int index = TreeList.ColumnIndex(columnID);
            if (index < 0) return;
            if (index >= values.Length) Array.Resize(ref values, index + 1);
            values[index] = value;
            TreeList.RefreshNode(this);
        }
    }
}

namespace DevExpress.XtraTreeList
{
    public class TreeListOptionsBehavior
    {
        public bool DragNodes { get; set; }
        public bool CanCloneNodesOnDrop { get; set; }
    }

    public class TreeListOptionsSelection
    {
        internal Action<bool> multiSelectChanged;
        bool multiSelect;
        public bool MultiSelect { get { return multiSelect; } set { multiSelect = value; multiSelectChanged?.Invoke(value); } }
        public bool InvertSelection { get; set; }
    }

    public class TreeListOptionsMenu
    {
        public bool EnableFooterMenu { get; set; } = true;
    }

    /// <summary>The selected nodes, in the order they are shown.</summary>
    public class TreeListMultiSelection : ReadOnlyCollection<TreeListNode>
    {
        internal TreeListMultiSelection(IList<TreeListNode> nodes) : base(nodes) { }
    }

    public class TreeList : DataGridView
    {
        const int Indent = 16;
        int nextId, unboundLoad, syncing, dragRow = -1;
        Point dragStart;
        TreeListNode pendingNode;          // a check cell clicked but not yet posted to its node
        int pendingColumn;
        object pendingValue;

        public TreeList()
        {
            Columns = new TreeListColumnCollection(this);
            Nodes = new TreeListNodes(this);
            OptionsSelection.multiSelectChanged = v => MultiSelect = v;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            AllowUserToResizeRows = false;
            RowHeadersVisible = false;
            MultiSelect = false;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            BackgroundColor = SystemColors.Window;
        }

        public new TreeListColumnCollection Columns { get; }
        public TreeListNodes Nodes { get; }
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();
        public TreeListOptionsSelection OptionsSelection { get; } = new TreeListOptionsSelection();
        public TreeListOptionsMenu OptionsMenu { get; } = new TreeListOptionsMenu();
        public Rectangle CustomizationFormBounds { get; set; }

        /// <summary>Raised before a cell editor opens (a check cell toggles, a text cell starts editing); Cancel stops it.</summary>
        public event CancelEventHandler ShowingEditor;

        public void BeginUnboundLoad() { unboundLoad++; }

        public void EndUnboundLoad()
        {
            if (unboundLoad > 0) unboundLoad--;
            RefreshColumns();
        }

        /// <summary>Adds a node with the given column values (object[]) under the node with the given Id, or at the root for -1.</summary>
        public TreeListNode AppendNode(object nodeData, int parentNodeId)
        {
            return AppendNode(nodeData, parentNodeId < 0 ? null : FindNode(Nodes, parentNodeId));
        }

        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode)
        {
            object[] values = nodeData as object[] ?? new object[] { nodeData };
            TreeListNode node = new TreeListNode(this, nextId++, (object[])values.Clone());
            node.ParentNode = parentNode;
            node.Owner.list.Add(node);
            RefreshRows();
            return node;
        }

        public void ClearNodes()
        {
            Nodes.list.Clear();
            nextId = 0;
            pendingNode = null;
            RefreshRows();
        }

        public void DeleteNode(TreeListNode node)
        {
            if (node == null || node.TreeList != this) return;
            node.Owner.list.Remove(node);
            if (pendingNode == node) pendingNode = null;
            RefreshRows();
        }

        public int GetNodeIndex(TreeListNode node) { return node.Owner.list.IndexOf(node); }

        public void SetNodeIndex(TreeListNode node, int index)
        {
            List<TreeListNode> siblings = node.Owner.list;
            if (!siblings.Remove(node)) return;
            siblings.Insert(Math.Max(0, Math.Min(index, siblings.Count)), node);
            RefreshRows();
        }

        public TreeListMultiSelection Selection
        {
            get
            {
                List<int> rows = SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index).ToList();
                if (rows.Count == 0 && CurrentCell != null) rows.Add(CurrentCell.RowIndex);
                rows.Sort();
                return new TreeListMultiSelection(rows.Select(i => (TreeListNode)Rows[i].Tag).ToList());
            }
        }

        public TreeListNode FocusedNode
        {
            get { return CurrentCell == null ? null : Rows[CurrentCell.RowIndex].Tag as TreeListNode; }
            set
            {
                DataGridViewRow row = RowOf(value);
                if (row == null) return;
                int column = CurrentCell != null ? CurrentCell.ColumnIndex : FirstVisibleGridColumn();
                if (column >= 0) CurrentCell = row.Cells[column];
            }
        }

        public TreeListColumn FocusedColumn
        {
            get { return CurrentCell == null ? null : base.Columns[CurrentCell.ColumnIndex].Tag as TreeListColumn; }
            set
            {
                DataGridViewColumn column = base.Columns.Cast<DataGridViewColumn>().FirstOrDefault(c => c.Tag == value);
                if (column != null && CurrentCell != null) CurrentCell = Rows[CurrentCell.RowIndex].Cells[column.Index];
            }
        }

        /// <summary>Opens the editor of the focused cell.</summary>
        public void ShowEditor()
        {
            if (CurrentCell == null) return;
            TreeListColumn column = (TreeListColumn)base.Columns[CurrentCell.ColumnIndex].Tag;
            if (column.ColumnEdit is RepositoryItemCheckEdit) ToggleCheck(FocusedNode, column);
            else BeginEdit(true);
        }

        /// <summary>Writes the value of the open cell editor to its node.</summary>
        public void PostEditor()
        {
            if (pendingNode != null)
            {
                TreeListNode node = pendingNode;
                pendingNode = null;
                node.SetValue(pendingColumn, pendingValue);
            }
            else if (IsCurrentCellInEditMode)
            {
                CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        internal int ColumnIndex(object columnID)
        {
            if (columnID is TreeListColumn column) return column.AbsoluteIndex;
            if (columnID is string fieldName) return Columns.IndexOf(Columns[fieldName]);
            return Convert.ToInt32(columnID);
        }

        static TreeListNode FindNode(TreeListNodes nodes, int id)
        {
            foreach (TreeListNode node in nodes)
            {
                if (node.Id == id) return node;
                TreeListNode found = FindNode(node.Nodes, id);
                if (found != null) return found;
            }
            return null;
        }

        DataGridViewRow RowOf(TreeListNode node)
        {
            return node == null ? null : Rows.Cast<DataGridViewRow>().FirstOrDefault(r => r.Tag == node);
        }

        int FirstVisibleGridColumn() { return base.Columns.Count > 0 ? 0 : -1; }

        internal void RefreshColumns()
        {
            if (unboundLoad > 0) return;
            if (IsCurrentCellInEditMode) EndEdit();
            syncing++;
            try
            {
                Rows.Clear();
                base.Columns.Clear();
                bool memo = false;
                foreach (TreeListColumn column in Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ThenBy(c => c.AbsoluteIndex))
                {
                    DataGridViewColumn gridColumn;
                    if (column.ColumnEdit is RepositoryItemCheckEdit)
                        gridColumn = new DataGridViewCheckBoxColumn { ThreeState = true, ReadOnly = true };
                    else
                        gridColumn = new DataGridViewTextBoxColumn();
                    if (column.ColumnEdit is RepositoryItemMemoExEdit)
                    {
                        gridColumn.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
                        memo = true;
                    }
                    gridColumn.Tag = column;
                    gridColumn.Name = column.Name;
                    gridColumn.HeaderText = column.Caption;
                    gridColumn.Width = Math.Max(column.Width, 5);
                    gridColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
                    base.Columns.Add(gridColumn);
                }
                AutoSizeRowsMode = memo ? DataGridViewAutoSizeRowsMode.AllCells : DataGridViewAutoSizeRowsMode.None;
            }
            finally { syncing--; }
            RefreshRows();
        }

        /// <summary>Shows every node as a row, in tree order, keeping the focused and selected nodes.</summary>
        void RefreshRows()
        {
            if (unboundLoad > 0 || base.Columns.Count == 0) return;
            if (IsCurrentCellInEditMode) EndEdit();
            TreeListNode focused = FocusedNode;
            int focusedColumn = CurrentCell != null ? CurrentCell.ColumnIndex : 0;
            List<TreeListNode> selected = SelectedRows.Cast<DataGridViewRow>().Select(r => (TreeListNode)r.Tag).ToList();
            syncing++;
            try
            {
                Rows.Clear();
                AddRows(Nodes);
                ClearSelection();
                DataGridViewRow row = RowOf(focused);
                if (row != null) CurrentCell = row.Cells[Math.Min(focusedColumn, base.Columns.Count - 1)];
                else if (Rows.Count == 0) CurrentCell = null;
                if (MultiSelect)
                    foreach (TreeListNode node in selected)
                    {
                        DataGridViewRow r = RowOf(node);
                        if (r != null) r.Selected = true;
                    }
            }
            finally { syncing--; }
        }

        void AddRows(TreeListNodes nodes)
        {
            foreach (TreeListNode node in nodes)
            {
                int index = Rows.Add();
                Rows[index].Tag = node;
                FillRow(Rows[index], node);
                AddRows(node.Nodes);
            }
        }

        void FillRow(DataGridViewRow row, TreeListNode node)
        {
            bool indented = false;
            foreach (DataGridViewColumn gridColumn in base.Columns)
            {
                TreeListColumn column = (TreeListColumn)gridColumn.Tag;
                object value = node.GetValue(column.AbsoluteIndex);
                DataGridViewCell cell = row.Cells[gridColumn.Index];
                if (column.ColumnEdit is RepositoryItemCheckEdit)
                {
                    cell.Value = ToCheckState(value);
                }
                else
                {
                    cell.Value = value;
                    if (!indented)
                    {
                        cell.Style.Padding = new Padding(node.Level * Indent, 0, 0, 0);
                        indented = true;
                    }
                }
            }
        }

        static CheckState ToCheckState(object value)
        {
            if (value == null) return CheckState.Indeterminate;
            return string.Equals(value.ToString(), "True", StringComparison.OrdinalIgnoreCase) ? CheckState.Checked : CheckState.Unchecked;
        }

        internal void RefreshNode(TreeListNode node)
        {
            if (unboundLoad > 0) return;
            DataGridViewRow row = RowOf(node);
            if (row == null) return;
            syncing++;
            try { FillRow(row, node); }
            finally { syncing--; }
        }

        /// <summary>A click on a check cell: ShowingEditor, new value shown, EditValueChanged, then posted to the node.</summary>
        void ToggleCheck(TreeListNode node, TreeListColumn column)
        {
            if (node == null || !column.OptionsColumn.AllowEdit || column.OptionsColumn.ReadOnly) return;
            CancelEventArgs showing = new CancelEventArgs();
            ShowingEditor?.Invoke(this, showing);
            if (showing.Cancel) return;
            bool value = ToCheckState(node.GetValue(column.AbsoluteIndex)) != CheckState.Checked;
            pendingNode = node;
            pendingColumn = column.AbsoluteIndex;
            pendingValue = value;
            DataGridViewRow row = RowOf(node);
            DataGridViewColumn gridColumn = base.Columns.Cast<DataGridViewColumn>().FirstOrDefault(c => c.Tag == column);
            if (row != null && gridColumn != null)
            {
                syncing++;
                try { row.Cells[gridColumn.Index].Value = ToCheckState(value); }
                finally { syncing--; }
            }
            column.ColumnEdit.RaiseEditValueChanged(this);
            PostEditor();
        }

        protected override void OnCellMouseClick(DataGridViewCellMouseEventArgs e)
        {
            base.OnCellMouseClick(e);
            if (e.Button != MouseButtons.Left || e.RowIndex < 0 || e.ColumnIndex < 0) return;
            TreeListColumn column = (TreeListColumn)base.Columns[e.ColumnIndex].Tag;
            if (column.ColumnEdit is RepositoryItemCheckEdit) ToggleCheck((TreeListNode)Rows[e.RowIndex].Tag, column);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Space && CurrentCell != null && !IsCurrentCellInEditMode
                && ((TreeListColumn)base.Columns[CurrentCell.ColumnIndex].Tag).ColumnEdit is RepositoryItemCheckEdit)
            {
                ShowEditor();
                e.Handled = true;
                return;
            }
            base.OnKeyDown(e);
        }

        protected override void OnCellBeginEdit(DataGridViewCellCancelEventArgs e)
        {
            TreeListColumn column = (TreeListColumn)base.Columns[e.ColumnIndex].Tag;
            if (!column.OptionsColumn.AllowEdit || column.OptionsColumn.ReadOnly)
            {
                e.Cancel = true;
                return;
            }
            CancelEventArgs showing = new CancelEventArgs();
            ShowingEditor?.Invoke(this, showing);
            e.Cancel = showing.Cancel;
            base.OnCellBeginEdit(e);
        }

        protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
        {
            base.OnCellValueChanged(e);
            if (syncing > 0 || e.RowIndex < 0 || e.ColumnIndex < 0) return;
            TreeListColumn column = (TreeListColumn)base.Columns[e.ColumnIndex].Tag;
            if (column.ColumnEdit is RepositoryItemCheckEdit) return;
            TreeListNode node = (TreeListNode)Rows[e.RowIndex].Tag;
            int index = column.AbsoluteIndex;
            if (index >= node.values.Length) Array.Resize(ref node.values, index + 1);
            node.values[index] = Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
        }

        // Node dragging (OptionsBehavior.DragNodes): the selected nodes are moved under the node they
        // are dropped on, or to the root when dropped below the last row.
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            dragStart = e.Location;
            dragRow = e.Button == MouseButtons.Left ? HitTest(e.X, e.Y).RowIndex : -1;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (OptionsBehavior.DragNodes && dragRow >= 0 && e.Button == MouseButtons.Left && !IsCurrentCellInEditMode
                && (Math.Abs(e.X - dragStart.X) > SystemInformation.DragSize.Width || Math.Abs(e.Y - dragStart.Y) > SystemInformation.DragSize.Height))
            {
                List<TreeListNode> nodes = Selection.ToList();
                TreeListNode pressed = (TreeListNode)Rows[dragRow].Tag;
                if (!nodes.Contains(pressed)) nodes = new List<TreeListNode> { pressed };
                dragRow = -1;
                DoDragDrop(new DataObject(typeof(TreeListNode[]).FullName, nodes.ToArray()), DragDropEffects.Move);
                return;
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            dragRow = -1;
            base.OnMouseUp(e);
        }

        TreeListNode[] DraggedNodes(DragEventArgs e)
        {
            TreeListNode[] nodes = e.Data?.GetData(typeof(TreeListNode[]).FullName) as TreeListNode[];
            return nodes != null && nodes.All(n => n.TreeList == this) ? nodes : null;
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            e.Effect = DraggedNodes(e) != null ? DragDropEffects.Move : DragDropEffects.None;
        }

        protected override void OnDragDrop(DragEventArgs e)
        {
            base.OnDragDrop(e);
            TreeListNode[] nodes = DraggedNodes(e);
            if (nodes == null) return;
            Point p = PointToClient(new Point(e.X, e.Y));
            int row = HitTest(p.X, p.Y).RowIndex;
            TreeListNode target = row >= 0 ? (TreeListNode)Rows[row].Tag : null;
            foreach (TreeListNode node in nodes)
            {
                bool intoItself = false;
                for (TreeListNode t = target; t != null; t = t.ParentNode) intoItself |= t == node;
                if (intoItself || node.ParentNode == target && target != null) continue;
                node.Owner.list.Remove(node);
                node.ParentNode = target;
                node.Owner.list.Add(node);
            }
            RefreshRows();
        }
    }
}
