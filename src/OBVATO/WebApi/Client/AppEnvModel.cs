/*
 * Plain data holder describing an app environment: keys, names, root URLs and paths, a running
 * state code, version, scheduled-update support and an infra id.
 */
using OBVATO.Core.DataObjects;
using System.Collections.Generic;

namespace OBVATO.WebApi.Client
{
    //Class maps with the OBVATO.Core Model AppEnvModel
    public class AppEnvModel
    {
        public int Id { get; set; }        
        public string AppEnvKey { get; set; }
        public string Name { get; set; }
        public string AppRootUrl { get; set; }
        public string ApiRootUrl { get; set; }
        public int RunningState { get; set; }
        public string GedRootPath { get; set; }
        public string ConfigRootPath { get; set; }
        /// <summary>
        /// Keyed by string with string values; it stays null unless set, since nothing here creates
        /// it.
        /// </summary>
        public Dictionary<string, string> DependentUrls { get; set; }
        public string AppVersion { get; set; }
        public bool SupportScheduledUpdates { get; set; }
        public int InfraId { get; set; }
    }
}
