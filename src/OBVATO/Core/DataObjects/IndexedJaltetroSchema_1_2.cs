using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
  //************************************************************************
  /// <summary>
  /// Component Jaltetro 1.2 schema class
  /// </summary>
  public sealed class IndexedJaltetroSchema_1_2: Schema
  {
    #region Constants

    /// <summary>Component mame</summary>
    public const string c_name = "JaltetroIndexed";

    #endregion

    /// <summary>
    /// The base key must stay equal to c_name.
    /// </summary>
    public IndexedJaltetroSchema_1_2():
      base("JaltetroIndexed")
    {
      this.AddParent("IndexedJaltetroSchema_1_1");
      // Beyond its own predecessor, this step requires that Jaltetro has reached 1.10 before it runs.
      this.AddDependency("JaltetroSchema_1_10");
    }

    //----------------------------------------------------------------------
    /// <summary>
    /// Target schema related data access object.
    /// </summary>
    internal override DASchema GetDataAccessInstance(DbStorage storage)
    {
      // The data-access class name differs in word order from this class name; both are referenced
      // as written.
      return new DAJaltetroIndexedSchema_1_2(storage);
    }

    //----------------------------------------------------------------------
    /// <summary>
    /// Component Jaltetro 1.2 schema logger
    /// </summary>
    private Logger Log
    {
      get
      {
        // The logger is created on first use only; its name follows the file name, not the class
        // name.
        if (m_logger == null)
        {
          m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.JaltetroIndexedSchema_1_2");
        }
        return m_logger;
      }
    }
    private Logger m_logger;
  } 
  //************************************************************************
}
