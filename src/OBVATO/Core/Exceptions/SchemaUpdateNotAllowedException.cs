/*
 * A serializable exception with a parameterless constructor and a message constructor, and no
 * members of its own.
 */
using System;

namespace OBVATO.Core.Exceptions
{
    [Serializable]
    public class SchemaUpdateNotAllowedException : Exception
    {
        public SchemaUpdateNotAllowedException() { }
        public SchemaUpdateNotAllowedException(string message) : base(message) { }
    }
}
