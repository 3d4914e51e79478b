/*
 * Synchronizes the system intervenor role definitions, as the 1.19 step of the matter component,
 * by passing a fresh context on the given storage to BTIntervenor.SyncSystemIntervenorRoleDefs.
 */
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.Types;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Security;

namespace OBVATO.Core.DataObjects
{
  //************************************************************************
  /// <summary>
  /// Component Matter 1.19 schema class
  /// </summary>
  public sealed class MatterSchema_1_19: Schema
  {
    /// <summary>
    /// The base name binds this step to the matter component, and AddParent names MatterSchema_1_18
    /// as its parent.
    /// </summary>
    public MatterSchema_1_19():
      base("matter")
    {
      this.AddParent("MatterSchema_1_18");
    }

    //----------------------------------------------------------------------
    /// <summary>
    /// Target schema related data access object.
    /// </summary>
    internal override DASchema GetDataAccessInstance(DbStorage storage)
    {
      // Each call returns a new data-access object for the given storage.
      return new DAMatterSchema_1_19(storage);
    }

    protected override Status Migrate(DbStorage storage, IJCProgress progress)
    {
      // This context sets only storage and user code. Unlike the other migrating matter steps
      // here, it sets no Mode and does not turn off indexation.
      Context context = new Context();
      context.Storage = storage;
      context.CurrentUserCode = "jcupdate";

      // The step reports the status that this call returns.
      Status status = BTIntervenor.SyncSystemIntervenorRoleDefs(context);

      return status;
    }

    //----------------------------------------------------------------------
    /// <summary>
    /// Component Matter 1.19 schema logger
    /// </summary>
    private Logger Log
    {
      get
      {
        // The logger is fetched by name on the first read of Log and reused afterwards.
        if (m_logger == null)
        {
          m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.MatterSchema_1_18");
        }
        return m_logger;
      }
    }
    /// <summary>
    /// Stays null until Log is first read.
    /// </summary>
    private Logger m_logger;
  } 
  //************************************************************************
}
