/*
 * Supplies ClassificationItemConverter instances and registers this factory under the
 * DCClassificationItem contract type in the shared converter registry.
 */
using OBVATO.DataContracts;
using OBVATO.Utilities;

namespace OBVATO.ImportExport
{
    public class ClassificationItemConverterFactory : IConverterFactory
    {
        #region Constructors

        public ClassificationItemConverterFactory() { }

        #endregion

        #region IConverterFactory Members

        public IObjectConverter Create(ConverterContext context)
        {
            return new ClassificationItemConverter(context);
        }

        public void Register()
        {
            Singleton<ConverterFactories>.Instance.Add(this, typeof(DCClassificationItem));
        }

        #endregion
    }
}
