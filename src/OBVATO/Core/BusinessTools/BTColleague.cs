/*
 * Returns the selectable items of the classification definition whose SystemId is ColleagueRole,
 * flattened from its item tree and sorted by PathValue.
 */
using OBVATO.Core.DataObjects;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.BusinessTools
{
    public static class BTColleague
    {
        public static List<ClassificationItem> GetColleagueRoles(Context context)
        {
            var ret = new List<ClassificationItem>();
            var classif = new ClassificationDef(context);

            classif.Load(new Filter.Criterion(ListEntity.ClassificationDef, ClassificationDefAttributes.SystemId, Classes.ClassificationSystemIds.ColleagueRole, Filter.Criterion.Operators.Equal, null));
            // With no items the empty list is returned, never null.
            if (classif.Items.Count > 0)
            {
                ret.AddRange(classif.Items.GetRecursiveList().Where((x) => x.IsSelectable).OrderBy((x) => x.PathValue));
            }

            return ret;
        }

    }
}
