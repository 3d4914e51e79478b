/*
 * Step of the multi_entities schema chain following MultiEntitiesSchema_1_7; it defines no
 * migration of its own and only provides this version's data access object.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
	public sealed class MultiEntitiesSchema_1_8 : Schema
	{
		public new const string c_name = "multi_entities";
		
        private Logger                  m_logger;

		public MultiEntitiesSchema_1_8():base("multi_entities")
		{
			AddParent("MultiEntitiesSchema_1_7");
		}

		/// <summary>
		/// A new data access object bound to the given storage is returned on each call.
		/// </summary>
		internal override DASchema GetDataAccessInstance(DbStorage storage)
		{
			return new DAMultiEntitiesSchema_1_8(storage);
		}

		private Logger Log
		{
			get
			{
				if (m_logger == null)
					m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.MultiEntitiesSchema_1_8");
				return m_logger;
			}
		}
	}
}
