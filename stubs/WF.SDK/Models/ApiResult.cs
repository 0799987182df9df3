// Part of the stand-in for the outside fax SDK (WF.SDK).
namespace WF.SDK.Models
{
    /// <summary>
    /// The answer of every service call. It travels as JSON: {"Success":..,"ErrorString":..,"Result":..}.
    /// </summary>
    public class ApiResult<T>
    {
        public bool Success { get; set; }
        public string ErrorString { get; set; }
        public T Result { get; set; }

        public ApiResult()
        {
        }

        public ApiResult(bool success, string errorString, T result = default(T))
        {
            Success = success;
            ErrorString = errorString;
            Result = result;
        }
    }

    /// <summary>
    /// One page of a paged search. TotalItems counts the matches over all pages.
    /// </summary>
    public class Page<T>
    {
        public int PageNumber { get; set; }
        public System.Collections.Generic.List<T> Items { get; set; } = new System.Collections.Generic.List<T>();
        public int? TotalItems { get; set; }
    }
}
