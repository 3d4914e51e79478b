/*
 * Copies a JobDef into a JobDefForm, serializes it to JSON and posts it to the "api/jobdef" route
 * through the given WebAPIClient, returning the ApiResponse.
 */
using System;
using OBVATO.Core.DataObjects;
using Newtonsoft.Json;

namespace OBVATO.WebApi.Client
{
    public class ATJobDef
    {
        public const string c_AddJobDefURL = "api/jobdef";

        public static ApiResponse AddJobDef(WebAPIClient api, JobDef jobDef, string serviceApiKey)
        {
            try
            {
                // Blank or whitespace-only Parameters are sent as null rather than as an empty
                // string, and JobVersion is sent as its string form.
                JobDefForm form = new JobDefForm
                {
                    AppEnvKey = jobDef.AppEnvKey,
                    EntityKey = jobDef.EntityKey,
                    DelayedStartTime = jobDef.DelayedStartTime,
                    Parameters = string.IsNullOrWhiteSpace(jobDef.Parameters) ? null : jobDef.Parameters,
                    Priority = jobDef.Priority,
                    JobVersion = jobDef.JobVersion.ToString(),
                    Type = jobDef.Type,
                    ServiceApiKey = serviceApiKey
                };

                var r = new JsonRequest(c_AddJobDefURL, JsonConvert.SerializeObject(form));
                return api.Post(r, false);
            }
            catch
            {
            }

            // Any exception from building, serializing or posting lands here, so null means the
            // call failed.
            return null;
        }
    }
}
