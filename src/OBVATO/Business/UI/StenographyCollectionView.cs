/*
 * Edits the stenography entries that belong to one actor. New entries are created with the stored
 * actor id, and entries can also be copied in from a selection dialog through
 * AddInfoBureauStenoCommand. Error messages and cloning are delegated to the collection, read as a
 * StenographyCollectionModel. The "filter active" toggle is collapsed again after every attach and
 * every collection change.
 */
namespace OBVATO.Business.UI
{
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Input;
    using OBVATO.Core.Filter;
    using OBVATO.Core.DataObjects;
    using OBVATO.Business.Model;
    using OBVATO.Core.UI;
    using OBVATO.Core.BusinessTools;
    using OBVATO.Utilities;
    public class StenographyCollectionView : BusinessObjectCollectionView
    {
        private int m_ActorID;
        private ICommand m_AddInfoBureauStenoCommand;

        public StenographyCollectionView( StenographyCollectionModel stenographys, int actorID, Context context = null, JCContainerManager containerManager = null)
            : base(stenographys, context, containerManager)
        {
            // The actor id is stored so that every entry created by ExecuteAddItem belongs to this
            // actor.
            m_ActorID = actorID;
            ShowFilterActive = true;
            CustomFilters.Add(new JCPermanentFilter(FilterActiveSteno));
        }

        private bool FilterActiveSteno(object data)
        {
            return true;
        }

        public bool DisplaySteno
        {
            get
            {
               // This is evaluated on every read, so it reflects the permission at the time of
               // binding and is not cached.
               return PermissionManager.Instance.HasAccess(-229, 1, Context);
            }
        }

        protected override object GetId(object item)
        {
            return ((StenographyCollectionItemModel)item).Id;
        }

        protected override void ExecuteAddItem(object parameter)
        {
            AddItem(new StenographyCollectionItemModel(new Stenography(Context) { ActorId = m_ActorID }));
        }

        protected override bool CanExecuteRemoveItem(object parameter)
        {
            // Removing requires an item to be passed as the parameter; a null parameter disables
            // the command.
            return parameter != null;
        }

        protected override string GetCollectionErrorMsg(int errorLvl = 0)
        {
            // Returns null when Collection is not a StenographyCollectionModel. Otherwise the
            // collection builds the message with the bullet prefix shown here, filtered by the
            // given error level.
            return Stenographys?.GetCollectionErrorMsg("  • ", errorLvl);
        }

        protected StenographyCollectionModel Stenographys
        {
            get
            {
                // Returns null when the attached collection is of another type.
                return Collection as StenographyCollectionModel;
            }
        }

        public override void AttachCollection()
        {
            base.AttachCollection();
            // Runs after the base attach so the toggle is hidden again once the new collection is
            // in place.
            UpdateShowFilterActiveButton();
        }

        protected override void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(sender, e);

            UpdateShowFilterActiveButton();
        }

        private void UpdateShowFilterActiveButton()
        {
            // This sets the toggle to Collapsed on every call, whatever the collection holds.
            ToggleFilterActiveVisible = Visibility.Collapsed;
        }

        private void AddInfoBureauSteno()
        {
            // Each stenography picked in the dialog is cloned by the collection before it is
            // added. An empty selection adds nothing.
            foreach (Stenography stenography in EmployeeHelper.SelectStenographyItems(Context))
            {
                AddItem(Stenographys.CloneItem(stenography));
            }
        }

        public ICommand AddInfoBureauStenoCommand
        {
            get
            {
                // The command is created on first access and cached, so bindings always get the
                // same instance.
                if (m_AddInfoBureauStenoCommand == null)
                {
                    m_AddInfoBureauStenoCommand = new RelayCommand((x) =>
                    {
                        AddInfoBureauSteno();
                    });
                }
                return m_AddInfoBureauStenoCommand;
            }
        }
    }
}
