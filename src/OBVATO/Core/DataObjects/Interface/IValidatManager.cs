/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
namespace OBVATO.Core.DataObjects.Interface
{
    class IValidatManager {
        public IValidatManager()
        {
        }
    }
}
