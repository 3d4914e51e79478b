using OBVATO.Core.DocGenerator;
using OBVATO.Utilities.Logging;
using OBVATO.WebApi.Client;
using Newtonsoft.Json;
using System;
using System.IO;

namespace AlvoBex.Client
{
    /// <summary>
    /// Class containing unclassified API access
    /// </summary>
    public class ATGeneral
    {
        #region URL's

        /// <summary>
        /// The persons XLS path uses a hyphen where the CSV path uses a slash, so the two cannot be
        /// derived from one another.
        /// </summary>
        public const string c_PersonsXlsDetailURL = "api/actors-xls-detailed";
        public const string c_PersonsCsvDetailURL = "api/actors/csv-detailed";
        public const string c_ActivitiesXlsDetailURL = "api/activities/xls-detailed";
        public const string c_ActivitiesCsvDetailURL = "api/activities/csv-detailed";
        public const string c_AccountAging_XlsURL = "api/account-aging-report/xls";
        public const string c_AccountAging_CsvURL = "api/account-aging-report/csv";

        #endregion

        #region Logs
        /// <summary>
        /// Lazily created shared logger. The null check is not synchronized, so concurrent first
        /// calls may each create one, which is harmless since they are equivalent.
        /// </summary>
        private static Logger m_logger;
        /// <summary>
        /// Default logger
        /// </summary>
        private static Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("ATGeneral");
                }
                return m_logger;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Get xls data for Persons report
        /// </summary>
        /// <param name="api"></param>
        /// <param name="destinationPath"></param>
        /// <returns></returns>
        public static bool GetPersonsXlsDetails(AlvoBexClient api, string destinationPath)
        {
            // Failures are logged, unlike in the corporate helpers, and reported as false; when not
            // connected the result falls back to checking whether the destination file exists.
            if (api.IsConnected())
            {
                try
                {
                    // An empty filter requests every person.
                    ActorListForm form = new ActorListForm();
                    MultiSelectionViewModel<ActorListForm> listForm = new MultiSelectionViewModel<ActorListForm>()
                    {
                        Filter = form
                    };
                    JsonRequest request = new JsonRequest(c_PersonsXlsDetailURL, JsonConvert.SerializeObject(listForm));
                    // The body must hold a path. A null result or path throws, and that error is
                    // logged and caught.
                    PublicDocViewModel data = JsonConvert.DeserializeObject<PublicDocViewModel>(api.Post(request).Body);
                    return ATJaltetro.DownloadPublicDoc(api, data.Filepath, destinationPath);
                }
                catch (Exception ex) { Log.Error(ex); return false; }
            }
            // A file left at the destination by an earlier run makes a disconnected call look
            // successful.
            return File.Exists(destinationPath);
        }

        /// <summary>
        /// Get csv data for Persons report
        /// </summary>
        /// <param name="api"></param>
        /// <param name="destinationPath"></param>
        /// <returns></returns>
        public static bool GetPersonsCsvDetails(AlvoBexClient api, string destinationPath)
        {
            if (api.IsConnected())
            {
                try
                {
                    ActorListForm form = new ActorListForm();
                    MultiSelectionViewModel<ActorListForm> listForm = new MultiSelectionViewModel<ActorListForm>()
                    {
                        Filter = form
                    };
                    JsonRequest request = new JsonRequest(c_PersonsCsvDetailURL, JsonConvert.SerializeObject(listForm));
                    PublicDocViewModel data = JsonConvert.DeserializeObject<PublicDocViewModel>(api.Post(request).Body);
                    return ATJaltetro.DownloadPublicDoc(api, data.Filepath, destinationPath);
                }
                catch (Exception ex) { Log.Error(ex); return false; }
            }
            return File.Exists(destinationPath);
        }

