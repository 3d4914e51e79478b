using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A legal system under which corporations are incorporated or governed (a string of the
    /// corpo_legal_system list), for a legal form; its meta data give the country and division
    /// codes and the registers (report system ids) that it asks for.
    /// </summary>
    public class CorpoLegalSystem : BusinessObject
    {
        private LazyBusinessObject<LegalForm> m_LegalFormRef;
        private LocalizableString m_Name;
        private LegalSystemMetadata m_Metadata;

        public CorpoLegalSystem(Context context = null) : base(context)
        {
        }

        public CorpoLegalSystem(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public CorpoLegalSystem(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_LegalFormRef = new LazyBusinessObject<LegalForm>(Singleton<LegalFormCreator>.Instance, this, CorpoLegalSystemAttributes.LegalFormId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DACorpoLegalSystem(Context.Storage);
        }

        public override string ToString()
        {
            return Name?.ToString() ?? string.Empty;
        }

        public override Status DoSave()
        {
            Status status = m_Name.SaveIfEdited(Context, CorpoListTypes.LegalSystem);
            return status == Status.Success ? base.DoSave() : status;
        }

        public LocalizableString Name
        {
            get
            {
                if (m_Name == null && Attributes[CorpoLegalSystemAttributes.NameId] != null)
                    m_Name = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(CorpoListTypes.LegalSystem, Convert.ToInt32(Attributes[CorpoLegalSystemAttributes.NameId]), Context);
                return m_Name;
            }
            set { SetAttribute(CorpoLegalSystemAttributes.NameId, value, ref m_Name); }
        }

        /// <summary>
        /// The prefix of the corporation registers of the system (e.g. "QC-").
        /// </summary>
        public string ReportPrefix
        {
            get { return Attributes[CorpoLegalSystemAttributes.ReportPrefix] as string; }
            set { SetAttribute(CorpoLegalSystemAttributes.ReportPrefix, value); }
        }

        /// <summary>
        /// True when a corporation can be governed by the system now (not only incorporated under
        /// it).
        /// </summary>
        public bool IsCurrent
        {
            get { return Convert.ToBoolean(Attributes[CorpoLegalSystemAttributes.IsCurrent]); }
            set { SetAttribute(CorpoLegalSystemAttributes.IsCurrent, value); }
        }

        public int LegalFormId
        {
            get { return Convert.ToInt32(Attributes[CorpoLegalSystemAttributes.LegalFormId]); }
            set
            {
                if (SetAttribute(CorpoLegalSystemAttributes.LegalFormId, value))
                {
                    m_LegalFormRef.Reset();
                    NotifyPropertyChanged(nameof(LegalFormRef));
                }
            }
        }

        public LegalForm LegalFormRef
        {
            get { return m_LegalFormRef.Value; }
            set { SetObjectProperty(nameof(LegalFormRef), m_LegalFormRef, value); }
        }

        /// <summary>
        /// Held as the object in its attribute: the data access writes it as JSON and reads it back.
        /// </summary>
        public LegalSystemMetadata Metadata
        {
            get { return GetJsonAttribute(CorpoLegalSystemAttributes.Metadata, ref m_Metadata); }
            set { m_Metadata = value; SetAttribute(CorpoLegalSystemAttributes.Metadata, value); }
        }
    }
}
