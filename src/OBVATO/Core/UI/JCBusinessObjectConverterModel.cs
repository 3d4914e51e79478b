/*
 * View model for a modal dialog that converts one business object into another, holding a source
 * and a target and exposing apply, cancel and context-menu commands for the view to bind to.
 * ShowDialog opens the view as a modal dialog through ContainerManager with this model. The apply
 * and cancel commands close that container with true or false, and apply is gated by the
 * overridable CanApplyConvertion check.
 */
using OBVATO.Core.DataObjects;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace OBVATO.Core.UI
{
    public class JCBusinessObjectConverterModel<X, Y> : JCCoreView where X : BusinessObject where Y : BusinessObject
    {
        private X m_DataToConvertFrom;
        private Y m_DataToConvertTo;
        private ObservableCollection<NamedRelayCommand> m_ContextMenuCommands;
        private RelayCommand m_ApplyConvertionCommand;
        private RelayCommand m_CancelConvertionCommand;

        public JCBusinessObjectConverterModel(Context context = null, JCContainerManager containerManager = null) : base(context, containerManager)
        {
        }

        public bool ShowDialog()
        {
            // The dialog fixes the width at 400 and lets the height follow the content. The bool
            // result comes straight from ShowModal.
            return ContainerManager.ShowModal(new JCDialog() { SizeToContent = SizeToContent.Height, Width = 400 },
                                              UIStrings.TxtConvertion, ControlView, this);
        }

        public X DataToConvertFrom
        {
            get { return m_DataToConvertFrom; }
            set
            {
                // Casting to object forces a reference comparison, so assigning a different but
                // equal object still raises the change notification.
                if ((object)m_DataToConvertFrom != (object)value)
                {
                    m_DataToConvertFrom = value;
                    NotifyPropertyChanged("DataToConvertFrom");
                }
            }
        }

        public Y DataToConvertTo
        {
            get { return m_DataToConvertTo; }
            set
            {
                if ((object)m_DataToConvertTo != (object)value)
                {
                    m_DataToConvertTo = value;
                    NotifyPropertyChanged("DataToConvertTo");
                }
            }
        }

        public ObservableCollection<NamedRelayCommand> ContextMenuCommands
        {
            get
            {
                // The collection is created on first read, so callers can add commands without
                // assigning one; after setting null, the next read quietly creates a new empty
                // collection.
                if (m_ContextMenuCommands == null)
                {
                    m_ContextMenuCommands = new ObservableCollection<NamedRelayCommand>();
                }
                return m_ContextMenuCommands;
            }
            set
            {
                if (m_ContextMenuCommands != value)
                {
                    m_ContextMenuCommands = value;
                    NotifyPropertyChanged("ContextMenuCommands");
                }
            }
        }

        public ICommand ApplyConvertionCommand
        {
            get
            {
                if (m_ApplyConvertionCommand == null)
                {
                    // When CanApplyConvertion returns false, the command does nothing and the
                    // dialog stays open.
                    m_ApplyConvertionCommand = new RelayCommand((x) => { if (CanApplyConvertion()) { ContainerManager.CloseContainer(true); } });
                }
                return m_ApplyConvertionCommand;
            }
        }

        /// <summary>
        /// Derived models override this to validate the conversion before the dialog closes; the
        /// default always allows it.
        /// </summary>
        protected virtual bool CanApplyConvertion()
        {
            return true;
        }

        public ICommand CancelConvertionCommand
        {
            get
            {
                if (m_CancelConvertionCommand == null)
                {
                    // Cancel closes the container with false and skips any check.
                    m_CancelConvertionCommand = new RelayCommand((x) => { ContainerManager.CloseContainer(false); });
                }
                return m_CancelConvertionCommand;
            }
        }
    }
}
