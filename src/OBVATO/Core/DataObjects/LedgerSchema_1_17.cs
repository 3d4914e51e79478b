/*
 * Defines the 1.17 step of the "ledger" schema chain. It does no data migration of its own and
 * only links to its parent step and to its data-access object.
 */
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
  //************************************************************************
  /// <summary>
  /// Component Ledger 1.17 schema class
  /// </summary>
  public sealed class LedgerSchema_1_17: Schema
  {
    /// <summary>
    /// The base name binds this step to the ledger component, and AddParent names LedgerSchema_1_16
    /// as its parent.
    /// </summary>
    public LedgerSchema_1_17():
      base("ledger")
    {
      this.AddParent("LedgerSchema_1_16");
    }

    //----------------------------------------------------------------------
    /// <summary>
    /// Target schema related data access object.
    /// </summary>
    internal override DASchema GetDataAccessInstance(DbStorage storage)
    {
      // Each call returns a new data-access object for the given storage, so this class keeps no
      // data-access state.
      return new DALedgerSchema_1_17(storage);
    }
    
    //----------------------------------------------------------------------
    /// <summary>
    /// Component Ledger 1.17 schema logger
    /// </summary>
    private Logger Log
    {
      get
      {
        // The logger is fetched by name on the first read of Log and reused afterwards.
        if (m_logger == null)
        {
          m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.LedgerSchema_1_17");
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
