/*
 * Wraps an Actor business object together with its login record so that one model can edit,
 * validate, save and delete both. UserLogin is loaded lazily by actor id, or built with
 * full-access defaults when no login exists, and most public properties read and write through it
 * while raising change notifications. Restriction setters consult AvailableRestrictions, which
 * comes from the licensing validator's access-type definitions and is reset whenever
 * AccessTypeCode changes or the data detaches. Save and Delete each run inside one storage
 * transaction, and when a second context was supplied they also register or unregister the account
 * there.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Licensing;
using OBVATO.Core;
using OBVATO.Core.Licensing.MetaData;
using OBVATO.Core.Types;
using OBVATO.Utilities.Helpers;
using OBVATO.Core.MultiEntities;
using OBVATO.Core.MultiEntities.BusinessTools;
using OBVATO.Consigno;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;
using static OBVATO.Core.Storage.DbStorage;
using OBVATO.Web.CoreContext;
using OBVATO.Utilities;


namespace OBVATO.Business.Model
{
    /// <summary>
    /// Bridges the actor record and its UserLogin; the lazy caches below are per attached actor and
    /// are dropped in DetachData.
    /// </summary>
    public class ActorAccessModel : BusinessObjectModel
    {
        /// <summary>
        /// Null means "not built yet": the AvailableRestrictions getter rebuilds it on the next
        /// read, and the AccessTypeCode setter and DetachData set it back to null.
        /// </summary>
        private Dictionary<RestrictionType, RestrictionMetaData> m_AvailableRestrictions;

        private Employee m_AccessEmployee;
        /// <summary>
        /// Not stored on the login; only ValidatePassword reads it, to demand an already stored
        /// encrypted password.
        /// </summary>
        private bool m_PasswordIsRequired;
        private ConsignoUserSettingsModel m_ConsignoSettings;

        /// <summary>
        /// Created on first read of UserLogin; DetachData nulls it so the next read loads the login
        /// of the newly attached actor.
        /// </summary>
        private UserLogin m_userLogin;

        private ProfileCollectionModel m_profiles;

        /// <summary>
        /// These three password fields live only in the model for validation; their setters skip
        /// null or empty input, so a blank entry never erases a value typed earlier.
        /// </summary>
        private string m_oldPassword;
        private string m_newPassword;
        private string m_confirmNewPassword;

        /// <summary>
        /// Non-null only through the four-argument constructor; its presence is what IsMultiDB
        /// reports and what enables account registration in Save and Delete.
        /// </summary>
        private Context m_multiBdContext;

        private string m_activationUrl;
        private string m_entityKey;

        private IEnumerable<KeyValuePair<int, string>> m_ColleaguesInfoBureaux;
        private List<int> m_RestrictedToInfoBureaux;

        /// <summary>
        /// Set to true only when HasAccessControl actually changes value; Save reads it to decide
        /// whether to register or unregister the account.
        /// </summary>
        private bool m_HasAccessControlChanged;

        public ActorAccessModel(Actor actor)
            : base(actor)
        {
        }

        public ActorAccessModel(Actor actor, string activationUrl, string entityKey, Context multiBdContext)
            : base(actor)
        {
            // Debug.Assert is active only in debug builds; in a release build a null context is
            // accepted and the model then reports IsMultiDB as false.
            Debug.Assert(multiBdContext != null, "multiBdContext must not be null");

            m_activationUrl = activationUrl;
            m_entityKey = entityKey;
            m_multiBdContext = multiBdContext;
        }

        /// <summary>
        /// Copies the reference actor's access settings only when this login is new; an existing
        /// login keeps its own values, but CopyFromActorId is still recorded, so Save will still
        /// copy user settings.
        /// </summary>
        public void InitializeCopyFromActorId(int copyFromActorId)
        {
            CopyFromActorId = copyFromActorId;
            if (UserLogin.IsNew)
            {
                var refUserlogin = new UserLogin(Context);
                if (refUserlogin.Load(new Criterion(CoreLoginEntity.UserLogin, UserLoginAttributes.ActorId, copyFromActorId)) == Status.OK)
                {
                    // Assigned through the property, not the field, so a change also sets
                    // m_HasAccessControlChanged and a later Save in a multi-database setup will
                    // register the account.
                    HasAccessControl = refUserlogin.IsEnabled;
                    UserLogin.Restriction = refUserlogin.Restriction;
                    UserLogin.RestrictionActivity = refUserlogin.RestrictionActivity;
                    UserLogin.RestrictionBureauIds = refUserlogin.RestrictionBureauIds;
                    UserLogin.RestrictionChat = refUserlogin.RestrictionChat;
                    UserLogin.RestrictionEmployee = refUserlogin.RestrictionEmployee;
                    UserLogin.RestrictionInfoBureau = refUserlogin.RestrictionInfoBureau;
                    UserLogin.RestrictionStats = refUserlogin.RestrictionStats;
                    UserLogin.RestrictionTimeSheet = refUserlogin.RestrictionTimeSheet;
                    // The target's RoleLinks is filled with CopyFrom instead of replacing the
                    // collection object.
                    UserLogin.RoleLinks.CopyFrom(refUserlogin.RoleLinks);
                }
            }
        }

        /// <summary>
        /// Zero means there is no source actor; any other value makes Save copy settings, dashboard
        /// links and steno from that actor's login.
        /// </summary>
        public int CopyFromActorId { get; set; }

        public override Status Load()
        {
            var res = base.Load();
            // Consigno settings are loaded only for a login that already has an id; a new login
            // has no stored settings to read.
            if (res == Status.OK && UserLogin != null && UserLogin.Id != 0)
            {
                ConsignoSettings.LoadSettings();
            }

            return res;
        }

        public override Status Save()
        {
            // Starts as Error and is overwritten inside the lambda; the method returns this
            // captured variable, not the value returned by Transaction.
            var status = Status.Error;
            // Captured once so that every step in the transaction works on the same login
            // instance.
            var userLogin = UserLogin;

            Context.Storage.Transaction(() =>
            {
                // The actor is saved first because the login's ActorId is then taken from Data.Id,
                // which a new actor needs a save to obtain.
                status = base.Save();

                if (status == Status.OK)
                {
                    userLogin.ActorId = Data.Id;
                    status = userLogin.Save();
                }

                // Account registration happens only with a second context and only when access
                // control was toggled; for example, enabling access registers the account, while
                // disabling it on a login that is not new unregisters it.
                if (status == Status.OK
                    //Si c'est multi bd il faut update le compte 
                    && m_multiBdContext != null
                    //On essaie untreigstrer seulement si il y a un changement de Access Contrôle
                    && m_HasAccessControlChanged)
                {
                    if (userLogin.IsEnabled)
                    {
                        status = BTAccount.Register(UserLogin, m_activationUrl, m_entityKey, m_multiBdContext);
                        // An account already present in another context counts as success, so the
                        // transaction goes on.
                        if (status == Status.UserAlreadyExistsInAnotherContextWarning)
                            status = Status.OK;
                    }
                    else if (!userLogin.IsNew)
                    {
                        status = BTAccount.Unregister(UserLogin, m_entityKey, m_multiBdContext);
                    }
                }

                // These steps run whatever status holds; the login id is assigned here because a
                // new login may only receive its id from the userLogin.Save call above.
                ConsignoSettings.UserLoginId = userLogin.Id;
                ConsignoSettings.SaveSettings();

				CopyUserSettings(userLogin);

                return status;
            }, true, false);

            return status;
        }

		/// <summary>
		/// Loads the source actor's login by CopyFromActorId; if that load fails nothing is copied.
		/// Settings and dashboard links are copied by login id, while steno is copied by actor id.
		/// </summary>
		private void CopyUserSettings(UserLogin toUserLogin)
		{
			// Copier les settings du modele dupliqué
			if (CopyFromActorId != 0)
			{
				var fromUserLogin = new UserLogin(Context);
				if (fromUserLogin.Load(new Criterion(CoreLoginEntity.UserLogin, UserLoginAttributes.ActorId, CopyFromActorId)) == Status.OK)
				{
					BTUserSettings.CopyUserSettings(fromUserLogin.Id, toUserLogin.Id, Context);

					BTDashboardItemLink.CopyDashboardItemLinks(fromUserLogin.Id, toUserLogin.Id, Context);

					BTSteno.CopyActorSteno(fromUserLogin.ActorId, toUserLogin.ActorId, Context);
				}
			}
		}

		public bool IsMultiDB
        {
            // True exactly when the four-argument constructor received a non-null context.
            get { return m_multiBdContext != null; }
        }

        public bool HasAccessControl
        {
            get
            {
                return UserLogin.IsEnabled;
            }
            set
            {
                // Only a real change marks the flag, so assigning the current value does not
                // trigger registration on Save.
                if (UserLogin.IsEnabled != value)
                {
                    m_HasAccessControlChanged = true;

                    UserLogin.IsEnabled = value;
                    NotifyPropertyChanged("HasAccessControl");
                }
            }
        }

        public string Identifiant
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
        /// Exposes UserLogin.UserName, not UserLogin.UserCode; the "UserCode" validator below
        /// therefore checks UserName.
        /// </summary>
        public string UserCode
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

        public string AccessTypeCode
        {
            get { return UserLogin.AccessTypeCode; }
            set
            {
                if (UserLogin.AccessTypeCode != value)
                {
                    UserLogin.AccessTypeCode = value;

                    // Dropping the cache makes the next read rebuild restrictions for the new
                    // access type; both notifications let the view re-read the code and the
                    // restriction list.
                    m_AvailableRestrictions = null;

                    NotifyPropertyChanged("AccessTypeCode");
                    NotifyPropertyChanged("AvailableRestrictions");
                }
            }
        }

        // 1) retourne la liste des restrictions applicable selon le type d'accees
        public Dictionary<RestrictionType, RestrictionMetaData> AvailableRestrictions
        {
            get
            {
                // Built once per cache lifetime; later reads return the stored dictionary until
                // something sets it back to null.
                if (m_AvailableRestrictions == null)
                {
                    m_AvailableRestrictions = new Dictionary<RestrictionType, RestrictionMetaData>();

                    try
                    {
                        var accessTypeRestrictions = (Context["LicencingValidator"] as ILicencingValidator);
                        // Without a validator in the context the empty dictionary stays cached, so
                        // every restriction setter finds no metadata and stores EditAll.
                        if (accessTypeRestrictions == null)
                            return m_AvailableRestrictions;

                        var accessTypes = accessTypeRestrictions.GetAccessTypeDefinitions();

                        if (accessTypes != null && !string.IsNullOrEmpty(AccessTypeCode))
                        {
                            // The first definition whose code matches wins; later entries with the
                            // same code are ignored.
                            var restricitons = accessTypes.FirstOrDefault(x => x.Code == AccessTypeCode);
                            if (restricitons != null && restricitons.Definition != null && restricitons.Definition.Restrictions != null)
                            {
                                // ToDictionary throws if two metadata entries share a Type; the
                                // catch below swallows it and the empty dictionary assigned above
                                // stays cached.
                                m_AvailableRestrictions = ((IEnumerable<RestrictionMetaData>)restricitons.Definition.Restrictions).ToDictionary(x => x.Type);
                            }
                            else
                            {
                                // An unknown access type code, or a definition without
                                // restrictions, yields every RestrictionType with Display true and
                                // Level None, so every restriction setter accepts any value.
                                m_AvailableRestrictions = Enum.GetValues(typeof(RestrictionType)).Cast<RestrictionType>().Select(x => new RestrictionMetaData { Type = x, Display = true, Level = RestrictionLevel.None }).ToDictionary(x => x.Type);
                            }
                        }
                        else
                        {
                            // The same all-visible fallback applies when no definitions are
                            // returned or the access type code is blank.
                            m_AvailableRestrictions = Enum.GetValues(typeof(RestrictionType)).Cast<RestrictionType>().Select(x => new RestrictionMetaData { Type = x, Display = true, Level = RestrictionLevel.None }).ToDictionary(x => x.Type);
                        }
                    }
                    catch (Exception)
                    {

                    }
                }

                return m_AvailableRestrictions;
            }
        }

        public ProfileCollectionModel Profiles
        {
            get
            {
                if (m_profiles == null)
                {
                    // Wraps the login's RoleLinks; built once and reset in DetachData.
                    m_profiles = new ProfileCollectionModel(UserLogin.RoleLinks);
                }

                return m_profiles;
            }
        }

        public bool HasPasswordSet
        {
            get
            {
				if(UserLogin == null)
					return false;

				// Looks only at the stored encrypted password: null or zero length means no
				// password is set.
				return !(UserLogin.EncryptedPassword == null || UserLogin.EncryptedPassword.Length == 0);
            }
        }

        public string OldPassword
        {
            set
            {
                // Kept only for ValidateOldPassword; nothing is written to the login.
                if (!string.IsNullOrEmpty(value))
                {
                    m_oldPassword = value;
                }
            }
        }

        public string NewPassword
        {
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    // The login receives the new password immediately, while the copy in
                    // m_newPassword drives the confirm and old-password validators; the tooltip
                    // notification lets the view refresh its text.
                    UserLogin.Password = value;
                    m_newPassword = value;
                    NotifyPropertyChanged("EditPasswordTooltip");
                }
            }
        }

        public string ConfirmNewPassword
        {
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    // Compared with m_newPassword by ValidateConfirmNewPassword.
                    m_confirmNewPassword = value;
                }
            }
        }

        public IEnumerable<KeyValuePair<int, string>> ColleaguesInfoBureaux
        {
            get
            {
                // Stays null while there is no employee or no colleague bureau ids, so the lookup
                // is retried on every read until it succeeds.
                if (m_ColleaguesInfoBureaux == null && AccessEmployee != null)
                {
                    IEnumerable<int> colleaguesBureauIds = AccessEmployee.GetColleaguesBureauIds();

                    if (colleaguesBureauIds != null)
                    {
                        var infoBureaux = new InfoBureauCollection(Context);
                        infoBureaux.Load();

                        // Loads all info bureaux, then keeps only the colleagues' bureau ids,
                        // materialized as id and Identifiant pairs.
                        m_ColleaguesInfoBureaux = infoBureaux
                                                                    .Where(x => colleaguesBureauIds.Contains(x.Id))
                                                                    .Select(x => new KeyValuePair<int, string>(x.Id, x.Identifiant))
                                                                    .ToArray();
                    }
                }

                return m_ColleaguesInfoBureaux;
            }
        }

        public int InfoBureauId
        {
            get
            {
                // Zero when no employee is found; the RestrictionInfoBureau getter treats zero as
                // "no bureau".
                if (AccessEmployee != null)
                    return AccessEmployee.InfoBureauId;

                return 0;
            }
        }

        protected Employee AccessEmployee
        {
            get
            {
                // Loaded only for a persisted actor and cached once found; while the result is
                // null the lookup repeats on each read.
                if (m_AccessEmployee == null
                        && !IsNew
                        && Actor != null)
                {
                    m_AccessEmployee = Actor.GetEmployee(Context, false);
                }

                return m_AccessEmployee;
            }
        }

        public List<int> RestrictedToInfoBureaux
        {
            get
            {
                // The available bureaux are queried on every read; with zero or one bureau the
                // getter returns whatever is cached, initially null.
                var allBureaux = BTInfoBureau.GetAvailableInfoBureaux(Context).ToList();

                // Le contrôle n'est pas affiché s'il n'y a pas au moins 2 bureaux.
                if (m_RestrictedToInfoBureaux == null
                        && allBureaux.Count() > 1)
                {
                    if (UserLogin.RestrictionBureauIds != null)
                        m_RestrictedToInfoBureaux = new List<int>(UserLogin.RestrictionBureauIds);

                    // A null or empty stored list means "no restriction", shown as all bureaux
                    // selected; with three bureaux and no stored ids the getter returns all three
                    // keys.
                    if (m_RestrictedToInfoBureaux == null
                            || m_RestrictedToInfoBureaux.Count() == 0)
                        m_RestrictedToInfoBureaux = allBureaux.Select(x => x.Key).ToList();
                }

                return m_RestrictedToInfoBureaux;
            }
            set
            {
                var allBureaux = BTInfoBureau.GetAvailableInfoBureaux(Context).ToList();
                // With zero or one bureau the assignment is ignored entirely.
                if (allBureaux.Count() > 1)
                {
                    m_RestrictedToInfoBureaux = value;

                    // Only the counts are compared: choosing 3 of 3 bureaux stores null
                    // (unrestricted) on the login, while 2 of 3 stores those two ids.
                    if (value != null && value.Count() == allBureaux.Count())
                        UserLogin.RestrictionBureauIds = null;
                    else
                        UserLogin.RestrictionBureauIds = value != null ? value.ToArray() : null;
                }
            }
        }

        public override Status Delete()
        {
            var userLogin = UserLogin;

            return Context.Storage.Transaction(() =>
            {
                var res = Status.OK;

                UserLogin userLoginToDelete = null;

                //Supprimer le userlogin (interne)
                if (userLogin.Id > 0)
                {
                    // sauvegarder les infos d'usagés avant que ceux-ci soient supprimés
                    userLoginToDelete = Singleton<UserLoginCreator>.Instance.Create(userLogin.Id, Context);

                    // If the login may not be deleted, the lambda returns UserLoginDeleteError
                    // before deleting anything.
                    if (!BTUserLogin.CanDeleteUserLogin(userLogin.Id, Context))
                        return Status.UserLoginDeleteError;

                    res = userLogin.Delete();
                    if (res != Status.OK)
                        return res;
                }

                //Supprimer dans la BD globale si on est en multi db
                if (res == Status.OK && IsMultiDB && userLoginToDelete != null && userLoginToDelete.IsEnabled)
                {
                    res = BTAccount.Unregister(userLoginToDelete, m_entityKey, m_multiBdContext);
                }

                return res;
            }, true, false);
        }
        public override bool IsDirty
        {
            get
            {
                // Each object must report both IsDirty and Tracker.IsDirty to count as changed;
                // with no Data the model is never dirty.
                return
                        Data != null ? (Data.IsDirty && Data.Tracker.IsDirty)
                                            || (UserLogin.IsDirty && UserLogin.Tracker.IsDirty) : false;
            }
        }

        public UserLogin UserLogin
        {
            get
            {
                if (m_userLogin == null)
                {
                    m_userLogin = new UserLogin(Context);

                    // Requires Actor to be non-null; when no login exists for the actor, a new one
                    // is built with its tracker started before the defaults below are assigned.
                    if (m_userLogin.Load(new Criterion(CoreLoginEntity.UserLogin, UserLoginAttributes.ActorId, Actor.Id)) != Status.OK)//Si l'usager n'existe pas on crèe un nouveau
                    {
                        m_userLogin.StartTracker();
                        m_userLogin.ActorId = Actor.Id;
                        // The generated user name is also used as UserCode, and every restriction
                        // defaults to EditAll, so a new login starts with full access.
                        m_userLogin.UserName = BTUserLogin.FindNewUserCode(Actor, IsMultiDB, Context);
                        m_userLogin.UserCode = m_userLogin.UserName;
                        m_userLogin.Restriction = RestrictionLevel.EditAll;
                        m_userLogin.RestrictionTimeSheet = RestrictionLevel.EditAll;
                        m_userLogin.RestrictionEmployee = RestrictionLevel.EditAll;
                        m_userLogin.RestrictionChat = RestrictionLevel.EditAll;
                        m_userLogin.RestrictionActivity = RestrictionLevel.EditAll;
                        m_userLogin.RestrictionStats = RestrictionLevel.EditAll;
                        m_userLogin.RestrictionInfoBureau = RestrictionLevel.EditAll;
                    }

                    // Applies to loaded logins too: any login with an empty access type code is
                    // given "USER".
                    if (string.IsNullOrEmpty(m_userLogin.AccessTypeCode))
                    {
                        m_userLogin.AccessTypeCode = "USER";
                    }
                }
                return m_userLogin;
            }
        }

        public RestrictionLevel Restriction
        {
            // Reads through GetRestriction rather than the raw field.
            get { return UserLogin.GetRestriction(RestrictionType.MattersAndActivities); }
            set
            {
                RestrictionMetaData restriction = null;
                AvailableRestrictions.TryGetValue(RestrictionType.MattersAndActivities, out restriction);
                // Each restriction setter works this way: the value is kept only when metadata for
                // its type exists and Display is true; otherwise EditAll is stored, so setting
                // NoAccess on a hidden restriction stores EditAll.
                var level = (restriction != null && restriction.Display) ? value : RestrictionLevel.EditAll;

                if (UserLogin.Restriction != level)
                {
                    UserLogin.Restriction = level;
                    NotifyPropertyChanged("Restriction");
                }
            }
        }

        public RestrictionLevel RestrictionTimeSheet
        {
            get { return UserLogin.GetRestriction(RestrictionType.TimeSheet); }
            set
            {
                RestrictionMetaData restriction = null;
                AvailableRestrictions.TryGetValue(RestrictionType.TimeSheet, out restriction);
                var level = (restriction != null && restriction.Display) ? value : RestrictionLevel.EditAll;

                if (UserLogin.RestrictionTimeSheet != level)
                {
                    UserLogin.RestrictionTimeSheet = level;
                    NotifyPropertyChanged("RestrictionTimeSheet");
                }
            }
        }

        public RestrictionLevel RestrictionActivity
        {
            get { return UserLogin.GetRestriction(RestrictionType.Activities); }
            set
            {
                RestrictionMetaData restriction = null;
                AvailableRestrictions.TryGetValue(RestrictionType.Activities, out restriction);
                var level = (restriction != null && restriction.Display) ? value : RestrictionLevel.EditAll;

                if (UserLogin.RestrictionActivity != level)
                {
                    UserLogin.RestrictionActivity = level;
                    NotifyPropertyChanged("RestrictionActivity");
                }
            }
        }

        public RestrictionLevel RestrictionEmployee
        {
            get { return UserLogin.GetRestriction(RestrictionType.Employees); }
            set
            {
                RestrictionMetaData restriction = null;
                AvailableRestrictions.TryGetValue(RestrictionType.Employees, out restriction);
                var level = (restriction != null && restriction.Display) ? value : RestrictionLevel.EditAll;

                if (UserLogin.RestrictionEmployee != level)
                {
                    UserLogin.RestrictionEmployee = level;
                    NotifyPropertyChanged("RestrictionEmployee");
                }
            }
        }

        public RestrictionLevel RestrictionInfoBureau
        {
            get
            {
                var level = UserLogin.GetRestriction(RestrictionType.Offices);

                // Only the reported value becomes NoAccess; the stored restriction is left as is
                // and the setter still writes to it.
                if (InfoBureauId == 0) // Employé n'appartient pas à un bureau
                {
                    level = RestrictionLevel.NoAccess;
                }
                return level;
            }
            set
            {
                RestrictionMetaData restriction = null;
                AvailableRestrictions.TryGetValue(RestrictionType.Offices, out restriction);
                var level = (restriction != null && restriction.Display) ? value : RestrictionLevel.EditAll;

                if (UserLogin.RestrictionInfoBureau != level)
                {
                    UserLogin.RestrictionInfoBureau = level;
                    NotifyPropertyChanged("RestrictionInfoBureau");
                }
            }
        }

        public RestrictionLevel RestrictionChat
        {
            get { return UserLogin.GetRestriction(RestrictionType.Chat); }
            set
            {
                RestrictionMetaData restriction = null;
                AvailableRestrictions.TryGetValue(RestrictionType.Chat, out restriction);
                var level = (restriction != null && restriction.Display) ? value : RestrictionLevel.EditAll;

                if (UserLogin.RestrictionChat != level)
                {
                    UserLogin.RestrictionChat = level;
                    NotifyPropertyChanged("RestrictionChat");
                }
            }
        }

        public RestrictionLevel RestrictionStats
        {
            get { return UserLogin.GetRestriction(RestrictionType.StatsRestriction); }
            set
            {
                RestrictionMetaData restriction = null;
                AvailableRestrictions.TryGetValue(RestrictionType.StatsRestriction, out restriction);
                var level = (restriction != null && restriction.Display) ? value : RestrictionLevel.EditAll;

                if (UserLogin.RestrictionStats != level)
                {
                    UserLogin.RestrictionStats = level;
                    NotifyPropertyChanged("RestrictionStats");
                }
            }
        }

        public string EditPasswordTooltip
        {
            get
            {
                // The text follows HasPasswordSet, which looks at the stored encrypted password.
                return HasPasswordSet ? ModelStrings.EditEmployeePassword : ModelStrings.NewEmployeePassword;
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
                // Notifies only on a real change; ValidatePassword reads this flag.
                if (m_PasswordIsRequired != value)
                {
                    m_PasswordIsRequired = value;
                    NotifyPropertyChanged("PasswordIsRequired");
                }
            }
        }

        public bool AllowTempPasswordLogin
        {
            get
            {
                return UserLogin.AllowTempPasswordLogin;
            }
            set
            {
                if (UserLogin.AllowTempPasswordLogin != value)
                {
                    UserLogin.AllowTempPasswordLogin = value;
                    NotifyPropertyChanged("AllowTempPasswordLogin");
                }
            }
        }

        public ConsignoUserSettingsModel ConsignoSettings
        {
            get
            {
                // Built with the login id at that moment, which is 0 for a new login; Save assigns
                // UserLoginId before saving these settings.
                if (m_ConsignoSettings == null)
                {
                    var consigno = ConsignoModule.GetConsignoModule(Context);
                    m_ConsignoSettings = new ConsignoUserSettingsModel(UserLogin.Id, consigno);
                }
                return m_ConsignoSettings;
            }
        }

        protected override void AttachData()
        {
            base.AttachData();
            NotifyPropertyChanged();
        }

        protected override void DetachData()
        {
            // Clears the per-actor caches so the lazy getters rebuild from the next attached data.
            base.DetachData();

            m_userLogin = null;

            m_profiles = null;

            m_oldPassword = null;
            m_newPassword = null;
            m_newPassword = null;
            m_confirmNewPassword = null;

            m_AvailableRestrictions = null;
        }

        protected override void FillErrorMsg(List<string> errors, int errorLevel = 0)
        {
            // Profile collection errors are appended after the base errors, indented by this
            // bullet prefix.
            string bulletPrefix = "      • ";
            base.FillErrorMsg(errors, errorLevel);

            errors.Add(Profiles.GetCollectionErrorMsg(Profiles.Name, bulletPrefix, errorLevel));
        }

        protected override void InitializeValidationManager()
        {
            ValidationManager.Register("UserCode", ValidateUserCode);
            ValidationManager.Register("Profiles", ValidateProfiles);
            ValidationManager.Register("NewPassword", ValidatePassword);
            ValidationManager.Register("AccessTypeCode", ValidateAccessTypeCode);

            // m_newPassword is checked when this runs: the confirm check is added only if a new
            // password was entered, and the old-password check only if a password already exists.
            if (!string.IsNullOrEmpty(m_newPassword))
            {
                if (HasPasswordSet)
                {
                    ValidationManager.Register("OldPassword", ValidateOldPassword);
                }

                ValidationManager.Register("ConfirmNewPassword", ValidateConfirmNewPassword);
            }
        }

        public override bool IsValid()
        {
            // Every check is evaluated without short-circuiting, so each one collects its own
            // errors.
            bool valid = base.IsValid();
            valid &= UserLogin.IsValid();

            if (!Profiles.IsValid())
            {
                valid = false;
            }

            return valid;
        }

        protected Actor Actor
        {
            // Null when Data is not an Actor.
            get { return Data as Actor; }
        }

        private void ValidateOldPassword(ValidationResult result)
        {
            // An empty old password gives "required"; otherwise it must match the current
            // password.
            if (string.IsNullOrEmpty(m_oldPassword))
            {
                result.ErrorMessage = LicensingStrings.PwdRequired;
            }
            else if (!UserLogin.IsCurrentPassword(m_oldPassword))
            {
                result.ErrorMessage = LicensingStrings.Txt_Pwd2NoMatch;
            }
        }

        private void ValidateConfirmNewPassword(ValidationResult result)
        {
            // Plain string comparison, so two null values are considered equal and pass.
            if (m_newPassword != m_confirmNewPassword)
            {
                result.ErrorMessage = LicensingStrings.Txt_Pwd2NoMatch;
            }
        }

        private void ValidatePassword(ValidationResult result)
        {
            // Looks at the stored encrypted password, not at the typed one, and only when
            // PasswordIsRequired is set.
            if (PasswordIsRequired && (UserLogin.EncryptedPassword == null || UserLogin.EncryptedPassword.Length == 0))
            {
                result.ErrorMessage = LicensingStrings.PwdRequired;
            }
        }

        private void ValidateProfiles(ValidationResult result)
        {
            // A disabled login needs no profiles; an enabled one needs at least one, and then the
            // roles are validated.
            if (UserLogin.IsEnabled)
            {
                // Aucun profil a ete ajoute.
                if (!Profiles.Any())
                    result.ErrorMessage = CoreStrings.ProfilesRequired;
                else
                {
                    // Profiles sont valides
                    UserLogin.ValidateRoles(result);
                }
            }
        }

        private void ValidateUserCode(ValidationResult result)
        {
            var userLogin = UserLogin;

            if (userLogin.IsEnabled)
            {
                // In a multi-database setup the user name must be an e-mail address;
                // ValidateUserName runs in either case.
                if (IsMultiDB)
                {
                    if (!MailHelper.IsValidAddressFormat(userLogin.UserName))
                    {
                        result.ErrorMessage = CoreStrings.ErrorEmailAddressFormat;
                    }
                }
                userLogin.ValidateUserName(result);
            }
        }

        private void ValidateAccessTypeCode(ValidationResult result)
        {
            var userLogin = UserLogin;

            if (userLogin.IsEnabled)
            {
                var accessTypeRestrictions = (Context["LicencingValidator"] as ILicencingValidator);
                if (accessTypeRestrictions != null)
                {
                    var accessTypes = accessTypeRestrictions.GetAccessTypeDefinitions();
                    if (accessTypes != null)
                    {
                        var accessTypelimiter = accessTypes.FirstOrDefault(x => x.Code == AccessTypeCode);
                        if (accessTypelimiter != null && accessTypelimiter.LimitAccessCreation)
                        {
                            // Counts other enabled logins with the same access type, leaving this
                            // one out by id; with a maximum of 5, five others already enabled
                            // gives an error, while four others passes.
                            int maxAuthorized = accessTypeRestrictions.GetAllowedCount(AccessTypeCode);
                            var criteria = new Criteria();
                            criteria.Add(new Criterion(CoreLoginEntity.UserLogin, UserLoginAttributes.AccessTypeCode, AccessTypeCode), Criteria.LogicalOperartors.And);
                            criteria.Add(new Criterion(CoreLoginEntity.UserLogin, StandardAttributes.ID, userLogin.Id, Criterion.Operators.NoEgal), Criteria.LogicalOperartors.And);
                            criteria.Add(new Criterion(CoreLoginEntity.UserLogin, UserLoginAttributes.IsEnabled, true), Criteria.LogicalOperartors.And);
                            var accessTypedUsers = new UserLoginCollection(Context);
                            if (accessTypedUsers.QueryCount(criteria) >= maxAuthorized)
                            {
                                result.ErrorMessage = CoreStrings.ErrorMaxAccessTypeReached;
                            }
                        }
                    }
                }
            }
        }
    }
}
