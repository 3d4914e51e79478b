/*
 * Holds one price amount for a product item within a price list, along with its price type and a
 * lock flag, all read and written through the inherited attribute collection. The product item and
 * price list are resolved on demand through lazy references keyed by the ProductItemId and
 * PriceListId attributes, so each Id property and its matching object property describe the same
 * link. Clone produces an unsaved copy that keeps the value, the type and both foreign keys but
 * drops identity, tracking data and the lock.
 */
using System;
using System.Windows.Threading;

using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Events;
using OBVATO.Utilities.Logging;

using OBVATO.Core.DataAccess;
using OBVATO.Core.CRM.DataAccess;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.CRM.DataObjects
{
    public class PriceValue : BusinessObject
    {
        Logger m_logger;
        /// <summary>
        /// Lazy link built in Initialize; it resolves the ProductItem whose id is stored in the
        /// ProductItemId attribute, and ProductItemRef reads and assigns through it.
        /// </summary>
        private LazyBusinessObject<ProductItem> m_ProductItemRef;
        private LazyBusinessObject<PriceList> m_PriceListRef;

        public PriceValue()
            : this(0)
        {
        }

        public PriceValue(int internalId, Context context = null)
            : base(internalId, context)
        {
        }

        public PriceValue(JCAttributeCollection attributes, Context context = null)
            : base(attributes, context)
        {
        }

        /// <summary>
        /// Creates the logger on first use and reuses it for the life of this instance.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (null == m_logger)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.PriceValue");
                return m_logger;
            }
        }

        /// <summary>
        /// Returns a fresh data-access object bound to this object's context storage on every call.
        /// </summary>
        internal override DataAccessBase GetDAInstance()
        {
            return new DAPriceValue(this.Context.Storage);
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_ProductItemRef = new LazyBusinessObject<ProductItem>(Singleton<ProductItemCreator>.Instance, this, PriceValueAttributes.ProductItemId, false, null);
            m_PriceListRef = new LazyBusinessObject<PriceList>(Singleton<PriceListCreator>.Instance, this, PriceValueAttributes.PriceListId, false, null);
        }

        #region Accessors

        /// <summary>
        /// Starts from a copy of the attribute collection, so the copy keeps Value, PriceType,
        /// ProductItemId and PriceListId. Id 0 and IsNew let a later save treat it as a new row,
        /// and the tracking fields are cleared. The copy is unlocked whatever the source's state.
        /// </summary>
        public PriceValue Clone()
        {
            PriceValue newObject = new PriceValue(this.Attributes.Clone());
            newObject.IsNew = true;
            //
            // Reset dynamic attributes
            //
            newObject.Attributes[StandardAttributes.Id] = 0;
            newObject.Attributes[TrackingAttributes.CreationDate] = null; 
            newObject.Attributes[TrackingAttributes.CreationUser] = null; 
            newObject.Attributes[TrackingAttributes.ModificationDate] = null;
            newObject.Attributes[TrackingAttributes.ModificationUser] = null;
            newObject.Attributes[TrackingAttributes.Version] = null;

            newObject.IsLocked = false;
            return newObject;
        }

        public double Value
        {
            get { return Attributes[PriceValueAttributes.Value].CastTo<double>(); }
            set { SetAttribute(PriceValueAttributes.Value, value); }
        }


        public ProductItem ProductItemRef
        {
            get
            {
                return this.m_ProductItemRef.Value;
            }
            internal set
            {
                SetObjectProperty("ProductItemRef", m_ProductItemRef, value);
            }
        }

        public Int32 ProductItemId
        {
            get { return Attributes[PriceValueAttributes.ProductItemId].CastTo<Int32>(); }
            set { SetAttribute(PriceValueAttributes.ProductItemId, value); }
        }

        public PriceList PriceListRef
        {
            get
            {
                return this.m_PriceListRef.Value;
            }
            set
            {
                SetObjectProperty("PriceListRef", m_PriceListRef, value);
            }
        }

        public Int32 PriceListId
        {
            get { return Attributes[PriceValueAttributes.PriceListId].CastTo<Int32>(); }
            set { SetAttribute(PriceValueAttributes.PriceListId, value); }
        }

        public ProductItemPriceType PriceType
        {
            get { return Attributes[PriceValueAttributes.PriceType].CastTo<ProductItemPriceType>(); }
            set { SetAttribute(PriceValueAttributes.PriceType, value); }
        }
        //
        // Non-persistent attributes
        //
        public bool IsLocked
        {
            get { return Attributes[PriceValueAttributes.IsLocked].CastTo<bool>(); }
            set { SetAttribute(PriceValueAttributes.IsLocked, value); }
        }

        #endregion

    }
}
