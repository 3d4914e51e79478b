	/*
	 * Builds NoteConverter instances for a context and registers itself as the factory for DCNote.
	 */
	using OBVATO.Utilities;
	using OBVATO.DataContracts;
namespace OBVATO.ImportExport
{
	public class NoteConverterFactory : IConverterFactory
	{
		public IObjectConverter Create(ConverterContext context)
		{
			return new NoteConverter(context);
		}
		public void Register()
		{
			Singleton<ConverterFactories>.Instance.Add(this, typeof(DCNote));
		}
	}
}
