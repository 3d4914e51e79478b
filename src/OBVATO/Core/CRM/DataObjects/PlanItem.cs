/*
 * Represents one product line inside a plan and works out its unit prices and totals for buying,
 * monthly rent and service. Its plan, product and price values are lazy references built in
 * Initialize and resolved from stored attribute ids. A price can be a fixed amount or, when stored
 * as a negative fraction, a percentage of the totals of the plan's other lines. Changes to
 * quantities or activity raise change notices for the three totals so bound views refresh.
 */
using OBVATO.Utilities.Logging;
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.CRM.DataAccess;
using OBVATO.Core.Exceptions;
using System.Linq;
using OBVATO.Core.CRM.DataObjects.Constructor;
using OBVATO.Core.DataAccess.Exceptions;
using OBVATO.Utilities;


namespace OBVATO.Core.CRM.DataObjects
{
    public class PlanItem : BusinessObject
    {
        private Logger m_logger;
        private LazyBusinessObject<ProductItem> m_ProductItemRef;
        private LazyBusinessObject<Plan> m_PlanRef;
        private LazyBusinessObjectCollection<PriceValueCollection> m_Prices;

        public PlanItem()
            : this(0, null)
        {

        }

        public PlanItem(int internalId, Context context = null)
            : base(internalId, context)
        {
        }

