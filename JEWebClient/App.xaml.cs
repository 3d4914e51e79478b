/*
 * Starts the client as either an installer or a single request endpoint. With "-install" as the
 * first argument, Install registers the .jcw file association, a Word add-in manifest and a server
 * list, and shutdown is requested. Otherwise core initialization runs and a JobRequestPipe server
 * is opened. If OpenServer fails, the remaining arguments are sent through that pipe as one
 * request, and shutdown is requested.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;

using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities;

using JEWebClient.JobItem;
using System.Reflection;

namespace JEWebClient
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Created in OnStartup and kept in this field for the life of the application.
        /// </summary>
        JobRequestPipe server;
        [DllImport("shell32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern void SHChangeNotify(uint wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);

        protected override void OnStartup(StartupEventArgs e)
        {
            SecurityProtocolsInitialiser.Initialize();

            // Element 0 is the executable path, so args[1] is the first real argument; the switch
            // matches in any case, such as "-INSTALL".
            string[] args = Environment.GetCommandLineArgs();
            if (args.Count() > 1 && "-install".Equals(args[1], StringComparison.OrdinalIgnoreCase))
            {

                this.Install(args.Skip(2));
                Current.Shutdown();
              
            }

            if (!CoreInitializer.IsInitiazed)
            {
                CoreInitializer.Intialize();
            }
            server = new JobRequestPipe();
            // A false result hands the command line over instead of running a second server here.
            if (!server.OpenServer())
            {
                // Opening a.jcw and b.jcw gives the request "a.jcw\r\nb.jcw" on Windows; with no
                // arguments an empty string is sent.
                string openingTrackFile = string.Join(Environment.NewLine, args.Skip(1));
                server.SendRequest(openingTrackFile);
                Current.Shutdown();

            }


            base.OnStartup(e);
        }
        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
        }



        /// <summary>
        /// Writes file association, add-in and server settings in that order; any exception stops
        /// the rest and is shown as a message box.
        /// </summary>
        protected void Install(IEnumerable<string> servers)
        {
            try
            {
                string ProgId_Key = ".jcw";
                string ProgId_Value = "FenmeRo.jcw";
                string command_Key = "shell\\open\\command";

                // The .jcw default value is written only when the key is absent, so an existing
                // mapping is left untouched.
                if (Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(ProgId_Key) == null)
                {
                    Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(ProgId_Key).SetValue(null, ProgId_Value, Microsoft.Win32.RegistryValueKind.String);

                }
                // The ProgId tree is removed first so stale verbs disappear; false avoids an
                // exception on a first install.
                Microsoft.Win32.Registry.ClassesRoot.DeleteSubKeyTree(ProgId_Value, false);
                Microsoft.Win32.RegistryKey comm_key = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(ProgId_Value).CreateSubKey(command_Key);
                string exectPath = Assembly.GetExecutingAssembly().Location;
                // The quotes keep the executable path and a document path containing spaces whole.
                comm_key.SetValue(null, "\"" + exectPath + "\" \"%1\"", Microsoft.Win32.RegistryValueKind.String);
                comm_key.Close();

                //Notify program association change
                SHChangeNotify(0x08000000, 0x0000, IntPtr.Zero, IntPtr.Zero);

                // The manifest is looked for beside the executable, then in its AddinsOffice
                // subfolder; the add-in step is skipped if neither exists.
                string fpath = Path.GetDirectoryName(exectPath);
                string vstoManifest = Path.Combine(fpath, "JE.Office.AddIn.Word.Web.vsto");
                if (!File.Exists(vstoManifest))
                    vstoManifest = Path.Combine(fpath, "AddinsOffice", "JE.Office.AddIn.Word.Web.vsto");
               
                if (File.Exists( vstoManifest))
                {
                    string AdInKey = @"SOFTWARE\Wow6432Node\Microsoft\Office\Word\Addins\JE10WEB.Office.AddIn.Word.Web";
                    // An existing add-in key is never overwritten.
                    if (Microsoft.Win32.Registry.LocalMachine.OpenSubKey(AdInKey) == null)
                    {
                        Microsoft.Win32.RegistryKey AdIn_key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(AdInKey);
                        AdIn_key.SetValue("Description", "FenmeRo - IxdeVex 10 Web", Microsoft.Win32.RegistryValueKind.String);
                        AdIn_key.SetValue("FriendlyName", "FenmeRo - IxdeVex 10 Web", Microsoft.Win32.RegistryValueKind.String);
                        AdIn_key.SetValue("LoadBehavior", 3, Microsoft.Win32.RegistryValueKind.DWord);
                        AdIn_key.SetValue("Manifest", vstoManifest + "|vstolocal");
                        AdIn_key.Close();
                    }

                }
                Dictionary<string, string> serversDict = new Dictionary<string, string>();
                if (servers != null && servers.Any())
                {
                    foreach( string server in servers)
                    {
                        string[] details = server.Split(new char[] { ';' });

                        if (details.Length > 1)
                            serversDict[details[0]] = details[1];
                    }
                }
                else
                    serversDict.Add("Production", "https://api.webserver.example/je/web/");
                // This can be zero when arguments were given but none contained ';', and then no
                // servers are stored.
                if (serversDict.Count > 0)
                    FenmeRoRegistry.AddAlvoBexServers(serversDict);

            }
            catch (Exception ex)
            {
                // Registry changes made before the failure are not undone.
                JCMsgBox.ShowError(ex.Message);
            }
        }

    }
    

}
