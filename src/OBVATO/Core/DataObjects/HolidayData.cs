using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Types de Jours fériés et traitement special
    /// </summary>
    public enum HolidayTypes
    {
        /// <summary>
        /// FixedDate is zero, so an uninitialized HolidayTypes reads as FixedDate.
        /// </summary>
        FixedDate = 0,
        RelativeToMonth = 1,
        RelativeToDate = 2,
        Calculated = 3,
    }

    /// <summary>
    /// Holiday attributes
    /// </summary>
    public enum HolidayAttributes
    {
        Name,
        SystemId,
        Type,

        FixedDate,
        AlternativeFixedDate,

        RelativeMonth,
        RelativeDate,
        RelativekDay,
        RelativeCount
    }
}
