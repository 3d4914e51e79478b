using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{  
  /// <summary>
  /// Represents the schema for the event schema with version 1.5
  /// </summary>
  public sealed class EventSchema_1_5 : Schema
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
        if (m_logger == null)
        {
          m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.EventSchema_1_5");
        }
        return m_logger;
      }
    }

    #endregion
    #region Constructors

    /// <summary>
    /// Create a new instance of EventSchema_1_5
    /// </summary>
	  public EventSchema_1_5() : base("event") 
	  {
		  // Upgrades the event schema from 1.4; it requires indexed data schema 1.6 first.
		  AddParent("EventSchema_1_4");
      AddDependency("IndexedDataSchema_1_6");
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
      return new DAEventSchema_1_5(storage);
    }

    #endregion

  }
}
