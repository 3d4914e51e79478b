using System.Collections.Generic;

namespace OBVATO.WebApi.Client
{
    //Use the list form only if you want to base the search on filters
    //VERY IMPORTANT :
    //If what you want to use is not base on filters it's likely that the Form doesn't inherit from ListForm and thus has no filters
    //Do not modify the form to add the filter requirement
    //Do not use the ListForm if the desired result is not base on filters
    public class ListForm : BaseListForm
    {
        /// <summary>
        /// DEPRECATED !!!!!!!
        /// </summary>
        public string Filter { get; set; }
        /// <summary>
        /// Active filters. GetListCount clears this list when counting without filters.
        /// </summary>
        public IList<FilterForm> Filters { get; set; }

        /// <summary>
        /// Default filters sent along with the list request.
        /// </summary>
        public IList<FilterForm> DefaultFilters { get; set; }
    }
}
