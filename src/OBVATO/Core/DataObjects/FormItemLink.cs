using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The place of a question (FormItem) in a form: its rank among its siblings, its parent link
    /// (the questions of a section or a repeated group are its children), whether an answer is
    /// required and whether the answer goes to the notes of the matter.
    /// </summary>
    public class FormItemLink : HierarchicalBusinessObject<FormItemLink, FormItemLinkCollection>, IRankableObject
    {
        private LazyBusinessObject<FormItem> m_FormItem;
        private LazyBusinessObject<Form> m_Form;

        public FormItemLink(Context context = null) : base(context)
        {
        }

        public FormItemLink(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public FormItemLink(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_FormItem = new LazyBusinessObject<FormItem>(Singleton<FormItemCreator>.Instance, this, FormItemLinkAttributes.FormItemId, false, Context);
            m_Form = new LazyBusinessObject<Form>(Singleton<FormCreator>.Instance, this, FormItemLinkAttributes.FormId, false, Context);
        }

        protected override LazyBusinessObject<FormItemLink> CreateLazyParent()
        {
            return new LazyBusinessObject<FormItemLink>(Singleton<FormItemLinkCreator>.Instance, this, HierarchicalAttributes.ParentId, false, Context);
        }

        protected override LazyBusinessObjectCollection<FormItemLinkCollection> CreateLazyChildrenCollection()
        {
            return CreateLazyDependency(Singleton<FormItemLinkCollectionCreator>.Instance, HierarchicalAttributes.ParentId, false);
        }

        /// <summary>
        /// A child added under another FormItemLink belongs to the same form as its parent.
        /// </summary>
        public override Status DoSave()
        {
            if (FormId == 0 && Parent is FormItemLink parent)
                FormId = parent.FormId;
            return base.DoSave();
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAFormItemLink(Context.Storage);
        }

        public override string ToString()
        {
            return FormItem?.ToString() ?? string.Empty;
        }

        #region Properties

        public int FormId
        {
            get { return Attributes[FormItemLinkAttributes.FormId].CastTo<int>(); }
            set { SetAttribute(FormItemLinkAttributes.FormId, value); }
        }

        public Form Form
        {
            get { return m_Form.Value; }
            set { SetObjectProperty(nameof(Form), m_Form, value); }
        }

        public int FormItemId
        {
            get { return Attributes[FormItemLinkAttributes.FormItemId].CastTo<int>(); }
            set { SetAttribute(FormItemLinkAttributes.FormItemId, value); }
        }

        public FormItem FormItem
        {
            get { return m_FormItem.Value; }
            set { SetObjectProperty(nameof(FormItem), m_FormItem, value); }
        }

        public int? ParentId
        {
            get { return Attributes[HierarchicalAttributes.ParentId].CastTo<int?>(); }
            set { SetNullableAttribute(HierarchicalAttributes.ParentId, value); }
        }

        /// <summary>
        /// The child links (the questions under this one).
        /// </summary>
        public new FormItemLinkCollection Children
        {
            get { return (FormItemLinkCollection)base.Children; }
            set { base.Children = value; }
        }

        public bool IsRequired
        {
            get { return Attributes[FormItemLinkAttributes.IsRequired].CastTo<bool>(); }
            set { SetAttribute(FormItemLinkAttributes.IsRequired, value); }
        }

        /// <summary>
        /// The answer is written in the notes of the matter.
        /// </summary>
        public bool IsNoteTransfer
        {
            get { return Attributes[FormItemLinkAttributes.IsNoteTransfer].CastTo<bool>(); }
            set { SetAttribute(FormItemLinkAttributes.IsNoteTransfer, value); }
        }

        public int Rank
        {
            get { return Attributes[RankAttributes.Rank].CastTo<int>(); }
            set { SetAttribute(RankAttributes.Rank, value); }
        }

        /// <summary>
        /// The kind of answer of the question.
        /// </summary>
        public FormItemTypes Type
        {
            get { return FormItem != null ? FormItem.ItemType : default(FormItemTypes); }
        }

        public LocalizableString Label
        {
            get { return FormItem?.Label; }
        }

        public IEnumerable<string> Codes
        {
            get { return FormItem != null ? FormItem.Codes : Enumerable.Empty<string>(); }
        }

        #endregion
    }
}
