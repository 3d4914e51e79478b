/*
 * Holds one tag: the object given by BOClassId and BOId carries the keyword given by KeywordId,
 * within GroupId. The keyword object is reached through a lazy reference bound to the KeywordId
 * attribute, and the id setter drops the loaded keyword whenever the id really changes. Storage
 * goes through a DAKeywordLink.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// An object (its class and id) tagged with a keyword.
    /// </summary>
    public class KeywordLink : BusinessObject
    {
        /// <summary>
        /// Made in Initialize; KeywordRef and KeywordId use it without a null check, so they need
        /// Initialize to have run.
        /// </summary>
        private LazyBusinessObject<Keyword> m_KeywordRef;

        public KeywordLink(Context context = null) : base(context)
        {
        }

        public KeywordLink(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public KeywordLink(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        /// <summary>
        /// A new link to the keyword, in the keyword's group.
        /// </summary>
        public KeywordLink(Keyword keyword, Context context = null) : base(context ?? keyword?.Context)
        {
            // The group is copied from the keyword only when one is given; a null keyword leaves
            // GroupId unset.
            KeywordRef = keyword;
            if (keyword != null)
                GroupId = keyword.GroupId;
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_KeywordRef = new LazyBusinessObject<Keyword>(Singleton<KeywordCreator>.Instance, this, KeywordLinkAttributes.KeywordId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAKeywordLink(Context.Storage);
        }

        public override string ToString()
        {
            // A link whose keyword cannot be loaded shows as an empty string.
            return KeywordRef?.DisplayName ?? string.Empty;
        }

        public int KeywordId
        {
            get { return Convert.ToInt32(Attributes[KeywordLinkAttributes.KeywordId]); }
            set
            {
                // When SetAttribute reports no change, as for the id already held, the loaded
                // keyword is kept and no notice is raised for KeywordRef.
                if (SetAttribute(KeywordLinkAttributes.KeywordId, value))
                {
                    m_KeywordRef.Reset();
                    NotifyPropertyChanged(nameof(KeywordRef));
                }
            }
        }

        public Keyword KeywordRef
        {
            get { return m_KeywordRef.Value; }
            set { SetObjectProperty(nameof(KeywordRef), m_KeywordRef, value); }
        }

        public int BOClassId
        {
            get { return Convert.ToInt32(Attributes[KeywordLinkAttributes.ObjectClassId]); }
            set { SetAttribute(KeywordLinkAttributes.ObjectClassId, value); }
        }

        public int BOId
        {
            get { return Convert.ToInt32(Attributes[KeywordLinkAttributes.ObjectId]); }
            set { SetAttribute(KeywordLinkAttributes.ObjectId, value); }
        }

        public int GroupId
        {
            get { return Convert.ToInt32(Attributes[KeywordLinkAttributes.GroupId]); }
            set { SetAttribute(KeywordLinkAttributes.GroupId, value); }
        }
    }
}
