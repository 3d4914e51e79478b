/*
 * Shows plans returned by PlanHelper.InvoiceToDate in a multi-select grid tile sorted by
 * LastInvoiceDate, and runs a batch over the selected plans. The constructor passes null to the
 * base, so the collection is only filled when the default control is built. Process copies the
 * selection and hands it to a BackgroundWorker. worker_DoWork calls CreateCommandIntervention for
 * each plan and reports progress, then worker_RunWorkerCompleted swaps in the reloaded collection
 * and clears IsProcessing. ChangeDate edits the next invoice date of a single plan.
 */
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Core.CRM;
using OBVATO.Core.CRM.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace OBVATO.CRM.UI
{
  public class JCPlanIntervBatchMenuModel:JCBusinessObjectCollectionView<Plan>, IJCTileItem, IJCExecutableItem
  {
    #region Constructor
    public JCPlanIntervBatchMenuModel(Context context, JCContainerManager containerManager=null) : base(null, false, context, containerManager, false)
    {
      ModelUniqueTag = "JCPlanIntervBatchMenuModel";
      CanEditPivotColumn = false;

      Icon = new JCIcon("AccountingIcon");
      Title = Name;

      AddExportToExcelToolbarButton();

      // The change-date and process buttons go on the left, and reading these properties creates
      // their commands lazily.
      LeftToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreControl.ResourceDictionary["EditButton"] as Style,
                                                          ChangeDateCommand,
                                                          UIStrings.ToolTipChangeDate));
      LeftToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreControl.ResourceDictionary["ForwardButton"] as Style,
                                                          ProcessCommand,
                                                          UIStrings.ToolTipProcess));

      // Both inserts go to index 0, so Add ends up before Edit and ahead of the inherited
      // right-side items. Add stays disabled because CanExecuteAddItem returns false.
      RightToolbarItems.Insert(0, new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["EditButton"] as Style, this.OpenItemCommand, UIStrings.EditItemCommand));
      RightToolbarItems.Insert(0, new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["AddButton"] as Style, this.AddItemCommand, UIStrings.AddItemCommand));

      ColumnDefinitions.Add(new JCTextColumnDefinition("Prochaine", "LastInvoiceDate", true, false, new JCDateConverter(), null) { IsSortable = true, Width = JCCollectionView.s_DateWidth });
      ColumnDefinitions.Add(new JCTextColumnDefinition("Produit", "ProductRef.Description", true, false, null, null) { IsSortable = true, Width = JCCollectionView.s_DescriptionWidth });
      ColumnDefinitions.Add(new JCTextColumnDefinition("Dossier", "MatterRef.Number", true, false, null, null) { IsSortable = true, Width = 150 });
      ColumnDefinitions.Add(new JCTextColumnDefinition("Client", "ClientName", true, false, null, null) { IsSortable = true, Width = JCCollectionView.s_ActorNameWidth });      
      ColumnDefinitions.Add(new JCDecimalColumnDefinition("Sous-Total", "PeriodicSubTotal", false, false, null, null) { StringFormat = "N2", IsSortable = true, Width = JCCollectionView.s_AmountWidth});
      ColumnDefinitions.Add(new JCDecimalColumnDefinition("Total", "PeriodicTotal", false, false, null, null) { StringFormat = "N2", IsSortable = true, Width = JCCollectionView.s_AmountWidth});

      InitializeCustomFilters(typeof(Plan));
      // Adds a filter on the product description to the filters InitializeCustomFilters builds for
      // Plan.
      CustomFilters.Add(new JCDelegateFilter("Produit", delegate (object x) { return x.CastTo<Plan>().ProductRef.Description; }, null));
      // Needed because Process works on all SelectedItems, not only on SelectedItem.
      AllowSelectionMultiple = true;

      // Activating the tile shows this grid in the container manager.
      DoCommand = new RelayCommand(x => ContainerManager.SetContent(ControlView));
    }
    #endregion

    #region Properties

    public string Name { get { return "Forfait - Intervention"; } }
    public object Icon { get; set; }
    #endregion

    protected override System.Windows.FrameworkElement GetDefaultControl()
    {
      Collection = PlanHelper.InvoiceToDate(null, null) as IList;

      CollectionView.SortDescriptions.Add(new SortDescription("LastInvoiceDate", ListSortDirection.Ascending));
      UpdateFilter();

      return new JCItemSelectorControl { DataContext = this };
    }
    public FrameworkElement TileControl
    {
      // Each read builds a new tile control, and any assigned value is dropped.
      get { return new JCSimpleTileControl(); }
      set{ }
    }
    /// <summary>
    /// Null when Collection holds anything other than a PlanCollection.
    /// </summary>
    public PlanCollection Plans { get { return Collection as PlanCollection; } }

    private bool m_IsProcessing;
    public bool IsProcessing
    {
      get { return m_IsProcessing; }
      set
      {
        // Notifies only on a real change, and IsProcessing gates ProcessCommand.
        if (m_IsProcessing != value)
        {
          m_IsProcessing = value;
          NotifyPropertyChanged("IsProcessing");
        }
      }
    }
    /// <summary>
    /// Every item that is not a Plan maps to Id 0.
    /// </summary>
    protected override object GetId(object item) { return (item is Plan) ? (item as Plan).Id : 0; }
    protected override void ExecuteOpenItem(object parameter)
    {
      // Dans un nouveau contexte pour ne pas perturber le contexte principal lors de l'annulation.
      if (SelectedItem != null && SelectedItem is Plan)
      {
        // Reloads the plan from its Id into a separate instance, so edits made through JCPlanModel
        // do not touch the row object shown in the grid.
        var item = new Plan((SelectedItem as Plan).Id, null);
        item.Load();
        var model = new JCPlanModel(item, true, null);
        model.Edit();
      }
    }
    protected override bool CanExecuteAddItem(object parameter) { return false; }
    protected override bool CanExecuteDeleteItem(object parameter) { return false; }

    private RelayCommand m_ChangeDateCommand;
    public ICommand ChangeDateCommand
    {
      get
      {
        if (m_ChangeDateCommand == null)
        {
          // Enabled only when exactly one row is selected, since ChangeDate then reads
          // SelectedItem.
          m_ChangeDateCommand = new RelayCommand(x => ChangeDate(x), x =>  SelectedItems.Count() == 1);
        }
        return m_ChangeDateCommand;
      }
    }
    private void ChangeDate(object parameters)
    {
      var plan = SelectedItem as Plan;
      if(plan!=null)
      {
        // Calling .Value throws if the plan has no LastInvoiceDate.
        var date = plan.LastInvoiceDate.Value;
        var subject = string.Format("La prochaine facture est prévue pour le {0:d}. Sélectionner la nouvelle date.", date);
        if(JCAskDateDialog.AskDate("Date de la prochaine facture", subject, ref date))
        {
          // The stored value is one month before the chosen date, while the in-memory value shown
          // in the "Prochaine" column is the chosen date itself. For example, choosing 15 March
          // saves 15 February and then displays 15 March.
          plan.LastInvoiceDate = date.AddMonths(-1);
          plan.Save();
          plan.LastInvoiceDate = date;

          // Refreshing the view re-sorts the grid, so the edited row moves to its new place by
          // date.
          System.Windows.Data.CollectionViewSource.GetDefaultView(Collection).Refresh();
        }
      }
    }

    private RelayCommand m_ProcessCommand;
    public ICommand ProcessCommand
    {
      get
      {
        if (m_ProcessCommand == null)
        {
          // Blocked while a batch is running and when nothing is selected.
          m_ProcessCommand = new RelayCommand(x => Process(), x =>  !IsProcessing && SelectedItems.Any());
        }
        return m_ProcessCommand;
      }
    }

    private int m_ProgressPercentage;
    public int ProgressPercentage
{
    get { return m_ProgressPercentage; }
    set
    {
        if (m_ProgressPercentage != value)
        {
            m_ProgressPercentage = value;
            NotifyPropertyChanged("ProgressPercentage");
        }
    }
}
    private BackgroundWorker worker;    
    private void Process()
    {
      // A new worker is made for each run, and WPF raises its progress and completion events back
      // on the thread that started it.
      worker = new BackgroundWorker() { WorkerReportsProgress = true};
      worker.DoWork += worker_DoWork;
      worker.RunWorkerCompleted += worker_RunWorkerCompleted;
      worker.ProgressChanged += worker_ProgressChanged;
      IsProcessing = true;
      // The selection is copied to a list, so later selection changes do not alter a batch that is
      // already running.
      worker.RunWorkerAsync(SelectedItems.OfType<Plan>().ToList());
    }
    private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
      ProgressPercentage = e.ProgressPercentage;
    }
    private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      // On error the collection is left unchanged and only the processing flag is cleared.
      if (e.Error != null)
      {
        IsProcessing = false;
        return;
      }
      Collection = (PlanCollection)e.Result;
      // Both sort keys are added inside one deferred refresh, so the view re-sorts once: by date,
      // then by matter number when dates are equal.
      using (CollectionView.DeferRefresh())
      {
        CollectionView.SortDescriptions.Add(new SortDescription("LastInvoiceDate", ListSortDirection.Ascending));
        CollectionView.SortDescriptions.Add(new SortDescription("MatterRef.Number", ListSortDirection.Ascending));
      }

      UpdateFilter();
      IsProcessing = false;
    }
    private void worker_DoWork(object sender, DoWorkEventArgs e)
    {
      // Plans run oldest date first, and a plan with no LastInvoiceDate makes .Value throw, which
      // ends the run with e.Error set.
      var plans = ((List<Plan>)e.Argument).OrderBy(x => x.LastInvoiceDate.Value).ToList();
      var i = plans.Count;
      if (i > 0)
      {
        for (int j = 0; j < plans.Count; j++)
        {
          var date = plans[j].LastInvoiceDate.Value;
          try
          {
            // A failure on one plan is swallowed, and the loop moves on to the next plan.
            OBVATO.Core.CRM.PlanHelper.CreateCommandIntervention(plans[j], date);
          }
          catch { }
          // The percentage uses the zero-based index, so with 4 plans it reports 0, 25, 50 and 75,
          // never 100.
          worker.ReportProgress((int)(j * 100 / i));
        }
      }
      // When Plans has items, the list is reloaded using the first plan's Context. Otherwise the
      // current collection is passed back as it is.
      e.Result = Plans.Count > 0 ? OBVATO.Core.CRM.PlanHelper.InvoiceToDate(null, Plans[0].Context) : Plans;      
    }

    public System.Windows.Input.ICommand DoCommand {  get; set; }
  }
}
