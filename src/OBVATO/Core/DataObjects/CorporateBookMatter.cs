/*
 * Represents a company's minute book as a matter linked to a MoralActor, which points back to the
 * book through its MinuteBookId. The book's own data (linked actor id, published file definition,
 * individual register data, checked register ids) lives in a metadata object on
 * MatterTypeMetaData, created on demand. DoSave makes sure the company has a corporation record,
 * then saves the matter, and only after that success moves the MinuteBookId link from any previous
 * company to the current one and resyncs indexed and authorized actors. Validation, skipped in
 * migration mode, requires a linked company and, for a new book, a company without a minute book.
 */
using Gollos;
using OBVATO.Core.MetaData;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Corporate.DataObjects;

namespace OBVATO.Core.DataObjects
{
    public class CorporateBookMatter : Matter
    {

        #region Constantes
        public const int c_IndividualRegisterBUKey = 1;
        public const int c_IndividualRegisterPACIKey = 2;
        #endregion

        #region Attributs
        /// <summary>
        /// Cache for ForActor; the ForActorId setter clears it so the next read loads the actor for
        /// the new id.
        /// </summary>
        private MoralActor m_ForActor = null;
        #endregion

        #region Constructors
        public CorporateBookMatter(Context context = null)
            : base(context)
        {            
        }

        public CorporateBookMatter(int internalId, Context context = null)
            : base(internalId, context)
        {
        }

        public CorporateBookMatter(JCAttributeCollection attributes, Context context = null)
            : base(attributes, context)
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// The corporate record of the book's company (the first one when several exist).
        /// </summary>
        public CorporationInfo GetCorporationInfo()
        {
            return BTMatter.GetCorporationInfo(this);
        }

        public override Status DoSave()
        {
            MoralActor i_OldMoralActor = null;
            // The block runs only when the link is being created or moved: a new book, or a
            // company whose MinuteBookId is not yet this book.
            if ((ForActor != null) && (IsNew || ForActor.MinuteBookId != this.Id))
            {
                var i_CorporationInfo = new CorporationInfo(ForActor, Context);
                // A corporation record is created only when none exists for the actor; an existing
                // record is left unchanged.
                if(i_CorporationInfo.Load(new Criterion(CorporateEntities.CorporationInfo, CorporationInfoAttributes.ActorId, ForActor.Id, OBVATO.Core.Filter.Criterion.Operators.Equal))==Status.NotFound)
                {
                    // LegalFormId and CurrentLegalSystemId of 0 mean nothing chosen, so the
                    // matching localized field stays unset.
                    if (LegalFormId != 0)
                    {
                        i_CorporationInfo.LegalForm = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("corpo_legal_form", LegalFormId, Context);
                    }
                    if (CurrentLegalSystemId != 0)
                    {
                        i_CorporationInfo.CurrentLegalSystem = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("corpo_legal_system", CurrentLegalSystemId, Context);
                    }
                    i_CorporationInfo.Save();
                }
                
                // An existing matter whose company changed must release the company it was linked
                // to before. That company is reached through a separate instance created from
                // this.Id, and its MinuteBookId is reset to 0 once base.DoSave succeeds.
                if (!IsNew)
                {
                    // Need to unset the Minute book id for the current ForActor
                    CorporateBookMatter i_OldMinuteBookMatter = Singleton<MatterCreator>.Instance.Create(this.Id, Context) as CorporateBookMatter;
                    i_OldMoralActor = i_OldMinuteBookMatter.ForActor;
                }
            }

            // The matter is saved before any actor is touched, so on failure neither the old nor
            // the new company is changed, and this.Id is read only after the save.
            var i_Status = base.DoSave();
            if (i_Status != Status.Success)
            {
                return i_Status;
            }

            if (i_OldMoralActor != null)
            {
                i_OldMoralActor.MinuteBookId = 0;
                i_OldMoralActor.Save();
            }
            
            // This is checked again after the save: if the company already points at this book,
            // nothing is written and no sync runs.
            if ((ForActor != null) && ForActor.MinuteBookId != this.Id)
            {
                ForActor.MinuteBookId = this.Id;
                ForActor.Save();

                IndexedMatterActor.SyncMatter(this, Context);
                BTAuthorizedMatterActor.SyncIntervenors(this);
            }

            return i_Status;
        }
        #endregion

