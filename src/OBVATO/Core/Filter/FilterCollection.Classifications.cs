using System;
using System.Collections.Generic;
using OBVATO.Core.BusinessTools;

namespace OBVATO.Core.Filter
{
    public partial class FilterCollection
    {
        /// <summary>
        /// Creates the classification filters of the classes (one a definition, BTFilter), adds
        /// them to the collection unless addToCollection is false, and gives them back.
        /// </summary>
        public List<ClassificationFilter> AddClassificationsFilter(int[] classIds, Enum entity, Enum attribute, Enum attributeOnEmpty, bool loadItems, Enum asAlias = null, Enum asAliasOnEmpty = null, string tableAlias = null, bool allowEmptyItem = true, bool addToCollection = true)
        {
            List<ClassificationFilter> filters = BTFilter.CreateAllClassificationFilters(classIds, entity, attribute, attributeOnEmpty, Context, loadItems, asAlias, asAliasOnEmpty, tableAlias, allowEmptyItem);
            if (addToCollection && filters != null)
            {
                foreach (ClassificationFilter filter in filters)
                    Add(filter);
            }
            return filters;
        }
    }
}
