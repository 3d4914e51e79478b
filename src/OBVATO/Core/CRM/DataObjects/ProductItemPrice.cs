/*
 * Represents one price entry of a product item as a business object whose fields live in an
 * attribute collection. The product item and an intervention activity definition are exposed as
 * lazily resolved references keyed by their id attributes. A new entry built from a product item
 * defaults to an active Buy price, while existing entries load by id or from an attribute set.
 * Clone gives an unsaved copy detached from its stored identity and its product item, and
 * persistence goes through the data-access object from GetDAInstance.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

using OBVATO.Core.CRM.DataAccess;

namespace OBVATO.Core.CRM.DataObjects
{
    public class ProductItemPrice : BusinessObject
    {
        /// <summary>
        /// Used for new entries: it links the owning item and sets the Buy type and active flag, so
        /// these attributes are filled before the first save.
        /// </summary>
        public ProductItemPrice(ProductItem itemref, Context context = null) : base(context)
        {
            ProductItemRef = itemref;
            PriceEnumType = ProductItemPriceType.Buy;
            IsActive = true;
        }
        public ProductItemPrice(int internalId, Context context = null) : base(internalId, context){}
        public ProductItemPrice(JCAttributeCollection attributes, Context context = null) : base(attributes, context){}

        /// <summary>
        /// Builds the two lazy references, each tied to the attribute that holds its id;
        /// ProductItemRef and InterventionRef read and write through these holders.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            m_ProductItemRef = new LazyBusinessObject<ProductItem>(Singleton<ProductItemCreator>.Instance, this, ProductItemPriceAttributes.ProductItemId);
            m_InterventionRef = new LazyBusinessObject<ActivityDefinition>(Singleton<ActivityDefinitionCachedCreator>.Instance, this, ProductItemPriceAttributes.InterventionId);
        }

        /// <summary>
        /// Copies every attribute, marks the copy new and clears the id and tracking fields so it
        /// is treated as an unsaved record. ProductItemId becomes 0, so the copy belongs to no item
        /// until ProductItemRef is set, while InterventionId is kept.
        /// </summary>
        public ProductItemPrice Clone()
        {
            var clone = new ProductItemPrice(Attributes.Clone());
            clone.IsNew = true;
            clone.Attributes[StandardAttributes.Id] = 0;
            clone.Attributes[TrackingAttributes.DateCreated] = null;
            clone.Attributes[TrackingAttributes.CreatedBy] = null;
            clone.Attributes[TrackingAttributes.RowVersion] = null;
            clone.Attributes[TrackingAttributes.DateModified] = null;
            clone.Attributes[TrackingAttributes.ModifiedBy] = null;
            clone.Attributes[ProductItemPriceAttributes.ProductItemId] = 0;
            return clone;
        }

        #region Properties
        public ProductItem ProductItemRef
        {
            get
            {
                return m_ProductItemRef.Value;
            }
            internal set
            {
                SetObjectProperty<ProductItem>("ProductItemRef", m_ProductItemRef, value);
            }
        }
        public bool IsActive
        {
            get
            {
                // Convert.ToBoolean reads a null attribute as false.
                return Convert.ToBoolean(Attributes[ProductItemPriceAttributes.IsActive]);
            }
            set
            {
                SetAttribute(ProductItemPriceAttributes.IsActive, value, "IsActive");
            }
        }
        public ProductItemPriceType PriceEnumType
        {
            get
            {
                // Direct cast rather than Convert, so the stored value must already be this enum
                // or its boxed underlying type.
                return (ProductItemPriceType)Attributes[ProductItemPriceAttributes.PriceType];
            }
            set
            {
                SetAttribute(ProductItemPriceAttributes.PriceType, value, "PriceEnumType");
            }
        }
        public int InterventionId
        {
            get
            {
                // A null attribute reads as 0.
                return Convert.ToInt32(Attributes[ProductItemPriceAttributes.InterventionId]);
            }
            set
            {
                SetAttribute(ProductItemPriceAttributes.InterventionId, value, "InterventionId");
            }
        }
        public ActivityDefinition InterventionRef
        {
            get
            {
                return m_InterventionRef.Value;
            }
            internal set
            {
                SetObjectProperty<ActivityDefinition>("InterventionRef", m_InterventionRef, value);
            }
        }
        #endregion
        #region Framework private
        internal override DataAccessBase GetDAInstance()
        {
            return new DAProductItemPrice(Context.Storage);
        }
        /// <summary>
        /// Created on first read and cached in m_logger.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.ProductItemPrice");
                return m_logger;
            }
        }
        #endregion
        #region members
        LazyBusinessObject<ProductItem> m_ProductItemRef;
        LazyBusinessObject<ActivityDefinition> m_InterventionRef;

        Logger m_logger;
        #endregion
    }
}
