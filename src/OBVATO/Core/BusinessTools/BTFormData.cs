/*
 * Turns the answers on a matter's first form into business data: a matter description built from a
 * bracketed template, intervenor records that link actors to roles, and plannings built from date
 * answers. GetFormFieldData walks the form's item tree in rank order and gathers keyed values,
 * notes and actor entries into a FormFieldData. GetIntervenor then turns those actor entries,
 * their children and the explicitly chosen intervenors into Intervenor objects. It reuses actors
 * found by id number, login, e-mail or an existing matter intervenor, and builds new ones
 * otherwise. Physical and moral actors follow parallel paths that share the Extract helpers, and
 * the resolved actor is cached on its form entry so later passes over the same entry reuse it
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Core.MetaData.FormItems;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Classes;

namespace OBVATO.Core.BusinessTools
{
    /// <summary>
    /// Stateless helpers apart from the H33GetOrCreateActor hook, which is shared by every caller
    /// in the process.
    /// </summary>
    public static class BTFormData
    {
        public const string c_MetaDataKeyWord = "JSON.";
        /// <summary>
        /// A code that starts with this prefix at position 0 is routed by GetFormFieldData to
        /// SetActivityFieldValue with its date answers. It never reaches SetFieldValue.
        /// </summary>
        public const string c_ActivityKeyWord = "ACTIVITY.";

        #region public functions
        /// <summary>
        /// Null by default. GetIntervenor calls it only for the H33360 choice type, and only when
        /// the entry has a string id; while it is null, those entries get no actor and add no
        /// intervenor of their own.
        /// </summary>
        public static Func<Context, string, Actor> H33GetOrCreateActor;
        /// <summary>
        /// Expands the description template of the first matter form. Text outside brackets is
        /// copied, and each [type:value] or [type:value:separator] token is replaced by the
        /// resolved value. With no matter form the result is null. A template with no '[' comes
        /// back unchanged, and an empty template returns the empty string. Example: "File
        /// [form:NAME]" with one NAME answer "Smith" gives "File Smith".
        /// </summary>
        public static string FormatMatterDescription(Matter matter, bool isRepetitive)
        {
            var context = matter.Context;
            var firstMatterForm = matter.MatterForms.FirstOrDefault();

            if (firstMatterForm == null)
                return null;

            var form = firstMatterForm.Form;

            // isRepetitive selects MainMatterDescription instead of MatterDescription. A missing
            // form yields the empty string, which skips all parsing and is returned at the end.
            var rawDesc = form != null ? (isRepetitive ? form.MainMatterDescription : form.MatterDescription) : string.Empty;
            if (!string.IsNullOrEmpty(rawDesc))
            {
                // The collection is loaded only when the matter's metadata lists selected
                // classifications. Otherwise every [class:...] token resolves to the empty string.
                var classifications = new ClassificationItemCollection(context);
                var data = matter.MetaDataCollection.GetData<MatterMultipleFormsBaseMetaData>();
                if (data != null && data.SelectedClassifications != null && data.SelectedClassifications.Any())
                {
                    classifications.Load(new Criterion(ListEntity.ClassificationItem, StandardAttributes.Id, data.SelectedClassifications, Criterion.Operators.In));
                }

                string formattedDescription = "";

                // lastCut is the index of the last '[' or ']' consumed, so the literal text to
                // copy always starts just after it. inCut is true between '[' and its ']'. inQuote
                // is toggled only inside a bracket, so '[' and ']' inside quotes are treated as
                // token text.
                int? lastCut = null;
                bool inCut = false;
                bool inQuote = false;
                for (int i = 0; i < rawDesc.Length; i++ )
                {
                    char c = rawDesc[i];
                    // An opening bracket first flushes the literal text since the previous cut.
                    // For "File [form:NAME]" the '[' at index 5 appends "File ". A '[' met while
                    // already inCut falls through and stays part of the token.
                    if (c == '[' && !inCut && !inQuote)
                    {
                        if (!lastCut.HasValue)
                        {
                            formattedDescription += rawDesc.Substring(0, i);
                        }
                        else
                        {
                            // After an earlier ']' at lastCut, the literal runs from lastCut + 1
                            // up to just before this '['.
                            formattedDescription += rawDesc.Substring(lastCut.Value + 1, i - lastCut.Value - 1);
                        }
                        lastCut = i;
                        inCut = true;
                    }
                    else if (c == ']' && lastCut.HasValue && inCut && !inQuote)
                    {
                        // The raw text between the brackets. If it has no ':', nothing after the
                        // ':', or a type other than class or form, it is emitted as-is at the
                        // append below, without its brackets, e.g. "[note]" becomes "note".
                        var token = rawDesc.Substring(lastCut.Value + 1, i - lastCut.Value - 1);
                        int idx = token.IndexOf(':');
                        if (idx != -1 && token.Length > (idx + 1))
                        {
                            string type = token.Substring(0, idx).Trim(' ');
                            string formatValue = token.Substring(idx + 1).Trim(' ');
                            string separator = string.Empty;
                            // A second ':' splits off a join separator. Spaces are trimmed before
                            // quotes, so quotes can keep inner spaces: [form: "KIDS" : " / "]
                            // gives formatValue KIDS and separator " / ". Any further colons stay
                            // in the separator.
                            int idxSeparator = formatValue.IndexOf(':');
                            if (idxSeparator != -1 && formatValue.Length > (idxSeparator + 1))
                            {
                                separator = formatValue.Substring(idxSeparator + 1).Trim(' ').Trim('"');
                                formatValue = formatValue.Substring(0, idxSeparator).Trim(' ').Trim('"');
                            }
                            else
                            {
                                formatValue = formatValue.Trim('"');
                            }

                            if (type.Equals("class", StringComparison.InvariantCultureIgnoreCase))
                            {
                                // Picks the first loaded classification item whose definition name
                                // contains formatValue, and substitutes that item's value. No
                                // match gives the empty string.
                                var item = classifications.FirstOrDefault(x => x.Definition.Name.ContainsValue(formatValue, false));
                                token = (item != null ? item.Value.Value : string.Empty);
                            }
                            else if (type.Equals("form", StringComparison.InvariantCultureIgnoreCase))
                            {
                                // Looks up answers by code in the first matter form's items. No
                                // link gives empty text, one link gives its formatted answer, and
                                // several are joined with the separator, or ", " when none was
                                // given.
                                var links = GetLinksFromCode(formatValue, firstMatterForm.Items);
                                if (links.Count == 0)
                                {
                                    token = string.Empty;
                                }
                                else if (links.Count == 1)
                                {
                                    token = BTForm.FormatAnswer(links.First());
                                }
                                else
                                {
                                    token = string.Join(!string.IsNullOrEmpty(separator) ? separator : ", ", links.Select(x => BTForm.FormatAnswer(x)));
                                }
                            }
                        }

                        // The resolved text, or the unrecognized raw token, takes the place of the
                        // whole bracketed span.
                        formattedDescription += token;
                        // Moving lastCut to the ']' makes the next literal start right after the
                        // closing bracket.
                        lastCut = i;
                        inCut = false;
                    }
                    else if (c == '"' && inCut)
                    {
                        // Quotes matter only inside brackets. Outside, a '"' is plain literal
                        // text.
                        inQuote = !inQuote;
                    }
                }
                // The text after the last ']', a '[' left unclosed with its text, or the whole
                // template when it has no '[', is kept as it is.
                formattedDescription += !lastCut.HasValue ? rawDesc : rawDesc.Substring(lastCut.Value + (inCut ? 0 : 1));
                return formattedDescription;
            }

            // Null or empty template: returned as-is, so an empty template gives the empty string
            // and a null one gives null.
            return rawDesc;
        }

        /// <summary>
        /// Collects, depth-first, every link whose form item carries code (case-insensitive) and
        /// searches children as well. A link with no FormItemLink is skipped along with its
        /// subtree. A dotted code "A.B" on an item whose codes include "A" narrows the search: only
        /// that item's children are searched, and for "B". Example: section A holding item B finds
        /// B for "A.B", while a B under some other section does not match there.
        /// </summary>
        private static List<MatterFormItemLink> GetLinksFromCode(string code, IEnumerable<MatterFormItemLink> matterFormItemLinks)
        {
            var links = new List<MatterFormItemLink>();
            foreach (var item in matterFormItemLinks)
            {
                if (item.FormItemLink != null)
                {
                    if (item.FormItemLink.FormItem != null)
                    {
                        if (item.FormItemLink.FormItem.Codes.Any(x => x.Equals(code, StringComparison.InvariantCultureIgnoreCase)))
                        {
                            links.Add(item);
                        }
                    }

                    // Children are searched even when the item itself matched. A plain code can
                    // therefore return both a parent and descendants that share it.
                    if (item.Children != null && item.Children.Count > 0)
                    {
                        int idx = code.IndexOf('.');
                        if (idx != -1)
                        {
                            string prefix = code.Substring(0, idx);
                            // The prefix counts only when text follows the dot; "A." falls through
                            // to the full-code search below.
                            if (item.FormItemLink.FormItem.Codes.Any(x => x.Equals(prefix, StringComparison.InvariantCultureIgnoreCase)) && code.Length > (idx + 1))
                            {
                                links.AddRange(GetLinksFromCode(code.Substring(idx + 1), item.Children.Cast<MatterFormItemLink>()));
                                // Skips the full-code search below so the same children are not
                                // searched a second time.
                                continue;
                            }
                        }

                        links.AddRange(GetLinksFromCode(code, item.Children.Cast<MatterFormItemLink>()));
                    }
                }
            }

            return links;
        }

        /// <summary>
        /// Builds the intervenor list from form data. Lookups shared by every entry are loaded
        /// once: countries, the country with abbreviation "CA" (the default for addresses), the PIJ
        /// id descriptor and the two role definitions. Top-level entries take roles from
        /// IntervenorRole and may use the PIJ descriptor. Children take roles from
        /// IntervenorRelations and get a null descriptor. Nothing is saved here except external
        /// actors converted on first use.
        /// </summary>
        public static List<Intervenor> GetIntervenor(FormFieldData data, Matter matter)
        {
            var context = matter.Context;
            List<Intervenor> intervenors = new List<Intervenor>();
            var countryList = CountryCollection.Get(context);
            var canada = countryList.FirstOrDefault(x => x.Abbreviation == "CA");
            var pijDesc = BTIdNumber.GetIdNumberDescriptor(ClassIds.Get(typeof(PhysicalActor)), PhysicalActorIdNumbersSystemIds.PIJNumber, context);
            var roles = BTClassification.GetClassificationDef(context, ClassificationSystemIds.IntervenorRole, false);
            var intervenorRelations = BTClassification.GetClassificationDef(context, ClassificationSystemIds.IntervenorRelations, false);

            // Entries flagged EmptyName are skipped together with all their children.
            foreach (var form in data.Actors.Where(x => !x.EmptyName))
            {
                if (form.IsMoralActor)
                {
                    // The parent is added before its children. When a child is looked up, the last
                    // result whose role belongs to IntervenorRole is then normally this parent,
                    // which is the relation anchor FindPhysicalExistingActor and
                    // FindMoralExistingActor use.
                    DoGetMoralIntervenor(form, matter, countryList, canada, pijDesc, roles, context, ref intervenors);
                    if (form.Children != null)
                    {
                        foreach (var child in form.Children)
                        {
                            if (child.IsMoralActor)
                            {
                                // Children resolve roles against the relation definition and pass
                                // no PIJ descriptor.
                                DoGetMoralIntervenor(child, matter, countryList, canada, null, intervenorRelations, context, ref intervenors);
                            }
                            else
                            {
                                DoGetPhysicalIntervenor(child, matter, countryList, canada, null, intervenorRelations, context, ref intervenors);
                            }
                        }
                    }

                }
                else
                {
                    DoGetPhysicalIntervenor(form, matter, countryList, canada, pijDesc, roles, context, ref intervenors);
                    if (form.Children != null)
                    {
                        foreach (var child in form.Children)
                        {
                            if (child.IsMoralActor)
                            {
                                DoGetMoralIntervenor(child, matter, countryList, canada, null, intervenorRelations, context, ref intervenors);
                            }
                            else
                            {
                                DoGetPhysicalIntervenor(child, matter, countryList, canada, null, intervenorRelations, context, ref intervenors);
                            }
                        }
                    }
                }
            }

            // Explicitly chosen intervenors. Entries with RoleId 0 or less are skipped along with
            // their children.
            foreach (var inter in data.Intervenors)
            {
                if (inter.RoleId > 0)
                {
                    Actor actor = null;
                    // For this choice type, ActorId refers to an external record. The first time
                    // it is used, a real actor is created from it and saved with the
                    // obligatory-classification rule disabled. The actor's Id is then stored back
                    // on the external record and saved, so later calls load that actor instead of
                    // creating another.
                    if (inter.ActorChoiceType == ActorChoiceType.ExternalActor360)
                    {
                        if (inter.ActorId != 0)
                        {
                            var extActor = Singleton<ExternalActorCreator>.Instance.Create(inter.ActorId, context);
                            if (extActor != null)
                            {
                                if (extActor.ActorId == 0)
                                {
                                    actor = BTExternalActor.ConvertExternalActor(context, extActor, true);
                                    actor.Classifications.DisableObligatoryRule = true;
                                    actor.Save();
                                    extActor.ActorId = actor.Id;
                                    extActor.Save();
                                }
                                else
                                {
                                    actor = Singleton<ActorCreator>.Instance.Create(extActor.ActorId, context);
                                }
                            }
                        }
                    }
                    else if (inter.ActorChoiceType == ActorChoiceType.H33360)
                    {
                        // Resolved through the hook. Without a string id or a hook, actor stays
                        // null.
                        if (!string.IsNullOrEmpty(inter.ActorStringId) && H33GetOrCreateActor != null)
                        {
                            actor = H33GetOrCreateActor(context, inter.ActorStringId);
                        }
                    }
                    else if (inter.ActorId != 0)
                    {
                        // Any other choice type loads the actor directly by ActorId; 0 leaves
                        // actor null.
                        actor = Singleton<ActorCreator>.Instance.Create(inter.ActorId, context);
                    }

                    var intervenerRole = Singleton<ClassificationItemCreator>.Instance.Create(inter.RoleId, context);

                    // A missing actor or role drops only this entry. Its children below are still
                    // resolved and added.
                    if (actor != null && intervenerRole != null)
                    {
                        intervenors.Add(new Intervenor(context)
                        {
                            Actor = actor,
                            Role = intervenerRole
                        });
                    }

                    // These children go through the same relation path as form-actor children.
                    // Their anchor is the last IntervenorRole result, which is this entry only if
                    // it was added just above.
                    if (inter.Children != null)
                    {
                        foreach (var child in inter.Children)
                        {
                            if (child.IsMoralActor)
                            {
                                DoGetMoralIntervenor(child, matter, countryList, canada, null, intervenorRelations, context, ref intervenors);
                            }
                            else
                            {
                                DoGetPhysicalIntervenor(child, matter, countryList, canada, null, intervenorRelations, context, ref intervenors);
                            }
                        }
                    }
                }
            }

            return intervenors;
        }

        /// <summary>
        /// For every Planning item whose answer has a date and whose form item metadata names a
        /// non-zero timetable template, creates a planning from that template on that date and
        /// saves it. Items whose template cannot be loaded are skipped. The first failed save stops
        /// the loop and returns its status, with error set to the planning's message or else the
        /// status text. Plannings saved before it stay saved. With no planning items the result is
        /// Success and error is null.
        /// </summary>
        public static Status CreateFormPlannings(Matter matter, out string error)
        {
            var status = Status.Success;
            error = null;

            var items = BTForm.GetMatterFormItemLinksFromType(FormItemTypes.Planning, matter);
            if (items.Count > 0)
            {
                foreach (var item in items)
                {
                    if (item.Answer.DateAnswer.HasValue && item.FormItemLink != null && item.FormItemLink.FormItem != null && item.FormItemLink.FormItem.MetaData != null && item.FormItemLink.FormItem.MetaData.TimetableTemplateId != 0)
                    {
                        var timeTableTemplateId = item.FormItemLink.FormItem.MetaData.TimetableTemplateId;
                        var template = Singleton<TimetableTemplateCreator>.Instance.Create(timeTableTemplateId, item.Context);

                        if (template != null)
                        {
                            var planning = BTTimetableTemplate.CreatePlanning(matter, template, item.Answer.DateAnswer.GetValueOrDefault());
                            status = planning.Save();
                            if (status != Status.Success)
                            {
                                error = !string.IsNullOrEmpty(planning.Error) ? planning.Error : CoreStringsHelper.GetStatusString(status);
                                return status;
                            }
                        }
                    }
                }
            }

            return status;
        }
        #endregion

        #region private functions
        /// <summary>
        /// Resolves or builds a person from form data. The role is mapped first. An actor already
        /// attached to the item is reused as-is, with no update. Otherwise the actor is looked up
        /// or created. The fields, addresses, phones, e-mails, id numbers, categories and notes are
        /// then merged in, and the actor is cached on the item.
        /// </summary>
        private static void DoGetPhysicalIntervenor(FormActorData item, Matter matter, CountryCollection countries, Country canada, IdNumberDescriptor pijDesc, ClassificationDef roles, Context context, ref List<Intervenor> results)
        {
            var pijNumber = string.Empty;
            PhysicalActor actor = null;
            // The role is resolved first so it is also set when a cached actor is reused.
            ClassificationItem role = GetIntervenorType(roles, item.Link);
            var isEmployee = false;

            // Reused from an earlier pass with no lookup or merge. The cast requires the cached
            // actor to be a PhysicalActor; any other type throws InvalidCastException.
            if (item.Actor != null)
            {
                actor = (PhysicalActor)item.Actor;
            }
            else
            {
                if (actor == null && !string.IsNullOrEmpty(item.UniqueId))
                {
                    // "PIJ:" prefix: the rest is a PIJ number. If any physical actor already holds
                    // it, pijNumber is cleared so a newly built actor does not get the same number
                    // again. FindPhysicalExistingActor returns that holder only when the names
                    // match, so on a name mismatch a new actor is created without the number.
                    if (item.UniqueId.StartsWith("PIJ:", StringComparison.OrdinalIgnoreCase))
                    {
                        pijNumber = item.UniqueId.Substring(4);
                        if (pijDesc != null)
                        {
                            var pijCollection = new IdNumberCollection(context);
                            Criteria criteria = new Criteria();
                            criteria.Add(new Criterion(BusinessEntity.IdNumber, IdNumberAttributes.DescriptorId, pijDesc.Id, Criterion.Operators.Equal));
                            criteria.Add(new Criterion(BusinessEntity.IdNumber, IdNumberAttributes.ObjectClassId, ClassIds.Get(typeof(PhysicalActor)), Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                            criteria.Add(new Criterion(BusinessEntity.IdNumber, IdNumberAttributes.Value, pijNumber, Criterion.Operators.EqualIgnoreCase), Criteria.LogicalOperartors.And);
                            pijCollection.Load(criteria, 0u, 0u);
                            if (pijCollection.Any())
                            {
                                pijNumber = string.Empty;
                            }
                        }
                    }
                    else if (item.UniqueId.StartsWith("EmpFF:", StringComparison.OrdinalIgnoreCase))
                    {
                        var uid = item.UniqueId.Substring(6);
                        if (!string.IsNullOrEmpty(uid))
                        {
                            Actor uidActor = null;
                            var login = BTUserLogin.FindByUserName(uid, false, context);
                            if (login != null)
                            {
                                uidActor = login.Actor;
                            }
                            else
                            {
                                var ids = BTActor.GetActorIdsByEmail(uid, context);
                                // The e-mail is used only when it points to exactly one actor.
                                // Zero or several matches leave uidActor null.
                                if (ids.Count() == 1)
                                {
                                    uidActor = Singleton<ActorCreator>.Instance.Create(ids.First(), context);
                                }
                            }

                            if (uidActor != null && uidActor is PhysicalActor)
                            {
                                actor = uidActor as PhysicalActor;
                                isEmployee = true;
                            }
                        }
                    }
                }

                if (actor == null)
                {
                    // Used when neither prefix produced an actor. The last IntervenorRole result
                    // serves as the relation anchor for child lookups.
                    actor = FindPhysicalExistingActor(item, context, matter, role, results.LastOrDefault(x => x.Role != null && x.Role.Definition.SystemId == ClassificationSystemIds.IntervenorRole));
                }
                if (actor == null)
                {
                    // recreate
                    actor = new PhysicalActor(context);
                    actor.FirstName = item.FirstName;
                    actor.LastName = item.LastName;
                    // The PIJ number goes only on a newly built actor, only when it was not
                    // cleared above, and only when it validates.
                    if (!string.IsNullOrEmpty(pijNumber))
                    {
                        var idNumber = new IdNumber(pijDesc, context) { Value = pijNumber };
                        if (idNumber.IsValid(false))
                        {
                            actor.IdNumbers.Add(idNumber);
                        }
                    }
                }
                // Title 0 leaves the title unchanged; otherwise the localized title for that value
                // is used. Language is set only when given. Gender, birth and death dates are
                // overwritten even on an actor found in the database.
                if (item.Title != 0)
                {
                    actor.Title = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_actor_title", (int)item.Title, context);
                }
                if (!string.IsNullOrEmpty(item.Language))
                {
                    actor.Language = new JCLanguage(item.Language);
                }
                actor.Gender = item.Gender;
                actor.Start = item.BirthDate;
                actor.End = item.DeceasedDate;

                var isConfidential = false;
                // Confidential when the first non-space character, upper-cased, is T, V or 1. For
                // example " true" gives "T" and is confidential, while "no" gives "N" and is not.
                if (!string.IsNullOrEmpty(item.ConfidentialAddress))
                {
                    var val = item.ConfidentialAddress.Trim();
                    if (!string.IsNullOrEmpty(val))
                    {
                        var conf = val.Substring(0, 1).ToUpper();
                        if (conf == "T" || conf == "V" || conf == "1")
                        {
                            isConfidential = true;
                        }
                    }
                }
                // The merges run on found and new actors alike. Each helper skips values the actor
                // already holds, and none of them saves.
                ExtractAddress(actor, item, isConfidential, countries, canada, context, isEmployee);
                ExtractPhones(actor, item, context);
                ExtractEmail(actor, item, context);
                ExtractIdNumbers(actor, item, context);
                ExtractClassifications(actor, item, context);
                ExtractNotes(actor, item, context);

                // Caching means another pass over the same entry skips every lookup and merge
                // above.
                item.Actor = actor;
            }

            // One intervenor per call, even for a reused actor. The role may be null when no
            // mapping matched.
            results.Add(new Intervenor(context)
            {
                Actor = actor,
                Role = role,
                ReferenceNumber = item.ReferenceNumber
            });
        }

        /// <summary>
        /// Moral counterpart of DoGetPhysicalIntervenor, with no unique-id lookup, title, language,
        /// gender or confidentiality. CompanyName is set only on a newly built actor, while Start
        /// is overwritten on found ones. Its address is never confidential and, because of the
        /// actor type, always gets the Headquarters type.
        /// </summary>
        private static void DoGetMoralIntervenor(FormActorData item, Matter matter, CountryCollection countries, Country canada, IdNumberDescriptor pijDesc, ClassificationDef roles, Context context, ref List<Intervenor> results)
        {
            var role = GetIntervenorType(roles, item.Link);
            MoralActor actor = null;
            if (item.Actor != null)
            {
                actor = (MoralActor)item.Actor;
            }
            else
            {
                actor = FindMoralExistingActor(item, context, matter, role, results.LastOrDefault(x => x.Role != null && x.Role.Definition.SystemId == ClassificationSystemIds.IntervenorRole));
                if (actor == null)
                {
                    actor = new MoralActor(context, ActorType.Moral);
                    actor.Name = item.CompanyName;
                }
                actor.Start = item.BirthDate;

                ExtractAddress(actor, item, false, countries, canada, context, false);
                ExtractPhones(actor, item, context);
                ExtractEmail(actor, item, context);
                ExtractIdNumbers(actor, item, context);
                ExtractClassifications(actor, item, context);
                ExtractNotes(actor, item, context);

                item.Actor = actor;
            }
            results.Add(new Intervenor(context)
            {
                Actor = actor,
                Role = role,
                ReferenceNumber = item.ReferenceNumber
            });
        }

        /// <summary>
        /// Adds at most one address. FullAddress takes precedence and builds an international
        /// address; otherwise StreetAddress builds a North American one in the default country.
        /// Physical actors get Office when the actor came from the employee lookup and Domicile
        /// otherwise; moral actors get Headquarters. A new, valid, non-duplicate address is added
        /// and moved to the top of the list.
        /// </summary>
        private static void ExtractAddress(Actor actor, FormActorData item, bool confidential, CountryCollection countries, Country canada, Context context, bool fromEmplService)
        {
            var addressSystemId = fromEmplService ? PhysicalActorAddressSystemIds.Office : PhysicalActorAddressSystemIds.Domicile;

            if (!string.IsNullOrEmpty(item.FullAddress))
            {
                Country country = null;
                var addressStr = item.FullAddress;
                var lines = addressStr.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
                // Needs three or more lines. If the last line matches a country's French or
                // English name, ignoring accents and case, that line is dropped and the country
                // set. Example: "1 Main St\nTown\nFrance" keeps two lines with France as the
                // country. A two-line address keeps both lines and the default country.
                if (lines.Any() && lines.Length > 2)
                {
                    var lastLine = lines.Last().RemoveDiatrics();
                    country = countries.FirstOrDefault(x => lastLine.Equals(x.Name["fr"].RemoveDiatrics(), StringComparison.OrdinalIgnoreCase) || lastLine.Equals(x.Name["en"].RemoveDiatrics(), StringComparison.OrdinalIgnoreCase));
                    if (country != null)
                    {
                        addressStr = string.Join(Environment.NewLine, lines.Take(lines.Length - 1));
                    }
                }

                var address = new InternationalAddress(actor, context);
                address.FirstLine = addressStr;
                address.Country = country != null ? country : canada;
                address.Start = item.AddressStart;
                address.End = item.AddressEnd;
                address.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(address.ListTypeName, actor is PhysicalActor ? addressSystemId : MoralActorAddressSystemIds.Headquarters, context, true);
                address.IsConfidential = confidential;
                // Counts as a duplicate when an existing international address has the same text
                // and country.
                if (address.IsValid() && !actor.Addresses.Any(x => (x is InternationalAddress) && (x as InternationalAddress).FirstLine == address.FirstLine && (x as InternationalAddress).Country == address.Country))
                {
                    actor.Addresses.Add(address);
                    actor.Addresses.MoveTop(address);
                }
            }
            else if (!string.IsNullOrEmpty(item.StreetAddress))
            {
                var address = new NorthAmericanAddress(actor, context);
                address.CivicAddress = item.StreetAddress;
                address.City = item.City;
                // The postal code is always parsed with the "CA" country code, whatever the
                // region.
                address.PostalCode = new JCPostalCode(item.PostalCode, "CA");
                address.Country = canada;
                // Region is matched against the default country's divisions by abbreviation or
                // French or English name, ignoring accents and case. No match leaves Division
                // null.
                if (canada != null && !string.IsNullOrEmpty(item.Region))
                {
                    var province = item.Region.RemoveDiatrics();
                    address.Division = canada.Divisions.FirstOrDefault(x => province.Equals(x.Abbreviation.RemoveDiatrics(), StringComparison.OrdinalIgnoreCase) ||
                        province.Equals(x.Name["fr"].RemoveDiatrics(), StringComparison.OrdinalIgnoreCase) || province.Equals(x.Name["en"].RemoveDiatrics(), StringComparison.OrdinalIgnoreCase));
                }
                address.Start = item.AddressStart;
                address.End = item.AddressEnd;
                address.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(address.ListTypeName, actor is PhysicalActor ? addressSystemId : MoralActorAddressSystemIds.Headquarters, context, true);
                address.IsConfidential = confidential;
                // Counts as a duplicate when an existing North American address has the same
                // normalized postal code and the same confidentiality, so a different street with
                // the same code is not added.
                if (address.IsValid() && !actor.Addresses.Any(x => (x is NorthAmericanAddress) && (x as NorthAmericanAddress).PostalCode.NormalizedInput == address.PostalCode.NormalizedInput && (x as NorthAmericanAddress).IsConfidential == address.IsConfidential))
                {
                    actor.Addresses.Add(address);
                    actor.Addresses.MoveTop(address);
                }
            }
        }

        /// <summary>
        /// The extension is appended as " x" plus the extension: "555-0100" with "22" becomes
        /// "555-0100 x22". The duplicate check compares raw input exactly, so a different spacing
        /// counts as a new phone. Physical actors get the Domicile type, moral actors the Phone
        /// type.
        /// </summary>
        private static void ExtractPhones(Actor actor, FormActorData item, Context context)
        {
            if (!string.IsNullOrEmpty(item.PhoneNumber))
            {
                Phone phone = new Phone(actor, context);
                var num = item.PhoneNumber;
                if (!string.IsNullOrEmpty(item.PhoneExtension))
                {
                    num += " x" + item.PhoneExtension;
                }
                phone.Number = new JCPhoneNumber(num, "");
                phone.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(phone.ListTypeName, actor is PhysicalActor ? PhysicalPhoneSystemIds.Domicile : MoralPhoneSystemIds.Phone, context, true);
                if (phone.IsValid() && !actor.Phones.Any(x => x.Number.RawInput == phone.Number.RawInput))
                {
                    actor.Phones.Add(phone);
                }
            }
        }

        /// <summary>
        /// Duplicates are detected by exact, case-sensitive address comparison. Physical actors get
        /// Personal, moral actors Office.
        /// </summary>
        private static void ExtractEmail(Actor actor, FormActorData item, Context context)
        {
            if (!string.IsNullOrEmpty(item.Email))
            {
                Email email = new Email(actor, context);
                email.Address = item.Email;
                email.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(email.ListTypeName, actor is PhysicalActor ? PhysicalActorEmailSystemIds.Personal : MoralActorEmailSystemIds.Office, context, true);
                if (email.IsValid() && !actor.Emails.Any(x => x.Address == email.Address))
                {
                    actor.Emails.Add(email);
                }
            }
        }

        /// <summary>
        /// The descriptor is resolved from each non-empty identification key. A number is added
        /// only when the actor has none for that descriptor and it validates. An existing number of
        /// the same kind is therefore kept, even when the form gives another value.
        /// </summary>
        private static void ExtractIdNumbers(Actor actor, FormActorData item, Context context)
        {
            foreach (var idNum in item.Identifications.Where(x => !string.IsNullOrEmpty(x.Value)))
            {
                IdNumberDescriptor idDesc = null;
                if (actor is PhysicalActor)
                {
                    idDesc = GetIdNumberDescriptor(idNum.Key, ClassIds.Get(typeof(PhysicalActor)), typeof(PhysicalActorIdNumbersSystemIds), context);
                }
                else
                {
                    idDesc = GetIdNumberDescriptor(idNum.Key, ClassIds.Get(typeof(MoralActor)), typeof(MoralActorIdNumbersSystemIds), context);
                }

                if (idDesc != null && !actor.IdNumbers.Any(x => x.Descriptor.Id == idDesc.Id))
                {
                    var pijObj = new IdNumber(idDesc, context) { Value = idNum.Value };

                    if (pijObj.IsValid(false))
                    {
                        actor.IdNumbers.Add(pijObj);
                    }
                }
            }
        }

        /// <summary>
        /// With keyed classifications, each key naming a definition by its "sys" name replaces the
        /// actor's items under that definition with the comma-separated values, creating and saving
        /// missing items. Example: actor has A and B, form gives "B,C": B stays, C is added, A is
        /// removed. Values are not trimmed, so "B, C" gives " C". Without keyed classifications,
        /// ClassificationItemIds are only added, never removed.
        /// </summary>
        private static void ExtractClassifications(Actor actor, FormActorData item, Context context)
        {
            if (item.Classifications.Any())
            {
                // All definitions are loaded once per call and matched in memory by their "sys"
                // name. Unknown keys are ignored.
                var classDefs = new ClassificationDefCollection(context);
                classDefs.Load();

                foreach (var idNum in item.Classifications.Where(x => !string.IsNullOrEmpty(x.Value)))
                {
                    var classDef = classDefs.FirstOrDefault(x => x.Name["sys"] == idNum.Key);
                    if (classDef != null)
                    {
                        // Starts as every item id the actor has under this definition. Each form
                        // value found is taken off, and whatever remains afterwards is unlinked in
                        // the loop below.
                        var toKeep = actor.Classifications.Where(x => x.ClassificationItem.ClassificationDefId == classDef.Id).Select(x => x.ClassificationItemId).ToList();
                        foreach (var val in idNum.Value.Split(','))
                        {
                            // The same text serves as the French, English and system value when a
                            // new item is created.
                            var classItem = BTClassification.GetOrCreateClassificationItem(classDef, new Dictionary<string, string>() { { "fr", val }, { "en", val }, { "sys", val } }, actor.Context);
                            if (classItem != null && classItem.IsNew)
                            {
                                classItem.Save();
                            }

                            if (toKeep.Any(x => x == classItem.Id))
                            {
                                toKeep.Remove(classItem.Id);
                            }
                            else
                            {
                                actor.Classifications.Add(new ClassificationItemLink(actor.Context)
                                {
                                    ClassificationItemId = classItem.Id,
                                    ObjectClassId = actor.ClassId,
                                    ObjectId = actor.Id
                                });
                            }
                        }

                        // Removes links to items the form no longer lists for this definition.
                        foreach (var itemId in toKeep)
                        {
                            var link = actor.Classifications.FirstOrDefault(x => x.ClassificationItemId == itemId);
                            if (link != null)
                            {
                                actor.Classifications.Remove(link);
                            }
                        }
                    }
                }
            }
            else if (item.ClassificationItemIds.Any())
            {
                foreach (var classificationItemId in item.ClassificationItemIds)
                {
                    if (!actor.Classifications.Any(x => x.ClassificationItemId == classificationItemId))
                    {
                        actor.Classifications.Add(new ClassificationItemLink(actor.Context)
                        {
                            ClassificationItemId = classificationItemId,
                            ObjectClassId = actor.ClassId,
                            ObjectId = actor.Id
                        });
                    }
                }
            }
        }

        /// <summary>
        /// All note lines are joined by newlines into a single note. No check against existing
        /// notes is made, so each merge of the same lines adds another note.
        /// </summary>
        private static void ExtractNotes(Actor actor, FormActorData item, Context context)
        {
            if (item.Notes != null && item.Notes.Any())
            {
                var note = new Note(actor, context);
                note.Value = string.Join(Environment.NewLine, item.Notes);
                if (note.IsValid())
                {
                    actor.Notes.Add(note);
                }
            }
        }

        /// <summary>
        /// Maps a form link code to a role item. Returns null for a null definition or an empty
        /// code. The code is stripped of accents, upper-cased and cut at a ':' past position 0. A
        /// few words are aliased to item codes before searching. Items are matched by code first,
        /// then by French value, then by English value, and both value searches use the un-aliased
        /// word. Example: "Mère:2" becomes "MERE", whose alias is PMOT.
        /// </summary>
        private static ClassificationItem GetIntervenorType(ClassificationDef def, string mappingCode)
        {
            if (def == null || string.IsNullOrEmpty(mappingCode))
            {
                return null;
            }

            ClassificationItem role = null;
            var mapping = mappingCode.RemoveDiatrics().ToUpper();
            int idx = mapping.IndexOf(':');
            if (idx > 0)
            {
                mapping = mapping.Substring(0, idx);
            }

            string code = mapping;
            switch (mapping)
            {
                case "PERE":
                    code = "PFAT";
                    break;
                case "MERE":
                    code = "PMOT";
                    break;
                case "TUTEUR":
                    code = "PTUT";
                    break;
                case "ENFANT":
                case "USAGER":
                    code = "PCHL";
                    break;
            }

            // The whole item tree is searched, not only top-level items, and the first match in
            // its order wins.
            role = def.Items.GetRecursiveList().FirstOrDefault(x => x.Code.RemoveDiatrics()?.ToUpper() == code);
            if (role == null)
            {
                role = def.Items.GetRecursiveList().FirstOrDefault(x => x.Value["fr"].RemoveDiatrics().ToUpper() == mapping);
            }
            if (role == null)
            {
                role = def.Items.GetRecursiveList().FirstOrDefault(x => x.Value["en"].RemoveDiatrics().ToUpper() == mapping);
            }

            return role;
        }

        /// <summary>
        /// Reads only the first matter form; a matter with no form gives null instead of an empty
        /// FormFieldData.
        /// </summary>
        public static FormFieldData GetFormFieldData(Matter matter)
        {
            if (matter.MatterForms.Count == 0)
            {
                return null;
            }

            var matterForm = matter.MatterForms.First();
            FormFieldData data = new FormFieldData();

            GetFormFieldData(matterForm.Items, data, null, null);

            return data;
        }

        /// <summary>
        /// Walks one level in rank order, with links lacking a FormItemLink sorted first, and
        /// recurses into children. parentCode and parentParentCode prefix undotted codes.
        /// sectionCount numbers sections across the whole tree and is returned so the caller's
        /// numbering continues after this subtree.
        /// </summary>
        private static int GetFormFieldData(IEnumerable<MatterFormItemLink> matterItemLinks, FormFieldData fieldData, string parentCode, string parentParentCode, int sectionCount = 0)
        {
            var orederedItems = matterItemLinks.OrderBy(x => x.FormItemLink != null ? x.FormItemLink.Rank : -1).ToList();
            foreach (var item in orederedItems)
            {
                if (item.FormItemLink != null && item.FormItemLink.FormItem != null)
                {
                    var parent = parentCode;
                    string parentParent = null;
                    var formItem = item.FormItemLink.FormItem;
                    // An intervenor item with no code uses its id as the code. This changes the
                    // form item object itself, so the value stays for later readers of that
                    // object.
                    if (formItem.ItemType == FormItemTypes.Intervenor && string.IsNullOrEmpty(formItem.Code))
                    {
                        formItem.Code = formItem.Id.ToString();
                    }

                    if (!string.IsNullOrEmpty(formItem.Code))
                    {
                        foreach (var code in formItem.Codes)
                        {
                            var key = code;
                            // An activity code takes the list of dates, or else the single date.
                            // With no date the code is skipped, and the final continue keeps
                            // activity codes out of SetFieldValue.
                            if (key.IndexOf(c_ActivityKeyWord) == 0)
                            {
                                if (item.Answer != null)
                                {
                                    var ans = item.Answer;
                                    List<DateTime?> values = new List<DateTime?>();
                                    if (ans.DatesAnswers != null && ans.DatesAnswers.Any())
                                    {
                                        values.AddRange(ans.DatesAnswers.ToList());
                                    }
                                    else if(ans.DateAnswer != null)
                                    {
                                        values.Add(ans.DateAnswer);
                                    }
                                    else
                                    {
                                        continue;
                                    }

                                    bool allowTime = false;
                                    // DateTime items always allow a time and Date items never do.
                                    // Other types take the metadata flag, and default to no time
                                    // without metadata.
                                    if (formItem.ItemType == FormItemTypes.DateTime)
                                    {
                                        allowTime = true;
                                    }
                                    else if (formItem.ItemType == FormItemTypes.Date)
                                    {
                                        allowTime = false;
                                    }
                                    else if (formItem.MetaData != null && formItem.MetaData != null)
                                    {
                                        allowTime = formItem.MetaData.AllowTime;
                                    }

                                    fieldData.SetActivityFieldValue(key, values, formItem.Label.Value, allowTime);
                                }
                                continue;
                            }
                            else
                            {
                                // A non-activity code with exactly one ':' keeps the part before
                                // it. "A:B" gives "A", while "A:B:C" stays whole.
                                if (key.Contains(":"))
                                {
                                    var split = key.Split(':');
                                    if (split != null && split.Length == 2)
                                    {
                                        key = split[0];
                                    }
                                }
                            }

                            var finalKey = key;
                            // A section's key gets the running count: "ACTOR" at count 0 becomes
                            // "ACTOR:0". Its value is stored under "ACTOR:0.UniqueId". The key
                            // becomes the child prefix, as parent when none was inherited and
                            // otherwise as parentParent.
                            if (formItem.ItemType == FormItemTypes.Section)
                            {
                                key += ":" + sectionCount;
                                ++sectionCount;
                                if (string.IsNullOrEmpty(parent))
                                {
                                    parent = key;
                                }
                                else
                                {
                                    parentParent = key;
                                }

                                if (!key.Contains('.'))
                                {
                                    finalKey = key + ".UniqueId";
                                }
                            }
                            else
                            {

                                if (!key.Contains('.'))
                                {
                                    // Undotted codes are prefixed with parentParentCode and then
                                    // parentCode. Example: parent "ACTOR:0", parentParent
                                    // "CHILD:1", code "NAME" gives "ACTOR:0.CHILD:1.NAME".
                                    if (!string.IsNullOrEmpty(parentParentCode))
                                    {
                                        finalKey = parentParentCode + "." + finalKey;
                                    }

                                    if (!string.IsNullOrEmpty(parentCode))
                                    {
                                        finalKey = parentCode + "." + finalKey;
                                    }
                                }

                                // An item that is still undotted, with no parents, becomes the
                                // prefix for its own children.
                                if (!finalKey.Contains('.'))
                                {
                                    parent = key;
                                }
                            }

                            // Empty answers never reach SetFieldValue.
                            if (item.Answer != null && !BTForm.AnswerIsEmpty(formItem.ItemType, item.Answer, item.Context))
                            {
                                fieldData.SetFieldValue(finalKey, item);
                            }
                        }
                    }
                    else if(item.FormItemLink.IsNoteTransfer)
                    {
                        if (item.Answer != null && !BTForm.AnswerIsEmpty(formItem.ItemType, item.Answer, item.Context))
                        {
                            fieldData.Notes.Add(string.Format("{0} : {1}", formItem.Label.Value, BTForm.FormatAnswer(item)));
                        }
                    }

                    if (item.Children != null && item.Children.OfType<MatterFormItemLink>().Any())
                    {
                        // When any direct child transfers notes, the group is wrapped: a blank
                        // line before it if notes already exist, the section label as a heading,
                        // and a blank line after it.
                        bool hasLink = item.Children.OfType<MatterFormItemLink>().Any(x => x.FormItemLink != null && x.FormItemLink.IsNoteTransfer);
                        if (hasLink)
                        {
                            if (fieldData.Notes.Any())
                            {
                                fieldData.Notes.Add(string.Empty);
                            }

                            if (formItem.ItemType == FormItemTypes.Section)
                            {
                                fieldData.Notes.Add(formItem.Label.Value);
                            }
                        }

                        // Passes down the prefixes set at this level and takes back the count, so
                        // sections numbered inside the subtree are not reused by later siblings.
                        sectionCount = GetFormFieldData(item.Children.OfType<MatterFormItemLink>(), fieldData, parent, parentParent, sectionCount);
                       
                        if (hasLink && fieldData.Notes.Any())
                        {
                            fieldData.Notes.Add(string.Empty);
                        }
                    }
                }
            }

            return sectionCount;
        }

        /// <summary>
        /// Finds an existing person in three steps. First, the holder of the "PIJ:" number when
        /// first and last names match, ignoring case. Next, the actors holding every given
        /// identification. Last, a person already on the matter, matched by exact name and role, or
        /// through a relation of the last intervenor. Returns null when nothing matches.
        /// </summary>
        private static PhysicalActor FindPhysicalExistingActor(FormActorData data, Context context, Matter matter, ClassificationItem intervenorRole, Intervenor lastIntervenor)
        {
            PhysicalActor actor = null;
            if (!string.IsNullOrEmpty(data.UniqueId) && data.UniqueId.StartsWith("PIJ:", StringComparison.OrdinalIgnoreCase))
            {
                var idDesc = BTIdNumber.GetIdNumberDescriptor(ClassIds.Get(typeof(PhysicalActor)), PhysicalActorIdNumbersSystemIds.PIJNumber, context);
                var pijNumber = data.UniqueId.Substring(4);
                if (idDesc != null)
                {
                    var pijCollection = new IdNumberCollection(context);
                    Criteria criteria = new Criteria();
                    criteria.Add(new Criterion(BusinessEntity.IdNumber, IdNumberAttributes.DescriptorId, idDesc.Id, Criterion.Operators.Equal));
                    criteria.Add(new Criterion(BusinessEntity.IdNumber, IdNumberAttributes.ObjectClassId, ClassIds.Get(typeof(PhysicalActor)), Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                    criteria.Add(new Criterion(BusinessEntity.IdNumber, IdNumberAttributes.Value, pijNumber, Criterion.Operators.EqualIgnoreCase), Criteria.LogicalOperartors.And);
                    pijCollection.Load(criteria, 0u, 0u);
                    if (pijCollection.Any())
                    {
                        var first = pijCollection.First();
                        actor = Singleton<ActorCreator>.Instance.Create(first.ObjectId, context) as PhysicalActor;
                        if (actor != null && actor.FirstName.Equals(data.FirstName, StringComparison.OrdinalIgnoreCase) &&
                            actor.LastName.Equals(data.LastName, StringComparison.OrdinalIgnoreCase))
                        {
                            return actor;
                        }
                    }
                }
            }

            // Keeps the actors that hold all resolvable ids. Unknown descriptors and ids with no
            // holder are ignored rather than emptying the result. Example: ids matching {5, 9} and
            // {9} leave {9}.
            if (data.Identifications.Values.Any(x => !string.IsNullOrEmpty(x)))
            {
                IEnumerable<int> allResIds = null;
                foreach (var idNum in data.Identifications.Where(x => !string.IsNullOrEmpty(x.Value)))
                {
                    var idDesc = GetIdNumberDescriptor(idNum.Key, ClassIds.Get(typeof(PhysicalActor)), typeof(PhysicalActorIdNumbersSystemIds), context);
                    if (idDesc != null)
                    {
                        var pijCollection = new IdNumberCollection(context);
                        Criteria criteria = new Criteria();
                        criteria.Add(new Criterion(BusinessEntity.IdNumber, IdNumberAttributes.DescriptorId, idDesc.Id, Criterion.Operators.Equal));
                        criteria.Add(new Criterion(BusinessEntity.IdNumber, IdNumberAttributes.ObjectClassId, ClassIds.Get(typeof(PhysicalActor)), Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                        criteria.Add(new Criterion(BusinessEntity.IdNumber, IdNumberAttributes.Value, idNum.Value, Criterion.Operators.EqualIgnoreCase), Criteria.LogicalOperartors.And);
                        pijCollection.Load(criteria, 0u, 0u);
                        if (pijCollection.Any())
                        {
                            if (allResIds == null)
                            {
                                allResIds = pijCollection.Select(x => x.ObjectId).ToList();
                            }
                            else
                            {
                                allResIds = allResIds.Intersect(pijCollection.Select(x => x.ObjectId)).ToList();
                            }
                        }
                    }
                }

                // Only the first candidate is checked. A name mismatch falls through to the matter
                // search.
                if (allResIds != null && allResIds.Any())
                {
                    var first = allResIds.First();
                    actor = Singleton<ActorCreator>.Instance.Create(first, context) as PhysicalActor;
                    if (actor != null && actor.FirstName.Equals(data.FirstName, StringComparison.OrdinalIgnoreCase) &&
                        actor.LastName.Equals(data.LastName, StringComparison.OrdinalIgnoreCase))
                    {
                        return actor;
                    }
                }
            }
            
            // The matter search needs a resolved role; without one the method returns null here.
            if (matter != null && matter.Intervenors != null && matter.Intervenors.Any() && intervenorRole != null)
            {
                // 1. search for corresponding role type
                if (intervenorRole.Definition.SystemId == ClassificationSystemIds.IntervenorRole)
                {
                    var inter = matter.Intervenors.FirstOrDefault(x => (x.Actor is PhysicalActor) &&
                        x.Actor.CastTo<PhysicalActor>().LastName.Equals(data.LastName) &&
                        x.Actor.CastTo<PhysicalActor>().FirstName.Equals(data.FirstName) &&
                        x.Classifications.Select(y => y.ClassificationItemId).Contains(intervenorRole.Id));
                    if (inter != null)
                    {
                        // found!
                        return inter.Actor.CastTo<PhysicalActor>();
                    }
                }
                else if (lastIntervenor != null)
                {
                    // look for relation
                    Intervenor relatedInterv = matter.Intervenors.FirstOrDefault(x => x.Actor.DisplayName.Equals(lastIntervenor.Actor.DisplayName) &&
                    x.Classifications.Select(y => y.ClassificationItemId).Contains(lastIntervenor.RoleId));
                    if (relatedInterv != null)
                    {
                        IntervenorRelation actorRelation = relatedInterv.Relations.FirstOrDefault(x => x.RelatedTo is PhysicalActor &&
                             x.RelatedTo.CastTo<PhysicalActor>().LastName.Equals(data.LastName) &&
                             x.RelatedTo.CastTo<PhysicalActor>().FirstName.Equals(data.FirstName) &&
                             x.RelationId == intervenorRole.Id);
                        if (actorRelation != null)
                        {
                            // found!
                            return actorRelation.RelatedTo.CastTo<PhysicalActor>();
                        }
                    }
                }
            }



            return null;
        }

        /// <summary>
        /// Moral counterpart of FindPhysicalExistingActor: no PIJ step, and CompanyName takes the
        /// place of first and last names. Case is ignored only in the id-based name check, not in
        /// the matter search.
        /// </summary>
        private static MoralActor FindMoralExistingActor(FormActorData data, Context context, Matter matter, ClassificationItem intervenorRole, Intervenor lastIntervenor)
        {
            MoralActor actor = null;
            if (data.Identifications.Values.Any(x => !string.IsNullOrEmpty(x)))
            {
                IEnumerable<int> allResIds = null;
                foreach (var idNum in data.Identifications.Where(x => !string.IsNullOrEmpty(x.Value)))
                {
                    var idDesc = GetIdNumberDescriptor(idNum.Key, ClassIds.Get(typeof(MoralActor)), typeof(MoralActorIdNumbersSystemIds), context);
                    if (idDesc != null)
                    {
                        var pijCollection = new IdNumberCollection(context);
                        Criteria criteria = new Criteria();
                        criteria.Add(new Criterion(BusinessEntity.IdNumber, IdNumberAttributes.DescriptorId, idDesc.Id, Criterion.Operators.Equal));
                        criteria.Add(new Criterion(BusinessEntity.IdNumber, IdNumberAttributes.ObjectClassId, ClassIds.Get(typeof(MoralActor)), Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                        criteria.Add(new Criterion(BusinessEntity.IdNumber, IdNumberAttributes.Value, idNum.Value, Criterion.Operators.EqualIgnoreCase), Criteria.LogicalOperartors.And);
                        pijCollection.Load(criteria, 0u, 0u);
                        if (pijCollection.Any())
                        {
                            if (allResIds == null)
                            {
                                allResIds = pijCollection.Select(x => x.ObjectId).ToList();
                            }
                            else
                            {
                                allResIds = allResIds.Intersect(pijCollection.Select(x => x.ObjectId)).ToList();
                            }
                        }
                    }
                }

                if (allResIds != null && allResIds.Any())
                {
                    var first = allResIds.First();
                    actor = Singleton<ActorCreator>.Instance.Create(first, context) as MoralActor;
                    if (actor != null && actor.Name.Equals(data.CompanyName, StringComparison.OrdinalIgnoreCase))
                    {
                        return actor;
                    }
                }
            }

            if (matter != null && matter.Intervenors != null && matter.Intervenors.Any() && intervenorRole != null)
            {
                // 1. search for corresponding role type
                if (intervenorRole.Definition.SystemId == ClassificationSystemIds.IntervenorRole)
                {
                    var inter = matter.Intervenors.FirstOrDefault(x => (x.Actor is MoralActor) &&
                        x.Actor.CastTo<MoralActor>().Name.Equals(data.CompanyName) &&
                        x.Classifications.Select(y => y.ClassificationItemId).Contains(intervenorRole.Id));
                    if (inter != null)
                    {
                        // found!
                        return inter.Actor.CastTo<MoralActor>();
                    }
                }
                else if (lastIntervenor != null)
                {
                    // look for relation
                    Intervenor relatedInterv = matter.Intervenors.FirstOrDefault(x => x.Actor.DisplayName.Equals(lastIntervenor.Actor.DisplayName) &&
                    x.Classifications.Select(y => y.ClassificationItemId).Contains(lastIntervenor.RoleId));
                    if (relatedInterv != null)
                    {
                        IntervenorRelation actorRelation = relatedInterv.Relations.FirstOrDefault(x => x.RelatedTo is MoralActor &&
                             x.RelatedTo.CastTo<MoralActor>().Name.Equals(data.CompanyName) &&
                             x.RelationId == intervenorRole.Id);
                        if (actorRelation != null)
                        {
                            // found!
                            return actorRelation.RelatedTo.CastTo<MoralActor>();
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Resolves an identification key to a descriptor of the given class. A numeric key is a
        /// system id and returns that match or null with no further tries. Otherwise it is tried as
        /// a public static field name of idNumberSystemIdsClass, ignoring case, and then as any
        /// description value, ignoring case. Example: "12" looks only for system id 12.
        /// </summary>
        private static IdNumberDescriptor GetIdNumberDescriptor(string key, int classId, Type idNumberSystemIdsClass, Context context)
        {
            var idTypes = IdNumberDescriptorCollection.Get(classId, context);
            int systemId = 0;
            if (int.TryParse(key, out systemId))
            {
                return idTypes.FirstOrDefault(x => x.SystemId == systemId);
            }

            try
            {
                var prop = idNumberSystemIdsClass.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public).FirstOrDefault(x => x.Name.Equals(key, StringComparison.OrdinalIgnoreCase));
                if (prop != null)
                {
                    // A field whose value is not an int gives null and falls through to the
                    // description search. An int field with no matching descriptor returns null
                    // without that search.
                    var val = prop.GetValue(null) as int?;
                    if (val.HasValue)
                    {
                        return idTypes.FirstOrDefault(x => x.SystemId == val);
                    }
                }
            }
            catch
            {
            }

            var desc = idTypes.FirstOrDefault(x => x.Description.Values.Any(y => key.Equals(y.Value, StringComparison.OrdinalIgnoreCase)));
            if (desc != null)
            {
                return desc;
            }

            return null;
        }
        #endregion
    }
}
