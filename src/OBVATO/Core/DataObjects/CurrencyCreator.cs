using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class CurrencyCreator : Singleton<CurrencyCreator>, IBusinessObjectCreator<Currency>
    {
        /// <summary>
        /// The currency read by id; null when it cannot be read.
        /// </summary>
        public Currency Create(int id, Context context)
        {
            Currency item = new Currency(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public Currency Create(JCAttributeCollection attributes, Context context)
        {
            return new Currency(attributes, context);
        }

        /// <summary>
        /// The currency of the ISO code (as the currency table holds it); null when there is none.
        /// </summary>
        public Currency Create(string isoCode, Context context)
        {
            if (string.IsNullOrEmpty(isoCode))
                return null;

            Currency item = new Currency(context);
            return item.Load(new Filter.Criterion(BusinessEntity.Currency, CurrencyAttributes.IsoCode, isoCode)) == Status.Success ? item : null;
        }
    }
}
