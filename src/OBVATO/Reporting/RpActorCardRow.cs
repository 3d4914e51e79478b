/*
 * Builds flat report rows for an actor card and the lists that fill them. The collections' Add
 * overloads turn raw values or domain objects (Actor, CorpoActor, Address) into rows holding
 * display text, a description and an optional start/end period. RpActorCardRowWithCoordCollection
 * and RpActorAccountantRowCollection gather an actor's phones, emails, addresses and notes into
 * nested RpActorCardRowCollection lists. Phone numbers are formatted with the context's
 * PhoneNumberFormat setting, and addresses go through BTRpData.FormatAddress. Corporate-actor rows
 * copy names, titles and functions from a CorpoActor, and the shareholder row adds share and vote
 * figures that the caller sets.
 */
using OBVATO.Reporting.BusinessTools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting
{
    /// <summary>
    /// One display line of an actor card: Value is the text shown, Description a label (the entry's
    /// type in the builders below), and Start/End an optional validity period that is null when
    /// absent.
    /// </summary>
    public class RpActorCardRow
    {
        public int Rank { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }
        public DateTime? Start { get; set; }
        public DateTime? End { get; set; }
    }

    public class RpActorCardRowCollection : List<RpActorCardRow>
    {
        /// <summary>
        /// Wraps the arguments in a new row; Rank is left at 0 and any omitted optional argument
        /// stays null.
        /// </summary>
        public void Add(string value, string description = null, DateTime? start = null, DateTime? end = null)
        {
            Add(new RpActorCardRow() { Value = value, Description = description, Start = start, End = end});
        }
    }


    /// <summary>
    /// Actor row that also carries its contact details; the four lists are null until
    /// RpActorCardRowWithCoordCollection.Add fills them.
    /// </summary>
    public class RpActorCardRowWithCoord : RpActorCardRow
    {
        public RpActorCardRowCollection Phones { get; set; }
        public RpActorCardRowCollection Emails { get; set; }
        public RpActorCardRowCollection Addresses { get; set; }
        public RpActorCardRowCollection Notes { get; set; }
    }

    public class RpActorCardRowWithCoordCollection : List<RpActorCardRowWithCoord>
    {
        /// <summary>
        /// Appends exactly one row per call, even when the actor is null.
        /// </summary>
        public void Add(OBVATO.Core.DataObjects.Actor actor, string description = null, DateTime? start = null, DateTime? end = null)
        {

            // A null actor yields an empty row: Value and all four lists stay null, so code
            // reading the row must allow for null lists.
            if (actor == null) 
            {
                this.Add(new RpActorCardRowWithCoord());
                return;
            }

            RpActorCardRowWithCoord row = new RpActorCardRowWithCoord() { Value = actor.DisplayName, Description = description, Start = start, End = end };

            row.Phones = new RpActorCardRowCollection();
            foreach (var item in actor.Phones)
            {
                // Each phone becomes a row with the number formatted by the actor context's
                // PhoneNumberFormat and the phone type's text as its description.
                row.Phones.Add(item.Number.ToString(actor.Context.ApplicationSettings.PhoneNumberFormat), item.Type.ToString());
            }

            row.Emails = new RpActorCardRowCollection();
            foreach (var item in actor.Emails)
            {
                row.Emails.Add(item.Address, item.Type.ToString());
            }

            row.Addresses = new RpActorCardRowCollection();
            foreach (var item in actor.Addresses)
            {
                // Addresses keep their own Start and End, while phones and emails get no dates
                // here.
                row.Addresses.Add(BTRpData.FormatAddress(item), item.Type.ToString(), item.Start, item.End);
            }

            row.Notes = new RpActorCardRowCollection();
            foreach (var item in actor.Notes)
            {
                // Notes get an empty description and use the note's Date as Start, with no End.
                row.Notes.Add(item.Value, "", item.Date);
            }

            this.Add(row);

        }
    }

    public class RpOtherName
    {
        public string Name { get; set; }
        public string TypeValue { get; set; }
        public int TypeId { get; set; }
        public int TypeSystemId { get; set; }
        public string JurisdictionValue { get; set; }
        public int JurisdictionId { get; set; }
        public string RefNumber { get; set; }
        public DateTime? Start { get; set; }
        public DateTime? End { get; set; }
    }

    /// <summary>
    /// Row whose SystemId keeps the identifier of the type used as its description, so code can
    /// test the type by SystemId rather than by its text.
    /// </summary>
    public class RpActorCardSystemRow : RpActorCardRow
    {
        public int SystemId { get; set; }
    }

    public class RpActorCardSystemRowCollection : List<RpActorCardSystemRow>
    {
        public void Add(string value,
            Core.DataObjects.LocalizableString type = null,
            DateTime? start = null,
            DateTime? end = null)
        {
            var item = new RpActorCardSystemRow() { Value = value, Start = start, End = end };
            // Without a type, Description stays null and SystemId stays 0.
            if(type != null)
            {
                item.Description = type.ToString();
                item.SystemId = type.SystemId;
            }

            Add(item);
        }
    }

    public class RpActorShareHolderCardRowCollection : List<RpActorShareholderCardRow>
    {
        public void AddItem(RpActorShareholderCardRow row)
        {
            this.Add(row);
        }
    }
    public class RpCorpoActorRowCollection : List<RpCorpoActorRow>
    {
        public void AddItem(RpCorpoActorRow row)
        {
            this.Add(row);
        }
    }
    public class RpCorpoActorRow
    {
        public string ActorName { get; set; }
        public int Rank { get; set; }
        public string Title { get; set; }
        public string Function { get; set; }
        public DateTime? Start { get; set; }
        public DateTime? End { get; set; }
        public int ActorId { get; set; }

        public int? TitleId { get; set; }

        public int? FunctionId { get; set; }

        /// <summary>
        /// Copies a CorpoActor into flat report fields. Missing references give empty strings, but
        /// TitleId and FunctionId are copied as they are, so an id may be set while Title or
        /// Function is empty.
        /// </summary>
        public RpCorpoActorRow(Core.DataObjects.CorpoActor corpoActor)
        {
            // The is test is false for a null Actor, so a missing or non-Actor value gives an
            // empty name instead of an exception.
            ActorName = corpoActor.Actor is Core.DataObjects.Actor ? (corpoActor.Actor as Core.DataObjects.Actor).DisplayName : string.Empty;
            // TitleRef.Value.Value reaches the string held two levels inside the reference;
            // FunctionRef below follows the same pattern.
            Title = corpoActor.TitleRef != null ? corpoActor.TitleRef.Value.Value : string.Empty;
            TitleId = corpoActor.TitleId;
            Function = corpoActor.FunctionRef != null ? corpoActor.FunctionRef.Value.Value : string.Empty;
            FunctionId = corpoActor.FunctionId;
            ActorId = corpoActor.ActorId;            
            Start = corpoActor.Start;
            End = corpoActor.End;
        }
    }

    /// <summary>
    /// Flat row for a bank line of the card, with the address and contact given as preformatted
    /// strings.
    /// </summary>
    public class RpActorBankRow
    {
        public int Rank { get; set; }
        public string Value { get; set; }
        public string Address { get; set; }
        public string Contact { get; set; }
        public DateTime? Start { get; set; }
        public DateTime? End { get; set; }
    }

    public class RpActorBankRowCollection : List<RpActorBankRow>
    {
        public void Add(string value, string address = null, string contact = null, DateTime? start = null, DateTime? end = null)
        {
            Add(new RpActorBankRow() { Value = value, Address = address, Contact = contact, Start = start, End = end});
        }
    }

    /// <summary>
    /// Correspond à un acteur de comptable, avecune liste d'adresses, téléphones et courriels associée.
    /// </summary>
    public class RpActorAccountantRow
    {
        /// <summary>
        /// Creates the three lists up front so RpActorAccountantRowCollection.Add can append to
        /// them without null checks.
        /// </summary>
        public RpActorAccountantRow()
        {
            Addresses = new RpActorCardRowCollection();
            Phones = new RpActorCardRowCollection();
            Emails = new RpActorCardRowCollection();
        }

        public int Rank { get; set; }
        public string Firm { get; set; }

        public string Contact { get; set; }
        public string ContactRole { get; set; }

        public DateTime? Start { get; set; }
        public DateTime? End { get; set; }

        public RpActorCardRowCollection Addresses { get; set; }
        public RpActorCardRowCollection Phones { get; set; }
        public RpActorCardRowCollection Emails { get; set; }

    }

    /// <summary>
    /// Correspond à l'actionnaire actuel d'une personne morale, cette instance garde aussi les informations lié au pourcentage du vote actuel, au vote et à la répartion des actions.
    /// </summary>
    public class RpActorShareholderCardRow : RpCorpoActorRow
    {
        /// <summary>
        /// All corporate-actor fields come from the base constructor; the share and vote figures
        /// start at 0 until the caller sets them.
        /// </summary>
        public RpActorShareholderCardRow(OBVATO.Core.DataObjects.CorpoActor corpoActor) : base(corpoActor)
        {
        }

        public decimal VotePercentage { get; set; }
        public string ActionCategory { get; set; }

        public bool Voting { get; set; }
        public decimal NumberOfAction { get; set; }
        public decimal NumberOfVote { get; set; }

        public decimal TotalAction { get; set; }
        public decimal TotalShareholderActions { get; set; }
        public decimal TotalShareholderVotes { get; set; }
        public decimal TotalShareholderVotePercentage { get; set; }
    }

    /// <summary>
    /// Correspond à une collection de <see cref="RpActorAccountantRow"/>.
    /// </summary>
    /// <seealso cref="System.Collections.Generic.List{OBVATO.Reporting.RpActorAccountantRow}" />
    public class RpActorAccountantRowCollection : List<RpActorAccountantRow>
    {

        /// <summary>
        /// Ajoute un nouvel élément à la liste.
        /// </summary>
        /// <param name="firm">Firme.</param>
        /// <param name="contact">Contact.</param>
        /// <param name="role">Role.</param>
        /// <param name="start">Date de début.</param>
        /// <param name="end">Date de fin.</param>
        /// <param name="addressRef">La référence d'adresse utilisé.</param>
        public void Add(
            Core.DataObjects.Actor firm,
            Core.DataObjects.Actor contact = null,
            string role = null,
            DateTime? start = null,
            DateTime? end = null,
            Core.DataObjects.Address addressRef = null)
        {

            // A missing firm or contact becomes an empty string, not null, so the report shows
            // blank text.
            var item = new RpActorAccountantRow()
            {
                Firm = firm != null ? firm.DisplayName : "",
                ContactRole = role,
                Contact = contact != null ? contact.DisplayName : "",
                Start = start,
                End = end
            };

            // Details from both actors are pooled with the contact's first, so the deduplication
            // below keeps the contact's entry when both actors share the same address or number.
            var phones = new List<Core.DataObjects.Phone>();
            var emails = new List<Core.DataObjects.Email>();

            if (contact != null)
            {
                phones.AddRange(contact.Phones);
                emails.AddRange(contact.Emails);
            }
            if (firm != null)
            {
                phones.AddRange(firm.Phones);
                emails.AddRange(firm.Emails);
            }

            // Only the given address is shown; the firm's and contact's own address lists are not
            // copied.
            if (addressRef != null)
            {
                item.Addresses.Add(BTRpData.FormatAddress(addressRef),
                        addressRef.Type != null ? addressRef.Type.ToString() : "",
                        addressRef.Start,
                        addressRef.End);
            }

            // Distinct keeps the first occurrence in list order and compares emails by Address
            // through the two lambdas. For example, if contact and firm hold the same address
            // string, only one row results, carrying the contact's type. A null type gives an
            // empty description.
            foreach (var email in emails.Distinct(new Utilities.DelegateEquity<Core.DataObjects.Email>((x, y) => x.Address == y.Address, x => x.Address.GetHashCode())))
            {
                item.Emails.Add(email.Address,
                            email.Type != null ? email.Type.ToString() : "");
            }

            // Phones are deduplicated the same way by Number. Unlike emails, the type is not
            // null-checked, and the format comes from each phone's own context.
            foreach (var phone in phones.Distinct(new Utilities.DelegateEquity<Core.DataObjects.Phone>((x, y) => x.Number == y.Number, x => x.Number.GetHashCode())))
            {
                item.Phones.Add(phone.Number.ToString(phone.Context.ApplicationSettings.PhoneNumberFormat),
                            phone.Type.ToString());
            }

            Add(item);
        }
    }
}
