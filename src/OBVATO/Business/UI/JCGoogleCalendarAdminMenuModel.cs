/*
 * Backs an admin tile that edits the calendar id held by the Google Calendar module for this
 * context. The constructor reads the current id from the module, then clears the dirty flag that
 * the property setter raised. Later edits set the flag again, which enables Save and Cancel. Save
 * writes the id back to the module and Cancel reloads it, and both do so only when a module was
 * found.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.GoogleCalendar;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System.Windows.Input;

namespace OBVATO.Business.UI
{
    public class JCGoogleCalendarAdminMenuModel : JCTileItemMenuModel
    {
        private const int c_GoogleCalendarRight = -903;
        private const int c_AdministrationRight = 2;

        private GoogleCalendarModule m_Module;

        private string m_UserCalendarId;
        private ICommand m_SaveCommand;
        private ICommand m_CancelCommand;
        private bool m_Dirty;

        /// <summary>
        /// Evaluated on every read and raises no change notification, so a binding sees a new
        /// result only when it reads the property again.
        /// </summary>
        public bool IsReadonly => !Singleton<PermissionManager>.Instance.HasAccess(c_GoogleCalendarRight, c_AdministrationRight, Context);

        public string GoogleCalendarClientEmail => "calendar-service@placeholder-project.example";

        public bool IsDirty
        {
            get { return m_Dirty; }
            set
            {
                if (m_Dirty != value)
                {
                    m_Dirty = value;
                    NotifyPropertyChanged(nameof(IsDirty));
                }
            }
        }

        public string UserCalendarId
        {
            get { return m_UserCalendarId; }
            set
            {
                if (m_UserCalendarId != value)
                {
                    m_UserCalendarId = value;
                    NotifyPropertyChanged(nameof(UserCalendarId));
                    // Any change marks the model unsaved, including assignments from the
                    // constructor and Cancel, which clear the flag again afterward.
                    IsDirty = true;
                }
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                if (m_SaveCommand == null)
                {
                    // Created once, on first read. The can-execute lambda enables it only while
                    // IsDirty is true, and if m_Module is null, executing leaves the flag set.
                    m_SaveCommand = new RelayCommand(p =>
                    {
                        if (m_Module != null)
                        {
                            m_Module.SetCalendarId(UserCalendarId);
                            IsDirty = false;
                        }
                    },
                    p => IsDirty);
                }
                return m_SaveCommand;
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                if (m_CancelCommand == null)
                {
                    m_CancelCommand = new RelayCommand(p =>
                    {
                        if (m_Module != null)
                        {
                            // Assigning through the property raises its notification and sets
                            // IsDirty, so clearing the flag has to come after this line.
                            UserCalendarId = m_Module.GetCalendarId();
                            IsDirty = false;
                        }
                    },
                    p => IsDirty);
                }
                return m_CancelCommand;
            }
        }

        public JCGoogleCalendarAdminMenuModel(Context context, JCContainerManager containerManager = null)
            : base(BUIStrings.GoogleCalendarTile, context, containerManager)
        {
            Icon = new JCIcon("CalendarIcon");

            m_Module = GoogleCalendarModule.GetGoogleCalendarModule(Context);
            if (m_Module != null)
            {
                UserCalendarId = m_Module.GetCalendarId();
                IsDirty = false;
            }

            // The tile control binds straight to this model.
            TileControl = new JCGoogleCalendarTileControl
            {
                DataContext = this
            };
        }
    }
}
