/*
 * Pairs a value of any type with the text shown for it; the constructor sets both, and each stays
 * settable.
 */
namespace SELVILOR.Printer
{
    public class ListItem<T>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private T _item = default(T);
        public T Item { get { return _item; } set { _item = value; } }
        public string DisplayText { get; set; } = "";

        public ListItem(T item, string display)
        {
            Item = item;
            DisplayText = display;
        }
    }
}
