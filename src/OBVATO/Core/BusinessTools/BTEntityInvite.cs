/*
 * Serves the entity-invite report list and imports invitations from a CSV file. BuildCriteria is
 * the shared step: count, load, index lookup and filter sync all pass their search words, filters
 * and extra criteria through it, so they see the same rows. Each search word is matched against
 * the actor name, the actor roles (through a raw SQL fragment from GetActorRoleSearchLitteral),
 * the invite email and the entity key. ImportCSV walks the file row by row: it finds or creates a
 * physical actor, adds it as an intervenor of the matter, and creates at most one invite per
 * matter and actor. GetAcademyUrl builds a login address from an actor's names, title and email.
 */
using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.Utils;
using Newtonsoft.Json;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Generic;

namespace OBVATO.Core.BusinessTools
{
    public static class BTEntityInvite
    {
        public static long CountEntityInviteReport(Context context, string[] searchWords = null,
                                                        FilterCollection filters = null, ICriteria additionalCriteria = null)
        {
            EntityInviteReport eir = new EntityInviteReport(context);
            // Uses the same BuildCriteria step as LoadEntityInviteReport, so the count matches the
            // loaded list for the same arguments.
            var criteria = BuildCriteria(context, searchWords, filters, additionalCriteria);
            return eir.QueryCount(criteria);
        }

        public static EntityInviteReport LoadEntityInviteReport(Context context,
                                                    SortDescriptor sortDescriptor = null, string[] searchWords = null,
                                                    FilterCollection filters = null, ICriteria additionalCriteria = null,
                                                    Enum[] attributes = null, int limit = 0, int offset = 0)
        {
            EntityInviteReport eir = new EntityInviteReport(context);
            var criteria = BuildCriteria(context, searchWords, filters, additionalCriteria);

            eir.SortDescriptor = sortDescriptor;
            Status status = Status.Success;
            // When attributes are given, only those columns are queried; otherwise the full report
            // is loaded. Both calls take offset before limit.
            if (attributes != null)
            {
                status = eir.Query(attributes, criteria, offset, limit);
            }
            else
            {
                status = eir.Load(criteria, offset, limit);
            }

            // Callers get null instead of a status, so a null result is the only sign that the
            // query failed.
            if (status != Status.Success)
            {
                eir = null;
            }

            return eir;
        }

        public static List<int> GetEntityInviteReportIndexes(Context context, ICriteria selectionCriteria,
                                                                SortDescriptor sortDescriptor = null, string[] searchWords = null,
                                                                FilterCollection filters = null, ICriteria additionalCriteria = null,
                                                                Enum idAttribute = null)
        {
            EntityInviteReport eir = new EntityInviteReport(context);
            var criteria = BuildCriteria(context, searchWords, filters, additionalCriteria);

            // The sort descriptor is set on the report before GetIndexes runs. The selection
            // criteria are passed separately from the list criteria built from search words and
            // filters.
            eir.SortDescriptor = sortDescriptor;
            return eir.GetIndexes(selectionCriteria, criteria);
        }

        public static string GetAcademyUrl(Actor actor, string loginEmail, string entityKey)
        {
            var url = "";

            // Only a physical actor yields an address; any other actor, or a null actor, gives an
            // empty string.
            if (actor is PhysicalActor)
            {
                var physicalActor = actor as PhysicalActor;
                // Each null value becomes a single space before escaping, so every parameter is
                // present: a missing last name is sent as %20.
                url = String.Format("https://guide.academy.example/academie/je/jelogin.php?entity={0}&firstname={1}&lastname={2}&title={3}&email={4}",
                            Uri.EscapeDataString(entityKey ?? " "),
                            Uri.EscapeDataString(physicalActor.FirstName ?? " "),
                            Uri.EscapeDataString(physicalActor.LastName ?? " "),
                            Uri.EscapeDataString(physicalActor.Title?.Value ?? " "),
                            Uri.EscapeDataString(loginEmail ?? " "));
            }
            return url;
        }

