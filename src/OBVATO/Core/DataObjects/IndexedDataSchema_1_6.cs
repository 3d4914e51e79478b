using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// Represents the schema for the index data structure (IDS) schema with version 1.6
  /// </summary>
  public sealed class IndexedDataSchema_1_6 : Schema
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
          m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.IndexedDataSchema_1_6");
        }
        return m_logger;
      }
    }

    #endregion
    #region Constructors

    /// <summary>
    /// Create a new instance of IndexedDataSchema_1_6
    /// </summary>
	  public IndexedDataSchema_1_6() : base(c_name) 
	  {
		  // Upgrades indexed data from 1.5 through structure changes only.
		  AddParent("IndexedDataSchema_1_5");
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
      return new DAIndexedDataSchema_1_6(storage);
    }

    #endregion
  }
}
