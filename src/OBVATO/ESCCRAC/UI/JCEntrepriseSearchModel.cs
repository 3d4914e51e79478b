/*
 * Runs a modal search of the enterprise registry and turns one found enterprise into a new moral
 * actor. Both search commands go through Search, which clears the old results, connects to the
 * filing service on the first search and keeps that connection, then fills Results and selects the
 * first one. Create converts the selected profile into an actor and its corporation record and
 * opens them in the actor editor. The dialog closes with true only after the editor has saved the
 * actor, and CreatedMoralActor holds that actor; Cancel closes it with false.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using OBVATO.Business.UI;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.SYRANOR;

namespace OBVATO.ESCCRAC.UI
{
    /// <summary>
    /// Search of the Quebec enterprise registry through the filing service (by name or by
    /// enterprise number, NEQ); the enterprise chosen becomes a new moral actor, with its
    /// corporation record, opened in the actor editor. CreatedMoralActor is that actor once the user
    /// has saved it there.
    /// </summary>
    public class JCEntrepriseSearchModel : JCCoreView
    {
        /// <summary>
        /// Null until a search connects. It is reused by every later search, and it stays null when
        /// getService fails, so the next search tries to connect again.
        /// </summary>
        private JCCRAC m_Service;
        private string m_SearchText;
        /// <summary>
        /// This collection is created once and only cleared and refilled, so the control's binding
        /// to Results stays attached to the same collection.
        /// </summary>
        private ObservableCollection<REQEnterpriseInfoProfile> m_Results = new ObservableCollection<REQEnterpriseInfoProfile>();
        private REQEnterpriseInfoProfile m_SelectedResult;
        private ICommand m_SearchByNameCommand;
        private ICommand m_SearchByNumberCommand;
        private ICommand m_CreateCommand;
        private ICommand m_CancelCommand;

        public JCEntrepriseSearchModel(Context context = null, JCContainerManager containerManager = null)
            : base(context, containerManager)
        {
            ModelUniqueTag = "JCEntrepriseSearchModel";
        }

        public MoralActor CreatedMoralActor { get; private set; }

        public string SearchText
        {
            get { return m_SearchText; }
            set
            {
                // Checking for a change first means PropertyChanged is raised, and the commands
                // re-evaluated, only when the text really changes.
                if (m_SearchText != value)
                {
                    m_SearchText = value;
                    NotifyPropertyChanged("SearchText");
                }
            }
        }

        public ObservableCollection<REQEnterpriseInfoProfile> Results
        {
            get { return m_Results; }
        }

        public REQEnterpriseInfoProfile SelectedResult
        {
            get { return m_SelectedResult; }
            set
            {
                if (m_SelectedResult != value)
                {
                    m_SelectedResult = value;
                    NotifyPropertyChanged("SelectedResult");
                }
            }
        }

        public bool ShowDialog()
        {
            JCEmptyWindow window = new JCEmptyWindow { SizeToContent = SizeToContent.WidthAndHeight };
            return ContainerManager.ShowModal(window, ESCCRACUIStrings.EnterpriseSearchTitle, ControlView, this);
        }

        protected override FrameworkElement GetDefaultControl()
        {
            return new JCEntrepriseSearchControl { DataContext = this };
        }

        #region Commands

        public ICommand SearchByNameCommand
        {
            get
            {
                if (m_SearchByNameCommand == null)
                {
                    // Both searches are disabled while SearchText is empty or white space. The
                    // name search passes Context to the service call; the number search does not.
                    m_SearchByNameCommand = new RelayCommand(x => Search(service => BTCRACSearch.SearchEntrepriseByName(SearchText, service, Context)), x => !string.IsNullOrWhiteSpace(SearchText));
                }
                return m_SearchByNameCommand;
            }
        }

        public ICommand SearchByNumberCommand
        {
            get
            {
                if (m_SearchByNumberCommand == null)
                {
                    m_SearchByNumberCommand = new RelayCommand(x => Search(service => BTCRACSearch.SearchEntrepriseByNumber(SearchText, service)), x => !string.IsNullOrWhiteSpace(SearchText));
                }
                return m_SearchByNumberCommand;
            }
        }

        public ICommand CreateCommand
        {
            get
            {
                if (m_CreateCommand == null)
                {
                    // Create is enabled only while a result is selected. Search clears the
                    // selection first, so a search that fails or finds nothing leaves Create
                    // disabled.
                    m_CreateCommand = new RelayCommand(x => CreateMoralActor(), x => SelectedResult != null);
                }
                return m_CreateCommand;
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                if (m_CancelCommand == null)
                {
                    m_CancelCommand = new RelayCommand(x => ContainerManager.CloseContainer(false));
                }
                return m_CancelCommand;
            }
        }

        #endregion

        /// <summary>
        /// Runs the search with the filing service (connected on the first search); the errors of
        /// the service are shown and leave the list empty.
        /// </summary>
        private void Search(System.Func<JCCRAC, JCCRACResponseMessage> search)
        {
            // Clearing comes first, so an error, a missing connection or an empty answer all leave
            // no results and nothing selected.
            Results.Clear();
            SelectedResult = null;

            if (m_Service == null)
            {
                m_Service = JCCRACServiceHelper.getService(Context, ContainerManager);
                if (m_Service == null)
                    return;
            }

            JCCRACResponseMessage response = search(m_Service);
            // A null response ends the search without any message.
            if (response == null)
                return;

            if (response.HasError)
            {
                IEnumerable<JCCRACErrorMessage> messages = response.Messages ?? new List<JCCRACErrorMessage>();
                // Each error is turned into text by ConvertGeneralException, and the texts go one
                // per line into one error box; a null Messages list gives an empty text.
                JCMsgBox.ShowError(string.Join(System.Environment.NewLine, messages.Select(m => JCCRACServiceHelper.ConvertGeneralException(m))));
                return;
            }

            // The cast uses as, so Data of any other type is handled like an empty answer and
            // shows the no-result message.
            List<REQEnterpriseInfoProfile> profiles = response.Data as List<REQEnterpriseInfoProfile>;
            if (profiles == null || profiles.Count == 0)
            {
                JCMsgBox.ShowInfo(ESCCRACUIStrings.EnterpriseSearchNoResult);
                return;
            }

            foreach (REQEnterpriseInfoProfile profile in profiles)
                Results.Add(profile);
            // Selecting the first result enables Create at once. For example, a search that finds
            // three profiles selects the first of the three.
            SelectedResult = Results.FirstOrDefault();
        }

        /// <summary>
        /// The chosen enterprise becomes a moral actor (name, addresses, NEQ, activities) with its
        /// corporation record (other names, legal systems, officers...), opened in the actor editor
        /// where the user saves it.
        /// </summary>
        private void CreateMoralActor()
        {
            // When the conversion gives no actor, no editor opens and the search stays open with
            // its results.
            MoralActor actor = BTEntrepriseInfoProfile.ConvertEntrepriseInfoProfileToMoralActor(SelectedResult, Context);
            if (actor == null)
                return;

            CorporationInfo corporation = BTEntrepriseInfoProfile.ConvertEntrepriseInfoProfileToCorporationInfo(SelectedResult, actor, Context);

            JCEditActorModel editModel = new JCEditActorModel(actor, false, null, true);
            // Without a corporation record the actor is still opened in the editor, and the
            // editor's own CorpoInfo is left as it is.
            if (corporation != null)
                editModel.CorpoInfo = corporation;
            editModel.ShowDialog();
            // The editor's Data is cleared after it closes; the saved state is still read through
            // the local actor reference below.
            editModel.Data = null;

            // A moral actor left unsaved in the editor keeps the search open for another choice.
            if (!actor.IsNew)
            {
                CreatedMoralActor = actor;
                // CreatedMoralActor is set before the close, so the caller of ShowDialog can read
                // it as soon as the modal returns true.
                ContainerManager.CloseContainer(true);
            }
        }
    }
}
