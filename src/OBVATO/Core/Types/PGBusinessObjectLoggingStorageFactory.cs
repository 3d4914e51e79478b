/*
 * Registers the audit storage under the name "PGBusinessObjectLoggingStorage", with a factory that
 * builds a new PGBusinessObjectLoggingStorage for the context it is given on each call.
 */
using OBVATO.Core.Interface;
using OBVATO.Core.Types;


namespace OBVATO.Core.Types
{
    public class PGBusinessObjectLoggingStorageFactory : AuditStorageFactoryRegister<PGBusinessObjectLoggingStorage>
    {
        public PGBusinessObjectLoggingStorageFactory()
          : base("PGBusinessObjectLoggingStorage", (context) => { return new PGBusinessObjectLoggingStorage(context);  })
        {
        }
    }
}
