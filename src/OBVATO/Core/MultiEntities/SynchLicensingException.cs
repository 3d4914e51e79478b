/*
 * Exception type whose three constructors all chain to the base Exception (message, inner)
 * constructor.
 */
using System;

namespace OBVATO.Core.MultiEntities
{
	[Serializable]
    public class SynchLicensingException : Exception
    {    
		/// <summary>
		/// Without arguments, the message comes from the ExcUnableSynchLicensing resource string
		/// and the inner exception is null.
		/// </summary>
		public SynchLicensingException()
            : this(MutliEntitiesCoreStrings.ExcUnableSynchLicensing)
        {
        }

        public SynchLicensingException(string message) : this(message, null)
        {
        }

        public SynchLicensingException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
