/*
 * Builds a flat, spreadsheet-style employee report in which each employee with a matter adds a
 * block of rows tagged with that matter's number. The public entry point loads employees, either
 * all of them or those acting on given matters, together with their actors. The collection
 * overload then walks them and fills one BTEmployeeDetailedReportItems block per employee through
 * SetRow. Roles, id numbers, fees, colleagues and custom matter fields each start at row 0, so
 * they sit side by side as parallel columns. A JCProgress object tracks the run, and a
 * CancellationToken can abort it, which yields null.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OBVATO.Core.Types;
using System.ComponentModel;
using System.Security.Policy;

namespace OBVATO.Core.BusinessTools
{
    public class BTEmployeeReportGenerator
    {
        /// <summary>
        /// Loads the employees to report on and hands them to the collection overload. With a null
        /// or empty matterIds every employee is loaded. Otherwise the matter-actor index supplies
        /// the actor ids linked to those matters, and only employees with one of those actor ids
        /// are loaded. When the index returns no actor ids, Load is never called on the collection
        /// before it is passed on.
        /// </summary>
        public  static  List<BTEmployeeDetailedReportItem> GetJCEmployeeDetailedReport(Context context, int[] matterIds, JCProgress progress, CancellationToken cancelReport)
        {

            var employees = new EmployeeCollection(context);
            if (matterIds != null && matterIds.Length > 0)
            {
                var indexedActors = new IndexedMatterActorCollection(context);
                var actorIds = indexedActors.GetIds(IndexedMatterActorAttributes.ActorId, new Criterion(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.MatterId, matterIds, Criterion.Operators.In), true);
                if (actorIds != null && actorIds.Count > 0)
                {
                    employees.Load(new Criterion(BusinessEntity.Employee, EmployeeAttributes.ActorId, actorIds.ToArray(), Criterion.Operators.In));
                }
            }
            else
            {
                employees.Load();
            }
            // Attaching the related actors is what makes employee.Actor usable for the id, name,
            // initials and language columns below.
            var actors = employees.LoadRelatedActors();
            employees.AssignActors(actors);
            return GetJCEmployeeDetailedReport(context, employees, progress, cancelReport); 
        }
            /// <summary>
            /// Builds the rows for an already loaded collection and appends each employee's block
            /// to one list, in collection order. Returns null, dropping any rows built so far, when
            /// cancellation is seen before the loop or at the start of an employee with a matter.
            /// Employees for which GetEmployeeMatter returns null add no rows and do not advance
            /// progress, so progress.Value can end below progress.Maximum.
            /// </summary>
            public static List<BTEmployeeDetailedReportItem> GetJCEmployeeDetailedReport(Context context, EmployeeCollection employees, JCProgress progress, CancellationToken cancelReport)
        {
            
            // Counts finished blocks for the progress text; it is read before being incremented,
            // so the first finished employee shows (0/N).
            var indexMatter = 0;
            var employeeCount = employees.Count();

            progress.Description = GetProgressDescription(0, employeeCount);
            if (cancelReport.IsCancellationRequested)
            {
                return null;
            }
            progress.Maximum = employeeCount;
            progress.Value = 0;


            List<BTEmployeeDetailedReportItem> Items = new List<BTEmployeeDetailedReportItem>();
            // lastProgress throttles the time estimate; estimatedStart is the base for elapsed
            // time.
            var lastProgress = DateTime.Now;
            var estimatedStart = DateTime.Now;
            // The culture's two-letter code picks section and field labels, falling back to the
            // first non-empty label in any language.
            var langKey = context.Culture.TwoLetterISOLanguageName;
            var phoneNumberFormat = context.ApplicationSettings.PhoneNumberFormat;

            foreach (var employee in employees)
            {
                // The login found by the employee's actor id supplies the identifier, access flag
                // and type, role links and time format of the block.
                var userLogin = new UserLogin(context);
                userLogin.Load(new Criterion(CoreLoginEntity.UserLogin, UserLoginAttributes.ActorId, employee.ActorId, Criterion.Operators.Equal));

                

                var matter = BTEmployee.GetEmployeeMatter(employee.ActorId, context);
                if (matter != null)
                {
                    var coreModule = CoreModule.GetCoreModule(context);
                    if (cancelReport.IsCancellationRequested)
                    {
                        return null;
                    }
                    // Refreshes the estimate at most once per second, and only once progress.Value
                    // is non-zero, since the estimate divides by it. Remaining time is (Maximum −
                    // Value) / Value × elapsed: with Maximum 10, Value 4 and 20 seconds elapsed, 6
                    // / 4 × 20 = 30 seconds, shown as 0:00:30 beside the elapsed 0:00:20.
                    if ((DateTime.Now - lastProgress) >= TimeSpan.FromSeconds(1) && (progress.Value != 0))
                    {
                        progress.Details = string.Format("Terminé dans approx.\n{0}\nTemps écoulé.\n{1}", TimeSpan.FromSeconds((((double)progress.Maximum - (double)progress.Value) / progress.Value) * (DateTime.Now - estimatedStart).TotalSeconds).ToString("h\\:mm\\:ss"), (DateTime.Now - estimatedStart).ToString("h\\:mm\\:ss"));
                        lastProgress = DateTime.Now;
                    }

                    // SetRow copies this matter number into every row it appends.
                    var matterItems = new BTEmployeeDetailedReportItems(matter.Number);

                    // Shared row cursor; each group below resets it to 0, so the group's entries
                    // line up on the same rows as the other groups instead of stacking after them.
                    var matterRow = 0;

                    // Only row 0 carries the matter and employee fields; rows appended later hold
                    // the matter number plus their own group's columns.
                    matterItems.SetRow(0, x =>
                    {
                        x.MatterNumber = matter.Number;
                        // A matter with no office reads as office 0, which the creator gives as null, so the
                        // Office column stays empty.
                        var infoBureau = Singleton<InfoBureauCachedCreator>.Instance.Create((int)matter.InfoBureauId, context);
                        x.Office = infoBureau?.Identifiant;
                        x.MatterDescription = matter.Description;

                        x.EmployeeId = employee.Actor?.Id;
                        x.Name = employee.Actor?.DisplayName;
                        x.Initials = employee.Actor?.GetInitial();
                        x.Identifier = userLogin.Identifiant;
                        x.Start = employee.Start;
                        x.End = employee.End;

                        // A missing rate or weekly time is written as 0, not left empty.
                        x.HourlyRate = employee.HourlyRate.GetValueOrDefault();
                        x.WeeklyTime = employee.WeeklyTime.GetValueOrDefault();
                        x.Language = employee.Actor?.Language?.Name;

                        x.HasAccess = userLogin.IsEnabled;
                        x.AccessType = userLogin.AccessTypeCode;

                        x.TimeFormat= coreModule.GetTimeQuantityFormat(userLogin.Id).GetEnumDescription();
                    });
                 
                    matterRow = 0;

                    // Example: 2 role links, 3 id numbers and 1 fee give 3 rows; row 2 has an id
                    // number but no profile or fee. A block is as long as its longest group, and
                    // at least 1 row long because of row 0.
                    foreach (var roleLink in userLogin.RoleLinks)
                    {
                        matterItems.SetRow(matterRow++, x =>
                        {
                            x.Profile = roleLink.Role?.Name?.Value;
                        });
                    }
                    matterRow = 0;

                    foreach (var idNumber in employee.IdNumbers)
                    {
                        matterItems.SetRow(matterRow++, x =>
                        {
                            x.IdDescriptor = idNumber.Descriptor?.Description?.Value;
                            x.IdValue = idNumber.Value;
                            x.IdStart = idNumber.Start;
                            x.IdEnd = idNumber.End;
                        });
                    }
                    matterRow = 0;

                    foreach (var fee in employee.Fees)
                    {
                        matterItems.SetRow(matterRow++, x =>
                        {

                            x.FeeCode = fee.Code;
                            x.FeeDescription = fee.Description;
                            x.FeeLevel = fee.Level?.Value?.Value;
                            x.FeeAmount = fee.Amount;
                            x.FeeStart = fee.Start;
                            x.FeeEnd = fee.End;
                        });
                    }


                    matterRow = 0;
                    foreach (var colleague in employee.Colleagues)
                    {

                        matterItems.SetRow(matterRow++, x =>
                        {
                            x.CollegueId = colleague.EmployeeRef?.ActorId;
                            x.CollegueName = colleague.EmployeeRef?.Actor?.DisplayName;
                            x.CollegueTitle = colleague.Role?.Value?.Value;
                        });
                    }

                    // Custom fields also restart at row 0. Unlike the groups above, the cursor
                    // carries on from one section to the next, so sections stack vertically.
                    matterRow = 0;
                    // A null anywhere in these chains skips the matching part: no sections means
                    // no custom rows, and no key values skips the non-table sections.
                    var sections = matter.MatterTypeRef?.MatterTypeDef?.CustomMetaDataDefSections;
                    var customKeyValues = matter.CustomMetaData?.CustomMatterMetaDataKeyValues;
                    var customTables = matter.CustomMetaData?.Tables;
                    if (sections != null)
                    {
                        foreach (var section in sections)
                        {
                            var sectionLabel = "";
                            // A section with no non-empty label in any language adds no rows at
                            // all.
                            if (section.SectionName.ContainsKey(langKey))
                            {
                                sectionLabel = section.SectionName[langKey];
                            }
                            if (string.IsNullOrEmpty(sectionLabel))
                            {
                                sectionLabel = section.SectionName.Values.FirstOrDefault(x => !string.IsNullOrEmpty(x));
                            }
                            if (!string.IsNullOrEmpty(sectionLabel))
                            {
                                if (!section.IsTable)
                                {
                                    if (customKeyValues != null && section.CustomMetaDataDefs != null)
                                    {
                                        // Keeps the matter's values whose key is defined in this
                                        // section, in the order of the matter's values. The label
                                        // is written only when at least one value remains.
                                        var keyValues = customKeyValues.Where(x => section.CustomMetaDataDefs.Any(y => y.Key == x.Key)).ToList();
                                        if (keyValues.Count > 0)
                                        {
                                            // Written at the cursor without advancing it, so the
                                            // label shares a row with the section's first field.
                                            matterItems.SetRow(matterRow, x =>
                                            {
                                                x.Section = sectionLabel;
                                            });
                                        }
                                        foreach (var keyValue in keyValues)
                                        {
                                            AddCustomMetaDataKeyValueRow(matterItems, ref matterRow, context, langKey, section, keyValue);
                                        }
                                    }
                                }
                                else
                                {
                                    if (customTables != null)
                                    {
                                        // The matter's table is matched to the section by key.
                                        // Each cell of each row becomes its own report row, so 2
                                        // rows of 3 values give at most 6 rows under the label.
                                        var table = customTables.FirstOrDefault(x => x.Key == section.Key);
                                        if (table != null && table.Rows != null && table.Rows.Count > 0)
                                        {
                                            matterItems.SetRow(matterRow, x =>
                                            {
                                                x.Section = sectionLabel;
                                            });
                                            foreach (var row in table.Rows)
                                            {
                                                foreach (var keyvalue in row.Values)
                                                {
                                                    AddCustomMetaDataKeyValueRow(matterItems, ref matterRow, context, langKey, section, keyvalue);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // BTEmployeeDetailedReportItems is itself a list, so its rows are appended
                    // directly.
                    Items.AddRange(matterItems);

                    progress.Description = GetProgressDescription(indexMatter++, employeeCount);
                    progress.Value++;
                }

            }
            return Items;
        }

        /// <summary>
        /// Writes one field row at row and moves row past it. A key missing from the section's
        /// definitions writes no row. Callers outside the table branch filter
        /// keys first, but table cells are not filtered.
        /// </summary>
        private static void AddCustomMetaDataKeyValueRow(BTEmployeeDetailedReportItems matterItems, ref int row, Context context, string langKey, CustomMatterMetaDataDefSection section, CustomMatterMetaDataKeyValue keyValue)
        {
            var def = section.CustomMetaDataDefs.FirstOrDefault(x => x.Key == keyValue.Key);
            if (def == null)
            {
                return;
            }
            // Uses the same label fallback as sections, but here a definition with no usable label
            // still writes a row, with Field null.
            var label = "";
            if (def.Label.ContainsKey(langKey))
            {
                label = def.Label[langKey];
            }
            if (string.IsNullOrEmpty(label))
            {
                label = def.Label.Values.FirstOrDefault(x => !string.IsNullOrEmpty(x));
            }

            matterItems.SetRow(row++, x =>
            {
                x.Field = label;
                x.Key = def.Key;

                // Each data type fills a single value column, and Boolean, Classification and
                // MatterLink values are turned into text. A type with no case leaves only Field
                // and Key set.
                switch (def.DataType)
                {
                    case CustomMatterMetaDataType.Text:
                    case CustomMatterMetaDataType.Hyperlink:
                        x.TextValue = keyValue.StringValue;
                        break;

                    case CustomMatterMetaDataType.Date:
                        x.DateValue = keyValue.DateValue;

                        break;
                    case CustomMatterMetaDataType.Time:
                        x.DateTimeValue = keyValue.DateValue;
                        break;

                    case CustomMatterMetaDataType.Integer:
                        x.NumberValue = keyValue.IntegerValue;
                        break;

                    case CustomMatterMetaDataType.Decimal:
                    case CustomMatterMetaDataType.Percentage:
                        x.AmountValue = keyValue.DecimalValue;
                        break;

                    case CustomMatterMetaDataType.Boolean:
                        // A null boolean stays null rather than becoming No.
                        x.TextValue = keyValue.BoolValue.HasValue ? (keyValue.BoolValue.Value ? CoreStrings.TxtYes : CoreStrings.TxtNo) : null;
                        break;
                    case CustomMatterMetaDataType.Classification:
                        // The lookup runs only when the definition names a classification and the
                        // stored value is non-zero. Otherwise, or when no item with a value is
                        // found, TextValue is not set.
                        if (def.ObjectId.GetValueOrDefault() != 0 && (keyValue.IntegerValue.GetValueOrDefault() != 0))
                        {
                            var classificationDef = Singleton<ClassificationDefCreator>.Instance.Create((int)def.ObjectId, context);
                            var item = BTClassification.GetClassificationItem(classificationDef, (int)keyValue.IntegerValue, 0);
                            if (item != null && item.Value != null)
                            {
                                x.TextValue = item.Value.Value;
                            }
                        }
                        break;

                    case CustomMatterMetaDataType.MatterLink:
                        // A null value becomes matter id 0, and a matter that is not found
                        // leaves the value empty.
                        var matterId = Convert.ToInt32(keyValue.IntegerValue);
                        var linkedMatter = Singleton<MatterCreator>.Instance.Create(matterId, context);
                        x.TextValue = linkedMatter?.Number;

                        break;
                }

            });

        }

        /// <summary>
        /// Example: GetProgressDescription(3, 10) gives the matter class type name followed by
        /// :(3/10).
        /// </summary>
        protected static string GetProgressDescription(int currentCount = 0, int maxCount = 0)
        {
            return string.Format(CoreStrings.MatterClassTypeName + ":({0}/{1})", currentCount, maxCount);
        }

        /// <summary>
        /// Formats a property by its definition's data type, using the current culture for dates,
        /// times and numbers. A missing typed value or an unlisted type gives string.Empty, while
        /// Text returns TextValue as is, null included.
        /// </summary>
        protected static string GetPropertyValueToString(BusinessObjectProperty property)
        {
            switch (property.Definition.DataType)
            {
                case PropertyDataType.Boolean:
                    if (!property.BoolValue.HasValue)
                    {
                        return string.Empty;
                    }

                    return property.BoolValue.Value ? CoreStrings.TxtYes : CoreStrings.TxtNo;

                case PropertyDataType.Date:
                    if (!property.TimestampValue.HasValue)
                    {
                        return string.Empty;
                    }

                    return property.TimestampValue.Value.ToShortDateString();

                case PropertyDataType.Decimal:
                    if (!property.DecimalValue.HasValue)
                    {
                        return string.Empty;
                    }

                    return property.DecimalValue.Value.ToString();

                case PropertyDataType.Integer:
                    if (!property.IntegerValue.HasValue)
                    {
                        return string.Empty;
                    }

                    return property.IntegerValue.Value.ToString();

                case PropertyDataType.Text:
                    return property.TextValue;

                case PropertyDataType.Time:
                    if (!property.TimestampValue.HasValue)
                    {
                        return string.Empty;
                    }

                    return property.TimestampValue.Value.ToShortTimeString();

                default:
                    return string.Empty;
            }
        }



        /// <summary>
        /// Returns the member's DescriptionAttribute text, or its name when the attribute is absent
        /// or empty. A value with no matching field makes GetField return null and gives
        /// string.Empty. Examples are an undefined number, whose ToString is digits, or a combined
        /// flags value, whose ToString is a comma list.
        /// </summary>
        protected static string GetEnumDescription(Enum enumaration)
        {
            var fi = enumaration.GetType().GetField(enumaration.ToString());
            if (fi != null)
            {
                var attribute = fi.GetCustomAttributes(false).FirstOrDefault(x => x is DescriptionAttribute) as DescriptionAttribute;
                if (attribute == null || string.IsNullOrEmpty(attribute.Description))
                {
                    return enumaration.ToString();
                }
                else
                {
                    return attribute.Description;
                }
            }
            return string.Empty;

        }

        /// <summary>
        /// Looks up the activity definition for ActivityType.OTHER_OUV through JCCache, under a key
        /// built from the type, this method's name and the context. When no definition exists, 0 is
        /// cached and returned, so a caller must read 0 as none.
        /// </summary>
        protected static int GetOUVDefId(Context context)
        {
            var key = Singleton<JCCache>.Instance.ComputeKey(typeof(ActivityDefinition), nameof(GetOUVDefId), context, "");
            var defId = Singleton<JCCache>.Instance.AddOrGetExisting(key, 60.0, () =>
            {
                var actDef = BTActivityDefinition.GetActivityDefinition(ActivityType.OTHER_OUV, context);
                if (actDef == null)
                {
                    return 0;
                }
                return actDef.Id;
            });
            return defId;
        }

        /// <summary>
        /// Same caching as GetOUVDefId for ActivityType.CLOSE; nameof gives this lookup its own key
        /// name.
        /// </summary>
        protected static int GetCLOSEDefId(Context context)
        {

            var key = Singleton<JCCache>.Instance.ComputeKey(typeof(ActivityDefinition), nameof(GetCLOSEDefId), context, "");
            var defId = Singleton<JCCache>.Instance.AddOrGetExisting(key, 60.0, () =>
            {
                var actDef = BTActivityDefinition.GetActivityDefinition(ActivityType.CLOSE, context);
                if (actDef == null)
                {
                    return 0;
                }
                return actDef.Id;
            });
            return defId;
        }
    }
    /// <summary>
    /// One employee's block of rows, addressed by index through SetRow.
    /// </summary>
    public class BTEmployeeDetailedReportItems : List<BTEmployeeDetailedReportItem>
    {
        public BTEmployeeDetailedReportItems(string number)
        {
            this.Number = number;
        }

        public string Number { get; set; }

        /// <summary>
        /// Runs init on row i, appending a row when i is at or past Count. Only one row is appended
        /// per call, at the end, so callers advance the index one step at a time. With Count 2,
        /// SetRow(2, …) appends row 2, while SetRow(1, …) edits the existing row 1. A null init
        /// still appends the row.
        /// </summary>
        public void SetRow(int i, Action<BTEmployeeDetailedReportItem> init)
        {
            BTEmployeeDetailedReportItem item = null;
            if (i < this.Count)
            {
                item = this[i];
            }
            else
            {
                item = new BTEmployeeDetailedReportItem()
                {
                    MatterNumber = this.Number
                };
                this.Add(item);
            }
            if (init != null)
            {
                init(item);
            }
        }
    }
    /// <summary>
    /// One flat report row; a single row can hold columns from several groups at once, such as
    /// profile, id number, fee, colleague and custom field.
    /// </summary>
    public class BTEmployeeDetailedReportItem
    {

        public int? EmployeeId {  get; set; }
        public string MatterNumber { get; set; }
        public string MatterDescription { get; set; }
        public string Office { get; set; }
        public string Name { get; set; }
        public string Initials  { get; set; }
        public string Identifier  { get; set; }
        public DateTime? Start  { get; set; }
        public DateTime? End  { get; set; }
        public decimal? HourlyRate  { get; set; }
        public decimal? WeeklyTime  { get; set; }
        public string Language  { get; set; }

        public bool? HasAccess  { get; set; }
        public string AccessType { get; set; }
        public string Profile  { get; set; }
        public string IdDescriptor  { get; set; }
        public string IdValue  { get; set; }
        public DateTime? IdStart  { get; set; }
        public DateTime? IdEnd  { get; set; }
        public string TimeFormat { get; set; }
        public string FeeCode  { get; set; }
        public string FeeDescription  { get; set; }
        public string FeeLevel  { get; set; }
        public decimal? FeeAmount  { get; set; }
        public DateTime? FeeStart  { get; set; }
        public DateTime? FeeEnd  { get; set; }
        public int? CollegueId  { get; set; }
        public string CollegueName  { get; set; }
        public string CollegueTitle {  get; set; }
        public string Section { get; set; }
        public string Field { get; set; }
        public string Key { get; set; }
        public string TextValue { get; set; }
        public DateTime? DateValue { get; set; }
        public DateTime? DateTimeValue { get; set; }
        public int? NumberValue { get; set; }
        public decimal? AmountValue { get; set; }

    }
}
