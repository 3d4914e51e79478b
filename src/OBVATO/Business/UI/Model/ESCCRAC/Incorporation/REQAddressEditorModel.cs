/*
 * Lets the user edit a service address in a modal dialog, either directly or by picking one of an
 * actor's addresses. The constructor stores the address being edited and the actor's address
 * collection. Picking a SelectedAddress swaps in a converted copy of it, linked back to the actor
 * address by Id. ShowDialog opens the view through the container manager. Save and Cancel close
 * that container with true or false.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.SYRANOR;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using OBVATO.Business.UI.Model;

namespace OBVATO.Business.UI.Model.ESCCRAC.Incorporation
{
    public class REQAddressEditorModel : JCCoreView
    {
        /// <summary>
        /// The address being edited; selecting an actor address replaces this reference with a new
        /// converted object instead of changing the old one.
        /// </summary>
        private REQAddress m_ServiceAddress;
        /// <summary>
        /// The actor's addresses offered for selection; exposed read-only and never reassigned
        /// after construction.
        /// </summary>
        private AddressCollection m_ActorAddress;
        private Address m_SelectedAddress;

        public REQAddressEditorModel(REQAddress address, AddressCollection actorAddress,
            Context context = null, JCContainerManager containerManager = null) :
            base(context, containerManager)
        {
            ModelUniqueTag = "REQAddressEditorModel";
            m_ServiceAddress = address;
            m_ActorAddress = actorAddress;
        }

        #region Properties

        /// <summary>
        /// Service address
        /// </summary>
        public REQAddress ServiceAddress
        {
            get
            {
                return m_ServiceAddress;
            }
            set
            {
                // The notification is raised only when a different value is assigned, so
                // reassigning the current value stays silent.
                if (m_ServiceAddress != value)
                {
                    m_ServiceAddress = value;
                    NotifyPropertyChanged("ServiceAddress");
                }
            }
        }

        public AddressCollection ActorAddress
        {
            get
            {
                return m_ActorAddress;
            }
        }

        public Address SelectedAddress
        {
            get
            {
                return m_SelectedAddress;
            }
            set
            {
                // Clearing and re-picking the same address is ignored here, so the conversion
                // below runs only when the selection actually changes.
                if (m_SelectedAddress != value)
                {
                    m_SelectedAddress = value;
                    NotifyPropertyChanged("SelectedAddress");

                    // A null selection keeps the current service address but drops its actor link,
                    // which requires m_ServiceAddress to be non-null at that point; a real
                    // selection goes through the ServiceAddress setter so the view is told about
                    // the new object.
                    if (m_SelectedAddress != null)
                    {
                        ServiceAddress = BTCRACAddress.ConvertToSYRANOR(m_SelectedAddress);
                        // The link is set on the freshly converted object, so the address that was
                        // shown before the pick keeps its old AddressActorRefId.
                        ServiceAddress.AddressActorRefId = m_SelectedAddress.Id;
                    }
                    else
                            m_ServiceAddress.AddressActorRefId = null;
                }
            }
        }

        #endregion

        #region Method

        /// <summary>
        /// Show dialogbox
        /// </summary>
        /// <returns></returns>
        public bool ShowDialog()
        {
            JCEmptyWindow window = new JCEmptyWindow
            {
                JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ClassificationsIcon"] as Style,
                SizeToContent = SizeToContent.Height,
            };

            // The window is empty apart from its icon style and grows to the height of the
            // content; the method returns whatever bool ShowModal reports.
            return ContainerManager.ShowModal(window, ESCCRACUIStrings.AddressEditorTitle, ControlView, this);
        }

        #endregion

        #region Commands

        /// <summary>
        /// Save command
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                if (m_SaveCommand == null)
                {
                    // Created on first access and cached, so every binding shares one command
                    // instance.
                    m_SaveCommand = new RelayCommand(x => ExecuteSaveCommand(), x => CanExecuteSaveCommand());
                }
                return m_SaveCommand;
            }
        }
        private ICommand m_SaveCommand;

        private void ExecuteSaveCommand()
        {
            // Saving only closes the container with true; nothing is validated or stored here, so
            // the caller must read ServiceAddress afterwards.
            ContainerManager.CloseContainer(true);
        }

        private bool CanExecuteSaveCommand()
        {
            // Always enabled.
            return true;
        }

        /// <summary>
        /// Cancel command
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if (m_CancelCommand == null)
                {
                    m_CancelCommand = new RelayCommand(x => ExecuteCancelCommand(), x => CanExecuteCancelCommand());
                }
                return m_CancelCommand;
            }
        }
        private ICommand m_CancelCommand;

        private void ExecuteCancelCommand()
        {
            // Closing with false does not undo a selection already made, because the setter has
            // already replaced ServiceAddress.
            ContainerManager.CloseContainer(false);
        }

        private bool CanExecuteCancelCommand()
        {
            return true;
        }


        #endregion
    }
}
