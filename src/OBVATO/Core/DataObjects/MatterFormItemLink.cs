/*
 * Holds one answer in a filled form as a node of a tree. MatterFormId names the form,
 * FormItemLinkId the question and ParentId the answer it sits under, while Answer is the value,
 * kept as JSON in one attribute and cached once deserialized. Lazy references reach the form, the
 * question, the parent and the children, each keyed on one of those id attributes. DoSave fills in
 * a missing form id from the parent before storing, and IsVisible works out from the question's
 * conditions and the form's other answers whether this answer's question is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using OBVATO.Core.DataAccess;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The answer of a filled form (MatterForm) to one of its questions (FormItemLink): the answer
    /// itself (kept as JSON) and the answers under it (a repeated group's answers are its
    /// children).
    /// </summary>
    public class MatterFormItemLink : HierarchicalBusinessObject<MatterFormItemLink, MatterFormItemLinkCollection>
    {
        private LazyBusinessObject<FormItemLink> m_FormItemLink;
        private LazyBusinessObject<MatterForm> m_MatterForm;
        /// <summary>
        /// Deserialized answer; null until Answer is first read with JSON present, or until it is
        /// set.
        /// </summary>
        private MatterFormBaseMetaData.MatterFormAnswer m_Answer;

        public MatterFormItemLink(Context context = null) : base(context)
        {
        }

        public MatterFormItemLink(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public MatterFormItemLink(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Each reference is bound to the attribute that holds its target id, FormItemLinkId
            // and MatterFormId.
            m_FormItemLink = new LazyBusinessObject<FormItemLink>(Singleton<FormItemLinkCreator>.Instance, this, MatterFormItemLinkAttributes.FormItemLinkId, false, Context);
            m_MatterForm = new LazyBusinessObject<MatterForm>(Singleton<MatterFormCreator>.Instance, this, MatterFormItemLinkAttributes.MatterFormId, false, Context);
        }

        protected override LazyBusinessObject<MatterFormItemLink> CreateLazyParent()
        {
            return new LazyBusinessObject<MatterFormItemLink>(Singleton<MatterFormItemLinkCreator>.Instance, this, HierarchicalAttributes.ParentId, false, Context);
        }

        protected override LazyBusinessObjectCollection<MatterFormItemLinkCollection> CreateLazyChildrenCollection()
        {
            // Children are the rows whose ParentId holds this row's id.
            return CreateLazyDependency(Singleton<MatterFormItemLinkCollectionCreator>.Instance, HierarchicalAttributes.ParentId, false);
        }

        /// <summary>
        /// A child added under another MatterFormItemLink belongs to the same form as its parent.
        /// </summary>
        public override Status DoSave()
        {
            // A child saved under answer 42 of form 7 with MatterFormId 0 is stored with
            // MatterFormId 7; a row that already has a form id, or has no MatterFormItemLink
            // parent, is left as it is.
            if (MatterFormId == 0 && Parent is MatterFormItemLink parent)
                MatterFormId = parent.MatterFormId;
            return base.DoSave();
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAMatterFormItemLink(Context.Storage);
        }

        public override string ToString()
        {
            return FormItemLink?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// The question is asked: it has no condition, or the answer of one of the questions its
        /// conditions name (in the same filled form) is the one the condition gives.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                FormItem formItem = FormItemLink?.FormItem;
                // A row whose question or form item cannot be reached is treated as shown.
                if (formItem == null)
                    return true;

                // Deleted conditions are ignored, and a question with none left is always shown.
                List<FormItemCondition> conditions = formItem.Conditions.Where(x => !x.IsDeleted).ToList();
                if (conditions.Count == 0)
                    return true;

                MatterForm matterForm = MatterForm;
                // When there are conditions but no form in which to look up the other answers, the
                // question is hidden.
                if (matterForm == null)
                    return false;

                // All answers of the form are read on every call. Conditions are alternatives:
                // with a condition on question 5 and answer Yes, any answer in the form to
                // question 5 reading yes, YES or Yes shows this one, since the comparison ignores
                // case.
                List<MatterFormItemLink> answers = matterForm.GetAllItems().ToList();
                return conditions.Any(condition => answers.Any(x =>
                    x.FormItemLink != null && x.FormItemLink.FormItemId == condition.ParentFormItemId
                    && x.Answer != null && string.Equals(x.Answer.Answer, condition.Answer?.Answer, StringComparison.InvariantCultureIgnoreCase)));
            }
        }

        #region Properties

        public int MatterFormId
        {
            get { return Attributes[MatterFormItemLinkAttributes.MatterFormId].CastTo<int>(); }
            set { SetAttribute(MatterFormItemLinkAttributes.MatterFormId, value); }
        }

        public MatterForm MatterForm
        {
            get { return m_MatterForm.Value; }
            set { SetObjectProperty(nameof(MatterForm), m_MatterForm, value); }
        }

        public int FormItemLinkId
        {
            get { return Attributes[MatterFormItemLinkAttributes.FormItemLinkId].CastTo<int>(); }
            set { SetAttribute(MatterFormItemLinkAttributes.FormItemLinkId, value); }
        }

        public FormItemLink FormItemLink
        {
            get { return m_FormItemLink.Value; }
            set { SetObjectProperty(nameof(FormItemLink), m_FormItemLink, value); }
        }

        public string GUIDId
        {
            get { return Attributes[MatterFormItemLinkAttributes.GUIDId] as string; }
            set { SetAttribute(MatterFormItemLinkAttributes.GUIDId, value); }
        }

        public int? ParentId
        {
            // Left null for answers added directly under a MatterForm, which sit at the top of the
            // tree.
            get { return Attributes[HierarchicalAttributes.ParentId].CastTo<int?>(); }
            set { SetNullableAttribute(HierarchicalAttributes.ParentId, value); }
        }

        public new MatterFormItemLinkCollection Children
        {
            // Only casts the base collection to the concrete type and adds no state.
            get { return (MatterFormItemLinkCollection)base.Children; }
            set { base.Children = value; }
        }

        /// <summary>
        /// The answer (the column holds it as JSON).
        /// </summary>
        public MatterFormBaseMetaData.MatterFormAnswer Answer
        {
            get
            {
                string json = Attributes[MatterFormItemLinkAttributes.Answer] as string;
                // JSON is parsed only while nothing is cached; an empty or whitespace column gives
                // null.
                if (m_Answer == null && !string.IsNullOrWhiteSpace(json))
                    m_Answer = JsonConvert.DeserializeObject<MatterFormBaseMetaData.MatterFormAnswer>(json);
                return m_Answer;
            }
            set
            {
                m_Answer = value;
                // The setter keeps the cache and the column together: a null answer clears the
                // column, and anything else is serialized to JSON.
                SetAttribute(MatterFormItemLinkAttributes.Answer, value != null ? JsonConvert.SerializeObject(value) : null);
            }
        }

        #endregion
    }
}
