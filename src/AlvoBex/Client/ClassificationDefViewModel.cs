/*
 * Carries one classification definition to the client: its identity, a localized Name plus a plain
 * NameValue, flag settings, and the items and definition links under it. Each item refers back
 * here through ClassificationItemViewModel.Definition, so the two types can form a reference
 * cycle.
 */
using System.Collections.Generic;
using OBVATO.Utilities;

namespace AlvoBex.Client
{
    public class ClassificationDefViewModel
    {
        public int Id { get; set; }

        public LocalizableStringViewModel Name { get; set; }

        public string NameValue { get; set; }

        public bool IsUnique { get; set; }

        public bool IsObligatory { get; set; }

        public bool IsAlwaysVisible { get; set; }
        
        public bool IsDeprecated { get; set; }

        public bool IsSystem { get; set; }

        public bool IsEditable { get; set; }
        
        public int SystemId { get; set; }

        public IEnumerable<ClassificationItemViewModel> Items { get; set; }

        public IEnumerable<ClassificationDefLinkViewModel> DefLinks { get; set; }

        
    }
}
