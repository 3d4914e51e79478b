/*
 * Represents a product with a base code, a description stored as a separate StringData object, and
 * the collection of product items whose ProductId points back to it. Saving and deleting handle
 * the description first and only then the product row, stopping at the first failure. Because of
 * that order, the product's DescriptionStringId is filled in from a description that already has
 * an id.
 */
using OBVATO.Core.CRM.DataAccess;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Collections;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.CRM.DataObjects
{
    public class Product : BusinessObject
    {
        private LazyBusinessObject<StringData> m_Description;
        private LazyBusinessObjectCollection<ProductItemCollection> m_ProductItems;

        #region Constructors

        public Product()
            : this(0)
        {
        }

        public Product(int internalId, Context context = null)
            : base(internalId, context)
        {
        }

        public Product(JCAttributeCollection attributes, Context context = null)
            : base(attributes, context)
        {
        }

        #region Override Methods
        internal override DataAccessBase GetDAInstance()
        {
            return new DAProduct(this.Context.Storage);
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Description = new LazyBusinessObject<StringData>(Singleton<StringDataCreator>.Instance, this, ProductAttributes.DescriptionStringId, true, null);
            // Items are loaded lazily by matching their ProductId attribute against this product.
            m_ProductItems = this.CreateLazyDependency<ProductItemCollection>(Singleton<ProductItemCollectionCreator>.Instance, ProductItemAttributes.ProductId);
        }

        /// <summary>
        /// If the description save fails, its status is returned and the product itself is not
        /// saved. The description id is copied in only after its save, so a new description has a
        /// real id before the product row that references it is written.
        /// </summary>
        public override Status DoSave()
        {
            Status status = Description.DoSave();

            if (status != Status.Success)
                return status;

            Attributes[ProductAttributes.DescriptionStringId] = Description.Id;
            return base.DoSave();
        }

        /// <summary>
        /// Deletes the description first; on failure the product row is left in place and that
        /// status is returned.
        /// </summary>
        public override Status DoDelete()
        {
            Status status = Description.DoDelete();

            if (status != Status.Success)
                return status;

            return base.DoDelete();
        }
        #endregion
        #endregion

        #region Accessors

        public string BaseCode
        {
            get { return (string)Attributes[ProductAttributes.BaseCode]; }
            set { SetAttribute(ProductAttributes.BaseCode, value); }
        }

        /// <summary>
        /// Never returns null: when no description is linked, an empty StringData with id 0 is
        /// created and stored in the lazy link, so DoSave and DoDelete always have an object to
        /// work on.
        /// </summary>
        public StringData Description
        {
            get
            {
                StringData tmp = m_Description.Value;
                if (tmp == null)
                {
                    tmp = new StringData(0, Context);
                    m_Description.Value = tmp;
                }
                return tmp;
            }
            internal set
            {
                SetObjectProperty("Description", m_Description, value);
            }
        }

        public ProductItemCollection ProductItems
        {
            get
            {
                return this.m_ProductItems.Value;
            }
        }
        #endregion

        Logger m_logger;
        private Logger Log
        {
            get
            {
                if (null == m_logger)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Product");
                return m_logger;
            }
        }

    }
}
