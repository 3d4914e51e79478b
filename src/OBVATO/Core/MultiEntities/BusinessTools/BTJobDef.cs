/*
 * Schedules background work by filling a job-parameter object, serializing it to JSON into a
 * JobDef record and saving that record. The jobs cover entity creation, deletion and cloning,
 * user-name changes, update notifications and many kinds of email. Email methods pick a template,
 * resolve a template folder, fill a placeholder-to-value dictionary and then pass through the
 * ScheduleSendEmail overloads down to the one taking SendEmailJobParams, which saves a
 * "SendEmailJob" at priority 3. Invitation emails pass their delayed start time down that chain
 * through a per-thread field, which they set before the inner call and clear after it. Most
 * failures come back as Status values, while entity deletion throws instead.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using Activity = OBVATO.Core.DataObjects.Activity;
using System.Linq;
using System.Text;

using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MultiEntities;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using Newtonsoft.Json;

namespace OBVATO.Core.MultiEntities.BusinessTools
{
	/// <summary>
	/// Stateless apart from the lazily created logger and the per-thread delay field, so every
	/// method builds and saves its own JobDef.
	/// </summary>
	public static class BTJobDef
	{
        /// <summary>
        /// Folder name joined to the hub's EmailTemplateRoot by ScheduleSendVanillaEmail.
        /// </summary>
        private const string c_VanillaEmailTemplate = "VanillaTemplate";
        /// <summary>
        /// Backing field for the Log property, filled on first use.
        /// </summary>
        private static Logger m_logger;

        /// <summary>
        /// Resolves a host before building the job, because this is the only job type here that
        /// sets HostId. The returned Status is either a check failure, a missing host, or whatever
        /// job.Save reports.
        /// </summary>
        public static Status ScheduleEntityCreationJob(Entity entity, Context context)
        {
            // A false result from the chained checks becomes JOB_SCHEDULING_ERROR, so null
            // arguments never reach the dereferences below.
            bool checkOk = Preconditions.Create()
                .Requires(context != null, "context is not defined!")
                .Requires(entity != null, "entity is not defined!")
                .CheckNoThrowException();

            if (!checkOk)
            {
                return Status.JOB_SCHEDULING_ERROR;
            }

            CreateEntityJobParams jobParams = new CreateEntityJobParams();
            jobParams.EntityId = entity.Id;
            jobParams.Template = context.GetMultiEntitiesConfig().EntityTemplate;

            // The host is looked up through the entity's own Context, while the job is saved
            // through the context argument. A result of 0 counts as no active host.
            int availableHostId = BTHost.GetLessOccupiedHostId(entity.Context);

            if (availableHostId == 0)
            {
                Log.Error("No active host found! Please define a new host!");
                return Status.JOB_NO_HOST_FOUND;
            }

            JobDef job = new JobDef(context);
            job.HostId = availableHostId;
            job.Type = "CreateEntityJob";
            job.Parameters = JsonConvert.SerializeObject(jobParams);

            return job.Save();
        }

        /// <summary>
        /// Schedules an activation email for an existing login. The recipient is the login's user
        /// name, and the language and name placeholders come from the linked actor.
        /// </summary>
        public static Status ScheduleSendEntityActivationEmail(UserLogin user, string activationUrl, Context context)
        {
            // Debug.Assert is compiled out of release builds, so the explicit null check inside
            // the using block is what protects release code.
            Debug.Assert(user != null, "the user is not defined!");
            Debug.Assert(!string.IsNullOrWhiteSpace(activationUrl), "the activationUrl is not defined!");
            Debug.Assert(context != null, "the context is not defined!");

            Status status = Status.OK;

            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "ScheduleSendActivationEmail"))
            {
                if (user == null || string.IsNullOrWhiteSpace(activationUrl) || context == null)
                {
                    logger.Error("Invalide arguments!");
                    return Status.INTERNAL_ERROR;
                }

                // The template is looked up by a fixed name with no entity key. A null result
                // stops scheduling with JOB_SCHEDULING_ERROR.
                EmailTemplate template = context.GetMultiEntitiesConfig().GetEmailTemplate("EntityActivationTemplate");
                if (template == null)
                {
                    return Status.JOB_SCHEDULING_ERROR;
                }

                // The actor is rebuilt from the login's ActorId. A null actor returns
                // INTERNAL_ERROR before SetActorReplacements would dereference it.
                Actor actor = ActorCreator.Instance.Create(user.ActorId, context);
                if (actor == null)
                {
                    return Status.INTERNAL_ERROR;
                }

                Dictionary<string, string> replacements = new Dictionary<string, string>();
                replacements["{ACTION_URL}"] = activationUrl;
                SetActorReplacements(actor, replacements);
                
                // The template's TemplatesFolderPath is passed as the template name with a null
                // entity key, so resolution skips both entity lookups and combines it with the hub
                // EmailTemplateRoot.
                string templateFolderPath = GetTemplateFolderPath(template.TemplatesFolderPath, null, context);

                status = ScheduleSendEmail(user.UserName, template, actor.Language.Code, context, templateFolderPath, replacements);
            }

            return status;
        }
        
        /// <summary>
        /// Sends a free-text email through the fixed VanillaTemplate folder, with the subject and
        /// body supplied as placeholder values. For example, a root of "templates" gives the folder
        /// "templates/VanillaTemplate", with the platform's path separator. The context is
        /// dereferenced before any check.
        /// </summary>
        public static Status ScheduleSendVanillaEmail(string email, string language, string subject, string message, Context context)
        {
            string templateRoot = context.GetMultiEntitiesConfig().EmailTemplateRoot;
            string templateFolder = Path.Combine(templateRoot, c_VanillaEmailTemplate);
            return ScheduleSendEmail(email, templateFolder, language, context, new Dictionary<string, string>() { { "{MESSAGE_DETAIL}", message}, { "{MESSAGE_SUBJECT}", subject } });
        }

        /// <summary>
        /// Overload that keeps the matter id, actor id and entity key. The entity key later decides
        /// whether the job is tagged with the entity and its app environment. A blank folder is
        /// rejected here before forwarding with no EmailTemplate object.
        /// </summary>
        public static Status ScheduleSendEmail(string to, string emailTemplateFolder, string language, int matterId, int actorId, string entity, Context context, Dictionary<string, string> replacements = null)
        {
            bool checkOk = Preconditions.Create()
                .Requires(!string.IsNullOrWhiteSpace(emailTemplateFolder), "emailTemplateFolder is not defined or does not exist!")
                .CheckNoThrowException();

            if (!checkOk)
            {
                return Status.JOB_SCHEDULING_ERROR;
            }

            return ScheduleSendEmail(to, null, language, context, emailTemplateFolder, replacements, matterId, actorId, entity);
        }

        /// <summary>
        /// Same forwarding as the overload above, except that the matter id, actor id and entity
        /// key take the defaults 0, 0 and an empty string.
        /// </summary>
        public static Status ScheduleSendEmail(string to, string emailTemplateFolder, string language, Context context, Dictionary<string, string> replacements = null)
        {
            bool checkOk = Preconditions.Create()
                .Requires(!string.IsNullOrWhiteSpace(emailTemplateFolder), "emailTemplateFolder is not defined or does not exist!")
                .CheckNoThrowException();

            if (!checkOk)
            {
                return Status.JOB_SCHEDULING_ERROR;
            }

            return ScheduleSendEmail(to, null, language, context, emailTemplateFolder, replacements);
        }

        /// <summary>
        /// Counts saved jobs whose criteria are combined with AND. Type must always match,
        /// EntityKey is compared only when the given job has one, and Parameters must match exactly
        /// only when checkJobParametrers is true. For example, a SendEmailJob with no EntityKey and
        /// the flag false matches any saved SendEmailJob. A null job returns false without
        /// querying.
        /// </summary>
        internal static bool AlreadyExists(JobDef jobDef, bool checkJobParametrers = false)
        {
            if (jobDef == null)
            {
                return false;
            }

            JobDefCollection jobDefs = new JobDefCollection(jobDef.Context);
            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(ServicesEntities.JOB_DEF, JobDefAttributes.Type, jobDef.Type, Criterion.Operators.EQ), Criteria.LogicalOperartors.AND);
            
            if (!string.IsNullOrEmpty(jobDef.EntityKey))
            {
                criteria.Add(new Criterion(ServicesEntities.JOB_DEF, JobDefAttributes.EntityKey, jobDef.EntityKey, Criterion.Operators.EQ), Criteria.LogicalOperartors.AND);
            }

            if (checkJobParametrers)
            {
                criteria.Add(new Criterion(ServicesEntities.JOB_DEF, JobDefAttributes.Parameters, jobDef.Parameters, Criterion.Operators.EQ), Criteria.LogicalOperartors.AND);
            }

            long count = jobDefs.QueryCount(criteria);

            return count > 0;
        }

        /// <summary>
        /// Central email overload: every other email path ends up here. Language, folder and
        /// context are checked, but the recipient is not checked at this step. Note that context
        /// comes before the folder in this parameter list, unlike the overloads above.
        /// </summary>
        public static Status ScheduleSendEmail(string to, EmailTemplate emailTemplate, string language, Context context, string emailTemplateFolder, Dictionary<string, string> replacements = null, int matterId = 0, int actorId = 0, string entity = "")
        {
            bool checkOk = Preconditions.Create()
                .Requires(!string.IsNullOrWhiteSpace(language), "the language is not defined!")
                .Requires(!string.IsNullOrWhiteSpace(emailTemplateFolder), "the emailTemplateFolder is not defined!")
                .Requires(context != null, "the context is not defined!")
                .CheckNoThrowException();

            if (!checkOk)
            {
                return Status.JOB_SCHEDULING_ERROR;
            }

            Status status = Status.OK;

            SendEmailJobParams jobParameters = new SendEmailJobParams { To = to };

            // The method logger is disposed at the end of the using block, including on the early
            // returns inside it.
            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "ScheduleSendEmail"))
            {
                if (jobParameters == null)
                {
                    return Status.INTERNAL_ERROR;
                }

                // Every value, including the whole EmailTemplate object and the replacement
                // dictionary, is copied into the parameters that are serialized later.
                jobParameters.Template = emailTemplate;
                jobParameters.TemplateFolder = emailTemplateFolder;
                jobParameters.Language = language;
                jobParameters.Replacements = replacements;
                jobParameters.MatterId = matterId;
                jobParameters.ActorId = actorId;
                jobParameters.Entity = entity;

                // Goes through the two-argument overload, so any delay set on this thread by
                // ScheduleSendInvitationEmail is applied here.
                status = ScheduleSendEmail(jobParameters, context);
            }

            return status;
        }

        /// <summary>
        /// Forwards the per-thread delay and discards the created JobDef.
        /// </summary>
        public static Status ScheduleSendEmail(SendEmailJobParams jobParameters, Context context)
        {
            return ScheduleSendEmail(jobParameters, context, c_scheduleLater, out JobDef jobDef);
        }

        /// <summary>
        /// Returns the built job through jobDef so callers can read it after saving. jobDef stays
        /// null only when validation fails. After that point it is set even if Save reports an
        /// error.
        /// </summary>
        public static Status ScheduleSendEmail(SendEmailJobParams jobParameters, Context context, DateTime? delayedStartTime, out JobDef jobDef)
        {
            jobDef = null;

            Status status = Status.OK;

            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "ScheduleSendEmail"))
            {
                // IsValid is called without a null check, so a null jobParameters throws here
                // rather than returning a Status.
                if (!jobParameters.IsValid())
                {
                    logger.Error("Send email job parameters are not valid!");
                    return Status.JOB_SCHEDULING_ERROR;
                }

                jobDef = new JobDef(context);
                jobDef.Type = "SendEmailJob";
                // The parameters are serialized before the entity lookup, so the entity key stays
                // in the JSON whether or not the lookup succeeds.
                jobDef.Parameters = JsonConvert.SerializeObject(jobParameters);

                if (!string.IsNullOrWhiteSpace(jobParameters.Entity))
                {
                    Entity entity = BTEntity.GetEntity(jobParameters.Entity, context);
                    // The job is tagged with AppEnvKey and EntityKey only when the entity exists
                    // and has an app environment. An unknown key leaves the job untagged, so an
                    // EntityKey-based search such as AlreadyExists will not find it by entity.
                    if (entity != null && entity.AppEnvRef != null)
                    {
                        jobDef.AppEnvKey = entity.AppEnvRef.AppEnvKey;
                        jobDef.EntityKey = jobParameters.Entity;
                    }
                }

                // Every email job uses priority 3, the same value used for update-notification
                // jobs.
                jobDef.Priority = 3;
                // A null delay is stored as-is, so the job gets no delayed start.
                jobDef.DelayedStartTime = delayedStartTime;

                status = jobDef.Save();
            }

            return status;
        }

        /// <summary>
        /// Sends an alert using the folder EmailTemplateRoot/alertName, with the recipient and
        /// language read from the module settings "AlertEmailTo" and "AlertEmailLanguage". The
        /// returned Status is discarded.
        /// </summary>
        public static void ScheduleSendAlertEmail(string alertName, EntitiesModule entitiesModule, Dictionary<string, string> replacements = null)
        {
            string templateRoot = entitiesModule.Context.GetMultiEntitiesConfig().EmailTemplateRoot;
            string templateFolder = Path.Combine(templateRoot, alertName);
            
            ScheduleSendEmail(entitiesModule.Settings.GetSettingValue("AlertEmailTo").CastTo<string>(), 
                templateFolder, 
                entitiesModule.Settings.GetSettingValue("AlertEmailLanguage").CastTo<string>(), 
                entitiesModule.Context,
                replacements);
        }

        /// <summary>
        /// Resolves the entity from its key only to choose the lookup order. A blank key and a key
        /// that matches no entity both fall through with a null entity, which uses just the hub
        /// EmailTemplateRoot.
        /// </summary>
        public static string GetTemplateFolderPath(string templateName, string entityKey, Context hubContext)
        {
            Entity entity = null;

            if (!string.IsNullOrWhiteSpace(entityKey))
            {
                entity = BTEntity.GetEntity(entityKey, hubContext);
                if (entity == null)
                {
                    return GetTemplateFolderPathInternal(templateName, null, hubContext);
                }
            }

            return GetTemplateFolderPathInternal(templateName, entity, hubContext);
        }

        /// <summary>
        /// Tries three locations in order: the configuration bucket keyed by template name and
        /// entity key; then ConfigRootPath/EmailTemplates/templateName of the entity's app
        /// environment; then EmailTemplateRoot/templateName of the hub. The first two are used only
        /// if they exist. Any exception makes the method return null.
        /// </summary>
        internal static string GetTemplateFolderPathInternal(string templateName, Entity entity, Context hubContext)
        {
            string path = null;
            try
            {
                BucketEmailTemplateReader reader = null;
                if (entity != null)
                {
                    MultiEntitiesConfig config = hubContext.GetMultiEntitiesConfig();
                    // This reader is built from bucket name, template name and entity key, while
                    // the later readers are built from a single combined path.
                    reader = new BucketEmailTemplateReader(config.ConfigurationBucketName, templateName, entity.Key);
                    if (reader.TemplateExists())
                    {
                        return reader.TemplatePath;
                    }

                    // A null AppEnvRef throws here, and the empty catch then makes the whole
                    // method return null instead of the hub path.
                    string path1 = Path.Combine(entity.AppEnvRef.ConfigRootPath, "EmailTemplates", templateName);
                    reader = new BucketEmailTemplateReader(path1);
                    if (reader.TemplateExists())
                    {
                        return reader.TemplatePath;
                    }
                }

                // The hub path is returned without a TemplateExists check, so it becomes the
                // result whenever the earlier locations are skipped or missing.
                string path2 = Path.Combine(hubContext.GetMultiEntitiesConfig().EmailTemplateRoot, templateName);
                reader = new BucketEmailTemplateReader(path2);
                path = reader.TemplatePath;
            }
            catch
            {
            }

            return path;
        }

        /// <summary>
        /// Creates one notification job per lead time in c_UpdateNotiifcationTimes. Lead times that
        /// have already passed today are skipped inside the helper.
        /// </summary>
        public static void CreateUpdateSendNotificationJobs(Entity entity, ScheduledUpdate scheduledUpdate)
        {
            foreach (double time in c_UpdateNotiifcationTimes)
            {
                CreateUpdateSendNotificationJob(entity, scheduledUpdate, time);
            }
        }

        /// <summary>
        /// Finds notification jobs for the entity by combining three AND criteria: the EntityKey,
        /// the "SendNotificationJob" type, and serialized parameters that contain the text returned
        /// by MutliEntitiesCoreStrings.UpdateNotificationMessageTitle. That title text is what
        /// CreateUpdateSendNotificationJob stores in its Title dictionary.
        /// </summary>
        public static void DeleteUpdateSendNotificationJobs(string entityKey, Context hubContext)
        {
            JobDefCollection jobDefs = new JobDefCollection(hubContext);
            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(ServicesEntities.JOB_DEF, JobDefAttributes.EntityKey, entityKey, Criterion.Operators.EQ), Criteria.LogicalOperartors.AND);
            criteria.Add(new Criterion(ServicesEntities.JOB_DEF, JobDefAttributes.Type, "SendNotificationJob", Criterion.Operators.EQ), Criteria.LogicalOperartors.AND);
            criteria.Add(new Criterion(ServicesEntities.JOB_DEF, JobDefAttributes.Parameters, MutliEntitiesCoreStrings.UpdateNotificationMessageTitle, Criterion.Operators.CONTAINS), Criteria.LogicalOperartors.AND);
            jobDefs.Load(criteria, 0, 0);
            // Delete runs only when the load returned at least one job.
            if (jobDefs.Any())
            {
                jobDefs.Delete();
            }
        }

        /// <summary>
        /// Unlike most schedulers here, this one throws on bad arguments through Check and throws
        /// on a failed save. A null isRetry counts as false through GetValueOrDefault.
        /// </summary>
        public static void ScheduleEntityDeleteJob(Entity entity, Context context, bool? isRetry = false)
        {
            Preconditions.Create()
            .Requires(context != null, "context is not defined!")
            .Requires(entity != null, "entity is not defined!")
            .Check();
            
            DeleteEntityJobParams jobParams = new DeleteEntityJobParams();
            jobParams.EntityKey = entity.Key;

            JobDef job = new JobDef(context);
            job.Type = "DeleteEntityJob";
            job.EntityKey = entity.Key;
            // AppEnvRef is dereferenced without a check, so an entity without an app environment
            // throws here.
            job.AppEnvKey = entity.AppEnvRef.AppEnvKey;
            job.Parameters = JsonConvert.SerializeObject(jobParams);
            // A retry is held back two minutes from the current UTC time. A first attempt has no
            // delay.
            if(isRetry.GetValueOrDefault())
            {
                job.DelayedStartTime = DateTime.UtcNow.AddMinutes(2);
            }
            Status status = job.Save();
            if (status != Status.OK)
            {
                throw ScheduleJobException.CreateScheduleJobException(job);
            }
        }

        /// <summary>
        /// Builds the activation placeholders from registration data instead of a stored actor. The
        /// template and folder come from the caller, and the recipient and language come from
        /// registerInfo.
        /// </summary>
        internal static Status ScheduleSendActivationEmail(AccountRegisterInfo registerInfo, string activationUrl, string entityName, EmailTemplate template, Context context, string templateFolder)
        {
            Debug.Assert(registerInfo != null, "the jobParameters is not defined!");
            Debug.Assert(!string.IsNullOrWhiteSpace(activationUrl), "the activationUrl is not defined!");
            Debug.Assert(context != null, "the context is not defined!");

            Status status = Status.OK;

            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "ScheduleSendActivationEmail"))
            {
                // IsValid(false) joins the null checks. Any failure here returns INTERNAL_ERROR,
                // while a missing template gives JOB_SCHEDULING_ERROR.
                if (registerInfo == null || !registerInfo.IsValid(false) || string.IsNullOrWhiteSpace(activationUrl) || context == null)
                {
                    logger.Error("Invalide arguments!");
                    return Status.INTERNAL_ERROR;
                }

                if (template == null)
                {
                    return Status.JOB_SCHEDULING_ERROR;
                }

                Dictionary<string, string> replacements = new Dictionary<string, string>();
                replacements["{ACTION_URL}"] = activationUrl;

                // Any registration that is not a physical actor is handled as a moral actor. Its
                // Name goes into LAST_NAME, and TITLE and FIRST_NAME are left empty so the same
                // template can still print all three placeholders.
                if (registerInfo is AccountRegisterInfoPhysicalActor)
                {
                    AccountRegisterInfoPhysicalActor physicalActor = registerInfo as AccountRegisterInfoPhysicalActor;

                    // The title code is resolved through the "physical_actor_title" localizable
                    // list. A missing entry, or one whose SystemId is None, gives an empty TITLE.
                    // Otherwise the text for the registration's language code is used.
                    LocalizableString title = LocalizableStringManager.Instance.GetLocalizableString("physical_actor_title", physicalActor.Title, context, true);
                    if(title != null && title.SystemId != PhysicalActorTitleSystemIds.None)
                        replacements["{TITLE}"] = title.Values[registerInfo.LanguageIsoCode];
                    else
                        replacements["{TITLE}"] = string.Empty;

                    replacements["{FIRST_NAME}"] = physicalActor.FirstName;
                    replacements["{LAST_NAME}"] = physicalActor.LastName;
                }
                else
                {
                    AccountRegisterInfoMoralActor moralActor = registerInfo as AccountRegisterInfoMoralActor;

                    replacements["{TITLE}"] = string.Empty;
                    replacements["{FIRST_NAME}"] = string.Empty;
                    replacements["{LAST_NAME}"] = moralActor.Name;
                }

                // ENTITY_NAME is added after the name keys for both actor kinds.
                replacements["{ENTITY_NAME}"] = entityName;
                
                status = ScheduleSendEmail(registerInfo.Email, template, registerInfo.LanguageIsoCode, context, templateFolder, replacements);
            }

            return status;
        }

        /// <summary>
        /// One method serves both invitation and share-expiration emails, choosing the template
        /// name and logger name by isExpiryTemplate. The template lookup and the folder resolution
        /// both use entityKey, so an entity's own template folder takes precedence.
        /// </summary>
        public static Status ScheduleSendInvitationEmail(InvitationInfo invitationInfo, Context context, string entityKey, bool isExpiryTemplate = false)
        {
            Debug.Assert(invitationInfo != null, "the invitationInfo is not defined!");
            Debug.Assert(context != null, "the context is not defined!");

            string templateName = isExpiryTemplate ? "ShareExpirationTemplate" : "InvitationTemplate";
            Status status = Status.OK;
            // Cleared on entry so that a value left on this thread by an earlier call that did not
            // reach the reset below cannot delay this email.
            c_scheduleLater = default(DateTime?);

            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, isExpiryTemplate ? "ScheduleSendShareExpirationEmail" : "ScheduleSendInvitationEmail"))
            {
                // The validity check applies only to invitations; expiry emails go on without it.
                if (!isExpiryTemplate)
                {
                    if (invitationInfo == null || !invitationInfo.IsValid() || context == null)
                    {
                        logger.Error("Invalide arguments!");
                        return Status.INTERNAL_ERROR;
                    }
                }

                EmailTemplate template = context.GetMultiEntitiesConfig().GetEmailTemplate(templateName, entityKey);
                if (template == null)
                {
                    return Status.JOB_SCHEDULING_ERROR;
                }

                string templateFolderPath = GetTemplateFolderPath(templateName, entityKey, context);
                Dictionary<string, string> replacements = new Dictionary<string, string>();
                replacements["{ENTITY_NAME}"] = invitationInfo.EntityName;
                replacements["{ACTION_URL}"] = invitationInfo.SiteUrl;
                replacements["{TITLE}"] = invitationInfo.ToTitle;
                replacements["{FIRST_NAME}"] = invitationInfo.ToFirstName;
                replacements["{LAST_NAME}"] = invitationInfo.ToLastName;
                replacements["{FROM_TITLE}"] = invitationInfo.FromTitle;
                replacements["{FROM_FIRST_NAME}"] = invitationInfo.FromFirstName;
                replacements["{FROM_LAST_NAME}"] = invitationInfo.FromLastName;
                replacements["{COMMENTS}"] = invitationInfo.Comments;

                // The date uses a custom pattern with a four-digit year and two-digit month and
                // day, separated by dashes. No expiration date gives an empty placeholder rather
                // than a missing key.
                if (invitationInfo.ExpirationDate.HasValue)
                {
                    replacements["{EXPIRATION_DATE}"] = Convert.ToDateTime(invitationInfo.ExpirationDate).ToString("yyyy-MM-dd");
                }
                else
                {
                    replacements["{EXPIRATION_DATE}"] = string.Empty;
                }

                // The value is read only deeper in the call chain (154 → 158 → 190 → 196 → 201),
                // where it becomes the job's DelayedStartTime.
                if (invitationInfo.ScheduleLaterDateTime.HasValue)
                {
                    c_scheduleLater = invitationInfo.ScheduleLaterDateTime;
                }

                status = ScheduleSendEmail(invitationInfo.Email, template, invitationInfo.LanguageIsoCode, context, templateFolderPath, replacements);
                // Reset after the call so that later emails on this thread are not delayed.
                c_scheduleLater = default(DateTime?);
            }

            return status;
        }

        /// <summary>
        /// Takes both template and folder from the caller. Language and name placeholders come from
        /// the actor, which is dereferenced without a null check.
        /// </summary>
        internal static Status ScheduleSendResetPasswordEmail(string email, Actor actor, string resetPasswordUrl, EmailTemplate template, Context context, string templateFolder)
        {
            Status status = Status.OK;

            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "ScheduleSendResetPasswordEmail"))
            {
                // Only the email address and context are checked. resetPasswordUrl may be null and
                // is then stored as the ACTION_URL value.
                if (string.IsNullOrEmpty(email) || context == null)
                {
                    logger.Error("Invalide arguments!");
                    return Status.INTERNAL_ERROR;
                }

                if (template == null)
                {
                    return Status.JOB_SCHEDULING_ERROR;
                }

                Dictionary<string, string> replacements = new Dictionary<string, string>();
                replacements["{ACTION_URL}"] = resetPasswordUrl;
                SetActorReplacements(actor, replacements);
                
                status = ScheduleSendEmail(email, template, actor.Language.Code, context, templateFolder, replacements);
            }

            return status;
        }

        /// <summary>
        /// Uses the fixed "CreateAccountTemplate" at hub level (null entity key). Its only
        /// placeholder is ACTION_URL.
        /// </summary>
        internal static Status ScheduleSendCreateAccountEmail(string email, string url, string language, Context context)
        {
            Status status = Status.OK;

            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "ScheduleSendCreateAccountEmail"))
            {
                if (string.IsNullOrEmpty(email) || context == null)
                {
                    logger.Error("Invalide arguments!");
                    return Status.INTERNAL_ERROR;
                }

                EmailTemplate template = context.GetMultiEntitiesConfig().GetEmailTemplate("CreateAccountTemplate");
                if (template == null)
                {
                    return Status.JOB_SCHEDULING_ERROR;
                }

                string templateFolderPath = GetTemplateFolderPath("CreateAccountTemplate", null, context);
                Dictionary<string, string> replacements = new Dictionary<string, string>();
                replacements["{ACTION_URL}"] = url;

                status = ScheduleSendEmail(email, template, language, context, templateFolderPath, replacements);
            }

            return status;
        }

        /// <summary>
        /// Same hub-level pattern with "NoAccountTemplate". The recipient address is also the only
        /// placeholder value.
        /// </summary>
        internal static Status ScheduleSendNoAccountEmail(string email, string language, Context context)
        {
            Status status = Status.OK;

            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "ScheduleSendNoAccountEmail"))
            {
                if (string.IsNullOrEmpty(email) || context == null)
                {
                    logger.Error("Invalide arguments!");
                    return Status.INTERNAL_ERROR;
                }

                EmailTemplate template = context.GetMultiEntitiesConfig().GetEmailTemplate("NoAccountTemplate");
                if (template == null)
                {
                    return Status.JOB_SCHEDULING_ERROR;
                }

                string templateFolderPath = GetTemplateFolderPath("NoAccountTemplate", null, context);
                Dictionary<string, string> replacements = new Dictionary<string, string>();
                replacements["{EMAIL}"] = email;

                status = ScheduleSendEmail(email, template, language, context, templateFolderPath, replacements);
            }

            return status;
        }

        /// <summary>
        /// Sets TITLE, FIRST_NAME and LAST_NAME, overwriting any existing values for those keys. A
        /// physical actor's title is read in the actor's own language and is empty when absent or
        /// None. Any other actor gets its DisplayName as LAST_NAME.
        /// </summary>
        public static void SetActorReplacements(Actor actor, Dictionary<string, string> replacements)
        {
            if (actor is PhysicalActor)
            {
                // The title counts only when it is present and its SystemId is not None. This
                // matches the rule used for registration data above.
                if (actor.CastTo<PhysicalActor>().Title != null && actor.CastTo<PhysicalActor>().Title.SystemId != PhysicalActorTitleSystemIds.None)
                    replacements["{TITLE}"] = actor.CastTo<PhysicalActor>().Title[actor.Language.Code];
                else
                    replacements["{TITLE}"] = string.Empty;

                replacements["{FIRST_NAME}"] = actor.CastTo<PhysicalActor>().FirstName;
                replacements["{LAST_NAME}"] = actor.CastTo<PhysicalActor>().LastName;
            }
            else
            {
                replacements["{TITLE}"] = string.Empty;
                replacements["{FIRST_NAME}"] = string.Empty;
                replacements["{LAST_NAME}"] = actor.DisplayName;
            }
        }

        /// <summary>
        /// Sends one step of a user-name change. isFirstStep sends to the current address;
        /// otherwise the email goes to the new one. Unlike the other senders, it accepts a null
        /// template as long as a folder is given.
        /// </summary>
        internal static Status ScheduleSendChangeUserNameEmail(string currentEmail, string newEmail, Actor actor, string actionUrl, EmailTemplate template, Context context, string templateFolder, bool isFirstStep, string askedByDisplayName)
        {
            Status status = Status.OK;

            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "ScheduleSendChangeUserNameEmail"))
            {
                if (string.IsNullOrEmpty(currentEmail) || string.IsNullOrEmpty(newEmail) || context == null)
                {
                    logger.Error("Invalide arguments!");
                    return Status.INTERNAL_ERROR;
                }

                if (template == null && string.IsNullOrEmpty(templateFolder))
                {
                    return Status.JOB_SCHEDULING_ERROR;
                }

                Dictionary<string, string> replacements = new Dictionary<string, string>();

                replacements["{ACTION_URL}"] = actionUrl;
                replacements["{CURRENT_EMAIL}"] = currentEmail;
                replacements["{NEW_EMAIL}"] = newEmail;

                if (!string.IsNullOrWhiteSpace(askedByDisplayName))
                {
                    // The requester's display name is split on commas, with empty parts dropped.
                    // "Doe,John" gives first name "John" and last name "Doe", while "Doe, John"
                    // keeps the leading space in " John". A name without exactly two parts, such
                    // as "John Doe", goes whole into ASKED_BY_FIRST_NAME.
                    string[] names = askedByDisplayName.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (names.Length == 2)
                    {
                        replacements["{ASKED_BY_FIRST_NAME}"] = names[1];
                        replacements["{ASKED_BY_LAST_NAME}"] = names[0];
                    }
                    else
                    {
                        replacements["{ASKED_BY_FIRST_NAME}"] = askedByDisplayName;
                        replacements["{ASKED_BY_LAST_NAME}"] = string.Empty;
                    }
                }

                // Runs after the ASKED_BY keys are set, and overwrites only the actor's own name
                // keys.
                SetActorReplacements(actor, replacements);

                status = ScheduleSendEmail(isFirstStep ? currentEmail : newEmail, template, actor.Language.Code, context, templateFolder, replacements);
            }

            return status;
        }

        /// <summary>
        /// Records every entity that the user belongs to, each marked not completed, in a single
        /// job. jobDefId is set only when a job is saved with OK status. It stays null both on
        /// failure and when there is nothing to do.
        /// </summary>
        public static Status ScheduleChangeUserNameJob(string oldUserName, string newUserName, Context context, out int? jobDefId)
        {
            jobDefId = null;

            bool checkOk = Preconditions.Create()
                .Requires(context != null, "context is not defined!")
                .Requires(!string.IsNullOrEmpty(oldUserName), "oldUserName is not defined!")
                .Requires(!string.IsNullOrEmpty(newUserName), "newUserName is not defined!")
                .CheckNoThrowException();

            if (!checkOk)
            {
                return Status.JOB_SCHEDULING_ERROR;
            }

            ChangeUserNameJobParams jobParams = new ChangeUserNameJobParams();
            jobParams.OldUserName = oldUserName;
            jobParams.NewUserName = newUserName;

            // Entities are looked up by the new user name.
            IEnumerable<Entity> entities = BTEntity.GetEntities(newUserName, context);

            // the actor is not associated to any entity
            if (!entities.Any())
            {
                // Returning OK with no job and a null jobDefId means no change was needed.
                return Status.OK;
            }

            jobParams.Entities = entities.Select(x => new ChangeUserNameJobParams.ChangeUserNameEntity { EntityKey = x.Key, AppEnvKey = x.AppEnvRef.AppEnvKey, Completed = false }).ToList();
            Entity entity = entities.First();

            JobDef job = new JobDef(context);
            job.Type = "ChangeUserNameJob";
            // The job carries only the first entity's app environment key, while the full list of
            // entities is kept in the parameters.
            job.AppEnvKey = entity.AppEnvRef.AppEnvKey;
            job.Parameters = JsonConvert.SerializeObject(jobParams);

            Status status = job.Save();

            if (status == Status.OK)
            {
                jobDefId = job.Id;
            }

            return status;
        }

        /// <summary>
        /// No argument checks. The job is saved through the entity's own Context and tagged with
        /// its key and app environment.
        /// </summary>
        internal static Status ScheduleEntityCloneJob(Entity entity, CloneEntityJobParams jobParameters)
        {
            JobDef job = new JobDef(entity.Context);
            job.Type = "CloneEntityJob";
            job.EntityKey = entity.Key;
            job.AppEnvKey = entity.AppEnvRef.AppEnvKey;
            job.Parameters = JsonConvert.SerializeObject(jobParameters);

            return job.Save();
        }

        /// <summary>
        /// Welcome email built from registration data. A null entity resolves the folder at hub
        /// level and leaves ENTITY_NAME null. It goes through the overload without an EmailTemplate
        /// object.
        /// </summary>
        internal static Status ScheduleSendWelcomeEmail(AccountRegisterInfo registerInfo, Entity entity, Context context)
        {
            Debug.Assert(registerInfo != null, "the registerInfo is not defined!");
            Debug.Assert(context != null, "the context is not defined!");

            Status status = Status.OK;

            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "ScheduleSendActivationEmail"))
            {
                if (registerInfo == null || !registerInfo.IsValid(false) || context == null)
                {
                    logger.Error("Invalide arguments!");
                    return Status.INTERNAL_ERROR;
                }

                // entity?.Key turns a null entity into a null key, which GetTemplateFolderPath
                // treats as no entity.
                string templateFolderPath = GetTemplateFolderPath("WelcomeEntityTemplate", entity?.Key, context);

                Dictionary<string, string> replacements = new Dictionary<string, string>();

                if (registerInfo is AccountRegisterInfoPhysicalActor)
                {
                    AccountRegisterInfoPhysicalActor physicalActor = registerInfo as AccountRegisterInfoPhysicalActor;

                    LocalizableString title = LocalizableStringManager.Instance.GetLocalizableString("physical_actor_title", physicalActor.Title, context, true);
                    if (title != null && title.SystemId != PhysicalActorTitleSystemIds.None)
                        replacements["{TITLE}"] = title.Values[registerInfo.LanguageIsoCode];
                    else
                        replacements["{TITLE}"] = string.Empty;

                    replacements["{FIRST_NAME}"] = physicalActor.FirstName;
                    replacements["{LAST_NAME}"] = physicalActor.LastName;
                }
                else
                {
                    AccountRegisterInfoMoralActor moralActor = registerInfo as AccountRegisterInfoMoralActor;

                    replacements["{TITLE}"] = string.Empty;
                    replacements["{FIRST_NAME}"] = string.Empty;
                    replacements["{LAST_NAME}"] = moralActor.Name;
                }

                replacements["{ENTITY_NAME}"] = entity?.Name;

                status = ScheduleSendEmail(
                    registerInfo.Email,
                    templateFolderPath,
                    registerInfo.LanguageIsoCode,
                    context,
                    replacements);
            }

            return status;
        }

        /// <summary>
        /// Welcome email for an existing login. When the actor is null, only ENTITY_NAME is filled
        /// and the language stays "fr".
        /// </summary>
        internal static Status ScheduleSendWelcomeEmail(UserLogin userLogin, Entity entity, Context context)
        {
            Debug.Assert(userLogin != null, "the userLogin is not defined!");
            Debug.Assert(context != null, "the context is not defined!");

            Status status = Status.OK;

            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "ScheduleSendActivationEmail"))
            {
                if (userLogin == null || context == null)
                {
                    logger.Error("Invalide arguments!");
                    return Status.INTERNAL_ERROR;
                }

                string templateFolderPath = GetTemplateFolderPath("WelcomeEntityTemplate", entity?.Key, context);

                Dictionary<string, string> replacements = new Dictionary<string, string>();

                Actor actor = userLogin.Actor;
                string languageCode = "fr";

                if (actor != null)
                {
                    // The language falls back from the actor's language to the two-letter code of
                    // its context culture.
                    languageCode = actor.Language?.Code ?? actor.Context.Culture.TwoLetterISOLanguageName;

                    if (actor is PhysicalActor)
                    {
                        PhysicalActor physicalActor = actor as PhysicalActor;

                        string title = string.Empty;
                        // If the title has no text for this language, TryGetValue sets title to
                        // null, so TITLE can end up null instead of empty.
                        if (physicalActor.Title != null && physicalActor.Title.SystemId != PhysicalActorTitleSystemIds.None)
                            physicalActor.Title?.Values.TryGetValue(languageCode, out title);

                        replacements["{TITLE}"] = title;
                        replacements["{FIRST_NAME}"] = physicalActor.FirstName;
                        replacements["{LAST_NAME}"] = physicalActor.LastName;
                    }
                    else
                    {
                        replacements["{TITLE}"] = string.Empty;
                        replacements["{FIRST_NAME}"] = string.Empty;
                        replacements["{LAST_NAME}"] = actor.DisplayName;
                    }
                }

                replacements["{ENTITY_NAME}"] = entity?.Name;

                status = ScheduleSendEmail(
                    userLogin.UserName,
                    templateFolderPath,
                    languageCode,
                    context,
                    replacements);
            }

            return status;
        }

        /// <summary>
        /// Schedules one notification, time minutes before today's update window, using local time.
        /// For example, with a window starting at 22:00 and a call at 21:40, the 60- and 30-minute
        /// jobs (21:00, 21:30) are skipped, while the 15-, 5- and 1-minute jobs are created. The
        /// save result is ignored.
        /// </summary>
        private static void CreateUpdateSendNotificationJob(Entity entity, ScheduledUpdate scheduledUpdate, double time)
        {
            DateTime timeTarget = DateTime.Today.Add(scheduledUpdate.StartHourUpdateWindow).AddMinutes(-time);

            if (DateTime.Now > timeTarget)
            {
                return;
            }

            SendNotificationJobParams jobParams = new SendNotificationJobParams();
            // The notification expires when the window opens, stored in UTC, while the trigger
            // time is converted separately below.
            jobParams.ExpirationTimeStampUtc = DateTime.Today.Add(scheduledUpdate.StartHourUpdateWindow).ToUniversalTime();

            // Title and message are stored in French and English only, each resolved from
            // resources for that culture.
            jobParams.Title = new Dictionary<string, string>
                {
                    { "fr", MutliEntitiesCoreStrings.ResourceManager.GetString("UpdateNotificationMessageTitle", new System.Globalization.CultureInfo("fr")) },
                    { "en", MutliEntitiesCoreStrings.ResourceManager.GetString("UpdateNotificationMessageTitle", new System.Globalization.CultureInfo("en")) }
                };

            jobParams.Message = new Dictionary<string, string>
                {
                    { "fr", GetUpdateNotiifcationMessage(scheduledUpdate, time, "fr") },
                    { "en", GetUpdateNotiifcationMessage(scheduledUpdate, time, "en") }
                };

            JobDef job = new JobDef(entity.Context);
            job.EntityKey = entity.Key;
            job.AppEnvKey = entity.AppEnvRef.AppEnvKey;
            job.Type = "SendNotificationJob";
            job.DelayedStartTime = timeTarget.ToUniversalTime();
            job.Parameters = JsonConvert.SerializeObject(jobParams);
            // A fixed version on the entity wins over the app environment's version.
            job.JobVersion = entity.FixedVersion ?? entity.AppEnvRef.AppVersion;
            job.Priority = 3;

            job.Save();
        }

        /// <summary>
        /// Fills the localized body format with the window's start and end as HH:mm. For example, a
        /// 02:00 start with a 1h30 length gives "02:00" and "03:30".
        /// </summary>
        private static string GetUpdateNotiifcationMessage(ScheduledUpdate scheduledUpdate, double numMinutes, string langiuageCode)
        {
            DateTime fromTime = DateTime.Today.Add(scheduledUpdate.StartHourUpdateWindow);
            DateTime toTime = fromTime.Add(scheduledUpdate.UpdateWindowLength);
            return string.Format(MutliEntitiesCoreStrings.ResourceManager.GetString("UpdateNotificationMessageBody", new System.Globalization.CultureInfo(langiuageCode)), fromTime.ToString("HH:mm"), toTime.ToString("HH:mm"));
        }

        /// <summary>
        /// Sends to the actor's identification-type address, using the template and folder of the
        /// entity key taken from the context. With no such address, the method returns
        /// JOB_SCHEDULING_ERROR.
        /// </summary>
        public static Status ScheduleAppointmentConfirmationEmail(Activity activity, PhysicalActor actor, Context context)
        {
            Debug.Assert(activity != null, "the activity is not defined!");
            Debug.Assert(actor != null, "the actor is not defined!");
            Debug.Assert(context != null, "the context is not defined!");

            string entityKey = context.GetEntityKey();

            Status status = Status.OK;

            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "ScheduleSendInvitationEmail"))
            {
                if (activity == null || actor == null || context == null)
                {
                    logger.Error("Invalide arguments!");
                    return Status.INTERNAL_ERROR;
                }

                Email actorEmail = actor.Emails.FirstOrDefault(x => x.Type.SystemId == PhysicalActorEmailSystemIds.Identification);
                if (actorEmail == null)
                {
                    return Status.JOB_SCHEDULING_ERROR;
                }

                EmailTemplate template = context.GetMultiEntitiesConfig().GetEmailTemplate("AppointmentConfirmationTemplateName", entityKey);
                if (template == null)
                {
                    return Status.JOB_SCHEDULING_ERROR;
                }

                string templateFolderPath = GetTemplateFolderPath("AppointmentConfirmationTemplateName", entityKey, context);
                
                Dictionary<string, string> replacements = new Dictionary<string, string>();

                // TITLE is a fixed French sentence whatever the actor's language. ACTIVITY_END is
                // added only when the activity has an end time.
                replacements["{TITLE}"] = "Confirmation de votre prise de rendez-vous";
                replacements["{ACTIVITY_START}"] = activity.StartTime.ToString("yyyy-MM-dd HH:mm");
                if (activity.EndTime.HasValue)
                {
                    replacements["{ACTIVITY_END}"] = activity.EndTime.Value.ToString("yyyy-MM-dd HH:mm");
                }
                // A missing actor language falls back to "fr".
                status = ScheduleSendEmail(actorEmail.Address, template, actor.Language != null ? actor.Language.Code : "fr", context, templateFolderPath, replacements);
            }

            return status;
        }

        /// <summary>
        /// Creates the "BTJobDef" logger on first access and then returns the same instance.
        /// </summary>
        private static Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("BTJobDef");

                return m_logger;
            }
        }

        /// <summary>
        /// Held per thread, so each thread sees only its own value. It is written only by
        /// ScheduleSendInvitationEmail and read only by ScheduleSendEmail(SendEmailJobParams,
        /// Context).
        /// </summary>
        [ThreadStatic]
        private static DateTime? c_scheduleLater = null;
        /// <summary>
        /// Lead times in minutes before the update window. CreateUpdateSendNotificationJobs uses
        /// them in this order, so up to five jobs are made per call.
        /// </summary>
        private static readonly double[] c_UpdateNotiifcationTimes = { 1, 5, 15, 30, 60 };
    }
}
