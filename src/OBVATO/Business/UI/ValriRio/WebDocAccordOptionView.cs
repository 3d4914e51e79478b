/*
 * Edits a JDAccordOption for a Word field or a piece of text in a modal dialog, with
 * JDocAccordControl bound to this view model. When built from a field, it parses the field code
 * into Data, asks ATDocGenerator for the four forms of the field's result text, and turns the
 * codes stored in Data back into display labels. The selection setters work the other way: the
 * control hands over a display label (Item2), and the setter writes the matching code (Item1) into
 * Data. Each lookup list is fetched from the AlvoBexClient on first read and cached. Choosing
 * another field replaces Data and clears the selections that depend on it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using OBVATO.ValriRio.Fields;
using BusinessTools = OBVATO.ValriRio.Fields.BusinessTools;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using AlvoBex.Client;
using Microsoft.Office.Interop.Word;

namespace OBVATO.Business.UI.ValriRio {
  public class WebDocAccordOptionView : WebCoreView {
    /// <summary>
    /// Option being edited; replace it only through Data so the PropertyChanged subscription
    /// follows the current instance.
    /// </summary>
    JDAccordOption m_Data;

    /// <summary>
    /// Text the option applies to; for a field it is the field's displayed result, which is also
    /// the source of the four forms.
    /// </summary>
    string m_DefaultText;

    /// <summary>
    /// Starts from an empty option and loads no forms, so CanShowMasculinFemininPluriel stays false
    /// and the four form properties stay null.
    /// </summary>
    public WebDocAccordOptionView(AlvoBexClient api, string text) : base(api) {
      Data = new JDAccordOption() ;
      m_DefaultText = text;
    }

    /// <summary>
    /// Parses the field's code into a new option, then fills the forms and restores the selections
    /// from the field's result text.
    /// </summary>
    public WebDocAccordOptionView(AlvoBexClient api, Microsoft.Office.Interop.Word.Field field) : base(api) {
      Data = new JDAccordOption(field.Code.Text);
      m_DefaultText = field != null ? field.Result.Text : String.Empty;
     
      // Each tuple pairs a form code with its text; PopulateModelFromExistingField looks up the
      // codes SM, SF, PM and PF in this list.
      List<Tuple<string, string>> AccordContent = ATDocGenerator.GetTextAccordList(API as AlvoBexClient, m_DefaultText);
      PopulateModelFromExistingField(AccordContent);
    }

    /// <summary>
    /// Builds a topmost window 500 wide that grows to its content's height, with a minimum height
    /// of 300, and blocks until the container closes; ConfirmCommand closes it with true.
    /// </summary>
    public bool ShowDialog() {
      Title = "Accord";
      JCEmptyWindow win = new JCEmptyWindow {
        JCIconPath = JCCoreResource.Instance.Dictionary["ValriRioumentIcon"] as System.Windows.Style,
        SizeToContent = SizeToContent.Height,
        Topmost = true,
        Width = 500,
        MinHeight=300
      };
      ContainerManager.ContainerModel.Icon = JCCoreResource.Instance.Dictionary["IxdeVexImageSource"] as System.Windows.Media.ImageSource;
      return ContainerManager.ShowModal(win, Title, ControlView, this);
    }

    #region Properties

    /// <summary>
    /// The setter moves the change handler from the old instance to the new one, so a replaced
    /// option no longer raises events here, then refreshes AccordCode and the visibility flags that
    /// depend on the new option.
    /// </summary>
    public JDAccordOption Data {
      get {
        return m_Data;
      }
      set {
        if (m_Data != value) {
          if (m_Data != null)
            m_Data.PropertyChanged -= new PropertyChangedEventHandler(Data_PropertyChanged);
          m_Data = value;
          if (m_Data != null)
            m_Data.PropertyChanged += new PropertyChangedEventHandler(Data_PropertyChanged);
          NotifyPropertyChanged("Data");
          NotifyPropertyChanged("AccordCode");
          NotifyPropertyChanged("IsIntervenorSelectionAvailableVisible");
          NotifyPropertyChanged("IsIntervenorRepSelectionAvailableVisible");
          NotifyPropertyChanged("IsCorpoTitleSelectionAvailableVisible");
          NotifyPropertyChanged("IsCorpoFunctionSelectionAvailableVisible");
        }
      }
    }

    public string DefaultText {
      get {
        return m_DefaultText;
      }
      set {
        if (m_DefaultText != value) {
          m_DefaultText = value;
          NotifyPropertyChanged("DefaultText");
        }
      }
    }


    void Data_PropertyChanged(object sender, PropertyChangedEventArgs e) {
    }


    List<JDField> m_FieldsAvailable;
    /// <summary>
    /// Built once from ATDocGenerator.GetFieldsAccordList, copying only Code and Description; a
    /// null result leaves an empty list. The sort is added to the default collection view, so bound
    /// controls show items by Description while the list itself keeps the order it was fetched in.
    /// </summary>
    public List<JDField> FieldsAvailable {
      get {
        if(m_FieldsAvailable == null){
          m_FieldsAvailable = new List<JDField>();
          List<JDFieldViewModel> fields = ATDocGenerator.GetFieldsAccordList(API as AlvoBexClient);
          if(fields != null) {
            m_FieldsAvailable = fields.ConvertAll<JDField>(x => new JDField() { Code = x.Code, Description = x.Description });
          }
          System.Windows.Data.CollectionViewSource.GetDefaultView(m_FieldsAvailable).SortDescriptions.Add(new SortDescription("Description",ListSortDirection.Ascending));
        }
        return m_FieldsAvailable; 
      }
    }


    JDField m_FieldSelected;
    /// <summary>
    /// Choosing a field rebuilds Data from it through BTAccordOption, which drops the codes stored
    /// on the previous option. The backing fields and the cached function list are then cleared
    /// directly, so no setter writes into the new Data. Setting null leaves Data and the selections
    /// as they were.
    /// </summary>
    public JDField FieldSelected {
      get {
        return m_FieldSelected;
      }
      set {
        if (m_FieldSelected != value) {
          m_FieldSelected = value;
          if(m_FieldSelected != null) {
            Data = BusinessTools.BTAccordOption.CreateJDAccordOptionFromJDField(m_FieldSelected);
            m_IntervenorSelection = null;
            m_IntervenorRepSelection = null;
            m_CorpoTitleSelection = null;
            m_CorpoFunctionSelection = null;
            // With the cache cleared, the next read of CorpoFunctionSelectionAvailable fetches the
            // list again using the title current at that time, which is null here.
            m_CorpoFunctionSelectionAvailable = null;
          }

          NotifyPropertyChanged("FieldSelected");
          NotifyPropertyChanged("IntervenorSelection");
          NotifyPropertyChanged("IntervenorRepSelection");
          NotifyPropertyChanged("CorpoTitleSelection");
          NotifyPropertyChanged("CorpoFunctionSelection");
          NotifyPropertyChanged("CorpoFunctionSelectionAvailable");
          NotifyPropertyChanged("IsIntervenorSelectionRepAvailableVisible");
          NotifyPropertyChanged("IsIntervenorSelectionAvailableVisible");
        }
      }
    }


    string m_IntervenorSelection;
    /// <summary>
    /// Takes a display label and stores its code: the list is searched on Item2 without regard to
    /// case, and Item1 goes into Data.SelectedIntervenorStatus. For example, if the list holds
    /// ("V", "Seller"), setting "seller" stores "V". An unknown label or null stores null.
    /// </summary>
    public string IntervenorSelection {
      get {
        return m_IntervenorSelection;
      }
      set {
        if (m_IntervenorSelection != value) {
          m_IntervenorSelection = value;
          if(m_IntervenorSelection != null) {
            Tuple<string, string> tpl = IntervenorSelectionAvailable.FirstOrDefault(x => x.Item2.ToLower() == m_IntervenorSelection.ToLower());
            Data.SelectedIntervenorStatus = tpl != null ? tpl.Item1 : null;
          } else {
            Data.SelectedIntervenorStatus = null;
          }
          NotifyPropertyChanged("IntervenorSelection");
          NotifyPropertyChanged("IsIntervenorSelectionRepAvailableVisible");
          NotifyPropertyChanged("AccordCode");
        }
      }
    }

    /// <summary>
    /// True only when BTAccordOption classifies the selected field as an intervenor role type; a
    /// null FieldSelected is passed through to that check.
    /// </summary>
    public bool IsIntervenorSelectionAvailableVisible {
      get {
        return BusinessTools.BTAccordOption.IsJDFieldIntervenorRoleType(FieldSelected);
      }
    }

    List<Tuple<string, string>> m_IntervenorSelectionAvailable;
    /// <summary>
    /// Fetched once and cached; the Item2 sort applies to the default view only, not to the list
    /// itself.
    /// </summary>
    public List<Tuple<string, string>> IntervenorSelectionAvailable {
      get {
        if(m_IntervenorSelectionAvailable == null){
          m_IntervenorSelectionAvailable = ATDocGenerator.GetIntervenorList(API as AlvoBexClient);
          System.Windows.Data.CollectionViewSource.GetDefaultView(m_IntervenorSelectionAvailable).SortDescriptions.Add(new SortDescription("Item2",ListSortDirection.Ascending));

        }
        return m_IntervenorSelectionAvailable;
      }
    }

    List<Tuple<string, string>> m_IntervenorRepSelectionAvailable;
    /// <summary>
    /// Relation labels use the same pattern: fetched on first read, then sorted by Item2 in the
    /// default view.
    /// </summary>
    public List<Tuple<string, string>> IntervenorRepSelectionAvailable {
      get {
        if(m_IntervenorRepSelectionAvailable == null){
          m_IntervenorRepSelectionAvailable = ATDocGenerator.GetIntervenorRelationsList(API as AlvoBexClient);
          System.Windows.Data.CollectionViewSource.GetDefaultView(m_IntervenorRepSelectionAvailable).SortDescriptions.Add(new SortDescription("Item2",ListSortDirection.Ascending));
        }
        return m_IntervenorRepSelectionAvailable;
      }
    }

    string m_IntervenorRepSelection;
    /// <summary>
    /// Maps the label to its code into Data.SelectedIntervenorRepStatus in the same way as
    /// IntervenorSelection; an unknown label or null stores null.
    /// </summary>
    public string IntervenorRepSelection {
      get {
        return m_IntervenorRepSelection;
      }
      set {
        if (m_IntervenorRepSelection != value) {
          m_IntervenorRepSelection = value;
          if(m_IntervenorRepSelection != null) {
            Tuple<string, string> tpl = IntervenorRepSelectionAvailable.FirstOrDefault(x => x.Item2.ToLower() == m_IntervenorRepSelection.ToLower());
            Data.SelectedIntervenorRepStatus = tpl != null ? tpl.Item1 : null;
          } else {
            Data.SelectedIntervenorRepStatus = null;
          }
          NotifyPropertyChanged("IntervenorRepSelection");
          NotifyPropertyChanged("AccordCode");
        }
      }
    }

    /// <summary>
    /// True only for fields that BTAccordOption classifies as an intervenor relations type.
    /// </summary>
    public bool IsIntervenorSelectionRepAvailableVisible {
      get {
        if (BusinessTools.BTAccordOption.IsJDFieldIntervenorRelationsType(FieldSelected))
          return true;
        return false;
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

    string m_CorpoTitleSelection;
    /// <summary>
    /// After mapping the label to its code, it drops the cached function list, because the
    /// functions are fetched for a title; the current function selection itself is kept.
    /// </summary>
    public string CorpoTitleSelection {
      get {
        return m_CorpoTitleSelection;
      }
      set {
        if (m_CorpoTitleSelection != value) {
          m_CorpoTitleSelection = value;
          if (m_CorpoTitleSelection != null) {
            Tuple<string, string> tpl = CorpoTitleSelectionAvailable.FirstOrDefault(x => x.Item2.ToLower() == m_CorpoTitleSelection.ToLower());
            Data.SelectedCorpoTitle = tpl != null ? tpl.Item1 : null;
          } else {
            Data.SelectedCorpoTitle = null;
          }
          NotifyPropertyChanged("CorpoTitleSelection");
          NotifyPropertyChanged("IsCorpoTitleSelectionAvailableVisible");
          NotifyPropertyChanged("AccordCode");
          // Reset
          m_CorpoFunctionSelectionAvailable = null;
          NotifyPropertyChanged("CorpoFunctionSelectionAvailable");
        }
      }
    }

    public bool IsCorpoTitleSelectionAvailableVisible {
      get {
        return BusinessTools.BTAccordOption.IsJDFieldCorpoActorType(FieldSelected);
      }
    }

    List<Tuple<string, string>> m_CorpoFunctionSelectionAvailable;
    /// <summary>
    /// The function choices are fetched for the CorpoTitleSelection label current at first read.
    /// The title setter and FieldSelected clear this cache, so the next read fetches the list for
    /// the new title.
    /// </summary>
    public List<Tuple<string, string>> CorpoFunctionSelectionAvailable {
      get {
        if (m_CorpoFunctionSelectionAvailable == null) {
          m_CorpoFunctionSelectionAvailable = ATDocGenerator.GetCorpoActorFunctionList(API as AlvoBexClient, CorpoTitleSelection);
          System.Windows.Data.CollectionViewSource.GetDefaultView(m_CorpoFunctionSelectionAvailable).SortDescriptions.Add(new SortDescription("Item2", ListSortDirection.Ascending));
        }
        return m_CorpoFunctionSelectionAvailable;
      }
    }

    string m_CorpoFunctionSelection;
    public string CorpoFunctionSelection {
      get {
        return m_CorpoFunctionSelection;
      }
      set {
        if (m_CorpoFunctionSelection != value) {
          m_CorpoFunctionSelection = value;
          if (m_CorpoFunctionSelection != null) {
            // The search runs on the list for the current title, so a label that exists only under
            // another title stores null.
            Tuple<string, string> tpl = CorpoFunctionSelectionAvailable.FirstOrDefault(x => x.Item2.ToLower() == m_CorpoFunctionSelection.ToLower());
            Data.SelectedCorpoFunction = tpl != null ? tpl.Item1 : null;
          } else {
            Data.SelectedCorpoFunction = null;
          }
          NotifyPropertyChanged("CorpoFunctionSelection");
          NotifyPropertyChanged("IsCorpoFunctionSelectionAvailableVisible");
          NotifyPropertyChanged("AccordCode");
        }
      }
    }

    /// <summary>
    /// Uses the same corporate actor test as the title picker, so the two pickers show and hide
    /// together.
    /// </summary>
    public bool IsCorpoFunctionSelectionAvailableVisible {
      get {
        return BusinessTools.BTAccordOption.IsJDFieldCorpoActorType(FieldSelected);
      }
    }

    bool m_CanShowMasculinFemininPluriel;
    /// <summary>
    /// Set to true only during construction from a field; the four read-only form properties below
    /// are filled at the same time and never change afterwards.
    /// </summary>
    public bool CanShowMasculinFemininPluriel {
      get {
        return m_CanShowMasculinFemininPluriel;
      }
    }

    string m_Masculin;
    public string Masculin {
      get {
        return m_Masculin;

      }
    }

    string m_Feminin;
    public string Feminin {
      get {
        return m_Feminin;
      }
    }

    string m_MasculinPluriel;
    public string MasculinPluriel {
      get {
        return m_MasculinPluriel;
      }
    }

    string m_FemininPluriel;
    public string FemininPluriel {
      get {
        return m_FemininPluriel;
      }
    }

    #endregion
    /// <summary>
    /// Creates the control with its DataContext set to this instance, so its bindings resolve
    /// against the properties above.
    /// </summary>
    protected override FrameworkElement GetDefaultControl() {
      FrameworkElement c = new JDocAccordControl();
      c.DataContext = this;
      return c;
    }

    /// <summary>
    /// Runs once, from the field constructor. The four forms are read with First, so each of SM,
    /// SF, PM and PF must be in the list or construction ends with an InvalidOperationException.
    /// Stored codes are then turned back into labels by writing backing fields directly, which
    /// skips the setters so Data is not rewritten and the function cache is not reset.
    /// </summary>
    private void PopulateModelFromExistingField(List<Tuple<string, string>> Accords) {

      //Masculin,Féminin et pluriel
      m_CanShowMasculinFemininPluriel = true;
      m_Masculin = Accords.First(x => x.Item1 == "SM").Item2;
      m_Feminin = Accords.First(x => x.Item1 == "SF").Item2;
      m_MasculinPluriel = Accords.First(x => x.Item1 == "PM").Item2;
      m_FemininPluriel = Accords.First(x => x.Item1 == "PF").Item2;

      //Action intervenor avec Field
      if (m_Data != null) {

        if (m_Data.Tag != null) {
          // The stored tag is matched to a field code without regard to case; with no match
          // FieldSelected stays null and the pickers stay hidden.
          JDField fld = FieldsAvailable.FirstOrDefault(x => x.Code.ToLower() == m_Data.Tag.ToLower());
          if (fld != null) {
            m_FieldSelected = fld;
          } 
        }
        if (!String.IsNullOrEmpty(m_Data.SelectedIntervenorStatus)) {
          // Codes are compared exactly here, while the setters compare labels without regard to
          // case; First requires the stored code to be in the fetched list.
          Tuple<string, string> tpl = IntervenorSelectionAvailable.First(x => x.Item1 == m_Data.SelectedIntervenorStatus);
          if (tpl != null) {
            m_IntervenorSelection = tpl.Item2;
          }
        }
        if (!String.IsNullOrEmpty(m_Data.SelectedIntervenorRepStatus)) {
          Tuple<string, string> tpl = IntervenorRepSelectionAvailable.First(x => x.Item1 == m_Data.SelectedIntervenorRepStatus);
          if (tpl != null) {
            m_IntervenorRepSelection = tpl.Item2;
          }
        }
        // Action CorpoTitle
        if (!String.IsNullOrEmpty(m_Data.SelectedCorpoTitle)) {
          Tuple<string, string> tpl = CorpoTitleSelectionAvailable.First(x => x.Item1 == m_Data.SelectedCorpoTitle);
          if (tpl != null) {
            m_CorpoTitleSelection = tpl.Item2;
          }
        }
        if (!String.IsNullOrEmpty(m_Data.SelectedCorpoFunction)) {
          // This fetch comes after m_CorpoTitleSelection is restored above, so the function list
          // is requested for the restored title label; reversing these steps would fetch it for a
          // null title.
          Tuple<string, string> tpl = CorpoFunctionSelectionAvailable.First(x => x.Item1 == m_Data.SelectedCorpoFunction);
          if (tpl != null) {
            m_CorpoFunctionSelection = tpl.Item2;
          }
        }
      }


    }
    #region Actions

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
    /// Closes with a positive result; Data already holds the choices because every setter writes
    /// through to it.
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
