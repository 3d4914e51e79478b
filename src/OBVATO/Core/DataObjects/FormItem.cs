using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A question of the forms: its label (list "form_item"), the kind of answer it takes, its
    /// code(s) (the merge fields of the documents read its answer under them), the service that
    /// fills it, its settings (FormItemMetaData, kept as JSON) and the conditions under which
    /// it is asked.
    /// </summary>
    public class FormItem : BusinessObject, IGuidesObject
    {
        private static readonly char[] s_CodeSeparators = { ';', ',' };

        private LocalizableString m_Label;
        private FormItemMetaData m_MetaData;
        private LazyBusinessObjectCollection<FormItemConditionCollection> m_Conditions;
        private LazyBusinessObjectCollection<GuideCollection> m_Guides;
        private LazyBusinessObjectCollection<RoleObjectLinkCollection> m_RoleObjectLinks;

        public FormItem(Context context = null) : base(context)
        {
        }

        public FormItem(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public FormItem(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Conditions = CreateLazyDependency(Singleton<FormItemConditionCollectionCreator>.Instance, FormItemConditionAttributes.FormItemId);
            m_Guides = CreateLazyDependency(Singleton<GuideCollectionCreator>.Instance, GuideAttributes.ObjectId);
            m_RoleObjectLinks = CreateLazyDependency(Singleton<RoleObjectLinkCollectionCreator>.Instance, RoleObjectLinkAttributes.ObjectId);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAFormItem(Context.Storage);
        }

        /// <summary>
        /// Texts edited through the object are written to their string list before it is saved.
        /// </summary>
        public override Status DoSave()
        {
            Status status = m_Label.SaveIfEdited(Context, "form_item");
            return status == Status.Success ? base.DoSave() : status;
        }

        public override string ToString()
        {
            return Label?.ToString() ?? Name ?? string.Empty;
        }

        #region Properties

        public LocalizableString Label
        {
            get
            {
                if (m_Label == null && Attributes[FormItemAttributes.Label] != null)
                    m_Label = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("form_item", Convert.ToInt32(Attributes[FormItemAttributes.Label]), Context);
                return m_Label;
            }
            set { SetAttribute(FormItemAttributes.Label, value, ref m_Label); }
        }

        public string Name
        {
            get { return Attributes[FormItemAttributes.Name] as string; }
            set { SetAttribute(FormItemAttributes.Name, value); }
        }

        public FormItemTypes ItemType
        {
            get { return Attributes[FormItemAttributes.ItemType].CastTo<FormItemTypes>(); }
            set { SetAttribute(FormItemAttributes.ItemType, value); }
        }

        /// <summary>
        /// The class of the service that fills the answer.
        /// </summary>
        public string ServiceClassName
        {
            get { return Attributes[FormItemAttributes.ServiceClassName] as string; }
            set { SetAttribute(FormItemAttributes.ServiceClassName, value); }
        }

        /// <summary>
        /// The code(s) of the item, separated by ';' or ','.
        /// </summary>
        public string Code
        {
            get { return Attributes[FormItemAttributes.Code] as string; }
            set { SetAttribute(FormItemAttributes.Code, value); }
        }

        /// <summary>
        /// Each code of Code, trimmed (none when Code is empty).
        /// </summary>
        public List<string> Codes
        {
            get
            {
                return string.IsNullOrWhiteSpace(Code)
                    ? new List<string>()
                    : Code.Split(s_CodeSeparators, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).Where(x => x.Length > 0).ToList();
            }
        }

        /// <summary>
        /// The settings of the item (the column holds them as JSON).
        /// </summary>
        public FormItemMetaData MetaData
        {
            get
            {
                string json = Attributes[FormItemAttributes.MetaData] as string;
                if (m_MetaData == null && !string.IsNullOrWhiteSpace(json))
                    m_MetaData = JsonConvert.DeserializeObject<FormItemMetaData>(json);
                return m_MetaData;
            }
            set
            {
                m_MetaData = value;
                SetAttribute(FormItemAttributes.MetaData, value != null ? JsonConvert.SerializeObject(value) : null);
            }
        }

        /// <summary>
        /// The answers of other items under which this item is asked.
        /// </summary>
        public FormItemConditionCollection Conditions
        {
            get { return m_Conditions.Value; }
        }

        /// <summary>
        /// The profiles that may use it (none: every profile).
        /// </summary>
        public RoleObjectLinkCollection RoleObjectLinks
        {
            get { return m_RoleObjectLinks.Value; }
        }

        /// <summary>
        /// The guides of the question.
        /// </summary>
        public GuideCollection Guides
        {
            get { return m_Guides.Value; }
        }

        #endregion
    }
}
