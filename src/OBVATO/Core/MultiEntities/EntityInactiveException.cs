using System;

namespace OBVATO.Core.MultiEntities
{
    /// <summary>
    /// The entity of the key exists but is not active.
    /// </summary>
    [Serializable]
    public class EntityInactiveException : Exception
    {
        public EntityInactiveException(string entityKey)
            : base(string.Format("The entity {0} is not active.", entityKey))
        {
        }
    }
}
