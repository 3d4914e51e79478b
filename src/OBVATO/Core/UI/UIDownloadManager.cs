/*
 * Downloads one or more URLs to files, either in a plain loop or through a WebClient behind a
 * progress window. Both Download overloads build a fresh job queue and run DoDownload through the
 * UI dispatcher. In asynchronous mode the progress model's start action walks the queue. It starts
 * each download into a temp file and then blocks on an AutoResetEvent. The completion handler
 * copies the temp file to its destination, deletes it, ends the progress window after the last job
 * and signals the event. Result and error live in fields shared by these steps, and each job
 * overwrites m_Result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Core.UI
{
    public class JCDownloadManager
    {
        /// <summary>
        /// The unit is chosen once per file from its total size and then used for every progress
        /// update of that file.
        /// </summary>
        private enum DisplaySize
        {
            Byte,
            Kbyte,
            Mbyte
        }

        private Exception m_LastError = null;
        private WebClient m_WebClient;
        private Window m_ParentWindow;
        private JCProgressModel m_Progress;
        private bool m_Result;

        /// <summary>
        /// Set true before each job, so the first progress event of every file sets the bar maximum
        /// and the unit.
        /// </summary>
        private bool m_FirstDownloadProgressChanged;
        private DisplaySize m_DisplaySize;

        /// <summary>
        /// Filled by the Download overloads; the asynchronous path empties it by dequeuing, and the
        /// synchronous path only reads it.
        /// </summary>
        private Queue<DownloadJob> m_Jobs;
        private DownloadJob m_CurrentJob;
        /// <summary>
        /// Signalled by DownloadFileCompleted, or by BeginDownload when a start fails, to release
        /// the loop in SpawnDownloads.
        /// </summary>
        private AutoResetEvent m_JobsWait;
        private bool m_Asynchrone;

        public JCDownloadManager(Window parentWindow, bool asynchrone = true)
        {
            m_ParentWindow = parentWindow;
            m_Asynchrone = asynchrone;
        }

        /// <summary>
        /// The file name is everything after the last '/', so "a/b/c.zip" saves as "c.zip" in
        /// destinationFolder. A URL with no '/' uses the whole string.
        /// </summary>
        public bool Download(String[] urls, String destinationFolder)
        {
            m_Jobs = new Queue<DownloadJob>();
            for(int i = 0; i < urls.Length; i++)
            {
                String fileName = urls[i].Substring(urls[i].LastIndexOf('/') + 1);
                String destinationFile = System.IO.Path.Combine(destinationFolder, fileName);
                m_Jobs.Enqueue(new DownloadJob { Url = urls[i], DestinationFile = destinationFile });
            }

            return DoDownload();
        }

        /// <summary>
        /// Queues a single job with an explicit destination path instead of a name taken from the
        /// URL.
        /// </summary>
        public bool Download(String url, String destinationFile)
        {
            m_Jobs = new Queue<DownloadJob>();
            m_Jobs.Enqueue(new DownloadJob { Url = url, DestinationFile = destinationFile });

            return DoDownload();
        }

        public Exception LastError
        {
            get { return m_LastError; }
        }

        /// <summary>
        /// Created on first use and kept, so every job and both event hookups use the same
        /// instance.
        /// </summary>
        public WebClient WebClient
        {
            get
            {
                if (m_WebClient == null)
                {
                    m_WebClient = new WebClient();
                }

                return m_WebClient;
            }
        }

        private Boolean DoDownload()
        {
            // Runs the chosen mode through the UI dispatcher and returns its result to the caller.
            return Singleton<JCUIDispatcher>.Instance.Current.Invoke<Boolean>(() =>
            {
                return m_Asynchrone ? DoDownloadAsync() : DoDownloadSync();
            });
        }

        private Boolean DoDownloadAsync()
        {
            // An empty queue returns false without showing the progress window.
            if(m_Jobs.Count == 0)
                return false;

            // Resets shared state so nothing from an earlier call leaks into this one.
            m_Result = false;
            m_FirstDownloadProgressChanged = true;
            m_LastError = null;

            #region Event registration and Progress Window setup

            WebClient.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(DownloadFileCompleted);
            WebClient.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(DownloadProgressChanged);

            m_Progress = new JCProgressModel(new JCProgress());
            m_Progress.OnStartAction = () => { SpawnDownloads(WebClient); };
            // The action clears itself so a repeated cancel does nothing. The cancelled download
            // then completes with Cancelled set, which makes m_Result false.
            m_Progress.OnCancelAction = () =>
            {
                m_Progress.OnCancelAction = null;
                if (WebClient.IsBusy)
                {
                    WebClient.CancelAsync();
                }
            };

            #endregion

            m_Progress.Start();
            
            // Removing with new delegate instances works because delegate equality compares target
            // and method, so the handlers added above are detached and do not pile up on the
            // reused WebClient.
            WebClient.DownloadFileCompleted -= new System.ComponentModel.AsyncCompletedEventHandler(DownloadFileCompleted);
            WebClient.DownloadProgressChanged -= new System.Net.DownloadProgressChangedEventHandler(DownloadProgressChanged);

            return m_Result;
        }

        /// <summary>
        /// Writes straight to each destination without temp files or progress. The first exception
        /// stops the loop and returns false without recording LastError, and an empty queue returns
        /// true.
        /// </summary>
        private Boolean DoDownloadSync()
        {
            Boolean retVal = true;

            try
            {
                foreach(DownloadJob x in m_Jobs)
                {
                    WebClient.DownloadFile(x.Url, x.DestinationFile);
                }
            }
            catch(Exception)
            {
                retVal = false;
            }

            return retVal;
        }

        private void SpawnDownloads(WebClient client)
        {
            // Starts unsignalled, so WaitOne blocks until the current job finishes or fails to
            // start.
            m_JobsWait = new AutoResetEvent(false);

            while(m_Jobs.Count > 0)
            {
                m_CurrentJob = m_Jobs.Dequeue();

                BeginDownload(client);

                m_JobsWait.WaitOne();
            }
        }

        private void BeginDownload(WebClient client)
        {
            try
            {
                m_FirstDownloadProgressChanged = true;
                m_Progress.Progress.Description = System.IO.Path.GetFileName(m_CurrentJob.DestinationFile);
                // Downloading into a temp file means the destination is only replaced after a
                // complete, uncancelled download.
                m_CurrentJob.TempFile = Path.GetTempFileName();

                client.DownloadFileAsync(new Uri(m_CurrentJob.Url), m_CurrentJob.TempFile);
            }
            catch (Exception ex)
            {
                m_LastError = ex;
                m_Result = false;

                // When the failing job was the last one, no completion event will end the progress
                // window, so it is ended here.
                if (m_Jobs.Count == 0)
                {
                    m_Progress.End();
                }

                m_JobsWait.Set();
            }
        }

        private void DownloadProgressChanged(Object sender, DownloadProgressChangedEventArgs e)
        {
            if (m_FirstDownloadProgressChanged)
            {
                m_Progress.Progress.Maximum = e.TotalBytesToReceive;

                // Above 10MB counts in megabytes, above 10KB in kilobytes, otherwise in bytes. An
                // unknown size reported as -1 falls to bytes.
                if (e.TotalBytesToReceive > 10485760) //10MB
                {
                    m_DisplaySize = DisplaySize.Mbyte;
                }
                else if (e.TotalBytesToReceive > 10240) //10KB
                {
                    m_DisplaySize = DisplaySize.Kbyte;
                }
                else
                {
                    m_DisplaySize = DisplaySize.Byte;
                }

                m_FirstDownloadProgressChanged = false;
            }

            m_Progress.Progress.Value = e.BytesReceived;
            
            String displaySize = UIStrings.Txt_Bytes;
            Double recieved = e.BytesReceived;
            Double total = e.TotalBytesToReceive;

            switch (m_DisplaySize)
            {
                case DisplaySize.Kbyte:
                    displaySize = UIStrings.Txt_Kilobytes;
                    recieved = recieved / 1024;
                    total = total / 1024;
                    break;
                case DisplaySize.Mbyte:
                    displaySize = UIStrings.Txt_Megabytes;
                    recieved = recieved / (1024 * 1024);
                    total = total / (1024 * 1024);
                    break;
            }

            // For 2,500,000 of 5,000,000 bytes the unit is kilobytes, shown as "2441.4 / 4882.8"
            // followed by the kilobyte label.
            m_Progress.Progress.Details = String.Format("{0:F1} / {1:F1} {2}", recieved, total, displaySize);
        }

        private void DownloadFileCompleted(Object sender, AsyncCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                m_Result = false;
            }
            else if (e.Error != null)
            {
                m_LastError = e.Error;
                m_Result = false;
            }
            else
            {
                // A successful download is copied over any existing destination. The result and
                // error come from Helpers.Try.
                m_Result = Helpers.Try(() =>
                {
                    File.Copy(m_CurrentJob.TempFile, m_CurrentJob.DestinationFile, true);
                }, out m_LastError);
            }

            // The temp file is deleted whatever the outcome, including cancellation and errors.
            Helpers.Try(() =>
            {
                File.Delete(m_CurrentJob.TempFile);
            });

            if (m_Jobs.Count == 0)
            {
                m_Progress.End();
            }

            // Releases SpawnDownloads so it dequeues the next job or leaves its loop.
            m_JobsWait.Set();
        }
    }

    /// <summary>
    /// TempFile is only set once BeginDownload starts the job.
    /// </summary>
    internal class DownloadJob
    {
        public String Url { get; set; }
        public String DestinationFile { get; set; }
        public String TempFile { get; set; }
    }
}
