using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// Represents the schema for the indexed Jaltetro schema with version 1.0
  /// </summary>
  public sealed class IndexedJaltetroSchema_1_0 : Schema
  {
    #region Public Constants

    /// <summary>
    /// Public name of the schema
    /// </summary>
    public const string c_name = "JaltetroIndexed";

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
          // The logger name differs from the class name, so log filters must use this exact
          // string.
          m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.JaltetroIndexedSchema_1_0");
        }
        return m_logger;
      }
    }

    #endregion

    #region Constructors

    /// <summary>
    /// Create a new instance of IndexedJaltetroSchema_1_0
    /// </summary>
    public IndexedJaltetroSchema_1_0() : base(c_name)
    {
      // The first version has no parent; it depends only on indexed data 1.0.
      AddDependency("IndexedDataSchema_1_0");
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
      return new DAJaltetroIndexedSchema_1_0(storage);
    }


    #endregion
  }
}
