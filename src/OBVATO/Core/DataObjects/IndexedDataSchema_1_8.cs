using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// Represents the schema for the index data structure (IDS) schema with version 1.8
  /// </summary>
  public sealed class IndexedDataSchema_1_8 : Schema
  { 
    #region Public Constants

    /// <summary>
    /// Public name of the schema
    /// </summary>
    public const string c_name = "indexed_data";

    #endregion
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
        if (m_logger == null)
        {
          m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.IndexedDataSchema_1_8");
        }
        return m_logger;
      }
    }

    #endregion
    #region Constructors

    /// <summary>
    /// Create a new instance of IndexedDataSchema_1_8
    /// </summary>
	  public IndexedDataSchema_1_8() : base(c_name) 
	  {
		  AddParent("IndexedDataSchema_1_7");
      // Event schema 1.6 must be present before this version's index tables are built.
      AddDependency("EventSchema_1_6");
		  return;    
	  }

    #endregion

    #region Protected Methods

    /// <summary>
    /// Gets the specific DASchema instance for this schema
    /// </summary>
    /// <param name="storage">The storage to use</param>
    /// <returns>The DASchema instance</returns>
    internal override DASchema GetDataAccessInstance(DbStorage storage)
    {
      return new DAIndexedDataSchema_1_8(storage);
    }

    /// <summary>
    /// Removes all new indexes from any table..
    /// </summary>
    /// <param name="storage">Storage to work on</param>
    /// <param name="entity">The optional entity to apply the changes in.</param>
    internal void RemoveTableIndexes(DbStorage storage, IndexedDataEntity? entity = null)
    {
      // The call does nothing when the data-access instance is not a DAIndexedDataSchema.
      DAIndexedDataSchema dataAccess = this.DataAccessInstance(storage) as DAIndexedDataSchema;
      if (dataAccess != null)
      {
        dataAccess.RemoveTableIndexes(entity);
      }
    }

    /// <summary>
    /// Creates all new indexes from any table.
    /// </summary>
    /// <param name="storage">Storage to work on</param>
    /// <param name="entity">The optional entity to apply the change in</param>
    internal void CreateTableIndexes(DbStorage storage, IndexedDataEntity? entity = null)
    {
      // With a null entity the change applies to every table.
      DAIndexedDataSchema dataAccess = this.DataAccessInstance(storage) as DAIndexedDataSchema;
      if (dataAccess != null)
      {
        dataAccess.CreateTableIndexes(entity);
      }
    }


    #endregion
  }
}
