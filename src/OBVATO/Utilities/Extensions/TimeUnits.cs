namespace OBVATO.Utilities.Extensions
{
    /// <summary>
    /// The units of a delay or a length of time (stored by value, so the values stay fixed). The
    /// singular names are other names of the plural ones, as the screens name them.
    /// </summary>
    public enum TimeUnits
    {
        Unknown = 0,
        /// <summary>A date, not a delay.</summary>
        Absolute = 1,
        Milliseconds = 2,
        Seconds = 3,
        Minutes = 4,
        Hours = 5,
        Days = 6,
        Weeks = 7,
        Months = 8,
        Years = 9,

        Minute = Minutes,
        Hour = Hours,
        Day = Days,
        Week = Weeks,
        Month = Months,
        Year = Years,
    }
}
