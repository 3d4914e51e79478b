using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A country: its name is an entry of the country name list, its divisions (provinces,
    /// states) belong to it.
    /// </summary>
    public class Country : Territory
    {
        private LazyBusinessObjectCollection<DivisionCollection> m_Divisions;
        private LazyBusinessObject<Currency> m_DefaultCurrency;

        public Country(Context context = null) : base(0, context)
        {
        }

        public Country(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public Country(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Divisions = CreateLazyDependency(Singleton<DivisionCollectionCreator>.Instance, DivisionAttributes.CountryId);
            m_DefaultCurrency = new LazyBusinessObject<Currency>(Singleton<CurrencyCreator>.Instance, this, TerritoryAttributes.DefaultCurrencyId, false, Context);
        }

        protected override LocalizableString GetName(int nameId)
        {
            return Singleton<LocalizableStringManager>.Instance.GetLocalizableString(ListTypeNames.CountryName, nameId, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DACountry(Context.Storage);
        }

        /// <summary>
        /// Loads the country of that abbreviation ("CA", "US"), whatever its letter case.
        /// </summary>
        public Status Load(string abbreviation)
        {
            return Load(new Criterion(BusinessEntity.Country, TerritoryAttributes.Abbreviation, abbreviation, Criterion.Operators.EqualIgnoreCase));
        }

        public DivisionCollection Divisions
        {
            get { return m_Divisions.Value; }
        }

        /// <summary>
        /// The currency used in the country.
        /// </summary>
        public Currency DefaultCurrency
        {
            get { return m_DefaultCurrency.Value; }
            set { SetObjectProperty(nameof(DefaultCurrency), m_DefaultCurrency, value); }
        }
    }
}
