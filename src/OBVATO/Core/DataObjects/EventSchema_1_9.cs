using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{  
  /// <summary>
  /// Represents the schema for the event schema with version 1.9
  /// </summary>
  public sealed class EventSchema_1_9 : Schema
  {

    #region Private Properties

    /// <summary>
    /// Store the logger this class uses
    /// </summary>
    private OBVATO.Utilities.Logging.Logger m_logger;

    /// <summary>
    /// Get the Logger
    /// </summary>
    private Logger Log
    {
      get
      {
        // The logger is created on first use and then reused for the life of this instance.
        if (m_logger == null)
        {
          m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.EventSchema_1_9");
        }
        return m_logger;
      }
    }

    #endregion
    #region Constructors

    /// <summary>
    /// Create a new instance of EventSchema_1_9
    /// </summary>
	  public EventSchema_1_9() : base("event") 
	  {
		  // Upgrades the event schema from 1.8; the ledger schema must exist first because the
		  // migration assigns tax groups that rely on ledger data.
		  AddParent("EventSchema_1_8");
      AddDependency("LedgerSchema_1_0");
		  return;    
	  }

    #endregion

    #region Protected methods

    /// <summary>
    /// Gets the specific DASchema instance for this schema
    /// </summary>
    /// <param name="storage">The storage to use</param>
    /// <returns>The DASchema instance</returns>
    internal override DASchema GetDataAccessInstance(DbStorage storage)
    {
      return new DAEventSchema_1_9(storage);
    }

    /// <summary>
    /// Migrate from previous <see cref="Schema"/> version.
    /// </summary>
    /// <param name="storage">The storage to migrate</param>
    /// <param name="progress">The optional progress indicator</param>
    /// <returns><see cref="Status.Success"/> if migration succeeded, another <see cref="Status"/> otherwise.</returns>
    protected override Status Migrate(DbStorage storage, IJCProgress progress)
    {
      Status status;
      // The base migration runs before the data step so the 1.9 structure is in place when
      // activity definitions are updated.
      status = base.Migrate(storage, progress);
      if (status != Status.Success)
      {
        return status;
      }
      // The status of the tax group assignment is passed back to the caller.
      return LedgerTestData.AssignTaxGroupToActivityDefs(new Context() { Storage = storage, CurrentUserCode = "jctest", Mode = ContextMode.Migration });
    }

    #endregion
  }
}
