/*
 * Three exception types with the same constructor pattern. A parameterless constructor supplies a
 * MutliEntitiesCoreStrings resource message, a message-only one passes a null inner exception, and
 * a full one reaches the base Exception constructor.
 */
using System;

namespace OBVATO.Core.MultiEntities
{
	[Serializable]
    public class RegisterEntityAlreadyExistsException : Exception
    {    
		/// <summary>
		/// Without arguments, the message is ExcRegisterEntityAlreadyExists.
		/// </summary>
		public RegisterEntityAlreadyExistsException()
            : this(MutliEntitiesCoreStrings.ExcRegisterEntityAlreadyExists)
        {
        }

        public RegisterEntityAlreadyExistsException(string message) : this(message, null)
        {
        }

        public RegisterEntityAlreadyExistsException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

	[Serializable]
    public class RegisterEntityNoMoreEntityException : Exception
    {    
		/// <summary>
		/// Without arguments, the message is ExcRegisterEntityNoMoreEntity.
		/// </summary>
		public RegisterEntityNoMoreEntityException()
            : this(MutliEntitiesCoreStrings.ExcRegisterEntityNoMoreEntity)
        {
        }

        public RegisterEntityNoMoreEntityException(string message) : this(message, null)
        {
        }

        public RegisterEntityNoMoreEntityException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

	[Serializable]
    public class RegisterEntityDBSetupException : Exception
    {    
		/// <summary>
		/// Without arguments, the message comes from ExcRegisterEntitySetup; that resource name has
		/// no DB in it, unlike the class name.
		/// </summary>
		public RegisterEntityDBSetupException()
            : this(MutliEntitiesCoreStrings.ExcRegisterEntitySetup)
        {
        }

        public RegisterEntityDBSetupException(string message) : this(message, null)
        {
        }

        public RegisterEntityDBSetupException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
