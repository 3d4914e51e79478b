/*
 * Builds a flat, spreadsheet-style report in which each actor becomes a block of rows: the first
 * row carries the actor's identity fields, and each section (addresses, emails, phones, ID
 * numbers, classifications, notes, contacts, properties, employees and group functions) fills its
 * own columns from the block's first row downward. A section appends rows only when it needs more
 * than the block already has, so a block is as tall as its longest section. Corporation info,
 * corporate functions, company names and group members are loaded in bulk before the main loop,
 * then looked up per actor. Progress is reported as actors complete, and a cancellation request
 * makes the whole call return null rather than a partial list.
 */
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace OBVATO.Core.BusinessTools
{
    public class BTActorReportGenerator
    {
        /// <summary>
        /// Loads the requested actors sorted by full name and fetches their addresses,
        /// classifications, contacts, emails, phones and properties in bulk. It then hands the
        /// loaded collection to the other overload, which does all the row building.
        /// </summary>
        public static List<BTActorDetailedReportItem>
            GetJCActorDetailedReport(Context context, IEnumerable<int> actorIds, JCProgress progress, CancellationToken cancelReport)
        {
            ActorCollection actors = new ActorCollection(context);
            actors.SortDescriptor.Add(BusinessEntity.Actor, ActorAttributes.FullName);
            actors.Load(new Criterion(BusinessEntity.Actor, StandardAttributes.Id, actorIds.ToArray(), Criterion.Operators.In));

            actors.FetchAddresses();
            actors.FetchClassifications();
            actors.FetchContacts();
            actors.FetchEmails();
            actors.FetchPhones();
            actors.FetchProperties();

            return GetJCActorDetailedReport(context, actors, progress, cancelReport);
        }
        /// <summary>
        /// A null actor list means every actor is loaded, sorted and fetched here in the same way
        /// as the ID-based overload. Otherwise the given actors are used in their given order.
        /// </summary>
        public static List<BTActorDetailedReportItem>
            GetJCActorDetailedReport(Context context, IEnumerable<Actor> actors, JCProgress progress, CancellationToken cancelReport)
        {
            if (actors == null)
            {
                actors = new ActorCollection(context);
                ((ActorCollection)actors).SortDescriptor.Add(BusinessEntity.Actor, ActorAttributes.FullName);
                ((ActorCollection)actors).Load();

                ((ActorCollection)actors).FetchAddresses();
                ((ActorCollection)actors).FetchClassifications();
                ((ActorCollection)actors).FetchContacts();
                ((ActorCollection)actors).FetchEmails();
                ((ActorCollection)actors).FetchPhones();
                ((ActorCollection)actors).FetchProperties();
            }

            #region -- Pré-charge les données générales - Évite de faire des requêtes sur un ID à la fois.
            // Loading all CorporateActor from Actors.
            CorporationInfoCollection corpos = new CorporationInfoCollection(context);
            // Corporation info is only queried for moral actors; with none, corpos stays empty and
            // the next block leaves corpoActors null.
            if (actors.Any(x => x.Type == ActorType.Moral))
            {
                corpos.Load(new Criterion(CorporateEntities.CorporationInfo, CorporationInfoAttributes.ActorId, actors.Where(x => x.Type == ActorType.Moral).Select(x => x.Id).ToArray(), Criterion.Operators.In));
            }

            // Loading all fonction des personnes pour les groupes.
            CorpoActorCollection corpoActors = null;
            // corpoActors is null exactly when corpos is empty, and it is only read later once a
            // matching corporation was found in corpos, so it is non-null whenever it is used.
            if (corpos.Any())
            {
                corpoActors = new CorpoActorCollection(context);
                corpoActors.Load(new Criterion(CorporateEntities.CorpoActor, CorpoActorAttributes.CorporationId, corpos.Select(c => c.Id).ToArray(), Criterion.Operators.In));
            }


            // Loading all Company name for the person actor.
            Dictionary<int, string> compagnies = null;
            IndexedActorCollection indexActor = new IndexedActorCollection(context);
            // Collects the distinct company IDs referenced by physical actors, so each company
            // name is fetched once rather than once per employee.
            int[] companyIds = actors.Where(x => x is PhysicalActor).Select(x => ((PhysicalActor)x).CompanyId).Distinct().ToArray();
            if (companyIds.Length > 0)
            {
                // Only the ID and name columns are queried, because the report needs nothing else
                // from the company record.
                indexActor.Query(new System.Enum[] { StandardAttributes.Id, IndexedActorAttributes.Name }, new Criterion(IndexedDataEntity.Actor, StandardAttributes.Id, companyIds, Criterion.Operators.In));
                compagnies = indexActor.Cast<IndexedActor>().ToDictionary(x => x.Id, x => x.Name);
            }

            // Maps each moral actor's ID to the physical actors whose CompanyId points to it. Only
            // ID, type, company and name columns are queried, so those person objects carry just
            // enough data for the employee columns.
            Dictionary<int, List<PhysicalActor>> personsGrpList = null;
            if (actors.Any(x => x is MoralActor))
            {
                ActorCollection personneGrp = new ActorCollection(context);
                // companyIds is reused here to hold the IDs of the moral actors themselves, not
                // the companies of persons.
                companyIds = actors.Where(x => x is MoralActor).Select(x => x.Id).ToArray();
                if (companyIds.Length > 0)
                {
                    personneGrp.Query(new System.Enum[] { StandardAttributes.Id, ActorAttributes.Type, PhysicalActorAttributes.CompanyId, PhysicalActorAttributes.FirstName, PhysicalActorAttributes.LastName },
                        new Criterion(BusinessEntity.PhysicalActor, PhysicalActorAttributes.CompanyId, companyIds, Criterion.Operators.In));

                    personsGrpList = new Dictionary<int, List<PhysicalActor>>();
                    foreach (PhysicalActor item in personneGrp.Cast<PhysicalActor>())
                    {
                        // The first person seen for a company creates that company's list; later
                        // persons are appended to it.
                        if (!personsGrpList.ContainsKey(item.CompanyId))
                        {
                            personsGrpList.Add(item.CompanyId, new List<PhysicalActor>());
                        }
                        personsGrpList[item.CompanyId].Add(item);
                    }
                }
            }

            #endregion

            #region Optional progress bar
            int currentCount = 0;
            int maxCount = actors.Count();
            // The description starts at 0 of the total before any actor is processed.
            progress.Description = GetProgressDescription(currentCount, maxCount);
            // A cancellation before the loop returns null, as does one inside it; callers must
            // treat null as "cancelled", not as an empty report.
            if (cancelReport.IsCancellationRequested)
            {
                return null;
            }
            progress.Maximum = actors.Count();
            progress.Value = 0;
            #endregion

            List<BTActorDetailedReportItem> res = new List<BTActorDetailedReportItem>();
            // progressTimer limits detail updates to one per second, while firstTime is both the
            // start of the time estimate and the cutoff used to decide which dated records are
            // still active.
            DateTime progressTimer = DateTime.Now;
            System.DateTime firstTime = System.DateTime.Now;
            foreach (Actor actor in actors)
            {
                #region Optional progress bar
                if (cancelReport.IsCancellationRequested)
                {
                    return null;
                }
                // The check on a non-zero progress value avoids dividing by zero in the estimate
                // below.
                if (DateTime.Now - progressTimer >= TimeSpan.FromSeconds(1) && progress.Value != 0)
                {
                    // Remaining time is the elapsed time scaled by remaining over done. Example:
                    // Maximum 100, Value 20, 40 seconds elapsed gives (80 / 20) × 40 = 160
                    // seconds, shown as 0:02:40.
                    progress.Details = string.Format("Terminé dans approx.\n{0}\nTemps écoulé.\n{1}", TimeSpan.FromSeconds(((double)(progress.Maximum - progress.Value) / progress.Value) * (DateTime.Now - firstTime).TotalSeconds).ToString(@"h\:mm\:ss"), (DateTime.Now - firstTime).ToString(@"h\:mm\:ss"));
                    progressTimer = DateTime.Now;
                }
                #endregion

                // actorData is this actor's block of rows; each section writes into it by index
                // and grows it as needed.
                List<BTActorDetailedReportItem> actorData = new List<BTActorDetailedReportItem>();

                BTActorDetailedReportItem item = new BTActorDetailedReportItem();
                item.ActorId = actor.Id;
                item.Name = actor.DisplayName;
                item.Title = ((actor is PhysicalActor) && ((PhysicalActor)actor).Title != null) ? ((PhysicalActor)actor).Title.Value : "";
                // Any type that is neither physical nor moral is labelled as a group.
                item.ActorType = (actor.Type == ActorType.Physical) ? CoreStrings.ActorTypePhysical : actor.Type == ActorType.Moral ? CoreStrings.ActorTypeMoral : CoreStrings.ActorTypeGroup;

                if (actor.Type == ActorType.Physical)
                {
                    // Genders not listed here leave Genre unset.
                    switch (((PhysicalActor)actor).Gender)
                    {
                        case Gender.Male:
                            item.Genre = CoreStrings.ActorGenderMale;
                            break;
                        case Gender.Female:
                            item.Genre = CoreStrings.ActorGenderFemale;
                            break;
                        case Gender.NotGendered:
                            item.Genre = CoreStrings.ActorNotGendered;
                            break;
                    }
                    if (((PhysicalActor)actor).Title != null)
                    {
                        item.Title = ((PhysicalActor)actor).Title.Value;
                    }
                }

                item.DateDebut = actor.Start;
                item.DateFin = actor.End;

                actorData.Add(item);

                // addresses
                int addressAdded = 0;
                for (int i = 0; i < actor.Addresses.Count; i++)
                {
                    // Addresses that ended at or before the report start are skipped. addressAdded
                    // counts the skipped ones so the active addresses stay packed from row 0 with
                    // no gaps.
                    if (actor.Addresses[i].End.HasValue && actor.Addresses[i].End.Value <= firstTime) // On considère avoir que les objets actifs
                    {
                        addressAdded++;
                        continue;
                    }

                    // Example: addresses [ended, active, active] with one row so far: i = 0 is
                    // skipped (addressAdded = 1); i = 1 writes row 0; at i = 2, 1 + 1 ≤ 2 adds a
                    // row and row 1 is written.
                    if (actorData.Count + addressAdded <= i)
                    {
                        actorData.Add(new BTActorDetailedReportItem() { ActorId = item.ActorId });
                    }

                    actorData[i - addressAdded].AddressType = (actor.Addresses[i].Type != null) ? actor.Addresses[i].Type.Value : string.Empty;

                    // Multi-line formatted addresses are flattened onto one line so they fit in a
                    // single cell.
                    actorData[i - addressAdded].Address = actor.Addresses[i].FormatedAddress.Replace(System.Environment.NewLine, ", ");
                }

                // emails
                for (int i = 0; i < actor.Emails.Count; i++)
                {
                    // Emails have no date filter, so email i always lands on row i.
                    if (actorData.Count <= i)
                    {
                        actorData.Add(new BTActorDetailedReportItem() { ActorId = item.ActorId });
                    }

                    actorData[i].EmailType = (actor.Emails[i].Type != null) ? actor.Emails[i].Type.Value : string.Empty;
                    actorData[i].Email = actor.Emails[i].Address;
                }

                // phones
                for (int i = 0; i < actor.Phones.Count; i++)
                {
                    if (actorData.Count <= i)
                    {
                        actorData.Add(new BTActorDetailedReportItem() { ActorId = item.ActorId });
                    }

                    actorData[i].PhoneType = (actor.Phones[i].Type != null) ? actor.Phones[i].Type.Value : string.Empty;
                    // Numbers are formatted with the application-wide phone format setting.
                    actorData[i].Phone = actor.Phones[i].Number.ToString(context.ApplicationSettings.PhoneNumberFormat);
                }

                // id numbers
                for (int i = 0; i < actor.IdNumbers.Count; i++)
                {
                    if (actorData.Count <= i)
                    {
                        actorData.Add(new BTActorDetailedReportItem() { ActorId = item.ActorId });
                    }

                    // The ID type is left blank when the number has no descriptor or description,
                    // while the number itself is always written.
                    if (actor.IdNumbers[i].Descriptor != null && actor.IdNumbers[i].Descriptor.Description != null)
                    {
                        actorData[i].IdType = actor.IdNumbers[i].Descriptor.Description.Value;
                    }

                    actorData[i].Id = actor.IdNumbers[i].Value;
                }

                // classifcaitons
                if (actor.Classifications.Count > 0)
                {
                    int index = 0;
                    // Classifications are grouped by definition name in alphabetical order. The
                    // name appears only on the group's first row and each item takes one row, with
                    // index running on across groups. Example: A {a1, a2}, B {b1} gives row 0
                    // A/a1, row 1 a2, row 2 B/b1.
                    foreach (var classItemGrp in actor.Classifications.GroupBy(x => x.ClassificationItem.Definition.Name.Value).OrderBy(x => x.Key))
                    {
                        // The row must exist before the group name is written; the inner check
                        // grows the block for the group's later items.
                        if (actorData.Count <= index)
                        {
                            actorData.Add(new BTActorDetailedReportItem() { ActorId = item.ActorId });
                        }

                        actorData[index].ClassDef = classItemGrp.Key;

                        foreach (ClassificationItemLink classItem in classItemGrp)
                        {
                            if (actorData.Count <= index)
                            {
                                actorData.Add(new BTActorDetailedReportItem() { ActorId = item.ActorId });
                            }

                            actorData[index].ClassItem = classItem.ClassificationItem.PathValue;

                            index++;
                        }


                    }

                }

                // notes
                for (int i = 0; i < actor.Notes.Count; i++)
                {
                    if (actorData.Count <= i)
                    {
                        actorData.Add(new BTActorDetailedReportItem() { ActorId = item.ActorId });
                    }

                    // Notes, like emails, are placed one per row with no filtering.
                    actorData[i].NoteText = actor.Notes[i].Value;
                    actorData[i].NoteDate = actor.Notes[i].Date;
                }

                // contacts
                int contactAdded = 0;
                for (int i = 0; i < actor.Contacts.Count; i++)
                {
                    // Contacts use the same active-only packing as addresses, with contactAdded
                    // counting the skipped entries.
                    if (actor.Contacts[i].End.HasValue && actor.Contacts[i].End.Value <= firstTime) // On considère avoir que les objets actifs
                    {
                        contactAdded++;
                        continue;
                    }

                    if (actorData.Count + contactAdded <= i)
                    {
                        actorData.Add(new BTActorDetailedReportItem() { ActorId = item.ActorId });
                    }

                    // The contact's ID and name are only filled in when the linked actor is
                    // loaded; the role is filled in independently.
                    if (actor.Contacts[i].Actor != null)
                    {
                        actorData[i - contactAdded].ContactId = actor.Contacts[i].ActorId.ToString();
                        actorData[i - contactAdded].ContactName = actor.Contacts[i].Actor.DisplayName;
                    }

                    if (actor.Contacts[i].Role != null)
                    {
                        actorData[i - contactAdded].ContactLink = actor.Contacts[i].Role.Value;
                    }
                }

                // properties
                if (actor.Properties.Count > 0)
                {
                    int index = 0;
                    // Properties follow the classification layout: grouped by category in
                    // alphabetical order, with the category on the group's first row and one row
                    // per property.
                    foreach (var classItemGrp in actor.Properties.GroupBy(x => x.Definition.Category.Value).OrderBy(x => x.Key))
                    {
                        if (actorData.Count <= index)
                        {
                            actorData.Add(new BTActorDetailedReportItem() { ActorId = item.ActorId });
                        }

                        actorData[index].PropertyGroup = classItemGrp.Key;

                        foreach (var classItem in classItemGrp)
                        {
                            if (actorData.Count <= index)
                            {
                                actorData.Add(new BTActorDetailedReportItem() { ActorId = item.ActorId });
                            }

                            actorData[index].PropertyItem = classItem.Definition.Description.Value;
                            // The stored value is turned into display text according to the
                            // property's declared data type.
                            actorData[index].PropertyValue = GetPropertyValueToString(classItem);

                            index++;
                        }
                    }
                }

                // CorporationName
                if (actor.Type == ActorType.Moral)
                {
                    // moralPersons
                    if (personsGrpList != null && personsGrpList.ContainsKey(actor.Id))
                    {
                        // Each employee of this company takes one row, starting from the block's
                        // first row.
                        int index = 0;
                        foreach (Actor physicalActor in personsGrpList[actor.Id])
                        {
                            if (actorData.Count <= index)
                            {
                                actorData.Add(new BTActorDetailedReportItem() { ActorId = item.ActorId });
                            }

                            actorData[index].CompanyEmployeeId = physicalActor.Id.ToString();
                            actorData[index].CompanyEmployeeName = physicalActor.DisplayName;

                            index++;
                        }
                    }



                    // groupFunctions
                    CorporationInfo corpo = corpos.FirstOrDefault(x => x.ActorId == actor.Id);
                    if (corpo != null)
                    {
                        int index = 0;
                        // Only the functions of this corporation that have no end date, or end
                        // after the report start, are kept. They are grouped by person ID in
                        // ascending order, with the person named on the group's first row and each
                        // function taking one row.
                        foreach (var grp in corpoActors.Where(x => x.CorporationId == corpo.Id && (!x.End.HasValue || !(x.End.Value <= firstTime))).GroupBy(x => x.Actor.Id).OrderBy(x => x.Key))
                        {
                            if (actorData.Count <= index)
                            {
                                actorData.Add(new BTActorDetailedReportItem() { ActorId = item.ActorId });
                            }

                            actorData[index].FonctionsId = grp.Key.ToString();
                            actorData[index].FonctionsNom = grp.First().Actor.DisplayName;

                            foreach (var fonction in grp)
                            {
                                if (actorData.Count <= index)
                                {
                                    actorData.Add(new BTActorDetailedReportItem() { ActorId = item.ActorId });
                                }

                                // The position is only read when a function ID is set, while the
                                // role is read for every function.
                                if (fonction.FunctionId > 0)
                                {
                                    actorData[index].FonctionsPosition = fonction.FunctionRef.Value.Value;
                                }
                                actorData[index].FonctionsRole = fonction.TitleRef.Value.Value;

                                index++;
                            }
                        }
                    }
                }
                else if (actor is PhysicalActor)
                {
                    int companyId = ((PhysicalActor)actor).CompanyId;
                    // A company ID of 0 means no company, and the company columns on the identity
                    // row stay blank.
                    if (compagnies != null && companyId > 0)
                    {
                        item.CompanyEmployeeId = companyId.ToString();
                        item.CompanyEmployeeName = compagnies[companyId];
                    }
                }

                // The finished block is appended only after every section has filled it, so one
                // actor's rows stay contiguous.
                res.AddRange(actorData);
                #region Optional progress bar
                // The post-increment shows the count before this actor, so the first actor
                // displays 0 of max and the last displays max − 1 of max.
                progress.Description = GetProgressDescription(currentCount++, maxCount);
                progress.Value++;
                #endregion
            }
            return res;
        }
        /// <summary>
        /// Produces text such as "&lt;actor label&gt;:(3/10)"; both counts default to 0.
        /// </summary>
        protected static string GetProgressDescription(int currentActorCount = 0, int maxActorCount = 0)
        {
            return string.Format("{0}:({1}/{2})", CoreStrings.ActorObject, currentActorCount, maxActorCount);
        }
        /// <summary>
        /// Turns a typed property value into display text, returning an empty string when the typed
        /// value is null, except for booleans and text.
        /// </summary>
        protected static string GetPropertyValueToString(BusinessObjectProperty property)
        {
            switch (property.Definition.DataType)
            {
                case PropertyDataType.Boolean:
                    // A null boolean is shown as No, the same as false.
                    return (property.BoolValue != null && property.BoolValue == true) ? CoreStrings.TxtYes : CoreStrings.TxtNo;
                case PropertyDataType.Date:
                    // Dates and times use the current culture's short formats.
                    return (property.TimestampValue == null) ? string.Empty : property.TimestampValue.Value.ToShortDateString();
                case PropertyDataType.Decimal:
                    return (property.DecimalValue == null) ? string.Empty : property.DecimalValue.Value.ToString();
                case PropertyDataType.Integer:
                    return (property.IntegerValue == null) ? string.Empty : property.IntegerValue.Value.ToString();
                case PropertyDataType.Text:
                    // Text is returned as stored, so a null text value stays null.
                    return property.TextValue;
                case PropertyDataType.Time:
                    return (property.TimestampValue == null) ? string.Empty : property.TimestampValue.Value.ToShortTimeString();
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Returns the enum value's Description attribute text, or its name when the attribute is
        /// absent or empty.
        /// </summary>
        protected static string GetEnumDescription(System.Enum enumaration)
        {
            // GetField finds nothing when the value is not a single defined member, since its
            // string form is then a number or a list of names.
            FieldInfo fieldInfo = enumaration.GetType().GetField(enumaration.ToString());

            if (fieldInfo != null)
            {
                DescriptionAttribute attribute =
                    fieldInfo.GetCustomAttributes(false).FirstOrDefault(x => x is DescriptionAttribute) as DescriptionAttribute;

                return attribute != null && !String.IsNullOrEmpty(attribute.Description) ? attribute.Description : enumaration.ToString();
            }

            // A value with no matching field yields an empty string rather than its numeric text.
            return String.Empty;
        }
    }
}