        /// <summary>
        /// Get xls data for Activities report
        /// </summary>
        /// <param name="api"></param>
        /// <param name="destinationPath"></param>
        /// <returns></returns>
        public static bool GetActivitiesXlsDetails(AlvoBexClient api, string destinationPath)
        {
            if (api.IsConnected())
            {
                try
                {
                    ActivityListForm form = new ActivityListForm();
                    // All activity states are requested, not only the open ones.
                    form.ActivityStateView = ActivityStateView.All;
                    MultiSelectionViewModel<ActivityListForm> listForm = new MultiSelectionViewModel<ActivityListForm>()
                    {
                        Filter = form
                    };
                    JsonRequest request = new JsonRequest(c_ActivitiesXlsDetailURL, JsonConvert.SerializeObject(listForm));
                    PublicDocViewModel data = JsonConvert.DeserializeObject<PublicDocViewModel>(api.Post(request).Body);
                    return ATJaltetro.DownloadPublicDoc(api, data.Filepath, destinationPath);
                }
                catch (Exception ex) { Log.Error(ex); return false; }
            }
            // When not connected, returns true whenever a file exists at the destination.
            return File.Exists(destinationPath);
        }
        /// <summary>
        /// Get csv data for Activities report
        /// </summary>
        /// <param name="api"></param>
        /// <param name="destinationPath"></param>
        /// <returns></returns>
        public static bool GettActivitiesCsvDetails(AlvoBexClient api, string destinationPath)
        {
            if (api.IsConnected())
            {
                try
                {
                    ActivityListForm form = new ActivityListForm();
                    // All activity states are requested, not only the open ones.
                    form.ActivityStateView = ActivityStateView.All;
                    MultiSelectionViewModel<ActivityListForm> listForm = new MultiSelectionViewModel<ActivityListForm>()
                    {
                        Filter = form
                    };
                    JsonRequest request = new JsonRequest(c_ActivitiesCsvDetailURL, JsonConvert.SerializeObject(listForm));
                    PublicDocViewModel data = JsonConvert.DeserializeObject<PublicDocViewModel>(api.Post(request).Body);
                    return ATJaltetro.DownloadPublicDoc(api, data.Filepath, destinationPath);
                }
                catch (Exception ex) { Log.Error(ex); return false; }
            }
            // When not connected, returns true whenever a file exists at the destination.
            return File.Exists(destinationPath);
        }

        /// <summary>
        /// Get xls data for AccountAgingListForm report
        /// </summary>
        /// <param name="api"></param>
        /// <param name="supplier"></param>
        /// <param name="destinationPath"></param>
        /// <returns></returns>
        public static bool GetAccountAgingXls(AlvoBexClient api, bool supplier, string destinationPath)
        {
            if (api.IsConnected())
            {
                try
                {
                    AccountAgingListForm form = new AccountAgingListForm() { SupplierOnly = supplier };
                    MultiSelectionViewModel<AccountAgingListForm> listForm = new MultiSelectionViewModel<AccountAgingListForm>()
                    {
                        Filter = form
                    };
                    JsonRequest request = new JsonRequest(c_AccountAging_XlsURL, JsonConvert.SerializeObject(listForm));
                    PublicDocViewModel data = JsonConvert.DeserializeObject<PublicDocViewModel>(api.Post(request).Body);
                    return ATJaltetro.DownloadPublicDoc(api, data.Filepath, destinationPath);
                }
                catch (Exception ex) { Log.Error(ex); return false; }
            }
            // When not connected, returns true whenever a file exists at the destination.
            return File.Exists(destinationPath);
        }
        /// <summary>
        /// Get csv data for AccountAgingListForm report
        /// </summary>
        /// <param name="api"></param>
        /// <param name="supplier"></param>
        /// <param name="destinationPath"></param>
        /// <returns></returns>
        public static bool GetAccountAgingCsv(AlvoBexClient api, bool supplier, string destinationPath)
        {
            if (api.IsConnected())
            {
                try
                {
                    AccountAgingListForm form = new AccountAgingListForm() { SupplierOnly = supplier };
                    MultiSelectionViewModel<AccountAgingListForm> listForm = new MultiSelectionViewModel<AccountAgingListForm>()
                    {
                        Filter = form
                    };
                    JsonRequest request = new JsonRequest(c_AccountAging_CsvURL, JsonConvert.SerializeObject(listForm));
                    PublicDocViewModel data = JsonConvert.DeserializeObject<PublicDocViewModel>(api.Post(request).Body);
                    // Same flow as the XLS variant, against the CSV endpoint.
                    return ATJaltetro.DownloadPublicDoc(api, data.Filepath, destinationPath);
                }
                catch (Exception ex) { Log.Error(ex); return false; }
            }
            // When not connected, returns true whenever a file exists at the destination.
            return File.Exists(destinationPath);
        }
        #endregion
    }
}
