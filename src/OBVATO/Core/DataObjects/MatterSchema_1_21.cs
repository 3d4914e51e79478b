/*
 * Defines the 1.21 step of the "matter" schema chain. It does no data migration of its own and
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
  /// Component Matter 1.21 schema class
  /// </summary>
  public sealed class MatterSchema_1_21: Schema
  {
    /// <summary>
    /// The base name binds this step to the matter component, and AddParent names MatterSchema_1_20
    /// as its parent.
    /// </summary>
    public MatterSchema_1_21():
      base("matter")
    {
      this.AddParent("MatterSchema_1_20");
    }

    //----------------------------------------------------------------------
    /// <summary>
    /// Target schema related data access object.
    /// </summary>
    internal override DASchema GetDataAccessInstance(DbStorage storage)
    {
      // Each call returns a new data-access object for the given storage, so this class keeps no
      // data-access state.
      return new DAMatterSchema_1_21(storage);
    }
    
    //----------------------------------------------------------------------
    /// <summary>
    /// Component Matter 1.21 schema logger
    /// </summary>
    private Logger Log
    {
      get
      {
        // The logger is fetched by name on the first read of Log and reused afterwards.
        if (m_logger == null)
        {
          m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.MatterSchema_1_21");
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
