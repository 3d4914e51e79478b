using System;

namespace OBVATO.Core.MultiEntities
{
    /// <summary>
    /// The context (database connection) of the entity could not be created.
    /// </summary>
    [Serializable]
    public class CreateContextException : Exception
    {
        public CreateContextException(string entityKey)
            : base(string.Format("The context of the entity {0} could not be created.", entityKey))
        {
        }
    }
}
