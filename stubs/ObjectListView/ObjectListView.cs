// Small working stand-in for the third-party "ObjectListView" list control (namespace
// BrightIdeasSoftware), which no package registry serves. Built on Windows Forms' ListView in
// Details view: one row per model object (kept in the item's Tag), cell texts from each column's
// AspectGetter or AspectName. Only the members the program uses are here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    /// <summary>Returns the value a column shows for one row object.</summary>
    public delegate object AspectGetterDelegate(object rowObject);

    /// <summary>A column whose cell text comes from AspectGetter, else the AspectName member.</summary>
    public class OLVColumn : ColumnHeader
    {
        public OLVColumn() { }

        public OLVColumn(string title, string aspectName)
        {
            Text = title;
            AspectName = aspectName;
        }

        public string AspectName { get; set; }
        public AspectGetterDelegate AspectGetter { get; set; }
        public bool Sortable { get; set; } = true;
        public bool Searchable { get; set; } = true;
        public bool UseFiltering { get; set; } = true;

        /// <summary>The text this column shows for a row object ("" for null or an unknown member).</summary>
        internal string GetText(object rowObject)
        {
            object value = null;
            if (AspectGetter != null)
                value = AspectGetter(rowObject);
            else if (!string.IsNullOrEmpty(AspectName) && rowObject != null)
            {
                Type t = rowObject.GetType();
                PropertyInfo p = t.GetProperty(AspectName, BindingFlags.Public | BindingFlags.Instance);
                FieldInfo f = p == null ? t.GetField(AspectName, BindingFlags.Public | BindingFlags.Instance) : null;
                value = p != null ? p.GetValue(rowObject, null) : f?.GetValue(rowObject);
            }
            return value == null ? "" : value.ToString();
        }
    }

    /// <summary>Raised by a right click over a row.</summary>
    public class CellRightClickEventArgs : EventArgs
    {
        /// <summary>Where the click was, in the list's client coordinates.</summary>
        public Point Location { get; internal set; }
        /// <summary>The row object under the pointer.</summary>
        public object Model { get; internal set; }
    }

    public class ObjectListView : ListView, ISupportInitialize
    {
        public ObjectListView()
        {
            View = View.Details;
        }

        public List<OLVColumn> AllColumns { get; } = new List<OLVColumn>();
        public OLVColumn SelectedColumn { get; set; }
        public OLVColumn PrimarySortColumn { get; set; }
        public SortOrder PrimarySortOrder { get; set; } = SortOrder.None;

        // Display settings: kept, not acted on.
        public string EmptyListMsg { get; set; }
        public bool UseFiltering { get; set; }
        public bool TintSortColumn { get; set; }
        public bool UseCustomSelectionColors { get; set; }
        public Color HighlightBackgroundColor { get; set; }
        public Color HighlightForegroundColor { get; set; }
        public Color AlternateRowBackColor { get; set; }
        public bool IsSearchOnSortColumn { get; set; }

        public event EventHandler<CellRightClickEventArgs> CellRightClick;

        /// <summary>Replaces the rows with one per object, sorted if a sort column is set.</summary>
        public void SetObjects(IEnumerable objects)
        {
            BeginUpdate();
            Items.Clear();
            if (objects != null)
            {
                foreach (object o in objects)
                {
                    var item = new ListViewItem(CellText(0, o)) { Tag = o };
                    for (int i = 1; i < Columns.Count; i++)
                        item.SubItems.Add(CellText(i, o));
                    Items.Add(item);
                }
            }
            EndUpdate();
            if (PrimarySortColumn != null)
                Sort();
        }

        public void ClearObjects()
        {
            Items.Clear();
        }

        public object SelectedObject
        {
            get { return SelectedItems.Count > 0 ? SelectedItems[0].Tag : null; }
        }

        /// <summary>The objects of the checked rows.</summary>
        public IList CheckedObjects
        {
            get
            {
                var list = new ArrayList();
                foreach (ListViewItem item in CheckedItems)
                    list.Add(item.Tag);
                return list;
            }
        }

        public int GetItemCount()
        {
            return Items.Count;
        }

        /// <summary>Orders the rows by the text of PrimarySortColumn in PrimarySortOrder.</summary>
        public new void Sort()
        {
            int col = PrimarySortColumn == null ? -1 : Columns.IndexOf(PrimarySortColumn);
            if (col < 0 || PrimarySortOrder == SortOrder.None)
                return;
            var items = new List<ListViewItem>();
            foreach (ListViewItem item in Items)
                items.Add(item);
            // Stable ordering: equal texts keep their order.
            var keyed = new List<KeyValuePair<int, ListViewItem>>();
            for (int i = 0; i < items.Count; i++)
                keyed.Add(new KeyValuePair<int, ListViewItem>(i, items[i]));
            int sign = PrimarySortOrder == SortOrder.Descending ? -1 : 1;
            keyed.Sort((a, b) =>
            {
                int c = string.Compare(a.Value.SubItems[col].Text, b.Value.SubItems[col].Text, StringComparison.CurrentCulture);
                return c != 0 ? sign * c : a.Key.CompareTo(b.Key);
            });
            var selected = SelectedObject;
            var checkedRows = new HashSet<ListViewItem>();
            foreach (ListViewItem item in CheckedItems)
                checkedRows.Add(item);
            BeginUpdate();
            Items.Clear();
            foreach (var kv in keyed)
            {
                kv.Value.Checked = checkedRows.Contains(kv.Value);
                kv.Value.Selected = false;
                Items.Add(kv.Value);
                if (selected != null && kv.Value.Tag == selected)
                    kv.Value.Selected = true;
            }
            EndUpdate();
        }

        /// <summary>A header click sorts by that column, toggling the order on a repeated click.</summary>
        protected override void OnColumnClick(ColumnClickEventArgs e)
        {
            base.OnColumnClick(e);
            var column = Columns[e.Column] as OLVColumn;
            if (column == null || !column.Sortable)
                return;
            PrimarySortOrder = column == PrimarySortColumn && PrimarySortOrder == SortOrder.Ascending
                ? SortOrder.Descending : SortOrder.Ascending;
            PrimarySortColumn = column;
            Sort();
        }

        /// <summary>A right click over a row selects it and raises CellRightClick.</summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button != MouseButtons.Right)
                return;
            ListViewItem item = GetItemAt(e.X, e.Y);
            if (item == null)
                return;
            if (!item.Selected)
            {
                SelectedItems.Clear();
                item.Selected = true;
            }
            item.Focused = true;
            CellRightClick?.Invoke(this, new CellRightClickEventArgs { Location = e.Location, Model = item.Tag });
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }

        private string CellText(int columnIndex, object rowObject)
        {
            var column = columnIndex < Columns.Count ? Columns[columnIndex] as OLVColumn : null;
            return column == null ? "" : column.GetText(rowObject);
        }
    }
}
