/*
 * Builds per-form-group statistics rows for matters created in the report period. FetchData first
 * collects the ids of the matching matters. Then, for each FormGroup with a MatterTypeForm, it
 * loads the tracked activity definitions and the closing definition and walks the matter ids in
 * sorted chunks. Each matter yields one RpFormMatterStats row holding up to three form
 * classification levels, its intervenor roles with actor names, the last closing activity, and
 * first, last, count and time figures for each activity definition. Classification items come
 * through GetClassificationItem, which caches them in the shared JCCache.
 */
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    public class MatterFormStatsReport : BaseReport, IReportBuilder
    {

        /// <summary>
        /// Codes of the activity definitions reported for each matter. It is public so a caller can
        /// replace the default list before FetchData, which reads it once per group.
        /// </summary>
        public List<string> ActivityDefCodes { get; set; }

        public MatterFormStatsReport(Context context) : base(context)
        {
            Title = "Title";
            SubTitle = "";
            // Codes are matched exactly as written in the query, while the row dictionary keys are
            // built from their RemoveDiatrics and ToUpper form.
            ActivityDefCodes = new List<string>() { "MATASSIGN", "CONV", "ASS", "REDAC", "EAD","AUDS","GICPS","MARS","CCA","PRVC","RETOUR","TA","AUD","AUD1J+1","GICP","MAR","RVC","ECHEA","Dépôt","BR" };
        }

        public override int GetReportSystemId()
        {
            return 405;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
            return base.GetAvailableParams();
        }

        public override object FetchData(IJCProgress? progress = null, CancellationToken? cancellationToken = null)
        {
            var result = new List<RpFormMatterStats>();

            var col = new IndexedMatterCollection(Context);
            var criteria = new Criteria();
            // Keeps matters whose indexed creation date falls within the report's date range.
            AddDateRangeCriteria(criteria, Core.DataObjects.IndexedDataEntity.Matter,
                                        Core.DataObjects.IndexedMatterAttributes.CreationDate);

            // BTMatter builds exclusion criteria for the listed type numbers, and JoinCriteria
            // merges them with the date filter.
            var criteria2 = BTMatter.BuildIndexedMatterExcludeTypeCriteria(null, Context,
                    18, 14, 23, 16
                    );
            var fullCriteria = BTCriteria.JoinCriteria(criteria, criteria2);

            // Only ids are fetched here; full matter objects are loaded later in chunks. A null or
            // empty id list means no group produces rows.
            var ids = col.GetIds(null, fullCriteria);

            // Loaded once; each group then drives its own full pass over all matter ids, so a
            // matter yields one row for every group that has a form.
            var groupsCol = new FormGroupCollection(Context);
            groupsCol.Load();
            foreach (var group in groupsCol)
            {
                // Groups without a form are skipped and add no rows.
                if (group == null || group.MatterTypeForm == null)
                    continue;

                // Classification definition ids of the form in link Order; positions 0, 1 and 2
                // feed levels 1 to 3. Example: links with Order 2, 1, 3 for definitions A, B, C
                // give [B, A, C].
                var ClassificationDefCol = group.MatterTypeForm.DefLinks.OrderBy(x => x.Order).Select(x=> x.ClassificationDefId).ToArray();

                // This load sits inside the group loop, so the same query runs once per group.
                var actDefsCol = new ActivityDefinitionCollection(Context);
                var actDefscriteria = new Criteria();
                foreach (var code in ActivityDefCodes)
                {
                    // Each code is OR-ed in, so the collection holds every definition whose code
                    // equals any listed code; a code without a definition simply adds no entry.
                    actDefscriteria.Add(new Criterion(Core.DataObjects.EventEntity.ActivityDefinition, 
                        Core.DataObjects.ActivityDefinitionAttributes.Code, 
                        code, Criterion.Operators.Equal), Criteria.LogicalOperartors.Or);
                }
                actDefsCol.Load(actDefscriteria);


                var fermetureDef = new ActivityDefinition(Context);
                // May be null, in which case LastClosingCode is never filled.
                var fermetureClassification = BTClassification.GetClassificationDef(Context, ClassificationSystemIds.ClosingMatterCode);
                // The closing definition is looked up by the code "FD"; if the load fails it
                // becomes null and the closing columns stay unset.
                if (fermetureDef.Load(new Criterion(Core.DataObjects.EventEntity.ActivityDefinition,
                       Core.DataObjects.ActivityDefinitionAttributes.Code,
                       "FD", Criterion.Operators.Equal)) != Core.DataObjects.Status.OK)
                {
                    fermetureDef = null;
                }
                if (ids != null && ids.Any())
                {
                    // Ids are sorted and split into chunks of 999 so that each In criterion
                    // carries at most 999 values; e.g. 2500 ids give chunks of 999, 999 and 502.
                    foreach (var partition in EnumerableExtension.Partition(ids.OrderBy(x => x), 999))
                    {
                        var matterCol = new MatterCollection(Context);
                        matterCol.Load(new Criterion(MatterEntity.Matter, Core.DataObjects.StandardAttributes.ID, partition.ToArray(), Criterion.Operators.In));



                        // Classifications, their items and the item definitions are loaded in bulk
                        // for the chunk, then wired back inner first (items get definitions,
                        // classifications get items, matters get classifications). The level
                        // lookups below can then read ClassificationDefId without further queries.
                        var classCol = matterCol.LoadRelatedClassifications();
                        var classificationItemCol = classCol.LoadRelatedClassificationItems();
                        var classificationDefCol = classificationItemCol.LoadRelatedClassificationDefs();
                        classificationItemCol.AssignClassificationDefs(classificationDefCol);
                        classCol.AssignClassificationItems(classificationItemCol);
                        matterCol.AssignClassifications(classCol);

                        var intervenorsCol = matterCol.LoadRelatedIntervenors();
                        // The variable is reused for the intervenors' classifications; the matter
                        // classifications were already assigned above.
                        classCol = intervenorsCol.LoadRelatedClassifications();
                        intervenorsCol.AssignClassifications(classCol);
                        matterCol.AssignIntervenors(intervenorsCol);

                        // Chunks are taken in id order and matters within each chunk are sorted by
                        // id, so each group's rows run in ascending matter id.
                        foreach (var current in matterCol.OrderBy(x => x.Id))
                        {
                            var item = new RpFormMatterStats();
                            item.GroupId = group.Id;
                            item.GroupName = group.Name != null ? group.Name.Value : string.Empty;
                            item.Matter = RpMatterInfos.CreateWithCache(current);

                            // At most three levels are filled; with two form definitions, only
                            // Level1 and Level2 are set and Level3 stays null.
                            for (int i = 0; i < Math.Min(ClassificationDefCol.Length, 3); i++)
                            {
                                string val = "";
                                var col2 = current.Classifications.Where(x => x.ClassificationItem != null && x.ClassificationItem.ClassificationDefId == ClassificationDefCol[i]);
                                if (col2.Any())
                                {
                                    // Several items under the same definition are sorted and
                                    // joined with "; ", e.g. "B" and "A" give "A; B".
                                    val = string.Join("; ", col2.Select(x => x.ClassificationItem.ToString()).OrderBy(x => x));
                                }

                                switch (i)
                                {
                                    case 0:
                                        item.FormItemLevel1 = val;
                                        break;
                                    case 1:
                                        item.FormItemLevel2 = val;
                                        break;
                                    case 2:
                                        item.FormItemLevel3 = val;
                                        break;
                                    default:
                                        break;
                                }
                            }


                            // Fallback used only when no level came from classifications: the
                            // matter's multiple-forms metadata supplies selected item ids, and its
                            // first three entries map by position to the three levels.
                            if (string.IsNullOrEmpty(item.FormItemLevel1) && string.IsNullOrEmpty(item.FormItemLevel2) && string.IsNullOrEmpty(item.FormItemLevel3))
                            {
                                var metaData = current.MetaDataCollection.GetData<MatterMultipleFormsBaseMetaData>();
                                if (metaData != null && metaData.SelectedClassifications != null)
                                {
                                    ClassificationItem? cItem = null;
                                    if (metaData.SelectedClassifications.Count() >= 1)
                                    {
                                        // The id is resolved through the cache; if it resolves to
                                        // null, that level stays empty.
                                        cItem = GetClassificationItem(metaData.SelectedClassifications[0]);
                                        if (cItem != null)
                                        {
                                            item.FormItemLevel1 = cItem.ToString();
                                        }
                                    }
                                    if (metaData.SelectedClassifications.Count() >= 2)
                                    {
                                        cItem = GetClassificationItem(metaData.SelectedClassifications[1]);
                                        if (cItem != null)
                                        {
                                            item.FormItemLevel2 = cItem.ToString();
                                        }
                                    }
                                    if (metaData.SelectedClassifications.Count() >= 3)
                                    {
                                        cItem = GetClassificationItem(metaData.SelectedClassifications[2]);
                                        if (cItem != null)
                                        {
                                            item.FormItemLevel3 = cItem.ToString();
                                        }
                                    }
                                }
                            }


                            // Each distinct classification item id across all of the matter's
                            // intervenors becomes one role entry.
                            var classificationItemIds = current.Intervenors.SelectMany(x => x.Classifications).Select(x => x.ClassificationItemId).Distinct();
                            foreach (var id in classificationItemIds)
                            {
                                var classItem = this.GetClassificationItem(id);
                                if (classItem != null)
                                {
                                    var inter = new RpFormMatterIntervenor();
                                    inter.Role = classItem.ToString();
                                    inter.RoleId = classItem.Id;

                                    // Only intervenors carrying this role and having an Actor
                                    // count. Their display names are sorted and joined with ";"
                                    // without a space; if none remain, Actors is not set.
                                    var intCol = current.Intervenors.Where(x => x.Classifications.Any(y => y.ClassificationItemId == id) && x.Actor != null);
                                    if (intCol.Any())
                                    {
                                        inter.Actors = string.Join(";", intCol.Select(x => x.Actor.DisplayName).OrderBy(x => x));
                                    }
                                    // Keyed by the item id, so each role appears once per row.
                                    item.IntervenorsDict[classItem.Id] = inter;
                                }
                            }

                            Core.DataObjects.ActivityCollection? actCol = null;
                            Criteria actCriteria = null;

                            if (fermetureDef != null)
                            {
                                actCriteria = new Criteria();
                                actCriteria.Add(new Criterion(Core.DataObjects.EventEntity.Activity, Core.DataObjects.ActivityAttributes.MatterId, current.Id, Criterion.Operators.Equal));
                                actCriteria.Add(new Criterion(Core.DataObjects.EventEntity.Activity, Core.DataObjects.ActivityAttributes.ActivityDefinitionId, fermetureDef.Id, Criterion.Operators.Equal));
                                actCol = new Core.DataObjects.ActivityCollection(Context);
                                // Descending start time with MaxCount 1 picks the latest closing
                                // activity; ties on start time go to the lowest id.
                                actCol.SortDescriptor.Add(Core.DataObjects.EventEntity.Activity, Core.DataObjects.ActivityAttributes.StartTime, Core.DataObjects.SortOrder.Descending);
                                actCol.SortDescriptor.Add(Core.DataObjects.EventEntity.Activity, Core.DataObjects.StandardAttributes.ID, Core.DataObjects.SortOrder.Ascending);
                                actCol.MaxCount = 1;
                                actCol.Load(actCriteria);
                                var lastAct = actCol.FirstOrDefault();
                                if (lastAct != null)
                                {
                                    item.LastClosingDate = lastAct.StartTime;
                                    if (fermetureClassification != null)
                                    {
                                        // Only the first classification under the closing
                                        // classification definition is used, and its item's Value
                                        // becomes the code text.
                                        var classItem = lastAct.Classifications.FirstOrDefault(x => x.ClassificationItem.ClassificationDefId == fermetureClassification.Id);
                                        if (classItem != null)
                                        {
                                            item.LastClosingCode = classItem.ClassificationItem.Value.ToString();
                                        }
                                    }
                                }
                            }

                            // For each definition, three queries share actCriteria: the earliest
                            // activity, the latest activity, and all matching ids.
                            foreach (var actDef in actDefsCol)
                            {
                                actCriteria = new Criteria();
                                actCriteria.Add(new Criterion(Core.DataObjects.EventEntity.Activity, Core.DataObjects.ActivityAttributes.MatterId, current.Id, Criterion.Operators.Equal));
                                actCriteria.Add(new Criterion(Core.DataObjects.EventEntity.Activity, Core.DataObjects.ActivityAttributes.ActivityDefinitionId, actDef.Id, Criterion.Operators.Equal));

                                var activityItem = new RpFormActivityStats();
                                activityItem.DefId = actDef.Id;
                                activityItem.DefCode = actDef.Code;

                                actCol = new Core.DataObjects.ActivityCollection(Context);
                                // Ascending start time with MaxCount 1 gives the earliest
                                // activity; ties go to the lowest id.
                                actCol.SortDescriptor.Add(Core.DataObjects.EventEntity.Activity, Core.DataObjects.ActivityAttributes.StartTime, Core.DataObjects.SortOrder.Ascending);
                                actCol.SortDescriptor.Add(Core.DataObjects.EventEntity.Activity, Core.DataObjects.StandardAttributes.ID, Core.DataObjects.SortOrder.Ascending);
                                actCol.MaxCount = 1;
                                actCol.Load(actCriteria);
                                var firstAct = actCol.FirstOrDefault();
                                if (firstAct != null)
                                {
                                    activityItem.FirstDate = firstAct.StartTime;
                                    activityItem.FirstStatus = firstAct.ActivityState != null ? firstAct.ActivityState.ToString() : "";
                                    // Assignee names are sorted and joined with ";", giving an
                                    // empty string when the activity has no assignees.
                                    activityItem.FirstAssigness = string.Join(";", firstAct.Assignees.Select(x => x.Actor.DisplayName).OrderBy(x => x));
                                }

                                actCol = new Core.DataObjects.ActivityCollection(Context);
                                actCol.SortDescriptor.Add(Core.DataObjects.EventEntity.Activity, Core.DataObjects.ActivityAttributes.StartTime, Core.DataObjects.SortOrder.Descending);
                                actCol.SortDescriptor.Add(Core.DataObjects.EventEntity.Activity, Core.DataObjects.StandardAttributes.ID, Core.DataObjects.SortOrder.Ascending);
                                actCol.MaxCount = 1;
                                actCol.Load(actCriteria);
                                var lastAct = actCol.FirstOrDefault();
                                if (lastAct != null)
                                {
                                    activityItem.LastDate = lastAct.StartTime;
                                    activityItem.LastStatus = lastAct.ActivityState != null ? lastAct.ActivityState.ToString() : "";
                                    activityItem.LastAssigness = string.Join(";", lastAct.Assignees.Select(x => x.Actor.DisplayName).OrderBy(x => x));
                                }

                                actCol = new Core.DataObjects.ActivityCollection(Context);
                                // Counts every activity of this matter and definition, not just
                                // the first or last one.
                                var idsAccivityCol = actCol.GetIds(null, actCriteria);
                                activityItem.ActivityCount = idsAccivityCol.Count;
                                // Time entries are fetched only when activities exist; otherwise
                                // TimeEntryCount and TimeEntryTotal keep their defaults.
                                if (idsAccivityCol.Any())
                                {
                                    var actTimeCol = new ActivityTimeCollection(Context);
                                    var actTimeCriteria = new Criteria();
                                    actTimeCriteria.Add(new Criterion(EventEntity.ActivityTime, ActivityTimeAttributes.ActivityId, idsAccivityCol.ToArray(), Criterion.Operators.In));
                                    actTimeCol.Load(actTimeCriteria);
                                    activityItem.TimeEntryCount = actTimeCol.Count();
                                    // Adds up ElapsedTime over all time entries of those
                                    // activities.
                                    activityItem.TimeEntryTotal = actTimeCol.Sum(x => x.ElapsedTime);
                                }

                                // Keyed by the code after RemoveDiatrics and ToUpper, so readers
                                // must use that same form; two definitions whose codes map to the
                                // same key overwrite each other, and the later one wins.
                                item.ActivityStatsDict[actDef.Code.RemoveDiatrics().ToUpper()] = activityItem;

                            } // actDef

                            // Added once per matter per qualifying group.
                            result.Add(item);

                        } // matters

                    } // ids partition

                } // ids is any

            } // for all forms

            return result;
        }


        public override long GetCount()
        {
            // Returns a fixed 0; no query is made.
            return 0;
        }

        public override string DataName
        {
            get
            {
                return "Data";
            }
        }


        private ClassificationItem? GetClassificationItem(int id)
        {
            // The key combines the report name, the id and the Context, so entries are scoped to
            // this report and context.
            string key = Singleton<JCCache>.Instance.ComputeKey(typeof(ClassificationItem), "MatterFormStatsReport" + id.ToString(), Context, "");
            // The creator runs only when the key is missing, with 60 passed as the lifetime
            // argument, so ids repeated across matters and groups are served from the cache.
            return Singleton<JCCache>.Instance.AddOrGetExisting(key, 60, () =>
             {
                 return Singleton<ClassificationItemCreator>.Instance.Create(id, Context);
             });
        }
    }
}
