/*
 * Defines the 1.7 step of the "permission" schema chain, with no data migration of its own. It
 * links to its parent step and to its data-access object, and exposes the same component string
 * through the public constant c_name.
 */
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
  //************************************************************************
  /// <summary>
  /// Component Permission 1.7 schema class
  /// </summary>
  public sealed class PermissionSchema_1_7: Schema
  {
    #region Constants

    /// <summary>Component mame</summary>
    public const string c_name = "permission";

    #endregion

    /// <summary>
    /// The base name repeats the c_name value, and AddParent names PermissionSchema_1_6 as this
    /// step's parent.
    /// </summary>
    public PermissionSchema_1_7():
      base("permission")
    {
      this.AddParent("PermissionSchema_1_6");
    }

    //----------------------------------------------------------------------
    /// <summary>
    /// Target schema related data access object.
    /// </summary>
    internal override DASchema GetDataAccessInstance(DbStorage storage)
    {
      // Each call returns a new data-access object for the given storage, so this class keeps no
      // data-access state.
      return new DAPermissionSchema_1_7(storage);
    }
    
    //----------------------------------------------------------------------
    /// <summary>
    /// Component Permission 1.7 schema logger
    /// </summary>
    private Logger Log
    {
      get
      {
        // The logger is fetched by name on the first read of Log and reused afterwards.
        if (m_logger == null)
        {
          m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.PermissionSchema_1_7");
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
