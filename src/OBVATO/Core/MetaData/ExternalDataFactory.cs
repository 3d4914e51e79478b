/*
 * Registers a factory that builds empty ExternalData metadata instances.
 */
namespace OBVATO.Core.MetaData
{
	public class ExternalDataFactory: MetaDataFactoryRegister<ExternalData>
	{
		public ExternalDataFactory() : base(() => new ExternalData())
		{
		}
	}
}
