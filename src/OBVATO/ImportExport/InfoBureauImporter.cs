/*
 * Copies info bureaux into the target context and attaches every imported bureau to one shared
 * actor: the actor of the target context's current info bureau, fetched in Initialize. For each
 * bureau, AddAddress moves the selected address onto that shared actor, and the currency is
 * remapped. IsMaster is forced off, and TransfertMetadata copies the metadata and points its
 * email, fax and phone ids at new records made on the shared actor. The helpers save the shared
 * actor before the bureau itself is saved. InfoBurreauMapping gets the id pair only when the
 * bureau save succeeds, and Initialize must run before Import because every helper reads
 * m_InfoBurreauActor.
 */
#region

using System.Linq;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Utilities.Extensions;

#endregion

namespace OBVATO.ImportExport
{
    internal class InfoBureauImporter : BaseImporter<InfoBureau, InfoBureau>
    {
        #region Members

        /// <summary>
        /// Using the same actor for all info bureau !!!
        /// </summary>
        private Actor m_InfoBurreauActor;

        #endregion

        #region Methods

        #region Constructor

        ///<summary>
        /// Initializes a new instance of the <see cref="InfoBureauImporter" /> class.
        /// </summary>
        /// <param name="context">Context.</param>
        public InfoBureauImporter(MigrationContext context)
            : base(context, "info bureaux", 
                   (x) =>
                       {
                           var rv = new InfoBureauCollection(x);
                           rv.SortDescriptor.Add(InfoBureau.Entity, StandardAttributes.Id, SortOrder.Ascending,
                               SortNullOptions.NullsFirst);
                           return rv;
                       })
        {
        }

        #endregion

