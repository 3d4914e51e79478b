/*
 * Edits one employee record together with the user login tied to its actor, for a data-bound
 * screen. Each property reads or writes either the wrapped Employee or a login that is loaded, or
 * created in memory with defaults, on first access, and raises change notifications. Save
 * validates, then in one storage transaction saves in order: the employee, the actor's initials,
 * the login, the multi-database account, the employee case file and the Consigno settings. Delete
 * checks that removal is allowed, then removes the login, the case file and the employee before
 * unregistering the central account. Calling InitializeCopyFromActorId before Save makes a new
 * employee take its rights, classifications, colleagues and user settings from a template actor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Diagnostics;

using OBVATO.Core.DataObjects;
using AccessType = OBVATO.Core.DataObjects.AccessType;
using OBVATO.Core.Filter;
using OBVATO.Core.BusinessTools;
using OBVATO.Core;
using OBVATO.Core.Validation;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using OBVATO.ValriRio.Fields;
using OBVATO.Core.Storage;
using OBVATO.Core.Licensing.MetaData;
using OBVATO.Licensing;
using OBVATO.Core.SOQUIJ;
using OBVATO.Core.Types;
using OBVATO.Consigno;

using OBVATO.Web.CoreContext;
using OBVATO.Core.MultiEntities.BusinessTools;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Most properties only reach the database through Data (the Employee) or through the lazily
    /// built UserLogin, so both must be attached before they are read.
    /// </summary>
    public class EmployeeModel : BusinessObjectModel
    {
        /// <summary>
        /// Built on first read of AvailableRestrictions. It is reset to null when AccessTypeCode
        /// changes or data is detached, so the next read rebuilds it for the current access type.
        /// </summary>
        private Dictionary<RestrictionType, RestrictionMetaData> m_AvailableRestrictions;
        /// <summary>
        /// Only ValidatePassword reads this flag.
        /// </summary>
        private bool m_PasswordIsRequired;
        /// <summary>
        /// Null means the initials have not been read yet. Save compares this value with the
        /// actor's current initials to decide whether to write them back to the actor.
        /// </summary>
        private string m_Initials;
        /// <summary>
        /// Created on first access with the login id known at that moment. Save assigns the id
        /// again before saving the settings, because the login may only get its id during that
        /// save.
        /// </summary>
        private ConsignoUserSettingsModel m_ConsignoSettings;
        /// <summary>
        /// A non-null context turns on multi-database mode (IsMultiDB), in which Save and Delete
        /// register or unregister the central account.
        /// </summary>
        private Context m_multiBdContext;
        /// <summary>
        /// Passed to BTAccount.Register when an enabled login is registered on the central
        /// database.
        /// </summary>
        private String m_activationUrl;
        /// <summary>
        /// Identifies this entity to BTAccount.Register and BTAccount.Unregister.
        /// </summary>
        private String m_entityKey;

        /// <summary>
        /// With this constructor the multi-database context stays null, so IsMultiDB is false and
        /// Save and Delete never contact the central database.
        /// </summary>
        public EmployeeModel(Employee employee) : base(employee) { }

        public EmployeeModel(Employee employee, String activationUrl, String entityKey, Context multiBdContext)
            : base(employee)
        {
            // Debug.Assert only fires in debug builds; in a release build a null context gives the
            // same single-database behavior as the other constructor.
            Debug.Assert(multiBdContext != null, "multiBdContext must not be null");
            m_activationUrl = activationUrl;
            m_entityKey = entityKey;
            m_multiBdContext = multiBdContext;
        }

        /// <summary>
        /// Stores the template actor id, then copies what is on the template's records into
        /// whichever of the login and the employee is still new. Colleagues are copied later in
        /// Save, and user settings, dashboard items and steno after the login has been saved.
        /// </summary>
        public void InitializeCopyFromActorId(Int32 copyFromActorId)
        {
            CopyFromActorId = copyFromActorId;
            // Reading UserLogin here loads the employee's login, or creates a new in-memory one,
            // so only a login that does not yet exist takes the template's rights.
            if (UserLogin.IsNew)
            {
                UserLogin copyFromUserLogin = new UserLogin(Context);
                if (copyFromUserLogin.Load(new Criterion(CoreLoginEntity.UserLogin, UserLoginAttributes.ActorId, copyFromActorId)) == Status.Ok)
                {
                    // Going through the HasAccessControl setter marks the access change when the
                    // value differs, which Save later needs to decide on multi-database
                    // registration.
                    HasAccessControl = copyFromUserLogin.IsEnabled;
                    UserLogin.Restriction = copyFromUserLogin.Restriction;
                    UserLogin.RestrictionActivity = copyFromUserLogin.RestrictionActivity;
                    UserLogin.RestrictionBureauIds = copyFromUserLogin.RestrictionBureauIds;
                    UserLogin.RestrictionChat = copyFromUserLogin.RestrictionChat;
                    UserLogin.RestrictionEmployee = copyFromUserLogin.RestrictionEmployee;
                    UserLogin.RestrictionInfoBureau = copyFromUserLogin.RestrictionInfoBureau;
                    UserLogin.RestrictionStats = copyFromUserLogin.RestrictionStats;
                    UserLogin.RestrictionTimeSheet = copyFromUserLogin.RestrictionTimeSheet;
                    UserLogin.RoleLinks.CopyFrom(copyFromUserLogin.RoleLinks);
                }
            }
            // An existing employee keeps its own classifications. The template employee is looked
            // up by actor id, just like the template login.
            if (Employee.IsNew)
            {
                Employee employee = new Employee(Context);
                if (employee.Load(new Criterion(BusinessEntity.Employee, EmployeeAttributes.ActorId, copyFromActorId)) == Status.Ok)
                    Employee.Classifications.CopyFrom(employee.Classifications);
            }
        }

        /// <summary>
        /// Id of the actor from whom all properties must be copied.
        /// </summary>
        public Int32 CopyFromActorId { get; set; }

        #region construction

        /// <summary>
        /// The Consigno settings load only when the base load succeeded, so a failed load does not
        /// build the settings model.
        /// </summary>
        public override Status Load()
        {
            Status status = base.Load();
            // The UserLogin getter creates a login when none is stored, so the null test only
            // matters after null has been assigned through the setter.
            if (status == Status.Ok && UserLogin != null)
                ConsignoSettings.LoadSettings();
            return status;
        }

        /// <summary>
        /// Returns Fail without touching storage when validation fails; otherwise it returns
        /// whatever status the transaction delegate reaches.
        /// </summary>
        public override Status Save()
        {
            Status status = Status.Fail;
            // IsNew is captured now because saving the login inside the transaction changes it.
            // CopyUserSettings runs only when the login was new at this point.
            UserLogin userLogin = UserLogin;
            Boolean loginIsNew = userLogin.IsNew;

            if (!IsValid())
                return status;

            // Colleagues are copied before the transaction so they are already on the employee
            // when base.Save runs. This happens only for a new model that has a template actor.
            if (IsNew && CopyFromActorId != 0)
            {
                Employee copyFromEmployee = new Employee(Context);
                if (copyFromEmployee.Load(new Criterion(BusinessEntity.Employee, EmployeeAttributes.ActorId, CopyFromActorId)) == Status.Ok)
                    Employee.Colleagues.CopyFrom(copyFromEmployee.Colleagues);
            }

            // The employee is saved first because its new id (Data.Id) is written into the login
            // further down. Each later step runs only while status is still Ok.
            return Context.Storage.Transaction(delegate { 
                status = base.Save();
                // Initials live on the physical actor rather than on the employee, so a changed
                // value is written through a freshly created actor instance loaded by ActorId.
                if (Actor is PhysicalActor)
                {
                    PhysicalActor physicalActor = Actor as PhysicalActor;
                    // If Initials was never changed, its getter returns the same
                    // JDFieldHelper.GetInitial value and nothing is written. For example, when the
                    // actor's initials are JD and the user typed JDX, the values differ and the
                    // actor is saved.
                    if (status == Status.Ok && Initials != JDFieldHelper.GetInitial(physicalActor))
                    {
                        physicalActor = Singleton<ActorCreator>.Instance.Create(ActorId, Context) as PhysicalActor;
                        if (physicalActor != null)
                        {
                            physicalActor.Initials = this.Initials;
                            physicalActor.Save();
                        }
                    }
                }
                // A new employee whose CreateUserLogin is false gets no login row. An existing
                // login is saved on every successful save.
                if (status == Status.Ok && (LoginCreated || CreateUserLogin)) //Save user login
                {
                    // For a new employee the id only exists after base.Save above, so it is copied
                    // here just before the login is saved.
                    userLogin.EmployeId = Data.Id; //ensure that the EmployeId is well set??
                    status = userLogin.Save();
                }

                //[USE MULTI-BD]update the entity server infos
                if (status == Status.Ok && (LoginCreated || CreateUserLogin) && m_multiBdContext != null && m_HasAccessControlChanged)
                {
                    // Enabling registers the account centrally and disabling unregisters it.
                    // Nothing happens unless the access flag was changed in this model.
                    if (userLogin.IsEnabled)
                    {
                     status = BTAccount.Register(UserLogin, m_activationUrl, m_entityKey, m_multiBdContext, false);
                     // A Duplicate result means the account is already registered centrally, and
                     // the save goes on as a success.
                     if (status == Status.Duplicate)//If the user has already a garve access on multibd, its ok
                         status = Status.Ok;
                    }
                    else if (!userLogin.IsNew)
                        status = BTAccount.Unregister(UserLogin, m_entityKey, m_multiBdContext);
                }

                //Retreive associated matter. If metter not found, create it
                EmployeeMatter employeeMatter = null;
                // The status returned by the creation or lookup of the employee case file becomes
                // the status of the whole transaction, so this step runs on every save that has
                // succeeded so far, whether or not the employee has a user account.
                if (status == Status.Ok)
                    status = BTMatter.CreateOrGetEmployeeMatter(Employee, out employeeMatter);
                // The settings model may have captured the login id before the login was saved, so
                // the current id is assigned before the settings are saved.
                ConsignoSettings.UserLoginId = userLogin.Id;
                ConsignoSettings.SaveSettings();
                // User settings, dashboard items and steno are copied only when the login was new
                // at the start of this save and has been saved by it.
                if (loginIsNew && LoginCreated)
                    CopyUserSettings(userLogin);
                return status;
            }, true, false);
        }

        /// <summary>
        /// Copy the user settings from the employee identified in the CopyFromActorId property
        /// to the employee in parameter
        /// </summary>
        /// <param name="toUserLogin"></param>
        private void CopyUserSettings(UserLogin toUserLogin) 
        {
            if (CopyFromActorId != 0)
            {
                UserLogin copyFromUserLogin = new UserLogin(Context);
                if (copyFromUserLogin.Load(new Criterion(CoreLoginEntity.UserLogin, UserLoginAttributes.ActorId, CopyFromActorId)) == Status.Ok)
                {
                    // The template login is loaded again here because only its ids are needed and
                    // InitializeCopyFromActorId keeps no reference to it.
                    BTUserSettings.CopyUserSettings(copyFromUserLogin.Id, toUserLogin.Id, Context);
                    BTDashboardItemLink.CopyDashboardItemLinks(copyFromUserLogin.Id, toUserLogin.Id, Context);
                    BTSteno.CopyActorSteno(copyFromUserLogin.ActorId, toUserLogin.ActorId, Context);
                }
            }
        }

        #endregion

        #region Propriétés
        /// <summary>
        /// Changing the actor also changes the display name, and it clears the cached initials so
        /// that they are read again from the new actor.
        /// </summary>
        public Int32 ActorId
        {
            get { return Employee.ActorId; }
            set
            {
                if (Employee.ActorId != value)
                {
                    Employee.ActorId = value;
                    this.NotifyPropertyChanged("ActorId");
                    this.NotifyPropertyChanged("ActorDisplayName");
                    // Assigning through the setter marks the employee dirty when initials had been
                    // cached. The next read of Initials recomputes them from the new actor.
                    Initials = null;
                }
            }
        }

        public Actor Actor
        {
            get { return Employee.Actor; }
        }

        /// <summary>
        /// Returns an empty string rather than null when there is no employee or no actor, so
        /// bindings never receive null.
        /// </summary>
        public String ActorDisplayName
        {
            get
            {
                Employee emp = this.Employee;
                if (emp == null)
                    return string.Empty;
                return (emp.Actor != null) ? emp.Actor.DisplayName : String.Empty;
            }
        }

        /// <summary>
        /// Cached after the first successful computation. It stays null while no bureau ids can be
        /// found, so a later read tries again.
        /// </summary>
        private IEnumerable<KeyValuePair<Int32, String>> m_ColleaguesInfoBureaux;
        /// <summary>
        /// Retourne la liste des ids et des identifiants des bureaux où exercent les collègues de cet employé. (implicitement inclus le bureau principal).
        /// </summary>
        public IEnumerable<KeyValuePair<Int32, String>> ColleaguesInfoBureaux 
        {
            get
            {
                // The Colleagues getter always builds a collection model when none exists, so in
                // practice this checks only whether the cache is empty.
                if (m_ColleaguesInfoBureaux == null && this.Colleagues != null)
                {
                    // Without colleagues only the main bureau is returned; for example main bureau
                    // 3 gives a single pair of id 3 and its identifiant.
                    IEnumerable<Int32> colleaguesBureauIds = new Int32[] { Employee.InfoBureauId }; //Au minimum le bureau principal
                    if (Colleagues.Any())
                        colleaguesBureauIds = BTEmployee.GetColleaguesBureauIds(Employee);
                    
                    if (colleaguesBureauIds != null)
                    {
                        InfoBureauCollection colBureau = new InfoBureauCollection(Context);
                        // All bureaux are loaded and filtered in memory. ToArray fixes the result
                        // so later enumerations do not query the collection again.
                        colBureau.Load();
                        m_ColleaguesInfoBureaux = colBureau.Where(x => colleaguesBureauIds.Contains(x.Id)).Select(x => new KeyValuePair<Int32, String>(x.Id, x.Identifiant)).ToArray();
                    }
                }
                return m_ColleaguesInfoBureaux;
            }
        }

        /// <summary>
        /// Remains null while at most one bureau is available, because neither accessor fills it in
        /// that case.
        /// </summary>
        private List<Int32> m_RestrictedToInfoBureaux;
        /// <summary>
        /// Retourne la liste des bureaux auxquels cet employé a accès.
        /// </summary>
        public List<Int32> RestrictedToInfoBureaux
        {
            // An empty or null restriction list on the login means every bureau is open, so it is
            // shown as all available bureau ids. For example, with bureaux 1, 2 and 3 and no
            // restriction the result is 1, 2, 3. The available list is fetched on every read.
            get
            {                
                var availableInfoBureaux = BTInfoBureau.GetAvailableInfoBureaux(Context).ToList();
                if (m_RestrictedToInfoBureaux == null && availableInfoBureaux.Count() > 1)
                {
                    if (UserLogin.RestrictionBureauIds != null)
                        m_RestrictedToInfoBureaux = new List<Int32>(UserLogin.RestrictionBureauIds);

                    if (m_RestrictedToInfoBureaux == null || m_RestrictedToInfoBureaux.Count() == 0)
                        m_RestrictedToInfoBureaux = availableInfoBureaux.Select(x => x.Key).ToList();
                }
                return m_RestrictedToInfoBureaux; 
            }
            // Only the counts are compared: a list with as many entries as there are available
            // bureaux is stored as null (no restriction). For example, with three bureaux,
            // choosing 1 and 3 stores those two ids, while choosing all three clears the
            // restriction.
            set
            {
                var availableInfoBureaux = BTInfoBureau.GetAvailableInfoBureaux(Context).ToList();
                if (availableInfoBureaux.Count() > 1)
                {
                    m_RestrictedToInfoBureaux = value;
                    if (value != null && value.Count() == availableInfoBureaux.Count())
                        UserLogin.RestrictionBureauIds = null;
                    else
                        UserLogin.RestrictionBureauIds = value != null ? value.ToArray() : null;
                }
            }
        }

        /// <summary>
        /// The displayed bureau name depends on this id, so both notifications are raised together.
        /// </summary>
        public Int32 InfoBureauId
        {
            get { return Employee.InfoBureauId; }
            set
            {
                if (Employee.InfoBureauId != value)
                {
                    Employee.InfoBureauId = value;
                    this.NotifyPropertyChanged("InfoBureauId");
                    this.NotifyPropertyChanged("InfoBureauName");
                }
            }
        }

        public String InfoBureauName
        {
            get
            {
                Employee emp = this.Employee;
                if (emp == null)
                    return string.Empty;
                return (emp.InfoBureauRef != null) ? emp.InfoBureauRef.Identifiant : String.Empty;
            }
        }

        /// <summary>
        /// Asks Save to create a login for an employee that has none. Together with LoginCreated it
        /// decides whether the login is saved and whether the profile, user code and access type
        /// checks apply.
        /// </summary>
        public Boolean CreateUserLogin
        {
            get;
            set;
        }

        /// <summary>
        /// True once the login exists in storage. The UserLogin getter never returns null, so this
        /// does not fail for an employee without a login.
        /// </summary>
        public Boolean LoginCreated
        {
            get { return !UserLogin.IsNew; }
        }

        /// <summary>
        /// Set by the HasAccessControl setter and read by Save to decide on multi-database
        /// registration. Nothing in this class sets it back to false.
        /// </summary>
        Boolean m_HasAccessControlChanged;

        /// <summary>
        /// Maps to the login's enabled flag. A change marks the employee's tracker dirty, which is
        /// one of the two employee conditions that IsDirty checks.
        /// </summary>
        public Boolean HasAccessControl
        {
            get { return UserLogin.IsEnabled; }
            set
            {
                if (UserLogin.IsEnabled != value)
                {
                    this.m_HasAccessControlChanged = true;
                    UserLogin.IsEnabled = value;
                    this.NotifyPropertyChanged("HasAccessControl");
                    Data.Tracker.IsDirty = true;
                }
            }
        }

        public String Identifiant
        {
            get { return UserLogin.Identifiant; }
            set
            {
                if (UserLogin.Identifiant != value)
                {
                    UserLogin.Identifiant = value;
                    NotifyPropertyChanged("Identifiant");
                }
            }
        }

        /// <summary>
        /// Exposes the login's UserName. In multi-database mode ValidateUserCode requires it to be
        /// an email address.
        /// </summary>
        public String UserCode
        {
            get { return UserLogin.UserName; }
            set
            {
                if (UserLogin.UserName != value)
                {
                    UserLogin.UserName = value;
                    NotifyPropertyChanged("UserCode");
                }
            }
        }

        /// <summary>
        /// The available restrictions depend on the access type, so their cache is dropped and its
        /// binding refreshed.
        /// </summary>
        public String AccessTypeCode
        {
            get { return UserLogin.AccessTypeCode; }
            set
            {
                if (UserLogin.AccessTypeCode != value)
                {
                    UserLogin.AccessTypeCode = value;
                    m_AvailableRestrictions = null;
                    NotifyPropertyChanged("AccessTypeCode");
                    NotifyPropertyChanged("AvailableRestrictions");
                }
            }
        }

        /// <summary>
        /// Rules: with no licensing validator the dictionary stays empty, so every restriction
        /// setter stores None. With an empty access code, an unknown access type or a type without
        /// restriction definitions, every RestrictionType is listed as displayed with the default
        /// level. Otherwise the type's own definitions are used.
        /// </summary>
        public Dictionary<RestrictionType, RestrictionMetaData> AvailableRestrictions
        {
            get
            {
                if (m_AvailableRestrictions == null)
                {
                    m_AvailableRestrictions = new Dictionary<RestrictionType, RestrictionMetaData>();
                    // Any exception leaves the empty dictionary created above in the cache, for
                    // example when ToDictionary meets two definitions with the same Type.
                    try
                    {
                        ILicencingValidator licensingValidator = Context["LicencingValidator"] as ILicencingValidator;
                        if (licensingValidator == null)
                            return m_AvailableRestrictions;

                        IEnumerable<AccessType> accessTypes = licensingValidator.GetAccessTypeDefinitions();
                        if (accessTypes != null && !String.IsNullOrEmpty(this.AccessTypeCode))
                        {
                            AccessType accessType = accessTypes.FirstOrDefault(x => x.Code == this.AccessTypeCode);
                            if (accessType != null && accessType.Definition != null && accessType.Definition.Restrictions != null)
                                m_AvailableRestrictions = accessType.Definition.Restrictions.ToDictionary(x => x.Type);
                            else
                                m_AvailableRestrictions = Enum.GetValues(typeof(RestrictionType)).Cast<RestrictionType>()
                                                                 .Select(x => new RestrictionMetaData { Type = x, Display = true, Level = default(RestrictionLevel) }).ToDictionary(x => x.Type);
                        }
                        else
                        {
                            m_AvailableRestrictions = Enum.GetValues(typeof(RestrictionType)).Cast<RestrictionType>()
                                                                 .Select(x => new RestrictionMetaData { Type = x, Display = true, Level = default(RestrictionLevel) }).ToDictionary(x => x.Type);
                        }
                    }
                    catch (Exception) { }
                }
                return m_AvailableRestrictions;
            }
        }

        private ProfileCollectionModel m_profiles;
        /// <summary>
        /// Wraps the login's role links. Like the other collection models it is created once per
        /// attached record and dropped in DetachData.
        /// </summary>
        public ProfileCollectionModel Profiles
        {
            get
            {
                if (m_profiles == null)
                {
                    m_profiles = new ProfileCollectionModel(UserLogin.RoleLinks);
                }
                return m_profiles;
            }
        }

        private ColleagueCollectionModel m_colleagues;
        /// <summary>
        /// Wraps the employee's colleague links. Save may fill the underlying collection from a
        /// template before base.Save runs.
        /// </summary>
        public ColleagueCollectionModel Colleagues
        {
            get
            {
                if (m_colleagues == null)
                {
                    m_colleagues = new ColleagueCollectionModel(Employee.Colleagues);
                }
                return m_colleagues;
            }
        }

        private TarifCollectionModel m_Tarifs;
        /// <summary>
        /// Wraps the employee's fee entries (Employee.Fees).
        /// </summary>
        public TarifCollectionModel Tarifs
        {
            get
            {
                if (m_Tarifs == null)
                {
                    m_Tarifs = new TarifCollectionModel(Employee.Fees);
                }
                return m_Tarifs;
            }
        }

        private ClassificationItemLinkCollectionModel m_classifications;
        /// <summary>
        /// Wraps the employee's classification links, which InitializeCopyFromActorId may have
        /// filled from a template.
        /// </summary>
        public ClassificationItemLinkCollectionModel Classifications
        {
            get
            {
                if (m_classifications == null)
                {
                    m_classifications = new ClassificationItemLinkCollectionModel(Employee.Classifications);
                }
                return m_classifications;
            }
        }

        public IdNumberCollection IdNumbers
        {
            get
            {
                return Employee.IdNumbers;
            }
        }

        /// <summary>
        /// Looks only at the stored encrypted password, so it is true for a saved password and
        /// false for a login that has none.
        /// </summary>
        public bool HasPasswordSet
        {
            get
            {
                if (this.UserLogin == null)
                    return false;
                else
                    return this.UserLogin.EncryptedPassword != null && this.UserLogin.EncryptedPassword.Length > 0;
            }
        }

        /// <summary>
        /// Compared with the stored password by ValidateOldPassword. A null or empty assignment
        /// leaves the earlier value in place.
        /// </summary>
        private string m_oldPassword;

        public String OldPassword
        {
            set
            {
                if (!String.IsNullOrEmpty(value))
                {
                    m_oldPassword = value;
                }
            }
        }

        private String m_newPassword;

        /// <summary>
        /// A non-empty value is set on the login right away and kept for the confirmation check.
        /// Keeping it also makes InitializeValidationManager register the old and confirm password
        /// validators. Null or empty input is ignored.
        /// </summary>
        public String NewPassword
        {
            set
            {
                if (!String.IsNullOrEmpty(value))
                {
                    UserLogin.Password = value;
                    m_newPassword = value;
                    NotifyPropertyChanged("EditPasswordTooltip");
                }
            }
        }

        private String m_confirmNewPassword;

        /// <summary>
        /// Compared with the new password in ValidateConfirmNewPassword. A null or empty assignment
        /// is ignored.
        /// </summary>
        public String ConfirmNewPassword
        {
            set
            {
                if (!String.IsNullOrEmpty(value))
                {
                    m_confirmNewPassword = value;
                }
            }
        }

        #endregion

        #region Méthodes

        /// <summary>
        /// Supprime l'employé courant et son compte utilisateur (seulement l'utilisateur). 
        /// S'il a des dossiers de contentieux (EmployeMatter) ils sont egalement supprimés.
        /// </summary>
        /// <returns>Status.Fail si l'employé n'existe pas ou n'a pas de userlogin</returns>
        public override Status Delete()
        {
            // Both checks run before the transaction, and either failure returns IntegrityConflict
            // without deleting anything. Inside the transaction the login goes first, then the
            // case file, then the employee, and the first non-Ok status stops the sequence.
            EmployeeMatter employeeMatter;

            Employee employee = this.Employee;
            UserLogin userLogin = this.UserLogin;

            if (!BTEmployee.CanDeleteEmploye(employee))
                return Status.IntegrityConflict;

            // The case file is found by actor id. The error message from CanDeleteMatter is not
            // used; only its boolean result counts.
            employeeMatter = BTEmployee.GetEmployeeMatter(employee.ActorId, employee.Context);
            if (employeeMatter != null)
            {
                String errorMsg = "";
                if (!BTMatter.CanDeleteMatter(employeeMatter, out errorMsg))
                {
                    return Status.IntegrityConflict;
                }
            }

            return Context.Storage.Transaction(delegate {
                Status status = Status.Fail;

                UserLogin fullUserLogin = null;
                // An id of zero or less means the login was only created in memory by the
                // UserLogin getter, so there is nothing to delete or unregister.
                if (userLogin.Id > 0)
                {
                    //Avant de supprimer le userLogin il faut le recuprérer en fullUserLogin car il va être utile plus bas (liste AccessExpirationDate)
                    fullUserLogin = Singleton<UserLoginCreator>.Instance.Create(userLogin.Id, this.Context);
                    // The separately loaded copy taken just above is the one whose IsEnabled flag
                    // decides the central unregistration after the employee is gone.
                    status = userLogin.Delete();
                    if (status != Status.Ok)
                        return status;
                }

                if (employeeMatter != null)
                {
                    status = employeeMatter.Delete();
                    if (status != Status.Ok)
                        return status;
                }

                // The employee is deleted after the login and the case file have already been
                // removed.
                status = employee.Delete();
                if (status != Status.Ok)
                    return status;
                else
                {
                    //[USE MULTI-BD]Delete user on central db
                    if (status == Status.Ok && IsMultiDB && fullUserLogin != null && fullUserLogin.IsEnabled)
                    {
                        // Only a login that was stored and enabled is unregistered in
                        // multi-database mode, and the result of that call becomes the result of
                        // Delete.
                        status = BTAccount.Unregister(fullUserLogin, m_entityKey, m_multiBdContext);
                    }
                }

                return status;
            }, true, false);
        }

        #endregion

        public Boolean IsMultiDB
        {
            get { return m_multiBdContext != null; }
        }

        /// <summary>
        /// Each object counts as dirty only when both its own flag and its tracker's flag are set.
        /// For example, Data.IsDirty true with a clean tracker is not enough on the employee side.
        /// With no data attached it is never dirty.
        /// </summary>
        public override Boolean IsDirty
        {
            get
            {
                if (Data != null)
                    return (Data.IsDirty && Data.Tracker.IsDirty) || (UserLogin.IsDirty && UserLogin.Tracker.IsDirty);
                else
                    return false;
            }
        }

        private UserLogin m_userLogin;
        /// <summary>
        /// Looks up the login by the employee's actor id. Any non-Ok load status, not only "not
        /// found", produces a new unsaved login with a generated user code and every restriction
        /// level at None. It is stored only when Save runs with LoginCreated or CreateUserLogin.
        /// </summary>
        public UserLogin UserLogin
        {
            get
            {
                if (m_userLogin == null)
                {
                    m_userLogin = new UserLogin(Context);
                    if (m_userLogin.Load(new Criterion(CoreLoginEntity.UserLogin, UserLoginAttributes.ActorId, Employee.ActorId)) != Status.Ok)
                    {
                        m_userLogin.StartTracker();
                        m_userLogin.ActorId = Employee.ActorId;
                        // The generated code depends on IsMultiDB and is also copied into
                        // UserCode, so both fields start with the same value.
                        m_userLogin.UserName = BTUserLogin.FindNewUserCode(Employee.Actor, IsMultiDB, Context);
                        m_userLogin.UserCode = m_userLogin.UserName;
                        m_userLogin.Restriction = RestrictionLevel.None;
                        m_userLogin.RestrictionTimeSheet = RestrictionLevel.None;
                        m_userLogin.RestrictionEmployee = RestrictionLevel.None;
                        m_userLogin.RestrictionChat = RestrictionLevel.None;
                        m_userLogin.RestrictionActivity = RestrictionLevel.None;
                        m_userLogin.RestrictionStats = RestrictionLevel.None;
                        m_userLogin.RestrictionInfoBureau = RestrictionLevel.None;
                    }
                    // This also applies to a loaded login whose access type is empty, which then
                    // defaults to USER.
                    if (String.IsNullOrEmpty(m_userLogin.AccessTypeCode))
                        m_userLogin.AccessTypeCode = "USER";
                }
                return m_userLogin;
            }
            // Raising a notification with a null name asks bindings to refresh every property,
            // since almost all of them read the login.
            set
            {
                if (m_userLogin != value)
                {
                    m_userLogin = value;
                    NotifyPropertyChanged("UserLogin");
                    this.NotifyPropertyChanged(null);
                }
            }
        }

        /// <summary>
        /// The setter stores None when the access type does not offer or display this restriction.
        /// For example, if MattersAndActivities is missing from AvailableRestrictions, any
        /// requested level is saved as None. The getter reads through BTUserLogin.GetRestriction
        /// rather than the raw field.
        /// </summary>
        public RestrictionLevel Restriction
        {
            get { return BTUserLogin.GetRestriction(UserLogin, RestrictionType.MattersAndActivities); }
            set 
            {
                RestrictionMetaData rest = null;                
                AvailableRestrictions.TryGetValue(RestrictionType.MattersAndActivities, out rest);
                var restrictionLvl = (rest != null && rest.Display) ? value : RestrictionLevel.None;
                if (UserLogin.Restriction != restrictionLvl)
                {
                    UserLogin.Restriction = restrictionLvl; 
                    NotifyPropertyChanged("Restriction");
                }                
            }
        }

        /// <summary>
        /// Follows the same availability rule as Restriction, keyed on RestrictionType.TimeSheet.
        /// </summary>
        public RestrictionLevel RestrictionTimeSheet
        {
            get { return BTUserLogin.GetRestriction(UserLogin, RestrictionType.TimeSheet); }
            set 
            {
                RestrictionMetaData rest = null;
                AvailableRestrictions.TryGetValue(RestrictionType.TimeSheet, out rest);
                var restrictionLvl = (rest != null && rest.Display) ? value : RestrictionLevel.None;
                if (UserLogin.RestrictionTimeSheet != restrictionLvl)
                {
                    UserLogin.RestrictionTimeSheet = restrictionLvl;
                    NotifyPropertyChanged("RestrictionTimeSheet");
                }
            }
        }

        /// <summary>
        /// Follows the same availability rule as Restriction, keyed on RestrictionType.Activities.
        /// </summary>
        public RestrictionLevel RestrictionActivity
        {
            get { return BTUserLogin.GetRestriction(UserLogin, RestrictionType.Activities); }
            set
            {
                RestrictionMetaData rest = null;
                AvailableRestrictions.TryGetValue(RestrictionType.Activities, out rest);
                var restrictionLvl = (rest != null && rest.Display) ? value : RestrictionLevel.None;
                if (UserLogin.RestrictionActivity != restrictionLvl)
                {
                    UserLogin.RestrictionActivity = restrictionLvl;
                    NotifyPropertyChanged("RestrictionActivity");
                }
            }
        }

        /// <summary>
        /// Follows the same availability rule as Restriction, keyed on RestrictionType.Employees.
        /// </summary>
        public RestrictionLevel RestrictionEmployee
        {
            get { return BTUserLogin.GetRestriction(UserLogin, RestrictionType.Employees); }
            set
            {
                RestrictionMetaData rest = null;
                AvailableRestrictions.TryGetValue(RestrictionType.Employees, out rest);
                var restrictionLvl = (rest != null && rest.Display) ? value : RestrictionLevel.None;
                if (UserLogin.RestrictionEmployee != restrictionLvl)
                {
                    UserLogin.RestrictionEmployee = restrictionLvl;
                    NotifyPropertyChanged("RestrictionEmployee");
                }
            }
        }

        /// <summary>
        /// Follows the same availability rule as Restriction, keyed on RestrictionType.Offices.
        /// </summary>
        public RestrictionLevel RestrictionInfoBureau
        {
            get { return BTUserLogin.GetRestriction(UserLogin, RestrictionType.Offices); }
            set
            {
                RestrictionMetaData rest = null;
                AvailableRestrictions.TryGetValue(RestrictionType.Offices, out rest);
                var restrictionLvl = (rest != null && rest.Display) ? value : RestrictionLevel.None;
                if (UserLogin.RestrictionInfoBureau != restrictionLvl)
                {
                    UserLogin.RestrictionInfoBureau = restrictionLvl;
                    NotifyPropertyChanged("RestrictionInfoBureau");
                }
            }
        }

        /// <summary>
        /// Follows the same availability rule as Restriction, keyed on RestrictionType.Chat.
        /// </summary>
        public RestrictionLevel RestrictionChat
        {
            get { return BTUserLogin.GetRestriction(UserLogin, RestrictionType.Chat); }
            set
            {
                RestrictionMetaData rest = null;
                AvailableRestrictions.TryGetValue(RestrictionType.Chat, out rest);
                var restrictionLvl = (rest != null && rest.Display) ? value : RestrictionLevel.None;
                if (UserLogin.RestrictionChat != restrictionLvl)
                {
                    UserLogin.RestrictionChat = restrictionLvl;
                    NotifyPropertyChanged("RestrictionChat");
                }
            }
        }

        /// <summary>
        /// Follows the same availability rule as Restriction, keyed on
        /// RestrictionType.StatsRestriction.
        /// </summary>
        public RestrictionLevel RestrictionStats
        {
            get { return BTUserLogin.GetRestriction(UserLogin, RestrictionType.StatsRestriction); }
            set
            {
                RestrictionMetaData rest = null;
                AvailableRestrictions.TryGetValue(RestrictionType.StatsRestriction, out rest);
                var restrictionLvl = (rest != null && rest.Display) ? value : RestrictionLevel.None;
                if (UserLogin.RestrictionStats != restrictionLvl)
                {
                    UserLogin.RestrictionStats = restrictionLvl;
                    NotifyPropertyChanged("RestrictionStats");
                }
            }
        }

        /// <summary>
        /// The text depends on HasPasswordSet; NewPassword raises its change notification.
        /// </summary>
        public String EditPasswordTooltip
        {
            get
            {
                if (HasPasswordSet)
                    return ModelStrings.EditEmployeePassword;
                else
                    return ModelStrings.NewEmployeePassword;
            }
        }

        public bool PasswordIsRequired
        {
            get
            {
                return m_PasswordIsRequired;
            }

            set
            {
                if (m_PasswordIsRequired != value)
                {
                    m_PasswordIsRequired = value;
                    NotifyPropertyChanged("PasswordIsRequired");
                }
            }
        }

        /// <summary>
        /// Checked by ValidateStartDate against the current time and against End.
        /// </summary>
        public DateTime? Start
        {
            get { return Employee.Start; }
            set
            {
                if (Employee.Start != value)
                {
                    Employee.Start = value;
                    NotifyPropertyChanged("Start");
                }
            }
        }

        /// <summary>
        /// Checked by ValidateEndDate, which rejects a future date or any end date while access
        /// control is on.
        /// </summary>
        public DateTime? End
        {
            get { return Employee.End; }
            set
            {
                if (Employee.End != value)
                {
                    Employee.End = value;
                    NotifyPropertyChanged("End");
                }
            }
        }

        public Decimal? HourlyRate
        {
            get { return Employee.HourlyRate; }
            set
            {
                if (Employee.HourlyRate != value)
                {
                    Employee.HourlyRate = value;
                    NotifyPropertyChanged("HourlyRate");
                }
            }
        }

        /// <summary>
        /// A null value counts as zero in ValidateWeeklyTime, so only negative values are rejected.
        /// </summary>
        public Decimal? WeeklyTime
        {
            get { return Employee.WeeklyTime; }
            set
            {
                if (Employee.WeeklyTime != value)
                {
                    Employee.WeeklyTime = value;
                    NotifyPropertyChanged("WeeklyTime");
                }
            }
        }

        /// <summary>
        /// Read from the actor on first access and cached. The setter sets both the data flag and
        /// the tracker flag, because IsDirty needs both before the form treats the employee as
        /// changed.
        /// </summary>
        public string Initials
        {
            get
            {
                if (m_Initials == null && Actor != null)
                {
                    m_Initials = JDFieldHelper.GetInitial(Actor);
                }
                return m_Initials;
            }

            set
            {
                if (m_Initials != value)
                {
                    m_Initials = value;
                    NotifyPropertyChanged("Initials");
                    Data.IsDirty = true;
                    Data.Tracker.IsDirty = true;
                    NotifyPropertyChanged("IsDirty");
                }
            }
        }

        public String Color
        {
            get { return Employee.Color; }
            set
            {
                if (Employee.Color != value)
                {
                    Employee.Color = value;
                    NotifyPropertyChanged("Color");
                }
            }
        }

        public Boolean AllowTempPasswordLogin
        {
            get { return UserLogin.AllowTempPasswordLogin; }
            set
            {
                if (UserLogin.AllowTempPasswordLogin != value)
                {
                    UserLogin.AllowTempPasswordLogin = value;
                    NotifyPropertyChanged("AllowTempPasswordLogin");
                }
            }
        }

        /// <summary>
        /// The login id is taken when the model is first built. Save assigns it again, since a new
        /// login only gets its id when it is saved.
        /// </summary>
        public ConsignoUserSettingsModel ConsignoSettings
        {
            get
            {
                if (m_ConsignoSettings == null)
                {
                    ConsignoModule consignoModule = ConsignoModule.GetConsignoModule(Context);
                    m_ConsignoSettings = new ConsignoUserSettingsModel(UserLogin.Id, consignoModule);
                }
                return m_ConsignoSettings;
            }
        }

        #region Méthodes abstraites et méthodes virtuelles

        /// <summary>
        /// A null property name refreshes every binding after new data is attached.
        /// </summary>
        protected override void AttachData()
        {
            base.AttachData();
            this.NotifyPropertyChanged(null);
        }

        /// <summary>
        /// Clears the lazy caches and the entered passwords so that the next access rebuilds them
        /// from the newly attached data.
        /// </summary>
        protected override void DetachData()
        {
            base.DetachData();
            m_userLogin = null;
            m_profiles = null;
            m_colleagues = null;
            m_Tarifs = null;
            m_classifications = null;
            m_oldPassword = null;
            m_newPassword = null;
            m_newPassword = null;
            m_confirmNewPassword = null;
            m_AvailableRestrictions = null;
            m_Initials = null;
        }

        /// <summary>
        /// The employee's own messages come first, then one entry per child collection, each
        /// indented with a bullet.
        /// </summary>
        protected override void FillErrorMsg(List<String> errors, Int32 errorLevel = 0)
        {
            String indent = "      • ";
            base.FillErrorMsg(errors, errorLevel);

            errors.Add(this.Profiles.GetCollectionErrorMsg(this.Profiles.Name, indent, errorLevel));
            errors.Add(this.Colleagues.GetCollectionErrorMsg(this.Colleagues.Name, indent, errorLevel));
            errors.Add(this.Tarifs.GetCollectionErrorMsg(this.Tarifs.Name, indent, errorLevel));
            errors.Add(this.Classifications.GetCollectionErrorMsg(this.Classifications.Name, indent, errorLevel));
            errors.Add(ValidableObjectModel.GetCollectionErrorMsg(this.IdNumbers, CoreStrings.IdCollectionTitle, indent, errorLevel));
        }

        /// <summary>
        /// Ajoute les methodes de validation dans le validation manager. 
        /// L'execution de cettte methode est faite par Save() mais il peut arriver aussi que ce soit utile de l'executer
        /// en mode cocier pour (entre autres) determiné si l'objet courant est valide pour la sauvegarde => IsDirty de BOME
        /// </summary>
        protected override void InitializeValidationManager()
        {
            // Each validator is tied to the property name whose binding shows its message.
            ValidationManager.Register("ActorId", this.ValidateActor);
            ValidationManager.Register("UserCode", this.ValidateUserCode);
            ValidationManager.Register("Profiles", this.ValidateProfiles);
            ValidationManager.Register("InfoBureauId", this.ValidateInfoBureau);
            ValidationManager.Register("NewPassword", this.ValidatePassword);
            ValidationManager.Register("AccessTypeCode", this.ValidateAccessTypeCode);
            ValidationManager.Register("Identifiant", this.ValidateIdentifiant);
            // The old and confirm password checks exist only if a new password was entered before
            // this method runs. The old password is required only when a password is already
            // stored.
            if (!string.IsNullOrEmpty(m_newPassword))
            {
                if (HasPasswordSet)
                    ValidationManager.Register("OldPassword", this.ValidateOldPassword);
                ValidationManager.Register("ConfirmNewPassword", this.ValidateConfirmNewPassword);
            }
            ValidationManager.Register("Start", this.ValidateStartDate);
            ValidationManager.Register("End", this.ValidateEndDate);
            ValidationManager.Register("WeeklyTime", this.ValidateWeeklyTime);
        }

        /// <summary>
        /// Every part is checked even after a failure (&amp;= does not short-circuit), so each
        /// collection builds its own error messages for FillErrorMsg.
        /// </summary>
        public override Boolean IsValid()
        {
            Boolean validToSave = base.IsValid();

            validToSave &= this.UserLogin.IsValid();

            if (!this.Profiles.IsValid())
            {
                validToSave = false;
            }

            if (!this.Classifications.IsValid())
            {
                validToSave = false;
            }

            if (!this.Colleagues.IsValid())
            {
                validToSave = false;
            }

            if (!this.Tarifs.IsValid())
            {
                validToSave = false;
            }

            if (!this.IdNumbers.IsValid())
            {
                validToSave = false;
            }

            return validToSave;
        }

        /// <summary>
        /// Returns null when the attached data is not an Employee.
        /// </summary>
        protected Employee Employee { get { return this.Data as Employee; } }

        /// <summary>
        /// A future start date is reported first. Otherwise a start later than End is reported; for
        /// example, a start on the 10th with an end on the 5th fails.
        /// </summary>
        private void ValidateStartDate(ValidationResult result)
        {
            if (Start != null)
            {
                if (Start.Value > DateTime.Now)
                {
                    result.ErrorMessage = CoreStrings.ErrorStartDateGreaterThanNow;
                }
                else if (End != null && Start.Value > End.Value)
                {
                    result.ErrorMessage = CoreStrings.ErrorStartDateGreaterThanEnd;
                }
            }
        }

        /// <summary>
        /// A future end date is reported first. Otherwise any end date is rejected while the login
        /// is enabled, so access must be turned off before an end date is set.
        /// </summary>
        private void ValidateEndDate(ValidationResult result)
        {
            if (End != null)
            {
                if (End.Value > DateTime.Now)
                {
                    result.ErrorMessage = CoreStrings.ErrorEndDateGreaterThanNow;
                }
                else if (HasAccessControl)
                {
                    result.ErrorMessage = LicensingStrings.Err_CannotSetEndDateWhenUserHasAccessControl;
                }
            }
        }

        private void ValidateWeeklyTime(ValidationResult result)
        {
            if (WeeklyTime.GetValueOrDefault(0) < 0)
            {
                result.ErrorMessage = LicensingStrings.WeeklyTimeErr;
            }
        }

        /// <summary>
        /// An empty old password passes here, so only a wrong non-empty entry is reported.
        /// </summary>
        private void ValidateOldPassword(ValidationResult result) 
        {
            if (!String.IsNullOrEmpty(m_oldPassword) && !UserLogin.IsCurrentPassword(m_oldPassword))
            {
                result.ErrorMessage = LicensingStrings.Txt_Pwd2NoMatch;
            }
        }

        /// <summary>
        /// Plain string equality: two null values match, and a mismatch only differing in case
        /// fails.
        /// </summary>
        private void ValidateConfirmNewPassword(ValidationResult result)
        {
            if (m_newPassword != m_confirmNewPassword)
            {
                result.ErrorMessage = LicensingStrings.Txt_Pwd2NoMatch;
            }
        }

        /// <summary>
        /// Checks the stored encrypted password rather than the entered one, so it fails only when
        /// a password is required and none is stored.
        /// </summary>
        private void ValidatePassword(ValidationResult result)
        {
            if (PasswordIsRequired &&
                (this.UserLogin.EncryptedPassword == null || this.UserLogin.EncryptedPassword.Length == 0))
            {
                result.ErrorMessage = LicensingStrings.PwdRequired;
            }
        }

        /// <summary>
        /// Runs the employee's own InfoBureauId validator and copies its level and message onto
        /// this model's result.
        /// </summary>
        private void ValidateInfoBureau(ValidationResult result)
        {
            if (!this.Employee.ValidationManager.Validate("InfoBureauId"))
            {
                ValidationResult validationResult = this.Employee.ValidationManager.GetValidationResult("InfoBureauId");
                result.ErrorLevel = validationResult.ErrorLevel;
                result.ErrorMessage = validationResult.ErrorMessage;
            }
        }

        /// <summary>
        /// Applies only when a login exists or is requested; a login needs at least one profile
        /// before its roles are checked.
        /// </summary>
        private void ValidateProfiles(ValidationResult result)
        {
            if (LoginCreated || CreateUserLogin)
            {
                if (!this.Profiles.Any())
                    result.ErrorMessage = CoreStrings.ProfilesRequired;
                else
                    UserLogin.ValidateRoles(result);
            }
        }

        /// <summary>
        /// In multi-database mode the user code must look like an email address. ValidateUserName
        /// runs afterwards and may replace that message.
        /// </summary>
        private void ValidateUserCode(ValidationResult result)
        {
            UserLogin userLogin = this.UserLogin;
            if (LoginCreated || CreateUserLogin)
            {
                if (IsMultiDB && !MailHelper.IsValidAddressFormat(userLogin.UserName))
                {
                    result.ErrorMessage = CoreStrings.ErrorEmailAddressFormat;
                }
                userLogin.ValidateUserName(result);
            }
        }

        /// <summary>
        /// A missing actor is reported first. For a new employee (Id 0), any existing employee
        /// already tied to the same actor is a conflict.
        /// </summary>
        private void ValidateActor(ValidationResult result)
        {
            if (this.ActorId == 0)
            {
                result.ErrorMessage = CoreStrings.ErrorEmployeeNoActor;
            }
            else if (this.Id == 0 && new EmployeeCollection(Context).QueryCount(new Criterion(BusinessEntity.Employee, EmployeeAttributes.ActorId, this.ActorId)) > 0)
            {
                result.ErrorMessage = CoreStrings.ErrorEmployeeActorExists;
            }
        }

        /// <summary>
        /// The comparison ignores case and excludes this login's own id, so re-saving an unchanged
        /// identifiant passes.
        /// </summary>
        private void ValidateIdentifiant(ValidationResult result)
        {
            if (!string.IsNullOrEmpty(Identifiant))
            {
                UserLoginCollection userCol = new UserLoginCollection(Context);
                Criteria c = new Criteria();
                if (UserLogin != null)
                    c.Add(new Criterion(CoreLoginEntity.UserLogin, StandardAttributes.Id, UserLogin.Id, Criterion.Operators.Different));
                c.Add(new Criterion(CoreLoginEntity.UserLogin, UserLoginAttributes.Identifiant, Identifiant, Criterion.Operators.EqualIgnoreCase));
                if (userCol.QueryCount(c) > 0)
                {
                    result.ErrorMessage = CoreStrings.IdentifierInUse;
                }
            }
        }

        /// <summary>
        /// Counts other logins with the same access type, excluding this one. For example, with 5
        /// allowed and 5 others already present the check fails; with 4 others it passes. The check
        /// applies only to access types that limit creation.
        /// </summary>
        private void ValidateAccessTypeCode(ValidationResult result)
        {
            UserLogin userLogin = this.UserLogin;
            if (LoginCreated || CreateUserLogin)
            {
                ILicencingValidator licensingValidator = Context["LicencingValidator"] as ILicencingValidator;
                if (licensingValidator != null)
                {
                    IEnumerable<AccessType> accessTypes = licensingValidator.GetAccessTypeDefinitions();

                    if (accessTypes != null)
                    {
                        AccessType accessType = accessTypes.FirstOrDefault(x => x.Code == this.AccessTypeCode);
                        if (accessType != null && accessType.LimitAccessCreation)
                        {
                            Int32 maxAccessCount = licensingValidator.GetAllowedCount(this.AccessTypeCode, false);
                            Criteria c = new Criteria();
                            c.Add(new Criterion(CoreLoginEntity.UserLogin, UserLoginAttributes.AccessTypeCode, this.AccessTypeCode, Criterion.Operators.Equal));
                            c.Add(new Criterion(CoreLoginEntity.UserLogin, StandardAttributes.Id, userLogin.Id, Criterion.Operators.Different));
                            if (new UserLoginCollection(Context).QueryCount(c) >= maxAccessCount)
                            {
                                result.ErrorMessage = CoreStrings.ErrorMaxAccessTypeReached;
                            }
                        }
                    }
                }
            }
        }

        #endregion

    }
}
