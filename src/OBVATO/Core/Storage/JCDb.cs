using System.Diagnostics;

namespace OBVATO.Core.Storage
{
    /// <summary>
    /// The firm's database, the default data kind of CoreModule ("JCDb"): the latest version of
    /// every schema of the core (base, lists, logins, business objects, matters, events, indexed
    /// data, documents, ledgers, corporate records, permissions, audit, publishing...), then the
    /// data schemas that fill them. Schemas that a feature adds on demand (the LEDES invoices)
    /// register themselves when used.
    /// </summary>
    public class JCDb : DatabaseDescriptor
    {
        public JCDb(string name, bool checkParentAndDependencies = true)
            : base(name, checkParentAndDependencies)
        {
        }

        public override bool IsKindOf(DbStorage storage)
        {
            Debug.Assert(storage != null, "storage is not defined!");

            return true;
        }

        /// <summary>
        /// The base schema comes first: every other one records its version in base.schema_version.
        /// Its last step (1.18) comes after the lists and the matters, whose matter types its
        /// migration numbers.
        /// </summary>
        protected override void BuildSchemasList()
        {
            AddSchema("BaseSchema_1_17");
            AddSchema("ListSchema_1_12");
            AddSchema("IntegritySchema_1_5");
            AddSchema("CoreLoginSchema2_1_0");
            AddSchema("IndexedCoreLoginSchema_1_2");
            AddSchema("BusinessSchema_1_63");
            AddSchema("BusinessSchema2_1_4");
            AddSchema("BusinessSchema3_1_0");
            AddSchema("MatterSchema_1_33");
            AddSchema("MatterSchema2_1_0");
            AddSchema("BaseSchema_1_18");
            AddSchema("EventSchema_1_35");
            AddSchema("IndexedDataSchema_1_69");
            AddSchema("IndexedDataSchema2_1_1");
            AddSchema("JaltetroSchema_1_24");
            AddSchema("IndexedJaltetroSchema_1_8");
            AddSchema("LedgerSchema_1_28");
            AddSchema("LedgerSchema2_1_0");
            AddSchema("CorporateSchema_1_26");
            AddSchema("CorporateSchema2_1_0");
            AddSchema("PermissionSchema_1_49");
            AddSchema("PermissionSchema2_1_2");
            AddSchema("PermissionSchema3_1_3");
            AddSchema("AuditSchema_1_2");
            AddSchema("DashboardSchema_1_1");
            AddSchema("FiltersSchema_1_0");
            AddSchema("ServicesSchema_1_4");
            AddSchema("PublishingSchema_1_9");
            AddSchema("DocGeneratorSchema2_1_7");
            AddSchema("DocGeneratorSchema3_1_0");
            AddSchema("ImportExportSchema_1_6");
            AddSchema("ThirdPartyIntegrationSchema_1_0");
            AddSchema("ThirdPartyIndexedSchema_1_0");
            AddSchema("CalculatorSchema_1_0");
            AddSchema("ConflictSchema_1_6");
            AddSchema("CRMSchema_1_0");
            // The firm's data (chart of accounts, taxes, activity codes, titles, roles...), on
            // the latest version of the schemas above; each chain creates its dependencies first.
            AddSchema("Data_JEContentieux_Schema_1_39");
            AddSchema("Data_JEContentieux2_Schema_1_3");
            AddSchema("Data_JEContentieux3_Schema_1_1");
            AddSchema("Data_JEContentieux4_Schema_1_0");
            AddSchema("Data_JEAvocat_Schema_1_10");
            AddSchema("Data_JEMandat_Schema_1_8");
        }
    }
}
