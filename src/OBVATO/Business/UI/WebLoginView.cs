/*
 * Runs a modal login dialog for a web API client that offers either user name and password login
 * or single sign-on (SSO). Initialize reads the SSO flags and the server and SSO-id lists through
 * FenmeRoRegistry, then decides which tab is shown and which entries are preselected. The window's
 * Loaded handler may then start SSO login on its own. Each login command runs its network call
 * through JCUIDispatcher.ExecuteTask and finishes on the UI thread, closing the container with
 * true once the API reports a connection. Both login paths follow 3xx redirects through the
 * Location header, and on a permanent redirect they rewrite the matching server entry and save the
 * list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Windows;
using System.Windows.Input;
using OBVATO.Core.UI;
using OBVATO.Licensing.UI;
using OBVATO.Core.Utils;
using AlvoBex.Client;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using OBVATO.WebApi.Client;

namespace OBVATO.Business.UI
{
    public class WebLoginView : WebCoreView
    {
        /// <summary>
        /// Holds the SSO flags for the dialog. LoadConfig only counts a value as true when it is
        /// exactly the string "true", so a missing key, a null dictionary or a value such as "True"
        /// all yield false.
        /// </summary>
        public class SSOConfig
        {
            public bool EnableSSO         { get; private set; }
            public bool DefaultSSO        { get; set; }
            public string DefaultSSOId    { get; set; }
            public bool ForceSSO          { get; private set; }

            public void LoadConfig()
            {
                Dictionary<string, string> dic = FenmeRoRegistry.GetSSOConfig();
                EnableSSO                      = dic != null && dic.TryGetValue("enableSSO", out string val) && val                  == "true";
                DefaultSSO                     = dic != null && dic.TryGetValue("defaultSSO", out val)       && val                  == "true";
                ForceSSO                       = dic != null && dic.TryGetValue("forceSSO", out val)         && val                  == "true";
                // DefaultSSOId is only overwritten when the key exists, so otherwise it keeps its
                // earlier value, which is null on a fresh instance.
                if (dic != null && dic.TryGetValue("defaultSSOId", out val))
                    DefaultSSOId               = val;
            }

            /// <summary>
            /// Writes back only the two user-level settings; enableSSO and forceSSO are never
            /// written from here. DefaultSSOId may be null when no SSO login has succeeded yet.
            /// </summary>
            public void SaveUserConfig()
            {
                FenmeRoRegistry.SetUserSSOConfig(new Dictionary< string, string >
                {
                    {
                        "defaultSSO", DefaultSSO ? "true" : "false"
                    },{
                        "defaultSSOId", DefaultSSOId
                    }
                });
            }
        }

        private           bool                  m_DisplayTabs;
        /// <summary>
        /// Password login is the starting mode; Initialize switches to SSO when the configuration
        /// asks for it.
        /// </summary>
        private           bool                  m_IsDefaultLogin = true;
        /// <summary>
        /// Stays true when no servers are configured, so the picker is shown even if it is empty.
        /// </summary>
        private           bool                  m_DisplayServer  = true;
        private           string                m_SelectedServer;
        private           Dictionary<string, string> m_Servers;
        private           string                m_UserName;

        private bool   m_PasswordIsFocused;
        private bool   m_IsConnecting;
        private string m_LoginError;

        private bool m_DisplayKeepLoggedIn;
        private bool m_KeepLoggedIn;

        private SSOConfig              m_SSOConfig;
        private bool                   m_IsSSO;
        private Dictionary<string, string> m_SSOIds;
        private string                 m_SelectedSSOId;

        private ICommand m_LoginCommand;
        private ICommand m_LoginSSOCommand;
        private ICommand m_ToggleLanguageCommand;

        public WebLoginView( AlvoBexClient api )
            : base( api )
        {
            Title = BUIStrings.WebLoginTitle;

            // Initialize must run before ShowDialog, because wnd_Loaded reads m_SSOConfig, m_IsSSO
            // and the selections that Initialize sets.
            Initialize();
        }

        public bool ShowDialog()
        {
            JCCoreWindow wnd = new JCLoginWindow
            {
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            // The handler is attached before the modal call so that automatic SSO can begin once
            // the window exists.
            wnd.Loaded += wnd_Loaded;

            // The login completions close the container with true on success, which is what the
            // caller gets back here.
            return ContainerManager.ShowModal( wnd, Title, ControlView, this );
        }

        /// <summary>
        /// One-shot handler: it detaches itself first so that a later Loaded event cannot start a
        /// second SSO attempt.
        /// </summary>
        private void wnd_Loaded( object sender, RoutedEventArgs e )
        {
            (sender as JCCoreWindow).Loaded -= wnd_Loaded;

            // Automatic SSO needs forced or default SSO, SSO mode, exactly one server
            // (DisplayServer is false only when Servers.Count is 1), a chosen server and exactly
            // one SSO id. Example: ForceSSO with one server and one SSO id logs in at once; with
            // two SSO ids the user must choose.
            if ( ( m_SSOConfig.ForceSSO || m_SSOConfig.DefaultSSO ) && !m_DisplayServer && m_IsSSO && !string.IsNullOrEmpty( m_SelectedServer ) && SSOIds.Count == 1 && !string.IsNullOrEmpty( m_SelectedSSOId ) )
            {
                ExecuteLoginSSOCommand( null );
            }
        }

        private void Initialize()
        {
            m_SSOConfig = new SSOConfig();
            m_SSOConfig.LoadConfig();
            if ( m_SSOConfig.EnableSSO )
            {
                m_DisplayTabs = true;
                if ( m_SSOConfig.DefaultSSO )
                {
                    m_IsDefaultLogin = false;
                    m_IsSSO          = true;
                }
            }

            // ForceSSO is applied after EnableSSO and overrides it. With EnableSSO=true,
            // DefaultSSO=false and ForceSSO=true, the tabs are hidden and the dialog opens in SSO
            // mode.
            if ( m_SSOConfig.ForceSSO )
            {
                m_DisplayTabs    = false;
                m_IsDefaultLogin = false;
                m_IsSSO          = true;
            }

            // Reading SSOIds here triggers its lazy load. The saved default is matched against the
            // dictionary values, not the keys; if it is missing or not found, the first entry in
            // enumeration order is used.
            if ( SSOIds.Any() )
            {
                if ( !string.IsNullOrEmpty( m_SSOConfig.DefaultSSOId ) &&
                      SSOIds.Any( x => x.Value == m_SSOConfig.DefaultSSOId ) )
                {
                    m_SelectedSSOId = m_SSOConfig.DefaultSSOId;
                }
                else
                {
                    m_SelectedSSOId = SSOIds.First().Value;
                }
            }

            // The first server's value is preselected, and the picker is shown only when there is
            // a choice. An empty list leaves SelectedServer null.
            if ( Servers.Any() )
            {
                m_SelectedServer = Servers.First().Value;
                m_DisplayServer = Servers.Count > 1;
            }
        }

        #region Properties

        /// <summary>
        /// Each bindable property below raises NotifyPropertyChanged only when the value actually
        /// changes.
        /// </summary>
        public bool DisplayTabs
        {
            get => m_DisplayTabs;
            set
            {
                if ( m_DisplayTabs != value )
                {
                    m_DisplayTabs = value;
                    NotifyPropertyChanged( "DisplayTabs" );
                }
            }
        }

        public bool IsDefaultLogin
        {
            get => m_IsDefaultLogin;
            set
            {
                if ( m_IsDefaultLogin != value )
                {
                    m_IsDefaultLogin = value;
                    NotifyPropertyChanged( "IsDefaultLogin" );
                }
            }
        }

        public bool DisplayServer
        {
            get => m_DisplayServer;
            set
            {
                if ( m_DisplayServer != value )
                {
                    m_DisplayServer = value;
                    NotifyPropertyChanged( "DisplayServer" );
                }
            }
        }

        public string SelectedServer
        {
            get => m_SelectedServer;
            set
            {
                if ( m_SelectedServer != value )
                {
                    m_SelectedServer = value;
                    NotifyPropertyChanged( "SelectedServer" );
                }
            }
        }

        /// <summary>
        /// Loaded once and then cached. The redirect handlers mutate this same dictionary instance
        /// before saving it back.
        /// </summary>
        public Dictionary<string, string> Servers => m_Servers ?? (m_Servers = FenmeRoRegistry.GetAlvoBexServers());

        public string UserName
        {
            get => m_UserName;
            set
            {
                if ( m_UserName != value )
                {
                    m_UserName = value;
                    NotifyPropertyChanged( "UserName" );
                }
            }
        }

        /// <summary>
        /// Shows the label of the language the toggle would switch to: "en" gives "FR", and any
        /// other code gives "EN".
        /// </summary>
        public string Language => API.LanguageCode == "en" ? "FR" : "EN";

        public bool PasswordIsFocused
        {
            get => m_PasswordIsFocused;
            set
            {
                if ( m_PasswordIsFocused != value )
                {
                    m_PasswordIsFocused = value;
                    NotifyPropertyChanged( "PasswordIsFocused" );
                }
            }
        }

        public bool IsConnecting
        {
            get => m_IsConnecting;
            set
            {
                if ( m_IsConnecting != value )
                {
                    m_IsConnecting = value;
                    NotifyPropertyChanged( "IsConnecting" );
                }
            }
        }

        public string LoginError
        {
            get => m_LoginError;
            set
            {
                if ( m_LoginError != value )
                {
                    m_LoginError = value;
                    NotifyPropertyChanged( "LoginError" );
                }
            }
        }

        /// <summary>
        /// Set only after a successful password login, to the SecureString taken from the
        /// PasswordBox.
        /// </summary>
        public SecureString ValidPassword { get; set; }

        public bool DisplayKeepLoggedIn
        {
            get => m_DisplayKeepLoggedIn;
            set
            {
                if ( m_DisplayKeepLoggedIn != value )
                {
                    m_DisplayKeepLoggedIn = value;
                    NotifyPropertyChanged( "DisplayKeepLoggedIn" );
                }
            }
        }

        public bool KeepLoggedIn
        {
            get => m_KeepLoggedIn;
            set
            {
                if ( m_KeepLoggedIn != value )
                {
                    m_KeepLoggedIn = value;
                    NotifyPropertyChanged( "KeepLoggedIn" );
                }
            }
        }

        public bool IsSSO
        {
            get => m_IsSSO;
            set
            {
                if ( m_IsSSO != value )
                {
                    m_IsSSO = value;
                    NotifyPropertyChanged( "IsSSO" );
                }
            }
        }

        public Dictionary<string, string> SSOIds => m_SSOIds ?? (m_SSOIds = FenmeRoRegistry.GetSSOIds());

        public string SelectedSSOId
        {
            get => m_SelectedSSOId;
            set
            {
                if ( m_SelectedSSOId != value )
                {
                    m_SelectedSSOId = value;
                    NotifyPropertyChanged( "SelectedSSOId" );
                }
            }
        }

        #endregion

        public ICommand LoginCommand
        {
            get
            {
                if ( m_LoginCommand == null )
                {
                    m_LoginCommand = new NamedRelayCommand( "Login", ExecuteLoginCommand, CanExecuteLoginCommand,
                                                            0, 1 );
                }

                return m_LoginCommand;
            }
        }

        private void ExecuteLoginCommand( object parameter )
        {
            IsConnecting = true;
            bool logged = false;
            // Points the shared JCUIDispatcher at this view's dispatcher before the background
            // task is scheduled, so the completion below can run on the UI thread.
            Singleton< JCUIDispatcher >.Instance.Current = ControlView.Dispatcher;

            // The command parameter is expected to be the PasswordBox. SecurePassword is read here
            // on the UI thread, before the background work starts.
            SecureString password = ( parameter as System.Windows.Controls.PasswordBox ).SecurePassword;
            // The selection is captured now so that a change in the UI while the task runs does
            // not alter the URL used.
            string selectedServer = SelectedServer;
            if ( password != null )
            {
                JCUIDispatcher.ContinueWithUI(
                    JCUIDispatcher.ExecuteTask(
                        () => 
                        {
                            // LoginAsync blocks on the worker thread; its result is handed to the
                            // UI continuation through the captured local.
                            logged = LoginAsync( UserName, password.ToPlainTextString(), selectedServer );
                        }

                    ), () =>
                        {
                            // Runs on the UI thread. On success it keeps the password, marks
                            // password login as the next default (DefaultSSO false) and closes the
                            // dialog. On failure the dialog stays open with LoginError filled in.
                            IsConnecting = false;
                            if ( logged )
                            {
                                ValidPassword = password;
                                m_SSOConfig.DefaultSSO = false;
                                m_SSOConfig.SaveUserConfig();
                                ContainerManager.CloseContainer(true);
                            }
                        }
                        ,
                    false
                );
            }
        }

        /// <summary>
        /// Synchronous despite its name. It tries one URL, follows redirects by calling itself, and
        /// reports the result through API.IsConnected() instead of a local flag.
        /// </summary>
        private bool LoginAsync( string user, string pwd, string url, HashSet< string > circularRedirectChecker = null )
        {
            // Cleared on every attempt, including each redirect hop, so only the last hop's error
            // stays visible.
            LoginError = null;
            try
            {
                AlvoBexClient api = API as AlvoBexClient;
                // The URL is reassigned each call so that a redirect hop targets the new location.
                api.AuthenticationAPI.ServerURL = url;
                api.Login( user, pwd );
            }
            catch ( ApiException exc )
            {
                int status = exc.Response.Status;
                bool circularRedirection = false;
                // Only 3xx statuses count as redirects; every other status falls through to the
                // error text below.
                if ( status >= 300 && status < 400 )
                {
                    // The first redirect seeds the set with the starting URL, so a redirect back
                    // to the start is also detected.
                    if ( circularRedirectChecker == null )
                    {
                        circularRedirectChecker = new HashSet<string>();
                        circularRedirectChecker.Add( url );
                    }


                    // 301 and 308 are treated as permanent and get saved. Other 3xx codes are
                    // followed for this attempt only.
                    bool isPermanent = ( status == 301 || status == 308 );
                    IEnumerable< string > headers;
                    // The redirect is followed only when a non-empty Location header exists and
                    // its first value passes KeepsTransportSecurity. Otherwise the API error text
                    // is shown and the redirect is not followed.
                    if ( exc.Response != null && exc.Response.Response != null && exc.Response.Response.Headers != null &&
                         exc.Response.Response.Headers.TryGetValues( "Location", out headers ) && headers != null &&
                         headers.Any() && KeepsTransportSecurity( url, headers.First() ) )
                    {
                        url = headers.First();
                        // HashSet.Add returns false for a URL already seen. Example: A redirects
                        // to B, then B redirects to A. The set {A} takes B, the call recurses, and
                        // Add(A) then fails, which flags a circular redirection.
                        if ( circularRedirectChecker.Add( url ) )
                        {
                            if ( isPermanent )
                            {
                                // Every entry whose value equals SelectedServer is pointed at the
                                // new URL. ToList takes a snapshot because assigning into a
                                // Dictionary while enumerating it throws.
                                foreach ( KeyValuePair< string, string > kvp in Servers.ToList() )
                                {
                                    if ( kvp.Value == SelectedServer )
                                    {
                                        Servers[kvp.Key] = url;
                                    }
                                }

                                // Saves the whole updated server list, not just the changed entry.
                                FenmeRoRegistry.AddAlvoBexServers( Servers );
                            }

                            // The nested call's result is returned directly, skipping the error
                            // handling below for this hop.
                            return LoginAsync( user, pwd, url, circularRedirectChecker );
                        }
                        else
                        { // circular redirection detected
                            circularRedirection = true;
                        }
                    }
                }

                if ( exc.Response != null )
                {
                    // The structured ErrorModel message is preferred when it is non-empty;
                    // otherwise the response's plain Error text is used.
                    LoginError = exc.Response.ErrorModel != null && !string.IsNullOrEmpty( exc.Response.ErrorModel.Error )
                                     ? exc.Response.ErrorModel.Error
                                     : exc.Response.Error;
                    if ( circularRedirection )
                    {
                        // Appended to the server's error text so the user sees both.
                        LoginError += Environment.NewLine + "Circular redirection detected.";
                    }
                }
            }
            catch ( Exception exc )
            {
                // Any failure other than ApiException is reported in a message box and leaves
                // LoginError unchanged.
                JCMsgBox.ShowError( exc.Message );
            }

            return API.IsConnected();
        }

        private bool CanExecuteLoginCommand( object parameter )
        {
            return true;
        }

        /// <summary>
        /// Rejects only a move from https to any other scheme. Examples: https to http gives false,
        /// http to http gives true, https to https gives true. If either URL fails to parse as
        /// absolute, or the source is not https, the result is true.
        /// </summary>
        private static bool KeepsTransportSecurity( string fromUrl, string toUrl )
        {
            if ( Uri.TryCreate( fromUrl, UriKind.Absolute, out Uri from ) && from.Scheme == Uri.UriSchemeHttps &&
                 Uri.TryCreate( toUrl, UriKind.Absolute, out Uri to ) )
            {
                return to.Scheme == Uri.UriSchemeHttps;
            }

            return true;
        }

        public ICommand LoginSSOCommand
        {
            get
            {
                if ( m_LoginSSOCommand == null )
                {
                    m_LoginSSOCommand = new NamedRelayCommand( "Login SSO", ExecuteLoginSSOCommand, CanExecuteLoginSSOCommand,
                                                            0, 1 );
                }

                return m_LoginSSOCommand;
            }
        }

        private void ExecuteLoginSSOCommand( object parameter )
        {
            IsConnecting = true;
            bool logged = false;
            Singleton< JCUIDispatcher >.Instance.Current = ControlView.Dispatcher;

            // Both selections are captured before the background task, as in password login.
            string selectedSSOId = SelectedSSOId;
            string selectedServer = SelectedServer;
            if ( selectedSSOId != null )
            {
                JCUIDispatcher.ContinueWithUI(
                    JCUIDispatcher.ExecuteTask(
                        () =>
                        {
                            logged = LoginSSOAsync( selectedSSOId, selectedServer );
                        }
                    ), () =>
                       {
                           IsConnecting = false;
                           if ( logged )
                           {
                               // On success it remembers the SSO id and makes SSO the default
                               // mode, so the next start can preselect it and may log in
                               // automatically.
                               m_SSOConfig.DefaultSSOId = selectedSSOId;
                               m_SSOConfig.DefaultSSO   = true;
                               m_SSOConfig.SaveUserConfig();
                               ContainerManager.CloseContainer(true);
                           }
                       }
                       ,
                    false
                );
            }
        }

        /// <summary>
        /// PingFederateSSO receives the SSO id and a callback. The callback gets a grant type and a
        /// reference value and passes them to DoLoginSSOAsync against the captured server URL.
        /// Success is read from API.IsConnected(), not from the callback.
        /// </summary>
        private bool LoginSSOAsync( string ssoId, string hubUrl )
        {
            LoginError = null;
            try
            {
                WebBrowserWebSsoRequest.PingFederateSSO(
                    ssoId, ( string grant_type, string ref_value ) => DoLoginSSOAsync( grant_type, ref_value, hubUrl ) );
            }
            catch ( Exception exc )
            {
                JCMsgBox.ShowError( exc.Message );
            }

            return API.IsConnected();
        }

        /// <summary>
        /// Follows the same redirect, persistence and error rules as LoginAsync but calls LoginSSO.
        /// The grant type and reference value are passed unchanged to each redirect hop.
        /// </summary>
        private bool DoLoginSSOAsync( string grant_type, string ref_value, string url, HashSet< string > circularRedirectChecker = null )
        {
            LoginError = null;
            try
            {
                AlvoBexClient api = API as AlvoBexClient;
                api.AuthenticationAPI.ServerURL = url;
                api.LoginSSO( grant_type, ref_value );
            }
            catch ( ApiException exc )
            {
                var status = exc.Response.Status;
                bool circularRedirection = false;
                if ( status >= 300 && status < 400 )
                {
                    if ( circularRedirectChecker == null )
                    {
                        circularRedirectChecker = new HashSet<string>();
                        circularRedirectChecker.Add( url );
                    }

                    bool isPermanent = (status == 301 || status == 308);
                    IEnumerable<string> headers;
                    if ( exc.Response != null && exc.Response.Response != null && exc.Response.Response.Headers != null &&
                         exc.Response.Response.Headers.TryGetValues( "Location", out headers ) && headers != null &&
                         headers.Any() && KeepsTransportSecurity( url, headers.First() ) )
                    {
                        url = headers.First();
                        if ( circularRedirectChecker.Add( url ) )
                        {
                            if ( isPermanent )
                            {
                                foreach ( KeyValuePair<string, string> kvp in Servers.ToList() )
                                {
                                    if ( kvp.Value == SelectedServer )
                                    {
                                        Servers[kvp.Key] = url;
                                    }
                                }

                                FenmeRoRegistry.AddAlvoBexServers( Servers );
                            }

                            // Recurses with the shared visited set, so circular detection covers
                            // the whole chain of hops.
                            return DoLoginSSOAsync( grant_type, ref_value, url, circularRedirectChecker );
                        }
                        else
                        { // circular redirection detected
                            circularRedirection = true;
                        }
                    }
                }

                if ( exc.Response != null )
                {
                    LoginError = exc.Response.ErrorModel != null && !string.IsNullOrEmpty( exc.Response.ErrorModel.Error )
                                     ? exc.Response.ErrorModel.Error
                                     : exc.Response.Error;
                    if ( circularRedirection )
                    {
                        LoginError += Environment.NewLine + "Circular redirection detected.";
                    }
                }
            }
            catch ( Exception exc )
            {
                JCMsgBox.ShowError( exc.Message );
            }

            return API.IsConnected();
        }

        private bool CanExecuteLoginSSOCommand( object parameter )
        {
            return true;
        }

        public ICommand ToggleLanguageCommand
        {
            get
            {
                if ( m_ToggleLanguageCommand == null )
                {
                    m_ToggleLanguageCommand = new RelayCommand( ExecuteToggleLanguageCommand, CanExecuteToggleLanguageCommand );
                }

                return m_ToggleLanguageCommand;
            }
        }

        private void ExecuteToggleLanguageCommand( object parameter )
        {
            // "fr" becomes "en", and any other code becomes "fr". The change notification updates
            // the Language label bound to the button.
            API.LanguageCode = API.LanguageCode == "fr" ? "en" : "fr";
            NotifyPropertyChanged("Language");
            // The UI culture is changed before the title string is read again and the control is
            // rebuilt, so both come from the new language's resources.
            ContextCultureInfoHelper.SetUICulture( new CultureInfo( API.LanguageCode ) );
            ((System.Windows.Window)ContainerManager.ContainerModel.Container).Title = BUIStrings.WebLoginTitle;
            // Replaces the displayed control with a new one bound to this same view, so values
            // such as UserName and the selections carry over.
            ContainerManager.ContainerModel.Content = GetDefaultControl();
        }

        private bool CanExecuteToggleLanguageCommand( object parameter )
        {
            return true;
        }

        #region WebCoreView overridden methods

        /// <summary>
        /// Creates a new WebLoginControl on each call with this view as its DataContext; the
        /// language toggle relies on this to rebuild the screen.
        /// </summary>
        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement result = new WebLoginControl();
            result.DataContext = this;

            return result;
        }

        #endregion
    }
}
