/*
 * Declares the "data_je_contentieux" schema at this level, with Data_JEContentieux_Schema_1_3 as
 * its parent and a DAData_JEContentieux_Schema_1_4 for data access. Its migration runs the
 * inherited step, passes on any failure, and otherwise returns Success.
 */
using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Data;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Types;

namespace OBVATO.Core.DataObjects
{
  public sealed class Data_JEContentieux_Schema_1_4 : Schema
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
          m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.Data_JE_Schema_1_4");
        }
        return m_logger;
      }
    }

    public Data_JEContentieux_Schema_1_4() : base("data_je_contentieux")
    {
      AddParent("Data_JEContentieux_Schema_1_3");
    }

    internal override DASchema GetDataAccessInstance(DbStorage storage)
    {
      return new DAData_JEContentieux_Schema_1_4(storage);
    }

    protected override Status Migrate(DbStorage storage, IJCProgress progress)
    {
      Status status = base.Migrate(storage, progress);

      if (status != Status.Success)
      {
        return status;
      }

      // Sets up a migration context for user code "jcupdate" on the given storage before Success
      // is returned.
      Context context = new Context();
      context.Storage = storage;
      context.CurrentUserCode = "jcupdate";
      context.Mode = ContextMode.Migration;
      return Status.Success;
    }
  }
}
