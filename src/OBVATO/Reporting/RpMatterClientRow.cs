/*
 * Turns one intervenor of a matter into a flat row of client data for reports. The constructor
 * reads the intervenor's actor and the matter. It fills in names, phones, emails, one
 * corresponding address, status, a tax flag, classifications, id numbers, a reference number, the
 * client respondent's names and a birth or constitution date. Data from the client business
 * object, read through ClientModel, comes first; the actor's own emails and its first open address
 * are used when that object is missing or gives nothing. When the guard fails, every property
 * keeps its default, so the collections stay null and the First* getters return an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Business.Model;
using OBVATO.Core.Filter;
using System.Data;


namespace OBVATO.Reporting
{
    public class RpMatterClientRow
    {
        #region properties
        public int ClientId { get; set; }

        public String ClientName { get; set; }
        public String ClientFirstAndLastName { get; set; }
        public String ClientRepondantName { get; set; }
        internal String ClientRepondantWithTitle { get; set; }
        public string ERCName { get; set; }
        public string ClientStatus { get; set; }
        public string ClientNumber { get; set; }
        public bool TaxUndefined { get; set; }
        public string InvoiceNote { get; set; }
        public RpActorCardRowCollection Phones { get; set; }
        public string FirstPhone
        {
            // Returns the first phone's Value, or an empty string when Phones is null (the
            // constructor guard failed) or empty; FirstEmail and FirstAddress work the same way.
            get { return this.Phones != null && this.Phones.Any() ? this.Phones.First().Value : ""; }
        }
        public RpActorCardRowCollection Emails { get; set; }
        public string FirstEmail
        {
            get { return this.Emails != null && this.Emails.Any() ? this.Emails.First().Value : ""; }
        }
        public RpActorCardRowCollection Addresses { get; set; }
        public string FirstAddress
        {
            get { return this.Addresses != null && this.Addresses.Any() ? this.Addresses.First().Value : ""; }
        }

        public List<RpClassificationItemLinkRow> Classifications { get; set; }

        public List<RpIdNumberRow> IdNumbers { get; set; }
        public string ReferenceNumber { get; set; }

        public String BirthDate { get; set; }

        public String BirthDateLabel { get; set; }

        public DateTime? BirthDateObject { get; set; }
        #endregion

        /// <summary>
        /// Runs only when the matter, the intervenor and its actor all exist; otherwise the row is
        /// left with defaults.
        /// </summary>
        public RpMatterClientRow(Intervenor intervenor, Matter matter)
        {
            if (matter != null && intervenor != null && intervenor.Actor != null)
            {
                Actor actor = intervenor.Actor;

                ClientName = actor.DisplayName;
                ClientFirstAndLastName = BTRpData.GetFirstAndLastName(actor);

                // The ERC is looked up on the matter, not on this intervenor, so each client row
                // of the same matter gets the same ERCName; it stays null when the matter has no
                // ERC.
                Intervenor erc = BTIntervenor.GetERC(matter);
                if (erc != null)
                    ERCName = erc.Actor.DisplayName;

                #region phones
                this.Phones = new RpActorCardRowCollection();
                foreach (Phone phone in actor.Phones)
                    this.Phones.Add(phone.Number.ToString(actor.Context.ApplicationSettings.PhoneNumberFormat), phone.Type.ToString(), null, null);
                #endregion

                #region emails, addresses
                this.Emails = new RpActorCardRowCollection();
                this.Addresses = new RpActorCardRowCollection();
                Address correspondingAddress = null;
                // ClientId, ClientNumber, ClientStatus, TaxUndefined and InvoiceNote are set only
                // inside this block, so they keep their defaults when the actor has no client
                // business object.
                ClientBO client = BTActor.GetClientBO(actor, false);
                if (client != null)
                {
                    ClientModel modelCLient = new ClientModel(client, actor);
                    ClientId = modelCLient.Id;

                    ClientNumber = modelCLient.Number;

                    #region emails

                    foreach (EmailModel email in modelCLient.Emails)
                        this.Emails.Add(email.Address, email.Type.ToString(), null, null);
                    #endregion

                    #region corresponding addresse
                    // Uses the client's chosen corresponding address first; otherwise it takes the
                    // first actor address with no End date, meaning one that is still current.
                    correspondingAddress =
                        modelCLient.CorrespondingAddressRef != null ?
                        modelCLient.CorrespondingAddressRef :
                        actor.Addresses.Where(x => !x.End.HasValue).FirstOrDefault();

                    List<String> statusList = new List<string>(BTIntervenor.GetAllIntervenorStatus(intervenor.ActorId, matter));
                    // Joins every status the actor holds on the matter; for example, statuses "A"
                    // and "B" give "A, B".
                    ClientStatus = string.Join(", ", statusList.ToArray());

                    // TaxUndefined becomes true only when a client object exists but has no tax
                    // group; without a client object it stays false.
                    if(modelCLient.TaxGroupClassificationId.HasValue == false)
                    {
                        TaxUndefined = true;
                    }
                    #endregion

                    InvoiceNote = modelCLient.InvoiceNote;

                }


                #region emails
                // Actor emails are a fallback only, so model emails and actor emails are never
                // mixed in one list.
                if (this.Emails.Count == 0)
                    foreach (Email email in actor.Emails)
                        this.Emails.Add(email.Address, email.Type.ToString(), null, null);
                #endregion

                #region correspondingAddress
                // Repeats the open-address fallback for actors with no client object; at most one
                // address is ever added.
                if(correspondingAddress == null)
                {
                    correspondingAddress =
                        actor.Addresses.Where(x => !x.End.HasValue).FirstOrDefault();
                }

                if (correspondingAddress != null)
                    this.Addresses.Add(BTRpData.FormatAddress(correspondingAddress), correspondingAddress.Type.ToString(), correspondingAddress.Start, correspondingAddress.End);
                #endregion
                #endregion

                #region Classifications
                // Starts as an empty list so the property is never null once the guard has passed;
                // it is replaced by the projected list when the actor has classifications.
                // IdNumbers below follows the same pattern.
                this.Classifications = new List<RpClassificationItemLinkRow>();
                if (intervenor.Actor.Classifications.Count > 0)
                    this.Classifications = intervenor.Actor.Classifications.Select(x => new RpClassificationItemLinkRow(x)).ToList();
                #endregion

                #region IdNumbers
                this.IdNumbers = new List<RpIdNumberRow>();
                if (intervenor.Actor.IdNumbers.Count > 0)
                    this.IdNumbers = intervenor.Actor.IdNumbers.Select(x => new RpIdNumberRow(x)).ToList();
                #endregion

                #region ReferenceNumber
                // The reference number is resolved from the matter's context, the intervenor's
                // actor id and the matter id.
                ReferenceNumber = BTIntervenor.GetIntervenorReferenceNumber(matter.Context, intervenor.ActorId, matter.Id);
                #endregion

                #region ClientRepondantName
                // The respondent comes from the matter, not from this intervenor; both name
                // properties stay null when there is none.
                Actor respondantActor = BTIntervenor.GetClientActorRepondant(matter);
                if (respondantActor != null)
                {
                    ClientRepondantName = BTRpData.GetFirstAndLastName(respondantActor);
                    ClientRepondantWithTitle = BTRpData.GetFirstAndLastName(respondantActor, true);
                }
                #endregion

                #region BirthDate
                // BirthDate is the actor's Start as a short date in the current culture, or empty
                // when Start is null; BirthDateObject keeps the raw nullable value for sorting or
                // formatting.
                if (actor.Start == null)
                    this.BirthDate = string.Empty;
                else
                    this.BirthDate = ((DateTime)actor.Start).ToShortDateString();

                this.BirthDateObject = actor.Start;
                // The label depends on the actor type: physical actors get the birth-date label,
                // and any other actor gets the constitution-start label for the same Start value.
                if (intervenor.Actor is PhysicalActor)
                    BirthDateLabel = OBVATO.Core.CoreStrings.Txt_BirthDate;
                else
                    BirthDateLabel = OBVATO.Core.CoreStrings.Txt_CorpoConstitutionStart;
                #endregion
            }
        }
    }
}
