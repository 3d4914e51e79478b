/*
 * Builds flat row objects for report output from two kinds of source data. The first kind covers
 * administrators, directors and shareholders: each report item is copied as it is, then enriched
 * with data from an actor that `ActorCachedCreator` resolves from the item's id and context.
 * Addresses are filtered to those still active at a report date. `RpCorpoActorDetail` resolves the
 * actor again to add card rows and contacts that are grouped by contact actor. The second kind is
 * a Quebec incorporation filing, which `RpIncorporationQC` copies into nested `Rp*` objects,
 * splitting its new entities into one list per role.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;
using Stimulsoft.Report;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace OBVATO.Reporting
{
    /// <summary>
    /// Report row for one person or company that holds a corporate role; the fields that depend on
    /// the actor stay at their defaults when the actor cannot be resolved.
    /// </summary>
    public class RpCorpoActorRegister
    {
        /// <summary>
        /// Copies name, dates and position from the administrator item, then fills the fields that
        /// come from the actor, judging address activity against `reportDate`.
        /// </summary>
        public RpCorpoActorRegister(AdministratorReportItem administrator, DateTime reportDate)
        {
            Name = administrator.Name;
            this.StartDate = administrator.StartDate;
            this.EndDate = administrator.EndDate;

            Position = administrator.Position;
            // `Create` may return null, so every actor-based field below (`StandardName`,
            // `ActorId`, `Occupation`, `BirthDate`, `Citizenship`, `Address`, `AddressOffice`)
            // stays null or zero in that case.
            var actor = Utilities.Singleton<ActorCachedCreator>.Instance.Create(administrator.ActorId, administrator.Context);
            if (actor != null)
            {
                this.StandardName = actor.DisplayName;
                this.ActorId = actor.Id;

                // Takes the first classification whose definition belongs to the occupations
                // system; when there are several, collection order decides which one is used.
                var occupation = actor.Classifications.FirstOrDefault(x => x.ClassificationItem.Definition.SystemId == Classes.ClassificationSystemIds.Occupations);
                if (occupation != null)
                {
                    Occupation = occupation.ClassificationItem.Value.Value;
                }

                // `BirthDate` is filled from the actor's generic `Start`, so it is filled for any
                // actor type, not only for a `PhysicalActor`.
                BirthDate = actor.Start;
                if (actor is PhysicalActor)
                {
                    // Two citizenships give "Canada, France"; none gives an empty string. An actor
                    // that is not a `PhysicalActor` leaves `Citizenship` null rather than empty.
                    Citizenship = ((PhysicalActor)actor).Citizenships.Count > 0 ? string.Join(", ", ((PhysicalActor)actor).Citizenships.Select(x => x.Country.Name.Value)) : string.Empty;
                }

                // This is a deferred LINQ query, so it is evaluated again by `Any`, by `First` and
                // inside `GetOfficeAddress`.
                var addresses = GetActiveAddresse(actor, reportDate);

                if (addresses.Any())
                {
                    // The main address is simply the first active address in collection order,
                    // whatever its type; it can be the same address that `AddressOffice` later
                    // picks.
                    Address = BusinessTools.BTRpData.FormatAddress(addresses.First(), false);
                }

                // Receives the already filtered addresses, so a headquarters or office address
                // that ended before the report date is never shown here.
                AddressOffice = GetOfficeAddress(actor, addresses);
            }
        }

        /// <summary>
        /// Same steps as the administrator constructor, reading from a director item; the three
        /// constructors must be kept in step by hand.
        /// </summary>
        public RpCorpoActorRegister(DirectorReportItem director, DateTime reportDate)
        {
            Name = director.Name;
            this.StartDate = director.StartDate;
            this.EndDate = director.EndDate;

            Position = director.Position;
            var actor = Utilities.Singleton<ActorCachedCreator>.Instance.Create(director.ActorId, director.Context);
            if (actor != null)
            {
                this.StandardName = actor.DisplayName;
                this.ActorId = actor.Id;
                var occupation = actor.Classifications.FirstOrDefault(x => x.ClassificationItem.Definition.SystemId == Classes.ClassificationSystemIds.Occupations);
                if (occupation != null)
                {
                    Occupation = occupation.ClassificationItem.Value.Value;
                }

                BirthDate = actor.Start;
                if (actor is PhysicalActor)
                {
                    Citizenship = ((PhysicalActor)actor).Citizenships.Count > 0 ? string.Join(", ", ((PhysicalActor)actor).Citizenships.Select(x => x.Country.Name.Value)) : string.Empty;
                }

                var addresses = GetActiveAddresse(actor, reportDate);

                if (addresses.Any())
                {
                    Address = BusinessTools.BTRpData.FormatAddress(addresses.First(), false);
                }

                AddressOffice = GetOfficeAddress(actor, addresses);
            }
        }

        /// <summary>
        /// Unlike the other two constructors this one sets no `Position`, so the shareholder row's
        /// `Position` stays null.
        /// </summary>
        public RpCorpoActorRegister(ShareholderReportItem shareholder, DateTime reportDate)
        {
            Name = shareholder.Name;
            this.StartDate = shareholder.StartDate;
            this.EndDate = shareholder.EndDate;

            var actor = Utilities.Singleton<ActorCachedCreator>.Instance.Create(shareholder.ActorId, shareholder.Context);
            if (actor != null)
            {
                this.StandardName = actor.DisplayName;
                this.ActorId = actor.Id;
                var occupation = actor.Classifications.FirstOrDefault(x => x.ClassificationItem.Definition.SystemId == Classes.ClassificationSystemIds.Occupations);
                if (occupation != null)
                {
                    Occupation = occupation.ClassificationItem.Value.Value;
                }

                BirthDate = actor.Start;

                if (actor is PhysicalActor)
                {
                    Citizenship = ((PhysicalActor)actor).Citizenships.Count > 0 ? string.Join(", ", ((PhysicalActor)actor).Citizenships.Select(x => x.Country.Name.Value)) : string.Empty;
                }
                var addresses = GetActiveAddresse(actor, reportDate);

                if (addresses.Any())
                {
                    Address = BusinessTools.BTRpData.FormatAddress(addresses.First(), false);
                }

                AddressOffice = GetOfficeAddress(actor, addresses);
            }
        }

        /// <summary>
        /// Keeps an address when it has no end, or when its end falls strictly after `date`. With a
        /// report date of 2020-06-30, an address ending 2020-06-30 is dropped and one ending
        /// 2020-07-01 is kept.
        /// </summary>
        private IEnumerable<Address> GetActiveAddresse(Actor actor, DateTime date)
        {
            return actor.Addresses.Where(x => !x.End.HasValue || (x.End.Value > date));
        }

        /// <summary>
        /// Chooses the address type by actor kind: a `MoralActor` uses its headquarters address,
        /// and any other actor uses its office address. Returns an empty string, never null, when
        /// no match is found.
        /// </summary>
        private string GetOfficeAddress(Actor actor, IEnumerable<Address> addresses)
        {
            Address address;

            if (actor is MoralActor)
            {
                // Addresses without a `Type` are skipped before `SystemId` is read, so untyped
                // addresses never count as headquarters or office.
                address = addresses.FirstOrDefault(x => x.Type != null && Core.DataObjects.MoralActorAddressSystemIds.Headquarters == x.Type.SystemId);
            }
            else
            {
                address = addresses.FirstOrDefault(x => x.Type != null && Core.DataObjects.PhysicalActorAddressSystemIds.Office == x.Type.SystemId);
            }

            if (address != null)
                return BusinessTools.BTRpData.FormatAddress(address, false);
            else
                return string.Empty;
        }

        /// <summary>
        /// Holds 0 when the actor could not be resolved, since only the resolved actor sets it.
        /// </summary>
        public Int32 ActorId { get; set; }
        public String Name { get; set; }
        public String Address { get; set; }
        public string AddressOffice { get; set; }
        public String Position { get; set; }
        /// <summary>
        /// `StartDate` and `EndDate` are the role's dates taken from the report item; they do not
        /// come from the actor record.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public String Occupation { get; set; }
        public String Citizenship { get; set; }
        public DateTime? BirthDate { get; set; }

        /// <summary>
        /// `Name` comes from the report item, while `StandardName` is the resolved actor's
        /// `DisplayName`; the two can differ, and `StandardName` is null when no actor is found.
        /// </summary>
        public String StandardName { get; set; }
    }

    /// <summary>
    /// Extends the register row with the actor's card rows and its contacts. The data is read
    /// through read-only properties that yield null when the actor was not found.
    /// </summary>
    public class RpCorpoActorDetail : RpCorpoActorRegister
    {
        /// <summary>
        /// The base constructor runs first and resolves the actor with the item's `Context`;
        /// `LoadDetail` then resolves the same id again with the `context` argument, which can
        /// differ.
        /// </summary>
        public RpCorpoActorDetail(AdministratorReportItem administrator, DateTime reportDate, Context context)
            : base(administrator, reportDate)
        {
            LoadDetail(administrator.ActorId, context);
        }

        public RpCorpoActorDetail(DirectorReportItem director, DateTime reportDate, Context context)
            : base(director, reportDate)
        {
            LoadDetail(director.ActorId, context);
        }

        public RpCorpoActorDetail(ShareholderReportItem shareholder, DateTime reportDate, Context context)
            : base(shareholder, reportDate)
        {
            LoadDetail(shareholder.ActorId, context);
        }

        /// <summary>
        /// Fills `m_RpActor` and `m_Contacts` only when the actor resolves; otherwise both stay
        /// null and every detail property returns null.
        /// </summary>
        private void LoadDetail(Int32 actorId, Context context)
        {
            var actor = Utilities.Singleton<ActorCachedCreator>.Instance.Create(actorId, context);
            if (actor != null)
            {
                this.m_RpActor = new RpActorCard(actor);

                this.m_Contacts = new List<RpContactRegisterCard>();
                // Groups contacts by `ActorId`. For contacts with ids 5, 7 and 5, the loop builds
                // two cards, and the card for 5 receives the third contact's role. A repeated
                // contact with a null `Role` adds nothing.
                foreach (var contact in actor.Contacts)
                {
                    // Linear lookup in the list being built, so the cost grows with the square of
                    // the contact count.
                    var _contact = m_Contacts.FirstOrDefault(x => x.ActorId == contact.ActorId);

                    if (_contact != null)
                    {
                        if (contact.Role != null)
                        {
                            _contact.Roles.Add(contact.Role.Value);
                        }
                    }
                    else
                    {
                        m_Contacts.Add(new RpContactRegisterCard(contact));
                    }
                }
            }
        }

        /// <summary>
        /// `Phones`, `Emails`, `Addresses` and `Notes` pass through to the `RpActorCard`, and are
        /// null when no actor was loaded.
        /// </summary>
        public RpActorCardRowCollection Phones => this.m_RpActor != null ? this.m_RpActor.Phones : null;

        public RpActorCardRowCollection Emails => this.m_RpActor != null ? this.m_RpActor.Emails : null;

        public RpActorCardRowCollection Addresses => this.m_RpActor != null ? this.m_RpActor.Addresses : null;

        public RpActorCardRowCollection Notes => this.m_RpActor != null ? this.m_RpActor.Notes : null;

        /// <summary>
        /// Returns the grouped contact list, or null when `LoadDetail` found no actor.
        /// </summary>
        public List<RpContactRegisterCard> Contacts => this.m_Contacts != null ? this.m_Contacts : null;

        public List<String> Roles { get; set; }

        private RpActorCard m_RpActor;
        private List<RpContactRegisterCard> m_Contacts;
    }

    #region Incorportation data
    /// <summary>
    /// Copies a Quebec incorporation filing into report objects. A null filing leaves every
    /// property at its default, including null lists.
    /// </summary>
    public class RpIncorporationQC
    {
        public RpIncorporationQC(OBVATO.SYRANOR.JCCRACQuebecIncorporation incorpo)
        {
            // Returning early leaves all lists null, so the report must cope with null collections
            // for a missing filing.
            if (incorpo == null)
            {
                return;
            }

            // Child wrappers are built even when their source part is null. `RpSYRANORActivity`
            // then returns early and yields an object whose fields are all null.
            this.Activity = new RpSYRANORActivity(incorpo.Activity);
            this.CeaseToExistDate = incorpo.CeaseToExistDate;
            this.CorporateName = new RpSYRANORCorporateName(incorpo.CorporateName);
            this.IsWithInitial = incorpo.IsWithInitial;
            // Each establishment is wrapped in source order; `Establishment` is a fresh list.
            this.Establishment = incorpo.Establishment.Select(x => new RpSYRANOREstablishment(x)).ToList();
            this.HeadOfficeAddress = incorpo.HeadOfficeAddress.ToString();
            this.IncorporationDate = new RpIncorporationDate(incorpo.IncorporationDate);
            this.MailingAddress = new RpSYRANORMailingAddress(incorpo.MailingAddress);
            this.MinMaxDirector = new RpSYRANORMinMaxDirector(incorpo.MinMaxDirector);
            // Splits `NewEntity` by which role part is present. The filters are independent, so an
            // entity with both a `Director` and a `Shareholder` part appears in both lists, and
            // one with neither part appears in none.
            this.Directors = incorpo.NewEntity.Where(x => x.Director != null).Select(x => new RpSYRANORDirector(x)).ToList();
            this.Officers = incorpo.NewEntity.Where(x => x.Officer != null).Select(x => new RpSYRANOROfficer(x)).ToList();
            this.AdministratorsProperty = incorpo.NewEntity.Where(x => x.AdministratorProperty != null).Select(x => new RpSYRANORAdministratorProperty(x)).ToList();
            this.Shareholders = incorpo.NewEntity.Where(x => x.Shareholder != null).Select(x => new RpSYRANORShareholder(x)).ToList();
            this.Signatorys = incorpo.NewEntity.Where(x => x.Signatory != null).Select(x => new RpSYRANORSignatory(x)).ToList();
            this.OtherNames = incorpo.OtherNames.Select(x => new RpSYRANOROtherName(x)).ToList();
            this.NoAnnexeChecked = incorpo.NoAnnexeChecked;

            // Only `Annexes` is guarded against a null source, so it stays null when the filing
            // has no annexes, while the other lists are always built.
            if (incorpo.Annexes != null)
            {
                this.Annexes = incorpo.Annexes.Select(x => new RpSYRANORAnnexe(x)).ToList();
            }
        }

        public RpSYRANORActivity Activity { get; set; }

        public DateTime? CeaseToExistDate { get; set; }

        public RpSYRANORCorporateName CorporateName { get; set; }

        public List<RpSYRANOREstablishment> Establishment { get; set; }

        public String HeadOfficeAddress { get; set; }

        public RpIncorporationDate IncorporationDate { get; set; }

        public Boolean IsWithInitial { get; set; }

        public RpSYRANORMailingAddress MailingAddress { get; set; }

        public RpSYRANORMinMaxDirector MinMaxDirector { get; set; }

        public List<RpSYRANORDirector> Directors { get; set; }

        public List<RpSYRANOROfficer> Officers { get; set; }

        public List<RpSYRANORAdministratorProperty> AdministratorsProperty { get; set; }

        public List<RpSYRANORShareholder> Shareholders { get; set; }

        public List<RpSYRANORSignatory> Signatorys { get; set; }

        public Char? NumberOfEmployeeGroupLetter { get; set; }

        public List<RpSYRANOROtherName> OtherNames { get; set; }

        public List<RpSYRANORAnnexe> Annexes { get; set; }

        public Boolean NoAnnexeChecked { get; set; }
    }

    /// <summary>
    /// Holds the two activity codes with their descriptions; a null source leaves all four strings
    /// null.
    /// </summary>
    public class RpSYRANORActivity
    {
        public RpSYRANORActivity(OBVATO.SYRANOR.REQActivity activity)
        {
            if (activity == null)
            {
                return;
            }

            this.CAE1 = activity.CAE1;
            this.CAE2 = activity.CAE2;
            this.DescriptionActivity1 = activity.DescriptionActivity1;
            this.DescriptionActivity2 = activity.DescriptionActivity2;
        }

        public String CAE1 { get; set; }

        public String CAE2 { get; set; }

        public String DescriptionActivity1 { get; set; }

        public String DescriptionActivity2 { get; set; }
    }

    /// <summary>
    /// Copies the corporate name choice along with its signatory and validation flags.
    /// </summary>
    public class RpSYRANORCorporateName
    {
        public RpSYRANORCorporateName(OBVATO.SYRANOR.REQCorporateName name)
        {
            if (name == null)
            {
                return;
            }

            this.IsNumericName = name.IsNumericName;
            this.ActivityDescription = name.ActivityDescription;
            this.MeansSignatoryFirstName = name.MeansSignatoryFirstName;
            this.MeansSignatoryLastName = name.MeansSignatoryLastName;
            this.Name = name.Name;
            this.NameOrigin = name.NameOrigin;
            this.NameOtherVersion = name.NameOtherVersion;
            this.OriginalMeansSignatoryName = name.OriginalMeansSignatoryName;
            this.WeTookReasonableMeans = name.WeTookReasonableMeans;
            this.WeWantStaffAssistedNameValidation = name.WeWantStaffAssistedNameValidation;

            // `Precisions` is an empty list when no precision is needed. It is null only when
            // `name` itself is null, because the early return skips this line.
            this.Precisions = new List<RpNamePrecision>();
            if (name.NeedsPrecision)
            {
                // Each word to be made precise yields one `RpNamePrecision` that pairs the word
                // with its selected precision name, in source order.
                foreach (var item in name.WordsToPrecise)
                {
                    Precisions.Add(new RpNamePrecision() { NameToPrecise = item.Word, Precision = item.SelectedPrecisionName });
                }
            }
        }

        public Boolean IsNumericName { get; set; }

        public String ActivityDescription { get; set; }

        public String MeansSignatoryFirstName { get; set; }

        public String MeansSignatoryLastName { get; set; }

        public String Name { get; set; }

        public String NameOrigin { get; set; }

        public String NameOtherVersion { get; set; }

        public String OriginalMeansSignatoryName { get; set; }

        public Boolean WeTookReasonableMeans { get; set; }

        public Boolean WeWantStaffAssistedNameValidation { get; set; }

        public List<RpNamePrecision> Precisions { get; set; }
    }

    /// <summary>
    /// One word of a name paired with the precision chosen for it; shared by corporate names and
    /// other names.
    /// </summary>
    public class RpNamePrecision
    {
        public String NameToPrecise { get; set; }

        public String Precision { get; set; }
    }

    /// <summary>
    /// Copies one establishment, with its activity and its flags for artificial tanning and tobacco
    /// sales.
    /// </summary>
    public class RpSYRANOREstablishment
    {
        public RpSYRANOREstablishment(OBVATO.SYRANOR.REQBaseEtablishment establishement)
        {
            if (establishement == null)
            {
                return;
            }

            this.Activity = new RpSYRANORActivity(establishement.Activity);
            // The address is turned into text through its own `ToString`, so its layout is set by
            // the source address type.
            this.Address = establishement.Address.ToString();
            this.IsPrincipal = establishement.IsPrincipal;
            this.Name = establishement.Name;
            this.OffersArtificialTanning = establishement.OffersArtificialTanning;
            this.SellTobacco = establishement.SellTobacco;
        }

        public RpSYRANORActivity Activity { get; set; }

        public String Address { get; set; }

        public Boolean IsPrincipal { get; set; }

        public String Name { get; set; }

        public Boolean OffersArtificialTanning { get; set; }

        public Boolean SellTobacco { get; set; }
    }

    /// <summary>
    /// Copies the incorporation date and whether it is the filing date.
    /// </summary>
    public class RpIncorporationDate
    {
        public RpIncorporationDate(OBVATO.SYRANOR.REQIncorporationDate date)
        {
            this.Date = date.Date;
            this.IsDateOfFiling = date.IsDateOfFiling;
        }

        public DateTime? Date { get; set; }

        public Boolean IsDateOfFiling { get; set; }
    }

    public class RpSYRANORMailingAddress
    {
        public RpSYRANORMailingAddress(OBVATO.SYRANOR.REQMailingAddress address)
        {
        }

        public String EntrepriseName { get; set; }

        public String FirstName { get; set; }

        public String LastName { get; set; }

        public String Address { get; set; }
    }

    /// <summary>
    /// Copies both the fixed director count and the minimum and maximum bounds, along with the
    /// flags for each mode; the nullable counts keep whatever the source leaves empty.
    /// </summary>
    public class RpSYRANORMinMaxDirector
    {
        public RpSYRANORMinMaxDirector(OBVATO.SYRANOR.JCCRACMinMaxDirector director)
        {
            this.DirectorFixedNumber = director.DirectorFixedNumber;
            this.DirectorMaxNumber = director.DirectorMaxNumber;
            this.DirectorMinNumber = director.DirectorMinNumber;
            this.IsFixedDirector = director.IsFixedDirector;
            this.IsMinMaxDirector = director.IsMinMaxDirector;
        }

        public Int32? DirectorFixedNumber { get; set; }

        public Int32? DirectorMaxNumber { get; set; }

        public Int32? DirectorMinNumber { get; set; }

        public Boolean IsFixedDirector { get; set; }

        public Boolean IsMinMaxDirector { get; set; }
    }

    /// <summary>
    /// Common data for every new entity in the filing, whatever its role. The role-specific
    /// subclasses below call this first and then copy their own part.
    /// </summary>
    public class RpNewEntity
    {
        public RpNewEntity(OBVATO.SYRANOR.REQNewEntity entity)
        {
            if (entity == null)
            {
                return;
            }

            this.Signature = entity.Signature;
            this.OtherIncorporationAct = entity.OtherIncorporationAct;
            this.Gender = entity.Gender;
            this.IncorporationActFullName = entity.IncorporationActFullName;
            this.IsPowerOfAttorney = entity.IsPowerOfAttorney;
            this.IsIncorporator = entity.IsIncorporator;
            this.DisplayName = entity.DisplayName;
            // The address is stored as text through its `ToString`, as in the establishment
            // wrapper.
            this.Address = entity.Address.ToString();
            this.FirstName = entity.FirstName;
            this.LastName = entity.LastName;
            this.IncorporationAct = entity.IncorporationAct;

        }

        public String DisplayName { get; set; }

        public Boolean IsIncorporator { get; set; }

        public Boolean IsPowerOfAttorney { get; set; }

        public String IncorporationActFullName { get; set; }

        public String Gender { get; set; }

        public String OtherIncorporationAct { get; set; }

        public String Signature { get; set; }

        public String Address { get; set; }

        public String FirstName { get; set; }

        public String LastName { get; set; }

        public String IncorporationAct { get; set; }
    }

    /// <summary>
    /// Adds the administrator-property fields: corporate name, effective date, functions and other
    /// description. When that part is absent only the common fields are set.
    /// </summary>
    public class RpSYRANORAdministratorProperty : RpNewEntity
    {
        public RpSYRANORAdministratorProperty(OBVATO.SYRANOR.REQNewEntity entity)
            : base(entity)
        {
            if (entity.AdministratorProperty == null)
            {
                return;
            }

            this.Corporatename = entity.AdministratorProperty.Corporatename;
            this.EffectiveDate = entity.AdministratorProperty.EffectiveDate;
            this.Functions = entity.AdministratorProperty.Functions;
            this.OtherDescription = entity.AdministratorProperty.OtherDescription;
        }

        public String Corporatename { get; set; }

        public DateTime? EffectiveDate { get; set; }

        public List<String> Functions { get; set; }

        public String OtherDescription { get; set; }
    }

    /// <summary>
    /// Adds the director's effective date, functions and other description on top of the common
    /// entity fields.
    /// </summary>
    public class RpSYRANORDirector : RpNewEntity
    {
        public RpSYRANORDirector(OBVATO.SYRANOR.REQNewEntity entity)
            : base(entity)
        {
            if (entity.Director == null)
            {
                return;
            }

            this.EffectiveDate = entity.Director.EffectiveDate;
            this.Functions = entity.Director.Functions;
            this.OtherDescription = entity.Director.OtherDescription;
        }

        public DateTime? EffectiveDate { get; set; }

        public List<String> Functions { get; set; }

        public String OtherDescription { get; set; }
    }

    /// <summary>
    /// Adds the officer's functions and other description; officers carry no effective date here.
    /// </summary>
    public class RpSYRANOROfficer : RpNewEntity
    {
        public RpSYRANOROfficer(OBVATO.SYRANOR.REQNewEntity entity)
            : base(entity)
        {
            if (entity.Officer == null)
            {
                return;
            }

            this.Functions = entity.Officer.Functions;
            this.OtherDescription = entity.Officer.OtherDescription;
        }

        public List<String> Functions { get; set; }

        public String OtherDescription { get; set; }
    }

    /// <summary>
    /// Adds the majority flag and rank; `Rank` stays 0 when the shareholder part is missing.
    /// </summary>
    public class RpSYRANORShareholder : RpNewEntity
    {
        public RpSYRANORShareholder(OBVATO.SYRANOR.REQNewEntity entity)
            : base(entity)
        {
            if (entity.Shareholder == null)
            {
                return;
            }

            this.HasSharesMajority = entity.Shareholder.HasSharesMajority;
            this.Rank = entity.Shareholder.Rank;
        }

        public Boolean HasSharesMajority { get; set; }

        public Int32 Rank { get; set; }
    }

    /// <summary>
    /// Adds the signatory fields; `SignatoryTypeName` is the enum value converted to display text
    /// by `GetEnumDescription`.
    /// </summary>
    public class RpSYRANORSignatory : RpNewEntity
    {
        public RpSYRANORSignatory(OBVATO.SYRANOR.REQNewEntity entity)
            : base(entity)
        {
            if (entity.Signatory == null)
            {
                return;
            }

            this.IsPersonne = entity.Signatory.IsPersonne;
            this.SignatoryType = entity.Signatory.SignatoryType;
            this.SignatoryTypeName = entity.Signatory.SignatoryTypeName.GetEnumDescription();
        }

        public Boolean IsPersonne { get; set; }

        public String SignatoryType { get; set; }

        public String SignatoryTypeName { get; set; }
    }

    /// <summary>
    /// Same name and precision handling as `RpSYRANORCorporateName`, applied to each extra name;
    /// `Precisions` is always a list here.
    /// </summary>
    public class RpSYRANOROtherName
    {
        public RpSYRANOROtherName(OBVATO.SYRANOR.JCCRACOtherName otherName)
        {
            this.Name = otherName.Name;
            this.NameOrigin = otherName.NameOrigin;
            this.NameOtherVersion = otherName.NameOtherVersion;

            this.Precisions = new List<RpNamePrecision>();
            if (otherName.NeedsPrecision)
            {
                foreach (var item in otherName.WordsToPrecise)
                {
                    Precisions.Add(new RpNamePrecision() { NameToPrecise = item.Word, Precision = item.SelectedPrecisionName });
                }
            }
        }

        public List<RpNamePrecision> Precisions { get; set; }

        public String Name { get; set; }

        public String NameOrigin { get; set; }

        public String NameOtherVersion { get; set; }
    }

    /// <summary>
    /// An annexe row: its type as enum description text, plus its file name.
    /// </summary>
    public class RpSYRANORAnnexe
    {
        public RpSYRANORAnnexe(OBVATO.SYRANOR.JCCRACAnnexe annexe)
        {
            this.Type = annexe.AnnexeType.GetEnumDescription();
            this.FileName = annexe.File;
        }

        public String FileName { get; set; }

        public String Type { get; set; }
    }

    #endregion
}
