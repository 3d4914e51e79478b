using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.ValriRio.Fields.BusinessTools;

namespace OBVATO.ValriRio.Fields
{
    /// <summary>
    /// For a contact field (CLC_, PRC_...), loads the contact of the option's role under a
    /// "&lt;PFX&gt;-&lt;ROLE&gt;_" prefix and returns the field's code under that prefix. The role
    /// is the code of BTFieldOption.GetContactSelection; a contact matches when its role reads as
    /// that code or as its label. Without a selection the code is returned unchanged.
    /// </summary>
    public class ContactSelector
    {
        public ContactSelector(List<Contact> contacts, FieldLoader90 loader, string prefix)
        {
            m_Contacts = contacts ?? new List<Contact>();
            m_Loader = loader;
            m_Prefix = prefix;
        }

        public string MapCode(JDFieldOption opt)
        {
            string tag = opt.Tag;
            if (string.IsNullOrEmpty(opt.SelectedContactRole) || !tag.StartsWith(m_Prefix)) return tag;

            string tagConst = m_Prefix.TrimEnd('_') + "-" + opt.SelectedContactRole.ToUpper() + "_";
            m_Loader.LoadValueContact(FindContact(m_Contacts, opt.SelectedContactRole, m_Loader.Context), tagConst);

            return tagConst + tag.Substring(m_Prefix.Length);
        }

        internal static Contact FindContact(IEnumerable<Contact> contacts, string roleCode, Context context)
        {
            Tuple<string, string> role = BTFieldOption.GetContactSelection(context)
                .FirstOrDefault(x => x.Item1.Equals(roleCode, StringComparison.OrdinalIgnoreCase));
            string label = role != null ? role.Item2 : roleCode;
            return contacts.FirstOrDefault(x => x.Role != null
                && (roleCode.Equals(x.Role.Value, StringComparison.OrdinalIgnoreCase) || label.Equals(x.Role.Value, StringComparison.OrdinalIgnoreCase)));
        }

        private List<Contact> m_Contacts;
        private FieldLoader90 m_Loader;
        private string m_Prefix;
    }
}
