using System;
using Newtonsoft.Json;
using OBVATO.Core.DataAccess;
using OBVATO.Core.MetaData.Matter;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A form that creates a matter when it is filled: its name (list "form_name"), its group,
    /// the matter type and descriptions of the matter it creates, the intervenor roles it asks
    /// for (kept as JSON), whether an approval is required and by whom, and its items (the tree of
    /// FormItemLink, read at once). Its lifetime tells when it can be filled.
    /// </summary>
    public class Form : LifetimeBusinessObject
    {
        private LocalizableString m_Name;
        private FormIntervenorRoles m_IntervenorRoles;
        private LazyBusinessObject<FormGroup> m_FormGroup;
        private LazyBusinessObject<Actor> m_ApproverRef;
        private LazyBusinessObjectCollection<FormItemLinkCollection> m_Items;
        private LazyBusinessObjectCollection<ClassificationItemLinkCollection> m_Classifications;
        private LazyBusinessObjectCollection<FormDependencyCollection> m_FormDependencies;

        public Form(Context context = null) : base(context)
        {
        }

        public Form(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public Form(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_FormGroup = new LazyBusinessObject<FormGroup>(Singleton<FormGroupCreator>.Instance, this, FormAttributes.FormGroupId, false, Context);
            m_ApproverRef = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, FormAttributes.ApproverId, false, Context);
            m_Items = CreateLazyDependency(Singleton<FormItemLinkCollectionCreator>.Instance, FormItemLinkAttributes.FormId);
            m_Classifications = CreateLazyDependency(Singleton<ClassificationItemLinkCollectionCreator>.Instance, ClassificationItemLinkAttributes.ObjectId);
            m_FormDependencies = CreateLazyDependency(Singleton<FormDependencyCollectionCreator>.Instance, FormDependencyAttributes.ObjectId);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAForm(Context.Storage);
        }

        /// <summary>
        /// Texts edited through the object are written to their string list before it is saved.
        /// </summary>
        public override Status DoSave()
        {
            Status status = m_Name.SaveIfEdited(Context, "form_name");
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
                if (m_Name == null && Attributes[FormAttributes.Name] != null)
                    m_Name = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("form_name", Convert.ToInt32(Attributes[FormAttributes.Name]), Context);
                return m_Name;
            }
            set { SetAttribute(FormAttributes.Name, value, ref m_Name); }
        }

        public bool ApprovalRequired
        {
            get { return Attributes[FormAttributes.ApprovalRequired].CastTo<bool>(); }
            set { SetAttribute(FormAttributes.ApprovalRequired, value); }
        }

        /// <summary>
        /// The form is a guide (it leads through steps and creates no matter of its own).
        /// </summary>
        public bool IsGuide
        {
            get { return Attributes[FormAttributes.IsGuide].CastTo<bool>(); }
            set { SetAttribute(FormAttributes.IsGuide, value); }
        }

        /// <summary>
        /// The type (classification item id) of the matter the form creates.
        /// </summary>
        public int? MatterTypeId
        {
            get { return Attributes[FormAttributes.MatterTypeId].CastTo<int?>(); }
            set { SetNullableAttribute(FormAttributes.MatterTypeId, value); }
        }

        public string MatterDescription
        {
            get { return Attributes[FormAttributes.MatterDescription] as string; }
            set { SetAttribute(FormAttributes.MatterDescription, value); }
        }

        public string MainMatterDescription
        {
            get { return Attributes[FormAttributes.MainMatterDescription] as string; }
            set { SetAttribute(FormAttributes.MainMatterDescription, value); }
        }

        /// <summary>
        /// The intervenor roles the form asks for (the column holds them as JSON).
        /// </summary>
        public FormIntervenorRoles IntervenorRoles
        {
            get
            {
                string json = Attributes[FormAttributes.IntervenorRoles] as string;
                if (m_IntervenorRoles == null && !string.IsNullOrWhiteSpace(json))
                    m_IntervenorRoles = JsonConvert.DeserializeObject<FormIntervenorRoles>(json);
                return m_IntervenorRoles;
            }
            set
            {
                m_IntervenorRoles = value;
                SetAttribute(FormAttributes.IntervenorRoles, value != null ? JsonConvert.SerializeObject(value) : null);
            }
        }

        /// <summary>
        /// The form can be filled more than once for the same matter.
        /// </summary>
        public bool Repititive
        {
            get { return Attributes[FormAttributes.Repititive].CastTo<bool>(); }
            set { SetAttribute(FormAttributes.Repititive, value); }
        }

        public bool NoApproverSelection
        {
            get { return Attributes[FormAttributes.NoApproverSelection].CastTo<bool>(); }
            set { SetAttribute(FormAttributes.NoApproverSelection, value); }
        }

        public bool HideDescription
        {
            get { return Attributes[FormAttributes.HideDescription].CastTo<bool>(); }
            set { SetAttribute(FormAttributes.HideDescription, value); }
        }

        public bool DisplayMatterNumber
        {
            get { return Attributes[FormAttributes.DisplayMatterNumber].CastTo<bool>(); }
            set { SetAttribute(FormAttributes.DisplayMatterNumber, value); }
        }

        /// <summary>
        /// The group of the form; 0 (stored as no value) when it has none.
        /// </summary>
        public int FormGroupId
        {
            get { return Attributes[FormAttributes.FormGroupId].CastTo<int?>() ?? 0; }
            set { SetNullableAttribute(FormAttributes.FormGroupId, value == 0 ? (int?)null : value); }
        }

        public FormGroup FormGroup
        {
            get { return m_FormGroup.Value; }
            set { SetObjectProperty(nameof(FormGroup), m_FormGroup, value); }
        }

        /// <summary>
        /// The actor who approves the filled forms.
        /// </summary>
        public int? ApproverId
        {
            get { return Attributes[FormAttributes.ApproverId].CastTo<int?>(); }
            set { SetNullableAttribute(FormAttributes.ApproverId, value); }
        }

        public Actor ApproverRef
        {
            get { return m_ApproverRef.Value; }
            set { SetObjectProperty(nameof(ApproverRef), m_ApproverRef, value); }
        }

        /// <summary>
        /// The items of the form: the top links, each with its children.
        /// </summary>
        public FormItemLinkCollection Items
        {
            get { return m_Items.Value; }
        }

        public ClassificationItemLinkCollection Classifications
        {
            get { return m_Classifications.Value; }
        }

        /// <summary>
        /// The classification items a matter must hold for the form.
        /// </summary>
        public FormDependencyCollection FormDependencies
        {
            get { return m_FormDependencies.Value; }
        }

        #endregion
    }
}
