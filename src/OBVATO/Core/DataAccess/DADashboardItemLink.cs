/*
 * Stores dashboard tile links through the generic data access, converting only the parameters
 * attribute. ToAttribute turns the stored JSON into a DashboardItemParams when reading, and
 * FromAttribute turns it back into compact JSON when writing; every other attribute goes to the
 * base.
 */
using System;
using Newtonsoft.Json;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// A user's placement of a dashboard tile; its parameters are JSON in the row and a
    /// DashboardItemParams in the object, as for the tiles (DADashboardItem).
    /// </summary>
    internal class DADashboardItemLink : DataAccessBase
    {
        public DADashboardItemLink(DbStorage storage) : base(BusinessEntity.DashboardItemLink, storage) { }

        public override object ToAttribute(Enum attribute, object value)
        {
            if (attribute.Equals(DashboardItemLinkAttributes.ItemLinkParams))
            {
                string jsonParams = value.CastTo<String>();
                // A null or empty stored string gives null params rather than a deserialization
                // error.
                return string.IsNullOrEmpty(jsonParams) ? null : JsonConvert.DeserializeObject<DashboardItemParams>(jsonParams);
            }
            return base.ToAttribute(attribute, value);
        }

        public override object FromAttribute(Enum attribute, object value)
        {
            if (attribute.Equals(DashboardItemLinkAttributes.ItemLinkParams))
            {
                if (value == null)
                    return null;
                JsonSerializerSettings settings = new JsonSerializerSettings();
                // Members at their default values are left out of the JSON; reading it back gives
                // them their defaults again, so the round trip keeps the values.
                settings.DefaultValueHandling = DefaultValueHandling.Ignore;
                return JsonConvert.SerializeObject(value, Formatting.None, settings);
            }
            return base.FromAttribute(attribute, value);
        }
    }
}
