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
