/*
 * Exposes the found, fixed and verified version fields of a development matter's metadata as
 * change-notifying properties over MatterModel. They go through DevMatterMetaData, a cached cast
 * of MetaData that is cleared on detach. Without that metadata type, getters return empty strings
 * and setters ignore their input. The Number field's validation, registered by the base, is
 * removed for this kind of matter.
 */
using OBVATO.Core.MetaData;

namespace OBVATO.Business.Model
{
    public class DevMatterModel : MatterModel
    {
        private DevMatterBaseMetaData m_DevMatterMetaData;

        public DevMatterModel(OBVATO.Core.DataObjects.DevMatter matter) : base(matter)
        {
        }

        #region Metadata
        /// <summary>
        /// Named FoundVersion on the model but backed by the metadata's FindedVersion; the
        /// notification uses the model-side name.
        /// </summary>
        public string FoundVersion
        {
            get
            {
                if (DevMatterMetaData != null)
                {
                    return DevMatterMetaData.FindedVersion;
                }
                return string.Empty;
            }
            set
            {
                // Writes and notifies only when development metadata is present and the value
                // actually differs.
                if (DevMatterMetaData != null && DevMatterMetaData.FindedVersion != value)
                {
                    DevMatterMetaData.FindedVersion = value;
                    NotifyPropertyChanged("FoundVersion");
                }
            }
        }
        public string FixedVersion
        {
            get
            {
                if (DevMatterMetaData != null)
                {
                    return DevMatterMetaData.FixedVersion;
                }
                return string.Empty;
            }
            set
            {
                if (DevMatterMetaData != null && DevMatterMetaData.FixedVersion != value)
                {
                    DevMatterMetaData.FixedVersion = value;
                    NotifyPropertyChanged("FixedVersion");
                }
            }
        }
        public string VerifiedVersion
        {
            get
            {
                if (DevMatterMetaData != null)
                {
                    return DevMatterMetaData.VerifiedVersion;
                }
                return string.Empty;
            }
            set
            {
                if (DevMatterMetaData != null && DevMatterMetaData.VerifiedVersion != value)
                {
                    DevMatterMetaData.VerifiedVersion = value;
                    NotifyPropertyChanged("VerifiedVersion");
                }
            }
        }

        /// <summary>
        /// A failed cast stays null and is retried on the next access; the result is cached once
        /// the cast succeeds.
        /// </summary>
        protected DevMatterBaseMetaData DevMatterMetaData
        {
            get
            {
                if (m_DevMatterMetaData == null)
                {
                    m_DevMatterMetaData = MetaData as DevMatterBaseMetaData;
                }
                return m_DevMatterMetaData;
            }
        }
        #endregion

        #region Override Method

        protected override void AttachData()
        {
            base.AttachData();

            NotifyPropertyChanged("FoundVersion");
            NotifyPropertyChanged("FixedVersion");
            NotifyPropertyChanged("VerifiedVersion");
        }

        protected override void DetachData()
        {
            base.DetachData();

            // Clearing the cache forces a fresh cast against the metadata of the next attached
            // matter.
            m_DevMatterMetaData = null;
        }
        
        protected override void InitializeValidationManager()
        {
            // The base setup runs before the UnRegister call below, so the removal acts on what
            // the base registered.
            base.InitializeValidationManager();

            // remove validator from Number field.  Dev Matters don't 
            // require Number field to be filled.
            ValidationManager.UnRegister("Number");
        }

        #endregion Override Method
    }
}
