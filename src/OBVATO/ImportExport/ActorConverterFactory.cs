/*
 * Supplies ActorConverter instances to the converter registry and registers this factory for the
 * generic, physical and moral actor contract types, so a lookup by any of the three yields it.
 */
using OBVATO.DataContracts;
using OBVATO.Utilities;

namespace OBVATO.ImportExport
{
    public class ActorConverterFactory : IConverterFactory
    {
        #region Constructors

        public ActorConverterFactory() { }

        #endregion

        #region IConverterFactory Members

        /// <summary>
        /// This is virtual so a derived factory can return another converter;
        /// ConverterFactories.Add lets a derived factory replace this one for the same contract
        /// types.
        /// </summary>
        public virtual IObjectConverter Create(ConverterContext context)
        {
            return new ActorConverter(context);
        }

        public void Register()
        {
            Singleton<ConverterFactories>.Instance.Add(this, typeof(DCActor));
            Singleton<ConverterFactories>.Instance.Add(this, typeof(DCPhysicalActor));
            Singleton<ConverterFactories>.Instance.Add(this, typeof(DCMoralActor));
        }

        #endregion
    }
}
