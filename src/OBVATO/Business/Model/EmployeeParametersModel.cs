/*
 * Holds one employee's display preferences (content size, time quantity format, activities
 * calendar settings and colour theme) as a bindable model for editing. Load finds the employee's
 * UserLogin from the actor id taken from the matter, then reads the values from CoreModule for
 * that login's Id; Save writes them back under the same Id. Each setter marks the model dirty and
 * raises change notifications, and a successful Load or Save clears the flag. The theme is read
 * from and written to WebModule directly, so it takes effect as soon as it is set, not only on
 * Save. CoreModule, WebModule and UserLogin are fetched lazily from the stored Context and cached.
 */
using System.Collections.Generic;

using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Web.CoreContext;
using System.Linq;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Business.Model
{
    public class EmployeeParametersModel : JCBaseModel
    {
        #region Members
        private List<UITheme> m_AvailableColorsTheme;
        /// <summary>
        /// Written only by the SelectedColorTheme setter and by the failing branch of
        /// LoadFromCoreModule; the getter ignores it and reads WebModule instead.
        /// </summary>
        private string m_SelectedColorTheme;
        private ActivitiesCalendarSettings m_ActivitiesSettings = new ActivitiesCalendarSettings();
        private double m_ContentSize;
        private TimeUnits m_TimeQuantityFormat;
        private CoreModule m_CoreModule;
        private int m_EmployeeActorId;
        private Context m_Context;
        private UserLogin m_UserLogin;
        private WebModule m_WebModule;
        private bool m_IsDirty;
        private bool m_CanEdit;
        #endregion 

        #region Constructors

        public EmployeeParametersModel(EmployeeMatter matter)
        {
            m_EmployeeActorId = matter.EmployeeActorId;
            m_Context = matter.Context;
            // Edit permission is evaluated once here from the matter and is never refreshed, so
            // later changes to the matter do not affect CanEdit.
            m_CanEdit = BTMatter.CanEditMatter(matter);
        }
        #endregion
        #region Public properties

        public bool IsDirty
        {
            get
            {
                return m_IsDirty;
            }
            set
            {
                // Comparing first stops notifications from firing when the flag is set to the
                // value it already has. The other setters depend on this, since they set it to
                // true on every change.
                if (m_IsDirty != value)
                {
                    m_IsDirty = value;
                    NotifyPropertyChanged("IsDirty");
                }
            }
        }

        public bool CanEdit
        {
            get
            {
                return m_CanEdit;
            }
        }

        public double ContentSize
        {
            get
            {
                return m_ContentSize;
            }
            set
            {
                if (m_ContentSize != value)
                {
                    m_ContentSize = value;
                    // Setting IsDirty raises its own notification only when the flag flips; the
                    // explicit IsDirty notification that follows fires even when the model was
                    // already dirty.
                    IsDirty = true;
                    NotifyPropertyChanged("IsDirty");
                    NotifyPropertyChanged("ContentSize");
                }
            }
        }

        public TimeUnits TimeQuantityFormat
        {
            get
            {
                return m_TimeQuantityFormat;
            }
            set
            {
                if (m_TimeQuantityFormat != value)
                {
                    m_TimeQuantityFormat = value;
                    IsDirty = true;
                    NotifyPropertyChanged("IsDirty");
                    NotifyPropertyChanged("TimeQuantityFormat");
                }
            }
        }

        /// <summary>
        /// The calendar properties read m_ActivitiesSettings, which holds the default settings
        /// until Load succeeds.
        /// </summary>
        public string ActivitiesCalendarTimeStart
        {
            get
            {
                return m_ActivitiesSettings.TimeStart;
            }
            set
            {
                // Writes go straight into the shared settings object, so the change stays pending
                // until Save hands that same object to CoreModule.
                if (m_ActivitiesSettings.TimeStart != value)
                {
                    m_ActivitiesSettings.TimeStart = value;
                    IsDirty = true;
                    NotifyPropertyChanged("ActivitiesCalendarTimeStart");
                }
            }
        }
        public string ActivitiesCalendarTimeEnd
        {
            get
            {
                return m_ActivitiesSettings.TimeEnd;
            }
            set
            {
                if (m_ActivitiesSettings.TimeEnd != value)
                {
                    m_ActivitiesSettings.TimeEnd = value;
                    IsDirty = true;
                    NotifyPropertyChanged("ActivitiesCalendarTimeEnd");
                }
            }
        }
        public bool ActivitiesCalendarIsWorkWeek
        {
            get
            {
                return m_ActivitiesSettings.IsWorkWeek;
            }
            set
            {
                if (m_ActivitiesSettings.IsWorkWeek != value)
                {
                    m_ActivitiesSettings.IsWorkWeek = value;
                    IsDirty = true;
                    NotifyPropertyChanged("ActivitiesCalendarIsWorkWeek");
                }
            }
        }
        public bool ActivitiesCalendarDisplayMondayFirst
        {
            get
            {
                return m_ActivitiesSettings.DisplayMondayFirst;
            }
            set
            {
                if (m_ActivitiesSettings.DisplayMondayFirst != value)
                {
                    m_ActivitiesSettings.DisplayMondayFirst = value;
                    IsDirty = true;
                    NotifyPropertyChanged("ActivitiesCalendarDisplayMondayFirst");
                }
            }
        }

        public string ActivitiesDefaultDefaultStartTime
        {
            get
            {
                return m_ActivitiesSettings.DefaultStartTime;
            }
            set
            {
                if (m_ActivitiesSettings.DefaultStartTime != value)
                {
                    m_ActivitiesSettings.DefaultStartTime = value;
                    IsDirty = true;
                    NotifyPropertyChanged("ActivitiesDefaultDefaultStartTime");
                }
            }
        }

        public int ActivitiesDefaultDefaultDuration
        {
            get
            {
                // A stored duration of 0 is treated as unset: the getter writes 15 into the
                // settings object and returns it without marking the model dirty, so the next Save
                // passes 15 to CoreModule even if nothing was edited.
                if ( m_ActivitiesSettings.DefaultDuration == 0)
                {
                    m_ActivitiesSettings.DefaultDuration = 15;
                }
                return m_ActivitiesSettings.DefaultDuration;
            }
            set
            {
                if (m_ActivitiesSettings.DefaultDuration != value)
                {
                    m_ActivitiesSettings.DefaultDuration = value;
                    IsDirty = true;
                    NotifyPropertyChanged("ActivitiesDefaultDefaultDuration");
                }
            }
        }

        public List<UITheme> AvailableColorsTheme
        {
            get
            {
                // Built once on first read and cached. The two fixed entries (SystemId 1 and 2)
                // come first, followed by whatever WebModule returns, so later changes to
                // WebModule's theme list are not picked up.
                if (m_AvailableColorsTheme == null)
                {
                    m_AvailableColorsTheme = new List<UITheme>();
                    m_AvailableColorsTheme.Add(new UITheme() { SystemId = 1, Identifiant = "Default", NameEN = "Default", NameFR = "Default" });
                    m_AvailableColorsTheme.Add(new UITheme() { SystemId = 2, Identifiant = "Dark", NameEN = "Dark", NameFR = "Foncé" });
                    var uIThemes = WebModule.GetUIThemes();
                    if ( uIThemes != null )
                    {
                        m_AvailableColorsTheme.AddRange(uIThemes.ToList());
                    }
                }
                return m_AvailableColorsTheme;
            }
        }

        public string SelectedColorTheme
        {
            get
            {
                   // Reads the live WebModule value rather than m_SelectedColorTheme, so the UI
                   // shows whatever theme WebModule currently holds.
                   return (string)WebModule.UISelectedTheme;
            }
            set
            {
                //  S'il n'y a pas encore d'objet ou si la couleur a été changée on mémorise le choix
                if (m_SelectedColorTheme != value)
                {
                    m_SelectedColorTheme = value;
                    // WebModule is updated immediately, so the theme switches before Save is
                    // called and stays switched even if the edit is never saved.
                    WebModule.UISelectedTheme = value;
                    IsDirty = true;
                    NotifyPropertyChanged("SelectedColorTheme");
                }
            }
        }
        #endregion

        /// <summary>
        /// Moves a date to the configured default start time on the same day. The setting must
        /// split on ':' into exactly two parts: "08:30" turns any time on a given day into 08:30 of
        /// that day. A value such as "08:30:00", an empty string or null returns the input date
        /// unchanged, time included.
        /// </summary>
        public System.DateTime SyncDateTimeToDefaultStartTime( System.DateTime date )
        {
            if (!string.IsNullOrEmpty(ActivitiesDefaultDefaultStartTime))
            {
                var syncDate = date.Date;
                var times = ActivitiesDefaultDefaultStartTime.Split(':');
                if ( times.Length == 2 )
                {
                    syncDate = syncDate.AddHours(System.Linq.Enumerable.First( times).ToInteger(0));
                    syncDate = syncDate.AddMinutes(System.Linq.Enumerable.Last(times).ToInteger(0));
                    return syncDate;
                }
            }
            return date;
        }

        #region Methods
        protected void AttachData()
        {
            // Passing null as the property name signals that every property changed, so bindings
            // re-read all values.
            NotifyPropertyChanged(null);
        }
        
        protected void DetachData()
        {
            // Clearing the cached module makes the next CoreModule access fetch a new one from the
            // context; WebModule and UserLogin stay cached.
            m_CoreModule = null;
        }
        
        public Status Save()
        {
            bool success = true;

            CoreModule coreModule = CoreModule;

            UserLogin userLogin = UserLogin;

            // When the module or the login cannot be obtained, nothing is written, yet success
            // stays true, so the call still clears IsDirty and reports ccSaveOk.
            if (coreModule != null && userLogin != null)
            {
                // The && short-circuits, so if storing the content size fails, the time format is
                // not written. The calendar settings are written regardless, and their outcome
                // does not affect success.
                success =  CoreModule.SetContentSize(ContentSize, userLogin.Id) && CoreModule.SetTimeQuantityFormat(TimeQuantityFormat, userLogin.Id);
                CoreModule.SetActivitiesCalendarSettings(m_ActivitiesSettings, userLogin.Id);
            }
            if (WebModule != null)
            {
                // SelectedColorTheme's getter reads WebModule.UISelectedTheme, so this assigns
                // WebModule the value it already holds.
                WebModule.UISelectedTheme = this.SelectedColorTheme;
            }
            if (success)
            {
                IsDirty = false;
            }
            return success ? Status.ccSaveOk : Status.ccSaveError;
        }
 
        public Status Load()
        {
            return LoadFromCoreModule();
        }

        protected CoreModule CoreModule
        {
            get
            {
                if (m_CoreModule == null)
                {
                    // Fetched once per model and reused; Save and LoadFromCoreModule null-check
                    // the result before using it.
                    m_CoreModule = CoreModule.GetCoreModule(m_Context);
                }
                return m_CoreModule;
            }
        }

        protected WebModule WebModule
        {
            get
            {
                if (m_WebModule == null)
                {
                    m_WebModule = WebModule.GetWebModule(m_Context);
                }
                return m_WebModule;
            }
        }

        public UserLogin UserLogin
        {
            get
            {
                if (m_UserLogin == null)
                {
                    UserLogin userLogin = new UserLogin(m_Context);
                    // The login is looked up by the employee's actor id. A failed load leaves the
                    // field null, so every later access tries the lookup again, and callers
                    // receive null in the meantime.
                    if (userLogin.Load(new Criterion(CoreLoginEntity.Login, UserLoginAttributes.EmployeeActorId, m_EmployeeActorId)) == Status.ccLoadOk  )
                    {
                        m_UserLogin = userLogin;
                    }
                }
                return m_UserLogin;
            }
        }


        /// <summary>
        /// Exposes the same instance that the calendar properties edit and that Save stores.
        /// </summary>
        protected ActivitiesCalendarSettings CalendarSettings
        {
            get
            {
                return m_ActivitiesSettings;
            }
        }
        
        private Status LoadFromCoreModule()
        {
            CoreModule coreModule = CoreModule;
            UserLogin userLogin = UserLogin;
            if (coreModule != null && userLogin != null)
            {
                // Fields are assigned directly, bypassing the setters, so loading raises no
                // per-property notifications and does not mark the model dirty. A content size of
                // 0 is read as unset and becomes 100.
                m_ContentSize = CoreModule.GetContentSize(userLogin.Id);
                if( m_ContentSize == 0 )
                {
                    m_ContentSize = 100;
                }
                m_TimeQuantityFormat = CoreModule.GetTimeQuantityFormat(userLogin.Id);

                // Replaces the default settings object that the calendar properties have been
                // reading until now.
                m_ActivitiesSettings = CoreModule.GetActivitiesCalendarSettings(userLogin.Id);

                IsDirty = false;
                // One null-named notification then refreshes every binding at once.
                NotifyPropertyChanged(null);
                return Status.ccLoadOk;
            }

            // Only this failing branch sets m_SelectedColorTheme, and it replaces any cached
            // WebModule with a fresh one from the context; on success the field is left as it was.
            m_WebModule = WebModule.GetWebModule(m_Context);
            m_SelectedColorTheme = (string) m_WebModule.UISelectedTheme;

            return Status.ccLoadError;
        }
        #endregion
    }
}
