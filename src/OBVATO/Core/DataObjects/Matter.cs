using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Events;
using OBVATO.Core.MetaData;
using OBVATO.Core.Types;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A matter (a file of the firm), open from Start to End. Its type is a classification item of
    /// the matter types; its intervenors (the client, the responsible lawyers, the other parties)
    /// each hold roles; its meta data keep the type's own data (MatterTypeMetaData), the billing
    /// parameters (MatterParameterMetaData) and the user's custom fields (CustomMetaData). Type
    /// keeps the class id of the object, so that MatterCreator builds the right subclass.
    /// </summary>
    public class Matter : LifetimeBusinessObject, IClassificableObject
    {
        private LazyBusinessObjectCollection<FeeCollection> m_Fees;
        private LazyBusinessObject<Matter> m_Parent;
        private LazyBusinessObject<Matter> m_PreviousInstance;
        private LazyBusinessObject<InfoBureau> m_InfoBureauRef;
        private LazyBusinessObject<ClassificationItem> m_MatterTypeRef;
        private LazyBusinessObject<ClassificationItem> m_MatterStateClassification;
        private LazyBusinessObjectCollection<MatterCollection> m_Childs;
        private LazyBusinessObjectCollection<IntervenorCollection> m_Intervenors;
        private LazyBusinessObjectCollection<ClassificationItemLinkCollection> m_Classifications;
        private LazyBusinessObjectCollection<NoteCollection> m_Notes;
        private LazyBusinessObjectCollection<MetaDataCollection> m_MetaDataCollection;
        private LazyBusinessObjectCollection<AuthorizedMatterActorCollection> m_AuthorizedPeople;
        private LazyBusinessObjectCollection<MatterFormCollection> m_MatterForms;
        private LazyBusinessObjectCollection<FeeImpositionCollection> m_FeeImpositions;
        private LazyBusinessObjectCollection<ReferencementCollection> m_Referencements;

        public Matter(Context context = null) : this(0, context)
        {
        }

        public Matter(int internalId, Context context = null) : base(internalId, context)
        {
            if (internalId == 0)
                Attributes[MatterAttributes.Type] = ClassId;
        }

        public Matter(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Parent = new LazyBusinessObject<Matter>(Singleton<MatterCreator>.Instance, this, MatterAttributes.ParentId, false, Context);
            m_PreviousInstance = new LazyBusinessObject<Matter>(Singleton<MatterCreator>.Instance, this, MatterAttributes.PreviousInstanceId, false, Context);
            m_InfoBureauRef = new LazyBusinessObject<InfoBureau>(Singleton<InfoBureauCreator>.Instance, this, MatterAttributes.InfoBureauId, false, Context);
            m_MatterTypeRef = new LazyBusinessObject<ClassificationItem>(Singleton<ClassificationItemCreator>.Instance, this, MatterAttributes.MatterTypeClassificationId, false, Context);
            m_MatterStateClassification = new LazyBusinessObject<ClassificationItem>(Singleton<ClassificationItemCreator>.Instance, this, MatterAttributes.MatterStateClassificationId, false, Context);
            m_Childs = CreateLazyDependency(Singleton<MatterCollectionCreator>.Instance, MatterAttributes.ParentId);
            m_Intervenors = CreateLazyDependency(Singleton<IntervenorCollectionCreator>.Instance, IntervenorAttributes.MatterId);
            m_Classifications = CreateLazyDependency(Singleton<ClassificationItemLinkCollectionCreator>.Instance, ClassificationItemLinkAttributes.ObjectId);
            m_Notes = CreateLazyDependency(Singleton<NoteCollectionCreator>.Instance, NoteAttributes.ObjectId);
            m_MetaDataCollection = CreateLazyDependency(Singleton<MetaDataCollectionCreator>.Instance, MetaDataAttributes.ObjectId);
            m_AuthorizedPeople = CreateLazyDependency(Singleton<AuthorizedMatterActorCollectionCreator>.Instance, AuthorizedMatterUserAttributes.MatterId);
            m_MatterForms = CreateLazyDependency(Singleton<MatterFormCollectionCreator>.Instance, MatterFormAttributes.MatterId);
            m_FeeImpositions = CreateLazyDependency(Singleton<FeeImpositionCollectionCreator>.Instance, FeeImpositionAttributes.MatterId);
            m_Referencements = CreateLazyDependency(Singleton<ReferencementCollectionCreator>.Instance, ReferencementAttributes.ObjectId);
            m_Fees = CreateLazyDependency(Singleton<FeeCollectionCreator>.Instance, FeeAttributes.ObjectId);
        }

        /// <summary>
        /// The fees (rates) given to it.
        /// </summary>
        public FeeCollection Fees
        {
            get { return m_Fees.Value; }
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAMatter(Context.Storage);
        }

        /// <summary>
        /// The matter lists and reports read the search index (indexed_data.matter): its entry
        /// follows each save and delete, as an activity's does.
        /// </summary>
        public override Status DoSave()
        {
            // Once the save is committed, the hooks of the event run (EventHookSubcriber) and the
            // parties are checked (ConflictIntervenorValidator): OpeningMatter for a new matter,
            // MatterIntervenantChanged for the intervenors added, changed or removed.
            bool opening = IsNew && !IsDeleted;
            IntervenorHookEventParams intervenorChanges = opening ? null : GetIntervenorChanges();
            Status saved = base.DoSave();
            if (saved == Status.Success && !IsDeleted)
            {
                SyncIndex();
                HookEvent hookEvent = null;
                if (opening)
                    hookEvent = new HookEvent(EventNames.OpeningMatter, Context, new HookEventParams { MatterId = Id });
                else if (intervenorChanges != null)
                    hookEvent = new HookEvent(EventNames.MatterIntervenantChanged, Context, intervenorChanges);
                if (hookEvent != null && !Context.IsImportOrMigration())
                    Context.Storage.AddOnCommit(() => Singleton<EventBus>.Instance.Publish(hookEvent));
            }
            return saved;
        }

        /// <summary>
        /// The actors of the intervenors added, changed and removed since the matter was read; null
        /// when none.
        /// </summary>
        private IntervenorHookEventParams GetIntervenorChanges()
        {
            CollectionTracker tracker = m_Intervenors.IsNull() ? null : Intervenors.Tracker.GetCollectionTracker(Intervenors);
            if (tracker == null || !tracker.HasChanged())
                return null;

            List<Intervenor> updated = tracker.UpdatedItems.OfType<Change>().Select(x => x.New).OfType<Intervenor>().ToList();
            int[] added = tracker.AddedItems.OfType<Intervenor>().Where(x => !x.IsDeleted).Select(x => x.ActorId).Distinct().ToArray();
            int[] removed = tracker.DeletedItems.OfType<Intervenor>().Concat(updated.Where(x => x.IsDeleted)).Where(x => !x.IsNew).Select(x => x.ActorId).Distinct().ToArray();
            int[] changed = updated.Where(x => !x.IsDeleted).Select(x => x.ActorId).Distinct().ToArray();
            if (added.Length == 0 && removed.Length == 0 && changed.Length == 0)
                return null;
            return new IntervenorHookEventParams { MatterId = Id, AddedIntervenorActorIds = added, UpdatedIntervenorActorIds = changed, RemovedIntervenorActorIds = removed };
        }

        public override Status DoDelete()
        {
            Status status = base.DoDelete();
            if (status == Status.Success)
                SyncIndex();
            return status;
        }

        internal void SyncIndex()
        {
            IndexedObject<Matter> entry = Singleton<IndexedMatterCreator>.Instance.Create(Id, Context) ?? new IndexedMatter(Context);
            entry.SyncFrom(this);
            // The rows of its intervenors (indexed_data.matter_actor), read by the conflict
            // statuses and the matter filters, as a minute book does.
            IndexedMatterActor.SyncMatter(this, Context);
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Description) ? Number : Number + " - " + Description;
        }

        /// <summary>
        /// Copies the matter's values and, unless excludeMetaDatas, a copy of each of its meta data.
        /// </summary>
        public override void CopyFrom(BusinessObject source, bool excludeMetaDatas = true, params Enum[] pcToNotCopy)
        {
            base.CopyFrom(source, excludeMetaDatas, pcToNotCopy);

            Matter matter = source as Matter;
            if (matter == null || excludeMetaDatas)
                return;

            foreach (MetaData metaData in matter.MetaDataCollection)
            {
                MetaData copy = new MetaData(Context);
                copy.CopyFrom(metaData);
                MetaDataCollection.Add(copy);
            }
        }

        #region Intervenors

        /// <summary>
        /// The intervenors that hold one of the roles (by system id).
        /// </summary>
        public IEnumerable<Intervenor> GetIntervenorFromMatterBySystemId(params int[] roleSystemIds)
        {
            return Intervenors.Where(x => roleSystemIds.Any(x.HasRole));
        }

        public Intervenor GetClient()
        {
            return BTIntervenor.GetClient(this);
        }

        /// <summary>
        /// The client, or for a supplier, employee or form matter the intervenor in that place.
        /// </summary>
        public Intervenor GetClientOrSupplier()
        {
            return BTIntervenor.GetClientOrSupplier(this);
        }

        /// <summary>
        /// The number of the client (or supplier) record of the matter's client.
        /// </summary>
        public string GetClientOrSupplierNumber()
        {
            Intervenor intervenor = GetClientOrSupplier();
            if (intervenor == null || intervenor.Actor == null)
                return string.Empty;

            if (MatterTypeSystemId == MatterTypeSystemIds.Supplier)
                return BTActor.GetSupplierBO(intervenor.Actor, false)?.Number ?? string.Empty;
            return intervenor.Actor.GetClientBO(false)?.Number ?? string.Empty;
        }

        /// <summary>
        /// Gives the matter the next number of the number expression of its class and type (for
        /// the office), taking the client's (or supplier's) number where the expression names
        /// it; the number is left as it is when no expression applies.
        /// </summary>
        public virtual void SetNextNumber()
        {
            ClassificationItem matterType = MatterTypeRef;
            if (matterType == null)
                return;

            NumberExpression expression = BTNumberExpression.GetForMatter(ClassId, matterType, Context);
            if (expression == null)
                return;

            Number = expression.GetNextNumber(GetClientOrSupplierNumber());
        }

        /// <summary>
        /// Gives the matter another type and saves it. Unless its number is kept, the matter takes
        /// the next number of its new type.
        /// </summary>
        public Status ChangeType(ClassificationItem newType, bool keepMatterNumber = false)
        {
            MatterTypeRef = newType;
            if (!keepMatterNumber)
                SetNextNumber();
            return Save();
        }

        /// <summary>
        /// The client record of the matter's client.
        /// </summary>
        public ClientBO GetClientMetaData()
        {
            return GetClient()?.Actor?.GetClientBO(false);
        }

        /// <summary>
        /// The responsible lawyer of the client.
        /// </summary>
        public Intervenor GetERC()
        {
            return BTIntervenor.GetERC(this);
        }

        /// <summary>
        /// The responsible lawyer of the matter.
        /// </summary>
        public Intervenor GetERD()
        {
            return BTIntervenor.GetERD(this);
        }

        public IEnumerable<Intervenor> GetPayers()
        {
            return BTIntervenor.GetPayers(this);
        }

        public Actor GetClientActorRepondant()
        {
            return BTIntervenor.GetClientActorRepondant(this);
        }

        public string GetClientIntervenorReferenceNumber(int clientActorId)
        {
            return BTIntervenor.GetClientIntervenorReferenceNumber(this, clientActorId);
        }

        public string GetMatterDisplayDescription()
        {
            return BTMatter.GetMatterDisplayDescription(this);
        }

        public bool HasReadAccessToMatter()
        {
            return BTMatter.HasReadAccessToMatter(this);
        }

        /// <summary>
        /// The credit limit of the matter's billing parameters.
        /// </summary>
        public CreditLimitInfo GetCreditLimitInfo()
        {
            return (MatterParameterMetaData?.MetaDataObject as MatterParameterBaseMetaData)?.CreditLimitInfo;
        }

        #endregion

        #region Properties

        public string Number
        {
            get { return Attributes[MatterAttributes.Number] as string; }
            set { SetAttribute(MatterAttributes.Number, value); }
        }

        public string Description
        {
            get { return Attributes[MatterAttributes.Description] as string; }
            set
            {
                if (SetAttribute(MatterAttributes.Description, value))
                    NotifyPropertyChanged(nameof(DescriptionSanitized));
            }
        }

        /// <summary>
        /// The description on one line, its line breaks and tabs turned into spaces.
        /// </summary>
        public string DescriptionSanitized
        {
            get
            {
                string description = Description ?? string.Empty;
                return string.Join(" ", description.Split(new[] { '\r', '\n', '\t' }, StringSplitOptions.RemoveEmptyEntries)).Trim();
            }
        }

        public int ClientId
        {
            get { return Convert.ToInt32(Attributes[MatterAttributes.ClientId]); }
            set { SetAttribute(MatterAttributes.ClientId, value); }
        }

        public int ParentId
        {
            get { return Convert.ToInt32(Attributes[MatterAttributes.ParentId]); }
            set
            {
                if (SetAttribute(MatterAttributes.ParentId, value == 0 ? null : (object)value))
                {
                    m_Parent.Reset();
                    NotifyPropertyChanged(nameof(Parent));
                }
            }
        }

        public Matter Parent
        {
            get { return m_Parent.Value; }
            set { SetObjectProperty(nameof(Parent), m_Parent, value); }
        }

        /// <summary>
        /// The matters whose parent this one is.
        /// </summary>
        public MatterCollection Childs
        {
            get { return m_Childs.Value; }
        }

        /// <summary>
        /// The matter this one was converted from.
        /// </summary>
        public int? PreviousInstanceId
        {
            get { return Attributes[MatterAttributes.PreviousInstanceId] as int?; }
            set
            {
                if (SetNullableAttribute(MatterAttributes.PreviousInstanceId, value))
                {
                    m_PreviousInstance.Reset();
                    NotifyPropertyChanged(nameof(PreviousInstance));
                }
            }
        }

        public Matter PreviousInstance
        {
            get { return m_PreviousInstance.Value; }
        }

        public int InfoBureauId
        {
            get { return Convert.ToInt32(Attributes[MatterAttributes.InfoBureauId]); }
            set
            {
                if (SetAttribute(MatterAttributes.InfoBureauId, value))
                {
                    m_InfoBureauRef.Reset();
                    NotifyPropertyChanged(nameof(InfoBureauRef));
                }
            }
        }

        /// <summary>
        /// The office of the firm the matter belongs to.
        /// </summary>
        public InfoBureau InfoBureauRef
        {
            get { return m_InfoBureauRef.Value; }
            set { SetObjectProperty(nameof(InfoBureauRef), m_InfoBureauRef, value); }
        }

        public JCLanguage Language
        {
            get
            {
                object value = Attributes[MatterAttributes.Language];
                if (value is string)
                    return new JCLanguage((string)value);
                return value as JCLanguage;
            }
            set { SetAttribute(MatterAttributes.Language, value); }
        }

        public bool IsRestricted
        {
            get { return Convert.ToBoolean(Attributes[MatterAttributes.IsRestricted]); }
            set { SetAttribute(MatterAttributes.IsRestricted, value); }
        }

        /// <summary>
        /// A matter kept for another firm (an external mandate).
        /// </summary>
        public bool IsExternal
        {
            get { return Convert.ToBoolean(Attributes[MatterAttributes.IsExternal]); }
            set { SetAttribute(MatterAttributes.IsExternal, value); }
        }

        public bool RestrictFeeImposition
        {
            get { return Convert.ToBoolean(Attributes[MatterAttributes.RestrictFeeImposition]); }
            set { SetAttribute(MatterAttributes.RestrictFeeImposition, value); }
        }

        public DateTime? LastAccountStatementNotice
        {
            get { return Attributes[MatterAttributes.LastAccountStatementNotice] as DateTime?; }
            set { SetNullableAttribute(MatterAttributes.LastAccountStatementNotice, value); }
        }

        public string JurisMandatId
        {
            get { return Attributes[MatterAttributes.JurisMandatId] as string; }
            set { SetAttribute(MatterAttributes.JurisMandatId, value); }
        }

        public int PricingModeSystemId
        {
            get { return Convert.ToInt32(Attributes[MatterAttributes.PricingModeSystemId]); }
            set
            {
                if (SetAttribute(MatterAttributes.PricingModeSystemId, value))
                    NotifyPropertyChanged(nameof(PricingModeString));
            }
        }

        /// <summary>
        /// The pricing mode's entry of the pricing mode list.
        /// </summary>
        public LocalizableString PricingModeString
        {
            get { return Singleton<LocalizableStringManager>.Instance.GetLocalizableString(ListTypeNames.MatterPricingMode, PricingModeSystemId, Context, true); }
        }

        public decimal FixedPriceAmount
        {
            get { return Convert.ToDecimal(Attributes[MatterAttributes.FixedPriceAmount]); }
            set { SetAttribute(MatterAttributes.FixedPriceAmount, value); }
        }

        /// <summary>
        /// The form of the matter numbers (its expression), when the matter gives its own: one of its
        /// meta data, saved with it (as the matter schema 1.17 and the matter import keep it).
        /// </summary>
        public MatterNumberExpressionMetaData MatterNumberExpression
        {
            get { return MetaDataCollection.GetData<MatterNumberExpressionMetaData>(); }
            set
            {
                MetaData current = MetaDataCollection.FirstOrDefault(x => x.MetaDataObject is MatterNumberExpressionMetaData);
                if (current != null)
                    current.MetaDataObject = value;
                else if (value != null)
                    MetaDataCollection.Add(new MetaData(Context) { ObjectClassId = ClassId, ObjectId = Id, MetaDataObject = value });
                NotifyPropertyChanged(nameof(MatterNumberExpression));
            }
        }

        #endregion

        #region Type and state

        public int MatterTypeId
        {
            get { return Convert.ToInt32(Attributes[MatterAttributes.MatterTypeClassificationId]); }
            set
            {
                if (SetAttribute(MatterAttributes.MatterTypeClassificationId, value))
                {
                    m_MatterTypeRef.Reset();
                    NotifyPropertyChanged(nameof(MatterTypeRef));
                    NotifyPropertyChanged(nameof(MatterTypeSystemId));
                }
            }
        }

        /// <summary>
        /// The matter type: an item of the matter type classification.
        /// </summary>
        public ClassificationItem MatterTypeRef
        {
            get { return m_MatterTypeRef.Value; }
            set
            {
                if (SetObjectProperty(nameof(MatterTypeRef), m_MatterTypeRef, value))
                    NotifyPropertyChanged(nameof(MatterTypeSystemId));
            }
        }

        public bool MatterTypeIsNull
        {
            get { return MatterTypeRef == null; }
        }

        /// <summary>
        /// The system id of the matter type (MatterTypeSystemIds); a type made by users counts as
        /// the system type it is based on.
        /// </summary>
        public int MatterTypeSystemId
        {
            get
            {
                ClassificationItem type = MatterTypeRef;
                if (type == null)
                    return 0;
                return type.SystemId != 0 ? type.SystemId : type.BasedOnSystemId ?? 0;
            }
        }

        public int? MatterStateClassificationId
        {
            get { return Attributes[MatterAttributes.MatterStateClassificationId] as int?; }
            set
            {
                if (SetNullableAttribute(MatterAttributes.MatterStateClassificationId, value))
                {
                    m_MatterStateClassification.Reset();
                    NotifyPropertyChanged(nameof(MatterStateClassification));
                }
            }
        }

        public ClassificationItem MatterStateClassification
        {
            get { return m_MatterStateClassification.Value; }
            set { SetObjectProperty(nameof(MatterStateClassification), m_MatterStateClassification, value); }
        }

        #endregion

        #region Dependencies

        public IntervenorCollection Intervenors
        {
            get { return m_Intervenors.Value; }
        }

        public ClassificationItemLinkCollection Classifications
        {
            get { return m_Classifications.Value; }
        }

        public NoteCollection Notes
        {
            get { return m_Notes.Value; }
        }

        public MetaDataCollection MetaDataCollection
        {
            get { return m_MetaDataCollection.Value; }
        }

        /// <summary>
        /// The access list of the matter when it is restricted: its reference persons, and the
        /// persons users let in or keep out (AuthorizedMatterActor).
        /// </summary>
        public AuthorizedMatterActorCollection AuthorizedPeople
        {
            get { return m_AuthorizedPeople.Value; }
        }

        /// <summary>
        /// The forms filled for the matter.
        /// </summary>
        public MatterFormCollection MatterForms
        {
            get { return m_MatterForms.Value; }
        }

        /// <summary>
        /// The fees imposed on the matter (by employee).
        /// </summary>
        public FeeImpositionCollection FeeImpositions
        {
            get { return m_FeeImpositions.Value; }
        }

        /// <summary>
        /// The referrals of the matter (copied from its client's by BTReferencement).
        /// </summary>
        public ReferencementCollection Referencements
        {
            get { return m_Referencements.Value; }
        }

        /// <summary>
        /// The court number of the matter, from its type's metadata when that type has one (as
        /// BTMatter.GetMatterCourtName reads it); empty otherwise.
        /// </summary>
        public string GetMatterCourtNumber()
        {
            ICourtNumberMetaData courtData = MatterTypeMetaData?.MetaDataObject as ICourtNumberMetaData;
            return courtData?.CourtNumber ?? string.Empty;
        }

        /// <summary>
        /// The meta data of the matter type's own data.
        /// </summary>
        public MetaData MatterTypeMetaData
        {
            get { return MetaDataCollection.FirstOrDefault(x => x.MetaDataObject is MatterTypeBaseMetaData); }
            set { ReplaceMetaData(MatterTypeMetaData, value, nameof(MatterTypeMetaData)); }
        }

        /// <summary>
        /// The meta data of the billing parameters.
        /// </summary>
        public MetaData MatterParameterMetaData
        {
            get { return MetaDataCollection.FirstOrDefault(x => x.MetaDataObject is MatterParameterBaseMetaData); }
            set { ReplaceMetaData(MatterParameterMetaData, value, nameof(MatterParameterMetaData)); }
        }

        /// <summary>
        /// The custom fields that the matter type defines.
        /// </summary>
        public CustomMatterMetaData CustomMetaData
        {
            get { return MetaDataCollection.GetData<CustomMatterMetaData>(); }
            set
            {
                MetaData current = MetaDataCollection.FirstOrDefault(x => x.MetaDataObject is CustomMatterMetaData);
                if (current != null)
                {
                    current.MetaDataObject = value;
                }
                else if (value != null)
                {
                    MetaDataCollection.Add(new MetaData(Context) { ObjectClassId = ClassId, ObjectId = Id, MetaDataObject = value });
                }
                NotifyPropertyChanged(nameof(CustomMetaData));
            }
        }

        /// <summary>
        /// The last account statement kept with the matter (its report data as JSON), or null.
        /// </summary>
        public LastAccountStatementMetaData LastAccountStatement
        {
            get { return MetaDataCollection.GetData<LastAccountStatementMetaData>(); }
        }

        public bool UseMatterFeeLevel
        {
            get { return (MatterParameterMetaData?.MetaDataObject as MatterParameterBaseMetaData)?.UseMatterFeeLevel ?? false; }
            set { SetParameter(x => x.UseMatterFeeLevel = value, nameof(UseMatterFeeLevel)); }
        }

        public bool RestrictFeeLevel
        {
            get { return (MatterParameterMetaData?.MetaDataObject as MatterParameterBaseMetaData)?.RestrictFeeLevel ?? false; }
            set { SetParameter(x => x.RestrictFeeLevel = value, nameof(RestrictFeeLevel)); }
        }

        public int? MatterFeeLevelId
        {
            get { return (MatterParameterMetaData?.MetaDataObject as MatterParameterBaseMetaData)?.FeeLevelId; }
            set { SetParameter(x => x.FeeLevelId = value, nameof(MatterFeeLevelId)); }
        }

        /// <summary>
        /// Sets a billing parameter, creating the parameters when the matter has none.
        /// </summary>
        private void SetParameter(Action<MatterParameterBaseMetaData> set, string propertyName)
        {
            MatterParameterBaseMetaData parameters = MatterParameterMetaData?.MetaDataObject as MatterParameterBaseMetaData;
            if (parameters == null)
            {
                parameters = new MatterParameterBaseMetaData();
                MatterParameterMetaData = new MetaData(Context) { ObjectClassId = ClassId, ObjectId = Id, MetaDataObject = parameters };
            }
            set(parameters);
            NotifyPropertyChanged(propertyName);
        }

        private void ReplaceMetaData(MetaData current, MetaData value, string propertyName)
        {
            if (ReferenceEquals(current, value))
                return;
            if (current != null)
                MetaDataCollection.Remove(current);
            if (value != null)
                MetaDataCollection.Add(value);
            NotifyPropertyChanged(propertyName);
        }

        #endregion

        /// <summary>
        /// Gives the intervenors read at once for several objects (the collection's bulk load).
        /// </summary>
        internal void SetLoadedFeeImpositions(FeeImpositionCollection collection)
        {
            m_FeeImpositions.Value = collection;
        }

        internal void SetLoadedIntervenors(IntervenorCollection collection)
        {
            m_Intervenors.Value = collection;
        }

        /// <summary>
        /// Gives the classification links read at once for several objects (the collection's bulk load).
        /// </summary>
        internal void SetLoadedClassifications(ClassificationItemLinkCollection collection)
        {
            m_Classifications.Value = collection;
        }

        /// <summary>
        /// Gives the notes read at once for several objects (the collection's bulk load).
        /// </summary>
        internal void SetLoadedNotes(NoteCollection collection)
        {
            m_Notes.Value = collection;
        }

        /// <summary>
        /// Gives the meta data read at once for several objects (the collection's bulk load).
        /// </summary>
        internal void SetLoadedMetaDatas(MetaDataCollection collection)
        {
            m_MetaDataCollection.Value = collection;
        }
    }
}
