/*
 * Edits a JDAskOption in a modal dialog, with JDocAskControl bound to this view model. It is built
 * either from question text, which yields a new option, or from an existing option. In that case
 * PopulateModel derives the two view flags from the option and resolves its block tag to a display
 * name through FieldLoaderWeb90. Most state lives in Data, and any change there refreshes the
 * derived display properties through m_Data_PropertyChanged. Toggling the view flags resets parts
 * of Data. EditCommand lets the user pick a template or block from a list dialog and stores its
 * field code in Data.BlocTag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using OBVATO.ValriRio.Fields;
using BusinessTools = OBVATO.ValriRio.Fields.BusinessTools;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using AlvoBex.Client;
using System.Linq;
using OBVATO.Core;

namespace OBVATO.Business.UI.ValriRio {
  public class WebDocAskOptionView : WebCoreView {
    JDAskOption m_Data;

    /// <summary>
    /// Creates an option holding only the question text; PopulateModel does not run, so both flags
    /// stay false and BlocName stays null.
    /// </summary>
    public WebDocAskOptionView(AlvoBexClient api, string text) : base(api) { 
      Data = new JDAskOption() { Question = text };
    }

    public WebDocAskOptionView(AlvoBexClient api, JDAskOption option) : base(api) {
      PopulateModel(option);
    }

    public bool ShowDialog() {
      Title = "Question";
      JCEmptyWindow win = new JCEmptyWindow {
        JCIconPath = JCCoreResource.Instance.Dictionary["ValriRioumentIcon"] as System.Windows.Style,
        SizeToContent = SizeToContent.WidthAndHeight
      };
      ContainerManager.ContainerModel.Icon = JCCoreResource.Instance.Dictionary["IxdeVexImageSource"] as System.Windows.Media.ImageSource;
      return ContainerManager.ShowModal(win, Title, ControlView, this);
    }

    #region Properties

    /// <summary>
    /// The setter moves the change handler from the old instance to the new one, so only the
    /// current option refreshes this view.
    /// </summary>
    public JDAskOption Data {
      get {
        return m_Data;
      }
      set {
        if (m_Data != value) {
          if (m_Data != null)
            m_Data.PropertyChanged -= new PropertyChangedEventHandler(m_Data_PropertyChanged);
          m_Data = value;
          if (m_Data != null)
            m_Data.PropertyChanged += new PropertyChangedEventHandler(m_Data_PropertyChanged);
          NotifyPropertyChanged("Data");
        }
      }
    }

    /// <summary>
    /// Any property change on the option refreshes every derived property, because the event's
    /// property name is not checked.
    /// </summary>
    void m_Data_PropertyChanged(object sender, PropertyChangedEventArgs e) {
      NotifyPropertyChanged("DefaultTag");
      NotifyPropertyChanged("BlocName");
      NotifyPropertyChanged("SeparatorIsVisible");
      NotifyPropertyChanged("IsCorpoTitleSelectionAvailableVisible");
      NotifyPropertyChanged("IsCorpoShareholderVotingVisible");
    }

    protected override FrameworkElement GetDefaultControl() {
      FrameworkElement c = new JDocAskControl();
      c.DataContext = this;
      return c;
    }

    List<Tuple<string, string>> m_AvailableTag;
    /// <summary>
    /// Fetched once from BTAskOption and cached for the life of the view.
    /// </summary>
    public List<Tuple<string, string>> AvailableTag {
      get {
        if (m_AvailableTag == null) {
          m_AvailableTag = BusinessTools.BTAskOption.GetAvailableTag();
        }
        return m_AvailableTag;
      }
    }

    /// <summary>
    /// Maps the code in Data.Tag to a localized title, for example "DIR" gives
    /// CoreStrings.DirectorTitle. A null or unknown tag falls to the default case and gives an
    /// empty string.
    /// </summary>
    public string DefaultTag {
      get {
        string retVal;
        switch (Data.Tag) {
          case "ADM":
            retVal = CoreStrings.AdministratorTitle;
            break;
          case "DIR":
            retVal = CoreStrings.DirectorTitle;
            break;
          case "SHR":
            retVal = CoreStrings.ShareholderTitle;
            break;
          case "PER":
            retVal = CoreStrings.ActorObject;
            break;
          case "CRA":
            retVal = CoreStrings.CorpoActorObject;
            break;
          default:
            retVal = string.Empty;
            break;
        }
        return retVal;
      }
    }

    bool m_DefaultAnswerIsChecked;
    /// <summary>
    /// Toggling in either direction passes Data to BTAskOption.ResetTagAndDefault, then refreshes
    /// the placeholder text that depends on this flag.
    /// </summary>
    public bool DefaultAnswerIsChecked {
      get {
        return m_DefaultAnswerIsChecked;
      }
      set {
        if (m_DefaultAnswerIsChecked != value) {
          m_DefaultAnswerIsChecked = value;
          BusinessTools.BTAskOption.ResetTagAndDefault(Data);
          NotifyPropertyChanged("DefaultAnswerIsChecked");
          NotifyPropertyChanged("AnswerPlaceHolderText");
        }
      }
    }

    bool m_IsTextSeparator;
    /// <summary>
    /// Turning the flag on sets NbrColumn to 0, and turning it off clears MultipleSeparator.
    /// PopulateModel reads the flag back the same way: a column count above zero means false.
    /// </summary>
    public bool IsTextSeparator {
      get {
        return m_IsTextSeparator;
      }
      set {
        if (m_IsTextSeparator != value) {
          m_IsTextSeparator = value;
          if (value) {
            Data.NbrColumn = 0;
          } else {
            Data.MultipleSeparator = null;
          }
          NotifyPropertyChanged("IsTextSeparator");
        }
      }
    }

    /// <summary>
    /// Follows Data.AllowMultiple; it is refreshed through m_Data_PropertyChanged whenever the
    /// option changes.
    /// </summary>
    public bool SeparatorIsVisible {
      get {
        return Data.AllowMultiple;
      }
    }

    string m_BlocName;
    public string BlocName {
      get {
        return m_BlocName;
      }
      set {
        if (m_BlocName != value) {
          m_BlocName = value;
          NotifyPropertyChanged("BlocName");
        }
      }
    }

    public string AnswerPlaceHolderText {
      get {
        if (DefaultAnswerIsChecked) {
          return "Réponse texte";
        } else {
          return "Choix de personne";
        }
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Loading sets the backing fields rather than the flag setters, so it does not call
    /// ResetTagAndDefault or change NbrColumn or MultipleSeparator on the loaded option.
    /// </summary>
    private void PopulateModel(JDAskOption option) {
      Data = option;
      if (!String.IsNullOrEmpty(Data.DefaultAnswer)) {
        m_DefaultAnswerIsChecked = true;
      } else {
        NotifyPropertyChanged("DefaultTag");
      }

      // For example, NbrColumn 3 gives false, while 0 or a negative count gives true.
      if (Data.NbrColumn > 0) {
        m_IsTextSeparator = false;
      } else {
        m_IsTextSeparator = true;
      }

      AlvoBexClient client = API as AlvoBexClient;
      // Chargement du bloc si MergeField
      FieldLoaderWeb90 loader = new FieldLoaderWeb90(client);
      string blocTag = Data.BlocTag;
      if(!String.IsNullOrEmpty(blocTag)){
        // Exception for older document
        if(!blocTag.StartsWith("MERGEFIELD ",StringComparison.InvariantCultureIgnoreCase)){ blocTag = "MERGEFIELD " + blocTag; } 
        loader.LoadBlocs(new string[] { blocTag });
        ContentBaseViewModel cbvm;
        // The lookup uses the upper-cased tag; if the block is not found, BlocName keeps its
        // current value.
        if (loader.Blocs.TryGetValue(blocTag.ToUpper(), out cbvm)) {
          BlocName = cbvm.Name;
        }
      }
    }


    List<Tuple<string, string>> m_CorpoTitleSelectionAvailable;
    public List<Tuple<string, string>> CorpoTitleSelectionAvailable {
      get {
        if (m_CorpoTitleSelectionAvailable == null) {
          m_CorpoTitleSelectionAvailable = ATDocGenerator.GetCorpoActorTitleList(API as AlvoBexClient);
          System.Windows.Data.CollectionViewSource.GetDefaultView(m_CorpoTitleSelectionAvailable).SortDescriptions.Add(new SortDescription("Item2", ListSortDirection.Ascending));
        }
        return m_CorpoTitleSelectionAvailable;
      }
    }



    /// <summary>
    /// The getter turns the stored code into its label, and returns an empty string when no code is
    /// set or the code is not in the list. The setter matches the label exactly, with case, and
    /// stores its code or an empty string. It notifies even when nothing changed.
    /// </summary>
    public string CorpoTitleSelection {
      get {
        string CorpoTitle = "";
        if (!string.IsNullOrEmpty(m_Data.SelectedCorpoTitle)) {
          Tuple<string, string> tpl = CorpoTitleSelectionAvailable.FirstOrDefault(x => x.Item1 == m_Data.SelectedCorpoTitle);
          if (tpl != null) {
            CorpoTitle = tpl.Item2;
          }

        }
        return CorpoTitle;
      }

      set {
        Tuple<string, string> tpl = CorpoTitleSelectionAvailable.FirstOrDefault(x => x.Item2 == value);
        if (tpl != null) {
          m_Data.SelectedCorpoTitle = tpl.Item1;
        } else {
          m_Data.SelectedCorpoTitle = "";
        }
        NotifyPropertyChanged("CorpoTitleSelection");
        NotifyPropertyChanged("IsCorpoShareholderVotingVisible");
      }
    }

    /// <summary>
    /// The title picker is shown only when the option's tag is "CRA".
    /// </summary>
    public bool IsCorpoTitleSelectionAvailableVisible {
      get {
        return Data.Tag == "CRA";
      }
    }


    List<Tuple<int, string>> m_CorpoShareholderVotingAvailable;
    /// <summary>
    /// Built once with codes 0, 1 and 2, each paired with a localized text.
    /// </summary>
    public List<Tuple<int, string>> CorpoShareholderVotingAvailable {
      get {
        if (m_CorpoShareholderVotingAvailable == null) {
          m_CorpoShareholderVotingAvailable = new List<Tuple<int, string>>();
          m_CorpoShareholderVotingAvailable.Add(new Tuple<int, string>(0, UIStrings.JDocCorpoShareholderAllTxt));
          m_CorpoShareholderVotingAvailable.Add(new Tuple<int, string>(1, UIStrings.JDocCorpoShareholderVotingTxt));
          m_CorpoShareholderVotingAvailable.Add(new Tuple<int, string>(2, UIStrings.JDocCorpoShareholderNonVotingTxt));
        }
        return m_CorpoShareholderVotingAvailable;

      }
    }

    /// <summary>
    /// True only when the tag is "CRA" and the stored title code equals the literal "$#3"; the
    /// CorpoTitleSelection setter refreshes it.
    /// </summary>
    public bool IsCorpoShareholderVotingVisible {
      get {
        return (Data.Tag == "CRA" && m_Data.SelectedCorpoTitle == "$#3");
      }
    }
    #endregion

    #region Command re-Pick bloc

    ICommand m_EditCommand;
    public ICommand EditCommand {
      get {
        if (m_EditCommand == null) {
          m_EditCommand = new NamedRelayCommand("EditCommand", new Action<object>(EditCommandCommand), new Predicate<object>(CanEditCommand));
        }
        return m_EditCommand;
      }
    }
    /// <summary>
    /// Opens a list limited to templates and blocks that allows one selection and closes when an
    /// item is selected. If a row is chosen, the template is loaded by its Id, its Name goes to
    /// BlocName and its FieldCode to Data.BlocTag. Cancelling leaves both unchanged.
    /// </summary>
    private void EditCommandCommand(object parameter) {      
      AlvoBexClient client = API as AlvoBexClient;
      DocContentListForm form = new DocContentListForm {
        ContentTypeIds = new int[] { (int)OBVATO.Core.BusinessTools.DocContentBaseType.Template, (int)OBVATO.Core.BusinessTools.DocContentBaseType.Bloc }
      };

      WebIndexedDocContentCollectionView view = new WebIndexedDocContentCollectionView(client, form);
      view.AllowSelectionMultiple = false;
      view.CloseOnSelect = true;
      view.InitializeAsync();

      if (view.ShowDialog()) {
        IndexedDocContentViewModel vm = view.GetSelectedVirtualObject() as IndexedDocContentViewModel;
        if (vm != null) {
          ContentBaseViewModel cvm = ATDocGenerator.GetTemplate(API as AlvoBexClient, vm.Id);
          BlocName = cvm.Name;
          Data.BlocTag = cvm.FieldCode;
        }
      }
    }

    private bool CanEditCommand(object parameter) {
      return true;
    }
    #endregion


    #region Actions

    /// <summary>
    /// Created once on first read and always enabled, because CanConfirmCommand returns true.
    /// </summary>
    ICommand m_ConfirmCommand;
    /// <summary>
    /// Get the Confirm command.
    /// </summary>
    public ICommand ConfirmCommand {
      get {
        if (m_ConfirmCommand == null) {
          m_ConfirmCommand = new NamedRelayCommand("ConfirmCommand", new Action<object>(ConfirmCommandCommand), new Predicate<object>(CanConfirmCommand));
        }
        return m_ConfirmCommand;
      }
    }
    /// <summary>
    /// Closes with a positive result; edits are already in Data, since the bindings and setters
    /// write straight to it.
    /// </summary>
    private void ConfirmCommandCommand(object parameter) {
      ContainerManager.CloseContainer(true);

    }
    private bool CanConfirmCommand(object parameter) {
      return true;
    }
    #endregion



  }
}
