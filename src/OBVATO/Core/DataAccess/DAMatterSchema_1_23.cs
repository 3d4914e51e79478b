/*
 * Adds schema step 1.23 of the matter schema on top of 1.22. It registers three tables with their
 * mapping callbacks, and the 1.23 tables script creates them. Courthouse ties the other two
 * together: each row maps a district id and a jurisdiction id, along with an actor id.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.DataAccess.Schema.Matter;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Step 1.23 of the "matter" schema: the jurisdictions, the judicial districts and their courthouses, which the
    /// migration of MatterSchema_1_23 fills from its data resources. Each name is the id of a
    /// localizable string ("judicial_district_name"...).
    /// </summary>
    public class DAMatterSchema_1_23 : DAMatterSchema_1_22
    {
        /// <summary>
        /// The argument order here is storage then version, the reverse of the indexed-data and
        /// multi-entities steps.
        /// </summary>
        public DAMatterSchema_1_23(DbStorage storage)
            : this(storage, new Version(1, 23))
        {
        }

        public DAMatterSchema_1_23(DbStorage storage, Version version)
            : base(storage, version)
        {
            RegisterTable(MatterEntity.Jurisdiction, "business.jurisdiction", BuildJurisdictionMapping);
            RegisterTable(MatterEntity.JudicialDistrict, "business.judicial_district", BuildJudicialDistrictMapping);
            RegisterTable(MatterEntity.Courthouse, "business.courthouse", BuildCourthouseMapping);
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // The create query is the 1.23 tables script as it stands.
            return Storage.CreateQueryBuilder() + MatterSchemaRes_1_23.tables;
        }

        /// <summary>
        /// Virtual and passed as a delegate, so a later step's override becomes the mapping used
        /// for this table.
        /// </summary>
        protected virtual void BuildJurisdictionMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            // Besides the name, a jurisdiction maps a code and a chamber, while a judicial
            // district maps only a code and a name.
            mapper.AddMapping(JurisdictionAttributes.JurisdictionCode, "code");
            mapper.AddMapping(JurisdictionAttributes.JurisdictionChamber, "chamber");
            mapper.AddMapping(JurisdictionAttributes.JurisdictionName, "name");
        }

        protected virtual void BuildJudicialDistrictMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            mapper.AddMapping(JudicialDistrictAttributes.JudicialDistrictCode, "code");
            mapper.AddMapping(JudicialDistrictAttributes.JudicialDistrictName, "name");
        }

        protected virtual void BuildCourthouseMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            // The district_id and jurisdiction_id columns are named after the two tables above;
            // actor_id is named after an actor.
            mapper.AddMapping(CourthouseAttributes.DistrictId, "district_id");
            mapper.AddMapping(CourthouseAttributes.JurisdictionId, "jurisdiction_id");
            mapper.AddMapping(CourthouseAttributes.ActorId, "actor_id");
        }
    }
}
