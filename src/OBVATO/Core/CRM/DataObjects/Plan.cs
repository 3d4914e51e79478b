/*
 * Represents a sales plan for one matter and one product. The plan's fields live in an attribute
 * collection, its lines are PlanItem objects loaded lazily by plan id, and each line takes its
 * prices from the price list chosen for the plan's begin date. FillNewPlan and AddItem add items,
 * price them through SetItemPrice and then call SynchWithPurchase, which sets how many units still
 * have to be bought after earlier purchases. CalculateTotal turns the item totals into rounded
 * subtotals and taxes, and Renew and Clone build a follow-up plan from an existing one. DoSave
 * adds steps when a plan is saved as a Soumission or a Command: it locks prices, archives or
 * cancels the matter's older plans for the same product, and queues change notifications and the
 * static OnModifCommand event to run after the storage commits.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.CRM.DataAccess;
using OBVATO.Core.CRM.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace OBVATO.Core.CRM.DataObjects
{
    /// <summary>
    /// Each property backed by PlanAttributes reads and writes the base Attributes collection, so
    /// Clone copies them all at once. The totals and taxes are stored values written by
    /// CalculateTotal, not computed on read.
    /// </summary>
    public class Plan : BusinessObject
    {
        #region private class declaration

        private Logger m_logger;
        /// <summary>
        /// Client resolved from MatterRef by ClientName and kept until MatterRef is set to another
        /// non-null matter. It stays null while no client is found, so the lookup is tried again on
        /// each read.
        /// </summary>
        private Intervenor m_client;
        private LazyBusinessObject<Matter> m_MatterRef;
        private LazyBusinessObject<Product> m_ProductRef;
        /// <summary>
        /// Items of this plan, loaded on first access through their PlanItemAttributes.PlanId
        /// pointing at this plan.
        /// </summary>
        private LazyBusinessObjectCollection<PlanItemCollection> m_PlanItems;
        private LazyBusinessObject<PriceList> m_PriceListRef;
        /// <summary>
        /// Tag and ExtraContext are held only in these fields, outside Attributes, so they are
        /// neither saved nor carried over by Clone.
        /// </summary>
        private object m_Tag;
        private object m_ExtraContext;
        /// <summary>
        /// Set only while DoSaveWithoutSync runs. While it is true, OnSaveCommand does not queue
        /// the OnModifCommand event.
        /// </summary>
        private bool ServerSyncIsDisabled = false;

        #endregion private class declaration

        #region Constructors

        /// <summary>
        /// Creates an unsaved plan that gets the new-plan defaults of the id constructor.
        /// </summary>
        public Plan() : this(0, null)
        { }

        public Plan(int internalId, Context context = null) : base(internalId, context)
        {
            // Only a brand-new plan (id zero) gets defaults: Buy mode, Proposition status, not
            // archived and no plan being modified. A plan with an id keeps whatever the base class
            // loads.
            if (internalId == 0)
            {
                this.BuyMode = PlanBuyModeEnum.Buy;
                this.PlanStatus = PlanStatusEnum.Proposition;
                this.IsArchived = false;
                this.ModifyPlanId = 0;
            }
        }

        /// <summary>
        /// Builds a plan around an existing attribute set without applying the new-plan defaults;
        /// Clone uses this with a copied collection.
        /// </summary>
        public Plan(JCAttributeCollection attributes, Context context = null)
            : base(attributes, context)
        { }

        #endregion Constructors

        #region Abstract methods resolution

        /// <summary>
        /// Returns the data access of the current type
        /// </summary>
        /// <returns></returns>
        internal override DataAccessBase GetDAInstance()
        {
            // Each call returns a new DAPlan over the context's storage.
            return new DAPlan(Context.Storage);
        }

        /// <summary>
        /// Method that must be call during object initialization
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // The Matter, Product and PriceList references are lazy and tied to the attribute
            // holding their id, so each object is looked up from that attribute only when first
            // read.
            this.m_MatterRef = new LazyBusinessObject<Matter>(OBVATO.Utilities.Singleton<MatterCreator>.Instance, this, PlanAttributes.MatterId);
            this.m_ProductRef = new LazyBusinessObject<Product>(OBVATO.Utilities.Singleton<ProductCreator>.Instance, this, PlanAttributes.ProductId);
            // PlanItems is created as a dependency: the plan's items are found by their own PlanId
            // attribute rather than by an id stored on the plan.
            this.m_PlanItems = CreateLazyDependency<PlanItemCollection>(OBVATO.Utilities.Singleton<PlanItemCollectionCreator>.Instance, PlanItemAttributes.PlanId);
            this.m_PriceListRef = new LazyBusinessObject<PriceList>(OBVATO.Utilities.Singleton<PriceListCreator>.Instance, this, PlanAttributes.PriceListId);
        }

        /// <summary>
        /// Method that must be call during object initialization
        /// </summary>
        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            // Each rule is registered under the name of the property it checks, and the three id
            // rules reject an empty id with a French message for the user.
            this.ValidationManager.Register("MatterId", (x) => ValidationManager.ValidateIdNotEmpty(MatterId, "Le dossier n'est pas valide", x));
            this.ValidationManager.Register("ProductId", (x) => ValidationManager.ValidateIdNotEmpty(ProductId, "Le produit n'est pas valide", x));
            this.ValidationManager.Register("PriceListId", (x) => ValidationManager.ValidateIdNotEmpty(PriceListId, "Le prix n'est pas valide", x));
            // The end date rule only applies to commands, see ValidateEndDate.
            this.ValidationManager.Register("End", ValidateEndDate);
        }

        /// <summary>
        /// Validate EndDate of the Plan
        /// </summary>
        /// <param name="result"></param>
        private void ValidateEndDate(ValidationResult result)
        {
            // Only a Command with an end date is checked. Propositions and soumissions may have
            // any end date, or none.
            if (PlanStatus == PlanStatusEnum.Command && End.HasValue)
            {
                // Without a begin date the end is compared with today, the same default
                // OnSaveCommand uses for Begin. For example, an end date of yesterday with no
                // begin fails, and the message gets the today-by-default suffix.
                DateTime beginDate = Begin.HasValue ? Begin.Value : DateTime.Today;
                if (End.Value < beginDate)
                {
                    string message = "La date de fin doit être supérieur à la date de début";
                    if (!Begin.HasValue)
                        message += " (aujourd'hui par défaut)";
                    // The failure is reported by setting ErrorMessage on the result; when the
                    // dates are in order the result is left untouched.
                    result.ErrorMessage = message;
                }
            }
        }

        #endregion Abstract methods resolution

        #region Logging

        /// <summary>
        /// Logger for current type
        /// </summary>
        private Logger Log
        {
            get
            {
                // The logger is created on first use and reused afterwards.
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Plan");
                return m_logger;
            }
        }

        #endregion Logging
        #region Property Declaration

        public string ClientName
        {
            get
            {
                // The client lookup only runs when nothing is cached and a matter is available;
                // reading MatterRef may itself load the matter.
                if (m_client == null)
                {
                    if (MatterRef != null)
                    {
                        m_client = BTIntervenor.GetClient(MatterRef);
                    }
                }
                // An empty string, not null, is returned when there is no matter, no client or no
                // actor.
                if (m_client != null && m_client.Actor != null)
                {
                    return m_client.Actor.DisplayName;
                }
                return "";
            }
        }

        /// <summary>
        /// ID of the Matter AKA Client file
        /// </summary>
        public int MatterId
        {
            get { return Attributes[PlanAttributes.MatterId].CastTo<int>(); }
            set { SetAttribute(PlanAttributes.MatterId, value); }
        }

        /// <summary>
        /// Reference to the Matter AKA Client file
        /// </summary>
        public Matter MatterRef
        {
            get { return this.m_MatterRef.Value; }
            set
            {
                // The client cache is dropped only when SetObjectProperty reports a change and the
                // new matter is not null. Setting the matter to null keeps the old client name.
                if (SetObjectProperty("MatterRef", this.m_MatterRef, value))
                {
                    if (value != null)
                    {
                        m_client = null;
                        NotifyPropertyChanged("ClientName");
                    }
                }
            }
        }

        /// <summary>
        /// ID of the Product
        /// </summary>
        public int ProductId
        {
            get { return Convert.ToInt32(Attributes[PlanAttributes.ProductId]); }
            set
            {
                // The cached product is cleared before the id changes and listeners are told
                // ProductRef changed, so the object cached for the old id is not kept alongside
                // the new id.
                m_ProductRef.Value = null;
                SetAttribute(PlanAttributes.ProductId, value);
                NotifyPropertyChanged("ProductRef");
            }
        }

        /// <summary>
        /// Reference to the Product
        /// </summary>
        public Product ProductRef
        {
            get { return this.m_ProductRef.Value; }
            // The setter is internal, so code outside the assembly changes the product through
            // ProductId.
            internal set { SetObjectProperty("ProductRef", this.m_ProductRef, value); }
        }

        /// <summary>
        /// Begin date of the service
        /// </summary>
        public DateTime? Begin
        {
            get
            {
                // The as-cast gives null both when no date is stored and when the attribute holds
                // another type, such as DBNull.
                return Attributes[PlanAttributes.BeginDate] as DateTime?;
            }
            set
            {
                SetNullableAttribute(PlanAttributes.BeginDate, value);
            }
        }

        /// <summary>
        /// End date of the service
        /// </summary>
        public DateTime? End
        {
            get
            {
                return Attributes[PlanAttributes.EndDate] as DateTime?;
            }
            set
            {
                SetNullableAttribute(PlanAttributes.EndDate, value);
            }
        }

        /// <summary>
        /// Date of next invoicing
        /// </summary>
        public DateTime? BillingDate
        {
            get { return Attributes[PlanAttributes.BillingDate] as DateTime?; }
            set { SetAttribute(PlanAttributes.BillingDate, value); }
        }

        /// <summary>
        /// Date system stop automatique Cancelletion
        /// </summary>
        public DateTime? CancellationDate
        {
            get { return Attributes[PlanAttributes.CancellationDate] as DateTime?; }
            set { SetAttribute(PlanAttributes.CancellationDate, value); }
        }

        /// <summary>
        /// type of Buy
        /// </summary>
        public PlanBuyModeEnum BuyMode
        {
            // A direct unboxing cast: the attribute must hold a boxed value of this enum or of its
            // underlying integer type, and a null or DBNull would throw.
            get { return (PlanBuyModeEnum)Attributes[PlanAttributes.BuyMode]; }
            set { SetAttribute(PlanAttributes.BuyMode, value); }
        }

        /// <summary>
        /// Status of the plan
        /// </summary>
        public PlanStatusEnum PlanStatus
        {
            get { return (PlanStatusEnum)Attributes[PlanAttributes.Status]; }
            set { SetAttribute(PlanAttributes.Status, value); }
        }

        /// <summary>
        /// Id of Old Plan To Modify
        /// </summary>
        public int ModifyPlanId
        {
            // Zero means this plan modifies no earlier plan. OnSaveCommand also sets -1 on a Buy
            // plan without active recurring items, which keeps it out of the cancelling of older
            // plans.
            get { return Attributes[PlanAttributes.ModifyPlanId].CastTo<int>(); }
            set { SetAttribute(PlanAttributes.ModifyPlanId, value); }
        }

        /// <summary>
        /// collection of PlanItem
        /// </summary>
        public PlanItemCollection PlanItems
        {
            get
            {
                // Get link value
                return m_PlanItems.Value;
            }
        }

        /// <summary>
        /// Number of plan
        /// </summary>
        public int Number
        {
            get { return Convert.ToInt32(Attributes[PlanAttributes.Number]); }
            set { SetAttribute(PlanAttributes.Number, value); }
        }

        /// <summary>
        /// Buy Sub Total
        /// </summary>
        public double BuySubTotal
        {
            // The stored totals from here on are written by CalculateTotal, each rounded to two
            // decimals. A value set directly on a proposition is replaced by the next calculation.
            get { return Convert.ToDouble(Attributes[PlanAttributes.BuySubTotal]); }
            set { SetAttribute(PlanAttributes.BuySubTotal, value); }
        }

        /// <summary>
        /// Buy Taxe QST
        /// </summary>
        public double BuyTaxQst
        {
            get { return Convert.ToDouble(Attributes[PlanAttributes.BuyTaxQst]); }
            set { SetAttribute(PlanAttributes.BuyTaxQst, value); }
        }

        /// <summary>
        /// Buy Taxe GST
        /// </summary>
        public double BuyTaxGst
        {
            get { return Convert.ToDouble(Attributes[PlanAttributes.BuyTaxGst]); }
            set { SetAttribute(PlanAttributes.BuyTaxGst, value); }
        }

        /// <summary>
        /// Buy Total
        /// </summary>
        public double BuyTotal
        {
            get { return Convert.ToDouble(Attributes[PlanAttributes.BuyTotal]); }
            set { SetAttribute(PlanAttributes.BuyTotal, value); }
        }

        /// <summary>
        /// Periodic Sub Total
        /// </summary>
        public double PeriodicSubTotal
        {
            get { return Convert.ToDouble(Attributes[PlanAttributes.PeriodicSubTotal]); }
            set { SetAttribute(PlanAttributes.PeriodicSubTotal, value); }
        }

        /// <summary>
        /// Periodic Taxe QST
        /// </summary>
        public double PeriodicTaxQst
        {
            get { return Convert.ToDouble(Attributes[PlanAttributes.PeriodicTaxQst]); }
            set { SetAttribute(PlanAttributes.PeriodicTaxQst, value); }
        }

        /// <summary>
        /// Periodic Taxe GST
        /// </summary>
        public double PeriodicTaxGst
        {
            get { return Convert.ToDouble(Attributes[PlanAttributes.PeriodicTaxGst]); }
            set { SetAttribute(PlanAttributes.PeriodicTaxGst, value); }
        }

        /// <summary>
        /// Periodic Total
        /// </summary>
        public double PeriodicTotal
        {
            get { return Convert.ToDouble(Attributes[PlanAttributes.PeriodicTotal]); }
            set { SetAttribute(PlanAttributes.PeriodicTotal, value); }
        }

        /// <summary>
        /// BuyServiceSubTotal Sub Total
        /// </summary>
        public double BuyServiceSubTotal
        {
            get { return Convert.ToDouble(Attributes[PlanAttributes.BuyServiceSubTotal]); }
            set
            {
                SetAttribute(PlanAttributes.BuyServiceSubTotal, value);
            }
        }

        /// <summary>
        /// BuyServiceTaxQst Taxe QST
        /// </summary>
        public double BuyServiceTaxQst
        {
            get { return Convert.ToDouble(Attributes[PlanAttributes.BuyServiceTaxQst]); }
            set { SetAttribute(PlanAttributes.BuyServiceTaxQst, value); }
        }

        /// <summary>
        /// BuyServiceTaxGst Taxe GST
        /// </summary>
        public double BuyServiceTaxGst
        {
            get { return Convert.ToDouble(Attributes[PlanAttributes.BuyServiceTaxGst]); }
            set { SetAttribute(PlanAttributes.BuyServiceTaxGst, value); }
        }

        /// <summary>
        /// BuyServiceTotal Total
        /// </summary>
        public double BuyServiceTotal
        {
            get { return Convert.ToDouble(Attributes[PlanAttributes.BuyServiceTotal]); }
            set { SetAttribute(PlanAttributes.BuyServiceTotal, value); }
        }

        /// <summary>
        /// SubTotal du prix de la licence et des services avec ou sans tax
        /// </summary>
        public double SubTotal
        {
            get
            {
                double totalSubscription;
                // Gives a yearly figure. A Rent plan's monthly subtotal is taken twelve times. A
                // Buy plan's subtotal, already prorated by CalculateTotal, is divided by
                // ServiceRatio to get the full-year amount back. For example, a prorated periodic
                // subtotal of 50 with a ratio of 0.5 gives 100, and the one-time buy and
                // buy-service subtotals are then added.
                if (BuyMode == PlanBuyModeEnum.Rent)
                    totalSubscription = this.PeriodicSubTotal * 12;
                else
                    totalSubscription = (this.PeriodicSubTotal) / ServiceRatio;
                totalSubscription += this.BuySubTotal + this.BuyServiceSubTotal;
                return totalSubscription;
            }
        }

        /// <summary>
        /// Ratio du service
        /// </summary>
        public double ServiceRatio
        {
            get
            {
                double proratedApplyValue = 1;
                // Only Buy plans with both dates and a term other than exactly one year less a day
                // are prorated; every other plan uses 1. The ratio is the plan's day span over the
                // day span of a year from Begin. For example, 182 days over 364 days gives 0.5.
                if (BuyMode == PlanBuyModeEnum.Buy && Begin.HasValue && End.HasValue && End.Value != Begin.Value.AddYears(1).AddDays(-1))
                {
                    // facturation au prorata, calcul pour savoir quelle portion de l'abonnement facturer
                    double nDays = (End.Value - Begin.Value).Days;
                    double maxDays = (Begin.Value.AddYears(1).AddDays(-1) - Begin.Value).Days;
                    proratedApplyValue = nDays / maxDays;
                }
                return proratedApplyValue;
            }
        }

        /// <summary>
        /// Rate QST
        /// </summary>
        public double QSTRate
        {
            // Both rates are fractions, not percentages. CalculateTotal sets them to 0.05 and
            // 0.09975 when both are zero.
            get { return Convert.ToDouble(Attributes[PlanAttributes.QST_Rate]); }
            set { SetAttribute(PlanAttributes.QST_Rate, value); }
        }

        /// <summary>
        /// Rate GST
        /// </summary>
        public double GSTRate
        {
            get { return Convert.ToDouble(Attributes[PlanAttributes.GST_HST_Rate]); }
            set { SetAttribute(PlanAttributes.GST_HST_Rate, value); }
        }


        /// <summary>
        /// is this plan is archived
        /// </summary>
        public bool IsArchived
        {
            // Set on plans replaced by OnSaveSoumission and OnSaveCommand, and cleared by Clone
            // and when this plan becomes a command.
            get { return Convert.ToBoolean(Attributes[PlanAttributes.Archived]); }
            set { SetAttribute(PlanAttributes.Archived, value); }
        }

        /// <summary>
        /// Last Invoice Date
        /// </summary>
        public DateTime? LastInvoiceDate
        {
            get
            {
                // A database null is read as null, and writing null stores DBNull in the
                // attribute.
                if (Attributes[PlanAttributes.LastInvoiceDate] is DBNull)
                    return null;
                else
                    return Attributes[PlanAttributes.LastInvoiceDate].CastTo<DateTime?>();
            }
            set
            {
                if (value.HasValue)
                    SetAttribute(PlanAttributes.LastInvoiceDate, value);
                else
                    SetAttribute(PlanAttributes.LastInvoiceDate, DBNull.Value);
            }
        }

        /// <summary>
        /// ID of the PriceList
        /// </summary>
        public int PriceListId
        {
            get { return Attributes[PlanAttributes.PriceListId].CastTo<int>(); }
            set
            {
                // When the id changes, the lazy reference is replaced with a fresh one, so
                // PriceListRef no longer returns the object cached for the previous id.
                if (value != Attributes[PlanAttributes.PriceListId].CastTo<int>())
                    this.m_PriceListRef = new LazyBusinessObject<PriceList>(OBVATO.Utilities.Singleton<PriceListCreator>.Instance, this, PlanAttributes.PriceListId);
                SetAttribute(PlanAttributes.PriceListId, value);
            }
        }

        /// <summary>
        /// Reference to the PriceList
        /// </summary>
        public PriceList PriceListRef
        {
            get { return this.m_PriceListRef.Value; }
            // AssignPriceList sets PriceListId first and then this property, so the fresh lazy
            // reference receives the price list just found.
            set { SetObjectProperty("PriceListRef", this.m_PriceListRef, value); }
        }


        public object Tag
        {
            get { return m_Tag; }
            set
            {
                m_Tag = value;
                NotifyPropertyChanged("Tag");
            }
        }

        public object ExtraContext
        {
            get { return m_ExtraContext; }
            set
            {
                m_ExtraContext = value;
                NotifyPropertyChanged("ExtraContext");
            }
        }

        #endregion Property Declaration

        /// <summary>
        /// Remplit le plan avec tout les produit possible
        /// </summary>
        public void FillNewPlan()
        {
            // The items are cleared before the product check, so a plan without a product ends up
            // with no items.
            this.PlanItems.Clear();
            PlanItem pi = null;
            if (ProductRef == null)
                return;

            // The price list for Begin, or for today, must be in place before SetItemPrice runs
            // below. If none is found, the previous PriceListRef is kept.
            AssignPriceList();
            // Product items are walked in BaseCode order. Only active ones flagged for the default
            // plan are added, each followed directly by its active options.
            foreach (var item in ProductRef.ProductItems.OrderBy(x => x.BaseCode))
            {
                if (item.IncludeInDefaultPlan && item.IsActive)
                {
                    pi = new PlanItem();
                    pi.ProductItemRef = item;
                    pi.PlanRef = this;
                    pi.IsActive = true;
                    // Items without adjustable quantity get one unit; the others start at the
                    // product item's default quantity.
                    if (item.QuantityAllowed)
                        pi.Quantity = item.QuantityInDefaultPlan;
                    else
                        pi.Quantity = 1;
                    this.SetItemPrice(pi);
                    this.PlanItems.Add(pi);
                    foreach (var opt in item.ProductItems.Where(x => x.IsActive))
                    {
                        // on ajoute les option disponibles
                        pi = new PlanItem();
                        pi.ProductItemRef = opt;
                        pi.PlanRef = this;
                        // Every active option is added, but only those flagged for the default
                        // plan start active, so the rest stay available to switch on.
                        pi.IsActive = opt.IncludeInDefaultPlan;
                        if (opt.QuantityAllowed)
                            pi.Quantity = opt.QuantityInDefaultPlan;
                        else
                            pi.Quantity = 1;
                        this.SetItemPrice(pi);
                        this.PlanItems.Add(pi);
                    }
                }
            }
            // Runs last so that QuantityBuy is set for the complete list of items.
            SynchWithPurchase();
        }

        /// <summary>
        /// Create a new plan of the current plan with current date
        /// </summary>
        public Plan Renew()
        {
            //1. Clone de Plan
            var newPlan = this.Clone();
            // The clone already has Proposition status, a price list and synced purchases, see
            // Clone. The filter below finds Buy commands of the same matter and product whose
            // ModifyPlanId is this plan's id, which are the plans that modified this one.
            JCAttributeCollection p = new JCAttributeCollection();
            //3. On recupère tous les plans et tous les item obsolete
            p.Add(PlanAttributes.Status, PlanStatusEnum.Command);
            p.Add(PlanAttributes.MatterId, MatterId);
            p.Add(PlanAttributes.ProductId, ProductId);
            p.Add(PlanAttributes.BuyMode, PlanBuyModeEnum.Buy);
            p.Add(PlanAttributes.ModifyPlanId, Id);
            PlanCollection plans = new PlanCollection();
            plans.Load(p);
            // Cancelled plans are skipped. From the others, only active non-service items with
            // some quantity or bought quantity are merged into the new plan.
            foreach (var plan in plans.Where(x => !x.CancellationDate.HasValue))
            {
                foreach (var item in plan.PlanItems.Where(x => !x.ProductItemRef.IsService && x.IsActive))
                {
                    if (item.Quantity == 0 && item.QuantityBuy == 0)
                        continue;
                    // Items are matched by product item id. A missing item is cloned in. An
                    // existing active item with adjustable quantity gets the quantities summed,
                    // for example 2 in the clone plus 3 in the modifying plan gives 5; otherwise
                    // the modifying plan's quantity replaces it. Either way the item ends up
                    // active.
                    var planItem = newPlan.PlanItems.FirstOrDefault(x => x.ProductItemId == item.ProductItemId);
                    if (planItem == null)
                    {
                        planItem = item.Clone();
                        planItem.PlanRef = newPlan;
                        newPlan.PlanItems.Add(planItem);
                    }
                    else
                    {
                        if (planItem.IsActive && item.ProductItemRef.QuantityAllowed)

                        {
                            planItem.Quantity += item.Quantity;
                        }
                        else
                        {
                            planItem.Quantity = item.Quantity;
                        }
                        planItem.IsActive = true;
                    }
                }
            }

            // Adds inactive entries for any options of top-level items that the merge left out, so
            // each option can be chosen on the renewed plan.
            newPlan.ResychProductItems();

            //récupéreation des PJB1 & PJB2
            var pjb1 = newPlan.PlanItems
                .FirstOrDefault(i => i.ProductItemRef.BaseCode == "PJB1");

            var pjb2 = newPlan.PlanItems
                .FirstOrDefault(i => i.ProductItemRef.BaseCode == "PJB2");

            // chek pjb1 first to avoid false detection of pjb1 after mofif pjb1
            if (pjb1 != null && pjb1.IsActive)
            {
                // si le pjb1 est cocher
                pjb1.IsActive = false;
                // An active PJB1 is switched off and PJB2, if present, is switched on in its
                // place. When PJB1 is missing or inactive, PJB2 is switched off instead.
                if (pjb2 != null)
                    pjb2.IsActive = true;
            }
            else if (pjb2 != null)
            {
                pjb2.IsActive = false;
            }

            // Every service item and the RATTRAP item start inactive on a renewal, whatever their
            // state on the old plan.
            foreach (var item in newPlan.PlanItems.Where(x => x.IsActive && x.ProductItemRef.IsService))
            {
                item.IsActive = false;
            }

            var rattrap = newPlan.PlanItems
                .FirstOrDefault(i => i.ProductItemRef.BaseCode == "RATTRAP");

            if (rattrap != null)
                rattrap.IsActive = false;

            //4. Calcule des dates

            if (End != null)
                newPlan.Begin = End.Value.AddDays(1);
            else
                newPlan.Begin = DateTime.Today;

            // The new term starts the day after this plan's end, or today when there is no end. A
            // Buy renewal then runs one year less a day. Any other renewal has no end date, and a
            // begin more than two months ahead of today is pulled back to today.
            if (BuyMode == PlanBuyModeEnum.Buy)
            {
                newPlan.End = newPlan.Begin.Value.AddYears(1).AddDays(-1);
            }
            else //pour Forfait
            {
                //reeset all date and create a new begin date
                if (newPlan.Begin.Value > DateTime.Today.AddMonths(2))
                    newPlan.Begin = DateTime.Today;
                newPlan.End = null;
                // Billing continues from this plan's invoices: the next billing is one month after
                // the last invoice, and that invoice date is copied over because Clone cleared it.
                if (LastInvoiceDate != null)
                {
                    newPlan.BillingDate = LastInvoiceDate.Value.AddMonths(1);
                    newPlan.LastInvoiceDate = LastInvoiceDate;
                }
            }

            // The price list is looked up again for the new Begin and every item is re-priced,
            // since a later begin may fall under another price list.
            newPlan.AssignPriceList();
            newPlan.SyncPrices();

            // chek active pricing for plan Item
            foreach (PlanItem item in newPlan.PlanItems)
            {
                if (item.IsActive)
                {
                    // An active item whose Service price (Buy) or RentMontly price (Rent) is zero
                    // by AmountIsZero is switched off. Items without such a price stay as they
                    // are.
                    PriceValue priceChek = null;
                    if (newPlan.BuyMode == PlanBuyModeEnum.Buy)
                        priceChek = item.Prices.FirstOrDefault(x => x.PriceType == ProductItemPriceType.Service);
                    else if (newPlan.BuyMode == PlanBuyModeEnum.Rent)
                        priceChek = item.Prices.FirstOrDefault(x => x.PriceType == ProductItemPriceType.RentMontly);

                    if (priceChek != null)
                    {
                        if (priceChek.Value.AmountIsZero())
                            item.IsActive = false;
                    }
                }
            }
            return newPlan;
        }

        /// <summary>
        /// Resync With the Db the Product Item
        /// </summary>
        public void PrefetchProductItems()
        {
            //chargement des productItem
            ProductItemCollection productItemCollection = new ProductItemCollection();
            // Loads product items with no filter and indexes them by Id; ToDictionary throws if
            // two share an Id.
            productItemCollection.Load();

            var dict = productItemCollection.ToDictionary(x => x.Id);

            // on évite les notification pour aller plus vite
            Tracker.Pause();

            //on fix les ProductItem
            foreach (ProductItem item in productItemCollection)
            {
                //Assignation des parent
                if (item.ParentId > 0)
                {
                    // Parents are resolved within the same loaded set, so items and their parents
                    // are the very instances the plan items are pointed at below. An item whose
                    // parent is not in the set keeps its current ParentRef.
                    ProductItem parent = null;
                    if (dict.TryGetValue(item.ParentId, out parent))
                    {
                        item.Tracker.Pause();
                        item.ParentRef = parent;
                        item.Tracker.Resume();
                    }
                }
            }

            //on fix les planitem
            foreach (var pli in PlanItems)
            {
                ProductItem product;
                // Plan items whose product item is not in the loaded set keep their current
                // ProductItemRef.
                if (dict.TryGetValue(pli.ProductItemId, out product))
                    pli.ProductItemRef = product;
            }
            // on remet les notifications
            Tracker.Resume();
        }

        /// <summary>
        /// Resync With the current product item
        /// </summary>
        public void ResychProductItems()
        {
            // Only items of top-level product items (ParentId 0) are walked. The loop runs over a
            // copied list because it inserts into PlanItems.
            foreach (PlanItem plIt in PlanItems.Where(x => x.ProductItemRef.ParentId == 0).ToList())
                foreach (var productItemOption in plIt.ProductItemRef.ProductItems)
                {
                    // An option already present by product item id is left alone, so repeated
                    // calls add nothing more.
                    if (!PlanItems.Any(x => x.ProductItemId == productItemOption.Id))
                    {
                        PlanItem pi = new PlanItem();
                        pi.ProductItemRef = productItemOption;
                        pi.PlanRef = this;
                        pi.IsActive = false;
                        if (productItemOption.QuantityAllowed)
                            pi.Quantity = productItemOption.QuantityInDefaultPlan;
                        else
                            pi.Quantity = 1;
                        this.SetItemPrice(pi);
                        // Each missing option is inserted right after its parent, so several
                        // missing options end up in reverse order: options A then B give parent,
                        // B, A.
                        this.PlanItems.Insert(this.PlanItems.IndexOf(plIt) + 1, pi);
                    }
                }
        }

        /// <summary>
        /// add, inactive or modify product item from purchase
        /// </summary>
        public void SynchWithPurchase()
        {
            // Without a matter there are no purchases to compare with, and the QuantityBuy values
            // are left as they are.
            if (MatterId == 0)
                return;

            //chargement des pieces achetées
            ProductItemCollection itemsBuyed = PlanHelper.GetPaidItem(MatterRef.Id, ProductId);

            //case JUEV vers JUCEV et JUFI
            ProductCollection pc = new ProductCollection();
            // All products are loaded to find the JUEV and OBVATO products by BaseCode. If either
            // is absent, the mapping below is skipped.
            pc.Load();

            //case CPA - BDCOMPTA
            Product _JUEV = pc.FirstOrDefault(x => x.BaseCode == "JUEV");
            Product _JC = pc.FirstOrDefault(x => x.BaseCode == "OBVATO");

            // When this plan's product is JUEV, licences paid under the OBVATO product count as
            // paid JUEV options, each carrying the paid licence's Tag. The juev and jufi items and
            // the named options must exist, since First throws otherwise.
            if (_JUEV != null && _JC != null && _JUEV.Id == ProductId)
            {
                //Produit JUCEV   -  2. Type
                var pi = _JUEV.ProductItems.FirstOrDefault(x => x.BaseCode == "juev");

                // Paid items of the OBVATO product for this matter. Their BaseCode picks which
                // JUEV options are counted as paid.
                var licJC = PlanHelper.GetPaidItem(MatterRef.Id, _JC.Id);

                foreach (var _JC_ in licJC.ToList())
                {
                    //licence OBVATO
                    //1. JEDF
                    if (_JC_.BaseCode == "OBVATO")
                    {
                        ProductItem piz = pi.ProductItems.First(x => x.BaseCode == "JEDF");
                        piz.Tag = _JC_.Tag;
                        itemsBuyed.Add(piz);
                        //2. JED

                        piz = pi.ProductItems.First(x => x.BaseCode == "JED");
                        piz.Tag = _JC_.Tag;
                        itemsBuyed.Add(piz);
                    }

                    //licence USA
                    if (_JC_.BaseCode == "C-usa")
                    {
                        ProductItem piz = pi.ProductItems.First(x => x.BaseCode == "USA");
                        piz.Tag = _JC_.Tag;
                        itemsBuyed.Add(piz);
                    }

                    //Licence Compta
                    if (_JC_.BaseCode == "c-BD")
                    {
                        var piu = _JUEV.ProductItems.FirstOrDefault(x => x.BaseCode == "jufi");
                        ProductItem piz = piu.ProductItems.First(x => x.BaseCode == "BDCOMPTA");
                        piz.Tag = _JC_.Tag;
                        itemsBuyed.Add(piz);
                    }
                }
            }

            // Existing plans
            List<PlanItem> pisInMod = null;

            // When this plan modifies another, the items of the plans returned by GetCombinedPlans
            // give the quantities already bought under that earlier plan.
            if (this.ModifyPlanId != 0)
            {
                var plsx = PlanHelper.GetCombinedPlans(MatterId, this.ModifyPlanId);
                pisInMod = plsx.SelectMany(x => x.PlanItems).ToList();
            }

            foreach (PlanItem item in PlanItems)
            {
                int allreadyBuyed = 0;
                // Only recurring items with a positive buy price take earlier purchases into
                // account. Every other item must be bought in full, so its QuantityBuy equals its
                // Quantity.
                var exPrice = item.Prices.FirstOrDefault(x => x.PriceType == ProductItemPriceType.Buy);
                // 8. Service -   - Si prix dachat non ou 01 alors ne considère plus plus dachat precedent
                if (
                    (exPrice != null && exPrice.Value >= double.Epsilon) &&
                    item.ProductItemRef.IsRecurring)
                {
                    int buyedInAubscription = 0;

                    // on vérifie si c'est un abonement mensuelle ou forfater
                    var priceService = item.Prices.FirstOrDefault(x => x.PriceType == ProductItemPriceType.Service);

                    // Paid quantities are summed from the Tag of each matching paid item, and only
                    // when the item has a Service price. Quantities already held in the modified
                    // plans are subtracted from that sum.
                    if (item.ProductItemRef.QuantityAllowed)
                    {
                        // on a plusieur item au maximum un seul peux avoir du temps de service
                        foreach (var buyed in itemsBuyed.Where(x => x.Id == item.ProductItemId))
                        {
                            if (priceService != null)
                                buyedInAubscription += System.Convert.ToInt32(buyed.Tag);
                        }

                        if (pisInMod != null && pisInMod.Count > 0)
                        {
                            foreach (var pi in pisInMod.Where(x => x.ProductItemId == item.ProductItemId))
                            {
                                allreadyBuyed += pi.Quantity;
                            }
                        }

                        // For example, Quantity 5, paid tags totalling 3 and 1 already in the
                        // modified plans give 5 - (3 - 1) = 3 to buy. Paid tags totalling 8 with
                        // nothing in the modified plans give max(0, -3) = 0.
                        item.QuantityBuy = Math.Max(0, item.Quantity - (buyedInAubscription - allreadyBuyed));
                    }
                    else
                    {
                        // pour les produits non ajustable il suffix de les ajouter ou les inactives
                        if (itemsBuyed.Any(x => x.Id == item.ProductItemId && priceService != null))
                        {
                            // A fixed-quantity item already paid with a Service price needs no new
                            // purchase, and in a plan that modifies another its quantity is set to
                            // zero as well. An unpaid one is bought in full.
                            item.QuantityBuy = 0;
                            if (this.ModifyPlanId > 0)
                                item.Quantity = 0;
                        }
                        else
                        {
                            item.QuantityBuy = item.Quantity;
                        }
                    }
                }
                else
                {
                    item.QuantityBuy = item.Quantity;
                }
            }
        }

        /// <summary>
        /// Update prices of the plan from Price List
        /// </summary>
        public void SyncPrices()
        {
            // Product item references are refreshed from storage first. Each item is then
            // re-priced from the current PriceListRef, which replaces its previous price
            // collection.
            PrefetchProductItems();
            //chargement des prices des product item
            foreach (PlanItem item in PlanItems)
            {
                SetItemPrice(item);
            }
        }

        protected void SetItemPrice(PlanItem item)
        {
            // PriceListRef must be set, since it is read without a check. The item gets a new
            // PriceValueCollection holding every value for its product item, which is empty when
            // the list has no price for it.
            IEnumerable<PriceValue> prices = PriceListRef.PriceValues.Where(x => x.ProductItemId == item.ProductItemId);
            PriceValueCollection coll = new PriceValueCollection();
            coll.AddRange(prices);
            item.Prices = coll;
        }

        /// <summary>
        /// This method reset costs for each item and update total costs
        /// </summary>
        /// <param name="forced"></param>
        public void CalculateTotal(bool forced = false)
        {
            // Commands and soumissions keep their stored totals unless forced is true.
            if (!forced && PlanStatus != PlanStatusEnum.Proposition)
                return;

            // correction des prix nulle
            foreach (var item in PlanItems.Where(x => x.Prices.Any(y => y.Value < -double.Epsilon && y.Value > -1)))
            {
                item.NotifyPropertyTotalChanged();
            }

            // When both rates are zero they default to GST 0.05 and QST 0.09975. A plan with only
            // one rate set keeps it, and the other stays zero.
            if (QSTRate < double.Epsilon && GSTRate < double.Epsilon)
            {
                GSTRate = 0.05;
                QSTRate = 0.09975;
            }
            double subTotalBuy = 0;
            double ServicesTotalBuy = 0;
            double subTotalPeriodic = 0;
            // One pass sums three groups: buy totals of service items, buy totals of other items,
            // and the periodic total. The periodic total is the service total for Buy plans and
            // the rent total otherwise. An item whose total has no value adds nothing.
            foreach (PlanItem item in PlanItems)
            {
                if (item.BuyTotal.HasValue)
                {
                    // on différentie les services des autres produits
                    if (item.ProductItemRef.IsService)
                        ServicesTotalBuy += item.BuyTotal.Value;
                    else
                        subTotalBuy += item.BuyTotal.Value;
                }

                if (BuyMode == PlanBuyModeEnum.Buy)
                {
                    if (item.ServiceTotal.HasValue)
                    {
                        subTotalPeriodic += item.ServiceTotal.Value;
                    }
                }
                else
                {
                    if (item.RentTotal.HasValue)
                    {
                        subTotalPeriodic += item.RentTotal.Value;
                    }
                }
            }
            // Same proration as ServiceRatio. Only the periodic subtotal is prorated, never the
            // buy subtotals.
            double proratedApplyValue = 1;
            if (BuyMode == PlanBuyModeEnum.Buy && Begin.HasValue && End.HasValue && End.Value != Begin.Value.AddYears(1).AddDays(-1))
            {
                // facturation au prorata, calcul pour savoir quelle portion de l'abonnement facturer
                double nDays = (End.Value - Begin.Value).Days;
                double maxDays = (Begin.Value.AddYears(1).AddDays(-1) - Begin.Value).Days;
                proratedApplyValue = nDays / maxDays;
            }

            BuySubTotal = Math.Round(subTotalBuy, 2);
            PeriodicSubTotal = Math.Round(subTotalPeriodic * proratedApplyValue, 2);
            BuyServiceSubTotal = Math.Round(ServicesTotalBuy, 2);

            // Taxes are computed on the rounded subtotals and rounded again. For example, a buy
            // subtotal of 200 gives GST 10.00, QST 19.95 and a buy total of 229.95.
            BuyTaxGst = Math.Round(BuySubTotal * GSTRate, 2);
            BuyTaxQst = Math.Round(BuySubTotal * QSTRate, 2);

            PeriodicTaxGst = Math.Round(PeriodicSubTotal * GSTRate, 2);
            PeriodicTaxQst = Math.Round(PeriodicSubTotal * QSTRate, 2);

            BuyServiceTaxGst = Math.Round(BuyServiceSubTotal * GSTRate, 2);
            BuyServiceTaxQst = Math.Round(BuyServiceSubTotal * QSTRate, 2);

            BuyTotal = Math.Round(BuySubTotal + BuyTaxGst + BuyTaxQst, 2);
            PeriodicTotal = Math.Round(PeriodicSubTotal + PeriodicTaxGst + PeriodicTaxQst, 2);
            BuyServiceTotal = Math.Round(ServicesTotalBuy + BuyServiceTaxGst + BuyServiceTaxQst, 2);
        }

        /// <summary>
        /// add new item on the plan
        /// </summary>
        /// <param name="item"></param>
        public void AddItem(ProductItem item)
        {
            // Unlike FillNewPlan, the item is added whatever its default flag, each active option
            // starts inactive, and the price list is not looked up again, so PriceListRef must
            // already be set.
            PlanItem pi = null;
            pi = new PlanItem();
            pi.ProductItemRef = item;
            pi.PlanRef = this;
            pi.IsActive = true;
            if (item.QuantityAllowed)
                pi.Quantity = item.QuantityInDefaultPlan;
            else
                pi.Quantity = 1;
            this.SetItemPrice(pi);
            this.PlanItems.Add(pi);
            foreach (var option in item.ProductItems.Where(x => x.IsActive))
            {
                // on ajoute les option disponibles
                pi = new PlanItem();
                pi.ProductItemRef = option;
                pi.PlanRef = this;
                pi.IsActive = false;
                if (option.QuantityAllowed)
                    pi.Quantity = option.QuantityInDefaultPlan;
                else
                    pi.Quantity = 1;
                this.SetItemPrice(pi);
                this.PlanItems.Add(pi);
            }

            // QuantityBuy is then recomputed for all items of the plan, not only the ones just
            // added.
            SynchWithPurchase();
        }

        /// <summary>
        /// Clone the current plan
        /// </summary>
        /// <returns></returns>
        public Plan Clone(bool reset = true)
        {
            // The copy starts from a copy of the attributes and gets no Context argument. Tag and
            // ExtraContext are not copied.
            Plan plan = new Plan(this.Attributes.Clone());
            // With reset the copy becomes a new unsaved proposition: id zero, tracking fields
            // cleared, billing, invoice and cancellation dates removed, not archived, and a price
            // list chosen again for its Begin.
            if (reset)
            {
                plan.IsNew = true;
                plan.Attributes[StandardAttributes.Id] = 0;
                plan.Attributes[TrackingAttributes.DeletedDate] = null;
                plan.Attributes[TrackingAttributes.CreatedDate] = null;
                plan.Attributes[TrackingAttributes.CreatedUser] = null;
                plan.Attributes[TrackingAttributes.ModifiedDate] = null;
                plan.Attributes[TrackingAttributes.ModifiedUser] = null;
                plan.Attributes[PlanAttributes.Number] = null;// forcage de re généré un nouveax numero de plan
                plan.PlanStatus = PlanStatusEnum.Proposition;
                plan.CancellationDate = null;
                plan.BillingDate = null;
                plan.LastInvoiceDate = null;
                plan.AssignPriceList();
                plan.IsArchived = false;
            }
            // The lazily loaded item list is cleared first and then filled with clones of this
            // plan's items pointed at the copy. The source list is copied with ToList before the
            // loop.
            plan.PlanItems.Clear();
            foreach (var item in this.PlanItems.ToList())
            {
                var newITem = item.Clone();
                newITem.PlanRef = plan;
                plan.PlanItems.Add(newITem);
            }

            if (reset)
            {
                // Only a reset copy has QuantityBuy recomputed against purchases; both kinds are
                // re-priced from the copy's price list.
                plan.SynchWithPurchase();
            }
            plan.SyncPrices();
            return plan;
        }

        private void AssignPriceList()
        {
            // Picks the price list in force on Begin, or on today when there is no Begin. When
            // none exists, the plan keeps its current price list.
            var date = Begin.HasValue ? Begin.Value : DateTime.Today;
            var pl = PlanHelper.GetPriceListForDate(this.ProductId, date);
            if (pl != null)
            {
                PriceListId = pl.Id;
                PriceListRef = pl;
            }
        }

        #region Logic

        /// <summary>
        /// Method that save the object in soumission mode,
        /// If the plan has a status of soumission
        /// then fixe the status of old soumission plan on 'proposition'
        /// and fixe current plan values is lock;
        /// </summary>
        private void OnSaveSoumission(bool isNew)
        {
            // Prices are locked only when the plan becomes a soumission: when it is new, or when
            // its stored copy, loaded fresh into a separate Plan, has another status. Saving an
            // existing soumission again does nothing here.
            bool lockPrice = false;

            if (isNew)
                lockPrice = true;
            else
            {
                Plan plan = new Plan(Id, Context);
                DataAccessInstance.Load(Id, plan.Attributes);
                lockPrice = plan.PlanStatus != PlanStatusEnum.Soumission;
            }

            if (lockPrice)
            {
                // The current soumissions for the matter and product are turned back into archived
                // propositions and written straight through the data access, so their own DoSave
                // steps do not run.
                PlanCollection plans = PlanHelper.GetCurrentSoumission(MatterId, ProductId);
                foreach (Plan p in plans)
                {
                    p.PlanStatus = PlanStatusEnum.Proposition;
                    p.IsArchived = true;
                    DataAccessInstance.Save(p.Attributes, false);
                }

                // lock is value locked
                foreach (var item in PlanItems.Where(x => x.IsActive))
                {
                    // Each unlocked price of an active item is locked and saved on its own. Prices
                    // of inactive items stay unlocked.
                    foreach (var price in item.Prices.Where(x => !x.IsLocked))
                    {
                        price.IsLocked = true;
                        price.DoSave();
                    }
                }
            }
        }




        private void OnSaveCommand(bool isNew)
        {
            // As in OnSaveSoumission, the command steps run only when the plan becomes a command,
            // either new or coming from another stored status.
            bool lockPrice = false;

            if (isNew)
                lockPrice = true;
            else
            {
                Plan plan = new Plan(Id, Context);
                DataAccessInstance.Load(Id, plan.Attributes);
                lockPrice = plan.PlanStatus != PlanStatusEnum.Command;
            }

            if (lockPrice)
            {
                // date des nouveaux services

                if (!Begin.HasValue)
                {
                    Begin = DateTime.Today;
                }

                // A missing end is set to one year less a day after Begin for Buy plans. For other
                // plans this happens only when an active item's BaseCode starts with PJB;
                // otherwise the end stays open.
                if (!End.HasValue)
                {
                    if (BuyMode == PlanBuyModeEnum.Buy)
                        End = Begin.Value.AddYears(1).AddDays(-1);
                    else if (PlanItems.Any(x => x.IsActive && x.ProductItemRef.BaseCode.StartsWith("PJB")))
                    {
                        End = Begin.Value.AddYears(1).AddDays(-1);
                    }
                }

                if (!BillingDate.HasValue)
                {
                    // Billing starts on Begin when no billing date was set.
                    BillingDate = Begin.Value;
                }

                IsArchived = false;

                // A Buy plan with no active recurring item gets ModifyPlanId -1. That keeps it out
                // of the block below, so older plans are not cancelled for it.
                if (!PlanItems.Any(x => x.IsActive && x.ProductItemRef.IsRecurring) && BuyMode == PlanBuyModeEnum.Buy)
                {
                    ModifyPlanId = -1;
                }
                // Si c'est un nouveau service buy on doit anuler les ancienne service buy ou rent avec les meme id  product
                if (ModifyPlanId == 0 || BuyMode == PlanBuyModeEnum.Rent)
                {
                    // Rent plans always run this block and lose any ModifyPlanId. Each stored
                    // command of the same matter, product and buy mode is then either linked to
                    // this plan or cancelled and archived.
                    ModifyPlanId = 0;
                    PlanCollection plans = PlanHelper.GetPlans(MatterId, ProductId, false, Context);
                    foreach (Plan p in plans.Where(x => x.PlanStatus == PlanStatusEnum.Command && x.BuyMode == BuyMode))
                    {
                        bool isArchived = false;
                        if (p.ModifyPlanId != 0)
                        {
                            var ancestor = plans.FirstOrDefault(x => x.Id == p.ModifyPlanId);
                            if (ancestor != null)
                            {
                                // A plan that modified an ancestor in the same list is kept active
                                // and linked to this plan's Id when it ends after both that
                                // ancestor and this plan's Begin. A missing end counts as a fixed
                                // far-future date on both sides.
                                if (p.End.GetValueOrDefault(new DateTime(2099, 1, 1)) > ancestor.End.GetValueOrDefault(new DateTime(2099, 01, 01))
                                && p.End.GetValueOrDefault(new DateTime(2099, 1, 1)) > Begin.Value)
                                {
                                    isArchived = true;
                                    p.ModifyPlanId = Id;
                                }
                            }
                        }
                        if (!isArchived)
                        {
                            // mettre a jour si il ny a pas de cancelation date ou si celle ci est plus eleve
                            var end = Begin.Value.AddDays(-1);
                            // Other plans are archived and get a cancellation date of the day
                            // before this Begin, unless they already end before that day.
                            if (!p.End.HasValue || p.End.Value > end)
                                p.CancellationDate = end;

                            p.IsArchived = true;
                        }
                        // Saved through DoSaveWithoutSync, so these saves queue no OnModifCommand
                        // event of their own.
                        p.DoSaveWithoutSync();
                    }
                    if (BuyMode == PlanBuyModeEnum.Rent)
                    {
                        // Invoicing carries on from the first stored Rent command: its last
                        // invoice date is moved a month at a time until it reaches this plan's
                        // Begin. For example, a last invoice ten days before Begin gives a billing
                        // date one month after it, and LastInvoiceDate stays on that old invoice.
                        Plan lastPlan = plans.FirstOrDefault(x => x.PlanStatus == PlanStatusEnum.Command && x.BuyMode == BuyMode);
                        if (lastPlan != null && lastPlan.LastInvoiceDate != null)
                        {
                            DateTime dateLastInvoice = lastPlan.LastInvoiceDate.Value;
                            while (dateLastInvoice < Begin.Value)
                                dateLastInvoice = dateLastInvoice.AddMonths(1);

                            BillingDate = dateLastInvoice;
                            LastInvoiceDate = dateLastInvoice.AddMonths(-1);
                        }
                    }
                }

                // lock is value locked
                foreach (var item in PlanItems.Where(x => x.IsActive))
                {
                    foreach (var price in item.Prices.Where(x => !x.IsLocked))
                    {
                        price.IsLocked = true;
                        price.DoSave();
                    }
                }
            }


            // Unless disabled, the event is queued to run on a separate task after the storage
            // commits. MatterId and ProductRef are read only when that task runs, so ProductRef
            // must be loadable then.
            if (!this.ServerSyncIsDisabled)
            {
                //Fire Modif Command Event
                Context.Storage.AddOnCommit(() =>
                    Task.Factory.StartNew(() =>
                        DoOnModifCommand(this.MatterId, this.ProductRef.BaseCode)));
            }
        }

        /// <summary>
        /// Static, so one handler list serves all plans. Handlers receive the matter id and the
        /// product's BaseCode.
        /// </summary>
        public static event Action<int, string> OnModifCommand;
        protected void DoOnModifCommand(int matterId, string code)
        {
            // With no handler attached nothing happens. Otherwise the handlers run on the task
            // that raised the event.
            if (OnModifCommand != null)
            {

                OnModifCommand(matterId, code);
            }
        }
        #endregion Logic

        protected OBVATO.Core.DataObjects.Status DoSaveWithoutSync()
        {
            // The flag only covers this one DoSave call and is cleared after it returns.
            ServerSyncIsDisabled = true;
            var res = DoSave();
            ServerSyncIsDisabled = false;
            return res;
        }
        /// <summary>
        ///  this method is used for persist the object to the database
        /// </summary>
        /// <returns></returns>
        public override Status DoSave()
        {

            // Status-driven steps are skipped for Immutable and Internal contexts. They run before
            // base.DoSave, so the dates, archive flags and ModifyPlanId they change are saved with
            // the plan.
            if (Context.Mode != ContextMode.Immutable && Context.Mode != ContextMode.Internal)
            {
                if (PlanStatus == PlanStatusEnum.Soumission)
                {
                    OnSaveSoumission(IsNew);
                }

                if (PlanStatus == PlanStatusEnum.Command)
                {
                    OnSaveCommand(IsNew);
                }
            }
            
            // The change notification is queued only after a successful save and runs when the
            // storage commits; IsNew is read when that callback runs.
            Status stat = base.DoSave();
            if (stat == Status.Succeed)
                Context.Storage.AddOnCommit(() => DataObjectNotifier.RaiseDataObjectChanged(null, new DataObjectChangedEventArgs(this, IsNew)));
            

            return stat;
        }

        /// <summary>
        /// This method is used to delete the business object from the database
        /// </summary>
        /// <returns></returns>
        public override Status DoDelete()
        {
            // Change listeners are notified after the commit with isNew false. Deleting a command
            // also queues OnModifCommand, whatever ServerSyncIsDisabled holds.
            Status stat = base.DoDelete();
            if (stat == Status.Succeed)
            {
                Context.Storage.AddOnCommit(() => DataObjectNotifier.RaiseDataObjectChanged(null, new DataObjectChangedEventArgs(this, false)));

                if (PlanStatus == PlanStatusEnum.Command)
                    Context.Storage.AddOnCommit(() =>
                        Task.Factory.StartNew(() =>
                        DoOnModifCommand(this.MatterId, this.ProductRef.BaseCode)));
            }
                

            return stat;
        }
    }
}
