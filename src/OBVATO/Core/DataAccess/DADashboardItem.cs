/*
 * Maps dashboard items to storage and keeps their parameter object as a JSON string in the
 * database. ToAttribute turns the stored JSON into a DashboardItemParams object. FromAttribute
 * serializes it back, and every other attribute goes to the base class. DoSave writes the row and
 * then reloads it, so values assigned by the database reach the caller's collection.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

using Newtonsoft.Json;

using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    internal class DADashboardItem : DataAccessBase
    {
        private Logger m_logger;
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DADashboardItem");
                return m_logger;
            }
        }

        public DADashboardItem(DbStorage storage) : base(BusinessEntity.DashboardItem, storage) { }

        public override object ToAttribute(Enum attribute, object value)
        {
            // Only the ItemParams attribute is converted here. The stored string is parsed into a
            // DashboardItemParams instance.
            if (attribute.Equals(DashboardItemAttributes.ItemParams))
            {
                string jsonParams = value.CastTo<String>();
                return Newtonsoft.Json.JsonConvert.DeserializeObject<DashboardItemParams>(jsonParams);
            }
            else
                return base.ToAttribute(attribute, value);
        }

        public override object FromAttribute(Enum attribute, object value)
        {
            if (attribute.Equals(DashboardItemAttributes.ItemParams))
            {
                // Ensure default values are not serialized in the json string (which may be extremely long) - see DefaultValueHandling.Ignore below
                JsonSerializerSettings settings = new JsonSerializerSettings();
                settings.DefaultValueHandling = DefaultValueHandling.Ignore;
                string jsonParams = JsonConvert.SerializeObject(value, Formatting.None, settings);
                return jsonParams;
            }
            else
                return base.FromAttribute(attribute, value);
        }

        /// <summary>
        /// Inserts the item when isNew is set and updates it otherwise. For an update, the
        /// attributes must already hold the item's Id, because the reload below reads it.
        /// </summary>
        internal override void DoSave(JCAttributeCollection attributes, bool isNew)
        {
            JCAttributeCollection currentAttributes;
            using (DbCommand queryCmd = this.Storage.CreateCommand())
            {
                queryCmd.CommandType = System.Data.CommandType.Text;

                if (isNew)
                {
                    queryCmd.CommandText = BuildCreateQuery(attributes).CommandText;
                    // The insert query returns the new key as a scalar. For example, a returned 42
                    // is stored as the Id and then used to reload row 42.
                    attributes[StandardAttributes.Id] = Convert.ToInt32(queryCmd.ExecuteScalar());
                }
                else
                {
                    queryCmd.CommandText = BuildSaveQuery(attributes).CommandText;
                    queryCmd.ExecuteNonQuery();
                }

                queryCmd.CommandText = "";
            }

            //Restore all attributes, as the database can contain fields whose value shall not be overwritten (e.g timestamp processed assigned at insert)
            currentAttributes = new JCAttributeCollection();
            // Reloads into a separate collection, so the values written by the query above can be
            // compared with what the database now holds.
            DoLoad(Convert.ToInt32(attributes[StandardAttributes.Id]), currentAttributes);
            currentAttributes.Remove(DashboardItemAttributes.ItemParams); //Prevent wrong parameters put in caches
            // The overwrite copies the reloaded database values onto the caller's attributes.
            // Because ItemParams was removed first, the caller's own parameter object is kept.
            attributes.Overwrite(currentAttributes);
        }
    }
}
