/*
 * Defines the "data_je_contentieux" schema class, which names Data_JEContentieux_Schema_1_0 as its
 * parent and returns a DAData_JEContentieux_Schema_1_1 over the given storage for data access.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
  public sealed class Data_JEContentieux_Schema_1_1 : Schema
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
          m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Data_JE_Schema_1_1");
        }
        return m_logger;
      }
    }

    public Data_JEContentieux_Schema_1_1() : base("data_je_contentieux")
    {
      AddParent("Data_JEContentieux_Schema_1_0");
    }

    internal override DASchema GetDataAccessInstance(DbStorage storage)
    {
      return new DAData_JEContentieux_Schema_1_1(storage);
    }
  }
}
