/*
 * Maps bucket definition type names to functions that turn a BucketDefinition into an IBucket.
 * Each BucketFactoryRegister subclass carries one type name and one function, and its Register
 * call adds them to the BucketFactories singleton. Create then picks the function by the
 * definition's MetaDataType. A definition whose type was never registered yields null and logs an
 * error.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Interface;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;

namespace OBVATO.JaltetroBucket
{
    public class BucketFactories : Singleton<BucketFactories>
    {
        #region members
        private Dictionary<string, Func<BucketDefinition, IBucket>> m_Creators;
        #endregion

        #region logger
        private Logger m_logger;
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("BucketFactories");
                return m_logger;
            }
        }
        #endregion

        #region Lifetime
        private BucketFactories()
        {
            m_Creators = new Dictionary<string, Func<BucketDefinition, IBucket>>();
        }
        #endregion

        #region IBucketFactory
        public IBucket Create(BucketDefinition bucketDef)
        {
            using (MethodLogger methodLogger = LoggerHelper.CreateMethodLogger(Log, nameof(Create)))
            {
                if (bucketDef == null) return null;

                // The lookup key is the definition's MetaDataType, so it must match a type name
                // given to Register exactly.
                if (!m_Creators.ContainsKey(bucketDef.MetaDataType))
                {
                    methodLogger.Error("There is no bucket factory that matches definition of type {0}!", bucketDef.MetaDataType);
                    return null;
                }
            }
            // The creator is invoked after the method logger scope has closed, once the null and
            // registration checks have passed.
            return m_Creators[bucketDef.MetaDataType](bucketDef);
        }
        #endregion

        #region Register
        public void Register(string bucketDefTypeName, Func<BucketDefinition, IBucket> factory)
        {
            // Registering a name again replaces the earlier function rather than failing.
            m_Creators[bucketDefTypeName] = factory;
        }
        #endregion
    }

    /// <summary>
    /// The class constraint lets a Func&lt;BucketDefinition, T&gt; be passed where a
    /// Func&lt;BucketDefinition, IBucket&gt; is expected, because delegate variance applies only to
    /// reference types.
    /// </summary>
    public abstract class BucketFactoryRegister<T> : IRegister where T : class, IBucket
    {
        #region Members
        private Func<BucketDefinition, T> m_factoryFunction;
        string m_Type;
        #endregion

        #region Lifetime
        public BucketFactoryRegister(string type, Func<BucketDefinition, T> factoryFunction)
        {
            m_factoryFunction = factoryFunction;
            m_Type = type;
        }
        #endregion

        #region IRegister
        public void Register()
        {
            // Nothing is registered until this method is called; the constructor only stores the
            // name and function.
            Singleton<BucketFactories>.Instance.Register(m_Type, m_factoryFunction);
        }
        #endregion
    }

}
