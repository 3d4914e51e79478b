/*
 * Names the attributes of a service info: its name and its host name.
 */
namespace OBVATO.Core.DataObjects
{
	public enum ServiceInfoAttributes
	{
		// mandatory
		Name,
		Hostname
	}
}
