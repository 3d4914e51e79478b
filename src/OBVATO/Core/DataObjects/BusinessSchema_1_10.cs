/*
 * Defines the "business" schema class, which names BusinessSchema_1_9 as its parent and returns a
 * DABusinessSchema_1_10 bound to the given storage whenever its data access object is requested.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Data;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
  public sealed class BusinessSchema_1_10 : Schema
  {
    public const string c_name = "business";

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
          m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.BusinessSchema_1_10");
        }
        return m_logger;
      }
    }

    public BusinessSchema_1_10() : base(c_name)
    {
      AddParent("BusinessSchema_1_9");
    }

    internal override DASchema GetDataAccessInstance(DbStorage storage)
    {
      return new DABusinessSchema_1_10(storage);
    }
  }
}
