/*
 * Registers a metadata factory whose constructor delegate creates an empty SoquijLoginList.
 */
namespace OBVATO.Core.SOQUIJ
{
    public class SoquijLoginListMetaDataFactory : MetaDataFactoryRegister<SoquijLoginList>
    {
        public SoquijLoginListMetaDataFactory()
            : base(() => new SoquijLoginList())
        {
        }
    }
}
