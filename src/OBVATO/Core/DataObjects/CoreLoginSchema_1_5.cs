/*
 * Defines the "core_login" schema class, which names CoreLoginSchema_1_4 as its parent and returns
 * a DACoreLoginSchema_1_5 over the given storage whenever data access is requested.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Data;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Types;

namespace OBVATO.Core.DataObjects
{
  public sealed class CoreLoginSchema_1_5 : Schema
  {
    /// <summary>
    /// Filled on the first read of Log and reused by every later read.
    /// </summary>
    private Logger m_logger;
    private Logger Log
    {
      get
      {
        if (m_logger == null)
        {
          m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.CoreLoginSchema_1_5");
        }
        return m_logger;
      }
    }

    public CoreLoginSchema_1_5() : base("core_login")
    {
      AddParent("CoreLoginSchema_1_4");
    }

    internal override DASchema GetDataAccessInstance(DbStorage storage)
    {
      return new DACoreLoginSchema_1_5(storage);
    }
  }
}
