/*
 * Provides the base factory a delegate that creates a fresh VDRNotification on each call.
 */
using OBVATO.Utilities;

namespace OBVATO.Core.MetaData
{
    public class VDRNotificationFactory : MetaDataFactoryRegister<VDRNotification>
    {
        public VDRNotificationFactory()
            : base(()=> new VDRNotification())
        {
        }
    }
}
