	/*
	 * Builds IntervenorRelationConverter instances for a context and registers itself as the
	 * factory for DCIntervenorRelation.
	 */
	using OBVATO.Utilities;
	using OBVATO.DataContracts;
namespace OBVATO.ImportExport
{
	public class IntervenorRelationConverterFactory : IConverterFactory
	{
		public IObjectConverter Create(ConverterContext context)
		{
			return new IntervenorRelationConverter(context);
		}

		public void Register()
		{
			Singleton<ConverterFactories>.Instance.Add(this, typeof(DCIntervenorRelation));
		}
	}
}
