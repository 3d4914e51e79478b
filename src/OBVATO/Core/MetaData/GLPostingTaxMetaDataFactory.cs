/*
 * Registers a creation delegate with the base factory that builds a new, empty
 * GLPostingTaxMetaData each time it is invoked.
 */
using OBVATO.Utilities;

namespace OBVATO.Core.MetaData
{
    public class GLPostingTaxMetaDataFactory : MetaDataFactoryRegister<GLPostingTaxMetaData>
    {
        public GLPostingTaxMetaDataFactory()
            : base(()=> new GLPostingTaxMetaData())
        {
        }
    }
}
