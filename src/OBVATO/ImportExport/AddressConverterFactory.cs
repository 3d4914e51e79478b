/*
 * Supplies AddressConverter instances and registers this factory for the base address contract and
 * both of its subtypes. Each concrete contract needs its own entry because ConverterFactories
 * looks factories up by exact type name.
 */
using OBVATO.DataContracts;
using OBVATO.Utilities;

namespace OBVATO.ImportExport
{
    public class AddressConverterFactory : IConverterFactory
    {
        #region Constructors

        public AddressConverterFactory() { }

        #endregion

        #region IConverterFactory Members

        public IObjectConverter Create(ConverterContext context)
        {
            return new AddressConverter(context);
        }

        public void Register()
        {
            Singleton<ConverterFactories>.Instance.Add(this, typeof(DCAddress));
            Singleton<ConverterFactories>.Instance.Add(this, typeof(DCNorthAmericanAddress));
            Singleton<ConverterFactories>.Instance.Add(this, typeof(DCInternationalAddress));
        }

        #endregion
    }
}
