/*
 * Posts a serialized matter-list selection and returns the export data container the server sends
 * back, or null when not connected.
 */
using OBVATO.DataContracts;
using OBVATO.WebApi.Client;
using Newtonsoft.Json;

namespace AlvoBex.Client
{
    public class ATImportExport
    {
        public const string c_GetMatterExportDataURL = "api/import-export/get-matter-export-data";

        public static DCJCDataContainer GetMatterExportData(AlvoBexClient api, MultiSelectionViewModel<MatterListForm> form)
        {
            if (api.IsConnected())
            {
                // There is no try block here, unlike the other request helpers, so request and
                // JSON errors reach the caller.
                JsonRequest req = new JsonRequest(c_GetMatterExportDataURL, JsonConvert.SerializeObject(form));
                var response = api.Post(req);
                return JsonConvert.DeserializeObject<DCJCDataContainer>(response.Body);
            }

            return null;
        }

    }
}
