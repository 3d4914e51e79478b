/*
 * Two plain records for email addresses and phone numbers, each with an identifier and a free-text
 * type.
 */
namespace OBVATO.ImportExport.Poco
{
	public class EmailPoco
	{
		public string UniqueIdentifier { get; set; }
		public string Type { get; set; }
		public string Address { get; set; }
	}

	public class PhonePoco
	{
		public string UniqueIdentifier { get; set; }
		public string Type { get; set; }
		public string Number { get; set; }
	}
}
