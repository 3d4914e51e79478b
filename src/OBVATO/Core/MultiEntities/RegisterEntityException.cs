/*
 * Exception type for entity registration failures; its constructors chain down so every path ends
 * in base Exception(message, inner).
 */
using System;

namespace OBVATO.Core.MultiEntities
{
    [Serializable()]
    public class RegisterEntityException : Exception
    {
        /// <summary>
        /// Takes its message from ExcUnableRegisterEntity in MutliEntitiesCoreStrings and passes no
        /// inner exception.
        /// </summary>
        public RegisterEntityException() 
            : this(global::OBVATO.Core.MultiEntities.MutliEntitiesCoreStrings.ExcUnableRegisterEntity)
        {
        }

        public RegisterEntityException(string message) 
            : this(message, null)
        {
        }

        public RegisterEntityException(string message, Exception inner)
            : base(message, inner) 
        {
        }
    }
}
