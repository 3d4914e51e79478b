/*
 * Holds a dated set of price values for one product, with a lazily loaded product reference and a
 * dependent collection of price values linked by price list id. Description must be non-empty to
 * validate and doubles as the display name. Clone produces the next list in sequence, starting
 * after this one ends and carrying copies of every price value.
 */
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.CRM.DataAccess;
using OBVATO.Core.Exceptions;


namespace OBVATO.Core.CRM.DataObjects
{
    public class PriceList : BusinessObject
    {
        private Logger m_logger;
        private LazyBusinessObject<Product> m_ProductRef;
        private LazyBusinessObjectCollection<PriceValueCollection> m_PriceValues;

        public PriceList()
            : this(0, null)
        {

        }

        public PriceList(int internalId, Context context = null)
            : base(internalId, context)
        {
        }

        public PriceList(JCAttributeCollection attributes, Context context = null)
            : base(attributes, context)
        {

        }

        Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.PriceList");
                return m_logger;
            }
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAPriceList(Context.Storage);
        }

        protected override void Initialize()
        {
            base.Initialize();
            // The product is resolved from the ProductId attribute when first read.
            m_ProductRef = new LazyBusinessObject<Product>(Singleton<ProductCreator>.Instance, this, PriceListAttributes.ProductId);
            // Price values are the ones whose PriceListId points to this list.
            m_PriceValues = CreateLazyDependency(Singleton<PriceValueCollectionCreator>.Instance, PriceValueAttributes.PriceListId);
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            // Validation fails with the given message when Description is empty.
            ValidationManager.Register("Description", x => ValidationManager.ValidateStringNotEmpty(this.Description, "La description est vide", x));
        }


        public override Status DoSave()
        {
            return base.DoSave();
        }

        /// <summary>
        /// Builds an unsaved copy with id and tracking data cleared and moves its dates on to a new
        /// period.
        /// </summary>
        public PriceList Clone()
        {
            PriceList item = new PriceList(Attributes.Clone(), null);
            item.IsNew = true;
            item.Attributes[StandardAttributes.InternalId] = 0;
            item.Attributes[TrackingAttributes.CreationTime] = null;
            item.Attributes[TrackingAttributes.CreationUserId] = null;
            item.Attributes[TrackingAttributes.RowVersion] = null;
            item.Attributes[TrackingAttributes.ModificationTime] = null;
            item.Attributes[TrackingAttributes.ModificationUserId] = null;

            // The copy starts the day after this list ends, so the periods follow each other. An
            // open-ended list gives a start three months from today.
            if (EndDate != null)
                item.StartDate = EndDate.Value.AddDays(1);
            else
                item.StartDate = DateTime.Today.AddMonths(3);

            // The new list has no end date until one is set.
            item.EndDate = null;

            // Iterates over a snapshot; each copy is repointed at the new list so it belongs to
            // that list rather than this one.
            foreach (var priceValue in PriceValues.ToList())
            {
                var clonedPriceValue = priceValue.Clone();
                clonedPriceValue.PriceListRef = item;
                item.PriceValues.Add(clonedPriceValue);
            }   
            return item;
        }

        public DateTime? StartDate
        {
            get
            {
                return Attributes[PriceListAttributes.StartDate].CastTo<DateTime?>();
            }
            set
            {
                SetNullableAttribute(PriceListAttributes.StartDate, value);
            }
        }

        public DateTime? EndDate
        {
            get
            {
                return Attributes[PriceListAttributes.EndDate].CastTo<DateTime?>();
            }
            set
            {
                SetNullableAttribute(PriceListAttributes.EndDate, value);
            }
        }

        public Product ProductRef
        {
            get
            {
                return m_ProductRef.Value;
            }
            set
            {
                SetObjectProperty(m_ProductRef, value);
            }
        }

        public int ProductId
        {
            get
            {
                // Reads as 0 when the attribute is empty.
                return Attributes[PriceListAttributes.ProductId].CastTo<int>(0);
            }
            set
            {
                SetAttribute(PriceListAttributes.ProductId, value);
            }
        }

        public string Description
        {
            get
            {
                return Attributes[PriceListAttributes.Description].CastTo<string>();
            }
            set
            {
                SetAttribute(PriceListAttributes.Description, value);
                // DisplayName is derived from Description, so its listeners are told too.
                NotifyPropertyChanged("DisplayName");
            }
        }

        /// <summary>
        /// No setter: callers change the list's prices through the collection itself.
        /// </summary>
        public PriceValueCollection PriceValues
        {
            get { return m_PriceValues.Value; }
        }

        public string DisplayName
        {
            get
            {
                return Description;
            }
        }
    }
}
