using OBVATO.Core.DataObjects;

namespace OBVATO.Core
{
    /// <summary>
    /// The texts of the core strings for values of the program, such as the message for a status.
    /// </summary>
    public static class CoreStringsHelper
    {
        /// <summary>
        /// The mark put before each message of a list: a bullet for errors (level 0), a dash for
        /// warnings (ValidationManager.c_WarningErrorLevel) and other levels.
        /// </summary>
        public static string GetErrorSeparator(int errorLevel = 0)
        {
            return errorLevel == 0 ? " • " : " - ";
        }

        /// <summary>
        /// The message for a date outside the allowed range: the unauthorized transaction date
        /// error followed by the range's bounds (in the context's culture), those it has; empty for
        /// no range.
        /// </summary>
        public static string GetRangeValidationString(OBVATO.Utilities.Helpers.DateRange range, Context context)
        {
            if (range == null)
                return string.Empty;

            System.IFormatProvider culture = context != null ? context.Culture : null;
            string start = range.Start.HasValue ? range.Start.Value.ToString("d", culture) : string.Empty;
            string end = range.End.HasValue ? range.End.Value.ToString("d", culture) : string.Empty;
            if (start.Length == 0 && end.Length == 0)
                return CoreStrings.ErrTransactionDateUnauthorized;

            return CoreStrings.ErrTransactionDateUnauthorized + " (" + start + " - " + end + ")";
        }

        /// <summary>
        /// The message shown for a status that is not a success: missing rights, object not found,
        /// or an unknown error for the others; empty for a success.
        /// </summary>
        public static string GetStatusString(this Status status)
        {
            switch (status)
            {
                case Status.Success:
                    return string.Empty;
                case Status.InvalidRight:
                case Status.InsufficiantPrivilege:
                    return CoreStrings.ErrorStatusInvalidRight;
                case Status.NotFound:
                    return CoreStrings.ErrorStatusNotFound;
                default:
                    return CoreStrings.ErrorStatusUnknownError;
            }
        }
    }
}
