/*
 * Gives intervenor role definitions entity-bound data access, passing the IntervenorRoleDef entity
 * and the storage to the shared base class.
 */
using System.Data.Common;

using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    internal class DAIntervenorRoleDef : DataAccessBase
    {
        private Logger m_logger;
        private Logger Log
        {
            get
            {
                // Creates the logger on its first use and reuses it after that.
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIntervenorRoleDef");
                return m_logger;
            }
        }

        public DAIntervenorRoleDef(DbStorage storage) : base(MatterEntity.IntervenorRoleDef, storage) { }
    }
}