        public PlanItem(JCAttributeCollection attributes, Context context = null)
            : base(attributes, context)
        {

        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAPlanItem(Context.Storage);
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Each lazy reference resolves its object from the id held in the named attribute, so
            // setting ProductItemId or PlanId is what these follow.
            m_ProductItemRef = new LazyBusinessObject<ProductItem>(Singleton<ProductItemCreator>.Instance, this, PlanItemAttributes.ProductItemId);
            m_PlanRef = new LazyBusinessObject<Plan>(Singleton<PlanCreator>.Instance, this, PlanItemAttributes.PlanId);
            // The price values are the ones whose ProductItemId matches this line.
            m_Prices = new LazyBusinessObjectCollection<PriceValueCollection>(Singleton<PriceValueCollectionCreator>.Instance,
                this, false, PriceValueAttributes.ProductItemId);
        }

        Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.PlanItem");
                return m_logger;
            }
        }

        public int ProductItemId
        {
            get
            {
                return Convert.ToInt32(Attributes[PlanItemAttributes.ProductItemId]);
            }

            set
            {
                SetAttribute(PlanItemAttributes.ProductItemId, value);
            }
        }

        public ProductItem ProductItemRef
        {
            get
            {
                return m_ProductItemRef.Value;
            }
            internal set
            {
                SetObjectProperty(m_ProductItemRef, value);
            }
        }

        public int PlanId
        {
            get
            {
                return Convert.ToInt32(Attributes[PlanItemAttributes.PlanId]);
            }

            set
            {
                SetAttribute(PlanItemAttributes.PlanId, value);
            }
        }

        public Plan PlanRef
        {
            get
            {
                return m_PlanRef.Value;
            }
            internal set
            {
                SetObjectProperty(m_PlanRef, value);
            }
        }

        public int Quantity
        {
            get
            {
                return Convert.ToInt32(Attributes[PlanItemAttributes.Quantity]);
            }
            set
            {
                // The totals are notified only when SetAttribute returns true; IsActive below
                // always notifies.
                if (SetAttribute(PlanItemAttributes.Quantity, value))
                    NotifyPropertyTotalChanged();
            }
        }

        public int QuantityBuy
        {
            get
            {
                return Convert.ToInt32(Attributes[PlanItemAttributes.QuantityBuy]);
            }
            set
            {
                if (SetAttribute(PlanItemAttributes.QuantityBuy, value))
                    NotifyPropertyTotalChanged();
            }
        }

        public bool IsActive
        {
            get
            {
                return Convert.ToBoolean(Attributes[PlanItemAttributes.IsActive]);
            }
            set
            {
                SetAttribute(PlanItemAttributes.IsActive, value);
                NotifyPropertyTotalChanged();
            }
        }

        public bool AllowDiscountPercentage
        {
            get
            {
                // False when any price value lies strictly between -1 and zero, meaning this line
                // itself holds a percentage price; such lines are left out of other lines'
                // percentage bases.
                bool result = !Prices.Any(x => x.Value < -double.Epsilon && x.Value > -1);
                return result;
            }
        }

        public void NotifyPropertyTotalChanged()
        {
            NotifyPropertyChanged("BuyTotal");
            NotifyPropertyChanged("RentTotal");
            NotifyPropertyChanged("ServiceTotal");
        }

        public PriceValueCollection Prices
        {
            get
            {
                return m_Prices.Value;
            }
            set
            {
                m_Prices.Value = value;
            }
        }

        /// <summary>
        /// Returns null for no price. Otherwise it returns either the stored amount or a discount
        /// computed from the other lines of the same plan.
        /// </summary>
        private double? GetPrice(ProductItemPriceType type)
        {


            // This must be checked before ProductItemRef is touched. Without a plan or a product
            // there is no price at all.
            if (PlanRef == null || ProductItemRef == null)
                return null;

            // The product must have an active price setting of this type, or the line has no such
            // price even if a value is stored.
            ProductItemPrice tarifSetting = ProductItemRef.ProductItemPrices.FirstOrDefault(x => x.PriceEnumType == type);
            if (tarifSetting == null || !tarifSetting.IsActive)
                return null;


            PriceValue tarif = Prices.FirstOrDefault(x => x.PriceType == type);
            if (tarif == null)
            {
                return null;
            }
            else if (tarif.Value <= -double.Epsilon && tarif.Value > -1)
            {
                double perc = tarif.Value;
                // The two-decimal values -0.66 and -0.33 are widened to exact two-thirds and
                // one-third so the discount is not slightly short.
                if (perc == -0.66)
                    perc = -0.6666666666666666;
                else if (perc == -0.33)
                    perc = -0.3333333333333333;
                // Only active lines other than this one that hold no percentage price and match
                // this product's service flag count toward the base.
                var otherPlanItems = PlanRef.PlanItems.Where(x => x.IsActive && x != this && x.AllowDiscountPercentage && x.ProductItemRef.IsService == ProductItemRef.IsService);

                // Example: two matching lines with totals 100 and 50 and perc -0.1 give sum 150
                // and a price of -15; lines with no total count as 0.
                double sum = otherPlanItems.Sum(x => x.GetTotal(type) ?? 0);
                // With no positive base the discount is null, not zero.
                if (sum > double.Epsilon)
                    return sum * perc;
                else
                    return null;
            }
            else
            {
                if (type == ProductItemPriceType.Buy && PlanRef.BuyMode == PlanBuyModeEnum.Rent)
                {
                    // Si c'est un achat mais en mode location, location et service sont inclusent
                    // on retourne donc pas d'achat
                    var rentSettings = ProductItemRef.ProductItemPrices.FirstOrDefault(x => x.PriceEnumType == ProductItemPriceType.RentMontly);
                    // A buy price is still returned when the product has no active monthly rent
                    // setting.
                    if (rentSettings != null && rentSettings.IsActive)
                        return null;
                    else
                        return tarif.Value;
                }
                else
                    return tarif.Value;
            }
        }

        /// <summary>
        /// Inactive lines have no total. A buy price is multiplied by QuantityBuy and rent and
        /// service by Quantity; for example, a rent price of 12.5 with Quantity 4 gives 50.
        /// </summary>
        private double? GetTotal(ProductItemPriceType type)
        {
            if (IsActive)
            {
                double? price = GetPrice(type);

                if (price != null)
                {
                    if (type == ProductItemPriceType.Buy)
                        return price.Value * QuantityBuy;
                    else
                        return price.Value * Quantity;
                }
                else
                    return null;
            }
            else
                return null;
        }

        /// <summary>
        /// These three are per-unit prices; the Total properties below apply the quantities.
        /// </summary>
        public double? BuyPrice
        {
            get
            {
                return GetPrice(ProductItemPriceType.Buy);
            }
        }

        public double? RentPrice
        {
            get
            {
                return GetPrice(ProductItemPriceType.RentMontly);
            }
        }

        public double? ServicePrice
        {
            get
            {
                return GetPrice(ProductItemPriceType.Service);
            }
        }

        public double? BuyTotal
        {
            get
            {
                return GetTotal(ProductItemPriceType.Buy);
            }
        }

        public double? RentTotal
        {
            get
            {
                return GetTotal(ProductItemPriceType.RentMontly);
            }
        }

        public double? ServiceTotal
        {
            get
            {
                return GetTotal(ProductItemPriceType.Service);
            }
        }

        /// <summary>
        /// Replaces every "!#!" marker with Quantity, so "!#! licences" with Quantity 3 becomes "3
        /// licences"; empty when there is no product.
        /// </summary>
        public string TexteSoumission
        {
            get
            {
                var text = "";
                if (ProductItemRef != null)
                {
                    text = ProductItemRef.TexteSoumission;
                    if (text.IndexOf("!#!") >= 0)
                    {
                        text = text.Replace("!#!", Quantity.ToString());
                    }
                }
                return text;
            }
        }

        /// <summary>
        /// Same marker substitution as TexteSoumission, applied to the product description.
        /// </summary>
        public string TexteCS
        {
            get
            {
                var text = "";
                if (ProductItemRef != null)
                {
                    text = ProductItemRef.Description;
                    if (text.IndexOf("!#!") >= 0)
                    {
                        text = text.Replace("!#!", Quantity.ToString());
                    }
                }
                return text;
            }
        }

        /// <summary>
        /// Copies only the attribute values into a new unsaved line with id 0 and no tracking data,
        /// so saving inserts a new row; unlike PriceList.Clone, price values are not copied.
        /// </summary>
        public PlanItem Clone()
        {
            PlanItem item = new PlanItem(Attributes.Clone(), null);
            item.IsNew = true;
            item.Attributes[StandardAttributes.InternalId] = 0;
            item.Attributes[TrackingAttributes.CreationTime] = null;
            item.Attributes[TrackingAttributes.CreationUserId] = null;
            item.Attributes[TrackingAttributes.RowVersion] = null;
            item.Attributes[TrackingAttributes.ModificationTime] = null;
            item.Attributes[TrackingAttributes.ModificationUserId] = null;
            return item;
        }
    }
}
