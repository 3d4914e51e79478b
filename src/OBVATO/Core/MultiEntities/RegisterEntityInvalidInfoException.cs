/*
 * Exception type for invalid entity registration information, built the same way: its constructors
 * chain so every path reaches base Exception(message, inner).
 */
using System;

namespace OBVATO.Core.MultiEntities
{
    [Serializable()]
    public class RegisterEntityInvalidInfoException : Exception
    {
        /// <summary>
        /// The default message is ExcRegisterEntityInvalidInfo from MutliEntitiesCoreStrings, and
        /// the inner exception stays null.
        /// </summary>
        public RegisterEntityInvalidInfoException() 
            : this(global::OBVATO.Core.MultiEntities.MutliEntitiesCoreStrings.ExcRegisterEntityInvalidInfo)
        {
        }

        public RegisterEntityInvalidInfoException(string message) 
            : this(message, null)
        {
        }

        public RegisterEntityInvalidInfoException(string message, Exception inner)
            : base(message, inner) 
        {
        }
    }
}
