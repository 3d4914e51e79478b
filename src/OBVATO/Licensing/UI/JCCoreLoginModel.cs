/*
 * Drives a login dialog that picks a database instance, checks a user name and password against it
 * and returns the logged-in user. GetUser fills the instance list and the last remembered instance
 * and user, then shows the dialog modally with this object as its data context. The login command
 * reads the password box on the UI thread and runs the check in a task. The check builds contexts,
 * validates the account, registers the session for licensing and loads the user into a secured
 * context. On success the dialog closes with a true result and GetUser hands back LoggedUser. The
 * last instance, user name and UI language are kept in a LastLogin record shared through
 * BTLicensing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data.OleDb;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Security;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Core.UI;
using OBVATO.Core.Utils;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Licensing.UI
{
    public class JCCoreLoginModel : JCCoreView
    {
        #region Constructors

        /// <summary>
        /// Restores the last instance and user name from the saved LastLogin and switches the UI
        /// culture to the saved language. When no language was saved, the current UI culture name
        /// is written and saved. The in-memory field is then set back to null.
        /// </summary>
        public JCCoreLoginModel(bool canCreateLogin, bool canSendPassword)
            : base(null)
        {
            Title = LicensingStrings.Txt_LoginCaption;
            CanCreateLogin = canCreateLogin;
            CanSendPassword = canSendPassword;
            LastLogin lastUser = BTLicensing.GetLastLogin();

            if (!string.IsNullOrEmpty(lastUser.Instance))
            {
                CurrentInstance = lastUser.Instance;
            }
            if (!string.IsNullOrEmpty(lastUser.UserName))
            {
                UserName = lastUser.UserName;
            }
            if (!string.IsNullOrEmpty(lastUser.Language))
            {
                var cultureInfo = new CultureInfo(lastUser.Language);
                ContextCultureInfoHelper.SetUICulture(cultureInfo);
            }
            else
            {
                lastUser.Language = CultureInfo.CurrentUICulture.Name;
                lastUser.Save();
                lastUser.Language = null;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Always shows the dialog with no fixed instance, no instance change, no icon and a
        /// borderless window. So it behaves like GetUser() with its defaults.
        /// </summary>
        public UserLogin GetUserForConfig(string config = null)
        {
            string instance = null;
            return GetUser(instance, false, null, true);
        }

        /// <summary>
        /// Returns null when the dialog is cancelled. With no instance given, the choices are the
        /// registry instances, and the first is preselected unless the last login's instance is
        /// among them. With an instance given, the list is either every instance or just that one,
        /// depending on canChangeInstance. The last user name is reused only when the last login
        /// was on that same instance.
        /// </summary>
        public UserLogin GetUser(string instance = null, bool canChangeInstance = false, object icon = null, bool borderless = true)
        {
            if (string.IsNullOrEmpty(instance))
            {
                Instances = LoadInstances();
                // Stays null when no instance passes the version filter in LoadInstances.
                CurrentInstance = Instances.FirstOrDefault();

                LastLogin lastUser = BTLicensing.GetLastLogin();
                if (!(string.IsNullOrEmpty(lastUser.Instance)) && (Instances.IndexOf(lastUser.Instance) >= 0))
                {
                    CurrentInstance = lastUser.Instance;
                    if (!(string.IsNullOrEmpty(lastUser.UserName)))
                    {
                        UserName = lastUser.UserName;
                    }
                }
            }
            else
            {
                if (canChangeInstance)
                {
                    Instances = LoadInstances();
                }
                else
                {
                    Instances = new List<string>();
                    Instances.Add(instance);
                }
                CurrentInstance = instance;
                LastLogin lastUser = BTLicensing.GetLastLogin();
                if (!string.IsNullOrEmpty(lastUser.Instance) && lastUser.Instance == instance &&
                    !string.IsNullOrEmpty(lastUser.UserName))
                {
                    UserName = lastUser.UserName;
                }
                else if (string.IsNullOrEmpty(UserName))
                {
                    // Turns a null user name into an empty string so the bound text box starts
                    // blank.
                    UserName = "";
                }
            }

            UserLogin loggedUser = null;
            JCCoreWindow window = null;
            if (borderless)
            {
                window = new JCLoginWindow();
            }
            else
            {
                window = new JCCoreWindow();
            }
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.ResizeMode = ResizeMode.NoResize;
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Only an ImageSource can become a WPF window icon, so other icon objects are ignored.
            if (icon != null && icon is ImageSource)
            {
                window.Icon = icon as ImageSource;
            }

            // ShowModal returns true only when the container is closed with true, which
            // ExecuteLoginCommand does after a successful login. By then LoggedUser has been set
            // by LoginAsync.
            if (ContainerManager.ShowModal(window, LicensingStrings.Txt_LoginCaption, ControlView, this))
            {
                loggedUser = LoggedUser;
                ServiceClient.ServiceJobHelper.SetJobContextCreator((loggedUser.Context));
            }
            return loggedUser;
        }

        #endregion Public Methods

        #region Public Properties

        //Configuration
        public bool DisplayKeepLoggedIn
        {
            get;
            set;
        }

        //Arguments
        private bool m_KeepLoggedIn;
        /// <summary>
        /// Like the other notifying properties here, the setter raises PropertyChanged only when
        /// the value really changes, so rebinding the same value causes no UI refresh.
        /// </summary>
        public bool KeepLoggedIn
        {
            get
            {
                return m_KeepLoggedIn;
            }
            set
            {
                if (m_KeepLoggedIn != value)
                {
                    m_KeepLoggedIn = value;
                    NotifyPropertyChanged("KeepLoggedIn");
                }
            }
        }

        /// <summary>
        /// Set only after a successful login, to the SecureString read from the password box.
        /// </summary>
        public SecureString ValidPassword
        {
            get;
            set;
        }

        private string m_CurrentInstance;
        public string CurrentInstance
        {
            get
            {
                return m_CurrentInstance;
            }
            set
            {
                if (m_CurrentInstance != value)
                {
                    m_CurrentInstance = value;
                    NotifyPropertyChanged("CurrentInstance");
                }
            }
        }

        private List<string> m_Instances;
        public List<string> Instances
        {
            get
            {
                return m_Instances;
            }
            set
            {
                if (m_Instances != value)
                {
                    m_Instances = value;
                    NotifyPropertyChanged("Instances");
                }
            }
        }

        /// <summary>
        /// Reads Instances.Count, so Instances must be assigned first, as GetUser does before the
        /// dialog is shown.
        /// </summary>
        public bool CanChangeInstance
        {
            get
            {
                return Instances.Count > 1;
            }
        }

        private string m_SpecifiedDatabase;
        public string SpecifiedDatabase
        {
            get
            {
                return m_SpecifiedDatabase;
            }
            set
            {
                if (m_SpecifiedDatabase != value)
                {
                    m_SpecifiedDatabase = value;
                    NotifyPropertyChanged("SpecifiedDatabase");
                }
            }
        }

        /// <summary>
        /// The instance chooser shows only when no database is forced, more than one instance
        /// exists and one is selected. For example, two instances and no SpecifiedDatabase gives
        /// true, while one instance gives false.
        /// </summary>
        public bool InstanceIsVisible
        {
            get
            {
                return (string.IsNullOrEmpty(SpecifiedDatabase) && CanChangeInstance && !(string.IsNullOrEmpty(CurrentInstance)));
            }
        }

        private string m_UserName;
        public string UserName
        {
            get
            {
                return m_UserName;
            }
            set
            {
                if (m_UserName != value)
                {
                    m_UserName = value;
                    NotifyPropertyChanged("UserName");
                }
            }
        }

        private string m_Language;
        /// <summary>
        /// When nothing was set, the getter picks "FR" under an English UI culture and "EN"
        /// otherwise. So it holds the code of the other language, the one the toggle command would
        /// switch to, and caches it in the field.
        /// </summary>
        public string Language
        {
            get
            {
                if (string.IsNullOrEmpty(m_Language))
                {
                    if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.Equals("en", StringComparison.OrdinalIgnoreCase))
                    {
                        m_Language = "FR";
                    }
                    else
                    {
                        m_Language = "EN";
                    }
                }
                return m_Language;
            }
            set
            {
                if (m_Language != value)
                {
                    m_Language = value;
                    NotifyPropertyChanged("Language");
                }
            }
        }

        private bool m_CanCreateLogin;
        public bool CanCreateLogin
        {
            get
            {
                return m_CanCreateLogin;
            }
            set
            {
                if (m_CanCreateLogin != value)
                {
                    m_CanCreateLogin = value;
                    NotifyPropertyChanged("CanCreateLogin");
                }
            }
        }

        private bool m_CanSendPassword;
        public bool CanSendPassword
        {
            get
            {
                return m_CanSendPassword;
            }
            set
            {
                if (m_CanSendPassword != value)
                {
                    m_CanSendPassword = value;
                    NotifyPropertyChanged("CanSendPassword");
                }
            }
        }

        private string m_ShowWarning;
        public string ShowWarning
        {
            get
            {
                return m_ShowWarning;
            }
            set
            {
                if (m_ShowWarning != value)
                {
                    m_ShowWarning = value;
                    NotifyPropertyChanged("ShowWarning");
                }
            }
        }

        //Outputs
        private UserLogin m_LoggedUser;
        /// <summary>
        /// Set by LoginAsync to the user reloaded in the secured context. GetUser reads it after
        /// the dialog closes.
        /// </summary>
        public UserLogin LoggedUser
        {
            get
            {
                return m_LoggedUser;
            }
            set
            {
                if (m_LoggedUser != value)
                {
                    m_LoggedUser = value;
                    NotifyPropertyChanged("LoggedUser");
                }
            }
        }

        private string m_Token;
        /// <summary>
        /// Session token taken from the licensing registration result on a successful login.
        /// </summary>
        public string Token
        {
            get
            {
                return m_Token;
            }
            set
            {
                if (m_Token != value)
                {
                    m_Token = value;
                    NotifyPropertyChanged("Token");
                }
            }
        }

        private bool m_PasswordIsFocused;
        public bool PasswordIsFocused
        {
            get
            {
                return m_PasswordIsFocused;
            }
            set
            {
                if (m_PasswordIsFocused != value)
                {
                    m_PasswordIsFocused = value;
                    NotifyPropertyChanged("PasswordIsFocused");
                }
            }
        }

        private bool m_IsConnecting;
        /// <summary>
        /// True while a login attempt is running. It is cleared in the UI continuation whether or
        /// not the login succeeded.
        /// </summary>
        public bool IsConnecting
        {
            get
            {
                return m_IsConnecting;
            }
            set
            {
                if (m_IsConnecting != value)
                {
                    m_IsConnecting = value;
                    NotifyPropertyChanged("IsConnecting");
                }
            }
        }
        private JCProgress m_LoginProgress;
        /// <summary>
        /// Progress object handed to the context creation during a login. It is null outside a
        /// login attempt.
        /// </summary>
        public JCProgress LoginProgress
        {
            get
            {
                return m_LoginProgress;
            }
            set
            {
                if (m_LoginProgress != value)
                {
                    m_LoginProgress = value;
                    NotifyPropertyChanged("LoginProgress");
                }
            }
        }

        private ICommand m_LoginCommand;
        /// <summary>
        /// Created lazily once and then reused, so bindings always see the same command instance.
        /// </summary>
        public ICommand LoginCommand
        {
            get
            {
                if (m_LoginCommand == null)
                {
                    m_LoginCommand = new NamedRelayCommand("Login",
                        param => this.ExecuteLoginCommand(param),
                        param => this.CanExecuteLoginCommand(param));
                }
                return m_LoginCommand;
            }
        }

        /// <summary>
        /// Expects the PasswordBox itself as the command parameter.
        /// </summary>
        private void ExecuteLoginCommand(object parameter)
        {
            IsConnecting = true;
            bool logged = false;

            LoginProgress = new JCProgress();
            // Registers this view's dispatcher so JCUIDispatcher can post work back to this
            // window's UI thread.
            Singleton<JCUIDispatcher>.Instance.Current = this.ControlView.Dispatcher;

            // Read before the task starts, because a WPF PasswordBox may only be accessed on its
            // own UI thread.
            SecureString password = (parameter as PasswordBox).SecurePassword;
            Task t = JCUIDispatcher.ExecuteTask(() =>
            {
                // The result is written to a captured local that the continuation reads after the
                // task ends.
                logged = LoginAsync(UserName, password.ToPlainTextString(), LoginProgress);

            });

            // Runs on the UI thread once the task completes. It closes the container with true
            // only when the login succeeded, so a failed attempt leaves the dialog open for retry.
            JCUIDispatcher.ContinueWithUI(t, () =>
            {
                IsConnecting = false;
                LoginProgress = null;
                if (logged)
                {
                    ValidPassword = password;
                    ContainerManager.CloseContainer(true);
                }
            }, false);
        }

        /// <summary>
        /// Returns true only when every step passes. Each failure shows its own message box and
        /// returns false, so callers need no separate error handling. The steps are: build the
        /// instance and login-database contexts, and find the user by name and plain password. Then
        /// check the user is enabled, force a password change if it has expired, and check the
        /// other-system rule. Next, set the context's login and profiles and register the session
        /// for licensing. Last, load the user into a secured context.
        /// </summary>
        private bool LoginAsync(string user, string pwd, IJCProgress progress = null)
        {
            // Both contexts use a login-only database descriptor and require the
            // CoreLoginSchema_1_1 schema. A failure on either one ends in the context-invalid
            // warning at the bottom.
            Context instContext = GetInstanceContext(x => new JCLoginDb(x, true));
            Context ctx = GetDatabaseContext(x => new JCLoginDb(x, true));
            if (instContext != null && ctx != null)
            {
                ctx["LicencingValidator"] = LicensingModule.GetLicensingModule(ctx);

                //Récupère le userLogin en mots de passe en clair
                UserLogin loginCore = UserLogin.LoadWithUserNameAndPwd(user, pwd, ctx);
                if (loginCore == null)
                {
                    //Invalid login
                    JCMsgBox.ShowWarning(LicensingStrings.Txt_LoginInvalid, "");
                    return false;
                }
                else if (loginCore.IsEnabled == false)
                {
                    //Invalid login
                    JCMsgBox.ShowWarning(LicensingStrings.Txt_LoginNotActive, "");
                    return false;
                }
                else
                {
                    // A forced password change happens only when no specific database was
                    // requested.
                    if (loginCore.PwdIsExpired && string.IsNullOrEmpty(SpecifiedDatabase))
                    {
                        bool changeResult = true;
                        // The dialog must run on the UI thread. Wait blocks this worker until the
                        // user finishes it, and a refused or failed change aborts the login.
                        JCUIDispatcher.ExecuteUI(() =>
                        {
                            JCChangePasswordModel model = new JCChangePasswordModel(loginCore); model.ConfirmOldPassword = false;
                            changeResult = model.ChangePassword();
                        }).Wait();

                        if (!changeResult)
                            return false;
                    }

                    // Item1 false means the user is excluded elsewhere, and Item2 carries the
                    // message shown to the user.
                    Tuple<bool, string> userExclu = loginCore.IsUserValidInOtherSystem();
                    if (userExclu.Item1==false)
                    {
                        JCMsgBox.ShowWarning(userExclu.Item2, "");
                        return false;
                    }
                    else
                    {
                        //Utilisé par les rôles système pour voir s'il peut voir plusieurs plusieurs login et pour les requêtes
                        ctx.CurrentLoginId = loginCore.Id;

                        // Set current user permissions //
                        ctx.SetCurrentProfileIds();
                        // Activated right after the profile ids are set on the context, so
                        // permissions reflect the user now logging in.
                        Singleton<PermissionManager>.Instance.Activate();

                        ctx.CurrentUserCode = loginCore.UserCode;
                        // Both contexts carry the user code before RegisterLogin, which receives
                        // the instance context.
                        instContext.CurrentUserCode = loginCore.UserCode;

                        //Enregistre le login dans la base de donnée pour contrôler les licenses
                        LoginCurrentState loginState = BTLicensing.RegisterLogin(loginCore, instContext, !CanSendPassword);
                        // An inactive state means licensing refused the session. Its error text is
                        // shown only when it is not empty.
                        if (loginState.IsActive)
                        {
                            LicensingModule module = LicensingModule.GetLicensingModule(ctx);
                            string databaseName = ctx.Configuration.FileName;
                            string passwordProvider = string.Empty;

                            Version dbVersion = JCVersionHelper.GetDatabaseVersion(loginCore.Context);
                            Version exeVersion = JCVersionHelper.GetExeVersion();
                            CoreModule coreModule = CoreModule.GetCoreModule(loginCore.Context);
                            //Charge le user et met le login dans le context
                            Context securedContext = GetDatabaseContext(x => coreModule.CreateDatabaseDescriptor(x), progress);
                            if (securedContext != null)
                            {
                                // Loads the user again by id inside the secured context, so the
                                // returned user belongs to that context and not to the login-only
                                // one.
                                LoggedUser = new UserLogin(loginCore.Id, securedContext);
                                LoggedUser.Load();

                                securedContext.CurrentLoginId = LoggedUser.Id;
                                securedContext.CurrentUserCode = LoggedUser.UserCode;

                                LicensingModule.CreateLicensingModule(securedContext, instContext);

                                Token= loginState.MySession.Token;

                                if(exeVersion != dbVersion)
                                { 
                                    if (coreModule != null && exeVersion != null)
                                    {
                                        coreModule.SetAppVersion(exeVersion);
                                    }
                                }
                            }
                            else
                            {
                                JCMsgBox.ShowError(LicensingStrings.Err_LoginSchema,"", null);
                                return false;
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(loginState.Error))
                            {
                                JCMsgBox.ShowError(loginState.Error, "", null);
                            }
                            return false;
                        }

                        // The instance and user name are remembered only for normal logins. A
                        // forced SpecifiedDatabase leaves the saved LastLogin unchanged.
                        if (string.IsNullOrEmpty(SpecifiedDatabase))
                        {
                            LastLogin lastUser = BTLicensing.GetLastLogin();
                            lastUser.Instance = CurrentInstance;
                            lastUser.UserName = UserName;
                            lastUser.Save();
                        }
                        return true;
                    }
                }
            }
            else
            {
                JCMsgBox.ShowWarning(LicensingStrings.Txt_ContextInvalid, "");
                return false;
            }
        }

        /// <summary>
        /// Exit application without closing window (no exception)
        /// </summary>
        private void QuitApplication()
        {
            IsConnecting = false;
            // Shutdown is posted to the UI thread because this may run from a worker task.
            JCUIDispatcher.ExecuteUI(() => Application.Current.Shutdown(0));
        }

        /// <summary>
        /// Always true, so the login button is never disabled by the command itself.
        /// </summary>
        private bool CanExecuteLoginCommand(object parameter)
        {
            return true;
        }

        private ICommand m_SendPasswordCommand;
        public ICommand SendPasswordCommand
        {
            get
            {
                if (m_SendPasswordCommand == null)
                {
                    m_SendPasswordCommand = new NamedRelayCommand("SendPasswordCommand",
                        param => this.ExecuteSendPasswordCommand(param),
                        param => this.CanExecuteSendPasswordCommand(param));
                }
                return m_SendPasswordCommand;
            }
        }

        /// <summary>
        /// Works on the login-only database context. If an administrator address is present, it
        /// finds the user by case-insensitive name and takes the actor's first email. After a
        /// yes/no confirmation it stores a generated password marked as expired and mails it.
        /// Missing user, email or context each end in their own message.
        /// </summary>
        private void ExecuteSendPasswordCommand(object parameter)
        {
            OBVATO.Core.DataObjects.Context ctx = GetDatabaseContext(x => new JCLoginDb(x, true));
            if (ctx != null)
            {
                string username =string.Empty;
                string adminEmail = string.Empty;
                if (string.IsNullOrWhiteSpace(adminEmail))
                {
                    JCMsgBox.ShowError(LicensingStrings.Txt_SmtpServerEmpty, "");
                }
                else
                {
                    username = UserName;
                    UserLoginCollection users = new UserLoginCollection(ctx);
                    users.Load();
                    UserLogin user = users.FirstOrDefault(x => x.UserName.Equals(username, StringComparison.OrdinalIgnoreCase));
                    if(user!=null)
                    {
                        Actor actor = Singleton<ActorCreator>.Instance.Create(user.ActorId, ctx);
                        if (actor != null)
                        {
                            string destEmail = string.Empty;

                            Email main = actor.Emails.FirstOrDefault();
                            if (main != null)
                            {
                                destEmail = main.Address;
                            }
                            if (!string.IsNullOrWhiteSpace(destEmail))
                            {
                                string msg = string.Format(LicensingStrings.Txt_ConfirmSendPwd, destEmail);
                                if (JCMsgBox.ShowYesNo(msg, default(MessageBoxYesNoAction), "", MessageBoxImage.Question) == MessageBoxResult.Yes)
                                {
                                    // Marking the password expired makes the next login go through
                                    // the forced password change in LoginAsync.
                                    user.PwdIsExpired = true;
                                    user.PwdAskChangeCount = 0;
                                    // The new password comes from NameGenerator using the pattern
                                    // given here.
                                    string newPassword = NameGenerator.Generate("{dlu,6}",true);
                                    user.Password = newPassword;

                                    // The mail is sent only after the new password is saved, so
                                    // the mailed password always matches the stored one.
                                    Status status = user.Save();
                                    if(status == Status.Ok)
                                    {
                                        string body = string.Format(LicensingStrings.Txt_SendPwdText, CurrentInstance, UserName, newPassword);
                                        try
                                        {
                                            MailSender sender = new MailSender(adminEmail, LicensingStrings.Txt_SendPwdSender);
                                            MailHelper.SendMail(sender, new MailDest(destEmail),
                                                LicensingStrings.Txt_SendPwdTitle, body, MailPriority.Normal, false);
                                        }
                                        catch(Exception ex)
                                        {
                                            // Shows the exception message and, if present, the
                                            // inner exception message joined with " : ".
                                            JCMsgBox.ShowError(ex.Message + (ex.InnerException != null ? " : " + ex.InnerException.Message : string.Empty), "");
                                        }
                                    }
                                    else
                                    {
                                        JCMsgBox.ShowError(string.Format(UIStrings.ErrSaveStatus, status.ToString()), "");
                                    }
                                    
                                }
                            }
                            else
                            {
                                // Appends the list of administrators who can be contacted to the
                                // error text.
                                string contactAdmins = GetContactAdminsString(ctx);
                                JCMsgBox.ShowError(LicensingStrings.Txt_DestEmailEmpty+ contactAdmins, "");
                            }
                        }
                        else
                        {
                            string contactAdmins = GetContactAdminsString(ctx);
                            JCMsgBox.ShowError(LicensingStrings.Txt_UserEmailNotFound+ contactAdmins, "");
                        }
                    }
                    else
                    {
                        JCMsgBox.ShowError(LicensingStrings.Txt_UserNotFound, "");
                    }
                }
            }
            else
            {
                JCMsgBox.ShowWarning(LicensingStrings.Txt_ContextInvalid, "");
            }
        }
        private bool CanExecuteSendPasswordCommand(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Collects the actor ids of users holding the SystemAdmin role and loads those actors in
        /// one Inlist query. The result starts with two line breaks and the Txt_AskAdmin text. Then
        /// comes one " - Name (email)" line per admin who has at least one email. If no user has
        /// that role, it returns an empty string. If admins exist but none has an email, only the
        /// header text is returned.
        /// </summary>
        protected string GetContactAdminsString(Context ctx)
        {
            UserLoginCollection users = new UserLoginCollection(ctx);
            users.Load();

            int[] actorids = users.Where(x => x.RoleLinks.Any(y => y.Role.SystemId == RoleSystemId.SystemAdmin)).
                Select(x => x.ActorId).ToArray();

            if (actorids.Any())
            {
                string res = "";
                ActorCollection admins = new ActorCollection(ctx);
                admins.Load(new Criterion(BusinessEntity.Actor, StandardAttributes.Id, actorids, Criterion.Operators.Inlist));
                if (admins.Count > 0)
                {
                    res = Environment.NewLine + Environment.NewLine + LicensingStrings.Txt_AskAdmin;
                    foreach (Actor admin in admins)
                    {
                        if (admin.Emails.Count > 0)
                        {
                            res += Environment.NewLine + " - " + admin.DisplayName.Trim();
                            // Uses the admin's first email only.
                            res += " (" + admin.Emails.First().Address + ")";
                        }
                    }
                }

                return res;
            }
            return string.Empty;
        }

        private ICommand m_ToggleLanguageCommand;
        public ICommand ToggleLanguageCommand
        {
            get
            {
                if (m_ToggleLanguageCommand == null)
                {
                    m_ToggleLanguageCommand = new RelayCommand(
                        param => this.ExecuteToggleLanguageCommand(param),
                        param => this.CanExecuteToggleLanguageCommand(param));
                }
                return m_ToggleLanguageCommand;
            }
        }

        /// <summary>
        /// Switches to English when the current UI culture is French, and to French in every other
        /// case. Language is set to the code of the language a further toggle would reach. The
        /// choice is saved, the culture is applied, the window title is reread and the content is
        /// rebuilt, because the already-created control still holds the old strings.
        /// </summary>
        private void ExecuteToggleLanguageCommand(object parameter)
        {
            LastLogin lastLogin = BTLicensing.GetLastLogin();
            if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.Equals("fr", StringComparison.OrdinalIgnoreCase))
            {
                lastLogin.Language = "en";
                Language = "FR";
            }
            else
            {
                lastLogin.Language = "fr";
                Language = "EN";
            }
            var cultureInfo = new CultureInfo(lastLogin.Language);
            ContextCultureInfoHelper.SetUICulture(cultureInfo);
            lastLogin.Save();

            (ContainerManager.ContainerModel.Container as Window).Title = LicensingStrings.Txt_LoginCaption;
            // A new control is created with this model as DataContext, so the entered user name
            // and instance survive the switch.
            ContainerManager.ContainerModel.Content = GetDefaultControl();
        }
        private bool CanExecuteToggleLanguageCommand(object parameter)
        {
            return true;
        }

        #endregion Public Properties

        /// <summary>
        /// Gives the login control bound to this model. It is used as the dialog content and again
        /// after a language switch.
        /// </summary>
        protected override FrameworkElement GetDefaultControl()
        {
            return new JCCoreLoginControl() {DataContext = this };
        }

        /// <summary>
        /// Opens the context at instance level, without SpecifiedDatabase. LoginAsync uses it to
        /// register the licensing session.
        /// </summary>
        private Context GetInstanceContext(ContextHelper.CreateDbDescriptorFunc dbdesc)
        {
            Context instContext = ContextHelper.CreateContextFromInstance(CurrentInstance, dbdesc,null,true, new[] {"CoreLoginSchema_1_1" });
            return instContext;
        }

        /// <summary>
        /// Unlike GetInstanceContext, this passes SpecifiedDatabase and an optional progress
        /// reporter, so a forced database is honoured here.
        /// </summary>
        private Context GetDatabaseContext(ContextHelper.CreateDbDescriptorFunc dbdesc, IJCProgress progress = null)
        {
            Context ctx = ContextHelper.CreateContextFromInstance(CurrentInstance, SpecifiedDatabase, dbdesc,progress,true, new[] {"CoreLoginSchema_1_1" });
            return ctx;
        }

        List<string> LoadInstances()
        {
            List<string> all = FenmeRoRegistry.GetInstances(null);
            List<string> toAdd = new List<string>();
            Version limitVersion = new Version(9, 0, 0, 0);
            foreach (string cur in all.OrderBy(x => x, StringComparer.OrdinalIgnoreCase))
            {
                Version version = FenmeRoRegistry.GetLastVersion(cur, Singleton<ProductID>.Instance.RegistryKey());
                bool ok = version != null && version >= limitVersion;
                if (ok)
                    toAdd.Add(cur);
            }
            return toAdd;
        }
    }
}
