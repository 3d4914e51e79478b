namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Values are positional: Application is 0, Import is 1 and Migration is 2.
	/// </summary>
	public enum ContextMode
	{
		Application,
		Import,
		Migration,
		/// <summary>A context whose objects are saved as they are: no status hooks run.</summary>
		Immutable,
		/// <summary>A context of the program's own internal work (no status hooks either).</summary>
		Internal,
		/// <summary>A context with the rights of the administrator (the schema migrations).</summary>
		Admin,

		// Other names callers give the same values.
		Regular = Application,
		// Modes the models set around a save (values follow Admin).
		Transaction = 6,
		Batch = 7,
	}

}
