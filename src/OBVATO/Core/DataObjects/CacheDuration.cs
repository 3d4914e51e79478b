namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Expirations for JCCache.AddOrGetExisting, in its unit (seconds).
    /// </summary>
    public static class CacheDuration
    {
        /// <summary>
        /// A minute, the expiration most callers give.
        /// </summary>
        public const double CacheMedium = 60.0;
    }
}
