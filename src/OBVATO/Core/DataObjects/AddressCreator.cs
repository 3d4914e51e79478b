using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Builds the address of the kind its format names.
    /// </summary>
    public class AddressCreator : Singleton<AddressCreator>, IBusinessObjectCreator<Address>
    {
        /// <summary>
        /// The address read by id; null when it cannot be read.
        /// </summary>
        public Address Create(int id, Context context)
        {
            JCAttributeCollection attributes = new JCAttributeCollection();
            attributes[StandardAttributes.Id] = id;
            Address address = Create(attributes, context);
            return address.Load() == Status.Success ? Create(address.Attributes, context) : null;
        }

        public Address Create(JCAttributeCollection attributes, Context context)
        {
            if (Convert.ToInt32(attributes[AddressAttributes.Format]) == (int)AddressFormat.International)
                return new InternationalAddress(attributes, context);
            return new NorthAmericanAddress(attributes, context);
        }
    }
}
