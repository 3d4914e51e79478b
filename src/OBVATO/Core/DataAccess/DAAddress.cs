using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to addresses: business.address with business.north_america_address or
    /// business.international_address after the address format. The postal code is kept as its
    /// text and the format by its name in lower case ("northamerica", "international"), as the
    /// reports compare it.
    /// </summary>
    internal class DAAddress : DataAccessExtended
    {
        public DAAddress(DbStorage storage)
            : base(BusinessEntity.Address, new Enum[] { BusinessEntity.NorthAmericaAddress, BusinessEntity.InternationalAddress }, storage)
        {
        }

        protected override Enum ExtensionEntity(JCAttributeCollection attributes)
        {
            object format = attributes[AddressAttributes.Format];
            if (format == null)
                return null;

            return Convert.ToInt32(format) == (int)AddressFormat.NorthAmerica ? (Enum)BusinessEntity.NorthAmericaAddress : BusinessEntity.InternationalAddress;
        }

        public override object ToAttribute(Enum attribute, object value)
        {
            if (attribute.Equals(AddressAttributes.Format) && value != null && !(value is AddressFormat))
                return (AddressFormat)Enum.Parse(typeof(AddressFormat), value.ToString(), true);

            return base.ToAttribute(attribute, value);
        }

        public override object FromAttribute(Enum attribute, object value)
        {
            if (value is JCPostalCode)
                return value.ToString();

            if (value is AddressFormat)
                return value.ToString().ToLowerInvariant();

            return base.FromAttribute(attribute, value);
        }
    }
}
