/*
 * Main window that runs the shared job processor and tears everything down on close. The
 * constructor installs the processor before binding. It then queues a job for each existing file
 * passed on the command line and signals the processor. The reset command logs out the cached API
 * connections. Closing is deferred: the close is cancelled and the processor is asked to stop. The
 * stop callback then, on the UI thread, clears temporary model files and attachment folders, logs
 * out and shuts the application down.
 */
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Utilities;
using JEWebClient.Properties;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace JEWebClient
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : JCCoreWindow
    {
        private ICommand m_ResetConnectionsCommand;

        #region Constructor & LifeCycle

        public MainWindow()
        {
            // Set before DataContext and InitializeComponent so the Processor property read by
            // bindings is already populated.
            JobItem.JobRequest.Processor = new JobItem.JobProcessor();
            DataContext = this;
            InitializeComponent();
            JCUIDispatcher.ExecuteTask(LaunchWorkerProcessing);
        }

        private void LaunchWorkerProcessing()
        {
            Processor.Start();
            // The first element is the program path, so it is skipped; paths that do not exist are
            // silently ignored.
            var args = Environment.GetCommandLineArgs().Skip(1);
            foreach (var file in args)
            {
                if (File.Exists(file))
                {
                    Processor.AddJob(new JobItem.ValriRioJob(file));
                }
            }
            // Signalled once, after all command-line jobs are queued.
            Processor.Signal();
        }

        public JobItem.JobProcessor Processor => JobItem.JobRequest.Processor;

        #endregion Constructor & LifeCycle

        #region Commands 

        public ICommand ResetConnectionsCommand
        {
            get
            {
                if (m_ResetConnectionsCommand == null)
                {
                    m_ResetConnectionsCommand = new RelayCommand(x => ExecuteResetConnectionsCommand(), x => CanExecuteResetConnectionsCommand());
                }
                return m_ResetConnectionsCommand;
            }
        }

        private void ExecuteResetConnectionsCommand()
        {
            BTWebApiClient.Logout();
        }

        /// <summary>
        /// Enabled only while at least one connection is cached.
        /// </summary>
        private bool CanExecuteResetConnectionsCommand()
        {
            return BTWebApiClient.Connections.Count > 0;
        }

        #endregion Commands

        #region Event interceptors

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            Processor.RequestStop(() =>
            {
                JCUIDispatcher.ExecuteUI(() =>
                {
                    // Clean up our tmp models directory
                    var tmpdir = JobItem.ValriRioJob.GetTempModelDir();
                    if (Directory.Exists(tmpdir))
                    {
                        foreach (var file in Directory.EnumerateFiles(tmpdir))
                        {
                            try
                            {
                                // A file that cannot be deleted is skipped so the rest of the
                                // cleanup still runs.
                                File.Delete(file);
                            }
                            catch { }
                        }
                    }
                    // Clean up our tmp attachment directories
                    var tmpAttDir = JobItem.ValriRioJob.GetTempAttachmentDir(false);
                    if (Directory.Exists(tmpAttDir))
                    {
                        foreach (var dir in Directory.EnumerateDirectories(tmpAttDir))
                        {
                            try
                            {
                                Directory.Delete(dir, true);
                            }
                            catch { }
                        }
                    }
                    // Close papi connections
                    BTWebApiClient.Logout();
                    Application.Current.Shutdown();
                });
            });
            // Cancels this close; the application ends only when the stop callback calls Shutdown
            // after cleanup.
            e.Cancel = true;
        }

        #endregion Event interceptors
    }
}
