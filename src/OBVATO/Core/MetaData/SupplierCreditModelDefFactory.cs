/*
 * Registers with the base factory a delegate that creates a new SupplierCreditModelDef on every
 * call.
 */
using OBVATO.Utilities;

namespace OBVATO.Core.MetaData
{
    public class SupplierCreditModelDefFactory : MetaDataFactoryRegister<SupplierCreditModelDef>
    {
        public SupplierCreditModelDefFactory()
            : base(()=> new SupplierCreditModelDef())
        {
        }
    }
}
