namespace OBVATO.Core.DataObjects
{
	// Events will be triggered in classes that inherits from SessionObject
	public enum EventHookDefAttributes
	{
		/// <summary>
		/// HookDefinitions holds the hooks run for the event named in EventName.
		/// </summary>
		EventName,
		HookDefinitions
	}
}
