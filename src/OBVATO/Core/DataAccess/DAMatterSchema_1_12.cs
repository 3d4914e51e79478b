using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.DataAccess.Schema.Matter;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Step 1.12 of the "matter" schema: the fee impositions, which fix for a period the fee level
    /// of an employee on a matter (business.fee_imposition), and the respondent of a client or
    /// supplier in its own column (MatterSchema_1_12 moves it there from the client and supplier
    /// data). Later steps extend the mapping.
    /// </summary>
    public class DAMatterSchema_1_12 : DAMatterSchema_1_11
    {
        public DAMatterSchema_1_12(DbStorage storage)
            : this(storage, new Version(1, 12))
        {
        }

        public DAMatterSchema_1_12(DbStorage storage, Version version)
            : base(storage, version)
        {
            RegisterTable(MatterEntity.FeeImposition, "business.fee_imposition", BuildFeeImpositionMapping);
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + MatterSchemaRes_1_12.tables;
        }

        protected virtual void BuildFeeImpositionMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            AddLifetimeMappings(mapper);
            mapper.AddMapping(FeeImpositionAttributes.MatterId, "matter_id");
            mapper.AddMapping(FeeImpositionAttributes.EmployeeId, "employee_id");
            mapper.AddMapping(FeeImpositionAttributes.FeeLevelId, "fee_level_id");
        }

        protected override void BuildClientBOMapping(StorageAttributesMapper mapper)
        {
            base.BuildClientBOMapping(mapper);
            mapper.AddMapping(ClientBOAttributes.RespondantId, "respondent_id");
        }

        protected override void BuildSupplierBOMapping(StorageAttributesMapper mapper)
        {
            base.BuildSupplierBOMapping(mapper);
            mapper.AddMapping(SupplierBOAttributes.RespondantId, "respondent_id");
        }
    }
}
