/*
 * Exception type whose three constructors all chain to the base Exception (message, inner)
 * constructor.
 */
using System;

namespace OBVATO.Core.MultiEntities
{
	[Serializable]
    public class GetLicensingException : Exception
    {    
		/// <summary>
		/// Without arguments, the message comes from the ExcUnableGetLicensing resource string and
		/// the inner exception is null.
		/// </summary>
		public GetLicensingException()
            : this(MutliEntitiesCoreStrings.ExcUnableGetLicensing)
        {
        }

        public GetLicensingException(string message) : this(message, null)
        {
        }

        public GetLicensingException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
