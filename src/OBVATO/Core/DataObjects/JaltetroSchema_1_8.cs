using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using OBVATO.Classes;

namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// Represents the schema for the Jaltetro schema with version 1.8
  /// </summary>
  public sealed class JaltetroSchema_1_8 : Schema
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
          m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.JaltetroSchema_1_8");
        }
        return m_logger;
      }
    }

    #endregion

    #region Constructors

    /// <summary>
    /// Create a new instance of JaltetroSchema_1_8
    /// </summary>
    public JaltetroSchema_1_8() : base("jaltetro")
    {
      // Upgrades the Jaltetro schema from 1.7.
      AddParent("JaltetroSchema_1_7");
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
      return new DAJaltetroSchema_1_8(storage);
    }

    /// <summary>
    /// Migrate from previous <see cref="Schema"/> version.
    /// </summary>
    /// <param name="storage">The storage to migrate</param>
    /// <param name="progress">The optional progress indicator</param>
    /// <returns><see cref="Status.Success"/> if migration succeeded, another <see cref="Status"/> otherwise.</returns>
    protected override Status Migrate(DbStorage storage, Types.IJCProgress progress)
    {
      // Create new context for the law firm owner
      Context firmContext = new Context() { Storage = storage, CurrentUserCode = "jcupdate", Mode = ContextMode.Migration };

      // Looks up the matter type classification so Jaltetro folders can be linked to it.
      ClassificationDef matterTypesDef = BTClassification.GetClassificationDef(firmContext, ClassificationSystemIds.MatterTypes, false);

      // The link makes matter types available as a classification on JaltetroFolder objects.
      ClassificationDefLink folderMatterTypeDef = new ClassificationDefLink(firmContext)
      {
        DefinitionId = matterTypesDef.Id,
        ObjectClassId = ClassIds.Get(typeof(JaltetroFolder))
      };

      // No base migration is called here, so the result of this save is the only status returned.
      Status status = folderMatterTypeDef.Save();

      return status;
    }
    #endregion
  }
}
