/*
 * Creates a ContactConverter for a given context and, on Register, adds itself to the shared
 * factory registry keyed by DCContact, so conversions of that type find it.
 */
using OBVATO.DataContracts;
using OBVATO.Utilities;

namespace OBVATO.ImportExport
{
    public class ContactConverterFactory : IConverterFactory
    {
        #region Constructors
        public ContactConverterFactory()
        {
        }
        #endregion

        #region Methods
        public IObjectConverter Create(ConverterContext context)
        {
            return new ContactConverter(context);
        }

        public void Register()
        {
            Singleton<ConverterFactories>.Instance.Add(this, typeof(DCContact));
        }
        #endregion

    }
}
