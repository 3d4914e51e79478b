/*
 * Turns invoiced activity rows, fetched through a report builder, into row models for one of six
 * views: one model per row, or grouped by matter, employee, employee and matter, employee and
 * code, or code. The constructor sets up the builder with the matter ids and an optional date
 * range. GetData fetches the rows on first use through PreFetchData, groups them by SelectedView
 * and wraps each group in a model for that view. RpInvoicedActivityBaseModel totals hours and
 * amounts over the rows it is given. The cached rows and the loaded matter collection are kept
 * until Reset is called.
 */
using System.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using OBVATO.Core.Filter;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Reporting.Resources;

namespace OBVATO.Reporting.Model
{
  public class InvoicedActivityMainModel : JCBaseModel
  {
    /// <summary>
    /// GetData's switch matches each value exactly, and each value carries a resource key for its
    /// localized label.
    /// </summary>
    [Flags]
    public enum InvoicedActivityViewType
    {
      [LocalizableDescriptionAttribute("ARAgingViewTypeDetailed", typeof(JCReportingStrings))]
      Detailed = 0x0000,
      [LocalizableDescriptionAttribute("ARAgingViewTypeMatter", typeof(JCReportingStrings))]
      Matters = 0x0001,
      [LocalizableDescriptionAttribute("ViewTypeEmploye", typeof(JCReportingStrings))]
      Employee = 0x0002,
      [LocalizableDescriptionAttribute("ViewTypeEmployeMatter", typeof(JCReportingStrings))]
      EmployeeMatter = 0x0003,
      [LocalizableDescriptionAttribute("ViewTypeEmployeCode", typeof(JCReportingStrings))]
      EmployeeCode = 0x0004,
      [LocalizableDescriptionAttribute("ViewTypeCode", typeof(JCReportingStrings))]
      Code = 0x0005
    }
    public InvoicedActivityMainModel(int[] matterIds, OBVATO.Utilities.Helpers.DateRange range, OBVATO.Core.DataObjects.Context context, int reportId = 0)
    {
      // A reportId of zero or less falls back to the fixed default id, and the builder is created
      // for whichever id is chosen.
      ReportSystemId = reportId > 0 ? reportId : 237;
      Context = context;
      Builder = OBVATO.Reporting.BusinessTools.BTBuilder.NewInstance(ReportSystemId, context);
      Builder.MatterIds = matterIds;
      // Dates go to the builder only when a range is given, but ReportRange is stored either way,
      // so GetDateRange may return null.
      if (range != null)
        Builder.SetDatesParams(range.Start, range.End);
      this.ReportRange = range;
      // The field is set directly, so construction raises no change notification.
      m_SelectedView = InvoicedActivityViewType.Detailed;
    }

    /// <summary>
    /// Drops the cached rows and matter collection so the next GetData fetches again. The builder
    /// and its parameters are kept.
    /// </summary>
    public void Reset()
    {
      Data = null;
      m_ims = null;
    }

    public Context Context { get; set; }

    public IReportBuilder Builder { get; set; }

    public int ReportSystemId { get; set; }

    private InvoicedActivityViewType m_SelectedView;
    public InvoicedActivityViewType SelectedView
    {
      get { return m_SelectedView; }
      set
      {
        // Notifies only on a real change, so assigning the current view raises no event.
        if (m_SelectedView != value)
        {
          m_SelectedView = value;
          NotifyPropertyChanged("SelectedView");
        }
      }
    }

    public InvoicedActivityViewType[] AllowedView
    {
      // A new array is built on each get, so changes made by a caller are not kept.
      get
      {
        return new InvoicedActivityViewType[]
        {
          InvoicedActivityViewType.Detailed,
          InvoicedActivityViewType.Employee,
          InvoicedActivityViewType.EmployeeMatter,
          InvoicedActivityViewType.EmployeeCode,
          InvoicedActivityViewType.Matters,
          InvoicedActivityViewType.Code
        };
      }
    }

    /// <summary>
    /// lazy fetching of data from the database... 
    /// </summary>
    public void PreFetchData()
    {
      // Fetches only while Data is null, so rows are read once per construction or Reset.
      if(Data == null)
        Data = Builder.FetchData() as List<RpInvoicedActivity>;
    }

    List<RpInvoicedActivity> Data;
    OBVATO.Utilities.Helpers.DateRange ReportRange;
    OBVATO.Core.DataObjects.IndexedMatterCollection m_ims;
    public OBVATO.Utilities.Helpers.DateRange GetDateRange()
    {
      return ReportRange;
    }

