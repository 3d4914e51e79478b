/*
 * Represents one entry in a product's item tree. An item belongs to a Product, may sit under a
 * parent ProductItem, and owns child items, a set of typed prices and two StringData texts. The
 * constructors that take a parent fill in defaults, including one price each for Buy, Service and
 * RentMontly, while the id and attribute constructors leave the loaded state as it is. Saving and
 * deleting handle the two texts before the item row. SyncWithRelatedObject copies related ids into
 * foreign-key attributes and pushes a product id down to child items, and CompareTo orders items
 * by their position in the tree and by DisplayOrder.
 */
using System;
using System.Linq;

using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

using OBVATO.Core.DataAccess;
using OBVATO.Core.CRM.DataAccess;

namespace OBVATO.Core.CRM.DataObjects
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using OBVATO.Core.DataObjects;
    using OBVATO.Utilities.Extensions;

    public class ProductItem : BusinessObject
    {

        private LazyBusinessObject<StringData> m_Description;
        private LazyBusinessObject<StringData> m_TexteSoumission;
        private LazyBusinessObject<Product> m_ProductRef;
        private LazyBusinessObject<ProductItem> m_ParentRef;
        private LazyBusinessObjectCollection<ProductItemCollection> m_ProductItems;
        private LazyBusinessObjectCollection<ProductItemPriceCollection> m_ProductItemPrices;
        private object m_Tag;
        private object m_ExtraContext;

        /// <summary>
        /// Builds a new top-level item under the given product; defaults are assigned before
        /// ProductRef is set.
        /// </summary>
        public ProductItem(Product parent, Context context = null)
            : base(context)
        {
            AssignDefault();
            ProductRef = parent;
        }

        /// <summary>
        /// Builds a new child item that also belongs to the parent's product; a null parent makes
        /// parent.ProductRef throw a NullReferenceException.
        /// </summary>
        public ProductItem(ProductItem parent, Context context = null)
            : base(context)
        {
            AssignDefault();
            ParentRef = parent;
            ProductRef = parent.ProductRef;
        }

        public ProductItem(int internalId, Context context = null)
            : base(internalId, context)
        {
        }

        public ProductItem(JCAttributeCollection attributes, Context context = null)
            : base(attributes, context)
        {
        }

        /// <summary>
        /// Sets the default flags and quantity for a new item; ParentId 0 marks it as a root until
        /// ParentRef is assigned. The three prices are added to the lazily created price
        /// collection, so IsService, IsRecurring and CanBuy find one price of each type.
        /// </summary>
        private void AssignDefault()
        {
            QuantityAllowed = true;
            IsActive = true;
            QuantityInDefaultPlan = 1;
            IncludeInDefaultPlan = true;
            ParentId = 0;
            PJBDiscountAllowed = true;

            ProductItemPrices.Add(new ProductItemPrice(this) { PriceEnumType = ProductItemPriceType.Buy });
            ProductItemPrices.Add(new ProductItemPrice(this) { PriceEnumType = ProductItemPriceType.Service });
            ProductItemPrices.Add(new ProductItemPrice(this) { PriceEnumType = ProductItemPriceType.RentMontly });
        }


        #region Override Methods

        protected override void Initialize()
        {
            base.Initialize();
            m_Description = new LazyBusinessObject<StringData>(Singleton<StringDataCreator>.Instance, this, ProductItemAttributes.DescriptionStringId, true, null);
            m_TexteSoumission = new LazyBusinessObject<StringData>(Singleton<StringDataCreator>.Instance, this, ProductItemAttributes.SoumissionStringId, true, null);
            m_ProductRef = new LazyBusinessObject<Product>(Singleton<ProductCreator>.Instance, this, ProductItemAttributes.ProductId, false, null);
            m_ParentRef = new LazyBusinessObject<ProductItem>(Singleton<ProductItemCreator>.Instance, this, ProductItemAttributes.ProductItemParentId, false, null);

            // Children are found through their ProductItemParentId, and prices through their
            // ProductItemId, both matched against this item.
            m_ProductItems = this.CreateLazyDependency<ProductItemCollection>(Singleton<ProductItemCollectionCreator>.Instance, ProductItemAttributes.ProductItemParentId);
            m_ProductItemPrices = this.CreateLazyDependency<ProductItemPriceCollection>(Singleton<ProductItemPriceCollectionCreator>.Instance, ProductItemPriceAttributes.ProductItemId);
        }

        /// <summary>
        /// Saves the description, then the submission text, then the item, returning the first
        /// non-success status. The description id is written into the attributes before its status
        /// is checked, while the submission text id is written only after a successful save.
        /// </summary>
        public override Status DoSave()
        {
            Status status = Description.DoSave();
            Attributes[ProductItemAttributes.DescriptionStringId] = Description.Id;

            if (status != Status.Success)
                return status;

            status = TexteSoumission.DoSave();
            if (status != Status.Success) return status;

            Attributes[ProductItemAttributes.SoumissionStringId] = TexteSoumission.Id;

            return base.DoSave();
        }

        /// <summary>
        /// Deletes both texts before the item row; if either delete fails, that status is returned
        /// and the item row is kept.
        /// </summary>
        public override Status DoDelete()
        {
            Status status = Description.DoDelete();
            if (status != Status.Success)
                return status;

            status = TexteSoumission.DoDelete();
            if (status != Status.Success) return status;

            return base.DoDelete();
        }
        #endregion

        /// <summary>
        /// Returns an unsaved copy detached from any product or parent, with its own copies of both
        /// texts and of every price. For example, BaseCode "ABC" becomes "ABC-A". Child items in
        /// ProductItems are not copied, and Tag and ExtraContext stay unset because they live
        /// outside the attributes.
        /// </summary>
        public ProductItem Clone()
        {
            ProductItem newObject = new ProductItem(this.Attributes.Clone());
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

            newObject.Attributes[ProductItemAttributes.ProductId] = 0;
            newObject.Attributes[ProductItemAttributes.ProductItemParentId] = 0;
            //
            // Clone dependencies
            //
            newObject.BaseCode = this.BaseCode + "-A";
            newObject.Description = this.Description.Clone();
            newObject.TexteSoumission = this.TexteSoumission.Clone();
            // ToList takes a snapshot of the source prices before iterating. Each cloned price is
            // pointed at the new item, so its foreign key follows the copy.
            foreach (ProductItemPrice item in ProductItemPrices.ToList())
            {
                ProductItemPrice newPrice = item.Clone();
                newPrice.ProductItemRef = newObject;
                newObject.ProductItemPrices.Add(newPrice);
            }
            return newObject;
        }


        #region Accessors

        public string BaseCode
        {
            get { return Attributes[ProductItemAttributes.BaseCode].CastTo<string>(); }
            set { SetAttribute(ProductItemAttributes.BaseCode, value); }
        }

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

        public StringData TexteSoumission
        {
            get
            {
                StringData tmp = m_TexteSoumission.Value;
                if (tmp == null)
                {
                    tmp = new StringData(0, Context);
                    m_TexteSoumission.Value = tmp;
                }
                return tmp;
            }
            internal set
            {
                SetObjectProperty("TexteSoumission", m_TexteSoumission, value);
            }
        }

        public Product ProductRef
        {
            get
            {
                return this.m_ProductRef.Value;
            }
            set
            {
                SetObjectProperty("ProductRef", m_ProductRef, value);
            }
        }

        public int ParentId
        {
            // Convert.ToInt32 turns a null attribute into 0, so an item with no stored parent
            // reads as a root.
            get { return Convert.ToInt32(Attributes[ProductItemAttributes.ProductItemParentId]); }
            set { SetAttribute(ProductItemAttributes.ProductItemParentId, value); }
        }

        public ProductItem ParentRef
        {
            get
            {
                return this.m_ParentRef.Value;
            }
            internal set
            {
                SetObjectProperty("ParentRef", m_ParentRef, value);
            }
        }

        public ProductItemCollection ProductItems
        {
            get
            {
                return this.m_ProductItems.Value;
            }
        }

        public bool QuantityAllowed
        {
            get { return Convert.ToBoolean(Attributes[ProductItemAttributes.IsQtyAllowed]); }
            set { SetAttribute(ProductItemAttributes.IsQtyAllowed, value); }
        }

        public bool IsActive
        {
            get { return Convert.ToBoolean(Attributes[ProductItemAttributes.IsActive]); }
            set { SetAttribute(ProductItemAttributes.IsActive, value); }
        }

        public string Category
        {
            // A direct cast keeps a null attribute as null instead of converting it.
            get { return (string)Attributes[ProductItemAttributes.Category]; }
            set { SetAttribute(ProductItemAttributes.Category, value); }
        }

        public int QuantityInDefaultPlan
        {
            get { return Convert.ToInt32(Attributes[ProductItemAttributes.QtyInDefaultPlan]); }
            set { SetAttribute(ProductItemAttributes.QtyInDefaultPlan, value); }
        }

        public bool IncludeInDefaultPlan
        {
            get { return Convert.ToBoolean(Attributes[ProductItemAttributes.IsIncludedInDefaultPlan]); }
            set { SetAttribute(ProductItemAttributes.IsIncludedInDefaultPlan, value); }
        }

        public ProductItemPriceCollection ProductItemPrices
        {
            get
            {
                return this.m_ProductItemPrices.Value;
            }
        }

        public int DisplayOrder
        {
            get { return Convert.ToInt32(Attributes[ProductItemAttributes.DisplayOrder]); }
            set { SetAttribute(ProductItemAttributes.DisplayOrder, value); }
        }

        public bool PJBDiscountAllowed
        {
            get { return Convert.ToBoolean(Attributes[ProductItemAttributes.PJBDiscountAllowed]); }
            set { SetAttribute(ProductItemAttributes.PJBDiscountAllowed, value); }
        }

        public int GroupWithId
        {
            get { return Attributes[ProductItemAttributes.GroupWithId].CastTo<int>(); }
            set { SetAttribute(ProductItemAttributes.GroupWithId, value); }
        }

        public int HistoryOrder
        {
            get { return Convert.ToInt32(Attributes[ProductItemAttributes.HistoryOrder]); }
            set { SetAttribute(ProductItemAttributes.HistoryOrder, value); }
        }

        /// <summary>
        /// Kept in a plain field rather than in Attributes, so it is not part of the attribute set;
        /// the setter still raises a property change notification.
        /// </summary>
        public object Tag
        {
            get { return m_Tag; }
            set
            {
                m_Tag = value;
                this.NotifyPropertyChanged("Tag");
            }
        }

        public object ExtraContext
        {
            get { return m_ExtraContext; }
            set
            {
                m_ExtraContext = value;
                this.NotifyPropertyChanged("ExtraContext");
            }
        }


        //
        // Helpers
        //
        public bool IsService
        {
            get
            {
                ProductItemPrice buyPrice = ProductItemPrices.FirstOrDefault(x => x.PriceEnumType == ProductItemPriceType.Buy);
                ProductItemPrice serviceprice = ProductItemPrices.FirstOrDefault(x => x.PriceEnumType == ProductItemPriceType.Service);
                // True when a Buy price exists and is active while the Service price is missing or
                // inactive. For example, an active Buy with an inactive Service gives true, and an
                // active Buy with an active Service gives false.
                return buyPrice != null && buyPrice.IsActive && (null == serviceprice || serviceprice.IsActive == false);
            }
        }

        public bool IsRecurring
        {
            get
            {
                ProductItemPrice rentPrice = ProductItemPrices.FirstOrDefault(x => x.PriceEnumType == ProductItemPriceType.RentMontly);
                ProductItemPrice serviceprice = ProductItemPrices.FirstOrDefault(x => x.PriceEnumType == ProductItemPriceType.Service);
                // True as soon as either the monthly rent price or the service price is active;
                // the Buy price plays no part.
                return (rentPrice != null && rentPrice.IsActive) || (serviceprice != null && serviceprice.IsActive);
            }
        }

        public bool CanBuy
        {
            get
            {
                ProductItemPrice buyPrice = ProductItemPrices.FirstOrDefault(x => x.PriceEnumType == ProductItemPriceType.Buy);

                return buyPrice != null && buyPrice.IsActive;
            }
        }
        #endregion

        /// <summary>
        /// Copies the related object's id into the matching foreign key, and any ProductItem passed
        /// here is taken as the parent. Reading Description and TexteSoumission for these checks
        /// creates empty texts if none are linked.
        /// </summary>
        public override void SyncWithRelatedObject(BusinessObject relatedObject, Enum itemAttribute)
        {
            base.SyncWithRelatedObject(relatedObject, itemAttribute);
            if (relatedObject == Description)
            {
                Attributes[ProductItemAttributes.DescriptionStringId] = relatedObject.Id;
            }
            if (relatedObject == TexteSoumission)
            {
                Attributes[ProductItemAttributes.SoumissionStringId] = relatedObject.Id;
            }
            if (relatedObject is ProductItem)
            {
                Attributes[ProductItemAttributes.ProductItemParentId] = relatedObject.Id;
            }
            if (relatedObject is Product)
            {
                Attributes[ProductItemAttributes.ProductId] = relatedObject.Id;
                // A product id is pushed to every child, and each child's override passes it on to
                // its own children, so the whole subtree follows.
                foreach (var item in ProductItems)
                {
                    item.SyncWithRelatedObject(relatedObject, ProductItemAttributes.ProductId);
                }
            }
        }

        /// <summary>
        /// Orders items for a tree display: a parent sorts before its descendants, and siblings
        /// sort by DisplayOrder with higher values first, then by ascending Id. Items in different
        /// branches are compared by climbing to ancestors until both sides share a parent. A null
        /// value throws.
        /// </summary>
        public int CompareTo(ProductItem value)
        {
            if (Id == value.Id)
                return 0;

            int thisParentId = ParentId;
            int itemParentId = value.ParentId;

            if (thisParentId == itemParentId)       // meme niveau
            {
                // Negating the result puts the larger DisplayOrder first. With 5 against 2,
                // 5.CompareTo(2) is 1, so the method returns -1.
                if (DisplayOrder == value.DisplayOrder)
                    return Id.CompareTo(value.Id);
                else
                    return -this.DisplayOrder.CompareTo(value.DisplayOrder);
            }
            else if (thisParentId == 0)          // this = root parent
            {
                // Here this is a root. If value is not its direct child, value's parent is
                // compared instead, repeating until a direct child is found or value climbs to a
                // root, which is then handled as a sibling.
                if (itemParentId == Id)        // this est le parent de item
                    return -1;
                else
                    return CompareTo(value.ParentRef);
            }
            else if (itemParentId == 0)      // item = root parent
            {
                // The mirror case: value is a root, so this climbs through its parents until the
                // two meet.
                if (thisParentId == value.Id)
                    return 1;
                else
                    return ParentRef.CompareTo(value);
            }
            else
            {
                // Only the deeper side climbs, so that items at different depths meet at the
                // same level.
                if (thisParentId == value.Id)
                    return 1;
                if (itemParentId == Id)
                    return -1;
                int thisDepth = GetDepth();
                int valueDepth = value.GetDepth();
                if (thisDepth > valueDepth)
                    return ParentRef.CompareTo(value);
                if (thisDepth < valueDepth)
                    return CompareTo(value.ParentRef);
                // At equal depth with different parents, both sides climb one level at once, so
                // items in separate branches are ordered by their parents.
                return ParentRef.CompareTo(value.ParentRef);
            }
        }

        /// <summary>
        /// Counts parent hops up to the root: a root gives 0, and a child of a child of a root
        /// gives 2. Each hop loads ParentRef, and the loop ends only at an item whose ParentId is
        /// 0.
        /// </summary>
        private int GetDepth()
        {
            int depth = 0;
            for (ProductItem item = this; item.ParentId != 0; item = item.ParentRef)
                depth++;
            return depth;
        }

        //
        // Overrides
        //
        internal override DataAccessBase GetDAInstance()
        {
            // Returns a new data-access object on the item's context storage on each call.
            return new DAProductItem(this.Context.Storage);
        }

        Logger m_logger;
        private Logger Log
        {
            get
            {
                if (null == m_logger)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.ProductItem");
                return m_logger;
            }
        }
    }
}
