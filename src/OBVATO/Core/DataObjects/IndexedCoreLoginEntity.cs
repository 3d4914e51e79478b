/*
 * Entities of the login index; the user session is the only one.
 */
namespace OBVATO.Core.DataObjects
{
    public enum IndexedCoreLoginEntity
    {
        UserSession = 0
    }
}
