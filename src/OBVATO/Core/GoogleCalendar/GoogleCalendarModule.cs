/*
 * Keeps one module per context that pushes activities to a single Google Calendar.
 * GetGoogleCalendarModule returns the instance cached in the context under
 * "GoogleCalendarModuleInstance" and creates and initializes one on first use. Initialize checks
 * the base module setup and the "GOOCAL" license, then builds a CalendarService from an embedded
 * credential stream. SynchronizeActivity finds the IdMapping row that links an activity to its
 * Google event and chooses insert, update or marking as deleted. Each path has a blocking variant
 * that rethrows errors and an async variant that only logs them. The calendar id and the event id
 * prefix are kept in the module settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Classes;

using Google.Apis.Auth.OAuth2;
using Google.Apis.Calendar.v3;
using Google.Apis.Services;
using Google.Apis.Calendar.v3.Data;
using System.IO;

using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System.Reflection;
using Module = OBVATO.Core.DataObjects.Module;
using OBVATO.ImportExport.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Licensing;

namespace OBVATO.Core.GoogleCalendar
{
    #region Google Calendar Module

    /// <summary>
    ///     Module for Upload activity to Goolge calendar.
    /// </summary>
    public class GoogleCalendarModule : Module
    {
        #region Consts and statics

        /// <summary>
        /// Used as the base module name, as the prefix of the mapping ExternalName together with
        /// the calendar id, and in log messages.
        /// </summary>
        private const string c_ModuleName = "GoogleCalendar";
        private const string c_SettingVersion = "1.0";
        private const double c_cacheExpirationDays = 30d;
        /// <summary>
        /// Input to GetSettingsKey; the derived string, not this constant, is what the base
        /// constructors receive as the settings key.
        /// </summary>
        private const string c_SettingKey = "SETTINGS_KEY_PLACEHOLDER";
        /// <summary>
        /// Written to the mapping's ExternalClassId when a new event is inserted.
        /// </summary>
        private const string c_CalendarEventResourceKind = "calendar#event";

        public const string c_ApplicationKey = @"calendar-sync@service-account.example";
        /// <summary>
        /// Sent as ApplicationName on every request made through m_Service.
        /// </summary>
        private const string c_ApplicationName = @"IxdeVex-GoogleCalendar";

        /// <summary>
        /// The credential is scoped to the full Calendar scope, which allows the read and write
        /// calls made below.
        /// </summary>
        private static string[] c_Scopes = { CalendarService.Scope.Calendar };

        /// <summary>
        /// Stays null until Initialize builds it; SynchronizeActivity checks it before any request
        /// is created.
        /// </summary>
        private CalendarService m_Service;
        #endregion

        #region Private members

        private Logger m_logger;

        #endregion

        #region c'tor

        /// <summary>
        ///     Initializes a new instance of the <see cref="GoogleCalendarModule" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="configurationFile">The configuration file.</param>
        /// <param name="configurationKey">The configuration key.</param>
        public GoogleCalendarModule(Context context, string configurationFile, string configurationKey)
            : base(c_ModuleName, new Version(c_SettingVersion), GetSettingsKey(c_SettingKey), configurationFile, configurationKey, context)
        {
            // Initialize is guarded by IsInitialized, so later calls return the cached result
            // after a success but retry the whole setup after a failure.
            Initialize();
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="GoogleCalendarModule" /> class.
        /// </summary>
        /// <param name="module">The module.</param>
        public GoogleCalendarModule(Module module)
            : base(module, c_ModuleName, new Version(c_SettingVersion), GetSettingsKey(c_SettingKey))
        {
            Initialize();
        }
        
        /// <summary>
        ///     Initializes a new instance of the <see cref="GoogleCalendarModule" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public GoogleCalendarModule(Context context)
            : base(context, c_ModuleName, new Version(c_SettingVersion), GetSettingsKey(c_SettingKey))
        {
            Initialize();
        }

        #endregion

        #region Static methods

        /// <summary>
        ///     Gets the GoogleCalendarModule.
        /// </summary>
        /// <param name="coreContext">The core context.</param>
        /// <returns>Returns a GoogleCalendarModule instance</returns>
        public static GoogleCalendarModule GetGoogleCalendarModule(Context coreContext)
        {
            // A null context falls back to the current context from the Contexts singleton.
            if (coreContext == null)
            {
                coreContext = Singleton<Contexts>.Instance.CurrentContext;
            }

            if (coreContext != null)
            {
                // The `as` cast yields null both when nothing is cached and when the entry holds
                // another type; either case leads to creation.
                var module = coreContext["GoogleCalendarModuleInstance"] as GoogleCalendarModule;
                if (module == null)
                {
                    // The same context is passed as both arguments. A failed creation is not
                    // cached, so every later call retries initialization and returns null until it
                    // succeeds.
                    module = CreateGoogleCalendarModule(coreContext, coreContext);
                }

                return module;
            }

            // Null here means no context was given and no current context exists.
            return null;
        }

        /// <summary>
        ///     Stores a GoogleCalendarModule in a context. 
        /// </summary>
        /// <param name="coreContext">The core context.</param>
        /// <param name="module">The module.</param>
        public static void SetGoogleCalendarModule(Context coreContext, GoogleCalendarModule module)
        {
            // Overwrites any cached instance; storing null makes the next GetGoogleCalendarModule
            // create a new one.
            coreContext["GoogleCalendarModuleInstance"] = module;
        }

        /// <summary>
        ///     Creates a GoogleCalendarModule for a specific context.
        /// </summary>
        /// <param name="coreContext">The core context.</param>
        /// <param name="licensingContext">The licensing context.</param>
        /// <returns>Returns a GoogleCalendarModule instance</returns>
        public static GoogleCalendarModule CreateGoogleCalendarModule(Context coreContext, Context licensingContext)
        {
            var module = new GoogleCalendarModule(coreContext);
            // The constructor has already called Initialize; this second call returns at once when
            // that succeeded and only retries the setup if it failed.
            if (module.Initialize())
            {
                // Only successfully initialized modules are cached, so GetGoogleCalendarModule
                // never returns an instance that failed setup.
                coreContext["GoogleCalendarModuleInstance"] = module;
            }
            else
            {
                module = null;
            }

            return module;
        }
        #endregion

        public override bool Initialize()
        {
            // Guard so that base setup, license check and service creation run only until one
            // attempt succeeds.
            if (!IsInitialized)
            {
                var isInitialized = base.Initialize();
                if (isInitialized)
                {
                    // check for license
                    if (!LicensingRights.IsAllowed("GOOCAL", context: Context).Successful)
                    {
                        // A denied license leaves m_Service null and IsInitialized false, so every
                        // sync call becomes a silent no-op.
                        IsInitialized = false;
                        return IsInitialized;
                    }

                    try
                    {
                        // create calendar service
                        Stream stream = new MemoryStream(PrivateResources.IxdeVex_03959fe8138d);

                        // GoogleCredential.FromStream parses the embedded bytes as a Google
                        // credential; CreateScoped limits it to the scopes in c_Scopes.
                        GoogleCredential credential = GoogleCredential.FromStream(stream).CreateScoped(c_Scopes);
                        
                        // The credential is used as the HTTP client initializer, so each request
                        // made through this service is authorized with it.
                        m_Service = new CalendarService(new BaseClientService.Initializer()
                        {
                            HttpClientInitializer = credential,
                            ApplicationName = c_ApplicationName
                        });
                    }
                    catch (Exception ex)
                    {
                        // Any failure while parsing the credential or building the service is
                        // logged. The module then counts as not initialized and
                        // CreateGoogleCalendarModule returns null.
                        this.Log.Error(ex);
                        IsInitialized = false;
                    }
                }
            }

            return IsInitialized;
        }

        /// <summary>
        ///     Gets the Google calendar id from settings.
        /// </summary>
        /// <returns>Returns the calendar id</returns>
        public string GetCalendarId()
        {
            // Returns empty both when the setting definition is missing and when its value is not
            // a string; callers treat empty as "calendar not configured".
            var setting = Settings.GetSetting(GoogleCalendarSettings1_0.c_GoogleCalendarKey);
            if (setting != null)
            {
                return setting.Value as string ?? string.Empty;
            }

            return string.Empty;
        }

        /// <summary>
        ///     Sets the Google calendar id in the settings.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>Returns success bool</returns>
        public bool SetCalendarId(string path)
        {
            // Returns false without saving when the setting is not defined; otherwise the result
            // of SaveSettings tells whether the new id was stored.
            var setting = Settings.GetSetting(GoogleCalendarSettings1_0.c_GoogleCalendarKey);
            if (setting != null)
            {
                setting.Value = path;
                return Settings.SaveSettings();
            }

            return false;
        }

        /// <summary>
        ///     Gets a event UUID.
        ///     Used to set a id on every event, which is part of the event dto.
        ///     This id can be used to filter the requested events by its id.
        /// </summary>
        /// <returns>Returns the event id</returns>
        public string GetEventUUID()
        {
            // Same pattern as GetCalendarId: a missing setting or a non-string value gives an
            // empty string, and DoSyncNewActivity then generates a new prefix.
            var setting = Settings.GetSetting(GoogleCalendarSettings1_0.c_GoogleCalendarUUID);
            if (setting != null)
            {
                return setting.Value as string ?? string.Empty;
            }

            return string.Empty;
        }

        /// <summary>
        ///     Sets a event UUID.
        /// </summary>
        /// <param name="uuid">The UUID.</param>
        /// <returns></returns>
        public bool SetEventUUID(string uuid)
        {
            // Returns false when the setting is missing or the save fails; DoSyncNewActivity then
            // aborts the insert.
            var setting = Settings.GetSetting(GoogleCalendarSettings1_0.c_GoogleCalendarUUID);
            if (setting != null)
            {
                setting.Value = uuid;
                return Settings.SaveSettings();
            }

            return false;
        }

        #region Synchronize methods

        /// <summary>
        ///     Synchronizes the activity to Google Calendar.
        /// </summary>
        /// <param name="activity">The activity.</param>
        public void SynchronizeActivity(Activity activity)
        {
            // Client contexts use the async variants, whose errors are only logged. All other
            // environments block and rethrow, so GCHelper.SyncGoogleCalendar can report the
            // failure.
            var isAsync = activity.Context.Environment == ContextEnvironment.Client;

            // Returns silently when the module is not initialized or the activity definition does
            // not allow syncing, even though the bus handler checks the definition as well.
            if(IsInitialized && m_Service != null && activity.Definition != null && activity.Definition.CanBeSynchWithClientMail)
            {
                var calId = GetCalendarId();
                if (string.IsNullOrEmpty(calId))
                {
                    Log.Info($"{c_ModuleName}: Calendar Id not set.");
                    return;
                }

                // try to load mapping
                var mapping = new IdMapping(Context);

                var idCrit = new Criteria();
                // ExternalName joins the module name and the calendar id, e.g. calendar id "abc"
                // gives "GoogleCalendarabc". After the calendar id changes, no mapping is found
                // and the activity is inserted again as a new event in the new calendar.
                idCrit.Add(new Criterion(MappingEntity.IdMapping, IdMappingAttributes.ExternalName, c_ModuleName + calId));
                idCrit.Add(new Criterion(MappingEntity.IdMapping, IdMappingAttributes.ObjectClassId, ClassIds.Get(typeof(Activity))));
                idCrit.Add(new Criterion(MappingEntity.IdMapping, IdMappingAttributes.ObjectId, activity.Id));
                // The code treats mapping.Id 0 as "no row found" in both branches below.
                mapping.Load(idCrit);

                // deleted activity -> delete in Google on condition a mapping exists
                if (activity.IsDeleted)
                {
                    // A deleted activity that never reached Google has no mapping, so nothing is
                    // sent.
                    if (mapping.Id != 0)
                    {
                        if (isAsync)
                        {
                            // Deletion does not remove the Google event; DoDeleteActivity updates
                            // it with a deleted marker in the title, and the mapping row is kept.
                            DeleteAsyncActivity(activity, mapping);
                        }
                        else
                        {
                            DeleteActivity(activity, mapping);
                        }
                    }
                }
                else // new or modified
                {
                    // new activity -> create google event
                    if (mapping.Id == 0)
                    {
                        // No mapping means the event was never inserted, or its mapping save
                        // failed, so an insert request is built.
                        if (isAsync)
                        {
                            SyncAsyncNewActivity(activity, mapping);
                        }
                        else
                        {
                            SyncNewActivity(activity, mapping);
                        }
                    }
                    else  // update old
                    {
                        if (isAsync)
                        {
                            // An existing mapping leads to the three-step update sequence, which
                            // writes the whole event again.
                            SynchAsyncExistingActivity(activity, mapping);
                        }
                        else
                        {
                            SynchExistingActivity(activity, mapping);
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     Synchronizes all activities to Google Calendar.
        /// </summary>
        /// <exception cref="Exception">Not implemented.</exception>
        public void SynchronizeAllActivities()
        {
            if (IsInitialized && m_Service != null)
            {
                throw new Exception("Not implemented.");
            }
        }

        /// <summary>
        /// Builds the insert request and fills every mapping field but does not save the mapping;
        /// returns null when the event id prefix cannot be stored.
        /// </summary>
        private EventsResource.InsertRequest DoSyncNewActivity(Activity activity, IdMapping mapping)
        {
            var calId = GetCalendarId();

            // Attendees are included, and isNew suppresses the modified prefix, so only a
            // cancelled activity gets a title prefix.
            Event eventDto = ConvertActivityToEvent(activity, true, false, true);

            // set event UUID
            var uuid = GetEventUUID();
            // The prefix is generated once per settings store and reused for every later event, so
            // all event ids share it.
            if (string.IsNullOrEmpty(uuid))
            {
                // generate event uuid with alrodor prefix and arbitrary attached number
                uuid = "jc" + new Random().Next(0, Int32.MaxValue).ToString();
                // Without a stored prefix the next insert would generate another one, so the
                // insert is abandoned instead.
                if (!SetEventUUID(uuid))
                {
                    Log.Error($"{c_ModuleName}: Could not save GoogleCalendarUUID.");
                    return null;
                }
            }
            // Event id is prefix plus activity id; prefix "jc12345" and activity id 77 give
            // "jc1234577".
            eventDto.Id = uuid + activity.Id;

            // These fields match the three criteria used in SynchronizeActivity, so the next save
            // of the activity finds this row and takes the update path.
            mapping.ExternalId = eventDto.Id;
            mapping.ExternalClassId = c_CalendarEventResourceKind;
            mapping.ObjectClassId = ClassIds.Get(typeof(Activity));
            mapping.ObjectId = activity.Id;
            mapping.ExternalName = c_ModuleName + calId;

            EventsResource.InsertRequest request = null;

            // The mapping is saved by the caller only after the insert succeeds, so a failed
            // insert is retried as a new event on the next save.
            request = m_Service.Events.Insert(eventDto, calId);
            // Both flags ask Google to notify all attendees about the new event.
            request.SendNotifications = true;
            request.SendUpdates = EventsResource.InsertRequest.SendUpdatesEnum.All;

            return request;
        }

        /// <summary>
        /// Being async void, this returns to SynchronizeActivity as soon as the first await starts.
        /// The caller's success result therefore does not cover this request, and its errors only
        /// reach the log.
        /// </summary>
        private async void SyncAsyncNewActivity(Activity activity, IdMapping mapping)
        {
            var request = DoSyncNewActivity(activity, mapping);
            if (request != null)
            {
                try
                {
                    await request.ExecuteAsync();
                    // A failed mapping save is only logged; the next save finds no mapping and
                    // builds an insert again with the same event id.
                    if (mapping.Save() != Status.Ok)
                    {
                        Log.Error($"{c_ModuleName}: Could not save Google calendar mapping.");
                    }
                }
                catch (Exception exception)
                {
                    // Logs the exception with its message and the database name from
                    // GetDBInfoForLog.
                    Log.Error(exception, GetDBInfoForLog(exception));
                }
            }
        }

        /// <summary>
        /// Blocking counterpart of SyncAsyncNewActivity: the insert runs before the mapping save,
        /// and errors propagate.
        /// </summary>
        private void SyncNewActivity(Activity activity, IdMapping mapping)
        {
            var request = DoSyncNewActivity(activity, mapping);
            if (request != null)
            {
                try
                {
                    request.Execute();
                    if (mapping.Save() != Status.Ok)
                    {
                        Log.Error($"{c_ModuleName}: Could not save Google calendar mapping.");
                    }
                }
                catch (Exception exception)
                {
                    Log.Error(exception, GetDBInfoForLog(exception));
                    // Rethrowing lets GCHelper.SyncGoogleCalendar turn the failure into false or
                    // rethrow it further.
                    throw;
                }
            }
        }

        /// <summary>
        /// firstPass true sends the event without attendees and with notifications off; false
        /// includes attendees and notifies everyone. isNew is false, so the title gets the modified
        /// or cancelled prefix.
        /// </summary>
        private EventsResource.UpdateRequest DoSynchExistingActivity(Activity activity, IdMapping mapping, bool firstPass)
        {
            var calId = GetCalendarId();

            Event eventDto = ConvertActivityToEvent(activity, !firstPass, false, false);

            // The Google event id comes from the stored mapping, not from the activity, so it
            // stays stable across updates.
            eventDto.Id = mapping.ExternalId;

            // An update request sends the full event built above rather than a partial change.
            EventsResource.UpdateRequest request = m_Service.Events.Update(eventDto, calId, eventDto.Id);
            request.SendNotifications = !firstPass;
            request.SendUpdates = firstPass ? EventsResource.UpdateRequest.SendUpdatesEnum.None : EventsResource.UpdateRequest.SendUpdatesEnum.All;

            return request;
        }

        private async void SynchAsyncExistingActivity(Activity activity, IdMapping mapping)
        {
            // Three updates run in order: with attendees and notifications, then silent without
            // attendees, then with attendees and notifications again. If one throws, the later
            // ones are skipped.
            var request = DoSynchExistingActivity(activity, mapping, false);
            try
            {
                await request.ExecuteAsync();
                // to fix non-existing solution event a second request needs to be done
                request = DoSynchExistingActivity(activity, mapping, true);
                await request.ExecuteAsync();
                // to fix invitation problem by libre office last call without invitation
                request = DoSynchExistingActivity(activity, mapping, false);
                await request.ExecuteAsync();
            }
            catch (Exception exception)
            {
                // Errors are only logged, since nothing awaits this async void method.
                Log.Error(exception, GetDBInfoForLog(exception));
            }
        }

        /// <summary>
        /// Blocking version of the same three updates; the first failing request stops the sequence
        /// and its exception propagates.
        /// </summary>
        private void SynchExistingActivity(Activity activity, IdMapping mapping)
        {
            var request = DoSynchExistingActivity(activity, mapping, false);
            try
            {
                request.Execute();
                // to fix non-existing solution event a second request needs to be done
                request = DoSynchExistingActivity(activity, mapping, true);
                request.Execute();
                // to fix invitation problem by libre office last call without invitation
                request = DoSynchExistingActivity(activity, mapping, false);
                request.Execute();
            }
            catch (Exception exception)
            {
                Log.Error(exception, GetDBInfoForLog(exception));
                throw;
            }
        }

        /// <summary>
        /// Marks rather than deletes: an update whose title has the deleted prefix, keeps the
        /// attendees and notifies all of them.
        /// </summary>
        private EventsResource.UpdateRequest DoDeleteActivity(Activity activity, IdMapping mapping)
        {
            var calId = GetCalendarId();

            Event eventDto = ConvertActivityToEvent(activity, true, true, false);

            eventDto.Id = mapping.ExternalId;

            EventsResource.UpdateRequest request = m_Service.Events.Update(eventDto, calId, eventDto.Id);
            request.SendNotifications = true;
            request.SendUpdates = EventsResource.UpdateRequest.SendUpdatesEnum.All;
            return request;
        }

        /// <summary>
        /// Async void like the other async variants; the marking request's errors only reach the
        /// log.
        /// </summary>
        private async void DeleteAsyncActivity(Activity activity, IdMapping mapping)
        {
            var request = DoDeleteActivity(activity, mapping);
            try
            {
                await request.ExecuteAsync();
            }
            catch (Exception exception)
            {
                Log.Error(exception, GetDBInfoForLog(exception));
            }
        }


        /// <summary>
        /// Blocking version; the exception is logged and then rethrown to the caller.
        /// </summary>
        private void DeleteActivity(Activity activity, IdMapping mapping)
        {
            var request = DoDeleteActivity(activity, mapping);
            try
            {
                request.Execute();
            }
            catch (Exception exception)
            {
                Log.Error(exception, GetDBInfoForLog(exception));
                throw;
            }
        }

        /// <summary>
        /// withAssignees controls the attendee list, isDeleted and isNew only affect the title
        /// prefix from getActivityState.
        /// </summary>
        private Event ConvertActivityToEvent(Activity activity, bool withAssignees, bool isDeleted, bool isNew)
        {
            var eventDto = new Event();

            var matter = activity.Matter;

            var stateString = this.getActivityState(activity, isDeleted, isNew);

            //  information required for insertion
            eventDto.Summary = stateString + (matter != null ? $"{matter.Number}:" : string.Empty) + activity.Description;
            eventDto.Location = activity.Location;
            // All-day activities use date-only values; others use full date-times.
            if (activity.AllDay)
            {
                // For all-day events the exclusive end is the day after the start date, so a
                // multi-day all-day activity is sent as one day.
                eventDto.Start = new EventDateTime() { Date = getDateFormat(activity.StartTime) };
                eventDto.End = new EventDateTime() { Date = getDateFormat(activity.StartTime.AddDays(1)) };
            }
            else
            {
                eventDto.Start = new EventDateTime() { DateTime = activity.StartTime };
                if (activity.EndTime.HasValue)
                {
                    eventDto.End = new EventDateTime() { DateTime = activity.EndTime };
                }
                else
                {
                    // Without an end time no End is set, and the event is flagged as having an
                    // unspecified end.
                    eventDto.EndTimeUnspecified = true;
                }
            }

            if (withAssignees)
            {
                // assignees
                foreach (ActivityAssignee assignee in activity.Assignees)
                {
                    // Takes the first email of the assignee whose type is the office type of
                    // either actor kind; assignees without such an address are skipped.
                    var email = assignee.Actor.Emails.FirstOrDefault(x => x.Type != null && (x.Type.SystemId == PhysicalActorEmailSystemIds.Office || x.Type.SystemId == MoralActorEmailSystemIds.Office));
                    if (email != null && !string.IsNullOrWhiteSpace(email.Address))
                    {
                        // Attendees stays null when no assignee qualifies, so the event is sent
                        // without an attendee list.
                        if (eventDto.Attendees == null)
                        {
                            eventDto.Attendees = new List<EventAttendee>();
                        }

                        // The address is trimmed and each attendee starts as "needsAction", i.e.
                        // not yet answered.
                        eventDto.Attendees.Add(new EventAttendee
                        {
                            Email = email.Address.Trim(),
                            ResponseStatus = "needsAction"
                        });

                    }
                }
            }

            return eventDto;
        }

        #endregion

        #region Helper methods

        /// <summary>
        ///     Gets the activity state to proof if it is deleted, cancelled or changed.
        /// </summary>
        /// <param name="activity">Activity</param>
        /// <param name="isDeleted">Flag for activity to be deleted</param>
        /// <param name="isNew">Flag for activity to be new</param>
        /// <returns>Returns prefix for the activity title</returns>
        private string getActivityState(Activity activity, bool isDeleted = false, bool isNew = false)
        {
            // Precedence is deleted, then cancelled, then modified; a new, non-cancelled activity
            // gets no prefix and no brackets.
            var stateString = "";

            if (isDeleted)
            {
                // The deleted marker wins even for a cancelled activity, because DoDeleteActivity
                // passes isDeleted true.
                stateString = CoreStrings.TxtDeleted;
            }
            else if (activity.ActivityState.SystemId == ActivityStatusIds.Canceled)
            {
                // Cancelled is checked before isNew, so a new activity that is already cancelled
                // still gets the cancelled prefix on insert.
                stateString = CoreStrings.TxtCancelled;
            }
            else if (!isNew)
            {
                stateString = CoreStrings.TxtModified;
            }
            else
            {
                return String.Empty;
            }

            // The chosen text is wrapped in square brackets, e.g. a text "T" becomes "[T]".
            return "[" + stateString + "]";
        }

        /// <summary>
        /// Builds the year-month-day string used for all-day dates; month 3 and day 7 become "03"
        /// and "07", while the year is written unpadded.
        /// </summary>
        private string getDateFormat(DateTime date)
        {
            var month = date.Month.ToString();
            if (date.Month < 10)
            {
                month = "0" + date.Month.ToString();
            }
            var day = date.Day.ToString();
            if(date.Day < 10)
            {
                day = "0" + date.Day.ToString();
            }
    

            return date.Year.ToString() + "-" + month + "-" + day;
        }
        #endregion

        /// <summary>
        ///     Gets the settings key.
        /// </summary>
        /// <param name="key">The object key.</param>
        /// <returns>Returns the key</returns>
        private static string GetSettingsKey(string key)
        {
            // Returns empty when called from another assembly, in which case the base class
            // receives an empty settings key.
            if (Assembly.GetCallingAssembly() != Assembly.GetExecutingAssembly())
            {
                return string.Empty;
            }

            Assembly assembly = Assembly.GetCallingAssembly();
            // Requires a GuidAttribute on the assembly; indexing [0] throws when none is present.
            GuidAttribute caGuid = (GuidAttribute)assembly.GetCustomAttributes(typeof(GuidAttribute), true)[0];
            // Hashes the key text with the assembly name and GUID into a 20-byte array.
            byte[] hash = Encryptor.GenerateHash(key + assembly.GetName().Name + caGuid.Value, 20);

            // Each overlapping pair of hash bytes forms one position, so 20 bytes give 18
            // positions and an 18-character key.
            uint[] positions = new uint[hash.Length - 2];
            for (int i = 0; i < hash.Length - 2; i++)
            {
                positions[i] = BitConverter.ToUInt16(hash, i);
                // Keeps the low 12 bits, range 0 to 4095; on a little-endian machine bytes 0x34
                // and 0x12 give 0x1234, masked to 0x234 = 564.
                positions[i] = positions[i] & 0xFFF;
            }

            return ComputeKey(positions);
        }

        /// <summary>
        /// Computes the key.
        /// </summary>
        /// <param name="positions">The positions.</param>
        /// <returns>Returns the computed key</returns>
        private static string ComputeKey(uint[] positions)
        {
            // Same calling-assembly check as GetSettingsKey; the result is empty when called from
            // elsewhere.
            if (Assembly.GetCallingAssembly() != Assembly.GetExecutingAssembly())
            {
                return string.Empty;
            }

            StringBuilder key = new StringBuilder();

            byte[] data = PrivateResources.data;

            foreach (uint position in positions)
            {
                int pos = (int)position;
                // Reads the UTF-16 character at byte offset pos*2+2, skipping the first two bytes;
                // position 564 reads bytes 1130 and 1131.
                key.Append(BitConverter.ToChar(data, (pos * 2) + 2));
            }

            return key.ToString();
        }

        /// <summary>
        ///     Gets database information for log purpose.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <returns>Returns a string information</returns>
        private string GetDBInfoForLog(Exception exception)
        {
            // Empty when there is no exception or no context.
            if(exception == null || Context == null)
            {
                return String.Empty;
            }

            // The message and database name are joined as "message;DB=name".
            return exception.Message + ";DB=" + Context.Storage.DbDescriptor.Name;
        }

        /// <summary>
        ///     Gets or sets the <see cref="Logger" /> instance.
        /// </summary>
        /// <value>
        ///     The <see cref="Logger" /> instance.
        /// </value>
        private Logger Log
        {
            // The logger is created on first use and reused afterwards.
            get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.GoogleCalendar.GoogleCalendarModule")); }
        }
    }
    #endregion
}
