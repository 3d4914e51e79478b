/*
 * Creates an IdNumberConverter for a given context and, on Register, adds itself to the shared
 * factory registry keyed by DCIdNumber, so conversions of that type find it.
 */
using OBVATO.DataContracts;
using OBVATO.Utilities;

namespace OBVATO.ImportExport
{
    public class IdNumberConverterFactory : IConverterFactory
    {
        #region Constructors
        public IdNumberConverterFactory()
        {
        }
        #endregion

        #region Methods
        public IObjectConverter Create(ConverterContext context)
        {
            return new IdNumberConverter(context);
        }
        #endregion

        public void Register()
        {
            Singleton<ConverterFactories>.Instance.Add(this, typeof(DCIdNumber));
        }
    }
}
