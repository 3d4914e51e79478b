/*
 * String constants for a PingIDError's top-level Code. NOT_FOUND shares its text with the
 * detail-level code, so the field read decides the meaning.
 */
namespace OBVATO.AuthenticationApi.Client.PingID
{
    public class PingIDErrorTopLevelCodes
	{
		public const string FORBIDDEN = "FORBIDDEN";
		public const string INVALID_DATA = "INVALID_DATA";
		public const string INVALID_REQUEST = "INVALID_REQUEST";
		public const string NOT_FOUND = "NOT_FOUND";
		public const string REQUEST_FAILED = "REQUEST_FAILED";
		public const string UNAUTHORIZED = "UNAUTHORIZED";
		public const string UNEXPECTED_ERROR = "UNEXPECTED_ERROR";
	}
}
