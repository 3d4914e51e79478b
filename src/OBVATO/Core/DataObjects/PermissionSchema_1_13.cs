/*
 * Defines the 1.13 step of the "permission" schema chain. It does no data migration of its own and
 * only links to its parent step and to its data-access object.
 */
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
  //************************************************************************
  /// <summary>
  /// Component Permission 1.13 schema class
  /// </summary>
  public sealed class PermissionSchema_1_13: Schema
  {
    /// <summary>
    /// The base name binds this step to the permission component, and AddParent names
    /// PermissionSchema_1_12 as its parent.
    /// </summary>
    public PermissionSchema_1_13():
      base("permission")
    {
      this.AddParent("PermissionSchema_1_12");
    }

    //----------------------------------------------------------------------
    /// <summary>
    /// Target schema related data access object.
    /// </summary>
    internal override DASchema GetDataAccessInstance(DbStorage storage)
    {
      // Each call returns a new data-access object for the given storage, so this class keeps no
      // data-access state.
      return new DAPermissionSchema_1_13(storage);
    }
    
    //----------------------------------------------------------------------
    /// <summary>
    /// Component Permission 1.13 schema logger
    /// </summary>
    private Logger Log
    {
      get
      {
        // The logger is fetched by name on the first read of Log and reused afterwards.
        if (m_logger == null)
        {
          m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.PermissionSchema_1_13");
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
