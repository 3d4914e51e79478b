/*
 * Defines version 1.0 of the data schema named by c_name for BusinessEntity, and BuildCreateQuery
 * assembles its full creation script. The script first declares four classification systems and
 * links each one to the actor class it applies to. It then declares Boolean role properties on
 * physical and moral actors, and finally appends the core resource scripts. The 1.1 subclass
 * overrides BuildCreateQuery without calling it, so these steps belong only to the 1.0 query.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Data.JE;
using OBVATO.Core.Storage;
using System;
using Logging = OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    class DAData_JEContentieux_Schema_1_0 : DASchema
    {
        /// <summary>
        /// Schema name given to DASchema; every later JEContentieux version reaches it only through
        /// this class's constructor.
        /// </summary>
        private static string c_name = "business\\data_je_contentieux";

        public DAData_JEContentieux_Schema_1_0(DbStorage storage)
            : this(new Version(1, 0), storage)
        {
        }

        public DAData_JEContentieux_Schema_1_0(Version version, DbStorage storage)
            : base(typeof(BusinessEntity), c_name, version, storage)
        {
        }

        /// <summary>
        /// Everything is added to one builder in order: classification definitions, their links to
        /// actor classes, role property definitions, then the resource scripts.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder query = this.Storage.CreateQueryBuilder();

            // Each call passes an English name, a French name, a system id, four flags and a date.
            // Only the first flag differs: it is true here and for ActivitySectors, and false for
            // Cae and NAICS. Dates are parsed with a fixed format and the invariant culture, so
            // the machine culture cannot change them, and a badly formed string would throw
            // FormatException.
            query += BuildClassificationDef("Occupations", "Occupations", Classes.ClassificationSystemIds.Occupations, true, false, false, false, DateTime.ParseExact("2014-11-26", "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));
            query += BuildClassificationDef("Economic activity sector (REQ)", "Classification des activités économiques (REQ)", Classes.ClassificationSystemIds.Cae, false, false, false, false, DateTime.ParseExact("2013-02-21", "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));
            query += BuildClassificationDef("North American Industry Classification System (NAICS)", "Système de classification des industries de l'Amérique du Nord (SCIAN)", Classes.ClassificationSystemIds.NAICS, false, false, false, false, DateTime.ParseExact("2012-01-01", "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));
            query += BuildClassificationDef("Activity sectors", "Secteurs d'activités", Classes.ClassificationSystemIds.ActivitySectors, true, false, false, false, DateTime.ParseExact("2015-02-02", "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));

            // The links refer to the system ids declared just above. Occupations goes to
            // PhysicalActor and the other three go to MoralActor; the class ids come from
            // Classes.ClassIds.Get on the DataObjects types.
            query += BuildClassificationDefLink(Classes.ClassificationSystemIds.Occupations, Classes.ClassIds.Get(typeof(OBVATO.Core.DataObjects.PhysicalActor)));
            query += BuildClassificationDefLink(Classes.ClassificationSystemIds.Cae, Classes.ClassIds.Get(typeof(OBVATO.Core.DataObjects.MoralActor)));
            query += BuildClassificationDefLink(Classes.ClassificationSystemIds.NAICS, Classes.ClassIds.Get(typeof(OBVATO.Core.DataObjects.MoralActor)));
            query += BuildClassificationDefLink(Classes.ClassificationSystemIds.ActivitySectors, Classes.ClassIds.Get(typeof(OBVATO.Core.DataObjects.MoralActor)));

            // Every role property here is Boolean, sits in the SystemRoles group and passes the
            // same true flag. Each one pairs an English and French label with the actor class that
            // carries it and an ActorPropIds value.
            query += BuildPropertyDef("Lawyer", "Avocat", Classes.ClassIds.Get(typeof(OBVATO.Core.DataObjects.PhysicalActor)), Classes.ActorPropIds.Lawyer, Classes.PropertyGroupIds.SystemRoles, true, PropertyDataType.Boolean);
            query += BuildPropertyDef("Lawyer firm", "Cabinet d'avocat", Classes.ClassIds.Get(typeof(OBVATO.Core.DataObjects.MoralActor)), Classes.ActorPropIds.LawFirm, Classes.PropertyGroupIds.SystemRoles, true, PropertyDataType.Boolean);

            query += BuildPropertyDef("Financial institution", "Institution financière", Classes.ClassIds.Get(typeof(OBVATO.Core.DataObjects.MoralActor)), Classes.ActorPropIds.Bank, Classes.PropertyGroupIds.SystemRoles, true, PropertyDataType.Boolean);

            query += BuildPropertyDef("Accountant", "Comptable", Classes.ClassIds.Get(typeof(OBVATO.Core.DataObjects.PhysicalActor)), Classes.ActorPropIds.Accountant, Classes.PropertyGroupIds.SystemRoles, true, PropertyDataType.Boolean);
            query += BuildPropertyDef("Accountant firm", "Cabinet de comptables", Classes.ClassIds.Get(typeof(OBVATO.Core.DataObjects.MoralActor)), Classes.ActorPropIds.AccountingFirm, Classes.PropertyGroupIds.SystemRoles, true, PropertyDataType.Boolean);

            query += BuildPropertyDef("Client", "Client", Classes.ClassIds.Get(typeof(OBVATO.Core.DataObjects.PhysicalActor)), Classes.ActorPropIds.Client, Classes.PropertyGroupIds.SystemRoles, true, PropertyDataType.Boolean);
            query += BuildPropertyDef("Employee", "Employé", Classes.ClassIds.Get(typeof(OBVATO.Core.DataObjects.PhysicalActor)), Classes.ActorPropIds.Employee, Classes.PropertyGroupIds.SystemRoles, true, PropertyDataType.Boolean);

            // Client, and Supplier below, use the same property id on both PhysicalActor and
            // MoralActor. Lawyer and Accountant instead use separate ids for the person and for
            // the firm.
            query += BuildPropertyDef("Client", "Client", Classes.ClassIds.Get(typeof(OBVATO.Core.DataObjects.MoralActor)), Classes.ActorPropIds.Client, Classes.PropertyGroupIds.SystemRoles, true, PropertyDataType.Boolean);

            query += BuildPropertyDef("Supplier", "Fournisseur", Classes.ClassIds.Get(typeof(OBVATO.Core.DataObjects.PhysicalActor)), Classes.ActorPropIds.Supplier, Classes.PropertyGroupIds.SystemRoles, true, PropertyDataType.Boolean);
            query += BuildPropertyDef("Supplier", "Fournisseur", Classes.ClassIds.Get(typeof(OBVATO.Core.DataObjects.MoralActor)), Classes.ActorPropIds.Supplier, Classes.PropertyGroupIds.SystemRoles, true, PropertyDataType.Boolean);

            // Core data is added first, and the events, matter, Jaltetro, roles and permissions scripts
            // follow. Roles must come before permissions.
            query += Data_JE_SchemaRes_1_0.dataCore;
            query += Data_JE_SchemaRes_1_0.dataEvents;
            query += Data_JE_SchemaRes_1_0.dataMatter;
            query += Data_JE_SchemaRes_1_0.dataJaltetro;
            query += Data_JE_SchemaRes_1_0.dataRoles;
            query += Data_JE_SchemaRes_1_0.dataPermsisions;

            return query;
        }

#region Logging stuff.
        private Logging.Logger m_logger;
        private Logging.Logger Log
        {
            get
            {
                // Built on the first read of Log and reused after that.
                if (m_logger == null)
                {
                    m_logger = Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JE_Schema_1_0");
                }

                return m_logger;
            }
        }
#endregion
    }
}
