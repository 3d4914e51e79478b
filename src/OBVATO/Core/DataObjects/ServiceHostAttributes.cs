/*
 * Names the one mandatory attribute of a service host: its name.
 */
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
	public enum ServiceHostAttributes
	{
		// mandatory
		Name
	}
}
