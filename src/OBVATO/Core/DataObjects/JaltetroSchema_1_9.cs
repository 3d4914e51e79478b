using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// Represents the schema for the Jaltetro schema with version 1.9
  /// </summary>
  public sealed class JaltetroSchema_1_9 : Schema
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
          m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.JaltetroSchema_1_9");
        }
        return m_logger;
      }
    }

    #endregion

    #region Constructors

    /// <summary>
    /// Create a new instance of JaltetroSchema_1_9
    /// </summary>
    public JaltetroSchema_1_9() : base("jaltetro")
    {
      // Upgrades the Jaltetro schema from 1.8 through structure changes only.
      AddParent("JaltetroSchema_1_8");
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
      return new DAJaltetroSchema_1_9(storage);
    }

    #endregion
  }
}
