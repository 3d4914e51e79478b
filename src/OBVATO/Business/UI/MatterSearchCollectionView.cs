/*
 * Searches matters through a virtualized report whose results depend on a list of search names.
 * Typed text in SearchText is split on spaces and merged into SearchNames by the append command,
 * and the remove command takes words out again. Each new SearchNames array is pushed into the
 * report, the filter collection is rebuilt from it with the user's selected filters carried over,
 * and filtering is re-run. Selecting a row loads a matter preview when the user has read access.
 * Opening a row either closes the container or opens the matter editor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
  public class MatterSearchCollectionView : JCVirtualizedObjectCollectionView<MatterSearchReportItem>
  {
    private string m_SearchText;
    private string[] m_SearchNames;
    /// <summary>
    /// One preview model is reused across selections; after the first one is created, only its Data
    /// is swapped for the newly selected matter.
    /// </summary>
    private JCEditMatterModel m_MatterPreviewModel;
    private ICommand m_AppendSearchItemCommand;
    private ICommand m_RemoveSearchItemCommand;
    private ICommand m_SendToReportCommand;

    public MatterSearchCollectionView(Context context = null, JCContainerManager containerManager = null)
      : base((ICriteria) null, context, containerManager, false)
    {
      // This tag prefixes every column's UniqueTag in BuildColumnDefinitions, so changing it
      // changes all column keys.
      this.ModelUniqueTag = "MatterSearchCollectionView";
      this.AllowSelectionMultiple = true;
      this.ShowFilterActive = new bool?(true);
    }

    public void ShowDialog()
    {
      JCEmptyWindow jcEmptyWindow = new JCEmptyWindow();
      // The icon is looked up under the "SearchIcon" key and becomes null if that resource is not
      // a Style.
      jcEmptyWindow.JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary[(object) "SearchIcon"] as System.Windows.Style;
      // The window is shown non-modally with this view as its data.
      this.ContainerManager.ShowNonModal((JCCoreWindow) jcEmptyWindow, ModelStrings.MatterSearchTitle, this.ControlView, (object) this);
    }

    public string SearchText
    {
      get
      {
        return this.m_SearchText;
      }
      set
      {
        // The notification only fires when the text actually changes.
        if (!(this.m_SearchText != value))
          return;
        this.m_SearchText = value;
        this.NotifyPropertyChanged("SearchText");
      }
    }

    public string[] SearchNames
    {
      get
      {
        // Never returns null, so AppendSearchItem and RemoveSearchItem can call Concat and Except
        // without a null check.
        return this.m_SearchNames ?? new string[0];
      }
      set
      {
        // The comparison is by reference, so a new array with the same words still counts as a
        // change and rebuilds the filters.
        if (this.m_SearchNames == value)
          return;
        // The field must be set first, because CreateFilters below reads SearchNames to build the
        // new filter set.
        this.m_SearchNames = value;
        // Before the report exists, the names are only stored; CreateCollection and CreateFilters
        // pick them up later.
        if (this.MatterSearchReport != null)
        {
          this.MatterSearchReport.SearchNames = this.m_SearchNames;
          // The user's filter selection is saved as a string, then reapplied to the freshly built
          // and initialized filters, so the chosen filters survive a change of names.
          string selectedFilters = this.GetSelectedFilters(this.CustomFilters);
          FilterCollection allFilters = this.CreateFilters(this.Context);
          allFilters.Initialize(true);
          this.SetSelectedFilters(selectedFilters, allFilters);
          this.CustomFilters = allFilters;
          ((VirtualizedObjectCollection<MatterSearchReportItem>) this.MatterSearchReport).Filters = this.CustomFilters;
          // These views are cleared because the filter collection they were built from has just
          // been replaced.
          this.MultiFiltersCollectionViews.Clear();
          this.UpdateFilter();
        }
        this.NotifyPropertyChanged("SearchNames");
      }
    }

    protected VirtualizedMatterSearchReport MatterSearchReport
    {
      get
      {
        // This is null if VirtualizedObjects is of another type; CreateCollection always creates a
        // VirtualizedMatterSearchReport.
        return ((VirtualizedObjectCollection<MatterSearchReportItem>) this.VirtualizedObjects) as VirtualizedMatterSearchReport;
      }
    }

    protected override IList CreateCollection(Context context, ICriteria presetCriteria)
    {
      // The preset criteria are not used; the report is driven by the current SearchNames alone.
      return (IList) new VirtualizedMatterSearchReport(context, (ICriteria) null)
      {
        SearchNames = this.SearchNames
      };
    }

    protected override FilterCollection CreateFilters(Context context)
    {
      return (FilterCollection) new MatterSearchReportFilters(context)
      {
        SearchNames = ((IEnumerable<string>) this.SearchNames)
      };
    }

    protected override int GetVirtualObjectId(MatterSearchReportItem virtualObject)
    {
      return virtualObject.Id;
    }

    protected override void SyncFilters(FilterCollection filters)
    {
      // The shared matter-search filter sync runs with the normal filters and current names before
      // the base sync.
      BTMatterSearch.SyncFilters(this.Context, this.m_normalFilters, filters, this.SearchNames, (ICriteria) null, true);
      base.SyncFilters(filters);
    }

    /// <summary>
    /// Columns are added in display order. The office column appears only in a multi-bureau setup,
    /// the number column cannot be hidden, both date columns share one converter instance, and the
    /// description is flattened to one line.
    /// </summary>
    protected override void BuildColumnDefinitions()
    {
      JCDateConverter jcDateConverter = new JCDateConverter();
      List<JCColumnDefinition> columnDefinitions1 = this.ColumnDefinitions;
      JCTextColumnDefinition columnDefinition1 = new JCTextColumnDefinition(ColumnStrings.Col_ResultType, "Data.Where", false, false, (IValueConverter) null);
      columnDefinition1.IsReadOnly = true;
      columnDefinition1.IsSortable = true;
      columnDefinition1.UniqueTag = this.ModelUniqueTag + ".Where";
      columnDefinitions1.Add((JCColumnDefinition) columnDefinition1);
      List<JCColumnDefinition> columnDefinitions2 = this.ColumnDefinitions;
      JCTextColumnDefinition columnDefinition2 = new JCTextColumnDefinition(ColumnStrings.Col_Result, "Data.Result", false, false, (IValueConverter) null);
      columnDefinition2.IsReadOnly = true;
      columnDefinition2.IsSortable = true;
      columnDefinition2.UniqueTag = this.ModelUniqueTag + ".Result";
      columnDefinitions2.Add((JCColumnDefinition) columnDefinition2);
      if (BTInfoBureau.IsMultiBureau(this.Context))
      {
        List<JCColumnDefinition> columnDefinitions3 = this.ColumnDefinitions;
        JCTextColumnDefinition columnDefinition3 = new JCTextColumnDefinition(CoreStrings.BureauTitle, "Data.Office", false, false, (IValueConverter) null);
        columnDefinition3.IsReadOnly = true;
        columnDefinition3.IsSortable = true;
        columnDefinition3.UniqueTag = this.ModelUniqueTag + ".Office";
        columnDefinitions3.Add((JCColumnDefinition) columnDefinition3);
      }
      List<JCColumnDefinition> columnDefinitions4 = this.ColumnDefinitions;
      JCTextColumnDefinition columnDefinition4 = new JCTextColumnDefinition(BUIStrings.TxtNumber, "Data.Number", false, false, (IValueConverter) null);
      columnDefinition4.IsReadOnly = true;
      columnDefinition4.IsSortable = true;
      columnDefinition4.UniqueTag = this.ModelUniqueTag + ".Number";
      columnDefinition4.AlwaysVisible = true;
      columnDefinitions4.Add((JCColumnDefinition) columnDefinition4);
      List<JCColumnDefinition> columnDefinitions5 = this.ColumnDefinitions;
      JCTextColumnDefinition columnDefinition5 = new JCTextColumnDefinition(BUIStrings.CivilMatterCourtOne, "Data.CourtNumber", false, false, (IValueConverter) null);
      columnDefinition5.IsReadOnly = true;
      columnDefinition5.IsSortable = true;
      columnDefinition5.UniqueTag = this.ModelUniqueTag + ".CourtNumber";
      columnDefinitions5.Add((JCColumnDefinition) columnDefinition5);
      List<JCColumnDefinition> columnDefinitions6 = this.ColumnDefinitions;
      JCTextColumnDefinition columnDefinition6 = new JCTextColumnDefinition(BUIStrings.MatterDescription, "Data.Description", false, false, (IValueConverter) null);
      columnDefinition6.Width = new double?(300.0);
      columnDefinition6.IsReadOnly = true;
      columnDefinition6.IsSortable = true;
      columnDefinition6.Converter = (IValueConverter) new JCFlattenStringConverter();
      columnDefinition6.UniqueTag = this.ModelUniqueTag + ".Description";
      columnDefinitions6.Add((JCColumnDefinition) columnDefinition6);
      List<JCColumnDefinition> columnDefinitions7 = this.ColumnDefinitions;
      JCTextColumnDefinition columnDefinition7 = new JCTextColumnDefinition(BUIStrings.ClientSupplier, "Data.Client", false, false, (IValueConverter) null);
      columnDefinition7.Width = new double?(200.0);
      columnDefinition7.IsReadOnly = true;
      columnDefinition7.IsSortable = true;
      columnDefinition7.UniqueTag = this.ModelUniqueTag + ".Client";
      columnDefinitions7.Add((JCColumnDefinition) columnDefinition7);
      List<JCColumnDefinition> columnDefinitions8 = this.ColumnDefinitions;
      JCTextColumnDefinition columnDefinition8 = new JCTextColumnDefinition(CoreStrings.Responsible, "Data.ERD", false, false, (IValueConverter) null);
      columnDefinition8.Width = new double?(200.0);
      columnDefinition8.IsReadOnly = true;
      columnDefinition8.IsSortable = true;
      columnDefinition8.UniqueTag = this.ModelUniqueTag + ".ERD";
      columnDefinitions8.Add((JCColumnDefinition) columnDefinition8);
      List<JCColumnDefinition> columnDefinitions9 = this.ColumnDefinitions;
      JCTextColumnDefinition columnDefinition9 = new JCTextColumnDefinition(CoreStrings.MatterRoleClientResponsible, "Data.ERC", false, false, (IValueConverter) null);
      columnDefinition9.Width = new double?(200.0);
      columnDefinition9.IsReadOnly = true;
      columnDefinition9.IsSortable = true;
      columnDefinition9.UniqueTag = this.ModelUniqueTag + ".ERC";
      columnDefinitions9.Add((JCColumnDefinition) columnDefinition9);
      this.ColumnDefinitions.Add((JCColumnDefinition) new JCTextColumnDefinition(BUIStrings.MatterOpen, "Data.OpenedOn", false, false, (IValueConverter) null)
      {
        Width = new double?(200.0),
        IsReadOnly = true,
        IsSortable = true,
        Converter = ((IValueConverter) jcDateConverter),
        UniqueTag = this.ModelUniqueTag + ".OpenedOn"
      });
      this.ColumnDefinitions.Add((JCColumnDefinition) new JCTextColumnDefinition(BUIStrings.MatterEnd, "Data.ClosedOn", false, false, (IValueConverter) null)
      {
        Width = new double?(200.0),
        IsReadOnly = true,
        IsSortable = true,
        Converter = ((IValueConverter) jcDateConverter),
        UniqueTag = this.ModelUniqueTag + ".ClosedOn"
      });
    }

    protected override void BuildToolBar()
    {
      base.BuildToolBar();
    }

    protected override FrameworkElement GetDefaultControl()
    {
      // The default control is a conflict-of-interest control bound to this view.
      FrameworkElement frameworkElement = (FrameworkElement) new JCLocalConflictOfInterestControl();
      frameworkElement.DataContext = (object) this;
      return frameworkElement;
    }

    protected override void UpdatePreviewControl()
    {
      if (this.SelectedItem != null)
      {
        // The row's data is loaded on demand before its Data is read for the preview.
        if (!this.SelectedItem.IsLoaded)
          this.SelectedItem.Load();
        JCEditMatterModel previewModel = this.GetPreviewModel(this.SelectedItem.Data as MatterSearchReportItem);
        // The preview is cleared when GetPreviewModel returns null, which happens when the user
        // lacks read access.
        this.SelectedItemPreviewControl = previewModel == null ? (FrameworkElement) null : previewModel.PreviewControl;
      }
      else
        this.SelectedItemPreviewControl = (FrameworkElement) null;
    }

    /// <summary>
    /// With a null argument this returns the cached model unchanged. When read access is denied it
    /// returns null but keeps the earlier model cached for the next allowed matter.
    /// </summary>
    protected virtual JCEditMatterModel GetPreviewModel(
      MatterSearchReportItem indexedMatter = null)
    {
      if (indexedMatter != null)
      {
        Matter matter = Singleton<MatterCreator>.Instance.Create(indexedMatter.Id, this.Context);
        if (BTMatter.HasReadAccessToMatter(matter))
        {
          if (this.m_MatterPreviewModel == null)
            this.m_MatterPreviewModel = new JCEditMatterModel(matter, this.Context, (JCContainerManager) null);
          else
            ((JCBusinessObjectModel<Matter>) this.m_MatterPreviewModel).Data = matter;
        }
        else
          return (JCEditMatterModel) null;
      }
      return this.m_MatterPreviewModel;
    }

    protected override void ExecuteOpenItem(object parameter)
    {
      // Does nothing when no rows are selected.
      if (!Enumerable.Any<object>((IEnumerable<object>) this.SelectedItems))
        return;
      if (this.CloseOnSelect)
      {
        // In pick mode the container closes, presumably leaving the caller to read the selection,
        // and no editor is opened.
        this.ContainerManager.CloseContainer(true);
      }
      else
      {
        int selectedId = this.GetSelectedId();
        // A selected id of 0 is treated as no usable matter.
        if (selectedId == 0)
          return;
        MatterHelper.EditMatter(selectedId, this.Context, (JCContainerManager) null);
      }
    }

    public ICommand AppendSearchItemCommand
    {
      get
      {
        // The command is created lazily and is enabled only while SearchText has content.
        if (this.m_AppendSearchItemCommand == null)
          this.m_AppendSearchItemCommand = (ICommand) new RelayCommand((Action<object>) (x => this.AppendSearchItem()), (Predicate<object>) (x => !string.IsNullOrEmpty(this.SearchText)));
        return this.m_AppendSearchItemCommand;
      }
    }

    private void AppendSearchItem()
    {
      if (string.IsNullOrEmpty(this.SearchText))
        return;
      string[] array1 = this.SearchNames;
      // Words are split on spaces with empty entries dropped and merged without duplicates; for
      // example, names ["dupont"] plus the text "martin  dupont" give ["dupont","martin"].
      string[] array2 = this.SearchText.Split(new string[1]{ " " }, StringSplitOptions.RemoveEmptyEntries);
      // Distinct uses the default string comparison, so "Dupont" and "dupont" are kept as two
      // names.
      this.SearchNames = ((IEnumerable<string>) array1.Concat<string>((IEnumerable<string>) array2).Distinct<string>()).ToArray<string>();
      // The text is cleared after the names are applied, which disables the append command again.
      this.SearchText = string.Empty;
    }

    public ICommand RemoveSearchItemCommand
    {
      get
      {
        if (this.m_RemoveSearchItemCommand == null)
          this.m_RemoveSearchItemCommand = (ICommand) new RelayCommand((Action<object>) (x => this.RemoveSearchItem(x as string)), (Predicate<object>) (x => !string.IsNullOrEmpty(x as string)));
        return this.m_RemoveSearchItemCommand;
      }
    }

    private void RemoveSearchItem(string searchItem)
    {
      if (string.IsNullOrEmpty(searchItem))
        return;
      string[] array1 = this.SearchNames;
      string[] array2 = searchItem.Split(new string[1]{ " " }, StringSplitOptions.RemoveEmptyEntries);
      // Every space-separated word in the parameter is removed; for example, ["dupont","martin"]
      // with "martin x" gives ["dupont"], and words not present are ignored.
      this.SearchNames = ((IEnumerable<string>) ((IEnumerable<string>) array1).Except<string>((IEnumerable<string>) array2).Distinct<string>()).ToArray<string>();
    }

    public ICommand SendToReportCommand
    {
      get
      {
        if (this.m_SendToReportCommand == null)
          this.m_SendToReportCommand = (ICommand) new RelayCommand((Action<object>) (x => this.ExecuteSendToReport(x)), (Predicate<object>) (x => true));
        return this.m_SendToReportCommand;
      }
    }

    private void ExecuteSendToReport(object parameter)
    {
    }

    private ICommand m_ExportToExcelCommand;

    /// <summary>
    /// Commande permettant d'extraire la liste dans un fichier Excel
    /// </summary>
    public ICommand ExportToExcelCommand
    {
        get
        {
            if (m_ExportToExcelCommand == null)
            {
                m_ExportToExcelCommand = new NamedRelayCommand(
                    UIStrings.TxtExportToExcelCommand,
                    new Action<object>(ExecuteExportToExcel),
                    new Predicate<object>(CanExecuteExportToExcel),
                    -104,
                    1
                );

            }
            return m_ExportToExcelCommand;
        }
    }

    protected virtual void ExecuteExportToExcel(object parameter)
    {

    }

    protected virtual bool CanExecuteExportToExcel(object parameter)
    {
        // Export is enabled only when the collection exists and holds at least one item.
        if (Collection != null && Collection.Count > 0)
            return true;

        return false;
    }
  }
}
