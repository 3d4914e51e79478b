/*
 * Builds one report row for an actor on a matter from business-tool lookups and the loaded actor.
 * The constructor gathers the actor's intervenor records, roles, reference number and relations.
 * It then checks for an employee record to decide whether contact data is narrowed to office
 * entries. Addresses, phones and emails are picked or ordered by rank, and a physical actor's
 * company name and company phone finish the row. Phones and Emails stay null when the actor has
 * none, but become empty lists when office filtering removes every entry.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Congress.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.CourthouseSchedulesWebAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Reporting
{
    /// <summary>
    /// One printed row per actor on a matter, with statuses, relations and contacts.
    /// </summary>
    public class RpIntervenorRow
    {
        #region Properties

        public string AllStatus { get; set; }

        public string Name { get; set; }
        
        public List<RpIntervenorRelationRow> Relations { get; set; }

        public string Address { get; set; }

        public string AddressType { get; set; }

        public List<RpPhone> Phones { get; set; }
        
        public List<RpEmail> Emails { get; set; }

        public string Societe { get; set; }
        
        public string SocietePhone { get; set; }

        public string ReferenceNumber { get; set; }

        #endregion

        #region Constructor

        public RpIntervenorRow(int actorId, Matter matter)
        {
            // These intervenor records of the actor on the matter supply the Ids used to fetch
            // relations below.
            List<Intervenor> intervenors = BTIntervenor.GetAllIntervenorByActorId(actorId, matter);
            Actor actor = Singleton<ActorCreator>.Instance.Create(actorId, matter.Context);
            // Office-only filtering applies only to employees who are physical actors; anyone else
            // shows every address, phone and email.
            bool physical = false;

            Employee employee = new Employee(matter.Context);

            // The employee is looked up by the actor's Id, and only a Loaded status counts, so an
            // actor with no employee record keeps physical false.
            if (employee.Load(new OBVATO.Core.Filter.Criterion(OBVATO.Core.DataObjects.BusinessEntity.Employee, StandardAttributes.Id, actorId, OBVATO.Core.Filter.Criterion.Operators.Equal)) == OBVATO.Core.DataObjects.Status.Loaded)
            {
                // An employee who is not a physical actor also keeps physical false and gets
                // unfiltered contact data.
                physical = actor is PhysicalActor;
            }

            this.Name = actor.DisplayName;
            // The reference number is looked up from the actor Id and the matter Id.
            this.ReferenceNumber = BTIntervenor.GetIntervenorReferenceNumber(matter.Context, actorId, matter.Id);

            List<string> allStatus = BTIntervenor.GetAllIntervenorStatus(actorId, matter);
            // An actor can hold several roles on the matter; all are joined with commas.
            this.AllStatus = string.Join(", ", allStatus.ToArray());

            List<IntervenorRelation> allRelations = BTIntervenor.GetAllIntervenorRelation(intervenors.Select(x => x.Id).ToList(), matter.Context);

            // Relations from every intervenor of this actor, sorted by the related person's name.
            this.Relations = new List<RpIntervenorRelationRow>(allRelations.OrderBy(x => x.RelatedTo.DisplayName).Select(x => new RpIntervenorRelationRow(x, matter)));

            // Adresse
            if (actor.Addresses.Count > 0)
            {
                Address address;

                if (physical)
                {
                    // Only addresses valid today, lowest rank first; employees take the first
                    // office address.
                    address = actor.Addresses.Where(x => x.IsAlive(DateTime.Now.Date)).OrderBy(x => x.Rank).FirstOrDefault(x => x.Type != null && x.Type.SystemId == PhysicalActorAddressSystemIds.Office);
                }
                else
                {
                    // Any type is accepted here: for example, with valid addresses of rank 2 and
                    // rank 1, the rank 1 address is chosen.
                    address = actor.Addresses.Where(x => x.IsAlive(DateTime.Now.Date)).OrderBy(x => x.Rank).FirstOrDefault();
                }

                // No match leaves Address and AddressType null.
                if (address != null)
                {
                    this.Address = BTRpData.FormatAddress(address, false);
                    this.AddressType = address.Type.Value;
                }
            }

            // Téléphones
            if (actor.Phones.Count > 0)
            {
                IEnumerable<Phone> phones;

                if (physical)
                {
                    // Entries with no type are dropped, and both office and office-fax numbers are
                    // kept.
                    phones = actor.Phones.Where(x => x.Type != null && (x.Type.SystemId == PhysicalPhoneSystemIds.Office || x.Type.SystemId == PhysicalPhoneSystemIds.OfficeFax));
                }
                else
                {
                    phones = actor.Phones;
                }

                // Unlike addresses, phones are not filtered by validity date, only ordered by
                // rank, lowest first.
                this.Phones = phones.OrderBy(x => x.Rank).Select(x => new RpPhone(x)).ToList();
            }

            // Emails
            if (actor.Emails.Count > 0)
            {
                IEnumerable<Email> emails;

                if (physical)
                {
                    // Only typed office emails are kept, so an email with no type never appears
                    // for an employee.
                    emails = actor.Emails.Where(x => x.Type != null && PhysicalActorEmailSystemIds.Office == x.Type.SystemId);
                }
                else
                {
                    emails = actor.Emails;
                }

                this.Emails = emails.OrderBy(x => x.Rank).Select(x => new RpEmail(x)).ToList();
            }

            // Company

            if (actor is PhysicalActor && (actor as PhysicalActor).Company != null)
            {
                PhysicalActor p = actor as PhysicalActor;

                this.Societe = p.Company.DisplayName;

                // The count check ensures that First has an element, so SocietePhone is the
                // company's lowest-rank phone as text, or stays null when the company has no
                // phones.
                if (p.Company.Phones.Count > 0)
                    this.SocietePhone = p.Company.Phones.OrderBy(x => x.Rank).First().ToString();
            }

        }

        #endregion

    }
}
