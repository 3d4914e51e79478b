/*
 * Client wrappers for entity and application-environment management: looking up entities,
 * assigning and checking app versions, scheduling and deleting environment changes, and reading or
 * setting whether updates may run. Every method takes a WebAPIClient, checks IsConnected, and
 * exchanges JSON with a relative route from the URL constants. Error handling differs by method:
 * some return null, some fold the exception into a result or message, and the posts that return
 * nothing have no catch, so their exceptions reach the caller. The view models at the end are the
 * payloads and report rows these calls exchange, built on JCBaseModel for change notification.
 */
using OBVATO.Utilities;
using Newtonsoft.Json;
using System;
using OBVATO.WebApi.Client;
using OBVATO.WebAPI.Core;

namespace OBVATO.AuthenticationApi.Client
{
    public class ATEntity
    {
        #region URLs

        public const string c_EntityListURL = "api/entities/list";
        public const string c_EntityFiltersURL = "api/entities/filters";
        public const string c_UserEntitiesURL = "api/entities";
        /// <summary>
        /// GetEntity fills {0} with the entity key, e.g. key "abc" gives "api/entity/abc".
        /// </summary>
        public const string c_GetEntityURL = "api/entity/{0}";
        public const string c_AppEnvListURL = "api/app-env-management/list";
        public const string c_AppEnvFiltersURL = "api/app-env-management/filters";
        public const string c_AppEnvAssignVersionURL = "api/app-env-management/assign-version";
        public const string c_CanUpgradeURL = "api/app-env-management/can-upgrade";
        public const string c_AppEnvChangeListURL = "api/app-env-change/list";
        public const string c_AppEnvChangeScheduleURL = "api/app-env-change/schedule";
        public const string c_AppEnvChangeDeleteURL = "api/app-env-change/delete";
        public const string c_ChangeSupportScheduledUpdatesURL = "api/app-env-management/change_support_scheduled_updates";
        /// <summary>
        /// Shared by GetCanRunUpdates, which uses GET, and SetCanRunUpdates, which uses POST.
        /// </summary>
        public const string c_CanRunUpdatesURL = "api/app-env-management/can_run_udpates";
        public const string c_UpdateStatusURL = "api/app-env-management/udpates_status";

        #endregion

        #region AssignVersion

        /// <summary>
        /// Sends the version in its string form, e.g. new Version(2, 1, 0) becomes "2.1.0",
        /// together with the environment id. Nothing is returned and nothing is caught, so a null
        /// version or a failing post throws to the caller.
        /// </summary>
        public static void AssignVersion(WebAPIClient api, Version version, int appEnvId)
        {
            if (api.IsConnected())
            {
                JsonRequest request = new JsonRequest(c_AppEnvAssignVersionURL, JsonConvert.SerializeObject(new { version = version.ToString(), appEnvId = appEnvId}));
                ApiResponse rep = api.Post(request);
            }
        }

        #endregion

        #region CanUpgrade

        /// <summary>
        /// The versions array is sent as a bare JSON array. Returns null when disconnected. Any
        /// exception, including one from IsConnected, becomes a CanUpgradeResult with CanUpgrade
        /// false and the exception message, so callers get a reason instead of an error.
        /// </summary>
        public static CanUpgradeResult CanUpgrade(WebAPIClient api, string[] versions)
        {
            CanUpgradeResult res = null;
            try
            {
                if (api.IsConnected())
                {
                    JsonRequest request = new JsonRequest(c_CanUpgradeURL, JsonConvert.SerializeObject(versions));
                    res = JsonConvert.DeserializeObject<CanUpgradeResult>(api.Post(request).Body);
                }
            }
            catch (Exception ex)
            {
                res = new CanUpgradeResult() { CanUpgrade = false, Message = ex.Message };
            }

            return res;
        }

        #endregion

        #region MyEntities

        /// <summary>
        /// Gets the current user's entities; returns null when disconnected or on any failure.
        /// </summary>
        public static EntityViewModel[] GetUserEntities(WebAPIClient api)
        {
            if (api.IsConnected())
            {
                try
                {
                    Request request = new Request(c_UserEntitiesURL);
                    return JsonConvert.DeserializeObject<EntityViewModel[]>(api.Get(request).Body);
                }
                catch
                {
                }
            }

            return null;
        }

