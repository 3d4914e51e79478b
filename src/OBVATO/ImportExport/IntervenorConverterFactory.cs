	/*
	 * Builds IntervenorConverter instances for a context and registers itself as the factory for
	 * DCIntervenor.
	 */
	using OBVATO.Utilities;
	using OBVATO.DataContracts;
namespace OBVATO.ImportExport
{
	public class IntervenorConverterFactory : IConverterFactory
	{
		public IObjectConverter Create(ConverterContext context)
		{
			return new IntervenorConverter(context);
		}

		public void Register()
		{
			Singleton<ConverterFactories>.Instance.Add(this, typeof(DCIntervenor));
		}
	}
}
