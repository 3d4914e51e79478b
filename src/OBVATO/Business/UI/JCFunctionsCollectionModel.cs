/*
 * Shows a corporation's CorpoActor records as a grouped, sorted and filterable list of
 * CorpoActorWrapper items, and lets the user edit them. Setting Corpo builds the wrapper
 * collection from Corpo.CorpoActors. After that, OnCollectionChanged copies adds and removes back
 * into Corpo.CorpoActors. AttachCollection must run once the view exists: it hides ended items,
 * subscribes to LegalForm changes and sets grouping and sorting. DetachCollection undoes the
 * subscription. Commands create an item after an actor is chosen, stop an item by giving it an end
 * date, and open an actor editor.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace OBVATO.Business.UI {

    public class JCFunctionsCollectionModel : JCCollectionView {

        #region Private attributes

        /// <summary>
        /// Kept in step with ViewType: true pairs with ViewType 0 (group by actor) and false with 1
        /// (group by title).
        /// </summary>
        private bool m_IsGroupedByActor = true;
        private DelegateComparer<LocalizableString> m_TypeListSort;
        protected CorporationInfo m_Corpo;
        /// <summary>
        /// Editor of the actor that hosts this list, possibly null. CreateNewItem uses it to save
        /// an unsaved actor before any function is added.
        /// </summary>
        private JCEditActorModel m_ActorModel;
        /// <summary>
        /// 0 groups by Data.Actor and any other value groups by Data.TitleRef.Value.
        /// SetGroupDescription reads it.
        /// </summary>
        private int m_ViewType = 0;
        /// <summary>
        /// Cached title choices for Corpo. Cleared when Corpo's LegalForm changes.
        /// </summary>
        private IEnumerable<ClassificationItem> m_TitleList = null;
        /// <summary>
        /// Starts false so the first AttachCollection, which sets it to true, passes the setter's
        /// change check and installs the filter.
        /// </summary>
        private bool m_HideEndedItems = false;
        private RelayCommand m_StopCommand;

        #endregion

        #region Icon Properties

        /// <summary>
        /// Nom.
        /// </summary>
        public string Name {
            get { return UIStrings.CorpoFonctionsTitle; }
        }

        #endregion

        #region Constructors

        public JCFunctionsCollectionModel(CorporationInfo corpo, JCEditActorModel actorModel)
         : base(null, null, null, false) {
            ModelUniqueTag = "JCFunctionsCollectionModel";
            Corpo = corpo;
            m_ActorModel = actorModel;

            AddHideToggleButton();
        }

        #endregion

        #region Methods

        public override void AttachCollection() {
            base.AttachCollection();
            // Set after base.AttachCollection so CollectionView exists, because the setter ignores
            // changes while the view is null.
            HideEndedItems = true;
            if (Corpo != null) {
                Corpo.PropertyChanged += Corpo_PropertyChanged;
            }

            if (CollectionView != null) {
                // Deferring the refresh applies the grouping and both sorts in one refresh: first
                // by actor display name, then by title value.
                using (CollectionView.DeferRefresh()) {
                    SetGroupDescription();
                    CollectionView.SortDescriptions.Add(new SortDescription("Data.Actor.DisplayName", ListSortDirection.Ascending));
                    CollectionView.SortDescriptions.Add(new SortDescription("Data.TitleRef.Value", ListSortDirection.Ascending));
                }
            }
        }

        void Corpo_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Titles depend on the legal form, so only this property drops the cached TitleList
            // and asks bindings to read it again.
            if (e.PropertyName == "LegalForm") {
                m_TitleList = null;
                NotifyPropertyChanged("TitleList");
            }
        }

        public override void DetachCollection() {
            base.DetachCollection();
            // Written to the field directly, bypassing the setter, so no notification fires and
            // the filter stays on the view. The next AttachCollection then sees a real change from
            // false to true.
            m_HideEndedItems = false;
            if (Corpo != null) {
                Corpo.PropertyChanged -= Corpo_PropertyChanged;
            }
        }

        /// <summary>
        /// Comparateur pour liste de type.
        /// </summary>
        public DelegateComparer<LocalizableString> TypeListSort {
            get {
                if (m_TypeListSort == null) {
                    // Built once from the model's Context and reused on later reads.
                    var native = new JCBaseDirectorFunctionComparer(Context);
                    m_TypeListSort = new DelegateComparer<LocalizableString>((x, y) => native.Compare(x, y));
                }
                return m_TypeListSort;
            }
        }

        public string GetCollectionErrorMsg(string collectionName, string separator, int errorLevel = 0) {
            string errorMsg = GetCollectionErrorMsg(separator, errorLevel);
            // Adds the collection name on its own line only when at least one message exists, for
            // example the name, a line break, then the message lines. Otherwise returns an empty
            // string.
            return string.IsNullOrEmpty(errorMsg) ? string.Empty : collectionName + Environment.NewLine + errorMsg;
        }

        public virtual string GetCollectionErrorMsg(string separator, int errorLevel = 0) {
            if (CorpoActorWrappers == null) {
                return string.Empty;
            }

            string errorMsg = string.Empty;
            // Holds each distinct message together with the number of times it was produced.
            List<Tuple<string, int>> actorMsgList = new List<Tuple<string, int>>();

            foreach (var wrapper in CorpoActorWrappers) {
                var data = wrapper.Data;

                foreach (var item in data.ValidationManager.GetMessages(errorLevel)) {
                    // A message is keyed by actor display name plus text, so one actor holding two
                    // functions with the same problem gives one entry.
                    string editedMessage = data.Actor.DisplayName + " :" + item;
                    var messageExist = actorMsgList.FirstOrDefault(x => x.Item1 == editedMessage);
                    // A repeated message is removed and added again with its count raised by one,
                    // which moves it to the end. For example, "A :x", "B :y", "A :x" gives "B :y"
                    // then "A :x (2)".
                    if (messageExist != null) {
                        actorMsgList.Remove(messageExist);
                        actorMsgList.Add(new Tuple<string, int>(editedMessage, messageExist.Item2 + 1));
                    } else {
                        actorMsgList.Add(new Tuple<string, int>(editedMessage, 1));
                    }
                }
            }

            if (actorMsgList.Count > 0) {
                // Counts above one are shown in parentheses. Messages that occur once keep their
                // bare text.
                errorMsg = string.Join(Environment.NewLine, actorMsgList.Select(x => { return x.Item2 > 1 ? string.Format("{0} ({1})", x.Item1, x.Item2) : x.Item1; }));
            }

            return string.IsNullOrEmpty(errorMsg) ? string.Empty : errorMsg;
        }

        #endregion

        #region Proprieties

        public CorporationInfo Corpo {
            get { return m_Corpo; }
            set {
                if (m_Corpo != value) {
                    m_Corpo = value;
                    // Assigning a different Corpo rebuilds the wrapper collection from scratch. A
                    // null Corpo clears it.
                    if (m_Corpo != null) {
                        Collection = GetCorpoActors();
                    } else {
                        Collection = null;
                    }
                }
            }
        }

        public string HideToggleTooltip {
            get {
                return HideEndedItems ? UIStrings.ShowDeprecatedItems : UIStrings.HideDeprecatedItems;
            }
        }

        public bool ContainsDeprecatedItems {
            get {
                // True if any wrapper has an end date, whether or not that item is hidden.
                // Otherwise true only while ended items are shown.
                if (CorpoActorWrappers!=null) {
                    foreach (var item in CorpoActorWrappers) {
                        if (ContainsEndDate(item)) {
                            return true;
                        }
                    }
                }

                return !HideEndedItems;
            }
        }

        private ObservableCollection<CorpoActorWrapper> CorpoActorWrappers {
            // Null when Collection is null or of another type, so callers check for null.
            get { return Collection as ObservableCollection<CorpoActorWrapper>; }
        }

        /// <summary>
        /// Filtre des Actor inactifs / actifs.
        /// </summary>
        public bool HideEndedItems {
            get { return m_HideEndedItems; }
            set {
                // Changes are ignored while there is no view, so the flag never disagrees with the
                // filter that is installed.
                if (m_HideEndedItems != value && CollectionView != null) {
                    m_HideEndedItems = value;
                    NotifyPropertyChanged("HideEndedItems");
                    NotifyPropertyChanged("HideToggleTooltip");
                    // ContainsDeprecatedItems reads this flag, so its change is announced too.
                    NotifyPropertyChanged("ContainsDeprecatedItems");

                    using (CollectionView.DeferRefresh()) {
                        // Showing ended items removes the filter. Hiding them installs DataFilter,
                        // which drops items whose end date is on or before Context.Date.
                        if (!m_HideEndedItems) {
                            CollectionView.Filter = null;
                        } else {
                            CollectionView.Filter = DataFilter;
                        }
                    }
                }
            }
        }

        public bool IsGroupedByActor {
            get { return m_IsGroupedByActor; }
            set {
                if (m_IsGroupedByActor != value && CollectionView != null) {
                    m_IsGroupedByActor = value;
                    NotifyPropertyChanged("IsGroupedByActor");
                    NotifyPropertyChanged("ViewTypeTooltTip");
                    // ViewType is set before the grouping is rebuilt because SetGroupDescription
                    // reads it.
                    ViewType = value ? 0 : 1;
                    using (CollectionView.DeferRefresh()) {
                        SetGroupDescription();
                    }
                }
            }
        }

        public string ViewTypeTooltTip {
            get {
                return IsGroupedByActor ? BUIStrings.CorpoActorGroupedByTitle : BUIStrings.CorpoActorGroupedByName;
            }
        }

        public ICommand StopCommand {
            get {
                // Created on first use. CanExecuteStop enables it only for items that have no end
                // date.
                if (m_StopCommand == null)
                    m_StopCommand = new RelayCommand((x) => ExecuteStop(x), (x) => CanExecuteStop(x));
                return m_StopCommand;
            }
        }

        public int ViewType {
            get { return m_ViewType; }
            set {
                if (m_ViewType != value) {
                    m_ViewType = value;
                    NotifyPropertyChanged("ViewType");
                }
            }
        }

        public IEnumerable<ClassificationItem> TitleList {
            get {
                if (m_TitleList == null) {
                    // Loaded lazily for the current Corpo and Context.
                    m_TitleList = BTCorpoActor.GetTitleList(Corpo, Context);
                }
                return m_TitleList;
            }
        }

        #endregion

        #region Command methods

        /// <summary>
        /// Creates the editor that StartEditActor uses. Looking for another actor is disabled in
        /// this editor.
        /// </summary>
        protected virtual JCEditActorModel GetEditActorModel(Actor actor, bool onlyValidateOnSave) {
            var editActorModel = new JCEditActorModel(actor) { OnlyValidateOnSave = onlyValidateOnSave, DisableLookForActorCommand = true };
            return editActorModel;
        }

        /// <summary>
        /// Crée un nouvel item à partir du device passé en paramètre.
        /// </summary>
        protected override object CreateNewItem(object parameter) {
            Actor actorForManager = null;
            // When this list sits inside the editor of an unsaved actor, functions cannot be added
            // yet, so the user is asked to save first. Either answer returns null, so this call
            // never creates an item.
            if (m_ActorModel != null) {
                actorForManager = m_ActorModel.Data;
                if (actorForManager != null && actorForManager.IsNew) {
                    if (JCMsgBox.ShowYesNo(UIStrings.TxtSaveActorBeforeAddingFunctions, MessageBoxYesNoAction.No, string.Empty, MessageBoxImage.Question) != MessageBoxResult.Yes) {
                        return null;
                    } else {
                        // Closing the parent window and closing on existing-actor selection are
                        // switched off only while the save runs, then restored, so the save does
                        // not close the editor that hosts this list.
                        m_ActorModel.ContainerManager.CanCloseParentWindow = false;
                        bool flag = m_ActorModel.CloseOnExistingActorSelection;
                        m_ActorModel.CloseOnExistingActorSelection = false;
                        m_ActorModel.SaveCommand.Execute(null);
                        m_ActorModel.CloseOnExistingActorSelection = flag;
                        m_ActorModel.ContainerManager.CanCloseParentWindow = true;
                        return null;
                    }
                }
            }

            var newItem = new CorpoActor(Context);
            newItem.Corporate = Corpo;
            if (TitleList != null) {
                // The new function starts with the first available title, or null when TitleList
                // is empty.
                newItem.TitleRef = TitleList.FirstOrDefault();
            }

            // If an existing wrapper is passed, its actor is reused. Otherwise the user picks an
            // actor, and cancelling the pick aborts the add.
            if (parameter != null && parameter is CorpoActorWrapper) {
                newItem.Actor = (parameter as CorpoActorWrapper).Data.Actor;
            } else {
                var actor = ActorHelper.SelectActor(Context);
                if (actor != null) {
                    newItem.Actor = actor;
                } else {
                    return null;
                }
            }

            // A moral actor may have only one open entry (one with no End) among Corpo's
            // shareholders, so a second one is refused without a message. This check does not
            // limit physical actors.
            var corpoActorExist = BTCorpo.GetShareholders(Corpo).Any(x => x.ActorId == newItem.Actor.Id && !x.End.HasValue);

            if (corpoActorExist && newItem.Actor.Type == ActorType.Moral) {
                return null;
            }

            // An actor with an end date needs the user's confirmation. The message shows that date
            // in the application's date format and uses different text for physical and moral
            // actors.
            if (newItem.Actor.End!=null) {
                string msg = newItem.Actor.End.Value.ToString(Context.ApplicationSettings.DateFormat);
                if (newItem.Actor is PhysicalActor) {
                    msg = string.Format( UIStrings.NewFunctionPhysicalEnded, msg);
                } else {
                    msg = string.Format(UIStrings.NewFunctionMoralEnded, msg);
                }
                msg += UIStrings.TxtContinue;
                if (JCMsgBox.ShowYesNo(msg, MessageBoxYesNoAction.Yes, string.Empty, MessageBoxImage.Question) != MessageBoxResult.Yes) {
                    return null;
                }
            }
                        
            // Clearing the flag and then setting it makes the final assignment a change from false
            // to true, even when Corpo was already dirty.
            m_Corpo.IsDirty = false;
            m_Corpo.IsDirty = true;
            // The wrapper goes back to the base class. Corpo.CorpoActors gains the record only
            // when the wrapper is added to the collection, through OnCollectionChanged.
            return new CorpoActorWrapper(newItem);
        }

        protected override void ExecuteRemoveItem(object parameter) {
            if (parameter != null && parameter is CorpoActorWrapper) {
                var item = (parameter as CorpoActorWrapper).Data;
                // A record still in use, as reported by CanRemoveCorpoActor, is kept and the user
                // is told why. Any other parameter goes on to the base removal.
                if (item != null && !item.CanRemoveCorpoActor) {
                    JCMsgBox.ShowInfo(UIStrings.TxtShareholderIsUsed, string.Empty);
                    return;
                }

            }
            base.ExecuteRemoveItem(parameter);
        }

        protected override bool CanExecuteAddItem(object parameter) {

            // Applies the same moral-actor rule as CreateNewItem, so the add command is disabled
            // in advance for an actor that already has an open shareholder entry.
            if (parameter != null && parameter is CorpoActorWrapper) {
                var actor = (parameter as CorpoActorWrapper).Data.Actor;
                if (Corpo != null) {
                    var corpoActor = BTCorpo.GetShareholders(Corpo).FirstOrDefault(x => x.ActorId == actor.Id && !x.End.HasValue);

                    if (corpoActor != null && actor.Type == ActorType.Moral) {
                        return false;
                    }
                }
            }

            return base.CanExecuteAddItem(parameter);
        }

        protected override void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            base.OnCollectionChanged(sender, e);

            // Keeps Corpo.CorpoActors in step with the wrapper collection. Only Add and Remove
            // actions are copied, and Corpo must be non-null when they occur.
            if (e.Action == NotifyCollectionChangedAction.Add) {
                foreach (CorpoActorWrapper newItem in e.NewItems) {
                    Corpo.CorpoActors.Add(newItem.Data);
                }
            } else if (e.Action == NotifyCollectionChangedAction.Remove) {
                foreach (CorpoActorWrapper oldItem in e.OldItems) {
                    Corpo.CorpoActors.Remove(oldItem.Data);
                }
            };
        }

        protected void AddHideToggleButton() {
            // Ajoute le bouton pour afficher ou non les actifs et inactifs
            UIElementCreator elementCreator = new UIElementCreator(HideToggleButtonCreator);
            ToolbarCommandDefinitions.Add(elementCreator);
        }

        protected virtual void ExecuteStop(object parameter) {
            if (parameter != null && parameter is CorpoActorWrapper) {
                var corpActor = (parameter as CorpoActorWrapper).Data;
                // Stopping an item that holds shares needs the user's confirmation first.
                if (corpActor != null && corpActor.HasShares) {
                    if (JCMsgBox.ShowYesNo(UIStrings.TxtShareholderHasShare + UIStrings.TxtContinue, MessageBoxYesNoAction.Yes, string.Empty, MessageBoxImage.Question) != MessageBoxResult.Yes) {
                        return;
                    }

                }
                var item = (parameter as CorpoActorWrapper).Data;
                if (item != null) {
                    // Today is the proposed end date. The user may change it, and cancelling the
                    // dialog leaves End untouched.
                    DateTime endDate = DateTime.Today;
                    if (JCAskDateDialog.AskDate(UIStrings.TxtSetEndDateCaption, UIStrings.TxtSetEndDateQuestion, ref endDate, (Window)(ContainerManager.ContainerModel.Container as Window))) {
                        item.End = endDate;
                        if (CollectionView != null) {
                            // Refresh applies DataFilter again, so while ended items are hidden,
                            // an item whose new end date is on or before Context.Date leaves the
                            // view.
                            CollectionView.Refresh();
                        }
                    }
                }
            }
        }

        protected virtual bool CanExecuteStop(object parameter) {
            if (parameter != null && parameter is CorpoActorWrapper) {
                var item = (parameter as CorpoActorWrapper).Data;
                if (item != null) {
                    if (item.End == null) {
                        return true;
                    }
                }
            }

            return false;
        }

        #endregion

        #region Function Methods

        private void StartEditActor(object data, JCColumnDefinition columnDefinition) {
            if (data is CorpoActorWrapper) {
                var item = (data as CorpoActorWrapper).Data;
                if (item != null) {
                    var oldActor = item.Actor;
                    // A copy is taken before editing so a new actor can be restored if the edit is
                    // abandoned.
                    var actorCopy = BTActor.CopyActor(Context, item.Actor);
                    // For a new actor, validation waits until save.
                    var editActorModel = GetEditActorModel(item.Actor, oldActor.IsNew);

                    bool isValid;
                    if (oldActor.IsNew) {
                        // For a new actor, the editor first looks for a similar existing one. If
                        // editActorModel.Data is still oldActor, none was taken and the dialog
                        // opens. Otherwise the existing actor replaces the new one.
                        editActorModel.LookForSimilarActorCommand.Execute(null);
                        if (editActorModel.Data==oldActor) {
                            isValid = editActorModel.ShowDialog();
                            if (isValid) {
                                item.CastTo<BusinessObject>().ValidateWarnings = false;
                            }
                        } else {
                            // AssignAddress is called with the new and the existing actor only
                            // when CompareAddress returns true and the user agrees. Choosing the
                            // existing actor counts as valid either way.
                            if (BTActor.CompareAddress(oldActor,editActorModel.Data) 
                                && JCMsgBox.ShowYesNo(UIStrings.TxtPhysicalActorDiffExistingActor, MessageBoxYesNoAction.None, string.Empty, MessageBoxImage.Question) == MessageBoxResult.Yes) {
                                
                                BTActor.AssignAddress(oldActor,editActorModel.Data);
                            }
                            isValid = true;
                        }
                    } else {
                        isValid = editActorModel.ShowDialog();
                    }

                    // On success with a different actor, every wrapper that points at oldActor is
                    // repointed, not only the edited one, all within one deferred refresh.
                    if (isValid && editActorModel.Data != oldActor) {
                        using (CollectionView.DeferRefresh()) {
                            foreach (var corpoActorWrapper in Collection.Cast<CorpoActorWrapper>().Where(x => x.Data.Actor == oldActor)) {
                                corpoActorWrapper.Data.Actor = editActorModel.Data;
                            }
                        }
                    } else if (!isValid && oldActor.IsNew) {
                        using (CollectionView.DeferRefresh()) {
                            foreach (var corpoActorWrapper in Collection.Cast<CorpoActorWrapper>().Where(x => x.Data.Actor == oldActor)) {
                                corpoActorWrapper.Data.Actor = actorCopy;
                            }
                        }
                    }

                    // Detaches the editor from the actor, then revalidates the record and
                    // announces that its Actor changed.
                    editActorModel.Data = null;
                    if (item != null) {
                        item.IsValid();
                        item.NotifyPropertyChanged("Actor");
                    }
                }
            }
        }

        protected override void ExecuteOpenItem(object parameter) {
            StartEditActor(parameter, null);
        }

        private ObservableItemCollection<CorpoActorWrapper> GetCorpoActors() {
            var corpoActorWrappers = new ObservableItemCollection<CorpoActorWrapper>();
            // Creates one wrapper per CorpoActor, in the order of Corpo.CorpoActors. The wrappers
            // share the records rather than copying them.
            foreach (var newCorpoActor in Corpo.CorpoActors) {
                corpoActorWrappers.Add(new CorpoActorWrapper(newCorpoActor));
            }

            return corpoActorWrappers;
        }

        private bool DataFilter(object data) {
            var item = data as CorpoActorWrapper;
            if (item != null) {
                // Items with no data or no end date always pass. An end date equal to Context.Date
                // already counts as ended.
                if (item.Data != null && item.Data.End != null && item.Data.End <= Context.Date) {
                    return false;
                }
            }
            return true;
        }

        private bool ContainsEndDate(CorpoActorWrapper data) {
            if (data != null) {
                if (data.Data != null) {
                    if (data.Data.End != null) {
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion

        #region UI Widget methods

        private UIElement HideToggleButtonCreator() {
            ToggleButton button = new System.Windows.Controls.Primitives.ToggleButton();
            button.Style = Singleton<JCCoreResource>.Instance.Dictionary["LifeTimeBOFilterButton"] as Style;
            return button;
        }

        private void SetGroupDescription() {
            if (CollectionView == null) {
                return;
            }
            CollectionView.GroupDescriptions.Clear();
            // ViewType 0 groups by the actor object itself. Every other value groups by the
            // title's value.
            if (ViewType == 0)
            {
                 CollectionView.GroupDescriptions.Add(new PropertyGroupDescription("Data.Actor"));
            }else
            {
                CollectionView.GroupDescriptions.Add(new PropertyGroupDescription("Data.TitleRef.Value"));
            }
        }

        #endregion

        #region Interface implementations

        protected override object GetId(object item) {
            // Returns the record's Id as a string. A null item or null Data gives null.
            return ((CorpoActorWrapper)item)?.Data?.Id.ToString();
        }

        #endregion
    }
}
