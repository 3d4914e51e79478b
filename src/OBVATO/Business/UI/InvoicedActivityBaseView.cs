/*
 * Shows invoiced-activity rows in a filterable grid with six decimal columns whose footers total
 * the rows that pass the current filters, and sends those rows' activities to a report. The
 * constructor fixes the build order: ReportSystemId and ModelUniqueTag are set first, then
 * subclasses add their own columns and filters, then the shared amount columns are added and the
 * filter is applied. The total properties sum the filtered CollectionView each time they are read.
 * Collection and filter changes raise their names again so the footers refresh. The report command
 * collects activity ids from the selected rows, or from all visible rows, and presets them on the
 * report builder.
 */
using OBVATO.Core.UI;
using OBVATO.Reporting.Model;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace OBVATO.Business.UI
{
	public abstract class InvoicedActivityBaseView : JCCollectionView
  {
    /// <summary>
    /// Backing field for ReportRange; compared by reference in the setter.
    /// </summary>
    OBVATO.Utilities.Helpers.DateRange m_ReportRange;
    private ICommand m_SendToReportCommand;

    public abstract OBVATO.Reporting.Model.InvoicedActivityMainModel.InvoicedActivityViewType View { get; }

    public abstract void AddViewColumns();

    public InvoicedActivityBaseView(
      IList collection,
      OBVATO.Utilities.Helpers.DateRange reportRange,
      JCContainerManager containerManager,
      int reportId)
      : base(collection, (OBVATO.Core.DataObjects.Context) null, containerManager, false)
    {
      // Must be set before AddComputedColumns runs, because that method checks it to decide
      // whether the two extra hour columns are added.
      this.ReportSystemId = reportId;
      // Set before any column is built, because every UniqueTag is prefixed with it; a subclass
      // that reassigns it in its own constructor body does so only after this constructor has
      // finished.
      this.ModelUniqueTag = "InvoicedActivityBaseView";
      this.Title = "";
      this.RightToolbarItems.Clear();
      this.FilterWindowIsOpen = true;
      this.ReportRange = reportRange;
      // AddViewColumns and InitViewFilters are virtual calls made here, so a subclass's overrides
      // run before that subclass's constructor body.
      this.AddViewColumns();
      this.AddComputedColumns();
      this.InitViewFilters();
      // Filters must exist before UpdateFilter applies them to the view.
      this.UpdateFilter();
      this.AddExportToExcelToolbarButton();
      this.LeftToolbarItems.Add((IJCExecutableItem) new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary[(object) "PrintPreviewButton"] as Style, (ICommand) this.SendToReportCommand, BUIStrings.ReportMenuTitle, (object) null));
      this.IsFooterVisible = true;
    }

    public int ReportSystemId { get; set; }

    /// <summary>
    /// Appends the amount columns after the subclass's view columns, so they always sit to the
    /// right of them.
    /// </summary>
    public virtual void AddComputedColumns()
    {
      this.ColumnDefinitions.Add((JCColumnDefinition) new JCDecimalColumnDefinition(OBVATO.Reporting.Resources.JCReportingStrings.TxtHourFact, "HourFact")
      {
        // FooterBindingName matches a total property on this view and a name raised by
        // RefreshTotals; renaming one without the others leaves that footer stale.
        IsReadOnly = true,
        IsSortable = true,
        HorizontalAlignment = HorizontalAlignment.Right,
        StringFormat = "0.00",
        FooterBindingName = "HourFact",
        FooterStringFormat = "0.00",
        Width = new double?(JCCollectionView.s_AmountWidth),
        UniqueTag = this.ModelUniqueTag + ".HourFact"
      });
      // The HourNotFact and HourPB columns are added only when ReportSystemId equals 239; their
      // totals are still computed and raised for every report id.
      if (this.ReportSystemId == 239)
      {
        this.ColumnDefinitions.Add((JCColumnDefinition) new JCDecimalColumnDefinition(OBVATO.Reporting.Resources.JCReportingStrings.TxtHourNF, "HourNotFact")
        {
          IsReadOnly = true,
          IsSortable = true,
          HorizontalAlignment = HorizontalAlignment.Right,
          StringFormat = "0.00",
          FooterBindingName = "HourNotFact",
          FooterStringFormat = "0.00",
          Width = new double?(JCCollectionView.s_AmountWidth),
          UniqueTag = this.ModelUniqueTag + ".HourNotFact"
        });
        this.ColumnDefinitions.Add((JCColumnDefinition) new JCDecimalColumnDefinition(OBVATO.Reporting.Resources.JCReportingStrings.TxtHourPB, "HourPB")
        {
          IsReadOnly = true,
          IsSortable = true,
          HorizontalAlignment = HorizontalAlignment.Right,
          StringFormat = "0.00",
          FooterBindingName = "HourPB",
          FooterStringFormat = "0.00",
          Width = new double?(JCCollectionView.s_AmountWidth),
          UniqueTag = this.ModelUniqueTag + ".HourPB"
        });
      }
      this.ColumnDefinitions.Add((JCColumnDefinition) new JCDecimalColumnDefinition(OBVATO.Reporting.Resources.JCReportingStrings.TxtHourlyFee, "HourlyFee")
      {
        IsReadOnly = true,
        IsSortable = true,
        HorizontalAlignment = HorizontalAlignment.Right,
        StringFormat = "0.00",
        FooterBindingName = "HourlyFee",
        FooterStringFormat = "0.00",
        Width = new double?(JCCollectionView.s_AmountWidth),
        UniqueTag = this.ModelUniqueTag + ".HourlyFee"
      });
      this.ColumnDefinitions.Add((JCColumnDefinition) new JCDecimalColumnDefinition(OBVATO.Reporting.Resources.JCReportingStrings.TxtFixedFee, "FixedFee")
      {
        IsReadOnly = true,
        IsSortable = true,
        HorizontalAlignment = HorizontalAlignment.Right,
        StringFormat = "0.00",
        FooterBindingName = "FixedFee",
        FooterStringFormat = "0.00",
        Width = new double?(JCCollectionView.s_AmountWidth),
        UniqueTag = this.ModelUniqueTag + ".FixedFee"
      });
      this.ColumnDefinitions.Add((JCColumnDefinition) new JCDecimalColumnDefinition(OBVATO.Reporting.Resources.JCReportingStrings.TxtOutlay, "Outlay")
      {
        IsReadOnly = true,
        IsSortable = true,
        HorizontalAlignment = HorizontalAlignment.Right,
        StringFormat = "0.00",
        FooterBindingName = "Outlay",
        FooterStringFormat = "0.00",
        Width = new double?(JCCollectionView.s_AmountWidth),
        UniqueTag = this.ModelUniqueTag + ".Outlay"
      });
    }

    protected override object GetId(object item)
    {
      return (object) item.GetHashCode();
    }

    protected override void OnCollectionChanged(object sender, 
            System.Collections.Specialized.
            NotifyCollectionChangedEventArgs e)
    {
      base.OnCollectionChanged(sender, e);
      // Rows added or removed change the sums, so the footers are told to re-read them.
      this.RefreshTotals();
    }

    protected override void m_CustomFilters_FilterChanged(object sender, EventArgs e)
    {
      base.m_CustomFilters_FilterChanged(sender, e);
      // The refresh runs 100 ms after the base handler on a continuation, then goes back through
      // JCUIDispatcher.ExecuteUI, so the change notifications are raised on the UI thread.
      System.Threading.Tasks.Task.Factory.Delay(100).ContinueWith((System.Action<System.Threading.Tasks.Task>) (x => JCUIDispatcher.ExecuteUI((Action) (() => this.RefreshTotals()))));
    }

    /// <summary>
    /// Raises a change for each of the six total properties so bound footers call their getters
    /// again.
    /// </summary>
    private void RefreshTotals()
    {
      this.NotifyPropertyChanged("HourFact");
      this.NotifyPropertyChanged("HourNotFact");
      this.NotifyPropertyChanged("HourPB");
      this.NotifyPropertyChanged("HourlyFee");
      this.NotifyPropertyChanged("FixedFee");
      this.NotifyPropertyChanged("Outlay");
    }

    public OBVATO.Utilities.Helpers.DateRange ReportRange
    {
      get
      {
        return this.m_ReportRange;
      }
      set
      {
        // Compares references, so assigning a distinct DateRange with the same bounds still
        // replaces the field and raises the change.
        if ((object) this.m_ReportRange != (object) value)
        {
          this.m_ReportRange = value;
          this.NotifyPropertyChanged("ReportRange");
        }
      }
    }

    /// <summary>
    /// Sums only the rows that pass the filters, because it reads CollectionView and not the raw
    /// collection; an empty view gives 0, and an item that is not an RpInvoicedActivityBaseModel
    /// makes Cast throw.
    /// </summary>
    public decimal HourFact
    {
      get
      {
        return this.CollectionView.Cast<RpInvoicedActivityBaseModel>().Sum<RpInvoicedActivityBaseModel>((Func<RpInvoicedActivityBaseModel, Decimal>) (x => x.HourFact));
      }
    }

    public decimal HourNotFact
    {
      get
      {
        return this.CollectionView.Cast<RpInvoicedActivityBaseModel>().Sum<RpInvoicedActivityBaseModel>((Func<RpInvoicedActivityBaseModel, Decimal>) (x => x.HourNotFact));
      }
    }

    public decimal HourPB
    {
      get
      {
        return this.CollectionView.Cast<RpInvoicedActivityBaseModel>().Sum<RpInvoicedActivityBaseModel>((Func<RpInvoicedActivityBaseModel, Decimal>) (x => x.HourPB));
      }
    }

    public decimal HourlyFee
    {
      get
      {
        return this.CollectionView.Cast<RpInvoicedActivityBaseModel>().Sum<RpInvoicedActivityBaseModel>((Func<RpInvoicedActivityBaseModel, Decimal>) (x => x.HourlyFee));
      }
    }

    public decimal FixedFee
    {
      get
      {
        return this.CollectionView.Cast<RpInvoicedActivityBaseModel>().Sum<RpInvoicedActivityBaseModel>((Func<RpInvoicedActivityBaseModel, Decimal>) (x => x.FixedFee));
      }
    }

    public decimal Outlay
    {
      get
      {
        return this.CollectionView.Cast<RpInvoicedActivityBaseModel>().Sum<RpInvoicedActivityBaseModel>((Func<RpInvoicedActivityBaseModel, Decimal>) (x => x.Outlay));
      }
    }

    public abstract void InitViewFilters();

    public ICommand SendToReportCommand
    {
      get
      {
        // Created lazily on first read, so the constructor's toolbar item and later callers share
        // one command instance.
        if (this.m_SendToReportCommand == null)
          this.m_SendToReportCommand = (ICommand) new NamedRelayCommand(BUIStrings.ReportMenuTitle, new Action<object>(this.ExecuteSendToReportCommand), new Predicate<object>(this.CanExecuteSendToReportCommand));
        return this.m_SendToReportCommand;
      }
    }

    /// <summary>
    /// Builds the report for ReportSystemId, limited to the activity ids of the rows the user
    /// chose.
    /// </summary>
    private void ExecuteSendToReportCommand(object parameter)
    {
      OBVATO.Reporting.IReportBuilder newInstance = OBVATO.Reporting.BusinessTools.BTBuilder.NewInstance(this.ReportSystemId, this.Context);
      int[] array;
      // A selection takes precedence over the filtered view. For example, selected rows with
      // ActivityIds {1,2} and {2,3} give [1,2,3], because Distinct removes the id shared between
      // rows.
      if (this.SelectedItems.Any<object>())
      {
        array = this.SelectedItems.Cast<RpInvoicedActivityBaseModel>().SelectMany<RpInvoicedActivityBaseModel, int>((Func<RpInvoicedActivityBaseModel, IEnumerable<int>>) (x => x.ActivityIds)).Distinct<int>().ToArray<int>();
      }
      else
      {
        array = this.CollectionView.Cast<RpInvoicedActivityBaseModel>().SelectMany<RpInvoicedActivityBaseModel, int>((Func<RpInvoicedActivityBaseModel, IEnumerable<int>>) (x => x.ActivityIds)).Distinct<int>().ToArray<int>();
      }
      // The report takes exactly these activities, not the whole period of a fresh builder.
      OBVATO.Core.Filter.Criterion activityCriterion = new OBVATO.Core.Filter.Criterion(OBVATO.Core.DataObjects.IndexedDataEntity.Activity, OBVATO.Core.DataObjects.StandardAttributes.Id, array, OBVATO.Core.Filter.Criterion.Operators.In);
      // The preset is attached only for these two builder types; any other builder gets no
      // activity criterion.
      if (newInstance is OBVATO.Reporting.Builder.InvoicedActivityReport)
        ((OBVATO.Reporting.Builder.InvoicedActivityReport) newInstance).PresetCriteria = activityCriterion;
      else if (newInstance is OBVATO.Reporting.Builder.ARRecordedFinancialActivityReport)
        ((OBVATO.Reporting.Builder.ARRecordedFinancialActivityReport) newInstance).PresetCriteria = activityCriterion;
      // The subtitle is built inside a culture override set to the report's language, so its
      // localized strings match the report.
      using (new OverrideCurrentUICulture(OBVATO.Core.Utils.ContextCultureInfoHelper.CreateCulture(this.Context, newInstance.LanguageCode)))
      {
        if (this.SelectedItems.Any<object>())
          newInstance.SubTitle = OBVATO.Business.Model.ModelStrings.TxtFilterSelectedActivity;
        else
          newInstance.SubTitle = OBVATO.Reporting.UI.JCReportingHelper.GetFilterSubTitle(this.ShowFilterActive, this.Filter, this.CustomFilters, this.Collection);
        // The subclass's View value, cast to int, chooses which layout of the report is shown.
        int reportViewSystemId = newInstance.GetReportViewSystemId((int) this.View);
        JCBusinessReportingHelper.ShowReport(newInstance, new int?(reportViewSystemId));
      }
    }

    private bool CanExecuteSendToReportCommand(object parameter)
    {
      return true;
    }

    protected override void ExecuteOpenItem(object parameter)
    {
      // Rows that are not detailed models are ignored, since only those carry a single ActivityId
      // to open.
      RpInvoicedActivityDetailedModel activityDetailedModel = parameter as RpInvoicedActivityDetailedModel;
      if (activityDetailedModel == null)
        return;
      EventHelper.EditActivity(activityDetailedModel.ActivityId, this.Context);
    }
  }
}
