/*
 * Supplies the base factory with a delegate producing a fresh InvoiceModelDef on every invocation.
 */
using OBVATO.Utilities;

namespace OBVATO.Core.MetaData
{
    public class InvoiceModelDefFactory : MetaDataFactoryRegister<InvoiceModelDef>
    {
        public InvoiceModelDefFactory()
            : base(()=> new InvoiceModelDef())
        {
        }
    }
}