        /// <summary>
        /// Validates this instance.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance is validate; otherwise, <c>false</c>.
        /// </returns>
        public override bool Validate()
        {
            return true;
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        protected override Status Initialize()
        {
            // The actor comes from the target context's current bureau, so it belongs to a bureau
            // already present there, not to any imported one.
            m_InfoBurreauActor = Context.ContextTo.GetCurrentInfoBureau().ActorRef;
            return base.Initialize();
        }

        /// <summary>
        /// Imports the specified from.
        /// </summary>
        /// <param name="from">From.</param>
        /// <returns>
        /// Status.
        /// </returns>
        protected override Status Import(InfoBureau from)
        {
            InfoBureau to = new InfoBureau(Context.ContextTo);
            to.CopyFrom(from, false, InfoBureauAttributes.ActorId, InfoBureauAttributes.AddressId, InfoBureauAttributes.CurrencyId);
            // For example, identifier "MAIN" whose source actor displays "Head Office" becomes
            // "MAIN (Head Office)", which keeps the source actor's name visible since the bureau
            // now takes the shared actor.
            to.Identifiant = from.Identifiant + " (" + from.ActorRef.DisplayName + ")";
            to.ActorRef = m_InfoBurreauActor;

            // AddAddress runs before Save and sets to.AddressRef to the address rewritten on the
            // shared actor.
            AddAddress(from, to);

            to.CurrencyId = Context.Mappings.CurrencyMapping.Get(from.CurrencyId);
            // they cannot be master
            to.IsMaster = false;
            // TransfertMetadata runs before the bureau's Save, so the new email, fax and phone ids
            // it writes into the metadata are saved with the bureau.
            TransfertMetadata(from, to);

            Status rv = to.Save();
            if (rv != Status.Ok)
            {
                Log.Error("BureauInfo id {0} cannot be imported!", from.Id);
                return rv;
            }
            // EmployeeImporter reads this mapping to place each employee on its imported bureau,
            // and an employee whose bureau failed here falls back to the current bureau.
            Context.Mappings.InfoBurreauMapping.Add(from.Id, to.Id);
            return rv;
        }

        #region Private methods

        /// <summary>
        /// Transferts the metadata.
        /// </summary>
        /// <param name="from">From.</param>
        /// <param name="to">To.</param>
        private void TransfertMetadata(InfoBureau from, InfoBureau to)
        {
            // The loop walks the target collection after the copy, so only copied entries whose
            // object is InfoBureauMetaData are changed.
            MigrationUtils.TransfertMetadata(from.MetaDataCollection, to.MetaDataCollection);
            foreach (MetaData item in to.MetaDataCollection)
            {
                if (item.MetaDataObject is InfoBureauMetaData)
                {
                    InfoBureauMetaData data = item.MetaDataObject.CastTo<InfoBureauMetaData>();
                    // Template ids are cleared rather than mapped.
                    data.AccountStatementTemplateId = null;
                    data.InvoiceTemplateId = null;

                    // find back email
                    FixEmail(from, data);
                    FixFax(from, data);
                    FixPhone(from, data);
                }
            }
        }

        /// <summary>
        /// Fixes the email.
        /// </summary>
        /// <param name="from">From.</param>
        /// <param name="data">Data.</param>
        private void FixEmail(InfoBureau from, InfoBureauMetaData data)
        {
            // An id of 0 is left alone, and an id not found among the source actor's emails also
            // keeps its source value.
            if (data.EmailId != 0)
            {
                Email email = from.ActorRef.Emails.FirstOrDefault(x => x.Id == data.EmailId);
                if (email != null)
                {
                    Email newEmail = new Email(m_InfoBurreauActor, Context.ContextTo);
                    newEmail.Address = email.Address;
                    newEmail.Type = MigrationUtils.GetLocalizableString(email.ListTypeName, email.Type, Context);

                    m_InfoBurreauActor.Emails.Add(newEmail);
                    // The shared actor is saved once per new contact record, so a bureau with
                    // email, fax and phone saves it three times, plus once in AddAddress.
                    m_InfoBurreauActor.Save();
                    data.EmailId = newEmail.Id;
                }
            }
        }

        /// <summary>
        /// Works like FixEmail for the fax id, but searches the source actor's Phones, because a
        /// fax is held as a Phone record.
        /// </summary>
        private void FixFax(InfoBureau from, InfoBureauMetaData data)
        {
            if (data.FaxId != 0)
            {
                Phone fax = from.ActorRef.Phones.FirstOrDefault(x => x.Id == data.FaxId);
                if (fax != null)
                {
                    Phone newFax = new Phone(m_InfoBurreauActor, Context.ContextTo);
                    newFax.Number = fax.Number;
                    newFax.Type = MigrationUtils.GetLocalizableString(fax.ListTypeName, fax.Type, Context);
                    m_InfoBurreauActor.Phones.Add(newFax);
                    m_InfoBurreauActor.Save();
                    data.FaxId = newFax.Id;
                }
            }
        }

        /// <summary>
        /// Works like FixFax for PhoneId; even if fax and phone point at the same source Phone,
        /// each gets its own new Phone on the shared actor.
        /// </summary>
        private void FixPhone(InfoBureau from, InfoBureauMetaData data)
        {
            if (data.PhoneId != 0)
            {
                Phone phone = from.ActorRef.Phones.FirstOrDefault(x => x.Id == data.PhoneId);
                if (phone != null)
                {
                    Phone newPhone = new Phone(m_InfoBurreauActor, Context.ContextTo);
                    newPhone.Number = phone.Number;
                    newPhone.Type = MigrationUtils.GetLocalizableString(phone.ListTypeName, phone.Type, Context);
                    m_InfoBurreauActor.Phones.Add(newPhone);
                    m_InfoBurreauActor.Save();
                    data.PhoneId = newPhone.Id;
                }
            }
        }

        /// <summary>
        /// Adds the address.
        /// </summary>
        /// <param name="from">From.</param>
        /// <param name="to">To.</param>
        private void AddAddress(InfoBureau from, InfoBureau to)
        {
            // Only the source actor's address whose id equals the bureau's AddressId is taken;
            // with none, the method returns before AddressRef is set.
            var sourceAddresses = from.ActorRef.Addresses.Where(x => x.Id == from.AddressId).ToList();
            if (!sourceAddresses.Any())
                return;
            BTActor.TransfertAddresses(m_InfoBurreauActor, sourceAddresses,
                                       true);
            // The division abbreviation is read before the country is replaced, because it must be
            // looked up again among the target country's divisions.
            string fromDivision = null;
            // LastOrDefault takes the last address of the shared actor as the one just
            // transferred, and the lines below rewrite that address.
            Address address = m_InfoBurreauActor.Addresses.LastOrDefault();
            if (address is NorthAmericanAddress && address.CastTo<NorthAmericanAddress>().Division != null)
                fromDivision = address.CastTo<NorthAmericanAddress>().Division.Abbreviation;

            // The country is replaced by the target context's country with the same abbreviation.
            address.Country = BTAddress.GetFromCode(address.Country.Abbreviation, Context.ContextTo);
            address.Type = MigrationUtils.GetLocalizableString(address.ListTypeName, address.Type, Context);
            if (address is NorthAmericanAddress)
            {
                NorthAmericanAddress npaAddress = address as NorthAmericanAddress;
                if (fromDivision != null)
                {
                    // An abbreviation absent from the target country's divisions leaves Division
                    // null.
                    npaAddress.Division = address.Country.Divisions.FirstOrDefault(
                        x => x.Abbreviation.Equals(fromDivision));
                }
                // A postal code is dropped only when it is non-null, non-empty as text and fails
                // IsValid; an empty one is kept.
                if(npaAddress.PostalCode!=null && !string.IsNullOrEmpty(npaAddress.PostalCode.ToString()) && !npaAddress.PostalCode.IsValid())
                {
                    npaAddress.PostalCode = null;
                }
            }
            // Saving the actor stores the rewritten address before it becomes the bureau's
            // AddressRef.
            m_InfoBurreauActor.Save();
            to.AddressRef = address;
        }

        #endregion

        #endregion
    }
}
