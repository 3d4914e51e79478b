/*
 * Declares the root of the JE mandat schema chain at version 1.0. It derives from DASchema, passes
 * BusinessEntity and c_name to it, and appends Data_JEMandat_SchemaRes_1_0.dataMatter to its
 * create query.
 */
using System;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess.Schema.Data.Mandat;

namespace OBVATO.Core.DataAccess
{

    internal class DAData_JEMandat_Schema_1_0 : DASchema
    {
		private Logger m_logger;

        public DAData_JEMandat_Schema_1_0(DbStorage storage)
            : this(new Version(1, 0), storage)
        {
        }

        public DAData_JEMandat_Schema_1_0(Version version, DbStorage storage)
            : base(typeof(BusinessEntity), c_name, version, storage)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
			return Storage.CreateQueryBuilder() + Data_JEMandat_SchemaRes_1_0.dataMatter;
        }

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JEMandat_Schema_1_0");
				}
				return m_logger;
			}
		}
		
		/// <summary>
		/// Because c_name is static, it can be used in the constructor initializer, and the escaped
		/// backslash is stored as one character.
		/// </summary>
		private static string c_name = "business\\data_je_mandat";
    }

}
