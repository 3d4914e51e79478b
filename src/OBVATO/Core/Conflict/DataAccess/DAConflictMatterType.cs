/*
 * Reads and writes conflict matter types and stores the per-language texts of Value as a JSON
 * object in one text column. Every other attribute goes through the base conversion.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using OBVATO.Core.Conflict.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.Conflict.DataAccess
{
    /// <summary>
    /// Data access for the conflict table of ConflictMatterType.
    /// </summary>
    internal class DAConflictMatterType : DataAccessBase
    {
        public DAConflictMatterType(DbStorage storage)
            : base(ConflictEntities.MatterType, storage)
        {
        }

        /// <summary>
        /// The texts by language are stored as JSON.
        /// </summary>
        public override object ToAttribute(Enum attribute, object value)
        {
            // A non-empty string such as {"en":"Civil","fr":"Civil"} becomes a two-entry
            // dictionary; null, an empty string or a value that is not a string reads as null.
            if (attribute.Equals(ConflictMatterTypeAttributes.Value))
                return value is string json && !string.IsNullOrEmpty(json) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(json) : null;
            return base.ToAttribute(attribute, value);
        }

        public override object FromAttribute(Enum attribute, object value)
        {
            // Any non-null value is serialized, so an empty dictionary is stored as {} and reads
            // back as empty, not null.
            if (attribute.Equals(ConflictMatterTypeAttributes.Value))
                return value != null ? JsonConvert.SerializeObject(value) : null;
            return base.FromAttribute(attribute, value);
        }
    }
}
