/*
 * Identifies which part of a time value is meant: hours, minutes or seconds.
 */
namespace OBVATO.Core.UI
{
    public enum JCTimePartType
    {
        Hours,
        Minutes,
        Seconds
    }
}
