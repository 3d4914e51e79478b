/*
 * Flattens activities into report rows for a detailed activity report, with one or more rows per
 * activity. The first row of an activity carries its own data, and further rows are added only as
 * needed so that row k can hold the k-th assignee, time entry, classification item and note. The
 * id-based overload loads the requested activities and hands them to the activity-based overload,
 * which does all the flattening. That overload also updates the progress object as it goes and
 * returns null as soon as cancellation is requested. GetProgressDescription builds the progress
 * text, and GetEnumDescription turns the periodicity type into display text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Core.Types;
using OBVATO.Utilities;

namespace OBVATO.Core.BusinessTools
{
    /// <summary>
    /// Home to helpers and service methods that pertain to the extraction and generation of actitiviy detailed reports (as list of <see cref="BTActivityDetailedReportItem"/>)
    /// </summary>
    public class BTActivityReportGenerator
    {

        #region Methods
        /// <summary>
        /// <inheritdoc cref="BTActivityReportGenerator.GetActivityDetailedReport(DataObjects.Context, IEnumerable{DataObjects.Activity}, JCProgress, CancellationToken)"/>
        /// </summary>
        public static List<BTActivityDetailedReportItem> GetActivityDetailedReport(Context context, IEnumerable<int> activitiesIds, JCProgress progress, CancellationToken cancelReport)
        {
            // With null or empty ids the collection is passed on unloaded but not null, so the
            // other overload does not take its load-every-activity branch.
            ActivityCollection activities = new ActivityCollection(context);
            if (activitiesIds != null && activitiesIds.Any())
            {
                // Activities are sorted by ascending Id, and their dependencies are loaded before
                // the row building reads related objects such as Matter, Assignees and
                // TimeEntries.
                activities.SortDescriptor.Add(EventEntity.Activity, StandardAttributes.Id, SortOrder.Ascending);
                activities.Load(new Criterion(EventEntity.Activity, StandardAttributes.Id, activitiesIds.ToArray(), Criterion.Operators.In));
                activities.LoadAllDependencies();
            }
            return GetActivityDetailedReport(context, activities, progress, cancelReport);
        }

        /// <summary>
        /// Generates a uniformed flat structure depicting an activity composition, both in data and classifications.
        /// </summary>
        /// <param name="context"><inheritdoc cref="Context" path="/summary"/></param>
        /// <param name="activities">The activities from which to extract all the detailed information </param>
        /// <param name="progress">The progress entity to be updated along the activity retrieval</param>
        /// <param name="cancelReport">The cancellation token by which if cancellation is requested, the method will abort.</param>
        /// <returns>List of reported information.</returns>
        public static List<BTActivityDetailedReportItem> GetActivityDetailedReport(Context context, IEnumerable<Activity> activities, JCProgress progress, CancellationToken cancelReport)
        {
            // A null sequence means every activity, loaded in ascending Id order together with its
            // dependencies.
            if (activities == null)
            {
                ActivityCollection temp = new ActivityCollection(context) { SortDescriptor = { { EventEntity.Activity, StandardAttributes.Id, SortOrder.Ascending } } };
                temp.Load();
                temp.LoadAllDependencies();
                activities = temp;
            }

            int i = 0;
            int count = activities.Count();
            progress.Description = GetProgressDescription(0, count);
            // Cancellation returns null rather than a partial list, here and inside the loop, so
            // callers must handle a null result.
            if (cancelReport.IsCancellationRequested) return null;

            progress.Maximum = count;
            progress.Value = 0;

            var result = new List<BTActivityDetailedReportItem>();
            DateTime lastRatioUpdate = DateTime.Now;
            DateTime beginningExtracting = DateTime.Now;

            var numberFormat = context.ApplicationSettings.PhoneNumberFormat;
            foreach (Activity currentActivity in activities)
            {
                if (cancelReport.IsCancellationRequested) return null;
                // The time estimate is refreshed at most once per second, and only after at least
                // one activity is done, because it divides by progress.Value. For example, Maximum
                // 100, Value 25 and 30 s elapsed give (100-25)/25*30 = 90 s, shown as 0:01:30.
                if ((DateTime.Now - lastRatioUpdate) >= TimeSpan.FromSeconds(1) && progress.Value != 0)
                {
                    progress.Details = string.Format("Terminé dans approx.\n{0}\nTemps écoulé.\n{1}", TimeSpan.FromSeconds((((double)progress.Maximum) - progress.Value) / progress.Value * (DateTime.Now - beginningExtracting).TotalSeconds).ToString(@"h\:mm\:ss"), (DateTime.Now - beginningExtracting).ToString(@"h\:mm\:ss"));
                    lastRatioUpdate = DateTime.Now;
                }
                // Holds this activity's rows. The row count is the largest of 1, the number of
                // assignees, time entries, classification items and notes. For example, 3
                // assignees, 1 time entry and 2 notes give 3 rows, and row 0 also carries all the
                // base activity columns.
                List<BTActivityDetailedReportItem> activitiesRows = new List<BTActivityDetailedReportItem>();
                BTActivityDetailedReportItem currentRow = new BTActivityDetailedReportItem();
                currentRow.Id = currentActivity.Id;
                currentRow.Description = currentActivity.Description;
                currentRow.Location = currentActivity.Location;
                currentRow.Start = currentActivity.StartTime;
                currentRow.End = currentActivity.EndTime;
                // Billed is true for any nonzero InvoiceId, while invoice date and number are
                // copied only when the id is positive.
                currentRow.Billed = currentActivity.InvoiceId != 0;
                if (currentActivity.InvoiceId > 0)
                {
                    currentRow.InvoiceDate = currentActivity.Invoice.TransDate;
                    currentRow.InvoiceNumber = currentActivity.Invoice.Number;
                }
                currentRow.FixedTotal = currentActivity.Amount;
                currentRow.Total = currentActivity.ComputedAmount;
                currentRow.TECDate = currentActivity.TecDate;
                if (currentActivity.ActivityState != null)
                {
                    currentRow.Status = currentActivity.ActivityState.PathValue;
                }
                // Planned hours are computed only when both ends are set. For example, 09:00 to
                // 10:30 gives 1.5.
                if (currentActivity.StartTime != DateTime.MinValue && currentActivity.EndTime != null)
                    currentRow.PlanifiedTime = (decimal)(currentActivity.EndTime.Value - currentActivity.StartTime).TotalHours;
                if (currentActivity.Matter != null)
                {
                    currentRow.MatterNumber = currentActivity.Matter.Number;
                    currentRow.MatterDescription = currentActivity.Matter.Description;
                    Intervenor ic = BTIntervenor.GetClientOrSupplier(currentActivity.Matter);
                    if (ic != null)
                    {
                        currentRow.ClientId = ic.ActorId;
                        if (ic.Actor != null)
                        {
                            currentRow.ClientName = ic.Actor.DisplayName;
                        }
                    }
                    Intervenor ierd = BTIntervenor.GetERD(currentActivity.Matter);
                    if (ierd != null)
                    {
                        currentRow.ERDId = ierd.ActorId;
                        if (ierd.Actor != null)
                        {
                            currentRow.ERDName = ierd.Actor.DisplayName;
                        }
                    }
                    // When the matter has no ERC intervenor, the ERS intervenor fills the same ERC
                    // columns.
                    Intervenor ierc = BTIntervenor.GetERC(currentActivity.Matter) ?? BTIntervenor.GetERS(currentActivity.Matter);
                    if (ierc != null)
                    {
                        currentRow.ERCId = ierc.ActorId;
                        if (ierc.Actor != null)
                        {
                            currentRow.ERCName = ierc.Actor.DisplayName;
                        }
                    }
                }
                if (currentActivity.Planning != null)
                {
                    currentRow.Planification = currentActivity.Planning.Name;
                }
                if (currentActivity.Definition != null)
                {
                    currentRow.Code = currentActivity.Definition.Code;
                    currentRow.Billable = currentActivity.Definition.IsFacturable;
                    currentRow.FeeOrOutlay = currentActivity.Definition.IsOutlay ? CoreStrings.ActivityOutlay : CoreStrings.ActivityFee;
                    if (currentActivity.Definition.CodeType != null)
                        currentRow.CodeType = currentActivity.Definition.CodeType.PathValue;
                    // Quantity goes to the outlay columns for outlay definitions and to
                    // TotalFeeTime otherwise. Without a Definition, neither is filled.
                    if (currentActivity.Definition.IsOutlay)
                    {
                        currentRow.OutlayPrice = currentActivity.UnitPrice;
                        currentRow.OutlayQuantity = currentActivity.Quantity;
                    }
                    else
                    {
                        currentRow.TotalFeeTime = currentActivity.Quantity;
                    }
                }
                currentRow.HasPeriodicity = currentActivity.Periodicity != null;

                if (currentActivity.Periodicity != null)
                {
                    currentRow.PeriodicityEnd = currentActivity.Periodicity.EndingDate;
                    currentRow.PeriodicityOccurences = currentActivity.Periodicity.NumberOfOccurences;
                    currentRow.PeriodicityStart = currentActivity.Periodicity.StartingDate;
                    if (currentActivity.Periodicity.Definition != null)
                    {
                        currentRow.PeriodicityType = GetEnumDescription(PeriodicityDefinition.GetPeriodicityType(currentActivity.Periodicity.Definition));
                        currentRow.PeriodicityFrequency = currentActivity.Periodicity.Definition.Frequencies;
                        // The calendar column is set only when a statutory holidays object with a
                        // non-null Name is obtained for the definition's StatutoryHolidaysId.
                        StatutoryHolidays statHolidays = Singleton<StatutoryHolidaysCreator>.Instance.Create(currentActivity.Periodicity.Definition.StatutoryHolidaysId, context);
                        if (statHolidays != null && statHolidays.Name != null)
                            currentRow.PeriodicityCalendar = statHolidays.Name.Value;
                    }

                }

                activitiesRows.Add(currentRow);
                // Rows added here are padding rows that carry only the activity Id, so their other
                // columns stay null unless a later loop fills them at the same index.
                for (int k = 0; k < currentActivity.Assignees.Count; k++)
                {
                    if (activitiesRows.Count <= k)
                        activitiesRows.Add(new BTActivityDetailedReportItem { Id = currentRow.Id });
                    activitiesRows[k].AssigneeId = currentActivity.Assignees[k].ActorId;
                    if (currentActivity.Assignees[k].Actor != null)
                        activitiesRows[k].AssigneeName = currentActivity.Assignees[k].Actor.DisplayName;
                }
                for (int k = 0; k < currentActivity.TimeEntries.Count; k++)
                {
                    if (activitiesRows.Count <= k)
                        activitiesRows.Add(new BTActivityDetailedReportItem { Id = currentRow.Id });
                    activitiesRows[k].TimeEntryAmount = currentActivity.TimeEntries[k].ElapsedTime;
                    activitiesRows[k].TimeEntryDate = currentActivity.TimeEntries[k].OccurredOn;
                    activitiesRows[k].TimeEntryEmployeeId = currentActivity.TimeEntries[k].ActorId;
                    if (currentActivity.TimeEntries[k].Fee != null)
                        activitiesRows[k].TimeEntryCode = currentActivity.TimeEntries[k].Fee.Code;
                    if (currentActivity.TimeEntries[k].Actor != null)
                        activitiesRows[k].TimeEntryEmployeeName = currentActivity.TimeEntries[k].Actor.DisplayName;
                }
                if (currentActivity.Classifications.Count > 0)
                {
                    int classIndex = 0;
                    // Classification links are grouped by definition name, the groups are ordered
                    // by that name, and a single index runs across all groups, so each row gets
                    // one item. For example, group A with 2 items and group B with 1 fill rows 0
                    // and 1 with A and row 2 with B.
                    foreach (var group in currentActivity.Classifications.GroupBy(x => x.ClassificationItem.Definition.Name.Value).OrderBy(x => x.Key))
                    {
                        foreach (ClassificationItemLink classItem in group)
                        {
                            if (activitiesRows.Count <= classIndex)
                                activitiesRows.Add(new BTActivityDetailedReportItem { Id = currentRow.Id });
                            activitiesRows[classIndex].ClassDef = group.Key;
                            activitiesRows[classIndex].ClassItem = classItem.ClassificationItem.PathValue;
                            classIndex++;
                        }
                    }
                }
                for (int k = 0; k < currentActivity.Notes.Count; k++)
                {
                    if (activitiesRows.Count <= k)
                        activitiesRows.Add(new BTActivityDetailedReportItem { Id = currentRow.Id });
                    activitiesRows[k].NoteText = currentActivity.Notes[k].Value;
                    activitiesRows[k].NoteDate = currentActivity.Notes[k].Date;
                }
                result.AddRange(activitiesRows);
                // The post-increment passes the count before this activity, so after the first
                // activity the text reads 0/count while progress.Value becomes 1.
                progress.Description = GetProgressDescription(i++, count);
                progress.Value++;
            }
            return result;
        }

        protected static string GetProgressDescription(int currentActivityCount = 0, int maxActivityCount = 0)
        {
            // Produces text such as "<activity type name>:(3/10)". Both counts default to 0.
            return string.Format(CoreStrings.ActivityClassTypeName + ":({0}/{1})", currentActivityCount, maxActivityCount);
        }

        /// <summary>
        /// Extracts the description of an <see cref="Enum"/>, or the simple ToString if none are available.
        /// </summary>
        /// <param name="enumaration">The object from which to extract the description.</param>
        /// <remarks>supports chaining if the cause should require data source placement down the line (namely in reports)</remarks>
        /// <returns>The description as specified by the <see cref="DescriptionAttribute"/></returns>
        protected static string GetEnumDescription(Enum enumaration)
        {
            // The enum value is looked up as a field by its ToString name. An undefined numeric
            // value or a combination of flags gives a name with no matching field, so the method
            // returns an empty string.
            if (enumaration == null) return string.Empty;
            FieldInfo fi = enumaration.GetType().GetField(enumaration.ToString());
            if (fi != null)
            {
                var att = fi.GetCustomAttributes(false).FirstOrDefault(x => x is DescriptionAttribute) as DescriptionAttribute;
                // A defined value with no DescriptionAttribute, or an empty description, falls
                // back to its own name.
                if (att == null || string.IsNullOrEmpty(att.Description)) return enumaration.ToString();
                return att.Description;
            }
            return string.Empty;

        }
        #endregion

    }



    /// <summary>
    /// One flat report row. Every column except Id is nullable or a reference, so padding rows
    /// leave unrelated columns null.
    /// </summary>
    public class BTActivityDetailedReportItem
    {
        public BTActivityDetailedReportItem()
        {
                
        }
        #region PublicMemberVariable
        public int Id { get; set; }
        public string MatterNumber { get; set; }
        public string MatterDescription { get; set; }
        public string Tarification { get; set; }
        public int? ClientId { get; set; }
        public string ClientName { get; set; }
        public int? ERDId { get; set; }
        public string ERDName { get; set; }
        public int? ERCId { get; set; }
        public string ERCName { get; set; }
        public string Planification { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public DateTime? Start { get; set; }
        public DateTime? End { get; set; }
        public decimal? PlanifiedTime { get; set; }
        public DateTime? TECDate { get; set; }
        public string Status { get; set; }
        public bool? Billed { get; set; }
        public DateTime? InvoiceDate { get; set; }
        public string InvoiceNumber { get; set; }
        public decimal? TotalFeeTime { get; set; }
        public decimal? OutlayQuantity { get; set; }
        public decimal? OutlayPrice { get; set; }
        public decimal? Total { get; set; }
        public decimal? FixedTotal { get; set; }
        public string Code { get; set; }
        public string CodeType { get; set; }
        public string FeeOrOutlay { get; set; }
        public bool? Billable { get; set; }
        public int? AssigneeId { get; set; }
        public string AssigneeName { get; set; }

        public bool? HasPeriodicity { get; set; }
        public string PeriodicityType { get; set; }
        public string PeriodicityCalendar { get; set; }
        public int? PeriodicityFrequency { get; set; }
        public int? PeriodicityOccurences { get; set; }
        public DateTime? PeriodicityStart { get; set; }
        public DateTime? PeriodicityEnd { get; set; }
        public DateTime? TimeEntryDate { get; set; }
        public decimal? TimeEntryAmount { get; set; }
        public string TimeEntryCode { get; set; }
        public int? TimeEntryEmployeeId { get; set; }
        public string TimeEntryEmployeeName { get; set; }
        public string ClassDef { get; set; }
        public string ClassItem { get; set; }
        public DateTime? NoteDate { get; set; }
        public string NoteText { get; set; }
        #endregion
    }
}
