/*
 * Shows report templates in a sortable grid and opens the selected one in a report builder. The
 * grid also supports design-mode maintenance of the template library. Opening a row builds a
 * report from its system id and points the builder at a matching file in the server's Modeles
 * folder. In design mode, dropping .mrt or .xltm files registers and copies them, and dropping a
 * .zip imports a whole library. The toolbars can export the list as a zip, reload it, or add one
 * file-less group row for each parent system id. The drop and group operations check duplicates
 * against a freshly loaded collection, not the displayed one, and add any saved rows to the view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using OBVATO.Business.Model;
using OBVATO.Business.UI.ValriRio;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using OBVATO.Reporting;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Reporting.UI;

namespace OBVATO.Business.UI.Model.Ledger
{
  /// <summary>
  /// Grid view model for the template list, which also acts as the toolbar provider for its host.
  /// </summary>
  public class ReportTemplateCollectionView : JCBusinessObjectCollectionView<ReportTemplate>, IJCToolbarMenu
  {
    /// <summary>
    /// Single preview view reused for every selected template, so switching rows swaps its model
    /// instead of building a new view.
    /// </summary>
    ReportTemplateView m_TemplateView;

    /// <summary>
    /// Matter ids handed to the builder's parameters when a template is opened; null when the
    /// caller passes none.
    /// </summary>
    int[] m_MatterIds;

    ICommand m_ExportCommand;

    ICommand m_RefreshCommand;

    ICommand m_CreateGroupsCommand;

    /// <summary>
    /// Columns are registered in display order, and the Filename column exists only when design is
    /// allowed at construction time.
    /// </summary>
    public ReportTemplateCollectionView(ReportTemplateCollection collection, Context context, int[] matterIds = null)
      : base(collection, false, context, null, false)
    {
      m_MatterIds = matterIds;
      ModelUniqueTag = "ReportTemplateCollectionView";
      ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtName, "Name")
      {
        IsReadOnly = true,
        IsSortable = true,
        UniqueTag = ModelUniqueTag + ".Name"
      });
      ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtDescription, "Description")
      {
        IsReadOnly = true,
        IsSortable = true,
        UniqueTag = ModelUniqueTag + ".Description"
      });

      ColumnDefinitions.Add(new JCEnumColumnDefinition("Famille", "FamilyName", typeof(ReportFamily))
      {
        IsReadOnly = true,
        IsSortable = true,
        UniqueTag = ModelUniqueTag + ".FamilyName"
      });

      if (JCReportingHelper.AllowDesign)
      {
        ColumnDefinitions.Add(new JCTextColumnDefinition("Fichier", "Filename")
        {
          IsReadOnly = true,
          IsSortable = true,
          UniqueTag = ModelUniqueTag + ".Filename"
        });
      }

      InitializeCustomFilters(typeof(ReportTemplate));

      if (JDocLibraryManager.IsEditingLibrary)
      {
        PreviewModel.IsEditable = true;
      }
    }

    public override void AttachCollection()
    {
      base.AttachCollection();
      var cview = CollectionView;
    }

    public override void DetachCollection()
    {
      base.DetachCollection();
    }

    /// <summary>
    /// Hosts this model's own control in a modal empty window and returns the result of the modal
    /// call.
    /// </summary>
    public bool ShowDialog()
    {
      JCEmptyWindow win = new JCEmptyWindow()
      {
        JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["PrintPreviewIcon"] as Style
      };
        return ContainerManager.ShowModal(win,
        "Rapport",
        ControlView,
        this);
    }

    protected override void ExecuteOpenItem(object parameter)
    {
      ReportTemplate rt = parameter as ReportTemplate;

      if (rt != null)
      {
        // The builder is chosen by the template's system id, so group rows, which share a system
        // id with their file rows, open the same builder.
        IReportBuilder builder = BTBuilder.NewInstance(rt.SystemId, Context);

        if (builder != null)
        {
          ReportTemplateHelper.SetReportParams(Context, builder, m_MatterIds);
          string fn = Path.Combine(OBVATO.Core.Utils.JCPathHelper.GetJcSrvPathFromContext(Context, OBVATO.Core.Utils.JCPathHelper.c_ReportModele), rt.Filename ?? string.Empty);

          // The template file is set on the builder only when the path under the Modeles folder is
          // one of its available files, compared case-insensitively; otherwise (a group row has no
          // file and combines to the folder itself) the builder keeps its own default template.
          if (builder.AvailableTemplateFiles.Contains(fn, StringComparer.OrdinalIgnoreCase))
          {
            builder.TemplateFileName = Path.Combine(fn);
          }

          JCReportingHelper.Show(builder);
        }
      }
    }

    /// <summary>
    /// The list is built once on first access, so the design-mode check here is not repeated if
    /// that setting changes later; outside design mode the toolbar stays empty.
    /// </summary>
    public override ObservableCollection<IJCExecutableItem> LeftToolbarItems
    {
      get
      {
        if (m_LeftToolbarItems == null)
        {
          m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();

          if (JCReportingHelper.AllowDesign)
          {
            m_LeftToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["ExportXMLButton"] as Style, ExportCommand, UIStrings.ExportXMLTitle));
            m_LeftToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["RefreshButton"] as Style, RefreshCommand, "Rafraichir la liste"));
            AddExportToExcelToolbarButton();
          }
        }

        return m_LeftToolbarItems;
      }
    }

    /// <summary>
    /// Holds only the group-creation button, in design mode, and is built lazily once like the left
    /// toolbar.
    /// </summary>
    public override ObservableCollection<IJCExecutableItem> RightToolbarItems
    {
      get
      {
        if (m_RightToolbarItems == null)
        {
          m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();

          if (JCReportingHelper.AllowDesign)
          {
            m_RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["RefreshButton"] as Style, CreateGroupsCommand, "Créer les regroupements"));
          }
        }

        return m_RightToolbarItems;
      }
    }

    /// <summary>
    /// The preview is recomputed on every read only while the library is being edited; otherwise
    /// the field's current value is returned unchanged.
    /// </summary>
    public override FrameworkElement SelectedItemPreviewControl
    {
      get
      {
        if (JDocLibraryManager.IsEditingLibrary)
        {
          if (SelectedItem != null)
          {
            m_SelectedItemPreviewControl = GetPreviewModel(SelectedItem as ReportTemplate).ControlView;
          }
          else
          {
            m_SelectedItemPreviewControl = null;
          }
        }

        return m_SelectedItemPreviewControl;
      }
    }

    /// <summary>
    /// On the first call with a template the view is created directly. Later calls refresh the
    /// template before wrapping it in a new model, so the reused view shows reloaded data. With a
    /// null template the cached view is returned as is.
    /// </summary>
    private ReportTemplateView GetPreviewModel(ReportTemplate template = null)
    {
      if (template != null)
      {
        if (m_TemplateView == null)
          m_TemplateView = new ReportTemplateView(new ReportTemplateModel(template), Context);
        else
        {
          template.Refresh();
          m_TemplateView.Model = new ReportTemplateModel(template);
        }
      }

      return m_TemplateView;
    }

    /// <summary>
    /// Row identity is the template's Id, which requires every item to be a ReportTemplate.
    /// </summary>
    protected override object GetId(object item)
    {
      return ((ReportTemplate)item).Id;
    }

    /// <summary>
    /// Deleting is offered only when report design is allowed.
    /// </summary>
    protected override bool CanExecuteDeleteItem(object parameter)
    {
      return JCReportingHelper.AllowDesign;
    }

    /// <summary>
    /// The default control is turned into a drop target so files dragged from the shell reach the
    /// drop handler below.
    /// </summary>
    protected override FrameworkElement GetDefaultControl()
    {
      FrameworkElement fe = base.GetDefaultControl();
      fe.AllowDrop = true;
      fe.Drop += new DragEventHandler(pivot_Drop);
      return fe;
    }

    /// <summary>
    /// Handles dropped files one by one, ignoring any extension other than .mrt, .xltm or .zip.
    /// </summary>
    private void pivot_Drop(object sender, DragEventArgs e)
    {
      if (!JCReportingHelper.AllowDesign)
      {
        return;
      }

      List<string> files = new List<string>();

      if (e.Data.GetDataPresent(DataFormats.FileDrop))
      {
        foreach (var f in (string[])e.Data.GetData(DataFormats.FileDrop))
        {
          files.Add(f);
        }
      }

      // Loaded from the store once per drop, so rows created during this same drop are not seen by
      // the duplicate checks below.
      ReportTemplateCollection current = new ReportTemplateCollection(Context);
      current.Load();
      string modelesFolder = OBVATO.Core.Utils.JCPathHelper.GetJcSrvPathFromContext(Context, OBVATO.Core.Utils.JCPathHelper.c_ReportModele);

      foreach (string fileName in files)
      {
        ReportTemplate rt = null;
        string simpleFileName = Path.GetFileName(fileName);

        if (Path.GetExtension(simpleFileName).Equals(".mrt", StringComparison.OrdinalIgnoreCase) || Path.GetExtension(simpleFileName).Equals(".xltm", StringComparison.OrdinalIgnoreCase))
        {
          // A file name already registered, compared case-insensitively, is skipped entirely: rt
          // stays null, so the file is neither recopied nor grouped.
          if (!current.Any(x => string.Equals(x.Filename, simpleFileName, StringComparison.OrdinalIgnoreCase)))
          {
            try
            {
              rt = new ReportTemplate(Context);
              rt.Filename = simpleFileName;
              rt.LibraryName = "";
              rt.Version = new Version(1, 0);// la premiere version doit etre la 1.0
              rt.Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("report_template_name", simpleFileName);
              // The first four characters of the file name must be digits; for example
              // "1234_Sales.mrt" gives system id 1234. A shorter or non-numeric name throws inside
              // the try, leaving rt null so the file is skipped.
              rt.SystemId = int.Parse(simpleFileName.Substring(0, 4));

              // A template that fails to save is dropped from further processing, and only saved
              // templates are added to the visible list.
              if (rt.Save() != Status.OK)
              {
                rt = null;
              }
              else
              {
                AddItem(rt);
              }
            }
            catch
            {
              rt = null;
            }
          }

          if (rt != null)
          {
            #region Copie le fichier reçu dans le repertoire Modeles
            string allowedFile = Path.Combine(modelesFolder, simpleFileName);

            // The copy overwrites any existing file and is skipped when the dropped file already
            // sits in the Modeles folder; copy errors are ignored, so the registered row may have
            // no file on disk.
            if (!allowedFile.Equals(fileName, StringComparison.OrdinalIgnoreCase))
            {
              try
              {
                File.Copy(fileName, allowedFile, true);
              }
              catch (Exception)
              {
              }
            }
            #endregion

            #region Prévoir que certains modeles peuvent avoir 2 versions
            // A group row is a template with the same system id and no file name. One is created
            // only if none existed in the collection loaded at drop time.
            if (!current.Any(x => x.SystemId == rt.SystemId && String.IsNullOrEmpty(x.Filename)))
            {
              try
              {
                ReportTemplate clone = new ReportTemplate(Context);
                clone.Filename = null;
                clone.LibraryName = rt.LibraryName;
                clone.Version = rt.Version;
                clone.Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("report_template_name", simpleFileName);
                clone.SystemId = rt.SystemId;

                if (clone.Save() == Status.OK)
                {
                  AddItem(clone);
                }
              }
              catch
              {
              }
            }
            #endregion
          }
        }
        else if (Path.GetExtension(simpleFileName).Equals(".zip", StringComparison.OrdinalIgnoreCase))
        {
          LibraryImport li = new LibraryImport(Context);

          // After a successful import, the displayed collection is replaced by a full reload
          // rather than merged, so the import's new rows appear.
          if (li.ImportLibrary(fileName) == Status.OK)
          {
            ReportTemplateCollection coll = new ReportTemplateCollection(Context);
            coll.Load();
            Collection = coll;
          }
        }
      }
    }

    public ICommand ExportCommand
    {
      get
      {
        if (m_ExportCommand == null)
        {
          m_ExportCommand = new RelayCommand(x => ExecuteExportCommand(x),
              x => CanExecuteExportCommand(x));
        }
        return m_ExportCommand;
      }
    }

    private void ExecuteExportCommand(object parameter)
    {
      if (!JCReportingHelper.AllowDesign)
      {
        return;
      }

      string MOD_RAP = "";
      string DIR_RAP = "";
      string REP_FICHIER_EXPORT = "";
      Version vers = new Version(1, 0);

      // The library code, source folder, export folder and version all come from configuration; if
      // they cannot be read, the export stops with a warning.
      if (!LibraryHelper.GetReportTemplatesConfigParams(Context, out MOD_RAP, out DIR_RAP, out REP_FICHIER_EXPORT, out vers))
      {
        JCMsgBox.ShowInfo(JDUIStrings.WarnMajContentInvalidFile, "");
        return;
      }

      if (string.IsNullOrEmpty(REP_FICHIER_EXPORT))
      {
        JCMsgBox.ShowInfo("Veuillez specifiez un répertoire SVP ", "");
        return;
      }

      string exportPath = REP_FICHIER_EXPORT;
      // The export folder is created if missing. The zip name joins the library code and version,
      // for example code "LIB" with version 2.1 gives "LIB2.1.zip".
      Directory.CreateDirectory(exportPath);
      exportPath = Path.Combine(exportPath, MOD_RAP + vers.ToString() + ".zip");

      ReportLibraryExport le = new ReportLibraryExport(Context);

      try
      {
          // Every template currently in the view is exported. Any exception is reported to the
          // user with its message instead of propagating.
          le.ExportLibrary(exportPath, MOD_RAP, vers.ToString(), DIR_RAP, Collection as IEnumerable<ReportTemplate>);
          JCMsgBox.ShowInfo(string.Format("La librairie a bien été exporté {0}{1}", Environment.NewLine, exportPath), "");
      }
      catch (Exception ex)
      {
        JCMsgBox.ShowError(string.Format("Erreur lors de l'importation :{0}{1}", Environment.NewLine, ex.Message), "");
      }
    }

    private bool CanExecuteExportCommand(object parameter)
    {
      // Export is enabled only while the view holds at least one template.
      return Collection.Count > 0;
    }

    public ICommand RefreshCommand
    {
      get
      {
        if (m_RefreshCommand == null)
        {
          m_RefreshCommand = new RelayCommand(x => ExecuteRefreshCommand(x),
              x => CanExecuteRefreshCommand(x));
        }
        return m_RefreshCommand;
      }
    }

    private void ExecuteRefreshCommand(object parameter)
    {
      // Replaces the displayed list with the general reports, loaded with or without design-only
      // entries depending on whether design is allowed.
      Collection = BTReportTemplate.LoadGeneralReports(Context, JCReportingHelper.AllowDesign);
    }

    private bool CanExecuteRefreshCommand(object parameter)
    {
      // Because this requires a non-empty list, an empty view cannot be refreshed through this
      // command.
      return Collection.Count > 0;
    }

    public ICommand CreateGroupsCommand
    {
      get
      {
        if (m_CreateGroupsCommand == null)
        {
          m_CreateGroupsCommand = new RelayCommand(x => ExecuteCreateGroupsCommand(x),
              x => CanExecuteCreateGroupsCommand(x));
        }
        return m_CreateGroupsCommand;
      }
    }

    /// <summary>
    /// Builds one group row for each parent system id that lacks one. For example, if two templates
    /// map to parent 1200 and neither has an empty file name, a single row with system id 1200 is
    /// saved and added.
    /// </summary>
    private void ExecuteCreateGroupsCommand(object parameter)
    {
      if (!JCReportingHelper.AllowDesign)
      {
        return;
      }

      ReportTemplateCollection current = new ReportTemplateCollection(Context);
      current.Load();

      foreach (var item in current.GroupBy(x => BTBuilder.GetParentSystemId(x.SystemId, Context)))
      {
        // Ignorer si déjà regroupé
        if (item.Any(x => String.IsNullOrEmpty(x.Filename)))
        {
          continue;
        }

        try
        {
          // The group row copies its library, version, name and description from the first member.
          // The name and description are cloned as new localizable strings rather than shared with
          // that member.
          ReportTemplate pattern = item.FirstOrDefault();

          if (pattern == null)
          {
            continue;
          }

          ReportTemplate clone = new ReportTemplate(Context);
          clone.Filename = null;
          clone.LibraryName = pattern.LibraryName;
          clone.Version = pattern.Version;

          if (pattern.Name != null)
            clone.Name = Singleton<LocalizableStringManager>.Instance.Clone("report_template_name", pattern.Name, Context);

          if (pattern.Description != null)
            clone.Description = Singleton<LocalizableStringManager>.Instance.Clone("report_template_description", pattern.Description, Context);

          clone.SystemId = BTBuilder.GetParentSystemId(pattern.SystemId, Context);

          if (clone.Save() == Status.OK)
          {
            AddItem(clone);
          }
        }
        catch
        {
        }
      }
    }

    private bool CanExecuteCreateGroupsCommand(object parameter)
    {
      // Group creation shares the rule used by export and refresh: it needs at least one displayed
      // template.
      return Collection.Count > 0;
    }
  }
}
