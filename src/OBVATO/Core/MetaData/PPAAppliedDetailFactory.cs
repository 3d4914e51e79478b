/*
 * Gives the base factory a delegate that builds a new PPAAppliedDetail each time it runs.
 */
using OBVATO.Utilities;

namespace OBVATO.Core.MetaData
{
    public class PPAAppliedDetailFactory : MetaDataFactoryRegister<PPAAppliedDetail>
    {
        public PPAAppliedDetailFactory()
            : base(()=> new PPAAppliedDetail())
        {
        }
    }
}
