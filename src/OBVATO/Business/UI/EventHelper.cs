/*
 * Static helpers that open modal lookup and edit dialogs for activities, activity definitions,
 * code mappings, fees and plannings, format activity time ranges, and turn external outlays into
 * saved activities. Most entry points first ask the PermissionManager singleton for access to an
 * entity id at a given level. When access is refused, they show an error box and return null or
 * nothing. Lookups try to resolve a search string to one match without asking the user, and fall
 * back to a selection dialog otherwise. Edit helpers build a model, show the view modally and then
 * clear the view's Model. The outlay conversion reuses the code-mapping lookup and a private
 * helper that merges failure reasons into one message.
 */
using OBVATO.Business.Model;
using OBVATO.Core.BusinessConnect;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core;

namespace OBVATO.Business.UI
{
    public static class EventHelper
    {
        /// <summary>
        /// Resolves an activity definition from a search string. With returnSingleResult set and a
        /// non-empty string, it queries active definitions matching the string with the Like
        /// operator. It returns directly when exactly one is found, or when one code equals the
        /// string ignoring case. For example, searching "ab" with hits "AB" and "ABC" returns "AB"
        /// without a dialog. Otherwise it opens the find dialog pre-filtered with the string and
        /// returns the user's pick, or null when cancelled.
        /// </summary>
        public static ActivityDefinition LookForSimilarActivityCode(Context context, string searchString, bool returnSingleResult = true)
        {
            // Without level 1 access for this entity id, the user sees an error and null is
            // returned before any query runs.
            if (!Singleton<PermissionManager>.Instance.HasAccess(-211, 1, context))
            {
                JCMsgBox.ShowError(UIStrings.InvalidReadRights);
                return null;
            }

            ActivityDefinition selectedActDef = null;
            // An empty search string or returnSingleResult set to false skips the query and goes
            // straight to the dialog.
            if (returnSingleResult && !string.IsNullOrEmpty(searchString))
            {
                var acts = new ActivityDefinitionCollection(context);

                var crit = new Criteria();
                crit.Add(new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsActive, true));
                if (!string.IsNullOrWhiteSpace(searchString))
                    crit.Add(new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Code, searchString, Criterion.Operators.Like));

                acts.Load(crit);
                // A single hit is taken as the answer even if its code differs from the search
                // string.
                if (acts.Count == 1)
                {
                    return acts.First();
                }
                else if (acts.Count > 0 && !string.IsNullOrEmpty(searchString) && acts.Any(x => string.Equals(x.Code, searchString, System.StringComparison.InvariantCultureIgnoreCase)))
                {
                    return acts.First(x => string.Equals(x.Code, searchString, System.StringComparison.InvariantCultureIgnoreCase));
                }
            }

