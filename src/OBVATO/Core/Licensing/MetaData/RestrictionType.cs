/*
 * Licence restriction kinds, numbered implicitly from zero with TimeSheet first.
 */
namespace OBVATO.Core.Licensing.MetaData
{
    public enum RestrictionType
    {
        TimeSheet,
        MattersAndActivities,
        Chat,
        Employees,
        StatsRestriction,
        Offices,
        Activities
    }
}
