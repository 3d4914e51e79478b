	/*
	 * Builds KeywordConverter instances for a context and registers itself as the factory for
	 * DCKeyword.
	 */
	using OBVATO.Utilities;
	using OBVATO.DataContracts;
namespace OBVATO.ImportExport
{
	public class KeywordConverterFactory : IConverterFactory
	{
		public IObjectConverter Create(ConverterContext context)
		{
			return new KeywordConverter(context);
		}

		public void Register()
		{
			Singleton<ConverterFactories>.Instance.Add(this, typeof(DCKeyword));
		}
	}
}
