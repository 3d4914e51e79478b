/*
 * Update outcomes; Failed is 2 here but 4 in UpdateStates.
 */
namespace OBVATO.Core.MultiEntities.MetaData
{
    public enum UpdateResultStatus
    {
        Success = 0,
        InUse = 1,
        Failed = 2,
        JurisZoneFailed = 3
    }
}
