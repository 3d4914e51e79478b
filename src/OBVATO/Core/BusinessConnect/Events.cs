using System;

namespace OBVATO.Core.BusinessConnect
{
	/// <summary>
	/// Event args carrying an authentication response
	/// </summary>
	public class AuthEventArgs : EventArgs
	{
		/// <summary>
		/// Typed as object although the constructor takes an ApiResponse, so readers must cast it
		/// back.
		/// </summary>
		public object Response { get; private set; }

		public AuthEventArgs(ApiResponse response)
		{
			Response = response;
		}
	}
	
	/// <summary>
	/// Event arguments carrying a subscription message
	/// </summary>
	public class SubscriptionEventArgs : EventArgs
	{
		/// <summary>
		/// The subscription message object
		/// </summary>
		public object Message { get; private set; }

		public SubscriptionEventArgs(object message)
		{
			Message = message;
		}
	}
}
