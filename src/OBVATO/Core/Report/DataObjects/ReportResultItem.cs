/*
 * Represents one item of a report result as a business object, storing its ids, section name and
 * value in the base Attributes collection keyed by ReportResultItemAttributes. Getters convert
 * stored values with ObjectExtension.CastTo and setters write through SetAttribute. Persistence
 * goes to a DAReportResultItem created over the Context's storage.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Report.DataAccess;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.Report.DataObjects {
  /// <summary>
  /// ReportResultItem Business Object
  /// </summary>
  public class ReportResultItem : BusinessObject {
    private Logger m_logger;

    /// <summary>
    /// Passes internal id 0 through the id constructor, so both constructors share one base path.
    /// </summary>
    public ReportResultItem(Context context = null) : this(0, context) { }
    
    public ReportResultItem(int internalId, Context context = null) : base(internalId, context) { }
    
    public ReportResultItem(JCAttributeCollection attributes, Context context = null) : base(attributes, context) { }

    private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.Report.DataObjects.ReportResultItem"));

    /// <summary>
    /// Returns a new DAReportResultItem on every call, bound to this object's Context storage.
    /// </summary>
    internal override DataAccessBase GetDAInstance() { return new DAReportResultItem(Context.Storage); }

    protected override void Initialize() { base.Initialize(); }

    /// <summary>
    /// The ResultId
    /// </summary>
    public int ResultId {
      get { return ObjectExtension.CastTo<int>(Attributes[ReportResultItemAttributes.ResultId]); }
      set { SetAttribute(ReportResultItemAttributes.ResultId, value); }
    }

    /// <summary>
    /// The SectionName
    /// </summary>
    public string SectionName {
      get { return ObjectExtension.CastTo<string>(Attributes[ReportResultItemAttributes.SectionName]); }
      set { SetAttribute(ReportResultItemAttributes.SectionName, value); }
    }

    /// <summary>
    /// The ItemId
    /// </summary>
    public int ItemId {
      get { return ObjectExtension.CastTo<int>(Attributes[ReportResultItemAttributes.ItemId]); }
      set { SetAttribute(ReportResultItemAttributes.ItemId, value); }
    }

    /// <summary>
    /// The ItemValue
    /// </summary>
    public object ItemValue {
      // Typed as object, so callers get the stored value without a specific type and must cast it
      // themselves.
      get { return ObjectExtension.CastTo<object>(Attributes[ReportResultItemAttributes.ItemValue]); }
      set { SetAttribute(ReportResultItemAttributes.ItemValue, value); }
    }
  }
}
