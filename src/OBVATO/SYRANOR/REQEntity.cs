using OBVATO.Core.DataObjects;

namespace OBVATO.SYRANOR
{
    /// <summary>
    /// REQ entity
    /// </summary>
    public class REQEntity : REQNewEntity
    {
        /// <summary>
        /// EN : Class constructor
        /// </summary>
        public REQEntity()
        {
        }

        /// <summary>
        /// EN : Gets or sets the address source
        /// </summary>
        public string AddressSource
        {
            // Where this entity's address came from, stored as plain text.
            get;
            set;
        }
    }

}
