/*
 * Holds one imported actor with editable lists of contacts, addresses, phones and emails, plus a
 * dictionary from actor IDs to the other actor models in the same import. UpdateModelData turns
 * the contacts into display names by looking up each contact's ActorId in that dictionary and
 * reading the target model's StringValue. The dictionary must therefore be filled before
 * UpdateModelData runs.
 */
using System.Collections.Generic;
using System.Linq;

using OBVATO.Core.DataObjects;
using OBVATO.DataContracts;
using OBVATO.ImportExport.DataObjects;

namespace OBVATO.Business.UI
{
    public abstract class JCImportActorModel : JCImportItemModel<DCActor>
    {
        /// <summary>
        /// Stored by reference from the constructor, so entries added to the shared dictionary
        /// after construction are still seen by later lookups.
        /// </summary>
        protected Dictionary<string, JCImportActorModel> m_DCActorDic;

        private List<DCContact> m_Contacts;
        private List<string> m_ContactNames;
        private List<Address> m_Addresses;
        private List<Phone> m_Phones;
        private List<Email> m_Emails;

        public JCImportActorModel(DCActor dataContract, Dictionary<string, JCImportActorModel> DCActorDic, IdMapping dataMapping, ImportExport.ConverterContext context) : base(dataContract, dataMapping, context)
        {
            m_Contacts = new List<DCContact>();
            m_ContactNames = new List<string>();
            m_Addresses = new List<Address>();
            m_Phones = new List<Phone>();
            m_Emails = new List<Email>();
            m_DCActorDic = DCActorDic;
        }

        public override void UpdateModelData()
        {
            // Clearing first means repeated calls rebuild the names rather than append duplicates.
            m_ContactNames.Clear();
            foreach (var item in m_Contacts)
            {
                // Contacts with a null or empty ActorId produce no name at all.
                if (!string.IsNullOrEmpty(item.ActorId))
                {
                    JCImportActorModel model;                 
                    string name;
                    if (m_DCActorDic.TryGetValue(item.ActorId, out model))
                    {
                        name = model.StringValue;
                    }
                    else
                    {
                        // An unknown ID yields a placeholder text instead of an exception, e.g.
                        // ActorId "A7" gives "(Actor ID: A7 was not found.)".
                        name = "(Actor ID: " + item.ActorId + " was not found.)";
                    }

                    m_ContactNames.Add(name);
                }
            }

            // Two contacts pointing to the same actor give one name. This assigns a new list, so a
            // ContactNames reference taken before the call keeps the old contents.
            m_ContactNames = m_ContactNames.Distinct().ToList();
        }

        /// <summary>
        /// Returns the live list; after changing it, UpdateModelData must run again to refresh
        /// ContactNames.
        /// </summary>
        public List<DCContact> Contacts
        {
            get
            {
                return m_Contacts;
            }
        }

        public List<string> ContactNames
        {
            get
            {
                return m_ContactNames;
            }
        }

        public List<Address> Addresses
        {
            get
            {
                return m_Addresses;
            }
        }

        public List<Phone> Phones
        {
            get
            {
                return m_Phones;
            }
        }

        public List<Email> Emails
        {
            get
            {
                return m_Emails;
            }
        }
    }
}
