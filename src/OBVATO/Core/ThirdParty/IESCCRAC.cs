/*
 * Exposes an error text, per-property error lookup, and a ValidationManager.
 */
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.ThirdParty
{
	public interface IESCCRAC
	{
		string Error { get; }
		string this[string propertyName] { get; }
		ValidationManager ValidationManager { get; }
	}
}
