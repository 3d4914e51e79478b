/*
 * Exception type with the usual three constructors; it supplies no default message of its own.
 */
using System;

namespace OBVATO.Core.MultiEntities
{
    [Serializable]
    public class MaxConnectedUserReachedException : Exception
    {
        /// <summary>
        /// Calls base() directly, so Message falls back to the framework's default text for
        /// Exception.
        /// </summary>
        public MaxConnectedUserReachedException()
            : base()
        {
        }

        /// <summary>
        /// A message-only call passes a null inner exception.
        /// </summary>
        public MaxConnectedUserReachedException(string message) : this(message, null)
        {
        }

        public MaxConnectedUserReachedException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
