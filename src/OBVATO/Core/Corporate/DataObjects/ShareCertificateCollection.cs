/*
 * Holds ShareCertificate rows read through DAShareCertificate and built by the
 * ShareCertificateCreator singleton. Items are not pointed at any parent after reading, so each
 * reference they hold is reached on its own. ShareTransactionCollection.LoadCertificatesIssued
 * uses this collection to read, in one query, the certificates issued by many transactions.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    public class ShareCertificateCollection : BusinessObjectCollection<ShareCertificate>
    {
        public ShareCertificateCollection(Context context = null) : base(context)
        {
        }

        public ShareCertificateCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<ShareCertificate> InstanceCreator
        {
            get { return Singleton<ShareCertificateCreator>.Instance; }
        }

        /// <summary>
        /// An item read by the collection carries its own values only.
        /// </summary>
        protected override void InitializeInstance(ShareCertificate instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAShareCertificate(Context.Storage);
        }
    }
}
