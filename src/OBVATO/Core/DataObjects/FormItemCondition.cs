using Newtonsoft.Json;
using OBVATO.Core.DataAccess;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A condition of a question (FormItemId): it is asked when the question ParentFormItemId was
    /// given the answer Answer.
    /// </summary>
    public class FormItemCondition : BusinessObject
    {
        private LazyBusinessObject<FormItem> m_FormItem;

        public FormItemCondition(Context context = null) : base(context)
        {
        }

        public FormItemCondition(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public FormItemCondition(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_FormItem = new LazyBusinessObject<FormItem>(Singleton<FormItemCreator>.Instance, this, FormItemConditionAttributes.FormItemId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAFormItemCondition(Context.Storage);
        }

        #region Properties

        public int FormItemId
        {
            get { return Attributes[FormItemConditionAttributes.FormItemId].CastTo<int>(); }
            set { SetAttribute(FormItemConditionAttributes.FormItemId, value); }
        }

        public FormItem FormItem
        {
            get { return m_FormItem.Value; }
            set { SetObjectProperty(nameof(FormItem), m_FormItem, value); }
        }

        public int ParentFormItemId
        {
            get { return Attributes[FormItemConditionAttributes.ParentFormItemId].CastTo<int>(); }
            set { SetAttribute(FormItemConditionAttributes.ParentFormItemId, value); }
        }

        /// <summary>
        /// The answer of the parent item that shows this item (the column holds it as JSON, as
        /// MatterFormItemLink.Answer does).
        /// </summary>
        public MatterFormBaseMetaData.MatterFormAnswer Answer
        {
            get
            {
                string json = Attributes[FormItemConditionAttributes.Answer] as string;
                if (m_Answer == null && !string.IsNullOrWhiteSpace(json))
                    m_Answer = JsonConvert.DeserializeObject<MatterFormBaseMetaData.MatterFormAnswer>(json);
                return m_Answer;
            }
            set
            {
                m_Answer = value;
                SetAttribute(FormItemConditionAttributes.Answer, value != null ? JsonConvert.SerializeObject(value) : null);
            }
        }

        private MatterFormBaseMetaData.MatterFormAnswer m_Answer;

        /// <summary>
        /// The answer given to the parent question (the filled item given) is the one this
        /// condition asks for, compared as MatterFormItemLink.IsVisible compares it.
        /// </summary>
        public bool ValidateAnswer(MatterFormItemLink parentAnswer)
        {
            return parentAnswer != null && parentAnswer.Answer != null
                && string.Equals(parentAnswer.Answer.Answer, Answer?.Answer, System.StringComparison.InvariantCultureIgnoreCase);
        }

        #endregion
    }
}
