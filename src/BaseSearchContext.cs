/*
 * Base for paged searches. Subclasses fetch pages on demand, and TotalPages is computed from
 * TotalItems and PageLen.
 */
namespace SELVILOR.Printer
{
    public abstract class BaseSearchContext
    {
        public int PageLen { get; set; } = 50;
        public int TotalItems { get; set; } = -1;
        /// <summary>
        /// 120 items at PageLen 50 gives 119/50+1 = 3 pages. While TotalItems is still -1, integer
        /// division gives 1 page.
        /// </summary>
        public int TotalPages { get { return (TotalItems - 1) / PageLen + 1;  } }

        public abstract string Fingerprint { get; }

        public abstract string DefaultSearchString { get; set; }

        public abstract bool HasPage(int page);
        public abstract void LoadPage(int page = 1);
    }
}
