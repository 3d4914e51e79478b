/*
 * Body posted by ATList.LoadFilterParams and SaveFilterParams: selected filter keys, open filters
 * and multi-filter item settings.
 */
using OBVATO.Core;
using System.Collections.Generic;

namespace OBVATO.WebApi.Client
{
    public class SaveFiltersForm
    {
        public List<string> SelectedFilterKeys { get; set; }
        public List<string> OpenFilters { get; set; }
        public List<MultiFilterSetting> MultiFilterItems { get; set; }
    }
}
