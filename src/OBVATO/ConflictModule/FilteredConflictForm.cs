/*
 * Carries the inputs of a conflict search and reads free-text keywords from the Filter property or
 * from a "filter" entry in Filters.
 */
using OBVATO.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.ConflictModule
{
    public class FilteredConflictForm : IGenericFilteredForm
    {
        public IEnumerable<string> SearchNames { get; set; }
        public int ActorId { get; set; }
        public int EntityId { get; set; }
        public int[] ExcludeMatterIds { get; set; }
        public int[] ExcludeClientIds { get; set; }
        public string ConflictRegistrationKey { get; set; }
        public string FiltersKey { get; set; }
        public string Filter { get; set; }
        public IList<GenericFilterForm> Filters { get; set; }
        public IList<GenericFilterForm> DefaultFilters { get; set; }

        public string GetFilterValue(string key)
        {
            if (Filters == null) return "";

            // SingleOrDefault throws InvalidOperationException if two filters share the key. A
            // null Filters list or an absent key gives an empty string.
            var foo = Filters.SingleOrDefault(x => x.Key == key);
            if (foo == null) return "";
            else return foo.Value;
        }

        public string[] GetKeywords()
        {
            var filter = Filter;
            // The Filter property takes precedence; the "filter" entry is used only when Filter is
            // null or empty.
            if (string.IsNullOrEmpty(filter)) filter = GetFilterValue("filter");
            if (!string.IsNullOrEmpty(filter))
            {
                // Splits on single spaces without dropping empty entries, so "acme  corp" gives
                // "acme", "", "corp".
                return filter.Split(' ');
            }

            return new string[0];
        }


    }
}
