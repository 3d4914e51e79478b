using System;
using System.IO;
using Newtonsoft.Json;
using OBVATO.Core.ThirdParty;

namespace OBVATO.SYRANOR
{
    /// <summary>
    /// A document the filing service returns once a request is done (certificate, articles...):
    /// its name at the service, the file name to keep it under, and its content once fetched
    /// (JCCRAC.GetFileStream).
    /// </summary>
    public class JCCRACFinalDocument : IIncorpoFile
    {
        public string Name { get; set; }

        public string JCFileName { get; set; }

        [JsonIgnore]
        public MemoryStream Data { get; set; }

        /// <summary>
        /// Writes the content to the file, replacing it; nothing is written before the content is
        /// fetched.
        /// </summary>
        public void SaveFile(string FileName)
        {
            if (Data == null)
                throw new InvalidOperationException("The content of " + Name + " has not been fetched.");
            using (Stream fs = new FileStream(FileName, FileMode.Create))
            {
                Data.WriteTo(fs);
            }
        }
    }
}
