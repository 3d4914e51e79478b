/*
 * Runs a multi-factor sign-in for one entity inside a fixed-size login window. The user is offered
 * a device, an authentication is started for that device, and then the one-time code the user
 * types is validated. Each remote call runs in a Task.Factory.StartNew task. Its result is applied
 * in the second delegate given to JCUIDispatcher.ContinueWithUI, and StartLoading and EndLoading
 * bracket each call so that IsLoading counts the work still outstanding. Whichever step returns an
 * extended claims key ends the flow: the client token is refreshed with that key, m_Result becomes
 * true and the container closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Threading.Tasks;
using AlvoBex.Client;
using OBVATO.WebApi.Client;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities;
using OBVATO.Core.UI;
using OBVATO.Licensing.UI;
using OBVATO.AuthenticationApi.Client;
using PingID = OBVATO.AuthenticationApi.Client.PingID;

namespace OBVATO.Business.UI
{
    public class WebMFAView : WebCoreView
    {
        /// <summary>
        /// Every load, authenticate and validate step does nothing when this key is null or empty.
        /// </summary>
        private string m_EntityKey;
        /// <summary>
        /// Copied from Api.UserName at construction and used as the address of the email device
        /// built in LoadUserDevices.
        /// </summary>
        private string m_EmailAddress;

        private PingID.Device[] m_UserDevices;
        private PingID.Device m_CurrentDevice;
        private PingID.Authentication m_Authentication;
        private string m_OTP;
        private string m_OTPError;
        private ICommand m_AuthenticateCommand;
        private ICommand m_ValidateOTPCommand;
        /// <summary>
        /// A counter, not a flag, so overlapping operations keep IsLoading true until each one has
        /// called EndLoading.
        /// </summary>
        private int m_IsLoadingCount;
        /// <summary>
        /// Set true only by SetExtendedClaimsKey, and reported to the ShowModless callback when the
        /// window closes.
        /// </summary>
        private bool m_Result;

        #region Constructors 

        public WebMFAView(AlvoBexClient Api, string entityKey)
            : base(Api, null)
        {
            this.m_EntityKey = entityKey;
            this.m_EmailAddress = Api.UserName;
        }

        #endregion
        #region Methods

        /// <summary>
        /// Returns whatever ContainerManager.ShowModal returns for the login window hosting this
        /// view.
        /// </summary>
        public bool ShowDialog()
        {
            this.Title = BUIStrings.MFATitle;
            JCCoreWindow window = new JCLoginWindow();
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.ResizeMode = ResizeMode.NoResize;
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            return ContainerManager.ShowModal(window, this.Title, this.ControlView, this);
        }

        public void ShowModless(Action<bool> onComplete)
        {
            // Reset so that an earlier successful run is not reported again; closing the window
            // before a claims key arrives reports false.
            this.m_Result = false;
            this.Title = BUIStrings.MFATitle;
            JCCoreWindow window = new JCLoginWindow();
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.ResizeMode = ResizeMode.NoResize;
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // The callback runs on every close of the window, and passes the value m_Result holds
            // at that moment.
            window.Closed += (x, y) =>
            {
                onComplete.Invoke(this.m_Result);
            };
            ContainerManager.ShowNonModal(window, this.Title, this.ControlView, this);
        }

        #endregion
        #region ViewModel
         
        protected AuthenticatioAPIClient AuthenticationAPI
        {
            get
            {
                // The as-cast yields null for an API object of another type, and reading
                // AuthenticationAPI on it then throws a NullReferenceException.
                return (this.API as AlvoBexClient).AuthenticationAPI;
            }
        }

        public PingID.Device[] UserDevices
        {
            get { return this.m_UserDevices; }
            set
            {
                // Arrays compare by reference here, so assigning a new array with the same
                // contents still raises the change notification.
                if (this.m_UserDevices != value)
                {
                    this.m_UserDevices = value;
                    this.NotifyPropertyChanged("UserDevices");
                }
            }
        }

        public PingID.Device CurrentDevice
        {
            get { return this.m_CurrentDevice; }
            set
            {
                if (m_CurrentDevice != value)
                {
                    this.m_CurrentDevice = value;
                    this.NotifyPropertyChanged("CurrentDevice");
                    // OTPDescription is computed from CurrentDevice, so bindings to it are
                    // refreshed as well.
                    this.NotifyPropertyChanged("OTPDescription");
                }
            }
        }

        public PingID.Authentication Authentication
        {
            get { return this.m_Authentication; }
            set
            {
                if (this.m_Authentication != value)
                {
                    this.m_Authentication = value;
                    this.NotifyPropertyChanged("Authentication");
                }
            }
        }

        public string OTP
        {
            get { return this.m_OTP; }
            set
            {
                if (this.m_OTP != value)
                {
                    this.m_OTP = value;
                    this.NotifyPropertyChanged("OTP");
                }
            }
        }

        public string OTPDescription
        {
            get 
            {
                // Stays empty when no device is selected or the device type is not Email, SMS or
                // Voice. Email shows the address; SMS and Voice show the phone number.
                string description = string.Empty;

                if (this.CurrentDevice != null)
                {
                    switch (this.CurrentDevice.DeviceType)
                    {
                        case ("Email"):
                            description = string.Format(BUIStrings.OTPDescriptionEmail, this.CurrentDevice.EmailAddress);
                            break;
                        case ("SMS"):
                            description = string.Format(BUIStrings.OTPDescriptionSMS, this.CurrentDevice.PhoneNumber);
                            break;
                        case ("Voice"):
                            description = string.Format(BUIStrings.OTPDescriptionVoice, this.CurrentDevice.PhoneNumber);
                            break;
                    }
                }

                return description;
            }

        }

        public string OTPError
        {
            get { return this.m_OTPError; }
            set
            {
                if (this.m_OTPError != value)
                {
                    this.m_OTPError = value;
                    this.NotifyPropertyChanged("OTPError");
                }
            }
        }

        public void LoadUserDevices(Action onComplete)
        {
            // With an empty key, nothing loads and onComplete is never called.
            if (!string.IsNullOrEmpty(this.m_EntityKey))
            {
                PingID.Device[] devices = null;
                this.StartLoading();
                JCUIDispatcher.ContinueWithUI(Task.Factory.StartNew(() => 
                {
                    // Create email device
                    devices = new PingID.Device[]
                    {
                        new PingID.Device()
                        {
                            // The list is built locally and always holds exactly one Email device
                            // with Id "0". No devices are fetched here.
                            Id = "0",
                            DeviceType = "Email",
                            EmailAddress = this.m_EmailAddress,
                        }
                    };

                }),
                () =>
                {
                    // The devices variable is captured from the task, so it is read here only
                    // after the task has assigned it.
                    this.UserDevices = devices;
                    this.EndLoading();
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                }, false);
            }
        }

        public bool IsLoading
        {
            get { return this.m_IsLoadingCount != 0; }
        }

        public ICommand AuthenticateCommand
        {
            get
            {
                // Created once on first read, so bindings keep the same command instance.
                if (m_AuthenticateCommand == null)
                {
                    m_AuthenticateCommand = new RelayCommand(Authenticate);
                }
                return m_AuthenticateCommand;
            }
        }

        private void Authenticate(object obj)
        {
            // A Device passed as the command parameter replaces CurrentDevice. A null parameter,
            // as in OnControlViewLoaded, keeps the current selection.
            this.OTPError = string.Empty;
            if (obj != null && obj is PingID.Device)
            {
                this.CurrentDevice = obj as PingID.Device;
            }

            if (!string.IsNullOrEmpty(this.m_EntityKey) && this.CurrentDevice != null)
            {
                AuthenticationResultViewModel authResult = null;
                this.StartLoading();
                JCUIDispatcher.ContinueWithUI(Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // The first attempt names no device, and the service decides which one to
                        // use.
                        authResult = ATMFA.AuthenticateEntityMFA(this.AuthenticationAPI, this.m_EntityKey);
                    }
                    catch (ApiException ex)
                    {
                        // On a 405 the entity's registered devices are fetched, the first is
                        // selected, and the call is retried with its id and type. If the list
                        // comes back empty, CurrentDevice keeps its earlier value. An ApiException
                        // with any other status is swallowed, authResult stays null, and the
                        // continuation only ends loading.
                        if (ex.Response.Status == 405)
                        {
                            var devices = ATMFA.GetEntityMFAUserDevices(this.AuthenticationAPI, this.m_EntityKey);
                            this.UserDevices = devices;
                            if (this.UserDevices != null && this.UserDevices.Any())
                            {
                                this.CurrentDevice = this.UserDevices[0];
                            }

                            authResult = ATMFA.AuthenticateEntityMFA(this.AuthenticationAPI, this.m_EntityKey, 
                                new AuthenticateViewModel() 
                                {
                                    DeviceId = this.CurrentDevice.Id,
                                    DeviceType = this.CurrentDevice.DeviceType,
                                });
                        }
                    }

                }),
                () =>
                {
                    // A claims key finishes sign-in at once. Otherwise the returned Authentication
                    // is stored, so that ValidateOTP can send its Id.
                    if (authResult != null)
                    {
                        // Step1. Authentica success -> go to next step 
                        if (!string.IsNullOrEmpty(authResult.ExtendedClaimsKey))
                        {
                            this.SetExtendedClaimsKey(authResult.ExtendedClaimsKey);
                        }
                        else if (authResult.Authentication != null)
                        {
                            if (authResult.Authentication.Status == "LOCKED")
                            {
                                // A locked status shows an error, but the authentication is still
                                // stored on the next line.
                                this.OTPError = BUIStrings.MFAAuthStatusLocked;
                            }
                            this.Authentication = authResult.Authentication;
                        }
                    }

                    // Reached on every path, including a null result, so the loading count always
                    // returns to its earlier value.
                    this.EndLoading();
                }, false);
            }
        }

        public ICommand ValidateOTPCommand
        {
            get
            {
                if (m_ValidateOTPCommand == null)
                {
                    m_ValidateOTPCommand = new RelayCommand(ValidateOTP);
                }
                return m_ValidateOTPCommand;
            }
        }

        private void ValidateOTP(object obj)
        {
            this.OTPError = string.Empty;
            // Needs an Authentication from a prior Authenticate call and a code that is not just
            // whitespace. Otherwise only the error text is cleared.
            if (!string.IsNullOrEmpty(this.m_EntityKey) && !string.IsNullOrWhiteSpace(this.OTP) && this.Authentication != null)
            {
                AuthenticationResultViewModel authResult = null;
                this.StartLoading();
                JCUIDispatcher.ContinueWithUI(Task.Factory.StartNew(() =>
                {
                    // The code is checked against the authentication started earlier, identified
                    // by its Id.
                    authResult = ATMFA.ValidateEntityOTP(this.AuthenticationAPI, this.m_EntityKey,
                                new ValidateOTPViewModel()
                                {
                                    AuthenticationId = this.Authentication.Id,
                                    OTP = this.OTP,
                                });
                }),
                () =>
                {
                    if (authResult != null)
                    {
                        // Step1. Authentica success -> go to next step 
                        if (!string.IsNullOrEmpty(authResult.ExtendedClaimsKey))
                        {
                            this.SetExtendedClaimsKey(authResult.ExtendedClaimsKey);
                        }
                        else if (authResult.Authentication != null)
                        {
                            // INVALID_OTP and FAILED share one message. LOCKED has its own
                            // message, and any other status gets the generic error.
                            switch (authResult.Authentication.Status)
                            {
                                case ("INVALID_OTP"):
                                case ("FAILED"):
                                    this.OTPError = BUIStrings.MFAAuthStatusInvalidOTP;
                                    break;
                                case ("LOCKED"):
                                    this.OTPError = BUIStrings.MFAAuthStatusLocked;
                                    break;
                                default:
                                    this.OTPError = BUIStrings.MFAAuthStatusError;
                                    break;
                            }
                                
                        }
                    }

                    this.EndLoading();
                }, false);
            }
        }

        /// <summary>
        /// The token is refreshed with a single extendedClaimsKey pair before the result is flagged
        /// and the container closed with true.
        /// </summary>
        private void SetExtendedClaimsKey(string extendedClaimsKey)
        {
            (this.API as AlvoBexClient).RefreshToken(new List<KeyValuePair<string, string>>()
                {
                    new KeyValuePair<string, string>("extendedClaimsKey", extendedClaimsKey),
                });

            this.m_Result = true;
            ContainerManager.CloseContainer(true);
        }

        protected override void OnControlViewLoaded(object sender, RoutedEventArgs e)
        {
            base.OnControlViewLoaded(sender, e);
            // LoadUserDevices always yields one device when the entity key is set, so
            // authentication starts automatically here. With no key the callback never runs.
            this.LoadUserDevices(() =>
            {
                if (this.UserDevices.Length == 1)
                {
                    this.CurrentDevice = this.UserDevices[0];
                    this.Authenticate(null);
                }
            });
        }

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement control = new WebMFAControl();
            // Bindings in the control resolve against this view, for example AuthenticateCommand,
            // OTP and OTPDescription.
            control.DataContext = this;
            return control;
        }

        protected void StartLoading()
        {
            // The counter changes through JCUIDispatcher.ExecuteUI, so calls from the background
            // task and from the continuation update it the same way.
            JCUIDispatcher.ExecuteUI(() =>
                {
                    this.m_IsLoadingCount++;
                    this.NotifyPropertyChanged("IsLoading");
                });
        }

        protected void EndLoading()
        {
            JCUIDispatcher.ExecuteUI(() =>
                {
                    this.m_IsLoadingCount--;
                    this.NotifyPropertyChanged("IsLoading");
                    // Forces WPF to re-query CanExecute on commands once work finishes.
                    CommandManager.InvalidateRequerySuggested();
                });
        }

        #endregion
        #region Logging

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                // Created on first use and cached in m_logger.
                if (this.m_logger == null)
                {
                    this.m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Business.UI.WebMFAView");
                }
                return this.m_logger;
            }
        }

        private OBVATO.Utilities.Logging.Logger m_logger;

        #endregion ' Logging '
    }
}
