/*
 * Creates a new PhoneConverter bound to the given context, and registers this factory with the
 * shared ConverterFactories under the DCPhone type.
 */
using OBVATO.DataContracts;
using OBVATO.Utilities;

namespace OBVATO.ImportExport
{
    public class PhoneConverterFactory : IConverterFactory
    {
        public PhoneConverterFactory()
        {
        }

        public IObjectConverter Create(ConverterContext context)
        {
            // A fresh converter per call matters because the base class keeps the contract being
            // converted in a field.
            return new PhoneConverter(context);
        }

        public void Register()
        {
            var factories = Singleton<ConverterFactories>.Instance;
            factories.Add(this, typeof(DCPhone));
        }
    }
}
