using System;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A keyword that the objects of a class (BOClassId) may be tagged with, in a group of
    /// keywords of that class.
    /// </summary>
    public class Keyword : BusinessObject
    {
        public Keyword(Context context = null) : base(context)
        {
        }

        public Keyword(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public Keyword(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAKeyword(Context.Storage);
        }

        public override string ToString()
        {
            return DisplayName;
        }

        public string Key
        {
            get { return Attributes[KeywordAttributes.Key] as string; }
            set
            {
                if (SetAttribute(KeywordAttributes.Key, value))
                    NotifyPropertyChanged(nameof(DisplayName));
            }
        }

        /// <summary>
        /// The text shown for the keyword.
        /// </summary>
        public string DisplayName
        {
            get { return Key ?? string.Empty; }
        }

        /// <summary>
        /// The class of the objects tagged with the keyword.
        /// </summary>
        public int BOClassId
        {
            get { return Convert.ToInt32(Attributes[KeywordAttributes.ObjectClassId]); }
            set { SetAttribute(KeywordAttributes.ObjectClassId, value); }
        }

        public int GroupId
        {
            get { return Convert.ToInt32(Attributes[KeywordAttributes.GroupId]); }
            set { SetAttribute(KeywordAttributes.GroupId, value); }
        }
    }
}
