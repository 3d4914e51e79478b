using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// Represents the schema for the index data structure (IDS) schema with version 1.9
  /// </summary>
  public sealed class IndexedDataSchema_1_9 : Schema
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
          m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.IndexedDataSchema_1_9");
        }
        return m_logger;
      }
    }

    #endregion
    #region Constructors

    /// <summary>
    /// Create a new instance of IndexedDataSchema_1_9
    /// </summary>
	  public IndexedDataSchema_1_9() : base(c_name) 
	  {
		  // Upgrades indexed data from 1.8.
		  AddParent("IndexedDataSchema_1_8");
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
      return new DAIndexedDataSchema_1_9(storage);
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
      DAIndexedDataSchema dataAccess = this.DataAccessInstance(storage) as DAIndexedDataSchema;
      if (dataAccess != null)
      {
        dataAccess.CreateTableIndexes(entity);
      }
    }


    /// <summary>
    /// Migrate from previous <see cref="Schema"/> version.
    /// </summary>
    /// <param name="storage">The storage to migrate</param>
    /// <param name="progress">The optional progress indicator</param>
    /// <returns><see cref="Status.Success"/> if migration succeeded, another <see cref="Status"/> otherwise.</returns>
    protected override Status Migrate(DbStorage storage, IJCProgress progress)
    {
      // Create new context for the law firm owner
      Status status = Status.Success;
      // The context is built but not used by this migration.
      Context firmContext = new Context() { Storage = storage, CurrentUserCode = "jcupdate", Mode = ContextMode.Migration };

      // first remove any indexes belonging to new classes
      RemoveTableIndexes(storage);

      // Then recreate the index on document taking into account the new folder info
      CreateTableIndexes(storage);

      // Removing and then recreating the indexes rebuilds them against the new structure; the
      // method always reports success.
      return status;
    }

    #endregion
  }
}
