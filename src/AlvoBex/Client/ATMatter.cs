/*
 * Wraps the matter endpoints: reading one matter by id with a GET, reading indexed details with a
 * POST of an anonymous Id object, and exporting all matters to a spreadsheet or CSV file. The
 * export methods first post a selection, then receive a public document descriptor. They then hand
 * its Filepath to ATJaltetro.DownloadPublicDoc, which writes the file at destinationPath. The read
 * methods return null when not connected or on any error. The export methods return false on error
 * and fall back to a File.Exists check when not connected.
 */
using System;
using System.IO;
using OBVATO.WebApi.Client;
using Newtonsoft.Json;

namespace AlvoBex.Client
{
    public class ATMatter
    {
        /// <summary>
        /// Every route here carries the 9.0 prefix; of these constants only c_MatterURL has a
        /// placeholder, which is filled with the matter id.
        /// </summary>
        public const string c_MatterListURL = "api/9.0/matters";
        public const string c_MatterDetailsURL = "api/9.0/matter/details";
        public const string c_MatterFiltersURL = "api/9.0/matters/filters";
        public const string c_MatterLastModDateURL = "api/9.0/matters/last-mod-date";
        public const string c_MatterURL = "api/9.0/matter/{0}";
        public const string c_MattersXlsDetailURL = "api/9.0/matters/xls-detail";
        public const string c_MattersCsvDetailURL = "api/9.0/matters/csv-detail";
        public const string c_MatterSaveFilterURL = "api/9.0/matters/save-filters";

        public static MatterViewModel GetMatter(AlvoBexClient api, int matterId)
        {
            MatterViewModel matter = null;
            if (api.IsConnected())
            {
                try
                {
                    // The interpolation wraps a string that is already formatted, so matter id 42
                    // yields "api/9.0/matter/42".
                    var req = new Request($"{string.Format(c_MatterURL, matterId)}");
                    var result = api.Get(req);
                    matter = Newtonsoft.Json.JsonConvert.DeserializeObject<MatterViewModel>(result.Body);
                }
                catch { }
            }

            return matter;
        }

        public static IndexedMatterViewModel GetMatterDetails(AlvoBexClient api, int matterId)
        {
            IndexedMatterViewModel ret = null;
            if (api.IsConnected())
            {
                try
                {
                    // The anonymous object serializes to {"Id":42} for matterId 42.
                    var form = new { Id = matterId };
                    var req = new JsonRequest(c_MatterDetailsURL, JsonConvert.SerializeObject(form));
                    var result = api.Post(req);
                    ret = Newtonsoft.Json.JsonConvert.DeserializeObject<IndexedMatterViewModel>(result.Body);
                }
                catch { }
            }

            return ret;
        }

        public static bool GetXlsDetails(AlvoBexClient api, string destinationPath)
        {
            if (api.IsConnected())
            {
                try
                {
                    MatterListForm form = new MatterListForm();
                    // ActiveViewType.All is the only field set on the form; SelectionIds and
                    // Exclude stay at their defaults.
                    form.ActiveViewType = ActiveViewType.All;
                    var multiSelection = new MultiSelectionViewModel<MatterListForm>{ Filter = form };
                    JsonRequest req = new JsonRequest(c_MattersXlsDetailURL, JsonConvert.SerializeObject(multiSelection));
                    ApiResponse response = api.Post(req);
                    PublicDocViewModel doc = JsonConvert.DeserializeObject<PublicDocViewModel>(response.Body);
                    // A null doc throws here and lands in the catch below.
                    return ATJaltetro.DownloadPublicDoc(api, doc.Filepath, destinationPath);
                }
                catch (Exception)
                {
                    // Any failure in the post or the deserialization ends here as false, as does a
                    // null descriptor.
                    return false;
                }
            }
            // Reached when not connected; the result then depends only on
            // whether the file exists.
            return File.Exists(destinationPath);
        }

        public static bool GetCsvDetails(AlvoBexClient api, string destinationPath)
        {
            if (api.IsConnected())
            {
                try
                {
                    MatterListForm form = new MatterListForm();
                    form.ActiveViewType = ActiveViewType.All;
                    var multiSelection = new MultiSelectionViewModel<MatterListForm>{ Filter = form };
                    JsonRequest req = new JsonRequest(c_MattersCsvDetailURL, JsonConvert.SerializeObject(multiSelection));
                    ApiResponse response = api.Post(req);
                    // Same descriptor flow as GetXlsDetails; a null descriptor throws on Filepath
                    // and is caught below.
                    PublicDocViewModel doc = JsonConvert.DeserializeObject<PublicDocViewModel>(response.Body);
                    return ATJaltetro.DownloadPublicDoc(api, doc.Filepath, destinationPath);
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return File.Exists(destinationPath);
        }

    }
}
