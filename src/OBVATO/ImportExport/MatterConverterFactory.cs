	/*
	 * Builds MatterConverter instances for a context and registers itself as the factory for
	 * DCMatter.
	 */
	using OBVATO.Utilities;
	using OBVATO.DataContracts;
namespace OBVATO.ImportExport
{
	public class MatterConverterFactory : IConverterFactory
	{
		public IObjectConverter Create(ConverterContext context)
		{
			return new MatterConverter(context);
		}
		public void Register()
		{
			Singleton<ConverterFactories>.Instance.Add(this, typeof(DCMatter));
		}
	}
}
