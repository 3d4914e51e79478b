using System;

namespace OBVATO.Core.MultiEntities
{
    /// <summary>
    /// No entity of the hub has the key.
    /// </summary>
    [Serializable]
    public class UnknownEntityException : Exception
    {
        public UnknownEntityException(string entityKey)
            : base(string.Format("No entity has the key {0}.", entityKey))
        {
        }
    }
}
