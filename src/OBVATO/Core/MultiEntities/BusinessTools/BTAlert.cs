/*
 * Compares document storage usage against the licensed GED allowance and emails the recipients of
 * each active GED space alert when usage crosses that alert's threshold.
 * GenerateGEDStorageSpaceAlerts computes the occupied percentage and passes it to
 * SendGEDStorageSpaceAlerts. That method loads the non-deleted alerts of type GEDSpaceAlert and
 * checks each one against the threshold in its JSON parameters. SendGEDAlertEmail resolves the
 * recipient addresses, fills the placeholders and schedules the email through the multi-entity
 * context, and it records the alert's new state only when scheduling succeeds. The stored state
 * stops an alert from being emailed again until usage moves to the other side of its threshold.
 */
using System;
using System.Linq;
using OBVATO.Core.DataObjects;
using Newtonsoft.Json;
using System.Collections.Generic;
using OBVATO.Core.Filter.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Licensing;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.MultiEntities.BusinessTools
{
    public static class BTAlert
    {
        public static void GenerateGEDStorageSpaceAlerts(Context context, Context multiEntityContext)
        {
            double totalAllowedGEDStorage = LicensingRights.AllowedCount("GEDMAXSIZE", true, context);

            // The two size queries with opposite flags are each converted from bytes to GB and
            // then summed.
            decimal inclusiveDocsSize = BTJaltetro.GetSize(context, true, false);
            decimal exclusiveDocsSize = BTJaltetro.GetSize(context, false, true);

            double occupiedSpaceInGB = BytesToGB(inclusiveDocsSize) + BytesToGB(exclusiveDocsSize);

            // The percentage is rounded to two decimals: 12.5 GB used of 50 allowed gives 25.00.
            // An allowance of 0 gives 0 instead of dividing by zero.
            double pctg = Math.Round(totalAllowedGEDStorage != 0 ? occupiedSpaceInGB / totalAllowedGEDStorage * 100 : 0, 2);

            SendGEDStorageSpaceAlerts(context, multiEntityContext, pctg);
        }

        public static void SendGEDStorageSpaceAlerts(Context context, Context multiEntityContext, double pctg)
        {
            AlertCollection alerts = new AlertCollection(context);

            Filter.Criteria criteria = new Filter.Criteria();

            criteria.Add(new Filter.Criterion(ServicesEntities.Alert, (AlertAttributes)AlertAttributes.Type, (int)AlertType.GEDSpaceAlert, Filter.Criterion.Operators.EqualsTo));
            criteria.Add(new Filter.Criterion(ServicesEntities.Alert, (TrackingAttributes)TrackingAttributes.IsDeleted, (object)false, Filter.Criterion.Operators.EqualsTo));

            if (alerts.Load(criteria) == Status.OK)
            {
                foreach (Alert alert in alerts)
                {
                    AlertGedParams alertParams = JsonConvert.DeserializeObject<AlertGedParams>(alert.Parameters);

                    // Alerts whose parameters have no recipient IDs are skipped entirely.
                    if (alertParams != null && alertParams.EmailIds != null && alertParams.EmailIds.Count > 0)
                    {
                        // Rising to or above the threshold sends the alert mail unless the alert
                        // is already ALERTED. Falling below it sends the resolution mail unless
                        // the alert is already OK. Each transition is therefore mailed once.
                        if (pctg >= alertParams.OccupiedSpace && alert.AlertState != AlertState.ALERTED)
                        {
                            SendGEDAlertEmail(context, multiEntityContext, alert, alertParams, AlertAction.Error);
                        }
                        else if (pctg < alertParams.OccupiedSpace && alert.AlertState != AlertState.OK)
                        {
                            SendGEDAlertEmail(context, multiEntityContext, alert, alertParams, AlertAction.OK);
                        }
                    }
                }
            }
        }

        public static AlertCollection GetGEDAlerts(Context context)
        {
            AlertCollection alerts = new AlertCollection(context);
            alerts.SortDescriptor.Add(ServicesEntities.Alert, (StandardAttributes)StandardAttributes.ID, SortOrder.Ascending, 0);

            Filter.Criteria criteria = new Filter.Criteria();

            criteria.Add(new Filter.Criterion(ServicesEntities.Alert, (AlertAttributes)AlertAttributes.Type, (int)AlertType.GEDSpaceAlert, Filter.Criterion.Operators.EqualsTo));
            criteria.Add(new Filter.Criterion(ServicesEntities.Alert, (TrackingAttributes)TrackingAttributes.IsDeleted, (object)false, Filter.Criterion.Operators.EqualsTo));
            
            return alerts.Load(criteria) != Status.OK ? null : alerts;
        }

        /// <summary>
        /// Divides by 1024^3, so 1073741824 bytes gives 1.0.
        /// </summary>
        private static double BytesToGB(decimal bytes)
        {
            return Convert.ToDouble(bytes) / (Math.Pow(1024, 3));
        }

        private static void SendGEDAlertEmail(Context context, Context multiEntityContext, Alert alert, AlertGedParams alertParams, AlertAction alertAction)
        {
            string entityName = string.Empty;
            string lang = "fr";

            // Language and display name come from the master info bureau's actor when there is
            // one, and otherwise from the current user's actor. "fr" and an empty name remain only
            // if neither is found.
            InfoBureau infoBureau = context.GetMasterInfoBureau();

            if (infoBureau != null)
            {
                lang = infoBureau.ActorRef?.Language.Code;
                entityName = infoBureau.ActorRef?.DisplayName;
            }
            else
            {
                Actor currentActor = ActorCreator.Instance.Create(context.GetCurrentUserActorId(), context);

                if (currentActor != null)
                {
                    lang = currentActor.Language.Code;
                    entityName = currentActor.DisplayName;
                }
            }

            var toEmails = GetEmailsByIds(alertParams.EmailIds, context);

            // No email is scheduled and the state is left unchanged when no addresses resolve.
            if (toEmails != null && toEmails.Count() > 0)
            {
                var email = string.Join(";", toEmails);
                string templatePath = string.Empty;
                var placeholders = new Dictionary<string, string>();
                AlertState state = AlertState.UNKNOWN;

                placeholders.Add("{Alert_title}", alert.Title);
                // This placeholder receives the alert's configured threshold formatted with two
                // decimals, not the measured percentage.
                placeholders.Add("{Alert_OccupiedSpace}", alertParams.OccupiedSpace.ToString("N2"));
                placeholders.Add("{Alert_EntityName}", entityName);

                if (alertAction == AlertAction.OK)
                {
                    state = AlertState.OK;
                    templatePath = BTJobDef.GetTemplateFolderPath("GEDSpaceResolveNotification", string.Empty, context);
                }
                else
                {
                    state = AlertState.ALERTED;
                    templatePath = BTJobDef.GetTemplateFolderPath("GEDSpaceAlertNotification", string.Empty, context);
                }

                // The state is saved only after the email is scheduled. If scheduling fails, the
                // old state stays and the next run tries again.
                if (BTJobDef.ScheduleSendEmail(email, templatePath, lang, multiEntityContext, placeholders) == Status.OK)
                {
                    alert.AlertState = state;
                    alert.Save();
                }
            }
        }

        /// <summary>
        /// Returns the distinct addresses of the non-deleted Email records whose IDs are listed.
        /// Returns null for a null or empty list or a failed load.
        /// </summary>
        private static IEnumerable<string> GetEmailsByIds(List<int> emailsIds, Context context)
        {
            if (emailsIds == null || emailsIds.Count() <= 0)
            {
                return null;
            }

            var emailsCollection = new EmailCollection(context);
            Filter.Criteria criteria = new Filter.Criteria();

            criteria.Add(new Filter.Criterion(BusinessEntity.Email, (StandardAttributes)StandardAttributes.ID, (object)emailsIds.ToArray(), Filter.Criterion.Operators.IsIn));
            criteria.Add(new Filter.Criterion(BusinessEntity.Email, (TrackingAttributes)TrackingAttributes.IsDeleted, (object)false, Filter.Criterion.Operators.EqualsTo));

            Status status = emailsCollection.Load(criteria);
            return status == Status.OK ? emailsCollection.Select(x => x.Address).Distinct() : null;
        }

        private static Logger m_logger;
        static Logger Log => m_logger ?? (m_logger = Logger.GetLogger("BTAlert"));

        /// <summary>
        /// Chooses which template SendGEDAlertEmail uses and which AlertState it records.
        /// </summary>
        private enum AlertAction
        {
            OK, Error
        }
    }
}