            // Reached when no query ran, nothing matched, or several matched without an exact
            // code; the filter carries the search string into the dialog.
            var view = new ActivityDefinitionReportView(null, context);
            view.InitializeFind();
            view.Filter = searchString;
            if (view.ShowDialog())
            {
                selectedActDef = view.GetSelectedActDef();
            }
            return selectedActDef;
        }

        /// <summary>
        /// Always opens the mapping selection dialog and never auto-picks a single match. The code
        /// is uppercased, with null becoming empty, and used as the initial filter. When
        /// mappingType is given, only mappings of that relation type are loaded. No permission
        /// check is made here. Returns the selected item if it is an ActivityCodeMapping, else
        /// null.
        /// </summary>
        public static ActivityCodeMapping LookForSimilarActivityCodeMapping(Context context, string code, ActivityCodeMappingType? mappingType = null, string title = null)
        {
            ActivityCodeMapping selectedCodeMap = null;
            code = string.IsNullOrEmpty(code) ? string.Empty : code.ToUpper();
            var activityCodeMappingCol = new ActivityCodeMappingCollection(context);
            if (mappingType != null)
                activityCodeMappingCol.Load(new Criterion(EventEntity.ActivityCodeMapping, ActivityCodeMappingAttributes.RelationType, (int)mappingType.Value));
            else
                activityCodeMappingCol.Load();

            ActivityCodeMappingCollectionView view = new ActivityCodeMappingCollectionView(activityCodeMappingCol, true, context);
            view.Filter = code;
            if (view.ShowDialog(title))
            {
                selectedCodeMap = view.SelectedItem as ActivityCodeMapping;
            }

            return selectedCodeMap;
        }

        /// <summary>
        /// Loads the activity by id through the ActivityCreator singleton and edits it in a modal
        /// view; when the creator returns null, nothing is shown.
        /// </summary>
        public static void EditActivity(int activityId, Context context, bool showFeeAmount = false)
        {
            if (!Singleton<PermissionManager>.Instance.HasAccess((int)EventEntity.Activity, 1, context))
            {
                JCMsgBox.ShowError(UIStrings.InvalidReadRights);
                return;
            }
            
            var act = Singleton<ActivityCreator>.Instance.Create(activityId, context);
            if (act != null)
            {
                var model = new ActivityModel(act);
                ActivityEditView view = new ActivityEditView(model, context: context, showFeeAmount: showFeeAmount);
                view.ShowDialog();
                // The model is detached from the view once the dialog has closed.
                view.Model = null;
            }
        }

        /// <summary>
        /// Edits an already built model instead of loading by id, passing validateOnly to the view.
        /// A null activity returns at once, without a permission check or message.
        /// </summary>
        public static void EditActivity(ActivityModel activity, Matter[] matters, bool validateOnly, Context context, bool showFeeAmount = false)
        {
            if (activity != null)
            {
                if (!Singleton<PermissionManager>.Instance.HasAccess((int)EventEntity.Activity, 1, context))
                {
                    JCMsgBox.ShowError(UIStrings.InvalidReadRights);
                    return;
                }

                ActivityEditView view = new ActivityEditView(activity, matters, context: context, showFeeAmount: showFeeAmount);
                view.ValidateOnly = validateOnly;
                view.ShowDialog();
                view.Model = null;
            }
        }

        /// <summary>
        /// A null planningId does nothing; otherwise the planning is loaded, wrapped with the given
        /// matters and edited modally.
        /// </summary>
        public static void EditPlanning(int? planningId, Matter[] matters, Context context)
        {
            if (planningId != null)
            {
                if (!Singleton<PermissionManager>.Instance.HasAccess((int)EventEntity.Planning, 1, context))
                {
                    JCMsgBox.ShowError(UIStrings.InvalidReadRights);
                    return;
                }

                var plan = Singleton<PlanningCreator>.Instance.Create((int)planningId, context);
                if (plan != null)
                {
                    var model = new PlanningModel(plan, matters);
                    PlanningEditView view = new PlanningEditView(model, matters, context: context);
                    view.ShowDialog();
                    view.Model = null;
                }
            }
        }

        /// <summary>
        /// Resolves a fee code for an employee. A single candidate from BTFee.GetFeeFromCode is
        /// returned directly. Otherwise the first candidate whose uppercased code equals the
        /// uppercased input is returned. Failing that, a selection dialog lists all candidates,
        /// even when there are none. Returns null when the dialog is cancelled or nothing valid is
        /// chosen. No permission check is made here.
        /// </summary>
        public static Fee LookForSimilarFeeCode(Context context, string code, int employeeId)
        {
            code = string.IsNullOrEmpty(code) ? string.Empty : code.ToUpper();
            Fee selectedFee = null;
            IEnumerable<Fee> fees = BTFee.GetFeeFromCode(code, employeeId, context);
            if (fees.Count() == 1)
            {
                selectedFee = fees.First();
            }
            else
            {
                // Example: code "tx" with candidates "TX" and "TX2" gives two hits, so this match
                // returns "TX" without a dialog.
                var fcFee = fees.FirstOrDefault(x => x.Code.ToUpper() == code.ToUpper());
                if (fcFee != null)
                {
                    selectedFee = fcFee;
                }
                else
                {
                    FeeSelectionCollectionView view = new FeeSelectionCollectionView(new System.Collections.ObjectModel.ObservableCollection<Fee>(fees), context);
                    if (view.ShowDialog())
                    {
                        if (view.SelectedItem != null && view.SelectedItem is Fee)
                        {
                            selectedFee = view.SelectedItem as Fee;
                        }
                    }
                }
            }

            return selectedFee;
        }

        /// <summary>
        /// Opens a single-selection planning list for the given matters that closes on selection,
        /// and returns the chosen planning or null.
        /// </summary>
        public static Planning SelectPlanning(Context context, int[] matterIds)
        {
            if (!Singleton<PermissionManager>.Instance.HasAccess((int)EventEntity.Planning, 1, context))
            {
                JCMsgBox.ShowError(UIStrings.InvalidReadRights);
                return null;
            }

            Planning selectedPlanning = null;
            var view = new PlanningIndexedCollectionView(matterIds, context, closeOnSelect: true);
            view.AllowSelectionMultiple = false;
            view.InitializeAsync();
            if (view.ShowDialog())
            {
                selectedPlanning = view.GetSelectedPlanning();
            }

            // DetachCollection runs whether or not the dialog was confirmed, and only after the
            // selection has been read.
            view.DetachCollection();
            return selectedPlanning;
        }

        /// <summary>
        /// Same pattern as SelectPlanning, but for activities, with the given criteria preset in
        /// the report view.
        /// </summary>
        public static Activity SelectActivity(Criteria criteria, Context context)
        {
            if (!Singleton<PermissionManager>.Instance.HasAccess((int)EventEntity.Activity, 1, context))
            {
                JCMsgBox.ShowError(UIStrings.InvalidReadRights);
                return null;
            }

            Activity selectedActivity = null;
            var view = new ActivityReportView(null, context, presetCriteria: criteria);
            view.InitializeAsync();
            view.InitializeFind();
            view.AllowSelectionMultiple = false;
            if (view.ShowDialog())
            {
                selectedActivity = view.GetSelectedActivity();
            }

            view.DetachCollection();
            return selectedActivity;
        }

        /// <summary>
        /// Opens the quick time entry dialog for the matter, starting at the current time and
        /// offering save-and-continue; a null matter from the creator shows nothing.
        /// </summary>
        public static void CreateTimeEntry(int matterId, Context context)
        {
            if (!Singleton<PermissionManager>.Instance.HasAccess(-158, 1, context))
            {
                JCMsgBox.ShowError(UIStrings.InvalidReadRights);
                return;
            }

            var matter = Singleton<MatterCreator>.Instance.Create(matterId, context);
            if (matter != null)
            {
                var view = new QuickTimeEntryView(System.DateTime.Now, context, matter)
                {
                    DisplaySaveAndContinue = true,
                    ControlView = new QuickTimeEntryControl()
                    {
                        DataContext = null
                    }
                };
                // The control is bound here because the view variable cannot be referenced inside
                // its own object initializer.
                view.ControlView.DataContext = view;
                view.ShowDialog();
                view.Model = null;
            }
        }

        /// <summary>
        /// Builds a one-line time label using the context's formats and culture. All-day gives the
        /// start date only and ignores end. A null end gives the start date and time. An end on the
        /// same day appends only the end time. Any other end appends the full end date and time.
        /// For example, 9:00 to 11:00 on one day yields the start in DateTimeFormat, " - ", then
        /// 11:00 in TimeFormat.
        /// </summary>
        public static string FormatActivityTimeOneLine(Context context, System.DateTime start, System.DateTime? end, bool allDay = false)
        {
            if (allDay)
            {
                return start.Date.ToString(context.ApplicationSettings.DateFormat, context.Culture);
            }
            else
            {
                if(end == null)
                {
                    return start.ToString(context.ApplicationSettings.DateTimeFormat, context.Culture);
                }

                if(start.Date == end.Value.Date)
                    return $"{ start.ToString(context.ApplicationSettings.DateTimeFormat, context.Culture)} - { end.Value.ToString(context.ApplicationSettings.TimeFormat, context.Culture)}";
                else
                    return $"{start.ToString(context.ApplicationSettings.DateTimeFormat, context.Culture)} - {end.Value.ToString(context.ApplicationSettings.DateTimeFormat, context.Culture)}";
            }
        }

        /// <summary>
        /// Converts external outlays into saved activities and links each outlay to its activity.
        /// It needs level 2 access on Activity; null or empty input does nothing. When exactly one
        /// EXT_OUTLAYS mapping exists it is used; otherwise the user picks one, even from an empty
        /// list. Cancelling stops the conversion. Failures are collected and reported once at the
        /// end.
        /// </summary>
        public static void CreateActivityFromExternalOutlays(Context context, IEnumerable<ExternalOutlay> externalOutlays)
        {
            if(externalOutlays != null && externalOutlays.Any())
            {
                if (!Singleton<PermissionManager>.Instance.HasAccess((int)EventEntity.Activity, 2, context))
                {
                    JCMsgBox.ShowError(UIStrings.InvalidReadRights);
                    return;
                }

                var codeMappingCol = new ActivityCodeMappingCollection(context);
                codeMappingCol.Load(new Criterion(EventEntity.ActivityCodeMapping, ActivityCodeMappingAttributes.RelationType, (int)ActivityCodeMappingType.EXT_OUTLAYS));

                ActivityCodeMapping selectedCodeMapping;
                if (codeMappingCol.Count == 1)
                {
                    selectedCodeMapping = codeMappingCol.First();

                }
                else
                {
                    selectedCodeMapping = LookForSimilarActivityCodeMapping(context, null, ActivityCodeMappingType.EXT_OUTLAYS, BUIStrings.SelectOutlayCodeMapping);
                }

                if (selectedCodeMapping != null)
                {
                    List<System.Tuple<ExternalOutlay, Activity>> invalidOutlays = new List<System.Tuple<ExternalOutlay, Activity>>();
                    // Shared by every outlay in the batch and filled by
                    // BTExternalOutlay.CreateActivityFromExternalOutlay.
                    Dictionary<string, int> activityDefinitionIdMap = new Dictionary<string, int>();
                    // One timestamp for the whole batch, so every matter's IsAlive check uses the
                    // same moment.
                    var time = System.DateTime.Now;
                    foreach (var extOutlay in externalOutlays)
                    {
                        if (extOutlay.ActivityId != 0) //Activité déjà générée
                        {
                            // A null activity marks the outlay as already converted; the message
                            // helper relies on that to pick its text.
                            invalidOutlays.Add(new System.Tuple<ExternalOutlay, Activity>(extOutlay, null));
                            continue;
                        }

                        Activity act = BTExternalOutlay.CreateActivityFromExternalOutlay(extOutlay, selectedCodeMapping, activityDefinitionIdMap);
                        // A missing matter, a matter not alive at the batch time, or a failed save
                        // sends the outlay to the failure list with its activity. Short-circuiting
                        // means Save is attempted only when both matter checks pass.
                        if (act.Matter == null || !act.Matter.IsAlive(time) || act.Save() != Status.OK)
                        {
                            invalidOutlays.Add(new System.Tuple<ExternalOutlay, Activity>(extOutlay, act));
                            continue;
                        }

                        // Only after a successful save is the outlay linked to the new activity
                        // and matter and made inactive, so a later run skips it through the
                        // ActivityId check.
                        extOutlay.ActivityId = act.Id;
                        extOutlay.MatterId = act.MatterId;
                        extOutlay.Inactive = true;
                        extOutlay.Save();
                    }

                    // Shown only when something failed; outlays that succeeded are already saved
                    // and stay converted.
                    if (invalidOutlays.Count > 0)
                    {
                        JCMsgBox.ShowError(string.Format(CoreStrings.ErrExternalOutlayConvertion, GetExternalOutlayConvertionErrorMsg(invalidOutlays, "      • ")), "Convert external outlays");
                    }
                }
            }
        }

        /// <summary>
        /// Turns failed outlays into one line per distinct reason, adding a count in parentheses
        /// when a reason repeats. A null activity means already generated. Otherwise, DefinitionId
        /// 0 adds a mapping message for the outlay's code. A missing or closed matter adds a matter
        /// message, so one outlay can add two lines.
        /// </summary>
        private static string GetExternalOutlayConvertionErrorMsg(List<System.Tuple<ExternalOutlay, Activity>> invalidOutlays, string separator, int errorLevel = 0)
        {
            string errMsgString = string.Empty;
            var time = System.DateTime.Now;
            Dictionary<string, int> errorCount = new Dictionary<string, int>();
            foreach (var item in invalidOutlays)
            {
                List<string> localStrLst = new List<string>();
                if (item.Item2 == null)
                {
                    localStrLst.Add(string.Format(CoreStrings.ErrExternalOutlayConvertionAlreadyGenerated));
                }
                else
                {
                    if (item.Item2.DefinitionId == 0)
                        localStrLst.Add(string.Format(CoreStrings.ErrExternalOutlayConvertionCodeMapping, item.Item1.ActivityCode));

                    if (item.Item2.Matter == null)
                    {
                        localStrLst.Add(string.Format(CoreStrings.ErrExternalOutlayConvertionMatterNumber, item.Item1.MatterNumber));
                    }
                    else if (!item.Item2.Matter.IsAlive(time))
                    {
                        localStrLst.Add(string.Format(CoreStrings.ErrExternalOutlayConvertionMatterClosed, item.Item2.Matter.Number));
                    }
                }

                // Identical formatted strings merge, so two outlays on the same closed matter
                // count toward a single line.
                foreach (var str in localStrLst)
                {
                    if(errorCount.TryGetValue(str, out int count))
                    {
                        errorCount[str] = count + 1;
                    }
                    else
                    {
                        errorCount.Add(str, 1);
                    }
                }
            }

            if(errorCount.Count > 0)
            {
                // Example with separator "• ": reason A twice and reason B once give "• A (2)", a
                // newline, then "• B". Lines follow the dictionary's enumeration order, and no
                // reasons yield an empty string.
                errMsgString = $"{separator}{string.Join($"{System.Environment.NewLine}{separator}", errorCount.Select(x => (x.Value > 1) ? $"{x.Key} ({x.Value})" : x.Key))}";
            }
            return errMsgString;
        }
    }
}
