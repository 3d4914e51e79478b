/*
 * Defines the 1.48 step of the "indexed_data" schema chain. It does no data migration of its own
 * and only links to its parent step and to its matching data-access object.
 */
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
  //************************************************************************
  /// <summary>
  /// Component IndexedData 1.48 schema class
  /// </summary>
  public sealed class IndexedDataSchema_1_48: Schema
  {
    /// <summary>
    /// The base name binds this step to the indexed_data component, and AddParent names
    /// IndexedDataSchema_1_47 as its parent.
    /// </summary>
    public IndexedDataSchema_1_48():
      base("indexed_data")
    {
      this.AddParent("IndexedDataSchema_1_47");
    }

    //----------------------------------------------------------------------
    /// <summary>
    /// Target schema related data access object.
    /// </summary>
    internal override DASchema GetDataAccessInstance(DbStorage storage)
    {
      // Each call returns a new data-access object for the given storage, so this class keeps no
      // data-access state.
      return new DAIndexedDataSchema_1_48(storage);
    }
    
    //----------------------------------------------------------------------
    /// <summary>
    /// Component IndexedData 1.48 schema logger
    /// </summary>
    private Logger Log
    {
      get
      {
        // The logger is fetched by name the first time Log is read and is reused after that.
        if (m_logger == null)
        {
          m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.IndexedDataSchema_1_48");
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
