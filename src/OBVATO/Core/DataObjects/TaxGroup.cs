using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The taxes that apply together to a kind of client or service (its Type, an item of the tax
    /// group types) in a division (a province or state; none: everywhere).
    /// </summary>
    public class TaxGroup : BusinessObject
    {
        private LocalizableString m_Name;
        private LazyBusinessObject<Division> m_Division;
        private LazyBusinessObject<ClassificationItem> m_Type;
        private LazyBusinessObjectCollection<TaxGroupItemCollection> m_Taxes;

        public TaxGroup(Context context = null) : base(context)
        {
        }

        public TaxGroup(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public TaxGroup(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Division = new LazyBusinessObject<Division>(Singleton<DivisionCreator>.Instance, this, TaxGroupAttributes.DivisionId, false, Context);
            m_Type = new LazyBusinessObject<ClassificationItem>(Singleton<ClassificationItemCreator>.Instance, this, TaxGroupAttributes.TypeId, false, Context);
            m_Taxes = CreateLazyDependency(Singleton<TaxGroupItemCollectionCreator>.Instance, TaxGroupItemAttributes.TaxGroupId);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DATaxGroup(Context.Storage);
        }

        public override string ToString()
        {
            return Name != null ? Name.Value : string.Empty;
        }

        /// <summary>
        /// The taxes of the group on the amount at the date, in the group's order: for each, the
        /// taxed amount and the tax, not rounded (the callers round the totals they keep).
        /// </summary>
        public IEnumerable<TaxDetails> Compute(decimal amount, DateTime date)
        {
            List<TaxDetails> details = new List<TaxDetails>();
            foreach (TaxGroupItem item in Taxes.Where(x => !x.IsDeleted && x.Tax != null).OrderBy(x => x.Rank))
            {
                TaxDetails detail = new TaxDetails();
                detail.SetTax(item.Tax);
                detail.Amount = amount;
                detail.ComputedTax = item.Tax.Compute(amount, date);
                details.Add(detail);
            }
            return details;
        }

        /// <summary>
        /// The taxes included in a total: the amount before taxes is found so that it plus the
        /// group's taxes on it (as Compute gives them, each rounded to the cent) make the total; the
        /// rounding difference stays in the amount before taxes.
        /// </summary>
        public IEnumerable<TaxDetails> Reverse(decimal amountAfterTaxes, DateTime date, out decimal amountBeforeTaxes)
        {
            // The taxes are linear in the amount: fixed + rate * amount.
            decimal fixedPart = Compute(decimal.Zero, date).Sum(x => x.ComputedTax);
            decimal rate = Taxes.Where(x => !x.IsDeleted && x.Tax != null).Sum(x => x.Tax.Compute(1m, date) - x.Tax.Compute(decimal.Zero, date));

            decimal estimate = ((amountAfterTaxes - fixedPart) / (1 + rate)).AsAmount();
            List<TaxDetails> details = Compute(estimate, date).ToList();
            foreach (TaxDetails detail in details)
                detail.ComputedTax = detail.ComputedTax.AsAmount();
            amountBeforeTaxes = amountAfterTaxes - details.Sum(x => x.ComputedTax);
            foreach (TaxDetails detail in details)
                detail.Amount = amountBeforeTaxes;
            return details;
        }

        /// <summary>
        /// The group can be used: each of its taxes has a rate and the accounts of the tax paid and
        /// received.
        /// </summary>
        public bool ConfigIsValid()
        {
            return Taxes.Where(x => !x.IsDeleted).All(x => x.Tax != null && x.Tax.Rates.Any()
                && x.Tax.PaidGLAccountId.GetValueOrDefault() > 0 && x.Tax.ReceivedGLAccountId.GetValueOrDefault() > 0);
        }

        /// <summary>
        /// The name, a localizable string of the "tax_group_name" list.
        /// </summary>
        public LocalizableString Name
        {
            get
            {
                if (m_Name == null && Attributes[TaxGroupAttributes.NameId] != null)
                    m_Name = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(ListTypeNames.TaxGroupName, Convert.ToInt32(Attributes[TaxGroupAttributes.NameId]), Context);
                return m_Name;
            }
            set { SetAttribute(TaxGroupAttributes.NameId, value, ref m_Name); }
        }

        public int SystemId
        {
            get { return Convert.ToInt32(Attributes[TaxGroupAttributes.SystemId]); }
            set { SetAttribute(TaxGroupAttributes.SystemId, value); }
        }

        public int? DivisionId
        {
            get { return Attributes[TaxGroupAttributes.DivisionId] as int?; }
            set
            {
                if (SetNullableAttribute(TaxGroupAttributes.DivisionId, value))
                {
                    m_Division.Reset();
                    NotifyPropertyChanged(nameof(Division));
                }
            }
        }

        public Division Division
        {
            get { return m_Division.Value; }
            set { SetObjectProperty(nameof(Division), m_Division, value); }
        }

        public int? TypeId
        {
            get { return Attributes[TaxGroupAttributes.TypeId] as int?; }
            set
            {
                if (SetNullableAttribute(TaxGroupAttributes.TypeId, value))
                {
                    m_Type.Reset();
                    NotifyPropertyChanged(nameof(Type));
                }
            }
        }

        /// <summary>
        /// The kind of group: an item of the tax group types (GST only, PST only, both, none).
        /// </summary>
        public ClassificationItem Type
        {
            get { return m_Type.Value; }
            set { SetObjectProperty(nameof(Type), m_Type, value); }
        }

        public TaxGroupItemCollection Taxes
        {
            get { return m_Taxes.Value; }
        }
    }
}
