/*
 * Data access for the ActivityCodeMapping entity. It converts the RelationType attribute between
 * its ActivityCodeMappingType enum form in attribute collections and an int for storage, and
 * defers every other attribute to the base class conversions.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

using Logger = OBVATO.Utilities.Logging.Logger;

namespace OBVATO.Core.DataAccess
{
    class DAActivityCodeMapping : DataAccessBase
    {
        private Logger m_logger;

        public DAActivityCodeMapping(DbStorage storage) : base(EventEntity.ActivityCodeMapping, storage)
        {

        }

        /// <summary>
        /// Database-to-attribute direction. The cast is an unboxing, so the value must be boxed as
        /// the enum or its underlying integral type.
        /// </summary>
        public override object ToAttribute(Enum attribute, object value)
        {
            if(attribute.Equals(ActivityCodeMappingAttributes.RelationType))
            {
                return (ActivityCodeMappingType)value;
            }
                
            return base.ToAttribute(attribute, value);
        }

        /// <summary>
        /// Attribute-to-database direction, mirroring ToAttribute so a RelationType value
        /// round-trips.
        /// </summary>
        public override object FromAttribute(Enum attribute, object value)
        {
            if (attribute.Equals(ActivityCodeMappingAttributes.RelationType))
            {
                return (int)value;
            }

            return base.FromAttribute(attribute, value);
        }

        private Logger Log
        {
            get
            {
                // The logger is created on first access and cached in m_logger.
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAActivityCodeMapping");
                }

                return m_logger;
            }
        }
    }
}
