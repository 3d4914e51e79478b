/*
 * Lists the recurrence periods from daily to yearly; each member carries the CoreStrings resource
 * key that LocalizableDescription uses to find its displayed label.
 */
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Members are numbered from 0 in declaration order, so a stored value keeps its meaning only
    /// while this order stays as it is.
    /// </summary>
    public enum Frequencies
    {
        [LocalizableDescription("FrequenciesDaily", typeof(CoreStrings))]
        Dayly,
        [LocalizableDescription("FrequenciessWeekly", typeof(CoreStrings))]
        Weekly,
        [LocalizableDescription("FrequenciesBiweekly", typeof(CoreStrings))]
        Biweekly,
        [LocalizableDescription("FrequenciesSemiMonthly", typeof(CoreStrings))]
        Semimonthly,
        [LocalizableDescription("FrequenciesMonthly", typeof(CoreStrings))]
        Monthly,
        [LocalizableDescription("FrequenciesQuarterly", typeof(CoreStrings))]
        Quarterly,
        [LocalizableDescription("FrequenciesSemiYearly", typeof(CoreStrings))]
        Semiyearly,
        [LocalizableDescription("FrequenciesYearly", typeof(CoreStrings))]
        Yearly
    }
}
