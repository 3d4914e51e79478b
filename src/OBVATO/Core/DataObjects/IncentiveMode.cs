/*
 * Ways an incentive is computed; Percentage is the only one.
 */
namespace OBVATO.Core.DataObjects
{
    public enum IncentiveMode
    {
        Percentage = 0,
    }
}
