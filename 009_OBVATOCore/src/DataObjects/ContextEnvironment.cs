namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Values are positional: Desktop is 0 and ApiWeb is 1.
	/// </summary>
	public enum ContextEnvironment
	{
		Desktop,
		ApiWeb
	}
}
