/*
 * Wraps an Accountant record and builds, on first use, the list of actors offered as its contacts.
 * The list holds the accountant's own contact, then the contacts of the accountant firm, then
 * every physical actor whose CompanyId is the firm's id. Each actor appears only once. The list is
 * cached after the first read, so later changes to Data are not reflected in it.
 */
using OBVATO.Core.Corporate.DataObjects.Forms;
using OBVATO.Core.DataObjects;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.BusinessWrappers
{
    public class JCAccountantWrapper : Utilities.JCBaseModel
    {
        #region Properties

        private DataObjects.Context m_context { get; set; }

        private List<Actor> m_ActorContacts { get; set; }

        public Core.Corporate.DataObjects.Accountant Data { get; set; }

        public List<Actor> ActorContacts
        {
            get
            {
                // A built list is kept even when empty, so the lookups run at most once per
                // wrapper.
                if (m_ActorContacts == null)
                {
                    m_ActorContacts = new List<Actor>();

                    if (Data.Contact != null)
                    {
                        m_ActorContacts.Add(Data.Contact);
                    }

                    if (Data.AccountantFirm != null)
                    {
                        foreach (Contact c in Data.AccountantFirm.Contacts)
                        {
                            // Duplicates are found by actor id. Data.Contact is added first, so it
                            // stays when the firm also lists it.
                            if (!m_ActorContacts.Any(x => x.Id == c.ActorId))
                            {
                                m_ActorContacts.Add(c.Actor);
                            }
                        }

                        ActorCollection actors = new ActorCollection(m_context);
                        // Loads the physical actors whose company is the firm. This is skipped
                        // when AccountantFirm is null.
                        actors.Load(new Filter.Criterion(BusinessEntity.PhysicalActor, PhysicalActorAttributes.CompanyId, Data.AccountantFirm.Id, Filter.Criterion.Operators.Equal), 0, 0);

                        foreach (Actor companyActor in actors)
                        {
                            if (!m_ActorContacts.Any(x => x.Id == companyActor.Id))
                            {
                                m_ActorContacts.Add(companyActor);
                            }
                        }
                    }
                }

                return m_ActorContacts;
            }
        } 

        #endregion

        #region Constructor

        /// <summary>
        /// The context passed here is the one used later to load the firm's actors.
        /// </summary>
        public JCAccountantWrapper(DataObjects.Context context, Core.Corporate.DataObjects.Accountant accountant)
        {
            Data = accountant;
            m_context = context;
        } 

        #endregion
    }
}
