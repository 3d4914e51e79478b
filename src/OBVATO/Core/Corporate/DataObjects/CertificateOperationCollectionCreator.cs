/*
 * Builds the certificate operation collection that belongs to a parent object through one shared
 * singleton instance, and fills it from storage right away only when the parent has been saved
 * before.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    public class CertificateOperationCollectionCreator : Singleton<CertificateOperationCollectionCreator>, IBOCollectionCreator<CertificateOperationCollection>
    {
        /// <summary>
        /// The items of the parent, read at once unless the parent is new.
        /// </summary>
        public CertificateOperationCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            // The collection is bound to the parent and the attribute that links its rows to it.
            CertificateOperationCollection collection = new CertificateOperationCollection(parent, parentIdAttribute, assignParentTracker, context);
            // A new parent has nothing stored to read, so its collection starts empty.
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
