using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the phone numbers of actors; a number is kept as it was entered, so that
    /// a number read back compares equal to the same number entered again (BTForm, BTActor).
    /// </summary>
    internal class DAPhone : DataAccessBase
    {
        public DAPhone(DbStorage storage)
            : base(BusinessEntity.Phone, storage)
        {
        }

        public override object FromAttribute(Enum attribute, object value)
        {
            if (value is JCPhoneNumber)
                return ((JCPhoneNumber)value).RawInput;

            return base.FromAttribute(attribute, value);
        }
    }
}
