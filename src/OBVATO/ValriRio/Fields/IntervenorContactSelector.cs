using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;

namespace OBVATO.ValriRio.Fields
{
    /// <summary>
    /// For a WKC_ field (a contact of an intervenor), loads the contact picked by the option
    /// (intervenor role, then contact role; the first of each when not given) under a
    /// "WKC-&lt;ROLE&gt;-&lt;CONTACT&gt;_" prefix and returns the field's code under that prefix.
    /// Without any selection the code is returned unchanged.
    /// </summary>
    public class IntervenorContactSelector
    {
        private const string c_Prefix = "WKC_";

        public IntervenorContactSelector(List<Intervenor> intervenors, FieldLoader90 loader)
        {
            m_Intervenors = intervenors ?? new List<Intervenor>();
            m_Loader = loader;
        }

        public string MapCode(JDFieldOption opt)
        {
            string tag = opt.Tag;
            string status = opt.SelectedIntervenorStatus ?? "";
            string role = opt.SelectedContactRole ?? "";
            if ((status.Length == 0 && role.Length == 0) || !tag.StartsWith(c_Prefix)) return tag;

            Intervenor interv = status.Length > 0
                ? BTIntervenorSelector.GetWorkers(status, m_Intervenors, m_Loader.Context).FirstOrDefault()
                : m_Intervenors.FirstOrDefault();
            Contact contact = null;
            if (interv != null && interv.Actor != null)
            {
                contact = role.Length > 0
                    ? ContactSelector.FindContact(interv.Actor.Contacts, role, m_Loader.Context)
                    : interv.Actor.Contacts.FirstOrDefault();
            }

            string tagConst = "WKC-" + status.ToUpper() + "-" + role.ToUpper() + "_";
            m_Loader.LoadValueContact(contact, tagConst);

            return tagConst + tag.Substring(c_Prefix.Length);
        }

        private List<Intervenor> m_Intervenors;
        private FieldLoader90 m_Loader;
    }
}
