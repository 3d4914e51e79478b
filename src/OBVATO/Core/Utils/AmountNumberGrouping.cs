using System.ComponentModel;

namespace OBVATO.Core.Utils
{
    /// <summary>
    /// Amount number grouping options
    /// </summary>
    public enum AmountNumberGrouping
    {
        /// <summary>
        /// 1234567
        /// </summary>
        [Description("123456789")]
        NoGroup,

        /// <summary>
        /// 1 234 567
        /// </summary>
        [Description("123 456 789")]
        Default,

        /// <summary>
        /// 1 234567
        /// </summary>
        [Description("123456 789")]
        SixAndThree
    }
}
