/*
 * Backs the Word question dialog, JDocAskControl, with a JDAskOption that is either new, holding
 * the question text, or an existing one. PopulateModel derives the dialog's own state from the
 * option: whether a default text answer is used, whether several answers are joined by a text
 * separator or laid out in columns, and the name of the linked bloc. Every change on Data raises
 * the notices of the properties computed from it. The Edit command lets the user pick another
 * template, document or text to link. Confirm closes the dialog with true, which ShowDialog
 * returns.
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
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using System.Linq;
using OBVATO.Core;

namespace OBVATO.Business.UI.ValriRio {
  /// <summary>
  /// View model of the question dialog (JASK fields) of the Word add-in on the desktop: a
  /// JDAskOption, its display values for JDocAskControl, and the bloc it links to, taken from the
  /// firm's library.
  /// </summary>
  public class JDocAskModel : JCCoreView {
    JDAskOption m_Data;

    public JDocAskModel(string text, Context context) : base(context) { 
      // A new option starts with only its question, and DefaultAnswerIsChecked and IsTextSeparator
      // stay false.
      Data = new JDAskOption() { Question = text };
    }

    public JDocAskModel(JDAskOption option, Context context) : base(context) {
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
    /// Any change in the option may change its tag, multiple flag or corporate title, so all
    /// properties computed from these are refreshed, whichever property changed.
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
    public List<Tuple<string, string>> AvailableTag {
      get {
        if (m_AvailableTag == null) {
          m_AvailableTag = BusinessTools.BTAskOption.GetAvailableTag();
        }
        return m_AvailableTag;
      }
    }

    /// <summary>
    /// Maps the person tag codes to captions. Any other tag, null included, gives an empty string.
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
    public bool DefaultAnswerIsChecked {
      get {
        return m_DefaultAnswerIsChecked;
      }
      set {
        if (m_DefaultAnswerIsChecked != value) {
          m_DefaultAnswerIsChecked = value;
          // Each toggle, in either direction, hands the option to BTAskOption.ResetTagAndDefault,
          // and the answer box placeholder then follows the new mode.
          BusinessTools.BTAskOption.ResetTagAndDefault(Data);
          NotifyPropertyChanged("DefaultAnswerIsChecked");
          NotifyPropertyChanged("AnswerPlaceHolderText");
        }
      }
    }

    bool m_IsTextSeparator;
    public bool IsTextSeparator {
      get {
        return m_IsTextSeparator;
      }
      set {
        if (m_IsTextSeparator != value) {
          m_IsTextSeparator = value;
          // A text separator and a column count exclude each other: turning separator mode on sets
          // the columns to 0, and turning it off clears the separator.
          if (value) {
            Data.NbrColumn = 0;
          } else {
            Data.MultipleSeparator = null;
          }
          NotifyPropertyChanged("IsTextSeparator");
        }
      }
    }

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

    /// <summary>
    /// Placeholder of the answer box: a text answer when the default answer is checked, otherwise a
    /// choice of person.
    /// </summary>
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

    private void PopulateModel(JDAskOption option) {
      Data = option;
      // Backing fields are set directly, so the resets in the setters don't run on an option being
      // loaded. A non-empty default answer means text mode. Otherwise DefaultTag is refreshed for
      // the person tag shown.
      if (!String.IsNullOrEmpty(Data.DefaultAnswer)) {
        m_DefaultAnswerIsChecked = true;
      } else {
        NotifyPropertyChanged("DefaultTag");
      }

      // A column count above 0 means column layout, while 0 or less means a text separator. A
      // loaded option with no columns therefore opens in separator mode.
      if (Data.NbrColumn > 0) {
        m_IsTextSeparator = false;
      } else {
        m_IsTextSeparator = true;
      }

      // If no bloc matches the tag, BlocName stays null.
      ContentBase block = BusinessTools.BTAskOption.GetBlockNameFromTag(Data.BlocTag, Context);
      if (block != null) {
        BlocName = block.Name;
      }
    }


    List<Tuple<string, string>> m_CorpoTitleSelectionAvailable;
    public List<Tuple<string, string>> CorpoTitleSelectionAvailable {
      get {
        if (m_CorpoTitleSelectionAvailable == null) {
          m_CorpoTitleSelectionAvailable = BusinessTools.BTFieldOption.GetCorpoActorTitleSelection(Context);
          System.Windows.Data.CollectionViewSource.GetDefaultView(m_CorpoTitleSelectionAvailable).SortDescriptions.Add(new SortDescription("Item2", ListSortDirection.Ascending));
        }
        return m_CorpoTitleSelectionAvailable;
      }
    }



    public string CorpoTitleSelection {
      get {
        string CorpoTitle = "";
        // Shows the display text of the stored title code. No code, or an unknown one, shows an
        // empty string.
        if (!string.IsNullOrEmpty(m_Data.SelectedCorpoTitle)) {
          Tuple<string, string> tpl = CorpoTitleSelectionAvailable.FirstOrDefault(x => x.Item1 == m_Data.SelectedCorpoTitle);
          if (tpl != null) {
            CorpoTitle = tpl.Item2;
          }

        }
        return CorpoTitle;
      }

      set {
        // The display text is matched exactly, case included, and unknown text stores an empty
        // code rather than null. The shareholder voting choice is refreshed because it depends on
        // the title.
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

    public bool IsCorpoTitleSelectionAvailableVisible {
      get {
        // The title choice applies only to the corporate actor tag "CRA".
        return Data.Tag == "CRA";
      }
    }


    List<Tuple<int, string>> m_CorpoShareholderVotingAvailable;
    public List<Tuple<int, string>> CorpoShareholderVotingAvailable {
      get {
        if (m_CorpoShareholderVotingAvailable == null) {
          // Three fixed choices keyed 0, 1 and 2, built once.
          m_CorpoShareholderVotingAvailable = new List<Tuple<int, string>>();
          m_CorpoShareholderVotingAvailable.Add(new Tuple<int, string>(0, UIStrings.JDocCorpoShareholderAllTxt));
          m_CorpoShareholderVotingAvailable.Add(new Tuple<int, string>(1, UIStrings.JDocCorpoShareholderVotingTxt));
          m_CorpoShareholderVotingAvailable.Add(new Tuple<int, string>(2, UIStrings.JDocCorpoShareholderNonVotingTxt));
        }
        return m_CorpoShareholderVotingAvailable;

      }
    }

    public bool IsCorpoShareholderVotingVisible {
      get {
        // Voting choices are shown only for a corporate actor whose stored title code equals
        // "$#3".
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
    private void EditCommandCommand(object parameter) {
      // The pick can be cancelled, and a null block leaves the linked bloc and its name unchanged.
      // Otherwise the shown name and the tag stored in Data are set together.
      ContentBase block = JDocHelper.GetDocTemplate(Context, new ContentType[] { ContentType.Template, ContentType.Doc, ContentType.Text });
      if (block != null) {
        BlocName = block.Name;
        BusinessTools.BTAskOption.SetBlocTag(block, Data);
      }
    }

    private bool CanEditCommand(object parameter) {
      return true;
    }
    #endregion


    #region Actions

    ICommand m_ConfirmCommand;
    public ICommand ConfirmCommand {
      get {
        if (m_ConfirmCommand == null) {
          m_ConfirmCommand = new NamedRelayCommand("ConfirmCommand", new Action<object>(ConfirmCommandCommand), new Predicate<object>(CanConfirmCommand));
        }
        return m_ConfirmCommand;
      }
    }
    /// <summary>
    /// Confirm is always enabled and only closes the container with true.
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
