/*
 * Imports jurisdiction and judicial district lists from embedded CSV text, as the 1.23 step of the
 * matter component. The import runs only when the ProductID singleton reports the product value
 * tested here. Migrate encodes each resource string into a memory stream and passes it to the
 * matching business tool's CSV import. Jurisdictions go first, and the step stops at the first
 * import that fails.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataAccess.Schema.Matter;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;
using System.IO;
using System.Text;

namespace OBVATO.Core.DataObjects
{
  //************************************************************************
  /// <summary>
  /// Component Matter 1.23 schema class
  /// </summary>
  public sealed class MatterSchema_1_23: Schema
  {
    //----------------------------------------------------------------------
    public MatterSchema_1_23():
      base("matter")
    {
      // The base name binds this step to the matter component, and AddParent names
      // MatterSchema_1_22 as its parent.
      this.AddParent("MatterSchema_1_22");
    }

    //----------------------------------------------------------------------
    /// <summary>
    /// Target schema related data access object.
    /// </summary>
    internal override DASchema GetDataAccessInstance(DbStorage storage)
    {
      return new DAMatterSchema_1_23(storage);
    }

    //----------------------------------------------------------------------
    protected override Status Migrate(DbStorage storage, IJCProgress progress)
    {
      Context context = new Context();
      context.Storage = storage;
      context.CurrentUserCode = "jcupdate";
      context.Mode = ContextMode.Migration;
      context.DisableIndexation();

      Status status = Status.Success;

      // For any other product ID nothing is imported and the step returns Success.
      if (Singleton<ProductID>.Instance.ID() == ProductID.Product.JuriAgenda)
      {
        string jurisdictions = MatterSchemaRes_1_23.jurisdiction1_23;
        // The text is written as UTF-16 with Encoding.Unicode, and the same encoding is passed to
        // the import, so the bytes are read back as they were written. The using block disposes
        // the stream after the import.
        using (MemoryStream stream = new MemoryStream(Encoding.Unicode.GetBytes(jurisdictions)))
        {
          status = BTJurisdiction.ImportFromCSV(stream, context, Encoding.Unicode);
          // If the jurisdiction import fails, its status is returned and the district import does
          // not run.
          if (status != Status.Success)
          {
            return status;
          }
        }

        // Districts are imported only after the jurisdiction import has returned Success.
        string judicialDistricts = MatterSchemaRes_1_23.judicial_districts1_23;
        using (MemoryStream stream = new MemoryStream(Encoding.Unicode.GetBytes(judicialDistricts)))
        {
          status = BTJudicialDistrict.ImportFromCSV(stream, context, Encoding.Unicode);
          if (status != Status.Success)
          {
            return status;
          }
        }
      }

      // Reached only when every import that ran succeeded, so returning Success here matches
      // status.
      return Status.Success;
    }

    //----------------------------------------------------------------------
    /// <summary>
    /// Component Matter 1.23 schema logger
    /// </summary>
    private Logger Log
    {
      get
      {
        if (m_logger == null)
        {
          m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.MatterSchema_1_23");
        }
        return m_logger;
      }
    }
    private Logger m_logger;
  }
  //************************************************************************
}
