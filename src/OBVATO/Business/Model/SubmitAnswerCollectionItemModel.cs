/*
 * Answer node for submitting a form. It wraps one FormItemLink, exposes the item's question, type
 * and code, holds the answer text locally and builds its child nodes from the link's children when
 * constructed. Validation registers one rule on Answer whose check always passes here, so derived
 * classes decide when an answer is required by overriding AnswerIsValid.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Business.Model.Helper;
using OBVATO.Core.BusinessTools;

namespace OBVATO.Business.Model
{
    public class SubmitAnswerCollectionItemModel : ValidableObjectModel
    {
        private String m_Answer;
        protected FormItemLink m_Link;
        protected Context m_Context;
        private List<SubmitAnswerCollectionItemModel> m_Childrens;

        /// <summary>
        /// Constructor
        /// </summary>
        public SubmitAnswerCollectionItemModel(FormItemLink link, Context context)
        {
            m_Context = context;
            m_Link = link;
            // The child list is filled once here; it is not rebuilt if the link's children change
            // later.
            m_Childrens = new List<SubmitAnswerCollectionItemModel>();

            foreach (Object child in m_Link.Children)
            {
                // Each child link is passed to FormHelper.ConvertToAnswer, and its result is
                // stored as is; the context is not passed on.
                m_Childrens.Add(FormHelper.ConvertToAnswer(child as FormItemLink));
            }
        }

        #region Properties

        public int FormItemLinkId
        {
            get { return m_Link.Id; }
        }

        /// <summary>
        /// Title of FormItem
        /// </summary>
        public LocalizableString Question
        {
            get { return m_Link.FormItem.Label; }
        }

        /// <summary>
        /// Type of FormItem
        /// </summary>
        public FormItemTypes Type
        {
            get { return m_Link.FormItem.ItemType; }
        }

        /// <summary>
        /// FormCode of FormItem
        /// </summary>
        public string Code
        {
            get { return m_Link.FormItem.Code; }
        }

        

        /// <summary>
        /// Stored only in this model, not on the link; virtual so derived types can change how the
        /// answer is kept.
        /// </summary>
        virtual public string Answer
        {
            get { return m_Answer; }
            set
            {
                if (m_Answer != value)
                {
                    m_Answer = value;
                    NotifyPropertyChanged("Answer");
                }
            }
        }

        public List<SubmitAnswerCollectionItemModel> Childrens
        {
            get { return m_Childrens; }
        }

        /// <summary>
        /// returns true if the Link have a Parent (if the underlying FormItem is not a rootLink)
        /// </summary>
        public Boolean HaveParent
        {
            get { return m_Link.Parent != null; }
        }

        #endregion

        /// <summary>
        /// Initialize validation manager
        /// </summary>
        protected override void InitializeValidationManager()
        {
            ValidationManager.Register("Answer", (ValidationRuleMethod)ValidateAnswer);
        }

        /// <summary>
        /// Validate that an answer is supplied if needed
        /// </summary>

        protected virtual void ValidateAnswer(ValidationResult result)
        {
            // The message is set only when AnswerIsValid returns false, which the base version
            // never does.
            if (!AnswerIsValid())
            {
                result.ErrorMessage = ModelStrings.AnswerRequired;
            }
        }

        protected virtual Boolean AnswerIsValid()
        {
            return true;
        }
    }
}
