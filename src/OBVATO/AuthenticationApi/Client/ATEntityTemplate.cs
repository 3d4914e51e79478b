/*
 * Fetches entity template report rows. It posts an EntityTemplateListForm of ids to the
 * entity-template list route and deserializes the reply into a list of
 * EntityTemplateReportItemViewModel.
 */
using OBVATO.Core;
using OBVATO.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using OBVATO.WebApi.Client;
using OBVATO.WebAPI.Core;

namespace OBVATO.AuthenticationApi.Client
{
    public class ATEntityTemplate
    {

        public const string c_EntityTemplateListURL = "api/entity-template/list";

        /// <summary>
        /// Starts from an empty list, so a disconnected client or any exception returns an empty
        /// list rather than null. A body of JSON null still replaces the list with null.
        /// </summary>
        public static List<EntityTemplateReportItemViewModel> GetEntityTemplateList(WebAPIClient api, EntityTemplateListForm form)
        {
            List<EntityTemplateReportItemViewModel> res = new List<EntityTemplateReportItemViewModel>();
            try
            {
                if (api.IsConnected())
                {
                    JsonRequest request = new JsonRequest(c_EntityTemplateListURL, JsonConvert.SerializeObject(form));
                    res = JsonConvert.DeserializeObject<List<EntityTemplateReportItemViewModel>>(api.Post(request).Body);
                }
            }
            catch (Exception)
            {
            }

            return res;
        }
    }

    /// <summary>
    /// Ids is serialized as a JSON array of integers.
    /// </summary>
    public class EntityTemplateListForm
    {
        public int[] Ids { get; set; }
    }

    public class EntityTemplateReportItemViewModel
    {
        public int Id { get; set; }

        public int EntityId { get; set; }

        public string EntityKey { get; set; }

        public string EntityName { get; set; }

        public string EntityInternalName { get; set; }

        public string EntityTemplateName { get; set; }

        public string PartnerEntityId { get; set; }

        public bool IsActive { get; set; }
    }
}
