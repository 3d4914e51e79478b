/*
 * Defines the 1.5 step of the "list" schema chain. It does no data migration of its own and only
 * links to its parent step and to its data-access object.
 */
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
  //************************************************************************
  /// <summary>
  /// Component List 1.5 schema class
  /// </summary>
  public sealed class ListSchema_1_5: Schema
  {
    /// <summary>
    /// The base name binds this step to the list component, and AddParent names ListSchema_1_4 as
    /// its parent.
    /// </summary>
    public ListSchema_1_5():
      base("list")
    {
      this.AddParent("ListSchema_1_4");
    }

    //----------------------------------------------------------------------
    /// <summary>
    /// Target schema related data access object.
    /// </summary>
    internal override DASchema GetDataAccessInstance(DbStorage storage)
    {
      // Each call returns a new data-access object for the given storage, so this class keeps no
      // data-access state.
      return new DAListSchema_1_5(storage);
    }
    
    //----------------------------------------------------------------------
    /// <summary>
    /// Component List 1.5 schema logger
    /// </summary>
    private Logger Log
    {
      get
      {
        // The logger is fetched by name on the first read of Log and reused afterwards.
        if (m_logger == null)
        {
          m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.ListSchema_1_5");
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
