/*
 * Defines the "business" schema class, which names BusinessSchema_1_8 as its parent, declares a
 * dependency on MatterSchema_1_2, and returns a DABusinessSchema_1_9 bound to the given storage
 * for data access.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Data;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Types;

namespace OBVATO.Core.DataObjects
{
  public sealed class BusinessSchema_1_9 : Schema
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
          m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.BusinessSchema_1_9");
        }
        return m_logger;
      }
    }

    public BusinessSchema_1_9() : base(c_name)
    {
      AddParent("BusinessSchema_1_8");
      AddDependency("MatterSchema_1_2");
    }

    internal override DASchema GetDataAccessInstance(DbStorage storage)
    {
      return new DABusinessSchema_1_9(storage);
    }
  }
}
