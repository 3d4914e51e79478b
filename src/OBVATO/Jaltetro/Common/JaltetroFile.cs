/*
 * Holds a file's location as three parts, all empty by default, and joins them with Path.Combine
 * into a folder path and a full file path.
 */
using System.IO;
using OBVATO.Core.WCF;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Core;
using OBVATO.Utilities.Logging;

namespace OBVATO.Jaltetro.Common
{
    public class JaltetroFile
    {
		public JaltetroFile()
	    {
			// Empty defaults keep FullPath and FullName from throwing, because Path.Combine
			// rejects null.
			MatterPath = string.Empty;
			SubFolder  = string.Empty;
			FileName   = string.Empty;			
		}

        public string MatterPath { get; set; }
        public string SubFolder { get; set; }
        public string FileName { get; set; }

        public bool IsBehindWall { get; set; }

        public string FullPath
        {
            // With SubFolder empty this equals MatterPath; a rooted SubFolder replaces MatterPath
            // entirely.
            get { return  Path.Combine(MatterPath,SubFolder); }
        }

        public string FullName
        {
            get { return Path.Combine(FullPath, FileName); }
        }
    }
}
