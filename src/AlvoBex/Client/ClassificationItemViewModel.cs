/*
 * Describes one classification item: its localized Value, owning Definition, ItemParentId, state
 * flags and any role-object links.
 */
using System.Collections.Generic;
using OBVATO.Utilities;

namespace AlvoBex.Client
{
    public class ClassificationItemViewModel
    {
        public int Id { get; set; }

        public LocalizableStringViewModel Value { get; set; }

        public ClassificationDefViewModel Definition { get; set; }

        public string PathValue { get; set; }

        public bool IsActive { get; set; }

        public bool IsSelectable { get; set; }

        public int ItemParentId { get; set; }

        public int SystemId { get; set; }

        public bool IsImmutable { get; set; }

        public bool DisplayRoleObjectLinks { get; set; }

        public IEnumerable<RoleObjectLinkItemViewModel> RoleObjectLinks { get; set; }
        
        /// <summary>
        /// Returns PathValue, so any code that formats the item as text gets that path, or null
        /// while PathValue is unset.
        /// </summary>
        public override string ToString()
        {
            return PathValue;
        }
    }
}
