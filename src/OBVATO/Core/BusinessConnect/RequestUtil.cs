using System.Net.Http;

namespace OBVATO.Core.BusinessConnect
{
	public static class RequestUtil
	{
		/// <summary>
		/// Applies http method tunneling for PUT and DELETE by sending them
		/// as POST with an X-HTTP-Method-Override header
		/// </summary>
		public static void ApplyHttpMethodTunneling(this HttpRequestMessage requestMessage)
		{
			// Other methods are left untouched. A repeat call finds POST and adds no second
			// header.
			if (requestMessage.Method == HttpMethod.Put)
			{
				requestMessage.Method = HttpMethod.Post;
				requestMessage.Headers.Add("X-HTTP-Method-Override", "PUT");
			}
			else if (requestMessage.Method == HttpMethod.Delete)
			{
				requestMessage.Method = HttpMethod.Post;
				requestMessage.Headers.Add("X-HTTP-Method-Override", "DELETE");
			}
		}
	}
}
