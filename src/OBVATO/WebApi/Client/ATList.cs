/*
 * Static helpers that post list-related requests through WebAPIClient and deserialize the JSON
 * reply into counts, item pages, filter definitions, saved filter settings or a last-modification
 * date. Each checks api.IsConnected() first and, when not connected, returns 0 or null without
 * sending anything. Most catch every exception and return that same default, so 0 or null can mean
 * either no data or a failed call. LoadFilterParams and SaveFilterParams have no catch and let
 * exceptions reach the caller, and GetList rethrows only when asked.
 */
using OBVATO.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace OBVATO.WebApi.Client
{
    public class ATList
    {
        public const string c_ClientListURL = "api/clients";

        public static long GetListCount(WebAPIClient api, string url, BaseListForm form, bool excludeFilters)
        {
            try
            {
                if (!api.IsConnected())
                    return 0;

                // The form is copied into a new JObject, so setting Offset to -1 and clearing
                // filters here leaves the caller's form unchanged.
                var jObject = JObject.FromObject(form);
                jObject["Offset"] = -1;

                // For a BaseListForm, which has no Filter or Filters, these lines add both keys
                // with null values rather than skipping them.
                if (excludeFilters)
                {
                    jObject["Filter"] = null;
                    jObject["Filters"] = null;
                }

                var r = new JsonRequest(url, jObject.ToString());
                return JsonConvert.DeserializeObject<long>(api.Post(r, false).Body);
            }
            catch { return 0; }
        }

        public static long GetListCount(WebAPIClient api, string url, JObject form)
        {
            try
            {
                if (!api.IsConnected())
                    return 0;

                // Unlike the other overload, this writes Offset -1 straight into the caller's
                // JObject, which keeps that value after the call.
                form["Offset"] = -1;
                var r = new JsonRequest(url, form.ToString());
                return JsonConvert.DeserializeObject<long>(api.Post(r, false).Body);
            }
            catch { return 0; }
        }

        public static IList<T> GetList<T>(WebAPIClient api, string url, BaseListForm form = null, bool rethrowException = false)
        {
            try
            {
                if (!api.IsConnected())
                    return null;

                // Without a form, the whole list with the default paging of a plain ListForm.
                var r = new JsonRequest(url, JsonConvert.SerializeObject(form ?? new ListForm()));
                return JsonConvert.DeserializeObject<IList<T>>(api.Post(r, false).Body);
            }
            catch
            {
                // throw; rethrows the original exception with its stack trace; without the flag,
                // any failure returns null.
                if (rethrowException)
                {
                    throw;
                }
            }
            return null;
        }

        public static IEnumerable<FilterViewModel> GetFilters(WebAPIClient api, string url, ListForm form)
        {
            try
            {
                if (!api.IsConnected())
                    return null;

                var r = new JsonRequest(url, JsonConvert.SerializeObject(form));
                // The converter creates the FilterViewModel subclass named by each element's
                // "type" field before filling it.
                return JsonConvert.DeserializeObject<IEnumerable<FilterViewModel>>(api.Post(r, false).Body, new FilterViewModelListConverter());
            }
            catch
            {
            }

            return null; 
        }

        public static ManageFiltersViewModel LoadFilterParams(WebAPIClient api, string url, SaveFiltersForm form)
        {
            if (!api.IsConnected())
                return null;

            var r = new JsonRequest(url, JsonConvert.SerializeObject(form));
            return JsonConvert.DeserializeObject<ManageFiltersViewModel>(api.Post(r, false).Body);
        }

        public static int SaveFilterParams(WebAPIClient api, string url, SaveFiltersForm form)
        {
            if (!api.IsConnected())
                return 0;

            var r = new JsonRequest(url, JsonConvert.SerializeObject(form));
            return JsonConvert.DeserializeObject<int>(api.Post(r, false).Body);
        }

        public static DateTime? GetLastModificationDate(WebAPIClient api, string url)
        {
            try
            {
                if (api.IsConnected())
                {
                    Request request = new Request(url);
                    // This is the only GET in the class; a JSON null body gives null, as does any
                    // failure.
                    return JsonConvert.DeserializeObject<DateTime?>(api.Get(request, false).Body);
                }
            }
            catch
            {
            }

            return null;
        }
    }
}
