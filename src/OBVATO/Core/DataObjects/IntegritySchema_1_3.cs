using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// Represents the schema for the integrity structure (IDS) schema with version 1.3
  /// </summary>
  public sealed class IntegritySchema_1_3 : Schema
  { 
    #region Public Constants

    /// <summary>
    /// Public name of the schema
    /// </summary>
    public const string c_name = "integrity";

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
          m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.IntegritySchema_1_3");
        }
        return m_logger;
      }
    }

    #endregion
    #region Constructors

    /// <summary>
    /// Create a new instance of IntegritySchema_1_3
    /// </summary>
	  public IntegritySchema_1_3() : base(c_name) 
	  {
		  // Upgrades the integrity schema from 1.2 through structure changes only.
		  AddParent("IntegritySchema_1_2");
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
      return new DAIntegritySchema_1_3(storage);
    }

    #endregion
  }
}
