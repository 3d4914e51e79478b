/*
 * Describes one product update as a business object: the product key it belongs to, its major and
 * full version strings, a file name and whether it is public. Each property maps to a
 * ProductUpdateAttributes key in the inherited attribute collection. Getters convert through
 * CastTo and setters go through SetAttribute. Version strings are kept as plain text and are not
 * parsed here. Storage is reached through the DAProductUpdate object from GetDAInstance.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.Licensing.DataObjects
{
    public class ProductUpdate : BusinessObject
    {
        private Logger m_logger;

        public ProductUpdate(Context context = null) : this(0, context)
        { }
        public ProductUpdate(int internalId, Context context = null) : base(internalId, context)
        { }
        public ProductUpdate(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        { }
 
        /// <summary>
        /// The logger is fetched on first use and cached in m_logger. The category string passed in
        /// is the one this class's log output appears under.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.Licensing.DataObjects.ProductUpdateInfo");
                return m_logger;
            }
        }
 
        internal override DataAccessBase GetDAInstance()
        {
            return new OBVATO.Core.Licensing.DataAccess.DAProductUpdate(Context.Storage);
        }
 
        protected override void Initialize()
        {
            base.Initialize();
        }
 
        public string ProductKey
        {
            get { return Attributes[ProductUpdateAttributes.ProductKey].CastTo<string>(); }
            set { SetAttribute(ProductUpdateAttributes.ProductKey, value); }
        }
        public string MajorVersion
        {
            get { return Attributes[ProductUpdateAttributes.MajorVersion].CastTo<string>(); }
            set { SetAttribute(ProductUpdateAttributes.MajorVersion, value); }
        }
        public string FullVersion
        {
            get { return Attributes[ProductUpdateAttributes.FullVersion].CastTo<string>(); }
            set { SetAttribute(ProductUpdateAttributes.FullVersion, value); }
        }
        public string Filename
        {
            get { return Attributes[ProductUpdateAttributes.Filename].CastTo<string>(); }
            set { SetAttribute(ProductUpdateAttributes.Filename, value); }
        }
        /// <summary>
        /// Read through CastTo&lt;bool&gt;, so the stored attribute value is converted to a boolean
        /// on every get.
        /// </summary>
        public bool IsPublic
        {
            get { return Attributes[ProductUpdateAttributes.IsPublic].CastTo<bool>(); }
            set { SetAttribute(ProductUpdateAttributes.IsPublic, value); }
        }
    }
}
