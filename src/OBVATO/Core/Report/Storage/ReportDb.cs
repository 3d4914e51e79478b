using System.Diagnostics;

using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.Report.Storage {
  /// <summary>
  /// Base storage of Report
  /// </summary>
  public class ReportDb : DatabaseDescriptor {
    private Logger m_logger;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="name">The name</param>
    /// <param name="checkParentAndDependencies">If true, the check on the parent storage and dependencies is performed</param>
    public ReportDb(string name, bool checkParentAndDependencies = true) : base(name, checkParentAndDependencies) { }

    /// <summary>
    /// Checks if it's a certain type of IDbStorage
    /// </summary>
    /// <param name="storage">The storage to check</param>
    /// <returns>True is the descriptor is a descendant</returns>
    public override bool IsKindOf(DbStorage storage) {
      // Debug.Assert runs only in DEBUG builds, so release builds take no null check here.
      Debug.Assert(storage != null, "storage is not defined!");

      return true;
    }

    /// <summary>
    /// Build and add the schemas in the correct order (used by the constructor)
    /// </summary>
    protected override void BuildSchemasList() {
      // Schemas are added in this fixed order, base schema first and report schema last. Inserting
      // one shifts the position of every schema listed after it.
      AddSchema("BaseSchema_1_1");
      AddSchema("IntegritySchema_1_5");
      AddSchema("ReportSchema_1_0");
    }

    private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.Storage.ReportDb"));
  }
}
