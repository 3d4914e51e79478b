/*
 * Defines the "corporate" schema class, which names CorporateSchema_1_8 as its parent and returns
 * a DACorporateSchema_1_9 over the given storage whenever data access is requested.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Data;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
  public sealed class CorporateSchema_1_9 : Schema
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
          m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.CorporateSchema_1_9");
        }
        return m_logger;
      }
    }

    public CorporateSchema_1_9() : base("corporate")
    {
      AddParent("CorporateSchema_1_8");
    }

    internal override DASchema GetDataAccessInstance(DbStorage storage)
    {
      return new DACorporateSchema_1_9(storage);
    }
  }
}
