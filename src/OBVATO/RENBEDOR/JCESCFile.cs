/*
 * Wraps a file returned by the registry service. The constructor takes the name and the base64
 * text from the service object, decodes the text into an in-memory stream, and exposes that stream
 * as Data. SaveFile writes Data to disk. Both methods log their calls through a logger that is
 * created on first use and report errors only to that log, so a failed decode leaves Data null.
 */
using System;
using System.IO;
using OBVATO.Utilities.Logging;
using OBVATO.Core.ThirdParty;
using OBVATO.RENBEDOR.RENBEDORSoap;

namespace OBVATO.RENBEDOR
{
    /// <summary>
    /// Summary description for RENBEDORFile.
    /// </summary>
	public class JCESCFile : IIncorpoFile
    {
        private MemoryStream m_Data;
        private Logger m_logger=null;
        public JCESCFile(OBVATO.RENBEDOR.RENBEDORSoap.RENBEDORFile file)
        {
            this.Name = file.fileName;
            // Url holds the base64 file content, not an address. It has to be set before
            // GetMemoryStream runs, because that method decodes this property.
            this.Url = file.file;
            this.Data = this.GetMemoryStream();
        }
        public string Name { get; set; }
        public string Url { get; set; }
        public MemoryStream Data
        {
            get { return m_Data; }
            // Only the constructor assigns this, through GetMemoryStream.
            private set
            {
                if (m_Data != value)
                {
                    m_Data = value;
                }
            }

        }
        /// <summary>
        /// Overwrites an existing file of that name. Errors are logged, not rethrown, so callers
        /// get no sign of failure; when Data is null nothing is written and this is only logged.
        /// </summary>
        public void SaveFile(String FileName)
        {
            using (MethodLogger trace = LoggerHelper.CreateMethodLogger(this.Log, "SaveFile"))
            {
                try
                {
                    if (Data == null)
                        throw new InvalidOperationException("No file data to save.");
                    using (Stream fs = new FileStream(FileName, FileMode.Create))
                    {
                        // WriteTo copies the stream's whole buffer whatever its Position is, so
                        // earlier reads of Data do not shorten the saved file.
                        Data.WriteTo(fs);
                        fs.Flush();
                    }
                }
                catch (Exception ex)
                {
                    LoggerHelper.Exception(this.Log, ex, Logger.Level.ERROR);
                }
            }
        }
        /// <summary>
        /// Decodes Url into a new stream rewound to the start. Invalid base64 or a null Url is
        /// logged, and null is returned instead of throwing.
        /// </summary>
        private MemoryStream GetMemoryStream()
        {
            using (MethodLogger trace = LoggerHelper.CreateMethodLogger(this.Log, "GetMemoryStream"))
            {
                try
                {
                    MemoryStream stream = new MemoryStream();
                    Byte[] byteArray = Convert.FromBase64String(this.Url);
                    stream.Write(byteArray, 0, byteArray.Length);
                    // Rewound so that readers of Data start at the first byte rather than at the
                    // end of what was written.
                    stream.Position = 0L;
                    return stream;
                }
                catch (Exception ex)
                {
                    LoggerHelper.Exception(this.Log, ex, Logger.Level.ERROR);
                }
            }
            return null;
        }
        /// <summary>
        /// The logger is created on first access and reused, so both methods share one instance.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger(typeof(JCESCFile).Name);
                return m_logger;
            }
        }
    }
}
