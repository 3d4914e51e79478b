using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class CountryCreator : Singleton<CountryCreator>, IBusinessObjectCreator<Country>
    {
        /// <summary>
        /// The country read by id; null when it cannot be read.
        /// </summary>
        public Country Create(int id, Context context)
        {
            Country country = new Country(id, context);
            return country.Load() == Status.Success ? country : null;
        }

        public Country Create(JCAttributeCollection attributes, Context context)
        {
            return new Country(attributes, context);
        }
    }
}