        public static void SyncFilters(Context context, FilterCollection filters,
                                        string[] searchWords = null, ICriteria additionalCriteria = null,
                                        bool syncWithSearchWordsOnly = true)
        {
            // Nothing is synced unless the permission manager says this context could have read
            // access to invites.
            if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(EntityInvite), BTFeaturePermission.Actions.Read, context))
            {
                DAEntityInviteReport da = new DAEntityInviteReport(context.Storage);
                // With syncWithSearchWordsOnly true (the default), the filters are left out of the
                // criteria, so the sync sees rows narrowed only by search words and additional
                // criteria. The same filter collection is still passed to BTFilter.SyncFilters.
                var criteria = BuildCriteria(context, searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria);

                BTFilter.SyncFilters(da, criteria, filters, context);
            }
        }

        public static Criteria BuildCriteria(Context context, string[] searchWords, FilterCollection filters, ICriteria additionalCritria)
        {
            Criteria criteria = new Criteria();

            if (searchWords != null)
            {
                // Blank words are skipped. Each remaining word becomes one OR group over four
                // fields, and the groups are ANDed together, so every word must match at least one
                // field: for "anna" and "smith", a row needs anna somewhere and smith somewhere.
                foreach (var searchWord in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    Criteria actorCriteria = new Criteria();
                    actorCriteria.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Name, searchWord, Criterion.Operators.Like),
                                        Criteria.LogicalOperartors.Or);
                    // This criterion has no entity or attribute; it carries the role fragment with
                    // the Literal operator.
                    actorCriteria.Add(new Criterion(null, null, GetActorRoleSearchLitteral(searchWord, context), Criterion.Operators.Literal),
                                        Criteria.LogicalOperartors.Or);
                    actorCriteria.Add(new Criterion(MatterEntity.EntityInvite, EntityInviteAttributes.Email, searchWord, Criterion.Operators.Like),
                                        Criteria.LogicalOperartors.Or);
                    actorCriteria.Add(new Criterion(MatterEntity.EntityInvite, EntityInviteAttributes.EntityKey, searchWord, Criterion.Operators.Like),
                                        Criteria.LogicalOperartors.Or);

                    criteria.Add(actorCriteria, Criteria.LogicalOperartors.And);
                }
            }

            if (filters != null)
            {
                criteria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);
            }

            if (additionalCritria != null)
            {
                criteria.Add(additionalCritria, Criteria.LogicalOperartors.And);
            }

            // An empty criteria object is turned into null, so callers pass null onward when there
            // is nothing to restrict.
            return criteria.IsEmpty ? null : criteria;
        }
        public static Litteral GetActorRoleSearchLitteral(string searchString, Context context)
        {
            DbStorage storage = context.Storage;
            // This report data-access object is created only to resolve the column name of the
            // matter actor's RelationIds.
            DAEntityInviteReport da = new DAEntityInviteReport(storage);
            QueryBuilder qb = storage.CreateQueryBuilder();

            // The fragment joins the RelationIds array into one comma-separated string and matches
            // it case-insensitively with ILIKE. The search word is wrapped in % wildcards, lowered
            // and unaccented, so "abc" becomes "%abc%".
            qb += "array_to_string(";
            qb += da.Column(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.RelationIds, true);
            qb += ", ', ') ";
            qb += "ILIKE lower(unaccent(" + qb.FormatParam("%" + searchString + "%") + "))";

            // Trailing semicolons are trimmed from the command text so the fragment can sit inside
            // the larger query.
            return new Litteral(qb.CommandText.TrimEnd(';'));
        }

        public static Status ImportCSV(Stream stream, Matter matter)
        {
            Status status = Status.Success;
            var context = matter.Context;
            ActorCollection actorCollection = null;
            Criteria actorCriteria = null;
            Criteria inviteCriteria = null;

            // The intervenor role item is looked up once and reused for every new intervenor the
            // import creates.
            ClassificationItem classificationItem = BTClassification.GetClassificationDef(context, ClassificationSystemIds.IntervenorRole)
                .Items
                .FirstOrDefault(x => x.SystemId == IntervenorRoleSystemIds.Intervenor);
            // Language codes read from the file are checked against the default supported
            // languages.
            JCSupportedLanguages languages = new JCSupportedLanguages();
            languages.AddDefaultLanguages();

            using (var reader = new CsvReader(stream, true, Encoding.UTF8, ';'))
            {
                var row = reader.ReadRow();
                while (row != null)
                {
                    // An empty row ends the whole import with Success, so rows after it are not
                    // read.
                    if (row.Count == 0) return Status.Success;
                    string firstname = row.Count > 0 ? row[0] : "";
                    string lastname = row.Count > 1 ? row[1] : "";
                    string email = row.Count > 2 ? row[2] : "";
                    string genderLetter = row.Count > 3 ? row[3] : "";
                    // Columns are read by position: first name, last name, email, gender letter,
                    // language. A missing language column, or a code not in the supported list,
                    // falls back to "fr"; "DE" is lowered to "de" and kept only if that code is
                    // supported.
                    string language = row.Count > 4 ? row[4].ToLower() : "fr";
                    if (!languages.Any(x => x.Code.Equals(language)))
                    {
                        language = "fr";
                    }

                    // A row with no email and no names is skipped, and the loop moves on to the
                    // next row.
                    if (string.IsNullOrWhiteSpace(email) && string.IsNullOrWhiteSpace(firstname) && string.IsNullOrWhiteSpace(lastname)) 
                    {
                        row = reader.ReadRow();
                        continue;
                    }

                    actorCollection = new ActorCollection(context);
                    actorCriteria = new Criteria();
                    // Only non-empty names go into the criteria, compared by case-insensitive
                    // equality.
                    if (!string.IsNullOrEmpty(firstname))
                    {
                        actorCriteria.Add(new Criterion(BusinessEntity.PhysicalActor, PhysicalActorAttributes.FirstName, firstname, Criterion.Operators.EqualIgnoreCase),
                                            Criteria.LogicalOperartors.And);
                    }
                    if (!string.IsNullOrEmpty(lastname))
                    {
                        actorCriteria.Add(new Criterion(BusinessEntity.PhysicalActor, PhysicalActorAttributes.LastName, lastname, Criterion.Operators.EqualIgnoreCase),
                                            Criteria.LogicalOperartors.And);
                    }
                    actorCollection.Load(actorCriteria);

                    Actor actor = null;
                    if (actorCollection.Count > 0)
                    {
                        // When the row has no email, the first loaded actor wins. With an email,
                        // the first actor holding that address (ignoring case) is taken; if none
                        // matches, a new actor is created.
                        foreach (Actor a in actorCollection)
                        {
                            if (!string.IsNullOrEmpty(email))
                            {
                                if (!a.Emails.Any(x => String.Equals(x.Address, email, StringComparison.InvariantCultureIgnoreCase)))
                                {
                                    continue;
                                }
                            }

                            actor = a;
                            break;
                        }
                    }

                    if (actor == null)
                    {
                        var pactor = new PhysicalActor(context);
                        pactor.FirstName = firstname;
                        pactor.LastName = lastname;
                        // Only an exact "X" or "F" gives a non-binary or female gender. Anything
                        // else, including "f" or an empty cell, gives Homme, and the title follows
                        // from the gender.
                        pactor.Gender = genderLetter == "X" ? Gender.NonBinaire : genderLetter == "F" ? Gender.Femme : Gender.Homme;
                        pactor.Title = BTActor.GetTitleFromGender(pactor.Gender, null, context);
                        pactor.Language = new JCLanguage(language);

                        var mail = new Email(pactor, context);
                        mail.Address = email;
                        // The email is typed as an office address and saved with the actor. A
                        // failed save stops the import and returns that status, and earlier rows
                        // stay saved.
                        mail.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(mail.ListTypeName, PhysicalActorEmailSystemIds.Office, context);

                        pactor.Emails.Add(mail);
                        status = pactor.Save();
                        if (status != Status.Success) return status;
                        actor = pactor;
                    }

                    // The matter is saved each time a new intervenor is added; a row whose actor
                    // is already an intervenor triggers no matter save.
                    var intervenor = matter.Intervenors.FirstOrDefault(x => x.ActorId == actor.Id);
                    if (intervenor == null)
                    {
                        intervenor = new Intervenor(context);
                        intervenor.Actor = actor;
                        intervenor.Matter = matter;
                        ClassificationItemLink classification = new ClassificationItemLink(context);
                        classification.ClassificationItem = classificationItem;
                        classification.ObjectClassId = intervenor.ClassId;
                        intervenor.Classifications.Add(classification);

                        matter.Intervenors.Add(intervenor);
                        status = matter.Save();
                        if (status != Status.Success) return status;
                    }

                    EntityInviteCollection inviteCollection = new EntityInviteCollection(context);
                    inviteCriteria = new Criteria();
                    inviteCriteria.Add(new Criterion(MatterEntity.EntityInvite, EntityInviteAttributes.MatterId, matter.Id),
                                        Criteria.LogicalOperartors.And);
                    inviteCriteria.Add(new Criterion(MatterEntity.EntityInvite, EntityInviteAttributes.ActorId, actor.Id),
                                        Criteria.LogicalOperartors.And);
                    inviteCollection.Load(inviteCriteria);

                    // A later row for the same matter and actor adds no second invite. The invite
                    // keeps the row's email as read, which may be empty.
                    if (inviteCollection.Count == 0)
                    {
                        var invite = new EntityInvite(context) { Matter = matter, Actor = actor, Email = email };
                        status = invite.Save();
                        if (status != Status.Success) return status;
                    }

                    row = reader.ReadRow();
                }
            }

            return status;
        }
    }
}
