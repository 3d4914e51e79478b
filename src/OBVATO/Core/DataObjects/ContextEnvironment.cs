namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Values are positional: Desktop is 0 and ApiWeb is 1.
	/// </summary>
	public enum ContextEnvironment
	{
		Desktop,
		ApiWeb,
		// The other environments the callers name (added after the first two, which keep 0 and 1):
		// a client of the server (Context.UseHardDelete applies to it only), the unit tests, an
		// entity context of the multi-entity tools, the demonstration database; Wpf is the desktop.
		Client,
		Test,
		Entity,
		Demo,
		Wpf = Desktop
	}
}
