namespace OBVATO.SYRANOR
{
    /// <summary>
    /// REQ Etablishment
    /// </summary>
    public class REQEtablishment : REQBaseEtablishment
    {
        /// <summary>
        /// EN : Class constructor
        /// </summary>
        public REQEtablishment()
        {
        }

        /// <summary>
        /// EN : Gets or sets the address source
        /// </summary>
        public string AddressSource
        {
            // Where the establishment address came from, stored as plain text.
            get;
            set;
        }

    }
}
