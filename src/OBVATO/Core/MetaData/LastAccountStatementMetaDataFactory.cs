/*
 * Registers with the base factory a delegate that constructs a new LastAccountStatementMetaData
 * for each request.
 */
using OBVATO.Utilities;

namespace OBVATO.Core.MetaData
{
    public class LastAccountStatementMetaDataFactory : MetaDataFactoryRegister<LastAccountStatementMetaData>
    {
        public LastAccountStatementMetaDataFactory()
            : base(()=> new LastAccountStatementMetaData())
        {
        }
    }
}
