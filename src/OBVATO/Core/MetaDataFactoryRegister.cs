using System;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core
{
    /// <summary>
    /// Registers how to create an empty T, so that JSON naming T can be read back as a T. Each
    /// metadata type has one subclass with a parameterless constructor, run at start (IRegister).
    /// </summary>
    public abstract class MetaDataFactoryRegister<T> : IRegister where T : BaseMetaData
    {
        private readonly Func<T> m_Creator;

        protected MetaDataFactoryRegister(Func<T> creator)
        {
            m_Creator = creator;
        }

        public void Register()
        {
            Singleton<MetaDataFactory>.Instance.Register(typeof(T), () => m_Creator());
        }
    }
}
