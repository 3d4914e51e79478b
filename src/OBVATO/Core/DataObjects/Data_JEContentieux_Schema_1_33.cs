/*
 * Defines version 1.33 of the data_je_contentieux schema. The constructor registers
 * Data_JEContentieux_Schema_1_32 as its parent, and GetDataAccessInstance builds the matching 1.33
 * data-access object over the storage passed in; the class defines no migration step of its own.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects;

#pragma warning disable CA1708 // identifiers differ by case alone
public sealed class Data_JEContentieux_Schema_1_33 : Schema
#pragma warning restore CA1708 // identifiers differ by case alone
{
  private Logger? m_logger;

  public Data_JEContentieux_Schema_1_33()
    : base("data_je_contentieux")
  {
    AddParent("Data_JEContentieux_Schema_1_32");
  }

  internal override DASchema GetDataAccessInstance(DbStorage? storage)
  {
    return new DAData_JEContentieux_Schema_1_33(storage);
  }

  private Logger Log
  {
    get
    {
      // The logger is created on first access and then cached in m_logger.
      if (m_logger == null)
      {
        m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEContentieux_Schema_1_33");
      }
      return m_logger;
    }
  }
}
