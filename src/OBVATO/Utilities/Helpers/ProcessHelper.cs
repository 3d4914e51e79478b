namespace OBVATO.Utilities.Helpers
{
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.ConstrainedExecution;

    public static class ProcessHelper
    {
        /// <summary>
        /// A missing path is silently ignored and nothing is started. The working directory is set
        /// to the executable's own folder.
        /// </summary>
        public static void LaunchProcess(string processPath, bool wait = false, string arguments = "")
        {
            if (File.Exists(processPath))
            {
                // Prepare the process to run
                ProcessStartInfo start = new ProcessStartInfo(processPath, arguments)
                {
                    // Do not redirect the output
                    RedirectStandardOutput = false,
                    RedirectStandardError = false,
                    RedirectStandardInput = false,

                    // Do not use the shell to start the process
                    UseShellExecute = false,

                    // set the process working directory
                    WorkingDirectory = Path.GetDirectoryName(processPath)
                };

                // The Process object is never disposed, and its handle stays open until it is
                // finalized.
                Process process = new Process { StartInfo = start };

                // Run the external process & wait for it to finish
                process.Start();

                if (wait)
                    process.WaitForExit();
            }
        }
    }
}
