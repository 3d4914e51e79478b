/*
 * Fetches three corporate CSV reports in two steps. Each method posts a list request whose filter
 * form has its view type set to All, wrapped in a multi-selection model. It reads the reply as a
 * public-document descriptor and hands its Filepath to ATJaltetro.DownloadPublicDoc, returning
 * that call's result. The three methods differ only in route and filter form type. Any exception
 * gives false, and when the client is not connected the result is whether a file already exists at
 * the destination.
 */
using OBVATO.Core.DocGenerator;
using OBVATO.WebApi.Client;
using Newtonsoft.Json;
using System;
using System.IO;

namespace AlvoBex.Client
{
    public class ATCorpo
    {
        #region URL's

        /// <summary>
        /// These routes are posted to with a JSON body, and each reply is read as a document
        /// descriptor rather than as CSV text.
        /// </summary>
        public const string c_ShareCategoryListCsvURL = "api/corpo/sharecategory/csv-detail";
        public const string c_ShareTransactionListCsvURL = "api/corpo/sharetransaction/csv-detail";
        public const string c_CorpoInfoListCsvURL = "api/corpo/corpoinfo/csv-detail";

        #endregion

        #region Methods

        /// <summary>
        /// Get csv data for share category report
        /// </summary>
        /// <param name="api"></param>
        /// <param name="destinationPath"></param>
        /// <returns></returns>
        public static bool GetShareCategoryCsvDetails(AlvoBexClient api, string destinationPath)
        {
            // The connection is checked first, and every network step sits inside the try, so a
            // failed post, unreadable JSON or a throwing download all end as false.
            if (api.IsConnected())
            {
                try
                {
                    ShareCategoryListForm form = new ShareCategoryListForm();
                    // Only the view type is set explicitly; every other filter field keeps the
                    // default given by the form's constructor.
                    form.ActiveViewType = ActiveViewType.All;
                    // The form travels as the Filter of a multi-selection wrapper, the request
                    // shape used by all three reports in this class.
                    MultiSelectionViewModel<ShareCategoryListForm> listForm = new MultiSelectionViewModel<ShareCategoryListForm>()
                    {
                        Filter = form
                    };
                    JsonRequest request = new JsonRequest(c_ShareCategoryListCsvURL, JsonConvert.SerializeObject(listForm));
                    // A body that does not parse, or parses to null, makes the next line throw,
                    // and the catch then returns false.
                    PublicDocViewModel data = JsonConvert.DeserializeObject<PublicDocViewModel>(api.Post(request).Body);
                    // The descriptor's Filepath goes to the download, and its bool result is
                    // returned unchanged.
                    return ATJaltetro.DownloadPublicDoc(api, data.Filepath, destinationPath);
                }
                catch (Exception) { return false; }
            }
            // Only reached when not connected, so a file left over from an earlier run makes
            // this return true.
            return File.Exists(destinationPath);
        }

        /// <summary>
        /// Get csv data for share transaction report
        /// </summary>
        /// <param name="api"></param>
        /// <param name="destinationPath"></param>
        /// <returns></returns>
        public static bool GetShareTransactionCsvDetails(AlvoBexClient api, string destinationPath)
        {
            if (api.IsConnected())
            {
                try
                {
                    ShareTransactionListForm form = new ShareTransactionListForm();
                    // Same flow as the share category report, with the transaction filter form and
                    // route.
                    form.ActiveViewType = ActiveViewType.All;
                    MultiSelectionViewModel<ShareTransactionListForm> listForm = new MultiSelectionViewModel<ShareTransactionListForm>()
                    {
                        Filter = form
                    };
                    JsonRequest request = new JsonRequest(c_ShareTransactionListCsvURL, JsonConvert.SerializeObject(listForm));
                    PublicDocViewModel data = JsonConvert.DeserializeObject<PublicDocViewModel>(api.Post(request).Body);
                    return ATJaltetro.DownloadPublicDoc(api, data.Filepath, destinationPath);
                }
                catch (Exception) { return false; }
            }
            // As above, when not connected a stale file at the destination is reported as
            // success.
            return File.Exists(destinationPath);
        }

        /// <summary>
        /// Get csv data for corporate info report
        /// </summary>
        /// <param name="api"></param>
        /// <param name="destinationPath"></param>
        /// <returns></returns>
        public static bool GetCorpoInfoCsvDetails(AlvoBexClient api, string destinationPath)
        {
            if (api.IsConnected())
            {
                try
                {
                    CorpoActorListForm form = new CorpoActorListForm();
                    // Same flow again, with the corporate actor filter form.
                    form.ActiveViewType = ActiveViewType.All;
                    MultiSelectionViewModel<CorpoActorListForm> listForm = new MultiSelectionViewModel<CorpoActorListForm>()
                    {
                        Filter = form
                    };
                    JsonRequest request = new JsonRequest(c_CorpoInfoListCsvURL, JsonConvert.SerializeObject(listForm));
                    PublicDocViewModel data = JsonConvert.DeserializeObject<PublicDocViewModel>(api.Post(request).Body);
                    return ATJaltetro.DownloadPublicDoc(api, data.Filepath, destinationPath);
                }
                catch (Exception) { return false; }
            }
            // When not connected nothing is fetched; the result only reports whether a file is
            // already present at destinationPath.
            return File.Exists(destinationPath);
        }

        #endregion
    }
}
