/*
 * Makes CertificateOperation objects from attributes already read, or loads one by id through its
 * id constructor and Load; it gives null when the load does not succeed.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    public class CertificateOperationCreator : Singleton<CertificateOperationCreator>, IBusinessObjectCreator<CertificateOperation>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public CertificateOperation Create(int id, Context context)
        {
            CertificateOperation item = new CertificateOperation(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public CertificateOperation Create(JCAttributeCollection attributes, Context context)
        {
            return new CertificateOperation(attributes, context);
        }
    }
}