        #region Properties
        public int ForActorId
        {
            get
            {
                // Returns 0 when there is no matter type metadata.
                return (CorporateBookMetaData != null) ? CorporateBookMetaData.ForActorId : 0;
            }
            set
            {
                if (CorporateBookMetaData.ForActorId != value)
                {
                    // ForActor is derived from this id, so the cache is dropped and both property
                    // names are notified.
                    m_ForActor = null;
                    CorporateBookMetaData.ForActorId = value;
                    NotifyPropertyChanged("ForActorId");
                    NotifyPropertyChanged("ForActor");
                }
            }
        }

        public MoralActor ForActor
        {
            get
            {
                if (m_ForActor == null)
                {
                    // Loaded on first read and kept until ForActorId changes; the `as` cast gives
                    // null when the created actor is not a MoralActor.
                    m_ForActor = Singleton<ActorCreator>.Instance.Create(ForActorId, Context) as MoralActor;
                }
                return m_ForActor;
            }
        }

        public int?  PublishedFileDefinitionId
        {
            get
            {
                return CorporateBookMetaData.PublishedFileDefinitionId;
            }
            set
            {
                if (CorporateBookMetaData.PublishedFileDefinitionId != value)
                {
                    CorporateBookMetaData.PublishedFileDefinitionId = value;
                    NotifyPropertyChanged("PublishedFileDefinitionId");
                }
            }
        }
        public ObservableItemCollection<IndividualsRegisterData> IndividualsRegisterDatas
        {
            get
            {
                return CorporateBookMetaData.IndividualsRegisterDatas;
            }
            set
            {
                // The collection is compared by reference, so assigning a different collection
                // with the same items still stores it and notifies.
                if (CorporateBookMetaData.IndividualsRegisterDatas != value)
                {
                    CorporateBookMetaData.IndividualsRegisterDatas = value;
                    NotifyPropertyChanged("IndividualsRegisterDatas");
                }
            }
        }

        public int[] CheckedRegisterIds
        {
            get
            {
                return CorporateBookMetaData.CheckedRegisterIds;
            }
            set
            {
                // Arrays are compared by reference: assigning new int[] {1, 2} over an existing
                // {1, 2} still counts as a change.
                if (CorporateBookMetaData.CheckedRegisterIds != value)
                {
                    CorporateBookMetaData.CheckedRegisterIds = value;
                    NotifyPropertyChanged("CheckedRegisterIds");
                }
            }
        }

        /// <summary>
        /// Unlike the properties above, these two are not kept in the metadata; DoSave reads them
        /// only when it creates a new corporation record.
        /// </summary>
        public int LegalFormId { get; set; }
        public int CurrentLegalSystemId { get; set; }

        /// <summary>
        /// Returns null only when MatterTypeMetaData is null; otherwise any metadata object of
        /// another type is replaced with a new, empty CorporateBookMatterBaseMetaData on first
        /// read.
        /// </summary>
        private CorporateBookMatterBaseMetaData CorporateBookMetaData
        {
            get
            {
                if (MatterTypeMetaData == null) return null;

                if ((MatterTypeMetaData.MetaDataObject as CorporateBookMatterBaseMetaData) == null)
                {
                    MatterTypeMetaData.MetaDataObject = new CorporateBookMatterBaseMetaData();
                }
                return MatterTypeMetaData.MetaDataObject as CorporateBookMatterBaseMetaData;
            }
        }

        #endregion

        #region Validation
        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();

            // In migration mode the method returns before registering, so ValidateForActor never
            // runs.
            if (Context.Mode == ContextMode.Migration) return;

            ValidationManager.Register("MatterTypeMetaData", this.ValidateForActor);
        }

        public virtual void ValidateForActor(ValidationResult result)
        {
            // The type is tested with `as` rather than through CorporateBookMetaData, so
            // validating does not create or replace the metadata object.
            if ((MatterTypeMetaData != null) && (MatterTypeMetaData.MetaDataObject as CorporateBookMatterBaseMetaData)!=null)
            {
                if (ForActorId == 0)
                {
                    result.ErrorMessage = CoreStrings.ErrorToActorCorporateBook;
                }
                else
                {
                    // Only new books are checked; for a saved book the company's MinuteBook may be
                    // this same book.
                    if (IsNew && ForActor.MinuteBook!=null)
                    {
                        result.ErrorMessage = string.Format(CoreStrings.ErrorActorAlreadyHaveMinuteBook, ForActor.DisplayName);
                    }
                }
            }
        }

        #endregion
    }

}
