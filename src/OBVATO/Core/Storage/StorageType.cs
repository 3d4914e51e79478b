using System;

namespace OBVATO.Core.Storage
{
    /// <summary>
    /// Type of access
    /// </summary>
    public enum StorageType
    {
        /// <summary>
        /// Only one storage back end is defined.
        /// </summary>
        Postgresql
    }
}
