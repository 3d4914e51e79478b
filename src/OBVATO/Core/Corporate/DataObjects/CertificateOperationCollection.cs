/*
 * Holds CertificateOperation objects made by the shared creator and read through a
 * DACertificateOperation, either free or under a parent. Under a share transaction or a share
 * certificate, each item gets that parent on the matching side of its link.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    public class CertificateOperationCollection : BusinessObjectCollection<CertificateOperation>
    {
        public CertificateOperationCollection(Context context = null) : base(context)
        {
        }

        public CertificateOperationCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<CertificateOperation> InstanceCreator
        {
            get { return Singleton<CertificateOperationCreator>.Instance; }
        }

        /// <summary>
        /// An item read under its parent refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(CertificateOperation instance)
        {
            // The transaction test comes first. A parent of any other type sets neither side, so
            // both are left to be read by id.
            if (Parent is ShareTransaction)
                instance.Transaction = (ShareTransaction)Parent;
            else if (Parent is ShareCertificate)
                instance.Certificate = (ShareCertificate)Parent;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DACertificateOperation(Context.Storage);
        }
    }
}
