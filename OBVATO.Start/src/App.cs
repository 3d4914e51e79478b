using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Utils;
using OBVATO.Licensing;
using OBVATO.Licensing.UI;
using OBVATO.Utilities;

namespace OBVATO.Start
{
    /// <summary>
    /// The main program's start. It does what the native host does with the OBVATO assembly: the login of
    /// OBVATO.Licensing.UI (the instance's settings file, the Context, PostgresDbStorage on the configured host, the
    /// login and its licence seat), the working context from the session token (ContextWrapper), the
    /// licensing module as LoadModule loads it, then the main window. Started as
    /// "OBVATO.Start.exe [/instance=NAME]", the form in which LicensingUIHelper.LaunchUpdate restarts it.
    /// </summary>
    public class App : Application
    {
        private string m_Token;
        private string m_ModuleId;

        [STAThread]
        public static int Main(string[] args)
        {
            return new App().Run();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // The login window closes before the main window opens: only the main window ends the program.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
            if (!CoreInitializer.IsInitiazed)
            {
                CoreInitializer.Intialize();
            }
            // The web hooks (an activity's changes, the hooks of the events) are sent through it.
            Singleton<WebHookManagerFactory>.Instance.Register(new WebHookManager());

            string instance = e.Args.Where(x => x.StartsWith("/instance=", StringComparison.OrdinalIgnoreCase))
                .Select(x => x.Substring("/instance=".Length)).FirstOrDefault();
            // Without an instance the login offers the instances of this computer.
            m_Token = LicensingUIHelper.Login(instance, string.IsNullOrEmpty(instance));
            if (string.IsNullOrEmpty(m_Token))
            {
                Shutdown(1);
                return;
            }

            ApplicationConfig config = Singleton<Contexts>.Instance.CurrentContext.Configuration;
            string userCode = ContextWrapper.InitializeTokenContext(config.FileName, m_Token);
            Context context = Singleton<Contexts>.Instance.CurrentContext;
            if (string.IsNullOrEmpty(userCode) || context == null)
            {
                Shutdown(1);
                return;
            }

            CoreModule.GetCoreModule(context);
            LicensingModule licensing = new LicensingModule(userCode, config.DatabaseName, config.FileName, string.Empty, IntPtr.Zero);
            // In the language the login was shown in, as the host calls LoadModuleLang.
            ModuleWrapperHelper.ModuleLanguage language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "fr"
                ? ModuleWrapperHelper.ModuleLanguage.French : ModuleWrapperHelper.ModuleLanguage.English;
            m_ModuleId = ModuleWrapperHelper.InitModule(licensing, language);
            if (!string.IsNullOrEmpty(m_ModuleId))
            {
                licensing.ShowLicensingWarnings();
            }

            MainView main = new MainView(context);
            main.Show();
            MainWindow = main.ContainerManager.ContainerModel.Container as Window;
            ShutdownMode = ShutdownMode.OnMainWindowClose;
        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (!string.IsNullOrEmpty(m_ModuleId))
            {
                ModuleWrapperHelper.ReleaseModule(m_ModuleId);
            }
            ContextWrapper.ReleaseTokenContext(m_Token);
            base.OnExit(e);
        }
    }
}
