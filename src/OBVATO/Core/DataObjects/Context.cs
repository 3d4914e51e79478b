using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Licensing.MetaData;
using OBVATO.Core.Serialization;
using OBVATO.Core.Storage;
using OBVATO.Core.Utils;
using OBVATO.Core.ValueTypes;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Session state for one user: login, roles, office, restrictions, culture, working date and a
    /// bag of custom objects. Login-dependent values are cached lazily and dropped when the login
    /// id changes.
    /// </summary>
    public class Context
    {
        #region People

        public DbStorage Storage { get; set; }

        private UserLogin m_CurrentUserLogin;
        private InfoBureau m_CurrentInfoBureau;
        private InfoBureau m_MasterInfoBureau;

        private bool m_MasterInfoBureauIsSet = false;

        private int m_CurrentLoginId;
        // access type code of current user
        private string m_CurrentAccessType;
        // current profiles for the current login
        private int[] m_CurrentProfileIds;
        // determine if current login has the virtual minutebook role
        private bool? m_IsAlrodorZone;

        private ConcurrentDictionary<string, object> m_customObjects;

        public int CurrentLoginId
        {
            get { return m_CurrentLoginId; }
            set
            {
                // Only a real change clears the caches, so assigning the same id keeps the loaded
                // user login and access type.
                if (m_CurrentLoginId != value)
                {
                    // reset cached values that are depentent of the current login
                    m_CurrentAccessType = null;
                    m_CurrentUserLogin = null;
                    m_IsAlrodorZone = null;
                    m_CurrentLoginId = value;
                }
            }
        }

        public string CurrentUserCode { get; set; }

        public string CurrentAccessTypeCode
        {
            get
            {
                // A login id of 0 means no user, so nothing is loaded and the cached code
                // (possibly null) is returned as is.
                if (CurrentLoginId != 0 && string.IsNullOrWhiteSpace(m_CurrentAccessType))
                {
                    UserLogin userLogin = UserLoginCreator.Instance.Create(CurrentLoginId, this);
                    if (userLogin != null)
                    {
                        m_CurrentAccessType = userLogin.AccessTypeCode;
                    }
                }
                return m_CurrentAccessType;
            }
        }

        public bool IsJCSupportProd()
        {
            return string.Equals(CurrentUserCode, "JCSUPPORT", StringComparison.InvariantCultureIgnoreCase);
        }

        public int[] CurrentProfileIds
        {
            get
            {
                // Never returns null: with nothing assigned, callers get a one-element array
                // holding 0.
                if (m_CurrentProfileIds == null)
                    m_CurrentProfileIds = new int[1];
                return m_CurrentProfileIds;
            }
            set { m_CurrentProfileIds = value; }
        }

        public bool IsAlrodorZone
        {
            get
            {
                // Computed once per login. The cache is cleared when CurrentLoginId changes.
                if (m_IsAlrodorZone == null)
                {
                    UserLogin userLogin = GetCurrentUserLogin();
                    if (userLogin != null)
                    {
                        m_IsAlrodorZone = userLogin.RoleLinks.Any(x => x.Role != null && x.Role.SystemId == RoleSystemId.VirutalMinuteBookUsers);
                    }
                    else
                    {
                        m_IsAlrodorZone = false;
                    }
                }
                return m_IsAlrodorZone.GetValueOrDefault();
            }
        }

        public ApplicationConfig Configuration { get; set; }

        /// <summary>
        /// The parameters of the instance (its settings file, Configuration); a context made without
        /// one has the default parameters.
        /// </summary>
        public ApplicationConfig Parameters
        {
            get { return Configuration ?? new ApplicationConfig(); }
        }

        public Context()
        {
            m_customObjects = new ConcurrentDictionary<string, object>();
            Environment = ContextEnvironment.Desktop;
            // Validation errors are logged by default; only an explicit false turns logging off.
            LogValidationErrors = true; // user must set to false explicitly
        }

        /// <summary>
        /// Copy constructor. Storage, configuration and the profile id array are shared with the
        /// source, custom objects start empty, and culture, mode and settings fall back to their
        /// defaults.
        /// </summary>
        public Context(Context context)
        {
            m_customObjects = new ConcurrentDictionary<string, object>();
            Storage = context.Storage;
            //note, we don't copy the cached references, so a new reference was retrieved from a database storage connection.
            CurrentLoginId = context.CurrentLoginId;
            CurrentUserCode = context.CurrentUserCode;
            CurrentProfileIds = context.CurrentProfileIds;
            Configuration = context.Configuration;
            Environment = context.Environment;
            IsReadOnly = context.IsReadOnly;
            LogValidationErrors = context.LogValidationErrors;
        }

        /// <summary>
        /// Unlike ShallowCopy, this gets its own storage clone, its own profile id array and its
        /// own custom object dictionary. The stored values themselves are shared, not cloned.
        /// </summary>
        public Context Clone()
        {
            Context clonedContext = new Context();
            clonedContext.m_customObjects = new ConcurrentDictionary<string, object>();

            foreach (var customObject in m_customObjects)
            {
                clonedContext.m_customObjects[customObject.Key] = customObject.Value;
            }
            // Throws if Storage is null.
            clonedContext.Storage = Storage.Clone();
            //note, we don't copy the cached references, so a new reference was retrieved from a database storage connection.
            clonedContext.CurrentLoginId = CurrentLoginId;
            clonedContext.CurrentUserCode = CurrentUserCode;
            clonedContext.CurrentProfileIds = CurrentProfileIds.ToArray();
            clonedContext.Configuration = Configuration;
            clonedContext.Environment = Environment;
            clonedContext.IsReadOnly = IsReadOnly;
            clonedContext.LogValidationErrors = LogValidationErrors;
            return clonedContext;
        }

        /// <summary>
        /// Returns a copy of the context. Some fields are shared between the original context and the copy.
        /// A <see cref="DbStorageRef"/> must be created if the cloned context must reference a different database then the original.
        /// </summary>
		/// <param name="copyCustomObjects">Copy the CustomObjects dictionary</param>
        public Context ShallowCopy(bool copyCustomObjects)
        {
            Context clonedContext = new Context();
            //custom objects are shared, unless explicitly requested to copy them.
            if (copyCustomObjects)
            {
                clonedContext.m_customObjects = new ConcurrentDictionary<string, object>();
                foreach (var customObject in m_customObjects)
                {
                    clonedContext.m_customObjects[customObject.Key] = customObject.Value;
                }
            }
            else
            {
                // Sharing the dictionary means a key set on either context is seen by both.
                clonedContext.m_customObjects = m_customObjects;
            }
            //besides the connection ref (that is shared), we share the Storage data.
            clonedContext.Storage = Storage;
            clonedContext.CurrentLoginId = CurrentLoginId;
            clonedContext.CurrentUserCode = CurrentUserCode;
            // The same array instance is shared, so changing an element in one context changes the
            // other.
            clonedContext.CurrentProfileIds = CurrentProfileIds;
            clonedContext.Configuration = Configuration;
            clonedContext.Environment = Environment;
            //the ApplicationSettings are shared
            clonedContext.ApplicationSettings = ApplicationSettings;
            //the ContextMode is shared
            clonedContext.Mode = Mode;
            //the CultureInfo is shared
            clonedContext.Culture = Culture;
            clonedContext.IsReadOnly = IsReadOnly;
            clonedContext.LogValidationErrors = LogValidationErrors;

            return clonedContext;
        }

        /// <summary>
        /// Returns a new context that gives a read-only access to the storage, i.e. a <see cref="DbStorageRef"/> won't be able to execute commands for writing.
        /// It also has profile IDs that don't allow any manipulation to serve UI purposes only.
        /// </summary>
        public Context CloneReadOnly()
        {
            // The context cloned here is read-only, so an unrestricted context stored in its
            // custom objects is removed. That way the copy cannot reach back to a writable
            // context.
            Context clonedContext = Clone();
            clonedContext.IsReadOnly = true;
            if((clonedContext["UnrestrictedContext"]) is Context)
                clonedContext["UnrestrictedContext"] = null;
            return clonedContext;
        }

        // returns context if not null; otherwise returns the current context from the singleton pool
        public static Context ContextOrCurrent(Context context)
        {
            // Passing null is allowed and picks the pool's current context.
            return context ?? Contexts.Instance.CurrentContext;
        }

        // get matter object from current login
        public Actor GetCurrentUser()
        {
            int login = CurrentLoginId;
            UserLogin userLogin = UserLoginCreator.Instance.Create(login, this);
            // Loads the actor again by ActorId instead of using userLogin.Actor. Null means either
            // no login or no actor.
            if (userLogin != null && userLogin.Actor != null)
            {
                Actor actor = ActorCreator.Instance.Create(userLogin.ActorId, this);
                if (actor != null)
                {
                    return actor;
                }
            }
            return null;
        }

        // get actor of current login
        public int GetCurrentUserActorId()
        {
            int login = CurrentLoginId;
            UserLogin userLogin = UserLoginCreator.Instance.Create(login, this);
            if (userLogin != null)
            {
                return userLogin.ActorId;
            }
            else
            {
                return 0;
            }
        }

        public int GetCurrentUserEmployeeId()
        {
            int userActorId = GetCurrentUserActorId();
            int employeeResult = 0;
            // Stays 0 when there is no login or actor, and whatever Id the empty Employee keeps if
            // nothing matches.
            if (userActorId > 0)
            {
                ICriteria criteria = new Criterion(BusinessEntity.Employee, EmployeeAttributes.ActorId, userActorId, Criterion.Operators.Equal);
                Employee employee = new Employee(0, this);
                employee.Load(criteria);
                employeeResult = employee.Id;
            }
            return employeeResult;
        }

        // get employee object of current login
        public Employee GetCurrentUserEmployee()
        {
            // This variable holds the actor id, not an employee id. 0 means no login or no actor.
            int employeeResult = GetCurrentUserActorId();
            if (employeeResult == 0) return null;

            ICriteria criteria = new Criterion(BusinessEntity.Employee, EmployeeAttributes.ActorId, employeeResult, Criterion.Operators.Equal);
            Employee employee = new Employee(0, this);
            return employee.Load(criteria) == Status.Success ? employee : null;
        }

        // get user login
        public UserLogin GetCurrentUserLogin()
        {
            // Cached until CurrentLoginId changes. A null result is not cached, so it is queried
            // again on every call.
            if (m_CurrentUserLogin == null)
            {
                m_CurrentUserLogin = UserLoginCreator.Instance.Create(CurrentLoginId, this);
            }
            return m_CurrentUserLogin;
        }

        public InfoBureau GetCurrentInfoBureau()
        {
            if (m_CurrentInfoBureau == null)
            {
                //Liaison entre la personne connectee et les droits d'acces (si elle n'est ni user et group a la fois), on va lire
                //son bureau dans la table Employee
                int login = CurrentLoginId;
                UserLogin userLogin = UserLoginCreator.Instance.Create(login, this);

                if (userLogin != null && userLogin.Actor != null)
                {
                    Employee employee = new Employee(userLogin.Actor, this);
                    var status = employee.Load(new Criterion(BusinessEntity.Employee, EmployeeAttributes.ActorId, userLogin.ActorId, Criterion.Operators.Equal));
                    if (status == Status.Success)
                    {
                        m_CurrentInfoBureau = employee.InfoBureauRef;
                    }
                }
                //Charger le premier InfoBureau disponible
                if (m_CurrentInfoBureau == null)
                {
                    InfoBureauCollection infoBureauCollection = new InfoBureauCollection(this);
                    infoBureauCollection.SortDescriptor.Add(BusinessEntity.InfoBureau, StandardAttributes.Id, SortOrder.Ascending);
                    // Loads only the first row, which after the ascending sort is the smallest
                    // office id.
                    if (infoBureauCollection.Load(0, 1) == Status.Success)
                    {
                        m_CurrentInfoBureau = infoBureauCollection.FirstOrDefault();
                    }
                }
            }
            return m_CurrentInfoBureau;
        }

        // Mode import or migration
        public bool IsImportOrMigration()
        {
            return Mode == ContextMode.Import || Mode == ContextMode.Migration;
        }

        public void SetCurrentInfoBureau(int inforBureauId)
        {
            InfoBureauCollection infoBureauCollection = new InfoBureauCollection(this);
            var status = infoBureauCollection.Load(new Criterion(BusinessEntity.InfoBureau, StandardAttributes.Id, inforBureauId, Criterion.Operators.Equal), 0,0);
            // The office is replaced only on an exact single match. An unknown id leaves the
            // current office unchanged, without any error.
            if (status == Status.Success && infoBureauCollection.Count == 1)
            {
                m_CurrentInfoBureau = infoBureauCollection.FirstOrDefault();
            }
        }

        /// <summary>
        /// Returns the current user restriction.
        /// </summary>
        /// <returns><code>RestrictionLevel.None</code> if no login is found or restrictions for this user.</returns>
        public RestrictionLevel GetCurrentRestriction()
        {
            if (CurrentLoginId == 0) return RestrictionLevel.None;

            var login = GetCurrentUserLogin();
            return login != null ? BTUserLogin.GetRestriction(login, RestrictionType.MattersAndActivities) : RestrictionLevel.None;
        }

        /// <summary>
        /// Returns the current user restriction of Timesheet.
        /// </summary>
        /// <returns>Returns RestrictionLevel.None if the login is not found.</returns>
        public RestrictionLevel GetCurrentRestrictionTimesheet()
        {
            if (CurrentLoginId == 0) return RestrictionLevel.None;

            // Unlike the other restriction getters, this one bypasses the cached user login and
            // queries the login each time.
            UserLogin login = UserLoginCreator.Instance.Create(CurrentLoginId, this);
            return login != null ? BTUserLogin.GetRestriction(login, RestrictionType.TimeSheet) : RestrictionLevel.None;
        }

        /// <summary>
        /// Returns the current user restriction on Employees.
        /// </summary>
        /// <returns>Returns RestrictionLevel.None if the login is not found.</returns>
        public RestrictionLevel GetCurrentRestrictionEmployee()
        {
            if (CurrentLoginId == 0) return RestrictionLevel.None;

            var login = GetCurrentUserLogin();
            return login != null ? BTUserLogin.GetRestriction(login, RestrictionType.Employees) : RestrictionLevel.None;
        }

        /// <summary>
        /// Returns the current user restriction on InfoBureau (office).
        /// </summary>
        /// <returns>Returns RestrictionLevel.None if the login is not found.</returns>
        public RestrictionLevel GetCurrentRestrictionInfoBureau()
        {
            if (CurrentLoginId == 0) return RestrictionLevel.None;

            var login = GetCurrentUserLogin();
            return login != null ? BTUserLogin.GetRestriction(login, RestrictionType.Offices) : RestrictionLevel.None;
        }

        /// <summary>
        /// Returns the current user restriction on Chat.
        /// </summary>
        /// <returns>Returns RestrictionLevel.None if the login is not found.</returns>
        public RestrictionLevel GetCurrentRestrictionChat()
        {
            if (CurrentLoginId == 0) return RestrictionLevel.None;

            var login = GetCurrentUserLogin();
            return login != null ? BTUserLogin.GetRestriction(login, RestrictionType.Chat) : RestrictionLevel.None;
        }

        /// <summary>
        /// Returns the current user restriction on  Activity.
        /// </summary>
        /// <returns>Returns RestrictionLevel.None if the login is not found.</returns>
        public RestrictionLevel GetCurrentRestrictionActivity()
        {
            if (CurrentLoginId == 0) return RestrictionLevel.None;

            var login = GetCurrentUserLogin();
            return login != null ? BTUserLogin.GetRestriction(login, RestrictionType.Activities) : RestrictionLevel.None;
        }

        /// <summary>
        /// Returns the current user restriction on  Stats.
        /// </summary>
        /// <returns>Returns RestrictionLevel.None if the login is not found.</returns>
        public RestrictionLevel GetCurrentRestrictionStats()
        {
            if (CurrentLoginId == 0) return RestrictionLevel.None;

            var login = GetCurrentUserLogin();
            return login != null ? BTUserLogin.GetRestriction(login, RestrictionType.StatsRestriction) : RestrictionLevel.None;
        }
        /// <summary>
        /// return the bureau ids based to the current user restriction.
        /// </summary>
        public int[] GetCurrentRestrictionBureauIds()
        {
            // Null means no office filter applies: no login, RestrictionLevel.None, or no office
            // data for the restriction level.
            if (CurrentLoginId == 0) return null;
           
            UserLogin login = UserLoginCreator.Instance.Create(CurrentLoginId, this);
            if (login != null)
            {
                Employee employee = null;
                switch (BTUserLogin.GetRestriction(login, RestrictionType.Offices))
                {
                    case RestrictionLevel.None:
                        break;

                    // Falls through to null when the employee or colleague offices are missing, so
                    // there is no filter at all rather than an empty one.
                    case RestrictionLevel.CurrentUserAndColleaguesOnly:
                        //Load Employee Office Id
                        employee = BTEmployee.GetEmployee(login.ActorId, this, false);
                        if (employee != null)
                        {
                            IEnumerable<int> bureauIds = BTEmployee.GetColleaguesBureauIds(employee);
                            if (bureauIds != null && bureauIds.Any())
                            {
                                return bureauIds.ToArray();
                            }
                        }
                        break;

                    case RestrictionLevel.CurrentUserOnly:
                    // Both levels limit results to the employee's own office.
                    case RestrictionLevel.CurrentInfoBureauOnly:
                        //Load Employee Office Id
                        employee = BTEmployee.GetEmployee(login.ActorId, this, false);
                        if (employee != null)
                        {
                            return new int[] { employee.InfoBureauId };
                        }
                        break;

                    case RestrictionLevel.Selection:
                        int[] restrictBureauIds = login.RestrictionBureauIds;
                        if (restrictBureauIds != null && restrictBureauIds.Any())
                        {
                            return restrictBureauIds;
                        }
                        break;
                }
            }
            return null;
        }

        /// <summary>
        /// Get the storage key for the current context's connection descriptor.
        /// this is useful for key of dictionary storages.
        /// </summary>
        public string GetStorageKey()
        {
            if (Storage == null || Storage.ConnectionDescriptor == null || Storage.DbDescriptor == null)
                return null;
            // Example: host "srv1" and database "law" give "srv1_law". Null when any part of the
            // storage is missing.
            return string.Format("{0}_{1}", Storage.ConnectionDescriptor.HostDescr, Storage.DbDescriptor.Name);
        }

        /// <summary>
        /// Get full master info bureau
        /// </summary>
        public InfoBureau GetMasterInfoBureau()
        {
            // A separate flag lets a null master office be cached too, so the lookup runs only
            // once.
            if (!m_MasterInfoBureauIsSet)
            {
                m_MasterInfoBureau = BTInfoBureau.GetMasterInfoBureau(this);
                m_MasterInfoBureauIsSet = true;
            }
            return m_MasterInfoBureau;
        }

        /// <summary>
        /// Determines if this is a multi cloud entities environment.
        /// In multi cloud entities scenario, external databases
        /// will be reference by their entity keys.
        /// </summary>
        public bool IsMultiDBEnvironment()
        {
            // Only the presence of the key counts, even if its value is null.
            return m_customObjects.ContainsKey(c_MultiEntitiesConfig);
        }

        public void SetCurrentProfileIds()
        {
            if (CurrentLoginId == 0) return;

            var roles = BTRole.GetFromUserId(CurrentLoginId, this);
            // A login with no roles is given the SystemAdmin role id.
            if (roles.Any())
            {
                CurrentProfileIds = roles.Select(x => x.Id).ToArray();
                return;
            }

            CurrentProfileIds = new int[] { BTRole.GetId(RoleSystemId.SystemAdmin, this) };
        }

        #endregion

        #region Custom objects

        /// <summary>
        /// These are public static and mutable, not const. Reassigning one changes the custom
        /// object key for every context.
        /// </summary>
        public static string c_MultiEntitiesConfig = "MultiEntitiesConfig";
        public static string c_ContextEntityKey = "MultiEntitiesEntityKey";
        public static string c_ContextIsAlrodorZone = "ContextIsAlrodorZone";
        public static string c_AppEnvironmentKey = "AppEnvironmentKey";
        public static string c_JobContextCreator = "JobContextCreator";

        public bool IsCustomObjectSet(string key)
        {
            return m_customObjects.ContainsKey(key);
        }

        #endregion

        #region Indexation

        /// <summary>
        /// Re enable the indexation since the
        /// Indexation was disabled through the request
        /// property.
        /// </summary>
        public void ReenableIndexation()
        {
            this["DisableIndexation"] = false;
        }

        /// <summary>
        /// Disables indexation for this context
        /// </summary>
        public void DisableIndexation()
        {
            this["DisableIndexation"] = true;
        }

        /// <summary>
        /// Is indexation enabled for authorization
        /// on the current request?
        /// 
        /// Default value is True.
        /// </summary>
        /// <returns>Is indexation enable for this request</returns>
        public bool IsIndexationEnabled()
        {
            // Enabled unless the flag is present and true. A key with a null value counts as false
            // here.
            return !m_customObjects.ContainsKey("DisableIndexation") ||
                !m_customObjects["DisableIndexation"].CastTo<bool>();
        }

        public void SetAppEnvironmentKey(string appEnvironmentKey)
        {
            this[c_AppEnvironmentKey] = appEnvironmentKey;
        }
        public string GetAppEnvironmentKey()
        {
            return this[c_AppEnvironmentKey].CastTo<string>();
        }
        #endregion

        #region Context Entities

        public string GetEntityKey()
        {
            return this[c_ContextEntityKey].CastTo<string>();
        }

        public void SetEntityKey(string entityKey)
        {
            this[c_ContextEntityKey] = entityKey;
        }

        #endregion

        #region Job Context Creator
        public void SetJobContextCreator(Func<Context> jobContextCreator)
        {
            this[c_JobContextCreator] = jobContextCreator;
        }

        public Func<Context> GetJobContextCreator()
        {
            // With no creator set, jobs reuse this same context instance.
            if (!m_customObjects.ContainsKey(c_JobContextCreator))
                return () => this;

            return this[c_JobContextCreator].CastTo<Func<Context>>();
        }
        #endregion


        #region Date and Culture

        private DateTime? m_date;
        public DateTime Date
        {
            // Null stands for "today", so an unset or today's date follows the system clock across
            // midnight, while any other date stays fixed.
            get => m_date ?? DateTime.Today; set
            {
                if (value != m_date)
                    m_date = value == DateTime.Today ? (DateTime?)null : value;
            }
        }

        private CultureInfo m_culture;
        public CultureInfo Culture
        {
            get
            {
                // Created lazily from the current UI language, so it depends on the thread reading
                // it first.
                if (m_culture == null)
                {
                    m_culture = ContextCultureInfoHelper.CreateCulture(this, CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
                }
                return m_culture;
            }
            set { m_culture = value; }
        }


        #endregion

        /// <summary>
        /// The system accounts of an office (of every office when null).
        /// </summary>
        public SystemAccountCollection GetSystemAccounts(int? infoBureauId)
        {
            return BTInfoBureau.GetSystemAccounts(this, infoBureauId);
        }

        #region Cache Items

        private ApplicationSettings m_ApplicationSettings;
        public ApplicationSettings ApplicationSettings
        {
            get
            {
                if (m_ApplicationSettings == null)
                {
                    m_ApplicationSettings = new ApplicationSettings(this);
                }

                return m_ApplicationSettings;
            }
            set { m_ApplicationSettings = value; }
        }

        #endregion

        #region Attributes of context
        bool m_UseHardDelete = false;
        public object this[string key]
        {
            get
            {
                // Null or empty keys are ignored: reads return null and writes are dropped. A
                // missing key also reads as null.
                if (string.IsNullOrEmpty(key)) return null;

                object value = null;
                m_customObjects.TryGetValue(key, out value);

                return value;
            }
            set
            {
                if (!string.IsNullOrEmpty(key))
                    m_customObjects[key] = value;
            }
        }

        public ContextMode Mode { get; set; }
        public ContextEnvironment Environment { get; set; }
        /// <summary>
        /// Critical. This is set to true only when checking Passwords in Login of the API
        /// </summary>
        public bool ImposePasswordValidation { get; set; }

        /// <summary>
        /// Use hard delete on this context
        /// Setting only applies for Client environment
        /// </summary>
        public bool UseHardDelete
        {
            get { return m_UseHardDelete; }
            // The value passed in is ignored. In the Client environment any assignment, even
            // false, turns hard delete on, and nothing turns it off again.
            set
            {
                if (this.Environment == ContextEnvironment.Client)
                    this.m_UseHardDelete = true;
            }
        }

        public bool IsReadOnly { get; set; }

        public bool LogValidationErrors { get; set; }

        #endregion

        #region Serialization Helpers

        internal static Context FromSerializableContext(SerializableContext serializableContext)
        {
            // m_CurrentAccessType is set before CurrentLoginId, and the setter only clears it when
            // the id actually changes. On a fresh context the id starts at 0, so the cached code
            // survives unless the serialized id is also 0.
            Context context = new Context
            {
                Culture = new CultureInfo(serializableContext.Culture),
                 
                m_CurrentAccessType = serializableContext.CurrentAccessTypeCode,
                CurrentLoginId = serializableContext.CurrentLoginId,
                CurrentProfileIds = serializableContext.CurrentProfileIds,
                CurrentUserCode = serializableContext.CurrentUserCode,
                Environment = serializableContext.Environment,
                ImposePasswordValidation = serializableContext.ImposePasswordValidation,
                Mode = serializableContext.Mode,
                LogValidationErrors = serializableContext.LogValidationErrors
            };

            // note: storage object is created after the culture has been created
            // as it uses the context culture inside.

            if (serializableContext.CustomObjects != null
                && serializableContext.CustomObjects.Count > 0)
            {
                foreach (var customObject in serializableContext.CustomObjects)
                {
                    context[customObject.Key] = customObject.Value;
                }
            }

            // The storage must be built last: it reads the context culture, and here it also sees
            // the restored custom objects.
            context.Storage = DbStorage.FromSerializableStorage(serializableContext.Storage, context);

            return context;
        }

        internal SerializableContext ToSerializableContext()
        {
            return new SerializableContext
            {
                Culture = Culture.ToString(),
                CurrentAccessTypeCode = CurrentAccessTypeCode,
                CurrentLoginId = CurrentLoginId,
                CurrentProfileIds = CurrentProfileIds,
                CurrentUserCode = CurrentUserCode,
                Environment = Environment,
                ImposePasswordValidation = ImposePasswordValidation,
                Mode = Mode,
                LogValidationErrors = LogValidationErrors,
                Storage = Storage.ToSerializableStrorage(),
                UseHardDelete = UseHardDelete,
                CustomObjects = GetSerializableCustomObject()
            };
        }

        private Dictionary<string, object> GetSerializableCustomObject()
        {
            if (m_customObjects == null || m_customObjects.Count == 0) return null;

            var serializableCustomObjects = new Dictionary<string, object>();
            foreach (var customObject in m_customObjects)
            {
                // Modules and delegates, such as the job context creator, are left out because
                // they cannot be serialized, so deserialized contexts fall back to their defaults.
                if (customObject.Value is Module || customObject.Value is Delegate)
                    continue;

                serializableCustomObjects.Add(customObject.Key, customObject.Value);
            }

            return serializableCustomObjects;
        }

        private void CopyCustomObjects(Context context)
        {
            foreach (var customObject in context.m_customObjects)
            {
                // TryAdd keeps values already present in this context and skips duplicate keys
                // from the source.
                m_customObjects.TryAdd(customObject.Key, customObject.Value);
            }
        }
        #endregion
    }
}
