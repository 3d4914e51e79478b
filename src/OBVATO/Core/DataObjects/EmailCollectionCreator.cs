using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class EmailCollectionCreator : Singleton<EmailCollectionCreator>, IBOCollectionCreator<EmailCollection>
    {
        /// <summary>
        /// The email addresses of the parent, read at once unless the parent is new.
        /// </summary>
        public EmailCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            EmailCollection collection = new EmailCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
