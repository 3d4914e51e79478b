	/*
	 * Builds PropertyConverter instances for a context and registers itself as the factory for
	 * DCProperty.
	 */
	using OBVATO.Utilities;
	using OBVATO.DataContracts;
namespace OBVATO.ImportExport
{
	public class PropertyConverterFactory : IConverterFactory
	{
		public IObjectConverter Create(ConverterContext context)
		{
			return new PropertyConverter(context);
		}

		public void Register()
		{
			Singleton<ConverterFactories>.Instance.Add(this, typeof(DCProperty));
		}
	}
}
