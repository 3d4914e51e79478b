/*
 * Wraps a Stenography record for editing. Code reads and writes the record directly, while the
 * French and English definitions are held in fields: each is filled from the record on first read
 * and copied back only when Save passes validation. Setting a definition marks the record's
 * tracker dirty so that the pending edit counts as a change. Load and AttachData clear the cached
 * definitions, and AttachData also clears the cached record and classification model, so later
 * reads come from the newly loaded or attached data.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
namespace OBVATO.Business.Model
{
    /// <summary>
    /// Model for a Stenography Code
    /// </summary>
    public class StenographyModel : BusinessObjectModel
    {
        #region attributes
        /// <summary>
        /// Pending French text. While it is null, the getter falls back to the record's value,
        /// which also happens right after assigning null.
        /// </summary>
        private string m_DefinitionFrench;
        private string m_DefinitionEnglish;
        /// <summary>
        /// Built on the first read of Classifications and dropped in AttachData so it wraps the
        /// current record's collection.
        /// </summary>
        private ClassificationItemLinkCollectionModel m_classifications;
        /// <summary>
        /// Cached cast of Data. It is null when Data is not a Stenography, and any member access
        /// through StenoCode then throws NullReferenceException.
        /// </summary>
        private Stenography m_StenoCode;
        #endregion

        #region constructors

        public StenographyModel(Stenography steno):base(steno)
        {
        }
        #endregion

        #region properties

        /// <summary>
        /// Gets and sets the code of a stenography.
        /// </summary>
        public string Code
        {
            get
            {
                return StenoCode.Code;
            }
            set
            {
                if (StenoCode.Code != value)
                {
                    StenoCode.Code = value;
                    NotifyPropertyChanged("Code");
                }
            }
        }

        /// <summary>
        /// Gets and sets the definition french of a stenography.
        /// </summary>
        public string DefinitionFrench
        {
            get
            {
                if (m_DefinitionFrench == null) m_DefinitionFrench = StenoCode.DefinitionFrench;
                return m_DefinitionFrench;
            }
            set
            {
                if (m_DefinitionFrench!=value)
                {
                    m_DefinitionFrench = value;
                    // The record itself stays unchanged until Save, so the tracker is flagged here
                    // to report the pending edit.
                    this.Data.Tracker.IsDirty = true;
                    NotifyPropertyChanged("IsDirty");
                    NotifyPropertyChanged("DefinitionFrench");
                }
            }
        }

        /// <summary>
        /// Gets and sets the definition english of a stenography.
        /// </summary>
        public string DefinitionEnglish
        {
            get
            {
                if (m_DefinitionEnglish == null) m_DefinitionEnglish = StenoCode.DefinitionEnglish;
                return m_DefinitionEnglish;
            }
            set
            {
                if (m_DefinitionEnglish != value)
                {
                    m_DefinitionEnglish = value;
                    this.Data.Tracker.IsDirty = true;
                    NotifyPropertyChanged("IsDirty");
                    NotifyPropertyChanged("DefinitionEnglish");
                }
            }
        }

        /// <summary>
        /// Gets and sets the classifications of the stenography.
        /// </summary>
        public ClassificationItemLinkCollectionModel Classifications
        {
            get
            {
                if (m_classifications == null)
                {
                    m_classifications = new ClassificationItemLinkCollectionModel(StenoCode.Classifications);
                }
                return m_classifications;
            }
        }

        /// <summary>
        /// Exposes the same collection that the Classifications model is built from.
        /// </summary>
        public ClassificationItemLinkCollection BOClassifications
        {
            get
            {
                return StenoCode.Classifications;
            }
        }
        #endregion

        #region methods

        private Stenography StenoCode
        {
            get
            {
                if (m_StenoCode == null)
                {
                    m_StenoCode = Data as Stenography;
                }
                return m_StenoCode;
            }
        }

        public override OBVATO.Core.DataObjects.Status Load()
        {
            // Cleared first so the next read of each definition comes from the reloaded record
            // rather than an earlier edit.
            m_DefinitionFrench = null;
            m_DefinitionEnglish = null;
            return base.Load();
        }

        public override OBVATO.Core.DataObjects.Status Save()
        {
            // A model with no attached Data returns NullReferenceError before validation runs.
            if (Data != null)
            {
                // An invalid model returns Error without copying the definitions, so pending edits
                // remain only in the fields.
                if (IsValid())
                {
                    // Any definition that was never read or set is read from the record first
                    // through its getter.
                    StenoCode.DefinitionFrench = DefinitionFrench;
                    StenoCode.DefinitionEnglish = DefinitionEnglish;
                    // The result is the status returned by the record's own save.
                    return Data.Save();
                }
                else
                    return OBVATO.Core.DataObjects.Status.Error;
            }
            else
                return OBVATO.Core.DataObjects.Status.NullReferenceError;
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            // The validator reads StenoCode on each run, so it follows newly attached data.
            ValidationManager.Register("Code", result => StenoCode.ValidateCode(result));
        }

        protected override void AttachData()
        {
            // Cleared before base.AttachData so that the next read of StenoCode or Classifications
            // uses the newly attached Data.
            m_StenoCode = null;
            m_classifications = null;
            base.AttachData();
            // Any unsaved definition edit made on the previous record is discarded here, and the
            // getters reread from the new record.
            m_DefinitionFrench = null;
            m_DefinitionEnglish = null;
            NotifyPropertyChanged("Code");
            NotifyPropertyChanged("DefinitionFrench");
            NotifyPropertyChanged("DefinitionEnglish");
            NotifyPropertyChanged("DefinitionValue");
        }

        protected override void DetachData()
        {
            base.DetachData();
        }
        #endregion
    }
}
