/*
 * Request body built and posted by ATJobDef.AddJobDef; JobVersion travels as a string, and Id is
 * never set there, so it is sent as 0.
 */
using System;

namespace OBVATO.WebApi.Client
{
    public class JobDefForm
    {
        public int Id { get; set; }
        public string AppEnvKey { get; set; }
        public string EntityKey { get; set; }
        public DateTime? DelayedStartTime { get; set; }
        public string Parameters { get; set; }
        public int Priority { get; set; }
        public string JobVersion { get; set; }
        public string Type { get; set; }
        public string ServiceApiKey { get; set; }
    }
}
