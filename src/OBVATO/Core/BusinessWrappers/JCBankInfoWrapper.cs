/*
 * Wraps a BankInfo record and builds, on first use, a list of contact actors, each appearing once.
 * The list holds the record's own contact, the bank's contacts, then every physical actor whose
 * CompanyId is the bank's id. It is cached after the first read.
 */
using OBVATO.Core.Corporate.DataObjects.Forms;
using OBVATO.Core.DataObjects;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.BusinessWrappers
{
    public class JCBankInfoWrapper : Utilities.JCBaseModel
    {
        #region Properties

        private DataObjects.Context m_context { get; set; }

        private List<Actor> m_ActorContacts { get; set; }

        public Core.Corporate.DataObjects.BankInfo Data { get; set; }

        public List<Actor> ActorContacts
        {
            get
            {
                if (m_ActorContacts == null)
                {
                    m_ActorContacts = new List<Actor>();

                    if (Data.Contact != null)
                    {
                        m_ActorContacts.Add(Data.Contact);
                    }

                    // Data.Bank is read without a null check, so a bank must be set before
                    // ActorContacts is first read.
                    foreach (Contact c in Data.Bank.Contacts)
                    {
                        // Duplicates are found by actor id, so an actor already added through
                        // Data.Contact is not added again.
                        if (!m_ActorContacts.Any(x => x.Id == c.ActorId))
                        {
                            m_ActorContacts.Add(c.Actor);
                        }
                    }

                    ActorCollection actors = new ActorCollection(m_context);
                    // Loads the physical actors employed by the bank, and any not already listed
                    // are appended after the bank's contacts.
                    actors.Load(new Filter.Criterion(BusinessEntity.PhysicalActor, PhysicalActorAttributes.CompanyId, Data.Bank.Id, Filter.Criterion.Operators.Equal));

                    foreach (Actor companyActor in actors)
                    {
                        if (!m_ActorContacts.Any(x => x.Id == companyActor.Id))
                        {
                            m_ActorContacts.Add(companyActor);
                        }
                    }
                }

                return m_ActorContacts;
            }
        } 

        #endregion

        #region Constructor

        public JCBankInfoWrapper(DataObjects.Context context, Core.Corporate.DataObjects.BankInfo bankInfo) 
        {
            Data = bankInfo;
            m_context = context;
        } 

        #endregion
    }
}
