namespace OBVATO.Utilities.Excel
{
    /// <summary>
    /// The format of a spreadsheet column. The values index the seven cell formats that
    /// ExcelFileCreator appends to a stylesheet, in that order: default (text), integer ("0"),
    /// big number ("0.00"), date, date and time, amount ("0.00") and percent. Normal is written
    /// as text, every other format as a number. The other names are the same formats under the
    /// names callers use.
    /// </summary>
    public enum CellFormatting
    {
        Normal = 0,
        Number = 1,
        BigNumber = 2,
        Date = 3,
        DateHour = 4,
        Amount = 5,
        Percent = 6,

        General = Normal,
        None = Normal,
        Boolean = Normal,
        /// <summary>
        /// Columns of identifiers, numbers, names and descriptions alike: kept as text.
        /// </summary>
        Integer = Normal,
        DecimalFixedPoint = BigNumber,
        DateTime = DateHour,
        DateTimeUTC = DateHour,
    }
}
