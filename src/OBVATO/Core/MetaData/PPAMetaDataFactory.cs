/*
 * Registers a delegate returning a new PPAMetaData per call with the base factory.
 */
using OBVATO.Utilities;

namespace OBVATO.Core.MetaData
{
    public class PPAMetaDataFactory : MetaDataFactoryRegister<PPAMetaData>
    {
        public PPAMetaDataFactory()
            : base(()=> new PPAMetaData())
        {
        }
    }
}
