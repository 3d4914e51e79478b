using System;

namespace OBVATO.Core.MultiEntities
{
    /// <summary>
    /// Represents any database error that is not caught
    /// </summary>
    [Serializable]
    public class GenericDatabaseException : Exception
    {
        /// <summary>
        /// There is no resource text here. Message falls back to the framework default and
        /// InnerException is null.
        /// </summary>
        public GenericDatabaseException()
            : base()
        {
        }

        public GenericDatabaseException(string message) : this(message, null)
        {
        }

        public GenericDatabaseException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
