using OBVATO.Core.DataObjects;
using OBVATO.Core.Utils;
using OBVATO.Utilities;
using System;

namespace OBVATO.Core
{
    /// <summary>
    /// Represents a registration of classes that implement IExternalService
    /// </summary>
    /// <typeparam name="T">A class that implements the interface IExternalService</typeparam>
    public abstract class ExternalServiceRegister<T>: IRegister where T:IExternalService
    {
        /// <summary>
        /// Kept until Register is called; it is not invoked here.
        /// </summary>
        private Func<IExternalService> m_Creator;

        /// <summary>
        /// Initializes an instance of type ExternalServiceRegister
        /// </summary>
        /// <param name="creator">The Create function of the external service</param>
        public ExternalServiceRegister(Func<IExternalService> creator)
        {
            this.m_Creator = creator;
        }

        /// <summary>
        /// Registers a singleton type as an external service
        /// </summary>
        public void Register()
        {
            // Services are keyed by the full type name of T, so two registers for the same T add
            // the same key.
            Singleton<ExternalServiceManager>.Instance.Add(typeof(T).FullName, m_Creator);
        }
    }
}
