namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Values are positional: Application is 0, Import is 1 and Migration is 2.
	/// </summary>
	public enum ContextMode
	{
		Application,
		Import,
		Migration
	}

}