        #endregion

        #region Entity
        public static EntityViewModel GetEntity(WebAPIClient api, string entityKey)
        {
            // A null or empty key returns null at once, without any request.
            if (api.IsConnected() && !string.IsNullOrEmpty(entityKey))
            {
                try
                {
                    Request request = new Request(string.Format(c_GetEntityURL, entityKey));
                    return JsonConvert.DeserializeObject<EntityViewModel>(api.Get(request).Body);
                }
                catch
                {
                }
            }

            return null;
        }
        #endregion

        #region AppEnvChange

        /// <summary>
        /// Posts the schedule with no catch, so failures reach the caller.
        /// </summary>
        public static void ScheduleAppEnvChange(WebAPIClient api, AppEnvChangeOperationViewModel scheduleVM)
        {
            if (api.IsConnected())
            {
                JsonRequest request = new JsonRequest(c_AppEnvChangeScheduleURL, JsonConvert.SerializeObject(scheduleVM));
                ApiResponse rep = api.Post(request);
            }
        }

        #endregion

        #region AppEnvChangeDelete

        public static void DeleteAppEnvChange(WebAPIClient api, AppEnvChangeDeleteViewModel deleteVM)
        {
            if (api.IsConnected())
            {
                JsonRequest request = new JsonRequest(c_AppEnvChangeDeleteURL, JsonConvert.SerializeObject(deleteVM));
                ApiResponse rep = api.Post(request);
            }
        }

        #endregion

        #region ChangeSupportScheduledUpdates

        /// <summary>
        /// The version argument is sent as the supportScheduledUpdates flag together with the
        /// environment id.
        /// </summary>
        public static void ChangeSupportScheduledUpdates(WebAPIClient api, bool version, int appEnvId)
        {
            if (api.IsConnected())
            {
                JsonRequest request = new JsonRequest(c_ChangeSupportScheduledUpdatesURL, JsonConvert.SerializeObject(new { supportScheduledUpdates = version, appEnvId = appEnvId }));
                ApiResponse rep = api.Post(request);
            }
        }


        #endregion

        #region GetCanRunUpdates
        /// <summary>
        /// Reduces the reply to a plain bool. The result is false when disconnected (the model
        /// stays null), when the request or parsing throws, or when the server answers false. It is
        /// true only when the server returns CanRunUpdates true.
        /// </summary>
        public static bool GetCanRunUpdates(WebAPIClient api)
        {
            CanRunUpdatesModel canRunUpdatesModel = null;
            try
            {
                if (api.IsConnected())
                {
                    Request request = new Request(c_CanRunUpdatesURL);
                    canRunUpdatesModel = JsonConvert.DeserializeObject<CanRunUpdatesModel>(api.Get(request).Body);
                }
            }
            catch (Exception ex)
            {
                canRunUpdatesModel = new CanRunUpdatesModel() { CanRunUpdates = false };
            }

            return canRunUpdatesModel != null && canRunUpdatesModel.CanRunUpdates;
        }

        /// <summary>
        /// Posts the wanted flag and returns the value the server sends back. When disconnected, no
        /// request is made and the requested value itself comes back, e.g. SetCanRunUpdates(api,
        /// true) gives true. On any exception the result is false.
        /// </summary>
        public static bool SetCanRunUpdates(WebAPIClient api, bool canRunUpdates)
        {
            CanRunUpdatesModel canRunUpdatesModel = new CanRunUpdatesModel() { CanRunUpdates = canRunUpdates };

            try
            {
                if (api.IsConnected())
                {
                    JsonRequest request = new JsonRequest(c_CanRunUpdatesURL, JsonConvert.SerializeObject(canRunUpdatesModel));
                    canRunUpdatesModel = JsonConvert.DeserializeObject<CanRunUpdatesModel>(api.Post(request).Body);
                }
            }
            catch (Exception ex)
            {
                canRunUpdatesModel = new CanRunUpdatesModel() { CanRunUpdates = false };
            }

            return canRunUpdatesModel.CanRunUpdates;
        }