    public System.Collections.IList GetData()
    {
      PreFetchData();
      switch (SelectedView)
      {
        case InvoicedActivityViewType.Matters:
          var matterids = from y in Data group y by y.MatterMatterId;
          var ds1 = (from y in matterids select new RpInvoicedActivityMatterModel(y.AsEnumerable())).ToList();
          // m_ims is loaded only on the first Matters view after construction or Reset. Reset
          // clears it, so later calls reuse the matters loaded then until the next Reset.
          if (m_ims == null)
          {
            m_ims = new OBVATO.Core.DataObjects.IndexedMatterCollection(Context);
            // The load is limited to the matter ids of the groups just built.
            m_ims.Load(
              new Criterion(IndexedDataEntity.IndexDimAndClassHierarchyFlat, StandardAttributes.Id, (from y in ds1 select y.MatterId).ToArray(), Criterion.Operators.In));
          }

          // Copies each loaded matter's classification ids onto the model that has the same matter
          // id.
          foreach (IndexedMatter item in m_ims)
          {
            var cp = ds1.FirstOrDefault(x => x.MatterId == item.Id);
            if (cp != null)
              cp.ClassificationIds = item.ClassificationItemIds;
            else
              cp.ClassificationIds = new int[]{};
          }

          return ds1;
        case InvoicedActivityViewType.Detailed:
          // Each row is wrapped alone in a one-element array, so ten rows give ten models.
          var ds2 = (from rp in Data select new RpInvoicedActivityDetailedModel(new RpInvoicedActivity[] { rp })).ToList();
          return ds2;
        case InvoicedActivityViewType.Employee:
          var actors = from y in Data group y by y.ActorId;
          var ds = (from y in actors select new RpInvoicedActivityEmployeModel(y.AsEnumerable())).ToList();
          return ds;
        case InvoicedActivityViewType.EmployeeMatter:
          // The key joins the actor and matter ids with a dot. For example, actor 12 and matter 7
          // give "12.7", and the dot keeps actor 1 with matter 23 apart from actor 12 with matter
          // 3.
          var matterAndActor = from y in Data group y by (y.ActorId.ToString() + "." + y.MatterMatterId.ToString());
          var ds4 = (from y in matterAndActor select new RpInvoicedActivityEmployeMatterModel(y.AsEnumerable())).ToList();
          return ds4;
        case InvoicedActivityViewType.EmployeeCode:
          var actor1 = from y in Data group y by (y.ActorId.ToString() + "." + y.CodeId.ToString());
          var ds3 = (from y in actor1 select new RpInvoicedActivityEmployeCodeModel(y.AsEnumerable())).ToList();
          return ds3;
        case InvoicedActivityViewType.Code:
          var codes = from y in Data group y by y.CodeId;
          var ds5 = (from y in codes select new RpInvoicedActivityCodeModel(y.AsEnumerable())).ToList();
          return ds5;
        default:
          // Any value outside the six cases yields null.
          return null;
      }
    }
  }

  /// <summary>
  /// Holds the rows of one group. Each total is summed over Data again on every read and is zero
  /// when the sequence is empty.
  /// </summary>
  public class RpInvoicedActivityBaseModel
  {
    public RpInvoicedActivityBaseModel(IEnumerable<RpInvoicedActivity> data)
    {
      Data = data;
    }

    public IEnumerable<RpInvoicedActivity> Data { get; set; }

    /// <summary>
    /// These base defaults are null for MatterIds and 0 for UniqueId, and derived models can
    /// override them.
    /// </summary>
    public virtual IEnumerable<int> MatterIds
    {
      get { return null; }
    }

    public virtual IEnumerable<int> ActivityIds
    {
      get { return Data.Select(x => x.Id).Distinct(); }
    }

    public virtual int UniqueId
    {
      get { return 0; }
    }

    /// <summary>
    /// Adds both billed hour fields of each row. For example, rows with 1.5 and 2 and with 0 and
    /// 0.5 give 4.0.
    /// </summary>
    public decimal HourFact { get { return Data.Sum(x => x.Hour_FA_FO + x.Hour_FA_HO); } }

    public decimal HourNotFact { get { return Data.Sum(x => x.Hour_NT_NF); } }

    public decimal HourPB { get { return Data.Sum(x => x.Hour_FA_PB); } }

    public decimal HourlyFee { get { return Data.Sum(x => x.Mnt_FA_HO); } }

    public decimal FixedFee { get { return Data.Sum(x => x.Mnt_FA_FO); } }

    //Mnt_Outlay
    public decimal Outlay { get { return Data.Sum(x => x.Mnt_Outlay); } }
  }
}
