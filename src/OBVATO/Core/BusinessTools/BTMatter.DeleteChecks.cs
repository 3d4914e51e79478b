/*
 * Decides whether a matter may be soft-deleted or hard-deleted, and also holds read-access,
 * restriction-criteria and published-file lookup helpers for matters. CanDeleteMatter and
 * CanHardDeleteMatter first check delete rights under the matter's own context. They then run
 * dependency queries under a context obtained from GetUnrestrictedContext. Each failed check adds
 * one message line to a StringBuilder, and the joined text is returned through whyMsg only when
 * deletion is refused. The Has* helpers each run one query filtered on the matter's id and report
 * only whether any row came back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Utils;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Core.BusinessTools
{
    public partial class BTMatter
    {
        /// <summary>
        /// Soft-delete check. Every check runs even after one has failed, so whyMsg lists all
        /// reasons at once. For example, lacking rights plus an existing planning gives the
        /// cannot-delete heading followed by two lines. On a null matter it returns false with
        /// whyMsg left empty, so a refusal does not guarantee a message.
        /// </summary>
        public static bool CanDeleteMatter(Matter matter, out string whyMsg)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            bool canDelete = true;
            // whyMsg is assigned before the null check because an out parameter must be set on
            // every return path.
            whyMsg = "";

            if (matter == null) return false;

            // The user needs delete rights on both the fixed feature id -717 and the matter type's
            // own permission id. Failing either one adds the same single rights message.
            int matterPermId = GetMatterTypePermissionId(matter.MatterTypeRef);
            if (!PermissionManager.Instance.HasAccess(-717, (byte)BTFeaturePermission.Actions.Delete, matter.Context) 
                || !PermissionManager.Instance.HasAccess(matterPermId, (byte)BTFeaturePermission.Actions.Delete, matter.Context))
            {
                sb.AppendLine(CoreStrings.MatterDeleteInvalidRights);
                canDelete = false;
            }
            // Team matters skip every dependency query below and are judged on rights alone.
            if (matter.MatterTypeSystemId == MatterTypeSystemIds.TeamMatter)
            {
                if (!canDelete)
                {
                    whyMsg = CoreStrings.MatterDeleteCannotDelete + Environment.NewLine + sb.ToString();
                }
                return canDelete;
            }

            // All dependency queries from here on use this derived context, while the rights
            // checks above used matter.Context.
            Context context = PermissionManager.Instance.GetUnrestrictedContext(matter.Context);

            //Activités
            ActivityCollection actCol = new ActivityCollection(context);
            // Builds "matter id equals this matter and definition is not Time, TimeAudio or
            // TeamMatter". Each exclusion is added only if that system definition exists, so
            // activities of those kinds never block deletion.
            Criteria crit = new Criteria();
            crit.Add(new Criterion(EventEntity.Activity, ActivityAttributes.MatterId, matter.Id, Criterion.Operators.Equal));
            ActivityDefinition actDef = BTActivityDefinition.GetActivityDefinition(ActivityDefinitionSystemIds.Time, context);
            if (actDef != null)
            {
                crit.Add(new Criterion(EventEntity.Activity, ActivityAttributes.DefinitionId, actDef.Id, Criterion.Operators.NotEqual), Criteria.LogicalOperartors.And);
            }
            actDef = BTActivityDefinition.GetActivityDefinition(ActivityDefinitionSystemIds.TimeAudio, context);
            if (actDef != null)
            {
                crit.Add(new Criterion(EventEntity.Activity, ActivityAttributes.DefinitionId, actDef.Id, Criterion.Operators.NotEqual), Criteria.LogicalOperartors.And);
            }
            actDef = BTActivityDefinition.GetActivityDefinition(ActivityDefinitionSystemIds.TeamMatter, context);
            if (actDef != null)
            {
                crit.Add(new Criterion(EventEntity.Activity, ActivityAttributes.DefinitionId, actDef.Id, Criterion.Operators.NotEqual), Criteria.LogicalOperartors.And);
            }
            actCol.SortDescriptor.Add(EventEntity.Activity, ActivityAttributes.MatterId, SortOrder.Ascending);
            // Only Any() is read afterwards, so this load serves purely as an existence test.
            actCol.Load(crit, 0, 1);
            if (actCol.Any())
            {
                sb.AppendLine(CoreStrings.MatterDeleteContainsActivities);
                canDelete = false;
            }
            //Planning
            PlanningCollection planCol = new PlanningCollection(context) { SortDescriptor = { { EventEntity.Planning, StandardAttributes.Id, SortOrder.Ascending } } };
            planCol.Load(new Criterion(EventEntity.Planning, PlanningAttributes.MatterId, matter.Id, Criterion.Operators.Equal), 0, 0);
            if (planCol.Any())
            {
                sb.AppendLine(CoreStrings.MatterDeleteContainsPlanings);
                canDelete = false;
            }

            //Documents
            if (context.Environment == ContextEnvironment.ApiWeb)
            {
                // Document checks depend on the context environment. ApiWeb checks document
                // records marked "WEB" and the deleted-document index. Wpf checks document records
                // and the matter's folder on disk. Any other environment skips documents entirely.
                JaltetroDocCollection docCol = new JaltetroDocCollection(context);
                crit = new Criteria();
                crit.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ObjectId, matter.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                crit.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ObjectClassId, matter.ClassId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                // Only document records whose VirtualType is "WEB" count here, unlike the Wpf
                // branch, which filters on object id and class id alone.
                crit.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.VirtualType, "WEB", Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                docCol.SortDescriptor.Add(JaltetroEntity.JaltetroDoc, StandardAttributes.Id, SortOrder.Ascending);
                docCol.Load(crit, 0, 1);
                if (docCol.Any())
                {
                    sb.AppendLine(CoreStrings.MatterDeleteContainsDocuments);
                    canDelete = false;
                }

                // DOCUMENTS SUPPRIMÉS
                IndexedJaltetroDocDeletedCollection docSupprCol = new IndexedJaltetroDocDeletedCollection(context, null);
                // Deleted documents still indexed against this matter's id and class id block
                // deletion with the separate restorable-documents message.
                crit = new Criteria();
                crit.Add(new Criterion(IndexedJaltetroEntity.DocDeleted, IndexedJaltetroDocDeletedAttributes.ObjectId, matter.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                crit.Add(new Criterion(IndexedJaltetroEntity.DocDeleted, IndexedJaltetroDocDeletedAttributes.ObjectClassId, matter.ClassId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                docSupprCol.SortDescriptor.Add(IndexedJaltetroEntity.DocDeleted, StandardAttributes.Id, SortOrder.Ascending);
                docSupprCol.Load(crit, 0, 1);
                if (docSupprCol.Any())
                {
                    sb.AppendLine(CoreStrings.MatterDeleteContainsRestorableDocuments);
                    canDelete = false;
                }
            }
            else if (context.Environment == ContextEnvironment.Wpf)
            {
                JaltetroDocCollection docCol = new JaltetroDocCollection(context);
                crit = new Criteria();
                crit.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ObjectId, matter.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                crit.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ObjectClassId, matter.ClassId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                docCol.SortDescriptor.Add(JaltetroEntity.JaltetroDoc, StandardAttributes.Id, SortOrder.Ascending);
                docCol.Load(crit, 0, 1);
                if (docCol.Any())
                {
                    sb.AppendLine(CoreStrings.MatterDeleteContainsDocuments);
                    canDelete = false;
                }

                // DOCUMENTS SUPPRIMÉS
                JCJaltetroPathBuilder builder = new JCJaltetroPathBuilder(context) { DisableForceDirectories = true };
                // An empty or null path skips the disk check instead of refusing deletion.
                string path = builder.GetBusinessObjectPath(matter);
                if (!string.IsNullOrEmpty(path))
                {
                    // The folder blocks deletion only if it exists and holds at least one file
                    // matching "*.*" that BTJaltetro.IsValidPhysicalFile accepts. A hit reuses the
                    // documents message, so that line can appear twice when document records also
                    // exist.
                    if (System.IO.Directory.Exists(path) && FileHelper.DirectoryContainFile(path, "*.*", true, false, (x) => { return BTJaltetro.IsValidPhysicalFile(x); }))
                    {
                        sb.AppendLine(CoreStrings.MatterDeleteContainsDocuments);
                        canDelete = false;
                    }
                }
            }

            // The remaining checks run in every environment, each adding its own line when it
            // finds data.
            if (HasFinancialData(matter, context))
            {
                sb.AppendLine(CoreStrings.MatterDeleteContainsFinancialData);
                canDelete = false;
            }
            if (HasPublishedDocData(matter, context))
            {
                sb.AppendLine(CoreStrings.MatterDeleteContainsPubllishedDocs);
                canDelete = false;
            }
            if (HasExternalMandat(matter, context))
            {
                sb.AppendLine(CoreStrings.MatterDeleteContainsExternalMandat);
                canDelete = false;
            }
            if (HasClientAsset(matter, context))
            {
                sb.AppendLine(CoreStrings.MatterDeleteContainsClientAssets);
                canDelete = false;
            }
            if (HasSubMatters(matter, context))
            {
                sb.AppendLine(CoreStrings.MatterDeleteContainsSubMatter);
                canDelete = false;
            }
            if (HasPreviousInstance(matter, context))
            {
                sb.AppendLine(CoreStrings.MatterDeleteContainsOtherInstance);
                canDelete = false;
            }

            // The cannot-delete heading is prepended only on refusal; on success whyMsg stays
            // empty.
            if (!canDelete)
            {
                whyMsg = CoreStrings.MatterDeleteCannotDelete + Environment.NewLine + sb.ToString();
            }

            return canDelete;
        }

        /// <summary>
        /// Hard-delete check, which differs from CanDeleteMatter in three ways. Team matters get no
        /// early return. The matter must have an End value. Only external mandates, sub-matters and
        /// previous-instance links are queried, while activities, plannings, documents, financial
        /// data, published files and client assets are not.
        /// </summary>
        public static bool CanHardDeleteMatter(Matter matter, out string whyMsg)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            bool canDelete = true;
            whyMsg = "";

            if (matter == null) return false;

            int matterPermId = GetMatterTypePermissionId(matter.MatterTypeRef);
            if (!PermissionManager.Instance.HasAccess(-717, (byte)BTFeaturePermission.Actions.Delete, matter.Context)
                || !PermissionManager.Instance.HasAccess(matterPermId, (byte)BTFeaturePermission.Actions.Delete, matter.Context))
            {
                sb.AppendLine(CoreStrings.MatterDeleteInvalidRights);
                canDelete = false;
            }

            // A matter without an End value is refused; this check reads the matter itself, not
            // the database.
            if (!matter.End.HasValue)
            {
                sb.AppendLine(CoreStrings.MatterHardDeleteNotClosed);
                canDelete = false;
            }

            // Rights and the End check used the matter's own data; the remaining queries use this
            // derived context.
            Context context = PermissionManager.Instance.GetUnrestrictedContext(matter.Context);

            if (HasExternalMandat(matter, context))
            {
                sb.AppendLine(CoreStrings.MatterDeleteContainsExternalMandat);
                canDelete = false;
            }
            if (HasSubMatters(matter, context))
            {
                sb.AppendLine(CoreStrings.MatterDeleteContainsSubMatter);
                canDelete = false;
            }
            if (HasPreviousInstance(matter, context))
            {
                sb.AppendLine(CoreStrings.MatterDeleteContainsOtherInstance);
                canDelete = false;
            }

            if (!canDelete)
            {
                whyMsg = CoreStrings.MatterDeleteCannotDelete + Environment.NewLine + sb.ToString();
            }

            return canDelete;
        }

        /// <summary>
        /// True if the matter has at least one sub-ledger transaction or one invoice draft. The
        /// draft query runs only when no transaction is found.
        /// </summary>
        private static bool HasFinancialData(Matter matter, Context context)
        {
            SubLedgerTransactionCollection tranCol = new SubLedgerTransactionCollection(context) { SortDescriptor = { { LedgerEntity.SubLedgerTransaction, StandardAttributes.Id, SortOrder.Ascending } } };
            tranCol.Load(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId, matter.Id, Criterion.Operators.Equal), 0, 1);
            if (tranCol.Any()) return true;

            InvoiceDraftCollection invoiceCol = new InvoiceDraftCollection(context) { SortDescriptor = { { LedgerEntity.InvoiceDraft, StandardAttributes.Id, SortOrder.Ascending } } };
            invoiceCol.Load(new Criterion(LedgerEntity.InvoiceDraft, InvoiceDraftAttributes.MatterId, matter.Id, Criterion.Operators.Equal), 0, 1);
            return invoiceCol.Any();
        }

        /// <summary>
        /// Published files are matched on both LinkToObjectId and LinkToClassId, so a file linked
        /// to an object of another class that happens to share the id does not count.
        /// </summary>
        private static bool HasPublishedDocData(Matter matter, Context context)
        {
            PublishedFileCollection fileCol = new PublishedFileCollection(context);
            Criteria crit = new Criteria();
            crit.Add(new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.LinkToObjectId, matter.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            crit.Add(new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.LinkToClassId, matter.ClassId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            fileCol.SortDescriptor.Add(PublishingEntity.PublishedFile, StandardAttributes.Id, SortOrder.Ascending);
            fileCol.Load(crit, 0, 1);
            return fileCol.Any();
        }

        public static bool HasExternalMandat(Matter matter, Context context)
        {
            ExternalMandateCollection extMaCol = new ExternalMandateCollection(context) { SortDescriptor = { { MatterEntity.ExternalMandate, StandardAttributes.Id, SortOrder.Ascending } } };
            extMaCol.Load(new Criterion(MatterEntity.ExternalMandate, ExternalMandateAttributes.MatterId, matter.Id, Criterion.Operators.Equal), 0, 1);
            return extMaCol.Any();
        }

        private static bool HasClientAsset(Matter matter, Context context)
        {
            ClientAssetCollection clientAssetCol = new ClientAssetCollection(context) { SortDescriptor = { { LedgerEntity.ClientAsset, StandardAttributes.Id, SortOrder.Ascending } } };
            clientAssetCol.Load(new Criterion(LedgerEntity.ClientAsset, ClientAssetAttributes.MatterId, matter.Id, Criterion.Operators.Equal), 0, 1);
            return clientAssetCol.Any();
        }

        /// <summary>
        /// Matches only matters whose ParentId equals this matter's id, so only direct children are
        /// found, not deeper levels.
        /// </summary>
        public static bool HasSubMatters(Matter matter, Context context)
        {
            MatterCollection childrenCol = new MatterCollection(context) { SortDescriptor = { { MatterEntity.Matter, StandardAttributes.Id, SortOrder.Ascending } } };
            childrenCol.Load(new Criterion(MatterEntity.Matter, MatterAttributes.ParentId, matter.Id, Criterion.Operators.Equal), 0, 1);
            return childrenCol.Any();
        }

        /// <summary>
        /// Finds any matter whose PreviousInstanceId equals this matter's id, so a matter that a
        /// later instance points back to cannot be deleted.
        /// </summary>
        public static bool HasPreviousInstance(Matter matter, Context context)
        {
            MatterCollection childrenCol = new MatterCollection(context) { SortDescriptor = { { MatterEntity.Matter, StandardAttributes.Id, SortOrder.Ascending } } };
            childrenCol.Load(new Criterion(MatterEntity.Matter, MatterAttributes.PreviousInstanceId, matter.Id, Criterion.Operators.Equal), 0, 1);
            return childrenCol.Any();
        }

        /// <summary>
        /// Returns a non-blocking warning instead of a yes/no. The result is an empty string for a
        /// null matter, for team matters, or when no chat is linked; otherwise it is the chats
        /// message. It queries with matter.Context directly, not the derived context the delete
        /// checks use.
        /// </summary>
        public static string GetDeleteMatterWarnings(Matter matter)
        {
            string errMess = "";

            if (matter == null) return errMess;

            Context context = matter.Context;
            if (matter.MatterTypeSystemId == MatterTypeSystemIds.TeamMatter)
            {
                return errMess;
            }

            //CHATS
            ChatCollection chatCol = new ChatCollection(context);
            chatCol.Load(new Criterion(BusinessEntity.Chat, ChatAttributes.MatterId, matter.Id, Criterion.Operators.Equal), 0, 1);
            if (chatCol.Any())
            {
                errMess = CoreStrings.MatterDeleteContainsChats;
            }

            return errMess;
        }

        /// <summary>
        /// Returns true only if every gate passes, in this order: a non-null matter, read right on
        /// feature -717, a matter type present, the extra employee-matter gates, and finally read
        /// right on the matter type's permission id.
        /// </summary>
        public static bool HasReadAccessToMatter(Matter matter)
        {
            if (matter != null
                && PermissionManager.Instance.HasAccess(-717, (byte)BTFeaturePermission.Actions.Read, matter.Context)
                && !matter.MatterTypeIsNull)
            {
                // Employee matters get extra gates unless Context.IsAlrodorZone is true, in which
                // case only the final matter-type check applies.
                if (matter is EmployeeMatter && !matter.Context.IsAlrodorZone)
                {
                    if (!PermissionManager.Instance.HasAccess(FeatureIds.MatterEmployeeFeature, (byte)BTFeaturePermission.Actions.Read, matter.Context))
                    {
                        return false;
                    }
                    EmployeeMatter employeeMatter = matter as EmployeeMatter;
                    // The employee's InfoBureauId must be among the bureaus that PermissionManager
                    // allows for this context.
                    if (!PermissionManager.Instance.BureauIdIsAllowed(matter.Context, employeeMatter.EmployeeRef.InfoBureauId))
                    {
                        return false;
                    }
                    // When an employee restriction is active, the matter's employee must be among
                    // the allowed actors. The matter-type right is still checked afterwards.
                    RestrictionLevel matterEmpRestrLevel = matter.Context.GetCurrentRestrictionEmployee();
                    if (matterEmpRestrLevel != RestrictionLevel.None
                        && !PermissionManager.Instance.GetActorIdsFromRestriction(matterEmpRestrLevel, matter.Context).Contains(employeeMatter.EmployeeActorId))
                    {
                        return false;
                    }
                }
                return PermissionManager.Instance.HasAccess(GetMatterTypePermissionId(matter.MatterTypeRef), (byte)BTFeaturePermission.Actions.Read, matter.Context);
            }
            return false;
        }

        /// <summary>
        /// Builds a filter for indexed matter queries. With an employee restriction active, it
        /// finds matters where some actor outside the allowed set holds the employee intervenor
        /// role, then excludes those matters. The result is always joined with the bureau
        /// restriction criteria.
        /// </summary>
        public static ICriteria GetEmployeeMatterRestrictionCriteria(Context context)
        {
            Criteria empCrit = new Criteria();
            RestrictionLevel empRestrLevel = context.GetCurrentRestrictionEmployee();
            if (empRestrLevel != RestrictionLevel.None)
            {
                List<int> actedIdByAnotherEmployee = new List<int>();
                ClassificationItem empItem = BTClassification.GetClassificationItemBySystemId(IntervenorRoleSystemIds.Employee, ClassificationSystemIds.IntervenorRole, context);
                IEnumerable<int> restrResult = PermissionManager.Instance.GetActorIdsFromRestriction(empRestrLevel, context);
                IndexedMatterActorCollection empActCol = new IndexedMatterActorCollection(context);
                Criteria indCrit = new Criteria();
                // Selects actors outside the allowed set whose relation items include the employee
                // role item; GetIds returns the MatterId values of those rows.
                indCrit.Add(new Criterion(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.ActorId, restrResult.ToArray(), Criterion.Operators.NotIn));
                indCrit.Add(new Criterion(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.RelationClassItemIds, new int[] { empItem.Id }, Criterion.Operators.Contains));
                actedIdByAnotherEmployee = empActCol.GetIds(IndexedMatterActorAttributes.MatterId, indCrit, true);
                // If nothing is found, empCrit stays empty and only the bureau restriction
                // applies.
                if (actedIdByAnotherEmployee != null && actedIdByAnotherEmployee.Count > 0)
                {
                    empCrit.Add(new Criterion(IndexedDataEntity.Matter, StandardAttributes.Id, actedIdByAnotherEmployee.ToArray(), Criterion.Operators.NotIn));
                    // Joined with Or, so a matter passes if its id is outside the list or its
                    // TypeSystemId is not 18. For example, a listed matter with TypeSystemId 3
                    // still passes through the second criterion, while a listed matter with
                    // TypeSystemId 18 is excluded.
                    empCrit.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.TypeSystemId, 18, Criterion.Operators.NotEqual), Criteria.LogicalOperartors.Or);
                }
            }
            ICriteria bureauCrit = PermissionManager.Instance.GetBureauIdsRestriction(context, IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId);
            return BTCriteria.JoinCriteria(empCrit, bureauCrit);
        }

        /// <summary>
        /// Loads the minute-book published file linked to this matter for the given definition. A
        /// null fileDef matches only files with no DefinitionId. Returns null when Load does not
        /// report Success.
        /// </summary>
        public static PublishedFile GetVirtualMinuteBookFile(Matter matter, FileDefinition fileDef)
        {
            PublishedFile mb = new PublishedFile(matter.Context);
            Criteria crit = new Criteria();
            crit.Add(new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.LinkToClassId, matter.ClassId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            crit.Add(new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.LinkToObjectId, matter.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            crit.Add(new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.FileType, PublishedFileType.MinuteBook, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            if (fileDef == null)
            {
                crit.Add(new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.DefinitionId, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
            }
            else
            {
                crit.Add(new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.DefinitionId, fileDef.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            }
            if (mb.Load(crit)== Status.Success)
            {
                return mb;
            }
            return null;
        }

        public static PublishedFile GetBriefCaseFile(Matter matter, FileDefinition fileDef)
        {
            PublishedFile mb = new PublishedFile(matter.Context);
            Criteria crit = new Criteria();
            crit.Add(new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.LinkToClassId, matter.ClassId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            crit.Add(new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.LinkToObjectId, matter.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            crit.Add(new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.FileType, PublishedFileType.Briefcase, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            // Unlike the minute-book lookup, there is no null branch here: fileDef.Id is read
            // directly, so a definition must be supplied.
            crit.Add(new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.DefinitionId, fileDef.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            // Returns the loaded object on Success, otherwise null.
            if (mb.Load(crit) == Status.Success)
            {
                return mb;
            }
            return null;
        }
    }
}
