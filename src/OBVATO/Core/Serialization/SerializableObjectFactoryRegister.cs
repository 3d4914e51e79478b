using System;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Serialization
{
    /// <summary>
    /// Registers how to create an empty T, so that a package naming T can be read back as a T.
    /// </summary>
    public abstract class SerializableObjectFactoryRegister<T> : IRegister where T : SerializableObject
    {
        private readonly Func<T> m_Creator;

        protected SerializableObjectFactoryRegister(Func<T> creator)
        {
            m_Creator = creator;
        }

        public void Register()
        {
            Singleton<SerializableObjectFactory>.Instance.Register(typeof(T), () => m_Creator());
        }
    }
}
