/*
 * Backs a modal dialog for editing one list-option record (JDLstOption). Both constructors go
 * through PopulateModel, which matches the record's stored codes (Tag, intervenor statuses,
 * corporate title and function) against lazily built lookup lists and turns them into display
 * names, then looks up the content block named by its block tag. Each lookup list pairs a code
 * (Item1) with a display name (Item2), and the Selection properties hold display names. Only
 * FillFieldOptionObject writes these selections back into the record. The group selection is the
 * exception: it writes Data.Tag at once and clears the cached OptionsAvailable, from which every
 * Is...Visible flag is derived.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.GoogleCalendar;
using OBVATO.Core.SOQUIJ;
using OBVATO.Core.UI;
using OBVATO.ValriRio.Fields;
using OBVATO.ValriRio.Fields.BusinessTools;
using OBVATO.Reporting;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace OBVATO.Business.UI.ValriRio
{
  public class JDocListOptionModel : JCCoreView
  {
    /// <summary>
    /// Record being edited; the model listens to its PropertyChanged through a weak handler
    /// attached in the Data setter.
    /// </summary>
    private JDLstOption m_Data;
    private OBVATO.Core.DocGenerator.DataObjects.ContentBase m_Bloc;
    private string m_BlocName;
    /// <summary>
    /// Null means "recompute on next read"; the getter rebuilds it from Data.
    /// </summary>
    private List<JDPERLstOptions> m_OptionsAvailable;
    /// <summary>
    /// Code/display-name pairs; the matching selection field below holds an Item2 value.
    /// </summary>
    private List<Tuple<string, string>> m_GroupSelectionAvailable;
    private string m_GroupSelection;
    private List<Tuple<string, string>> m_IntervenorSelectionAvailable;
    private string m_IntervenorSelection;
    private List<Tuple<string, string>> m_IntervenorRepSelectionAvailable;
    private string m_IntervenorRepSelection;
    private List<Tuple<string, string>> m_CorpoTitleSelectionAvailable;
    private string m_CorpoTitleSelection;
    private List<Tuple<string, string>> m_CorpoFunctionSelectionAvailable;
    private string m_CorpoFunctionSelection;
    private ICommand m_EditCommand;
    private ICommand m_ConfirmCommand;

    /// <summary>
    /// Edits an existing record in place; FillFieldOptionObject later mutates this same instance.
    /// </summary>
    public JDocListOptionModel(JDLstOption data, Context context)
      : base(context, null)
    {
      this.PopulateModel(data);
    }

    public JDocListOptionModel(string code, Context context) 
      : base(context, null)
    {
      this.PopulateModel(new JDLstOption(code));
    }

    /// <summary>
    /// Shows the view in a topmost window sized to its content and returns the result of ShowModal,
    /// which ConfirmCommand sets to true through CloseContainer(true).
    /// </summary>
    public bool ShowDialog()
    {
      this.Title = "Liste";

      OBVATO.Core.UI.JCEmptyWindow wnd = new OBVATO.Core.UI.JCEmptyWindow
      {
        JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ValriRioumentIcon"] as Style,
        SizeToContent = SizeToContent.WidthAndHeight,
        Topmost = true
      };

      this.ContainerManager.ContainerModel.Icon = Singleton<JCCoreResource>.Instance.Dictionary["IxdeVexImageSource"] as ImageSource;
      return this.ContainerManager.ShowModal(wnd, this.Title, this.ControlView, this);
    }

    private void PopulateModel(JDLstOption option)
    {
      // Data must be assigned first, because the GroupSelection setter below writes Data.Tag on
      // this record.
      Data = option;

      // Group codes match case-insensitively. If option.Tag is "ABC" and the list holds ("abc",
      // "Name"), GroupSelection becomes "Name" and its setter rewrites Data.Tag to "abc". The
      // other four lookups use == and so are case-sensitive. With no match, a selection stays
      // null.
      Tuple<string, string> groupNameitem = this.GroupSelectionAvailable.FirstOrDefault(x => x.Item1.Equals(option.Tag, StringComparison.OrdinalIgnoreCase));
      if (groupNameitem != null)
      {
        GroupSelection = groupNameitem.Item2;
      }

      Tuple<string, string> intervenorNameitem = this.IntervenorSelectionAvailable.FirstOrDefault(x => x.Item1 == option.SelectedIntervenorStatus);
      if (intervenorNameitem != null)
      {
        IntervenorSelection = intervenorNameitem.Item2;
      }

      Tuple<string, string> intervenorRepNameitem = this.IntervenorRepSelectionAvailable.FirstOrDefault(x => x.Item1 == option.SelectedIntervenorRepStatus);
      if (intervenorRepNameitem != null)
      {
        IntervenorRepSelection = intervenorRepNameitem.Item2;
      }

      Tuple<string, string> corpoTitleNameitem = this.CorpoTitleSelectionAvailable.FirstOrDefault(x => x.Item1 == option.SelectedCorpoTitle);
      if (corpoTitleNameitem != null)
      {
        CorpoTitleSelection = corpoTitleNameitem.Item2;
      }

      Tuple<string, string> corpoFunctionNameitem = this.CorpoFunctionSelectionAvailable.FirstOrDefault(x => x.Item1 == option.SelectedCorpoFunction);
      if (corpoFunctionNameitem != null)
      {
        CorpoFunctionSelection = corpoFunctionNameitem.Item2;
      }

      // Writes the fields directly instead of going through the Bloc setter, so Data.BlocTag is
      // not rewritten and no change is raised. When no block is found, m_BlocName keeps its
      // previous value.
      m_Bloc = BTAskOption.GetBlockNameFromTag(this.Data.BlocTag, this.Context);
      if (m_Bloc != null)
      {
        this.m_BlocName = m_Bloc.DisplayName;
      }
    }

    public JDLstOption Data
    {
      get
      {
        return this.m_Data;
      }
      set
      {
        // On a real change, the handler moves from the old record to the new one. DetachData
        // clears OptionsAvailable so it is recomputed for the new record. Assigning null leaves no
        // handler attached.
        if (this.m_Data != value)
        {
          if (this.m_Data != null)
            OBVATO.Utilities.JCWeakEventManager.RemoveHandler(m_Data, new EventHandler<PropertyChangedEventArgs>(this.m_Data_PropertyChanged));

          this.m_Data = value;

          this.DetachData();

          if (this.m_Data != null)
            OBVATO.Utilities.JCWeakEventManager.AddHandler(this.m_Data, new EventHandler<PropertyChangedEventArgs>(this.m_Data_PropertyChanged));

          this.NotifyPropertyChanged("Data");
        }
      }
    }

    /// <summary>
    /// Any change inside the record re-raises Data and BlocName so bindings that reach into the
    /// record refresh.
    /// </summary>
    private void m_Data_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      this.NotifyPropertyChanged("Data");
      this.NotifyPropertyChanged("BlocName");
    }

    private void DetachData()
    {
      OptionsAvailable = null;
    }

    public Core.DocGenerator.DataObjects.ContentBase Bloc
    {
      get { return m_Bloc; }
      // Keeps Data.BlocTag in step with the block's FieldCode, or "" when cleared, so Data must
      // not be null here. Clearing sets BlocName to "", whose setter calls back into Bloc = null;
      // the inequality guard ends that cycle because m_Bloc is already null.
      set 
      { 
        if (m_Bloc != value)
        {
          m_Bloc = value;

          Data.BlocTag = value != null ? value.FieldCode : "";

          if (m_Bloc == null)
          {
            BlocName = string.Empty;
          }
          else
          {
            BlocName = m_Bloc.Name;
          }
          NotifyPropertyChanged("Bloc");
        }
      }
    }

    public string BlocName
    {
      get { return m_BlocName; }
      // Only an empty string clears the block, and with it Data.BlocTag. Null or any other name
      // just changes the label.
      set {
        if(m_BlocName != value)
        {
          m_BlocName = value;

          if (value == string.Empty)
            Bloc = null;
            
          NotifyPropertyChanged("BlocName");
        }
      }
    }

    public List<JDPERLstOptions> OptionsAvailable
    {
      // Rebuilt from Data whenever the cache is null. The setter is used here so that the
      // visibility flags are also announced.
      get 
      {
        if (m_OptionsAvailable == null)
        {
          OptionsAvailable = BTPERLstOption.GetAvailableOptions(Data);
        }
        return m_OptionsAvailable; 
      }
      set
      {
        // Setting null, as DetachData and GroupSelection do, tells the view to re-read the four
        // visibility flags. That read in turn triggers the recomputation in the getter.
        if (m_OptionsAvailable != value)
        {
          m_OptionsAvailable = value;
          NotifyPropertyChanged("OptionsAvailable");
          NotifyPropertyChanged("IsIntervenorSelectionAvailableVisible");
          NotifyPropertyChanged("IsIntervenorRepSelectionAvailableVisible");
          NotifyPropertyChanged("IsCorpoTitleSelectionAvailableVisible");
          NotifyPropertyChanged("IsCorpoFunctionSelectionAvailableVisible");
        }
      }
    }

    /// <summary>
    /// Returns null without a record, and returns the record untouched when no options apply.
    /// Otherwise, each option that is both visible and has a non-empty selection passes its display
    /// name, its lookup list and the record to the matching helper, which updates the record. The
    /// same instance is returned.
    /// </summary>
    public JDLstOption FillFieldOptionObject()
    {
      if (Data == null)
      {
        return null;
      }

      if (OptionsAvailable.Count == 0)
      {
        return Data;
      }

      if (IsIntervenorSelectionAvailableVisible &&
          !string.IsNullOrEmpty(IntervenorSelection))
      {
        BTPERLstOption.FillFieldOptionIntervenorSelection(IntervenorSelection, IntervenorSelectionAvailable, Data);
      }

      if (IsIntervenorRepSelectionAvailableVisible &&
          !string.IsNullOrEmpty(IntervenorRepSelection))
      {
        BTPERLstOption.FillFielOptionIntervenorRepSelection(IntervenorRepSelection, IntervenorRepSelectionAvailable, Data);
      }

      if (IsCorpoTitleSelectionAvailableVisible &&
          !string.IsNullOrEmpty(CorpoTitleSelection))
      {
        BTPERLstOption.FillFieldOptionCorpoTitleSelection(CorpoTitleSelection, CorpoTitleSelectionAvailable, Data);
      }

      if (IsCorpoFunctionSelectionAvailableVisible &&
          !string.IsNullOrEmpty(CorpoFunctionSelection))
      {
        BTPERLstOption.FillFieldOptionCorpoFunctionSelection(CorpoFunctionSelection, CorpoFunctionSelectionAvailable, Data);
      }
      return Data;
    }

    /// <summary>
    /// Built once per model. The sort is added to the list's default collection view, so bound
    /// controls show it by display name while the list itself and FirstOrDefault lookups keep their
    /// original order.
    /// </summary>
    public List<Tuple<string, string>> GroupSelectionAvailable
    {
      get
      {
        if (m_GroupSelectionAvailable == null)
        {
          m_GroupSelectionAvailable = BTPERLstOption.GetGroupSelection();
          CollectionViewSource.GetDefaultView(m_GroupSelectionAvailable).SortDescriptions.Add(new SortDescription("Item2", ListSortDirection.Ascending));
        }
        return m_GroupSelectionAvailable;
      }
    }

    public string GroupSelection
    {
      get { return m_GroupSelection; }
      set 
      {
        if (m_GroupSelection != value)
        {
          m_GroupSelection = value;

          // Maps the chosen display name back to its code, case-insensitively. With no match
          // Data.Tag is left as is, but the options cache is still cleared.
          Tuple<string, string> nameItem = this.GroupSelectionAvailable.FirstOrDefault(x => x.Item2.Equals(value, StringComparison.OrdinalIgnoreCase));
          if (nameItem != null)
          {
            Data.Tag = nameItem.Item1;
          }
          // The available options are computed from Data, which includes Tag, so the cache has to
          // be rebuilt.
          this.OptionsAvailable = null;
          this.NotifyPropertyChanged("GroupSelection");
        }
      }
    }

    public List<Tuple<string, string>> IntervenorSelectionAvailable
    {
      get
      {
        if (m_IntervenorSelectionAvailable == null)
        {
          m_IntervenorSelectionAvailable = BTFieldOption.GetIntervenorSelection(this.Context);
          CollectionViewSource.GetDefaultView(m_IntervenorSelectionAvailable).SortDescriptions.Add(new SortDescription("Item2", ListSortDirection.Ascending));
        }
        return m_IntervenorSelectionAvailable;
      }
    }

    public string IntervenorSelection
    {
      get { return m_IntervenorSelection; }
      set 
      {
        if (m_IntervenorSelection != value)
        {
          m_IntervenorSelection = value;
          this.NotifyPropertyChanged("IntervenorSelection");
        }
      }
    }

    public bool IsIntervenorSelectionAvailableVisible
    {
      // True only when the current options for this record include the intervenor selection; it
      // hides or shows that choice in the view.
      get { return this.OptionsAvailable.Any(x => x == JDPERLstOptions.IntervenorSelection); }
    }

    public List<Tuple<string, string>> IntervenorRepSelectionAvailable
    {
      get
      {
        if (m_IntervenorRepSelectionAvailable == null)
        {
          m_IntervenorRepSelectionAvailable = BTFieldOption.GetIntervenorRelationsSelection(this.Context);
          CollectionViewSource.GetDefaultView(m_IntervenorRepSelectionAvailable).SortDescriptions.Add(new SortDescription("Item2", ListSortDirection.Ascending));
        }
        return m_IntervenorRepSelectionAvailable;
      }
    }

    public string IntervenorRepSelection
    {
      get { return m_IntervenorRepSelection; }
      set
      {
        if (m_IntervenorRepSelection != value)
        {
          m_IntervenorRepSelection = value;
          this.NotifyPropertyChanged("IntervenorRepSelection");
        }
      }
    }

    public bool IsIntervenorRepSelectionAvailableVisible
    {
      get { return this.OptionsAvailable.Any(x => x == JDPERLstOptions.IntervenorRepSelection); }
    }

    public List<Tuple<string, string>> CorpoTitleSelectionAvailable
    {
      get
      {
        if (m_CorpoTitleSelectionAvailable == null)
        {
          m_CorpoTitleSelectionAvailable = BTFieldOption.GetCorpoActorTitleSelection(this.Context);
          CollectionViewSource.GetDefaultView(m_CorpoTitleSelectionAvailable).SortDescriptions.Add(new SortDescription("Item2", ListSortDirection.Ascending));
        }
        return m_CorpoTitleSelectionAvailable;
      }
    }

    public string CorpoTitleSelection
    {
      get { return m_CorpoTitleSelection; }
      set
      {
        // The function list is built from the title, so it is dropped and announced here; the next
        // read rebuilds it for the new title. The current CorpoFunctionSelection string itself is
        // kept.
        if (m_CorpoTitleSelection != value)
        {
          m_CorpoTitleSelection = value;
          this.NotifyPropertyChanged("CorpoTitleSelection");

          //We need to empty the function selection.
          m_CorpoFunctionSelectionAvailable = null;
          this.NotifyPropertyChanged("CorpoFunctionSelectionAvailable");
        }
      }
    }

    public bool IsCorpoTitleSelectionAvailableVisible
    {
      get { return this.OptionsAvailable.Any(x => x == JDPERLstOptions.CorpoTitleSelection); }
    }

    public List<Tuple<string, string>> CorpoFunctionSelectionAvailable
    {
      get
      {
        if (m_CorpoFunctionSelectionAvailable == null)
        {
          // Filtered by the title selected at the time of this read; a null title is passed
          // through as is.
          m_CorpoFunctionSelectionAvailable = BTFieldOption.GetCorpoActorFunctionSelection(this.Context, CorpoTitleSelection);
          CollectionViewSource.GetDefaultView(m_CorpoFunctionSelectionAvailable).SortDescriptions.Add(new SortDescription("Item2", ListSortDirection.Ascending));
        }
        return m_CorpoFunctionSelectionAvailable;
      }
    }

    public string CorpoFunctionSelection
    {
      get { return m_CorpoFunctionSelection; }
      set
      {
        if (m_CorpoFunctionSelection != value)
        {
          m_CorpoFunctionSelection = value;
          this.NotifyPropertyChanged("CorpoFunctionSelection");
        }
      }
    }

    public bool IsCorpoFunctionSelectionAvailableVisible
    {
      get { return this.OptionsAvailable.Any(x => x == JDPERLstOptions.CorpoTitleSelection); }
    }

    public ICommand EditCommand
    {
      get
      {
        if (m_EditCommand == null)
          m_EditCommand = new NamedRelayCommand("EditCommand", EditCommandCommand, CanEditCommand);

        return m_EditCommand;
      }
    }

    /// <summary>
    /// Opens a picker over Doc and Text content. The block changes only when the picker returns
    /// true and its selected item is a ContentBase; cancelling keeps the current block.
    /// </summary>
    private void EditCommandCommand(object parameter)
    {
      JDocBlockCollectionModel config = new JDocBlockCollectionModel(
        OBVATO.Core.DocGenerator.DataObjects.ContentBaseCollection.GetContentOfTypes(this.Context, 
                          ContentType.Doc, ContentType.Text), this.Context);

      if (config.ShowDialog())
      {
        if (config.SelectedItem != null)
        {
          OBVATO.Core.DocGenerator.DataObjects.ContentBase bloc = config.SelectedItem as OBVATO.Core.DocGenerator.DataObjects.ContentBase;

          if (bloc != null)
            Bloc = bloc;
        }
      }
    }

    /// <summary>
    /// The edit command is always enabled.
    /// </summary>
    private bool CanEditCommand(object parameter)
    {
      return true;
    }

    public ICommand ConfirmCommand
    {
      get
      {
        if (m_ConfirmCommand == null)
          m_ConfirmCommand = new NamedRelayCommand("ConfirmCommand", ConfirmCommandCommand, CanConfirmCommand);

        return m_ConfirmCommand;
      }
    }

    private void ConfirmCommandCommand(object parameter)
    {
      // Closing with true is what makes ShowDialog return true.
      this.ContainerManager.CloseContainer(true);
    }

    private bool CanConfirmCommand(object parameter)
    {
      return true;
    }

    /// <summary>
    /// Creates the view and binds it to this model.
    /// </summary>
    protected override FrameworkElement GetDefaultControl()
    {
      FrameworkElement r = new JDocListControl();
      r.DataContext = this;
      return r;
    }
  }
}
