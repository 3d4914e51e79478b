namespace AlvoBex.Client
{
    /// <summary>
    /// AlvoBexForm for Conflict if call outside directly (not via a AlvoBex server-to-server)
    /// </summary>
    public class AlvoBexServiceApiForm<T>
    {
        /// <summary>
        /// FormData is the typed payload; the string fields travel alongside it in the same JSON
        /// object.
        /// </summary>
        public T FormData { get; set; }
        public string EntityKey { get; set; }
        public string ConflictRegistrationKey { get; set; }
        public string LanguageCode { get; set; }
        public string InfoBureauName { get; set; }
        public string ServiceApiKey { get; set; }
    }
}
