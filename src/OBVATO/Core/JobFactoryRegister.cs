/*
 * Provides a generic registration helper that, when Register is called, hands a typed job factory
 * to JobFactories under a type key.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core
{
    public abstract class JobFactoryRegister<T> : IRegister
        where T : Job
    {
        private Func<JobDef, T> m_factoryFunction;
        private string m_Type;

        public JobFactoryRegister(string type, Func<JobDef, T> factoryFunction)
        {
            this.m_factoryFunction = factoryFunction;
            this.m_Type = type;
        }

        /// <summary>
        /// The key defaults to T's namespace-qualified name, and a JobDef's Type must equal that
        /// string for JobFactories to build it.
        /// </summary>
        public JobFactoryRegister(Func<JobDef, T> factoryFunction) : this(typeof(T).FullName, factoryFunction) { }

        public void Register()
        {
            Singleton<JobFactories>.Instance.Register(m_Type, m_factoryFunction);
        }
    }
}
