/*
 * Builds report-ready summaries of a matter. RpMatterInfos reads the matter's identity, state,
 * type, pricing, bureau, client (or supplier when there is no client), ERD and ERC or ERS, dates,
 * notes, language and invoice note. The CreateWithCache overloads wrap those constructors in a
 * cache keyed by matter id and the current culture's two-letter language. The overload that takes
 * a second context builds the data with that context, then checks visibility with the caller's
 * context and caches a stripped object when the caller cannot see the matter. Derived classes add
 * status, filing box, client address, type-specific amounts, lifetime and activity totals on top
 * of the base constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities;
using System.Globalization;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Core.MetaData;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core;



namespace OBVATO.Reporting
{
    public class RpMatterInfos
    {
        #region properties
        public int MatterId { get; set; }
        public string MatterNumber { get; set; }
        /// <summary>
        /// Alias of MatterNumber under a shorter name.
        /// </summary>
        public string Number { get { return MatterNumber; } }

        /// <summary>
        /// The matter number, as the report sheets show and sort the matter.
        /// </summary>
        public override string ToString()
        {
            return MatterNumber ?? string.Empty;
        }
        public string MatterLanguage { get; set; }
        public DateTime? OpenDate { get; set; }
        public DateTime? EndDate { get; set; }

        public int ClientId { get; set; }
        public String ClientName { get; set; }
        public string ClientNumber { get; set; }
        public string ClientPhone { get; set; }
        public string ClientEmail { get; set; }


        public int ERDId { get; set; }
        public string ERDName { get; set; }
        public string ERDFirstAndLastName { get; set; }
        public string ERDWithTitle { get; set; }


        public int ERCId { get; set; }
        public string ERCName { get; set; }
        public string ERCFirstAndLastName { get; set; }
        public string ERCWithTitle { get; set; }

        public string MatterDescription { get; set; }

        public int InfoBureauId { get; set; }
        public string InfoBureauIdentifiant { get; set; }

        public string MatterInvoiceNote { get; set; }

        /// <summary>
        /// Backing field for MatterType. On the first get, while it is null, it is filled from
        /// MatterTypeClassification. A non-null value from the setter wins over the classification,
        /// and setting it back to null makes the next get derive it again.
        /// </summary>
        string m_MatterType;
        public string MatterType
        {
            get
            {
                if (m_MatterType == null && MatterTypeClassification != null)
                {
                    m_MatterType = MatterTypeClassification.Value.Value;
                }
                return m_MatterType;
            }
            set
            {
                if (m_MatterType != value)
                {
                    m_MatterType = value;
                }
            }
        }
        public int MatterMatterTypeId
        {
            get
            {
                // Returns 0 when the matter had no type classification; otherwise the system id
                // comes from the classification.
                int MatterMatterTypeId = MatterTypeClassification == null ? 0 : BTMatter.GetMatterTypeSystemId(MatterTypeClassification);
                return MatterMatterTypeId;
            }
        }
        /// <summary>
        /// Set only when the matter's type id is positive; MatterType and MatterMatterTypeId both
        /// read from it.
        /// </summary>
        internal ClassificationItem MatterTypeClassification { get; set; }

        public string PriceMode { get; set; }
        public int PriceModeSystemId { get; set; }

        public decimal FlatRateAmount { get; set; }

        public List<RpNoteRow> Notes { get; set; }

        public string MatterState { get; set; }
        #endregion

        #region constructors
        public RpMatterInfos()
        {

        }
        /// <summary>
        /// With a null matter every property keeps its default, including a null Notes list.
        /// </summary>
        public RpMatterInfos(Matter matter)
        {
            if (matter != null)
            {
                this.MatterId = matter.Id;
                this.MatterNumber = matter.Number;
                this.MatterDescription = matter.Description;

                #region matter state
                ClassificationItem matterState = null;
                // MatterState is set only for a positive state classification id; it stays null
                // when the id is missing and becomes empty when the cached lookup returns nothing.
                if (matter.MatterStateClassificationId.GetValueOrDefault() > 0)
                {
                    matterState = Singleton<ClassificationItemCachedCreator>.Instance.Create(matter.MatterStateClassificationId.Value, matter.Context);
                    MatterState = matterState != null ? matterState.Value.ToString() : "";
                }
                #endregion

                int matterTypeId = matter.MatterTypeId;
                if (matterTypeId > 0)
                {
                    this.MatterTypeClassification = Singleton<ClassificationItemCachedCreator>.Instance.Create(matterTypeId, matter.Context);
                }

                this.PriceModeSystemId = matter.PricingModeSystemId;
                this.PriceMode = matter.PricingModeString != null ?
                    matter.PricingModeString.ToString() : "";
                // FlatRateAmount is copied only for flat-rate pricing and stays 0 for every other
                // mode.
                if (this.PriceModeSystemId == OBVATO.Classes.PricingModeIds.FlatRate)
                {
                    this.FlatRateAmount = matter.FixedPriceAmount;
                }

                this.InfoBureauId = matter.InfoBureauId;

                // InfoBureauIdentifiant stays null when the bureau lookup returns nothing.
                InfoBureau infoBureau = Singleton<InfoBureauCachedCreator>.Instance.Create(this.InfoBureauId, matter.Context);
                if (infoBureau != null)
                {
                    this.InfoBureauIdentifiant = infoBureau.Identifiant;
                }

                #region client et ERD
                Actor clientActor = null;
                bool isPartnership = false;

                // Without a client intervenor the supplier stands in and isPartnership is set.
                // That flag decides whether ClientNumber comes from the supplier object and
                // whether the ERS fills the ERC properties below.
                Intervenor clientIntervenor = BTIntervenor.GetClient(matter);
                if (clientIntervenor == null)
                {
                    clientIntervenor = BTIntervenor.GetSupplier(matter);
                    isPartnership = true;
                }

                if (clientIntervenor != null)
                {
                    clientActor = clientIntervenor.Actor;

                    this.ClientId = clientActor.Id;
                    this.ClientName = clientActor.DisplayName;

                    if (!isPartnership)
                    {
                        ClientBO client = BTActor.GetClientBO(clientActor, false);

                        if (client != null)
                            this.ClientNumber = client.Number;
                    }
                    else
                    {
                        SupplierBO clientSupplier = BTActor.GetSupplierBO(clientActor, false);


                        if (clientSupplier != null)
                            this.ClientNumber = clientSupplier.Number;
                    }

                    // Only the actor's first phone and first email are kept; the phone uses the
                    // matter context's number format.
                    Phone phone = clientActor.Phones.FirstOrDefault();

                    if (phone != null)

                        this.ClientPhone = phone.Number.ToString(matter.Context.ApplicationSettings.PhoneNumberFormat);


                    #region email
                    Email email = clientActor.Emails.FirstOrDefault();
                    if (email != null)
                        this.ClientEmail = email.Address;
                    #endregion
                }

                #region ERD



                // The ERD actor is fetched through the cached creator by id. ERDName uses a
                // null-conditional read, so it stays null when no actor comes back.
                Intervenor erd = BTIntervenor.GetERD(matter);
                if (erd != null)
                {
                    this.ERDId = erd.ActorId;
                    Actor actor = Singleton<ActorCachedCreator>.Instance.Create(erd.ActorId, matter.Context);
                    this.ERDName = actor?.DisplayName;

                    this.ERDFirstAndLastName = BTRpData.GetFirstAndLastName(actor);

                    this.ERDWithTitle = BTRpData.GetFirstAndLastName(actor, true);
                }
                #endregion

                #region ERC
                // The ERC* properties hold the ERC for client matters and the ERS for partnership
                // matters, so reports read one set of fields in both cases.
                if (!isPartnership)
                {
                    Intervenor erc = BTIntervenor.GetERC(matter);
                    if (erc != null)
                    {
                        this.ERCId = erc.ActorId;
                        Actor actor = Singleton<ActorCachedCreator>.Instance.Create(erc.ActorId, matter.Context);
                        this.ERCName = actor?.DisplayName;

                        this.ERCFirstAndLastName = BTRpData.GetFirstAndLastName(actor);
                        this.ERCWithTitle = BTRpData.GetFirstAndLastName(actor, true);
                    }
                }
                else
                {
                    Intervenor ers = BTIntervenor.GetERS(matter);
                    if (ers != null)
                    {
                        this.ERCId = ers.ActorId;
                        Actor actor = Singleton<ActorCachedCreator>.Instance.Create(ers.ActorId, matter.Context);
                        this.ERCName = actor?.DisplayName;

                        this.ERCFirstAndLastName = BTRpData.GetFirstAndLastName(actor);
                        this.ERCWithTitle = BTRpData.GetFirstAndLastName(actor, true);

                    }
                }
                #endregion

                #endregion

                #region dates
                this.OpenDate = matter.Start;
                this.EndDate = matter.End;
                #endregion

                // Each matter note becomes a row holding only its value and date.
                this.Notes = matter.Notes.Select(x => new RpNoteRow(x.Value, x.Date)).ToList();

                this.MatterLanguage = matter.Language != null ? matter.Language.Name : string.Empty;
                // The invoice note is read only when the matter's parameter metadata is a
                // MatterParameterBaseMetaData; otherwise it is empty.
                this.MatterInvoiceNote = matter.MatterParameterMetaData != null && matter.MatterParameterMetaData.MetaDataObject is MatterParameterBaseMetaData ? (matter.MatterParameterMetaData.MetaDataObject as MatterParameterBaseMetaData).InvoiceNote : string.Empty;


            }
        }

        /// <summary>
        /// Loads the matter by id in the given context and then runs the matter constructor.
        /// </summary>
        public RpMatterInfos(int id, Context context)
            : this(Singleton<MatterCreator>.Instance.Create(id, context))
        {

        }

        public static RpMatterInfos CreateWithCache(Matter matter)
        {
            // The key joins the matter id and the lower-case culture language, for example id 42
            // under French gives "42_fr", so each language gets its own cached copy. The factory
            // runs only when no entry exists for the key.
            String dependId = matter.Id.ToString() + "_" + CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower();
            String key = Singleton<JCCache>.Instance.ComputeKey(typeof(RpMatterInfos), dependId, matter.Context, string.Empty);
            return Singleton<JCCache>.Instance.AddOrGetExisting(key, 5, () =>
            {
                RpMatterInfos rpMatter = new RpMatterInfos(matter);
                return rpMatter;
            });
        }

        public static RpMatterInfos CreateWithCache(int id, Context context)
        {
            String dependId = id.ToString() + "_" + CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower();
            String key = Singleton<JCCache>.Instance.ComputeKey(typeof(RpMatterInfos), dependId, context, string.Empty);
            return Singleton<JCCache>.Instance.AddOrGetExisting(key, 5, () =>
            {
                RpMatterInfos rpMatter = new RpMatterInfos(id, context);
                return rpMatter;
            });
        }

        public static RpMatterInfos CreateWithCache(int id, Context context, Context unrestrictedContext)
        {
            // The "_checked" suffix keeps access-checked entries apart from unchecked entries for
            // the same id. The key is built with the caller's context while the data is loaded
            // with the unrestricted one.
            String dependId = id.ToString() + "_" + CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower() + "_checked";
            String key = Singleton<JCCache>.Instance.ComputeKey(typeof(RpMatterInfos), dependId, context, string.Empty);
            return Singleton<JCCache>.Instance.AddOrGetExisting(key, 5, () =>
            {
                RpMatterInfos rpMatter = new RpMatterInfos(id, unrestrictedContext);
                bool hasAccess = false;
                // Runs the caller's restricted matter query for this single id inside a storage
                // transaction; the caller has access only when exactly one matter comes back.
                context.Storage.Transaction(() =>
                {
                    ICriteria criteria = BTMatter.BuildIndexedMatterPresetCriteria(
                        new Criterion(IndexedDataEntity.Matter, StandardAttributes.Id, id)
                        , null, context, false, true);
                    IndexedMatterCollection matters = new IndexedMatterCollection(context);
                    matters.Load(criteria);
                    hasAccess = matters.Count == 1;
                    return Status.Saveable;
                }
                );

                if (!hasAccess)
                {
                    // Without access, the cached result keeps only the id and number and shows the
                    // unauthorised-access text as its description; every other property is left at
                    // its default.
                    rpMatter = new RpMatterInfos() { MatterId = rpMatter.MatterId, MatterNumber = rpMatter.MatterNumber, MatterDescription = CoreStrings.MatterUnauthorisedAcces };
                }
                return rpMatter;
            });
        }


        #endregion
    }

    /// <summary>
    /// Adds detail fields on top of the base summary. Its constructor requires a non-null matter,
    /// because it reads matter members directly after the base constructor has run.
    /// </summary>
    public class RpMatterFullInfos : RpMatterInfos
    {
        #region properties

        public String MatterStatus
        {
            get;
            set;
        }

        public string Box
        {
            get;
            set;
        }

        public String ClientAddress
        {
            get;
            set;
        }

        /// <summary>
        /// Declares its own ClientEmail, which hides the base property. The base constructor fills
        /// the base one with the actor's first email, while this constructor fills this one from
        /// RpActorItem. Code that holds the object as RpMatterInfos reads the base value.
        /// </summary>
        public String ClientEmail
        {
            get;
            set;
        }

        public Decimal AppealAmount { get; set; }
        public DateTime? AppealDate { get; set; }

        public Decimal SettlementAmount { get; set; }

        public DateTime? PrescriptionDate { get; set; }

        public Double LifeTimeDays { get; set; }

        /// <summary>
        /// True exactly when an end date was copied from the matter.
        /// </summary>
        public bool IsClosed
        {
            get
            {
                return EndDate != null;
            }
        }
        #endregion
        #region constructors
        public RpMatterFullInfos()
        { }
        public RpMatterFullInfos(Matter matter)
            : base(matter)
        {
            // Reads the matter's state classification directly, while the base MatterState goes
            // through the cached creator by id.
            this.MatterStatus = matter.MatterStateClassification != null ? matter.MatterStateClassification.Value.ToString() : "";

            Intervenor clientIntervenor = BTIntervenor.GetClientOrSupplier(matter);

            if (clientIntervenor != null)
            {
                RpActorItem modelClient = new RpActorItem(clientIntervenor.Actor);
                this.ClientAddress = modelClient.FirstAddress;
                this.ClientEmail = modelClient.FirstEmail;
            }

            #region box
            if (EndDate.HasValue)
            {
                // The box comes only from closed matters: the opening or closing activity with the
                // latest StartTime is taken, and Box is read from its filing-box metadata when
                // present.
                Activity closingActivity = BTMatter.GetOpeningClosingActivities(matter.Id, matter.Context).OrderByDescending(x => x.StartTime).FirstOrDefault();
                if (closingActivity != null)
                {
                    FilingBoxMetaData fileBoxMetaData = closingActivity.MetaDataCollection.GetData<FilingBoxMetaData>();
                    if (fileBoxMetaData != null)
                        Box = fileBoxMetaData.Box;
                }

            }
            #endregion

            #region MetaDataMatter
            if (matter.MatterTypeMetaData != null)
            {
                #region private MetaData
                // The matter type system id decides which metadata class the type metadata is cast
                // to. When the cast gives null, the amounts and dates keep their defaults, and ids
                // outside these branches fill nothing.
                if (matter.MatterTypeSystemId == 1 || matter.MatterTypeSystemId == 15)
                {
                    CivilMatterBaseMetaData civilMatterBaseMetaData = matter.MatterTypeMetaData.MetaDataObject as CivilMatterBaseMetaData;

                    if (civilMatterBaseMetaData != null)
                    {
                        #region AppealAmount, SettlementAmount et PrescribedDate
                        AppealAmount = civilMatterBaseMetaData.AppealAmount;
                        SettlementAmount = civilMatterBaseMetaData.SettlementAmount;
                        PrescriptionDate = civilMatterBaseMetaData.PrescriptionDate;
                        #endregion
                    }
                }
                else if (matter.MatterTypeSystemId == 2)
                {
                    FamilyMatterBaseMetaData FamilyMatterBaseMetaData = matter.MatterTypeMetaData.MetaDataObject as FamilyMatterBaseMetaData;

                    if (FamilyMatterBaseMetaData != null)
                    {
                        #region AppealAmount, SettlementAmount et PrescribedDate
                        this.PrescriptionDate = FamilyMatterBaseMetaData.PrescriptionDate;
                        #endregion
                    }
                }

                else if (matter.MatterTypeSystemId == 3)
                {
                    CriminalMatterBaseMetaData criminalMatterBaseMetaData = matter.MatterTypeMetaData.MetaDataObject as CriminalMatterBaseMetaData;
                    if (criminalMatterBaseMetaData != null)
                    {
                        this.PrescriptionDate = criminalMatterBaseMetaData.PrescriptionDate;
                    }
                }
                else if (matter.MatterTypeSystemId == 13)
                {
                    TAQMatterBaseMetaData tAQMatterBaseMetaData = matter.MatterTypeMetaData.MetaDataObject as TAQMatterBaseMetaData;
                    if (tAQMatterBaseMetaData != null)
                    {
                        #region AppealAmount, SettlementAmount et PrescribedDate
                        AppealAmount = tAQMatterBaseMetaData.AppealAmount;
                        SettlementAmount = tAQMatterBaseMetaData.SettlementAmount;
                        this.AppealDate = tAQMatterBaseMetaData.AppealDate;
                        #endregion
                    }
                }

                #endregion
            }
            #endregion


            if (IsClosed && matter.End.HasValue && matter.Start.HasValue)
            {
                // Counts fractional days from start to end; for example, a start at 08:00 and an
                // end two days later at 20:00 give 2.5.
                LifeTimeDays = (matter.End.Value - matter.Start.Value).TotalDays;
            }


        }
        #endregion
    }
    public class RpActiveMatterFullInfos : RpMatterFullInfos
    {
        public Decimal Outlay
        {
            get;
            set;
        }

        public Decimal Fee
        {
            get;
            set;
        }

        public Decimal Time
        {
            get;
            set;
        }

        public Double DaysActive
        {
            get;
            set;
        }

        public RpActiveMatterFullInfos()
        {
        }

        /// <summary>
        /// Adds activity totals and days active to the full summary; end is the reference date that
        /// DaysActive is counted to.
        /// </summary>
        public RpActiveMatterFullInfos(Matter matter, InvoicedActivityAggregate aggregate, DateTime end)
            : base(matter)
        {
            if (aggregate != null)
            {
                Outlay = aggregate.SumOutlay;
                // Fee adds fixed and hourly billable fees, and Time adds billable, non-billable
                // and PB time; all stay 0 when no aggregate is given.
                Fee = aggregate.SumFeeBillableFixed + aggregate.SumFeeBillableHourly;
                Time = aggregate.SumTimeBillable + aggregate.SumTimeNonBillable + aggregate.SumTimePB;
            }

            if (matter.Start.HasValue)
            {
                // The start is cut to midnight but end is used as given, so an end at noon three
                // days after the start day gives 3.5; an end before the start gives a negative
                // value.
                DaysActive = (end - matter.Start.Value.Date).TotalDays;
            }
        }
    }
    public class RpMatterInfosWithLastActivity : RpMatterFullInfos
    {
        /// <summary>
        /// Not set by the constructor, so it stays null unless a caller assigns it.
        /// </summary>
        public DateTime? LastActivity { get; set; }

        public RpMatterInfosWithLastActivity()
        {

        }

        public RpMatterInfosWithLastActivity(Matter matter)
            : base(matter)
        {

        }
    }
}
