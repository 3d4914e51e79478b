using System;
using OBVATO.Core.Filter;

namespace OBVATO.Core.Conflict.Filter
{
    /// <summary>
    /// The roles filter of the conflict report: a tree of the roles (relations) of each firm
    /// under an unselectable node of the firm; the rows of the selected roles are kept (IN on the
    /// role id).
    /// </summary>
    public class ConflictRoleFilter : IntArrayINTreeViewFilter
    {
        public ConflictRoleFilter(string name, string key, Enum entity, Enum attribute, bool allowEmptyItem)
            : base(name, key, entity, attribute, allowEmptyItem)
        {
        }
    }
}
