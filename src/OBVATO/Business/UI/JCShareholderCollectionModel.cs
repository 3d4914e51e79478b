/*
 * Grid view of a corporation's shareholders with name, votes, start-date and end-date columns.
 * Rows can be added in four ways: a new or an existing physical or moral actor. In each case the
 * actor is wrapped by CreateInstance in a Shareholder tied to the collection's parent
 * CorporationInfo and then added with AddItem. Removal is refused while any of the shareholder's
 * accounts still holds shares. Clicking into the name column opens the actor editor on that row's
 * actor.
 */
using System.Collections;
using System.Windows;
using System.Windows.Input;
using OBVATO.Business.Model;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
    public class JCShareholderCollectionModel : JCLifetimeCollectionView<Shareholder>
    {
        #region Member Variables
        /// <summary>
        /// Both menus are built lazily from the four commands below; the constructor reads them, so
        /// they exist from construction on.
        /// </summary>
        private CommandList m_AddNewCommands;
        private CommandList m_AddExistingCommands;
        private ICommand m_AddNewPhysicalShareholder;
        private ICommand m_AddNewMoralShareholder;

        private ICommand m_AddExistingPhysicalShareholder;
        private ICommand m_AddExistingMoralShareholder;

        /// <summary>
        /// Created on first search and then reused for every later search from this view.
        /// </summary>
        private PhysicalActorReport m_actorReport;
        private MoralActorReport m_MoralActorReport;
        #endregion

        #region Constructors
        public JCShareholderCollectionModel(IList collection, bool showSaveCancel = false)
            : base(collection, showSaveCancel)
        {
            // The name column is read-only in the grid. Editing goes through StartEditActor, which
            // edits the Actor object itself.
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareholderName, "Actor.DisplayName", true, false, null, null)
            {
                IsReadOnly = true,
                StartEdit = new JCColumnDefinition.StartEditDelegate(StartEditActor),
                Width = JCCollectionView.s_ActorNameWidth,
                IsSortable = true
            });

            // Read-only. "F4" shows four decimals, so a value of 12.5 displays as 12.5000.
            ColumnDefinitions.Add(new JCDecimalColumnDefinition(UIStrings.ShareholderVotes, "Votes", false, false, null, null)
            {
                IsReadOnly = true,
                StringFormat = "F4",
                Width = JCCollectionView.s_PercentageWidth,
                IsSortable = true,
            });

            // Bound by nameof, so a rename of Shareholder.Start or Shareholder.End carries over to
            // these columns.
            ColumnDefinitions.Add(new JCDateColumnDefinition(UIStrings.ShareCategoryStartDate, nameof(Shareholder.Start), Context, false, false)
            {
                Width = 100,
                IsSortable = true
            });

            ColumnDefinitions.Add(new JCDateColumnDefinition(UIStrings.ShareCategoryEndDate, nameof(Shareholder.End), Context, false, false)
            {
                Width = 100,
                IsSortable = true
            });

            // Reading AddNewCommands and AddExistingCommands below creates the menus and their
            // commands at this point.
            AddRemoveItemCommand();

            ToolbarCommandDefinitions.Add(AddNewCommands);
            ToolbarCommandDefinitions.Add(AddExistingCommands);

            AddHideToggleButton();
        }
        #endregion

        #region Public Properties
        public CommandList AddNewCommands
        {
            get
            {
                if (m_AddNewCommands == null)
                {
                    // Both menus get the same "AddButton" argument; only their commands differ.
                    m_AddNewCommands = new CommandList("AddButton");
                    m_AddNewCommands.Add(AddNewPhysicalShareholder);
                    m_AddNewCommands.Add(AddNewMoralShareholder);
                }
                return m_AddNewCommands;
            }
        }

        public CommandList AddExistingCommands
        {
            get
            {
                if (m_AddExistingCommands == null)
                {
                    m_AddExistingCommands = new CommandList("AddButton");
                    m_AddExistingCommands.Add(AddExistingPhysicalShareholder);
                    m_AddExistingCommands.Add(AddExistingMoralShareholder);
                }
                return m_AddExistingCommands;
            }
        }

        public override string Name
        {
            get
            {
                return UIStrings.ShareholdersTitle;
            }
        }
        #endregion

        #region Base Class Overrides

        protected override bool CanExecuteRemoveItem(object parameter)
        {
            if (!base.CanExecuteRemoveItem(parameter))
                return false;

            // The parameter is assumed to be a Shareholder; any other type gives null and fails on
            // the Accounts read.
            Shareholder shareholder = parameter as Shareholder;
            // Removal is refused while any of the shareholder's accounts holds shares; accounts
            // with a zero or negative balance do not block it.
            if (shareholder.Accounts.Count > 0)
            {
                // Example: balances of 0 and 150 return false at the second account; balances of 0
                // and -5 let the loop finish and return true.
                foreach (ShareAccount account in shareholder.Accounts)
                {
                    if (account.SharesBalance > 0)
                        return false;
                }
            }
            // Also reached when the shareholder has no accounts.
            return true;
        }

        #endregion

        #region Add New Shareholder

        public ICommand AddNewPhysicalShareholder
        {
            get
            {
                // Created once. Its predicate always returns true, so the command is always
                // enabled.
                if (m_AddNewPhysicalShareholder == null)
                    m_AddNewPhysicalShareholder = new NamedRelayCommand(UIStrings.ShareholderAddNewPhysical, new System.Action<object>(ExecuteAddNewPhysicalShareholder), new System.Predicate<object>(CanExecuteAddNewPhysicalShareholder), 0, 1);
                return m_AddNewPhysicalShareholder;
            }
        }

        private void ExecuteAddNewPhysicalShareholder(object parameter)
        {
            // A blank PhysicalActor is handed to the editor; CreateNewActor runs the create flow
            // on it.
            JCEditActorModel actor = new JCEditActorModel(new PhysicalActor(), false, null, true);
            CreateNewActor(actor);
        }

        /// <summary>
        /// Runs the actor's create-new flow; a shareholder is added only when the actor model ends
        /// with Data set.
        /// </summary>
        private void CreateNewActor(JCEditActorModel actor)
        {
            // Data is read only after Execute returns, so the create flow must finish
            // synchronously for the new actor to be picked up.
            actor.CreateNewCommand.Execute(null);
            if (actor.Data != null)
            {
                // CreateInstance links the actor to the corporation before the row is added.
                this.AddItem(CreateInstance(actor.Data));
            }
        }

        private bool CanExecuteAddNewPhysicalShareholder(object paramter)
        {
            return true;
        }

        public ICommand AddNewMoralShareholder
        {
            get
            {
                if (m_AddNewMoralShareholder == null)
                    m_AddNewMoralShareholder = new NamedRelayCommand(UIStrings.ShareholderAddNewMoral, new System.Action<object>(ExecuteAddNewMoralShareholder), new System.Predicate<object>(CanExecuteAddNewMoralShareholder), 0, 1);
                return m_AddNewMoralShareholder;
            }
        }

        private void ExecuteAddNewMoralShareholder(object parameter)
        {
            // Same path as the physical case, starting from a blank MoralActor.
            JCEditActorModel actor = new JCEditActorModel(new MoralActor(), false, null, true);
            CreateNewActor(actor);
        }

        private bool CanExecuteAddNewMoralShareholder(object paramter)
        {
            return true;
        }

        #endregion
        #region Add Existing Shareholder

        public ICommand AddExistingPhysicalShareholder
        {
            get
            {
                if (m_AddExistingPhysicalShareholder == null)
                    m_AddExistingPhysicalShareholder = new NamedRelayCommand(UIStrings.ShareholderAddExistingPhysical, new System.Action<object>(ExecuteAddExistingPhysicalShareholder), new System.Predicate<object>(CanExecuteAddExistingPhysicalShareholder), 0, 1);
                return m_AddExistingPhysicalShareholder;
            }
        }

        private void ExecuteAddExistingPhysicalShareholder(object parameter)
        {
            // Find returns null when no contact is picked, and then nothing is added.
            BaseReportItem report = new JCPhysicalActorReportModel(PhysicalActorReport, null).Find(JCWindowHelper.GetActiveWndow(), new JCEmptyWindow { Title = UIStrings.ShareholderAddExistingPhysical });
            if (report != null)
            {
                // The picked row gives only an Id, so the actor is loaded in full before it
                // becomes a shareholder.
                PhysicalActor actor = new PhysicalActor(report.Id);
                // A failed load is ignored and no shareholder is added.
                if (actor.Load() == Status.OK)
                    this.AddItem(CreateInstance(actor));
            }
        }

        private bool CanExecuteAddExistingPhysicalShareholder(object paramter)
        {
            return true;
        }

        public ICommand AddExistingMoralShareholder
        {
            get
            {
                if (m_AddExistingMoralShareholder == null)
                    m_AddExistingMoralShareholder = new NamedRelayCommand(UIStrings.ShareholderAddExistingMoral, new System.Action<object>(ExecuteAddExistingMoralShareholder), new System.Predicate<object>(CanExecuteAddExistingMoralShareholder), 0, 1);
                return m_AddExistingMoralShareholder;
            }
        }

        private void ExecuteAddExistingMoralShareholder(object parameter)
        {
            // Same flow as the physical case, using the company contact report.
            BaseReportItem report = new JCMoralActorReportModel(MoralActorReport, null).Find(JCWindowHelper.GetActiveWndow(), new JCEmptyWindow { Title = UIStrings.ShareholderAddExistingMoral });
            if (report != null)
            {
                // As in the physical case, only the Id comes from the report, so the actor is
                // loaded in full first.
                MoralActor actor = new MoralActor(report.Id);
                // A failed load adds nothing, silently.
                if (actor.Load() == Status.OK)
                    this.AddItem(CreateInstance(actor));
            }
        }

        private bool CanExecuteAddExistingMoralShareholder(object paramter)
        {
            return true;
        }
        #endregion

        #region Private Properties
        /// <summary>
        /// The report objects are created once and reused for every search in this view.
        /// </summary>
        private PhysicalActorReport PhysicalActorReport
        {
            get
            {
                if (m_actorReport == null)
                    m_actorReport = new PhysicalActorReport();

                return m_actorReport;
            }
        }

        private MoralActorReport MoralActorReport
        {
            get
            {
                if (m_MoralActorReport == null)
                    m_MoralActorReport = new MoralActorReport();

                return m_MoralActorReport;
            }
        }

        /// <summary>
        /// Used only by CreateInstance to reach the owning corporation.
        /// </summary>
        private ShareholderCollection Shareholders
        {
            get
            {
                // Null when the bound collection is not a ShareholderCollection.
                return this.Collection as ShareholderCollection;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Each call builds a fresh Shareholder in this view's Context. Nothing here checks for
        /// duplicates, so picking the same actor twice gives two shareholder rows.
        /// </summary>
        private Shareholder CreateInstance(Actor actor)
        {
            // Corporate is taken from the collection's parent, so the bound collection must be a
            // ShareholderCollection owned by a CorporationInfo.
            return new Shareholder(Context) { Actor = actor, Corporate = this.Shareholders.Parent as CorporationInfo };
        }

        private void StartEditActor(object data, JCColumnDefinition columnDefinition)
        {
            // Rows that are not a Shareholder are ignored.
            Shareholder shareholder = data as Shareholder;
            if (shareholder != null)
            {
                // Opens the editor on the shareholder's own Actor instance, so edits apply to that
                // object directly.
                JCEditActorModel model = new OBVATO.Business.UI.JCEditActorModel(shareholder.Actor, false, null, true);
                // The dialog's result is not used; this method does not save the shareholder or
                // the collection after the edit.
                model.ShowDialog("");
            }
        }
        #endregion
    }
}
