/*
 * Hands the base factory a delegate that creates a new, empty InitiatedUserChanges per call.
 */
using OBVATO.Utilities;

namespace OBVATO.Core.MetaData
{
    public class InitiatedUserChangesFactory : MetaDataFactoryRegister<InitiatedUserChanges>
    {
        public InitiatedUserChangesFactory() : base(() => new InitiatedUserChanges())
        {
        }
    }
}
