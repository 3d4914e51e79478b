using System;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A group of forms: its name (list "form_group_name"), whether it is public, the address
    /// told when a form of the group cannot be attributed, and the matter type structure its
    /// forms create (MatterTypeForm, kept in its meta data).
    /// </summary>
    public class FormGroup : BusinessObject
    {
        private LocalizableString m_Name;
        private LazyBusinessObjectCollection<MetaDataCollection> m_MetaData;
        private LazyBusinessObjectCollection<FormCollection> m_Forms;
        private LazyBusinessObjectCollection<RoleObjectLinkCollection> m_RoleObjectLinks;

        public FormGroup(Context context = null) : base(context)
        {
        }

        public FormGroup(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public FormGroup(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_MetaData = CreateLazyDependency(Singleton<MetaDataCollectionCreator>.Instance, MetaDataAttributes.ObjectId);
            m_Forms = CreateLazyDependency(Singleton<FormCollectionCreator>.Instance, FormAttributes.FormGroupId);
            m_RoleObjectLinks = CreateLazyDependency(Singleton<RoleObjectLinkCollectionCreator>.Instance, RoleObjectLinkAttributes.ObjectId);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAFormGroup(Context.Storage);
        }

        /// <summary>
        /// Texts edited through the object are written to their string list before it is saved.
        /// </summary>
        public override Status DoSave()
        {
            Status status = m_Name.SaveIfEdited(Context, "form_group_name");
            return status == Status.Success ? base.DoSave() : status;
        }

        public override string ToString()
        {
            return Name?.ToString() ?? string.Empty;
        }

        #region Properties

        public LocalizableString Name
        {
            get
            {
                if (m_Name == null && Attributes[FormGroupAttributes.Name] != null)
                    m_Name = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("form_group_name", Convert.ToInt32(Attributes[FormGroupAttributes.Name]), Context);
                return m_Name;
            }
            set { SetAttribute(FormGroupAttributes.Name, value, ref m_Name); }
        }

        public bool IsPublic
        {
            get { return Attributes[FormGroupAttributes.IsPublic].CastTo<bool>(); }
            set { SetAttribute(FormGroupAttributes.IsPublic, value); }
        }

        /// <summary>
        /// The address told when a form of the group cannot be attributed.
        /// </summary>
        public string AttributionFailedEmail
        {
            get { return Attributes[FormGroupAttributes.AttributionFailedEmail] as string; }
            set { SetAttribute(FormGroupAttributes.AttributionFailedEmail, value); }
        }

        public MetaDataCollection MetaDataCollection
        {
            get { return m_MetaData.Value; }
        }

        /// <summary>
        /// The profiles that may use it (none: every profile).
        /// </summary>
        public RoleObjectLinkCollection RoleObjectLinks
        {
            get { return m_RoleObjectLinks.Value; }
        }

        /// <summary>
        /// The forms of the group.
        /// </summary>
        public FormCollection Forms
        {
            get { return m_Forms.Value; }
        }

        /// <summary>
        /// The matter type structure of the group (its meta data); set, it replaces the one kept.
        /// </summary>
        public MatterTypeForm MatterTypeForm
        {
            get { return MetaDataCollection.GetData<MatterTypeForm>(); }
            set
            {
                MetaData current = MetaDataCollection.FirstOrDefault(x => x.MetaDataObject is MatterTypeForm);
                if (current != null)
                {
                    current.MetaDataObject = value;
                }
                else if (value != null)
                {
                    MetaData metaData = new MetaData(Context) { ObjectClassId = ClassId, ObjectId = Id, MetaDataObject = value };
                    MetaDataCollection.Add(metaData);
                }
                NotifyPropertyChanged(nameof(MatterTypeForm));
            }
        }

        #endregion
    }
}
