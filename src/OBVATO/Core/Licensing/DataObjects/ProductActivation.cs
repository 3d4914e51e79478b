/*
 * Holds one product activation record as a business object: its external id, product key and
 * activation date. The values live in the inherited attribute collection under
 * ProductActivationAttributes keys. Getters convert them with CastTo and setters write them
 * through SetAttribute. Persistence goes through the DAProductActivation object that GetDAInstance
 * builds on the context's storage.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.Licensing.DataObjects
{
    public class ProductActivation : BusinessObject
    {
        private Logger m_logger;

        public ProductActivation(Context context = null) : this(0, context)
        { }
        public ProductActivation(int internalId, Context context = null) : base(internalId, context)
        { }
        public ProductActivation(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        { }
 
        /// <summary>
        /// The logger is created on first access and then reused, so none is fetched until
        /// something logs.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.Licensing.DataObjects.ProductActivation");
                return m_logger;
            }
        }
 
        /// <summary>
        /// Each call builds a fresh data access object bound to the current Context's storage, so
        /// the storage in effect at call time is used.
        /// </summary>
        internal override DataAccessBase GetDAInstance()
        {
            return new OBVATO.Core.Licensing.DataAccess.DAProductActivation(Context.Storage);
        }
 
        protected override void Initialize()
        {
            base.Initialize();
        }
 
        public int ExternalId
        {
            get { return Attributes[ProductActivationAttributes.ExternalId].CastTo<int>(); }
            set { SetAttribute(ProductActivationAttributes.ExternalId, value); }
        }
        public string ProductKey
        {
            get { return Attributes[ProductActivationAttributes.ProductKey].CastTo<string>(); }
            set { SetAttribute(ProductActivationAttributes.ProductKey, value); }
        }
        public DateTime ActivationDate
        {
            get { return Attributes[ProductActivationAttributes.ActivationDate].CastTo<DateTime>(); }
            set { SetAttribute(ProductActivationAttributes.ActivationDate, value); }
        }
    }
}
