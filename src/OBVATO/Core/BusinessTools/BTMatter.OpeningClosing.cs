/*
 * Business rules for a matter's lifecycle: resolving its court name, checking edit and create
 * permissions, setting or lifting a china wall, opening and closing it, and listing the reasons it
 * cannot be closed. Each state change runs in one storage transaction. It writes a dated activity,
 * built from the activity definition with a given SystemId, with the caller's note attached, and
 * then saves the matter. The Get…Activities queries read those same definition SystemIds back,
 * newest first, with their notes loaded. CannotCloseMatterReasons gathers the matter and its
 * non-external children and runs state, activity, work-in-progress, billing, trust, deposit-check
 * and client-asset checks against them.
 */
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Activity = OBVATO.Core.DataObjects.Activity;
using System.Linq;
using OBVATO.Core.BusinessTools.Ledger;
using System.IO;

namespace OBVATO.Core.BusinessTools
{
    /// <summary>
    /// Matter Business Tools
    /// </summary>
    public partial class BTMatter
    {

        /// <summary>
        /// Resolves a display name for the court of a matter whose type carries a court number. A
        /// non-empty Juridiction on the ICourtNumberMetaData wins. Otherwise the court number is
        /// looked up through GetMatterCourtNameByCourtNumber. Every other path, including missing
        /// metadata, an empty number or a failed lookup, returns string.Empty, never null.
        /// </summary>
        public static string GetMatterCourtName(Matter matter)
        {
            if (IsMatterTypeWithCourtNumber(matter))
            {
                // MetaDataObject must implement ICourtNumberMetaData; any other metadata type
                // takes the else branch and yields an empty name.
                if (matter.MatterTypeMetaData != null && matter.MatterTypeMetaData.MetaDataObject != null &&
                    matter.MatterTypeMetaData.MetaDataObject as ICourtNumberMetaData != null)
                {
                    string courtName = (matter.MatterTypeMetaData.MetaDataObject as ICourtNumberMetaData)?.Juridiction;
                    string courtNumber = (matter.MatterTypeMetaData.MetaDataObject as ICourtNumberMetaData)?.CourtNumber;
                    if (!string.IsNullOrEmpty(courtName))
                    {
                        return courtName;
                    }
                    else if (!string.IsNullOrEmpty(courtNumber) && !string.IsNullOrEmpty(GetMatterCourtNameByCourtNumber(matter.Context, courtNumber)))
                    {
                        courtName = GetMatterCourtNameByCourtNumber(matter.Context, courtNumber);
                        return courtName;
                    }
                }
                else
                {
                    return string.Empty;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets the court name  by the court number 
        /// </summary>
        /// <param name="courtNumber">Court number</param>
        /// <returns></returns>
        public static string GetMatterCourtNameByCourtNumber(Context context, string courtNumber)
        {
            if (!string.IsNullOrEmpty(courtNumber))
            {
                // The raw court number is parsed into a partial court number so BTJurisdiction can
                // match it to a Jurisdiction in the given context.
                JCQuebecPartialCourtNumber jquebecCourtNumber = new JCQuebecPartialCourtNumber(courtNumber);
                Jurisdiction jur = BTJurisdiction.GetFromQCCourtNumber(jquebecCourtNumber, context);
                if (jur != null)
                {
                    // A missing Chamber or CourtName is treated as empty text, so a jurisdiction
                    // with neither yields an empty string rather than null.
                    string chamberName = jur.Chamber != null ? jur.Chamber.Value : string.Empty;
                    string courtName = jur.CourtName != null ? jur.CourtName.Value : string.Empty;
                    if (!string.IsNullOrEmpty(chamberName))
                    {
                        // Example: court name "Superior Court" with chamber "Civil" gives
                        // "Superior Court (Civil)"; with no chamber it gives just "Superior
                        // Court".
                        return (courtName + " (" + chamberName + ")");
                    }
                    else
                    {
                        return courtName;
                    }
                }
            }
            // Null signals "no match", either because the number was empty or because no
            // jurisdiction was found; GetMatterCourtName relies on this to fall back to an empty
            // string.
            return null;
        }

        /// <summary>
        /// Chould this system id be a legal matter; this takes the TypeSystemId
        /// </summary>
        /// <param name="typeSystemId"></param>
        /// <returns></returns>
        public static bool IsLegalMatter(int typeSystemId)
        {
            // DATABASE dependency - Static matter type system id
            switch (typeSystemId)
            {
                // The switch tests the matter type SystemId, not the row Id, so the same ids hold
                // in every database using these seeded types.
                case 1: // Excercice financier
                case 2: // Réunion
                case 3: // Services juridiques
                case 13: // Notaire 
                case 15: // Projet   
                case 21: // corporatif
                    return true;
                // Any SystemId not listed, including unknown or future ones, is treated as not
                // legal.
                default:
                    return false;
            }
        }

        /// <summary>
        /// A null matter is refused. Editing needs both the general check on -717 and the check on
        /// the permission id derived from the matter's type, each with 2. Failing either returns
        /// false.
        /// </summary>
        public static bool CanEditMatter(Matter matter)
        {
            if (matter != null && Singleton<PermissionManager>.Instance.HasAccess(-717, 2, matter.Context))
            {
                // The type-specific permission is checked only after the general one passes, so a
                // user without the general right is refused even if the type would allow it.
                int matterTypePermissionId = GetMatterTypePermissionId(matter.MatterTypeRef);
                return Singleton<PermissionManager>.Instance.HasAccess(matterTypePermissionId, 2, matter.Context);
            }
            return false;
        }

        /// <summary>
        /// To check if the current user have the permission to create a matter
        /// </summary>
        public static bool CanCreateMatter(Context context, int[] matterTypes = null)
        {
            PermissionManager permisionMngr = Singleton<PermissionManager>.Instance;
            //Check if the user have the general permission to create a matter 
            // if no we return false
            if (permisionMngr.HasAccess(-717, 3, context))
            {
                // The count covers matters in this context and its sub-contexts, so a limit
                // applies to the whole tree, not to one level.
                MatterCollection matters = new MatterCollection(context);
                long countM = matters.QueryCount(null); //to get the matters count under this context only and sub context
                int? maxCountAsked = permisionMngr.GetAllowedCount(-717, context);
                // A null or negative allowed count means no limit. Otherwise creation is allowed
                // only while the count is strictly below it; for example, a limit of 5 with 5
                // existing matters refuses creation, and with 4 it allows it.
                if (maxCountAsked == null || maxCountAsked < 0 || countM < maxCountAsked) //do we have playby or demo version? if no, then do it, otherwise check MaxCount
                {
                    // Only matter types the user may create are returned. If there are none,
                    // creation is refused even when the general permission and count checks pass.
                    List<ClassificationItem> matterTypeList = GetMatterTypeList(context, OBVATO.Core.AccessRight.Create);
                    if (matterTypeList.Count > 0)
                    {
                        // With no requested types any creatable type suffices. Otherwise at least
                        // one creatable type's SystemId must appear in matterTypes; e.g.
                        // requesting {3} succeeds only if type SystemId 3 is in the creatable
                        // list.
                        return (matterTypes == null || matterTypes.Length == 0 || matterTypeList.Any(x => matterTypes.Contains(x.SystemId)));
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the china wall activities of the specified matter, with their notes
        /// This method queries the database
        /// </summary>
        public static IEnumerable<Activity> GetChinaWallActivities(int matterId, Context context)
        {
            // The collection is returned even when nothing is loaded, so callers always get an
            // enumerable, empty if the definitions are missing.
            ActivityCollection activities = new ActivityCollection(context);
            ActivityDefinitionCollection col = new ActivityDefinitionCollection(context);
            // Definition SystemIds 10 and 11 are the ones SetChinaWall and RemoveChinaWall write,
            // so this returns the history of both actions for the matter.
            List<int> activityDefinitionIds = col.GetIds(StandardAttributes.Id, new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.SystemId,
                new int[] { 10, 11 }, Criterion.Operators.In));
            if (activityDefinitionIds.Count > 0)
            {
                Criteria criteria = new Criteria();
                criteria.Add(new Criterion(EventEntity.Activity, ActivityAttributes.MatterId, matterId), Criteria.LogicalOperartors.And);
                criteria.Add(new Criterion(EventEntity.Activity, ActivityAttributes.DefinitionId, activityDefinitionIds.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);
                // Newest first by start time; activities with equal start times keep whatever
                // order the storage returns.
                activities.SortDescriptor.Add(EventEntity.Activity, ActivityAttributes.StartTime, SortOrder.Descending);
                activities.Load(criteria);
                // Notes are loaded in one query for the whole collection and then distributed to
                // their activities, rather than loaded per activity.
                NoteCollection notes = activities.LoadNotes(null);
                activities.AssignNotes(notes);
            }
            return activities;
        }

        /// <summary>
        /// Sets the china wall
        /// </summary>
        public static Status SetChinaWall(Matter matter, Note note)
        {
            Context context = matter.Context;
            // Flagging the matter, writing the activity and saving the matter happen in one
            // transaction, so a failure in any step does not leave the flag saved without its
            // history activity, or the reverse.
            return context.Storage.Transaction(delegate()
            {
                // The flag is set on the in-memory matter first; it is persisted only by
                // matter.Save below, which runs only if the definition loads and the activity
                // saves.
                matter.IsRestricted = true;

                ActivityDefinition activityDefinition = new ActivityDefinition(context);
                // If the definition with SystemId 10 cannot be loaded, no activity is written and
                // that load status is returned unchanged.
                Status status = activityDefinition.Load(new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.SystemId, 10));
                if (status == Status.OK)
                {
                    Activity activity = new Activity(context);
                    activity.Matter = matter;
                    // Start and end are both set to now, so the activity records a moment rather
                    // than a span.
                    activity.StartTime = DateTime.Now;
                    activity.EndTime = DateTime.Now;
                    ClassificationItem statusItem = BTActivity.GetDefaultStatusClassification(context, ActivityStatusIds.Done);
                    // If no default "done" status is configured, the activity keeps its default
                    // state id.
                    if (statusItem != null)
                    {
                        activity.ActivityStateId = statusItem.Id;
                    }

                    activity.Definition = activityDefinition;
                    string strNow = DateTime.Now.ToString(context.ApplicationSettings.DateTimeFormat, context.Culture);
                    // The description is the definition's description followed by the formatted
                    // by/on text with the current user code and the current time in the
                    // application's date-time format and culture.
                    activity.Description = String.Format("{0} {1}", activity.Definition.Description.Value, string.Format(CoreStrings.txtBy_On_, context.CurrentUserCode, strNow));

                    activity.Notes.Add(note);
                    // The matter is saved only after the activity succeeds; the first non-OK
                    // status is what the transaction delegate returns.
                    status = activity.Save();
                    if (status == Status.OK)
                    {
                        status = matter.Save();
                    }
                }
                return status;
            }, true, false);
        }

        /// <summary>
        /// Removes the china wall
        /// </summary>
        public static Status RemoveChinaWall(Matter matter, Note note)
        {
            Context context = matter.Context;
            // Mirrors SetChinaWall but clears IsRestricted and records definition SystemId 11, all
            // inside one transaction.
            return context.Storage.Transaction(delegate()
            {
                matter.IsRestricted = false;
                ActivityDefinition activityDefinition = new ActivityDefinition(context);
                // A failed load of definition 11 leaves IsRestricted false on the in-memory matter
                // but unsaved, and returns the load status.
                Status status = activityDefinition.Load(new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.SystemId, 11));
                if (status == Status.OK)
                {
                    Activity activity = new Activity(context);
                    activity.Matter = matter;
                    activity.StartTime = DateTime.Now;
                    activity.EndTime = DateTime.Now;
                    ClassificationItem statusItem = BTActivity.GetDefaultStatusClassification(context, ActivityStatusIds.Done);
                    if (statusItem != null)
                    {
                        activity.ActivityStateId = statusItem.Id;
                    }
                    activity.Definition = activityDefinition;

                    string strNow = DateTime.Now.ToString(context.ApplicationSettings.DateTimeFormat, context.Culture);
                    // Uses the user code, not the display name, in the by/on text, as SetChinaWall
                    // does.
                    activity.Description = String.Format("{0} {1}", activity.Definition.Description.Value, string.Format(CoreStrings.txtBy_On_, context.CurrentUserCode, strNow));

                    activity.Notes.Add(note);
                    status = activity.Save();
                    if (status == Status.OK)
                    {
                        // Saving the matter persists the cleared IsRestricted flag; it runs only
                        // when the activity saved OK.
                        status = matter.Save();
                    }
                }
                return status;
            }, true, false);
        }

        /// <summary>
        /// To get the opening and clossing activities
        /// </summary>
        /// <param name="matterId"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public static IEnumerable<Activity> GetOpeningClosingActivities(int matterId, Context context)
        {
            ActivityCollection activities = new ActivityCollection(context);
            ActivityDefinitionCollection col = new ActivityDefinitionCollection(context);
            // Definition SystemIds 1 and 2 are the ones OpenMatter and CloseMatter write.
            List<int> activityDefinitionIds = col.GetIds(StandardAttributes.Id, new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.SystemId, new int[] {
                1,
                2 }, Criterion.Operators.In));
            if (activityDefinitionIds.Count > 0)
            {
                Criteria criteria = new Criteria();
                criteria.Add(new Criterion(EventEntity.Activity, ActivityAttributes.MatterId, matterId), Criteria.LogicalOperartors.And);
                criteria.Add(new Criterion(EventEntity.Activity, ActivityAttributes.DefinitionId, activityDefinitionIds.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);

                // Sort by start time desc
                activities.SortDescriptor.Add(EventEntity.Activity, ActivityAttributes.StartTime, SortOrder.Descending);
                // Id descending breaks ties between activities with the same start time, so the
                // newest-created one comes first when opening and closing happen at the same
                // instant.
                activities.SortDescriptor.Add(EventEntity.Activity, StandardAttributes.Id, SortOrder.Descending);

                activities.Load(criteria);
                NoteCollection notes = activities.LoadNotes(null);
                activities.AssignNotes(notes);
            }

            // Empty when neither definition exists, since the collection is returned without
            // loading.
            return activities;
        }

        /// <summary>
        /// Records an opening activity (definition SystemId 1) and then saves the matter in one
        /// transaction. No matter field is changed here, so whatever the caller set on the matter
        /// before the call is what gets persisted.
        /// </summary>
        public static Status OpenMatter(Matter matter, Note note)
        {

            Context context = matter.Context;
            return context.Storage.Transaction(delegate()
            {
                ActivityDefinition activityDefinition = new ActivityDefinition(context);
                Status status = activityDefinition.Load(new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.SystemId, 1));
                if (status == Status.OK)
                {
                    Activity activity = new Activity(context);
                    activity.Matter = matter;
                    activity.StartTime = DateTime.Now;
                    activity.EndTime = DateTime.Now;
                    ClassificationItem statusItem = BTActivity.GetDefaultStatusClassification(context, ActivityStatusIds.Done);
                    if (statusItem != null)
                    {
                        activity.ActivityStateId = statusItem.Id;
                    }
                    activity.Definition = activityDefinition;
                    // Unlike the other lifecycle activities, the opening one is priced: it takes
                    // the definition's price as unit price.
                    activity.UnitPrice = activityDefinition.Price;
                    // For an outlay definition the quantity is the definition's default minimum
                    // time; otherwise the activity's default quantity is left in place.
                    if (activityDefinition.IsOutlay == true)
                    {
                        activity.Quantity = activityDefinition.DefaultMinimumTime;
                    }

                    string strNow = DateTime.Now.ToString(context.ApplicationSettings.DateTimeFormat, context.Culture);
                    // The user's display name is preferred; the user code is the fallback when no
                    // current user object is available.
                    string currentUserName = context.GetCurrentUser() != null ? context.GetCurrentUser().DisplayName : context.CurrentUserCode;

                    activity.Description = String.Format("{0} {1}", activity.Definition.Description.Value, string.Format(CoreStrings.txtBy_On_, currentUserName, strNow));

                    activity.Notes.Add(note);
                    status = activity.Save();
                    if (status == Status.OK)
                    {
                        // Returns the activity's failing status if it did not save; otherwise the
                        // matter's save status.
                        status = matter.Save();
                    }
                }
                return status;
            }, true, false);
        }

        /// <summary>
        /// To close a matter
        /// </summary>
        /// <param name="matter"></param>
        /// <param name="note"></param>
        /// <returns></returns>
        public static Status CloseMatter(Matter matter, Note note, string box, string filing, int? closingMatterCodeId)
        {
            // Records a closing activity (definition SystemId 2), optionally with filing/box
            // metadata and a closing code classification, then saves the matter in one
            // transaction.
            Context context = matter.Context;
            return context.Storage.Transaction(delegate()
            {
                ActivityDefinition activityDefinition = new ActivityDefinition(context);
                Status status = activityDefinition.Load(new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.SystemId, 2));
                if (status == Status.OK)
                {
                    Activity activity = new Activity(context);
                    activity.Matter = matter;
                    activity.StartTime = DateTime.Now;
                    activity.EndTime = DateTime.Now;
                    ClassificationItem statusItem = BTActivity.GetDefaultStatusClassification(context, ActivityStatusIds.Done);
                    if (statusItem != null)
                    {
                        activity.ActivityStateId = statusItem.Id;
                    }
                    activity.Definition = activityDefinition;

                    string strNow = DateTime.Now.ToString(context.ApplicationSettings.DateTimeFormat, context.Culture);
                    string currentUserName = context.GetCurrentUser() != null ? context.GetCurrentUser().DisplayName : context.CurrentUserCode;

                    // The description is kept in a local so the filing/box text can be appended
                    // before it is assigned to the activity.
                    string description = String.Format("{0} {1}", activity.Definition.Description.Value, string.Format(CoreStrings.txtBy_On_, currentUserName, strNow));

                    activity.Notes.Add(note);

                    // Filing/Box Metadata 
                    if (!string.IsNullOrEmpty(box) || !string.IsNullOrEmpty(filing))
                    {
                        FilingBoxMetaData fb = new FilingBoxMetaData();
                        fb.Box = box;
                        fb.Filing = filing;

                        OBVATO.Core.DataObjects.MetaData metadata = new OBVATO.Core.DataObjects.MetaData(context);
                        // The metadata is attached to the activity, so its class id is that of
                        // Activity, not Matter.
                        metadata.ObjectClassId = ClassIds.Get(typeof(OBVATO.Core.DataObjects.Activity));
                        metadata.MetaDataObject = fb;

                        // Example: a description "Closing by X on …" becomes that text, a new
                        // line, then whatever GetFilingBoxDescription builds from box and filing.
                        description += Environment.NewLine + fb.GetFilingBoxDescription();
                        activity.MetaDataCollection.Add(metadata);
                    }
                    // A closing code is linked to the activity as a classification only when one
                    // is supplied; null adds no link.
                    if (closingMatterCodeId != null)
                    {
                        activity.Classifications.Add(new ClassificationItemLink(context)
                        {
                            ClassificationItemId = closingMatterCodeId.Value
                        });
                    }

                    // Assigned after all appends, so the saved description includes the filing/box
                    // line when present.
                    activity.Description = description;

                    status = activity.Save();
                    if (status == Status.OK)
                    {
                        status = matter.Save();
                    }
                }
                return status;
            }, true, false);
        }
        /// <summary>
        /// Returns the reasons why the matter cannot be closed
        /// </summary>
        /// <returns>
        /// The list of reasons; empty if the matter can be closed.
        /// Linked external matters that are still open are returned in the warnings out parameter.
        /// </returns>
        public static List<string> CannotCloseMatterReasons(Matter matter, out List<string> warnings)
        {
            // Each entry in msgList blocks closing; warnings only inform. Both are built up
            // through the checks below in order, so messages appear in that order.
            List<string> msgList = new List<string>();
            warnings = new List<string>();
            Context context = matter.Context;

            // The checked set starts with the matter alone. For the types tested below, or an
            // external matter, it grows to include the children, so every later check covers the
            // family.
            int[] matterIds = new int[] { matter.Id };
            if ((matter.MatterTypeSystemId == 11 || matter.MatterTypeSystemId == 20) || matter.IsExternal)
            {
                // For a lot or a court matter
                // get all the children that have the IsExternal flag enabled
                List<int> externalIds;
                if (matter.Childs.Any())
                {
                    // External children are remembered so they can produce a warning instead of a
                    // blocking reason and be dropped from the later checks.
                    externalIds = matter.Childs.Where(x => x.IsExternal).Select(x => x.Id).ToList();

                    // add the childrens of this matter to that list
                    matterIds = matterIds.Concat(matter.Childs.Select(x => x.Id)).ToArray();

                    IndexedMatterCollection allChildren = new IndexedMatterCollection(context);
                    Criteria allChildrenCriteria = new Criteria();
                    // Only the direct children in Childs are queried, through the indexed matter
                    // view.
                    allChildrenCriteria.Add(new Criterion(IndexedDataEntity.Matter, StandardAttributes.Id,
                        matter.Childs.Select(x => x.Id).ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);

                    Criteria openDateCriteria = new Criteria();
                    openDateCriteria.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.End, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
                    // A child counts as still open when its End is empty or later than the
                    // parent's End; a child that ended on or before the parent's End is not
                    // reported.
                    openDateCriteria.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.End, matter.End, Criterion.Operators.GreaterThan), Criteria.LogicalOperartors.Or);

                    allChildrenCriteria.Add(openDateCriteria, Criteria.LogicalOperartors.And);

                    if (allChildren.Load(allChildrenCriteria) == Status.OK && allChildren.Any())
                    {
                        foreach (IndexedMatter subMatter in allChildren)
                        {
                            // An open external child adds one warning that names no matter, so
                            // several such children add repeated identical warnings.
                            if (externalIds.Any(x => x == subMatter.Id))
                            {
                                string keyMessage = string.Format(CoreStrings.WarningExternalMatterLinked);
                                warnings.Add(keyMessage);
                            }
                            else
                            {
                                string specialMessage = string.Empty;
                                if (subMatter.End.HasValue)
                                {
                                    // The child's number is reported, with its end date in the
                                    // culture's short date pattern in parentheses when it has one;
                                    // an open child with no End gets no date text.
                                    specialMessage = string.Format(CoreStrings.CannotCloseMatterChildOpen, subMatter.Number, "(" + subMatter.End.Value.ToString(context.Culture.DateTimeFormat.ShortDatePattern) + ")");
                                }
                                else
                                {
                                    specialMessage = string.Format(CoreStrings.CannotCloseMatterChildOpen, subMatter.Number, string.Empty);
                                }

                                msgList.Add(specialMessage);
                            }
                        }
                    }

                    // Example: parent 100 with children 101 (external) and 102 gives [100, 101,
                    // 102] before this step and [100, 102] after, so external children are
                    // excluded from all later checks.
                    var matterIdsWithoutExternalOnes = new List<int>(matterIds);
                    foreach (var externalId in externalIds)
                    {
                        matterIdsWithoutExternalOnes.Remove(externalId);
                    }
                    matterIds = matterIdsWithoutExternalOnes.ToArray();
                }
            }


            MatterCollection matters = new MatterCollection(context);
            // Every matter in the set, parent included, must have a state classification whose
            // SystemId is 2. One missing or different state adds a single message, however many
            // matters fail.
            matters.Load(new Criterion(MatterEntity.Matter, StandardAttributes.Id, matterIds, Criterion.Operators.In));
            // If there is one matter that is not end, we cancel
            if (matters.Any(x => x.MatterStateClassification == null || (x.MatterStateClassification.SystemId != 2)))
            {
                msgList.Add(CoreStrings.CannotCloseMatterNotDone);
            }

            // Get the canceled and done status
            ClassificationItem statusCanceled = BTActivity.GetDefaultStatusClassification(context, ActivityStatusIds.Canceled);
            ClassificationItem statusDone = BTActivity.GetDefaultStatusClassification(context, ActivityStatusIds.Done);
            ActivityCollection activities = new ActivityCollection(context);

            Criteria critListActivities = new Criteria();
            critListActivities.Add(new Criterion(EventEntity.Activity, ActivityAttributes.MatterId, matterIds, Criterion.Operators.In), Criteria.LogicalOperartors.And);
            // An activity blocks closing when its state is neither canceled nor done, so only
            // outstanding activities are counted, across every matter in the set.
            critListActivities.Add(new Criterion(EventEntity.Activity, ActivityAttributes.ActivityStateId, statusCanceled.Id, Criterion.Operators.NotEqual), Criteria.LogicalOperartors.And);
            critListActivities.Add(new Criterion(EventEntity.Activity, ActivityAttributes.ActivityStateId, statusDone.Id, Criterion.Operators.NotEqual), Criteria.LogicalOperartors.And);
            if (activities.QueryCount(critListActivities) > 0)
            {
                msgList.Add(CoreStrings.CannotCloseMatterWithActivities);
            }

            // SystemId 14 switches the financial checks: work in progress, provisions and trust
            // are skipped, and billing is checked on the supplier side instead of the client side.
            bool isTrust = matter.MatterTypeSystemId == 14;

            if (!isTrust)
            {
                // Work in progress?
                if (ContainWorkInProgess(matterIds, context))
                {
                    // The amount shown is the total work in progress over the whole set, computed
                    // only once the set is known to contain some.
                    TecSummary summary = BTFinancial.ComputeTEC(matterIds, context);
                    msgList.Add(string.Format(CoreStrings.CannotCloseMatterWithTec, summary.Total.AmountToString(true)));
                }
            }

            // AR/AP
            var billedSummary = isTrust ? BTFinancial.ComputeSupplierBilledSummary(matterIds, context) : BTFinancial.ComputeClientBilledSummary(matterIds, context);
            if (billedSummary.Balance.AmountIsNotZero())
            {
                // A non-zero balance is reported as payable for type 14 and as receivable
                // otherwise, with the amount formatted in the message.
                string key = isTrust ? CoreStrings.CannotCloseMatterAP : CoreStrings.CannotCloseMatterAR;
                msgList.Add(string.Format(key, billedSummary.Balance.AmountToString(true)));
            }

            // Provisions
            if (!isTrust && billedSummary.Provision.AmountIsNotZero())
            {
                // Provisions come from the client billed summary and are only checked for types
                // other than 14.
                msgList.Add(string.Format(CoreStrings.CannotCloseMatterBadDeptProv, billedSummary.Provision.AmountToString(true)));
            }

            // Trust
            if (!isTrust)
            {
                // Any non-zero trust amount across the set blocks closing, whatever its sign.
                TrustSummary trustSummary = BTFinancial.ComputeTrustSummary(matterIds, context);
                if (trustSummary.Amount.AmountIsNotZero())
                {
                    msgList.Add(string.Format(CoreStrings.CannotCloseMatterTrust, trustSummary.Amount.AmountToString(true)));
                }
            }

            // The deposit-check and client-asset checks take matter.Id only, not the matterIds set
            // used by the checks above. The message lists the check numbers joined with commas.
            var checksResult = BTSubLedgerTransaction.MatterContainsAvailableDepositChecks(matter.Id, context);
                    if (checksResult.Item1)
                    {
                        var checkNumbers = string.Join(", ", checksResult.Item2);
                        msgList.Add(string.Format(CoreStrings.MatterDeleteContainsAvailableDepositChecks, checkNumbers));
                    }

            if (HasActiveClientAssets(matter.Id, context))
                msgList.Add(CoreStrings.MatterDeleteContainsActiveClientAssets);

            // An empty list means no blocking reason was found; warnings may still hold entries.
            return msgList;
        }

    } // Class
} // Namespace
