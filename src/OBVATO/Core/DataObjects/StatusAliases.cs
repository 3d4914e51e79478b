namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The name some callers give Status when they test the result of a Load
    /// (Load(...) != LoadErrors.NoError): the same values, so the result compares as a Status.
    /// </summary>
    public static class LoadErrors
    {
        public const Status NoError = Status.Success;
        public const Status NotFound = Status.NotFound;
        public const Status UnknownError = Status.UnknownError;
    }

    /// <summary>
    /// The name some callers give Status when they test the result of a Load or a Save
    /// (Load(...) == ObjectStatus.Success): the same values, so the result compares as a Status.
    /// </summary>
    public static class ObjectStatus
    {
        public const Status Success = Status.Success;
        public const Status NotFound = Status.NotFound;
        public const Status UnknownError = Status.UnknownError;
    }
}
