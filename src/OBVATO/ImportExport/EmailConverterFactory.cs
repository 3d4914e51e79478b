	/*
	 * Builds EmailConverter instances for a context and registers itself as the factory for
	 * DCEmail.
	 */
	using OBVATO.Utilities;
	using OBVATO.DataContracts;
namespace OBVATO.ImportExport
{
	public class EmailConverterFactory : IConverterFactory
	{
		public IObjectConverter Create(ConverterContext context)
		{
			return new EmailConverter(context);
		}

		public void Register()
		{
			Singleton<ConverterFactories>.Instance.Add(this, typeof(DCEmail));
		}
	}
}
