/*
 * Groups routes and calls for requests, import and export data. The calls read pending imports,
 * post batch edits to them, and page through matters and invoices for export starting at a given
 * id. None of the calls catch exceptions, and each returns null, or does nothing, when the client
 * is not connected.
 */
using OBVATO.WebApi.Client;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace AlvoBex.Client
{
    public class ATThirdPartyData
    {
        #region URL's
        public const string c_RequestsListURL = "api/requests/list";
        public const string c_RequestsFiltersURL = "api/requests/filters";
        public const string c_RequestsLastModDateURL = "api/requests/last-mod-date";
      
        public const string c_GetPendingImportMaitreURL = "api/importmaitre/get-pendings";
        public const string c_BatchEditImportMaitreURL = "api/importmaitre/batch-edit";
        
        public const string c_GetMattersExportMaitreURL = "api/exportmaitre/matters";
        public const string c_GetTecsExportMaitreURL = "api/exportmaitre/tecs";
        
        public const string c_GetExportInvoicesURL = "api/export/invoices";

        #endregion

        #region Methods
        /// <summary>
        /// Get info about pending imports
        /// </summary>
        /// <param name="api"></param>
        /// <returns></returns>
        public static BatchImportMaitreViewModel GetPendingImportMaitre(AlvoBexClient api)
        {
            BatchImportMaitreViewModel result = null;
            if (api.IsConnected())
            {
                Request request = new Request(c_GetPendingImportMaitreURL);
                // The body is deserialized as it arrives, and an error from the GET or the parse
                // reaches the caller.
                result = JsonConvert.DeserializeObject<BatchImportMaitreViewModel>(api.Get(request).Body);
            }
            return result;
        }

        public static void BatchEditImportMaitre(AlvoBexClient api, BatchImportMaitreViewModel form)
        {
            if (api.IsConnected())
            {
                // Null properties and properties equal to their type's default, such as 0 or
                // false, are left out of the JSON, so only set values are sent; the response is
                // not read.
                JsonRequest request = new JsonRequest(c_BatchEditImportMaitreURL, JsonConvert.SerializeObject(form, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore, Formatting = Formatting.None }));
                api.Post(request);
            }
        }

        public static ExportMaitreMattersViewModel GetExportMaitreMatters(AlvoBexClient api, int firstMatterId, int? maxCount)
        {
            ExportMaitreMattersViewModel result = null;
            if (api.IsConnected())
            {
                // firstId is always sent, and maxCount is added only when it has a value:
                // firstMatterId 100 with maxCount null sends only firstId=100, while maxCount 50
                // sends both.
                var parameters = new List<KeyValuePair<string, string>>();
                parameters.Add(new KeyValuePair<string, string>("firstId", firstMatterId.ToString()));
                if (maxCount != null)
                    parameters.Add(new KeyValuePair<string, string>("maxCount", maxCount.ToString()));

                Request request = new Request(c_GetMattersExportMaitreURL, parameters);
                result = JsonConvert.DeserializeObject<ExportMaitreMattersViewModel>(api.Get(request).Body);
            }
            return result;
        }

        /// <summary>
        /// Get info about exports invoices
        /// </summary>
        /// <param name="api"></param>
        /// <param name="firstInvoiceId"></param>
        /// <param name="maxCount"></param>
        /// <returns></returns>
        public static ExportInvoicesViewModel GetExportInvoices(AlvoBexClient api, int firstInvoiceId, int? maxCount)
        {
            ExportInvoicesViewModel result = null;
            if (api.IsConnected())
            {
                // Same parameter rule as the matters export: firstId is always sent, and maxCount
                // only when it is non-null.
                var parameters = new List<KeyValuePair<string, string>>();
                parameters.Add(new KeyValuePair<string, string>("firstId", firstInvoiceId.ToString()));
                if (maxCount != null)
                    parameters.Add(new KeyValuePair<string, string>("maxCount", maxCount.ToString()));

                Request request = new Request(c_GetExportInvoicesURL, parameters);
                // Without a catch, a failed GET or parse throws to the caller.
                result = JsonConvert.DeserializeObject<ExportInvoicesViewModel>(api.Get(request).Body);
            }
            return result;
        }

        #endregion
    }
}
