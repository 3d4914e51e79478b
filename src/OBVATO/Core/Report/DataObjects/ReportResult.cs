/*
 * Represents one report result as a business object whose state lives in the base Attributes
 * collection, keyed by ReportResultAttributes. Each property getter reads its attribute and
 * converts it with ObjectExtension.CastTo. Each setter writes back through SetAttribute, or
 * through SetNullableAttribute for the two nullable timestamps. Loading and saving go to a
 * DAReportResult that GetDAInstance creates over the Context's storage.
 */
using System;

using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Report.DataAccess;
using OBVATO.Core.Report.Metadata;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.Report.DataObjects {
  /// <summary>
  /// ReportResult Business Object
  /// </summary>
  public class ReportResult : BusinessObject {
    private Logger m_logger;

    /// <summary>
    /// Chains to the id constructor with an internal id of 0, so the parameterless path and the id
    /// path reach the same base constructor.
    /// </summary>
    public ReportResult(Context context = null) : this(0, context) { }
    
    public ReportResult(int internalId, Context context = null) : base(internalId, context) { }
    
    public ReportResult(JCAttributeCollection attributes, Context context = null) : base(attributes, context) { }

    /// <summary>
    /// Created on first use and then cached in m_logger, so the logger lookup runs once per
    /// instance.
    /// </summary>
    private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.Report.DataObjects.ReportResult"));

    /// <summary>
    /// Builds a new DAReportResult on each call, bound to the storage of this object's Context.
    /// </summary>
    internal override DataAccessBase GetDAInstance() { return new DAReportResult(Context.Storage); }

    protected override void Initialize() { base.Initialize(); }

    /// <summary>
    /// The OrderNumber
    /// </summary>
    public string OrderNumber {
      get { return ObjectExtension.CastTo<string>(Attributes[ReportResultAttributes.OrderNumber]); }
      set { SetAttribute(ReportResultAttributes.OrderNumber, value); }
    }

    /// <summary>
    /// The ReportTemplateId
    /// </summary>
    public int ReportTemplateId {
      get { return ObjectExtension.CastTo<int>(Attributes[ReportResultAttributes.ReportTemplateId]); }
      set { SetAttribute(ReportResultAttributes.ReportTemplateId, value); }
    }

    /// <summary>
    /// The ReportTemplateLinkId
    /// </summary>
    public int ReportTemplateLinkId {
      get { return ObjectExtension.CastTo<int>(Attributes[ReportResultAttributes.ReportTemplateLinkId]); }
      set { SetAttribute(ReportResultAttributes.ReportTemplateLinkId, value); }
    }

    /// <summary>
    /// The StartedOn
    /// </summary>
    public DateTime? StartedOn {
      // Nullable, so an unset start time can be read and stored as null; this property and
      // CompletedOn write through SetNullableAttribute instead of SetAttribute.
      get { return ObjectExtension.CastTo<DateTime?>(Attributes[ReportResultAttributes.StartedOn]); }
      set { SetNullableAttribute(ReportResultAttributes.StartedOn, value); }
    }

    /// <summary>
    /// The CompletedOn
    /// </summary>
    public DateTime? CompletedOn {
      get { return ObjectExtension.CastTo<DateTime?>(Attributes[ReportResultAttributes.CompletedOn]); }
      set { SetNullableAttribute(ReportResultAttributes.CompletedOn, value); }
    }

    /// <summary>
    /// The Sections
    /// </summary>
    public ReportResultSections Sections {
      get { return ObjectExtension.CastTo<ReportResultSections>(Attributes[ReportResultAttributes.Sections]); }
      set { SetAttribute(ReportResultAttributes.Sections, value); }
    }
  }
}