        #endregion

        #region GetUpdatesStatus
        /// <summary>
        /// Returns an empty string when disconnected and the server's message on success. Otherwise
        /// it returns the exception text, which also covers a body that parses to null, since
        /// reading Message from it then throws.
        /// </summary>
        public static string GetUpdatesStatus(WebAPIClient api)
        {
            string message = string.Empty;
            try
            {
                if (api.IsConnected())
                {
                    Request request = new Request(c_UpdateStatusURL);
                    UpdateStatusModel updateStatusModel = JsonConvert.DeserializeObject<UpdateStatusModel>(api.Get(request).Body);
                    message = updateStatusModel.Message;
                }
            }
            catch (Exception ex)
            {
                message = ex.Message;
            }
            return message;
        }
        #endregion
    }
    /// <summary>
    /// Payload for DeleteAppEnvChange, naming the scheduled batch by its key.
    /// </summary>
    public class AppEnvChangeDeleteViewModel : JCBaseModel
    {
        public AppEnvChangeDeleteViewModel()
        {
        }

        public string BatchKey { get; set; }
    }

    /// <summary>
    /// Payload for ScheduleAppEnvChange: the source and destination environment keys, plus the key
    /// of a batch it depends on.
    /// </summary>
    public class AppEnvChangeOperationViewModel : JCBaseModel
    {
        public AppEnvChangeOperationViewModel()
        {
        }

        public string SrcAppEnvKey { get; set; }
        public string DestAppEnvKey { get; set; }
        public string DependencyBatchKey { get; set; }
    }

    /// <summary>
    /// Report row for a scheduled change batch, with counts of scheduled, done and failed items.
    /// </summary>
    public class AppEnvChangeItemViewModel : JCBaseModel
    {
        public AppEnvChangeItemViewModel()
        {
        }

        public string BatchKey { get; set; }
        public string SrcAppEnvKey { get; set; }
        public string DestAppEnvKey { get; set; }

        public string FormatedSrcAppEnvKey { get; set; }
        public string FormatedDestAppEnvKey { get; set; }
        public string DependencyBatchKey { get; set; }
        public string ScheduledOn { get; set; }
        public long NumScheduled { get; set; }
        public long NumDone { get; set; }
        public long NumFailed { get; set; }
    }
    /// <summary>
    /// Report row for an application environment. Its two editable properties raise change
    /// notifications through the JCBaseModel base.
    /// </summary>
    public class AppEnvReportItemViewModel : JCBaseModel
    {
        private string m_NewAppVersion;
        private bool m_SupportScheduledUpdates;

        public AppEnvReportItemViewModel()
        {
        }

        public Int32 Id { get; set; }
        public String Name { get; set; }
        public String AppEnvKey { get; set; }
        public VersionState VersionState { get; set; }
        public String AppVersion { get; set; }
        public String InfraName { get; set; }
        public String InfraKey { get; set; }
        public String InfraWebApi { get; set; }
        /// <summary>
        /// The field is assigned and a notification raised only when the value really changes, so
        /// setting the same value twice raises one notification.
        /// </summary>
        public String NewAppVersion
        {
            get { return m_NewAppVersion; }
            set
            {
                if (m_NewAppVersion != value)
                {
                    m_NewAppVersion = value;
                    NotifyPropertyChanged("NewAppVersion");
                }
            }
        }

        /// <summary>
        /// A real change also sets SupportScheduledUpdatesHasChanged. This setter never clears that
        /// flag, so it stays true even if the value is switched back, until something resets it
        /// through its own setter.
        /// </summary>
        public Boolean SupportScheduledUpdates
        {
            get { return m_SupportScheduledUpdates; }
            set
            {
                if (m_SupportScheduledUpdates != value)
                {
                    m_SupportScheduledUpdates = value;
                    SupportScheduledUpdatesHasChanged = true;
                    NotifyPropertyChanged("SupportScheduledUpdates");
                }
            }
        }

        public bool SupportScheduledUpdatesHasChanged { get; set; }
    }
}
