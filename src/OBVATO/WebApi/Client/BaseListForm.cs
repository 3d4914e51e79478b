namespace OBVATO.WebApi.Client
{
    //Use the BaseListForm if the list is not base on Filters
    //VERY IMPORTANT :
    //If what you want to use is base on filters the Form should inherit from ListForm and thus has filters.
    //Do not modify the form to ommit the filter requirement,
    //Do use the BaseListForm if the result is base on filters
    public class BaseListForm
    {
        /// <summary>
        /// Start position. -1 is reserved by ATList.GetListCount to request a count instead of
        /// rows.
        /// </summary>
        public int Offset { get; set; }
        /// <summary>
        /// Page size; unsigned, so it can never be negative.
        /// </summary>
        public uint Limit { get; set; }
        /// <summary>
        /// SortingOrder: ascending: 0 |  descending: -1 | 1
        /// </summary>
        public int SortingOrder { get; set; }
        public string SortingField { get; set; }
    }
}
