using System;

namespace OBVATO.ImportExport.Poco
{
	/// <summary>
	/// An address of an actor record. Address is the civic part (street and number); Type is free
	/// text, matched to an address type by BTPoco; Country defaults to CA when empty.
	/// </summary>
	public class AddressPoco
	{
		public string UniqueIdentifier { get; set; }
		public string Type { get; set; }
		public string Address { get; set; }
		public string City { get; set; }
		public string Province { get; set; }
		public string PostalCode { get; set; }
		public string Country { get; set; }
		public DateTime? Start { get; set; }
		public DateTime? End { get; set; }
	}
}
