/*
 * Builds, creates and fills in matters and their intervenors, and derives search criteria for
 * finding matters. Creation runs through CreateMatter, which picks the matter subclass from the
 * type's system id and then, for every type except the corporate book, calls SetNewMatter to apply
 * defaults (state, metadata, info bureau, language, pricing mode). The employee helpers reuse an
 * existing employee matter or create one through that path, then assign a number that is not yet
 * in use before saving. The AddIntervenor overloads attach an actor to a matter under a role,
 * optionally reusing the actor's existing intervenor, and GetDefaultLanguage reads those
 * intervenors to choose a language. The criteria builders turn search words, filters and a
 * matter's number and description into Criteria trees for the filter engine.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.BusinessTools
{
    public partial class BTMatter
    {
        /// <summary>
        /// Returns null instead of an empty Criteria when there are no usable words, no filters and
        /// no additional criteria, so callers must handle a null result. Each search word becomes
        /// its own sub-group, added to the result without an explicit operator, so the groups are
        /// combined by the Criteria default.
        /// </summary>
        public static OBVATO.Core.Filter.Criteria BuildCorpoMatterReportCriteria(OBVATO.Core.DataObjects.Context context, string[] searchWords, OBVATO.Core.Filter.FilterCollection filters, OBVATO.Core.Filter.ICriteria additionalCritria)
        {
            OBVATO.Core.Filter.Criteria returnCriteria = new OBVATO.Core.Filter.Criteria();
            // This is only a null check on the array; an empty array simply yields no word groups.
            if (searchWords?.AsEnumerable() != null)
            {
                // Blank and whitespace-only words are skipped, so an input such as { "", "  " }
                // adds nothing.
                foreach (var word in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    var wordCriteria = new OBVATO.Core.Filter.Criteria();
                    // Within one word's group, a matter matches if its indexed search string is
                    // similar to the word, or (next line) if one of its intervenor actors matches
                    // the same word.
                    wordCriteria.Add(new OBVATO.Core.Filter.Criterion(OBVATO.Core.DataObjects.IndexedDataEntity.Matter, OBVATO.Core.DataObjects.StandardIndexedAttributes.SearchString, word, OBVATO.Core.Filter.Criterion.Operators.Similar));
                    wordCriteria.Add(GetMatterIntervenorActorSearchStringCriteria(context, word), OBVATO.Core.Filter.Criteria.LogicalOperartors.Or);
                    returnCriteria.Add(wordCriteria);
                }
            }
            if (filters != null)
            {
                returnCriteria.Add(filters.ToCriteria());
            }
            if (additionalCritria != null)
            {
                returnCriteria.Add(additionalCritria);
            }
            return returnCriteria.IsEmpty ? null : returnCriteria;
        }

        /// <summary>
        /// Looks up the employee's matter by actor id and creates one only when none exists. In
        /// both cases the employee's Start and End are copied onto the matter, but nothing is saved
        /// here; the overload with the Status result numbers and saves it.
        /// </summary>
        public static OBVATO.Core.DataObjects.EmployeeMatter CreateOrGetEmployeeMatter(OBVATO.Core.DataObjects.Employee employee)
        {
            var context = employee.Context;
            OBVATO.Core.DataObjects.EmployeeMatter matter = BTEmployee.GetEmployeeMatter(employee.ActorId, context);

            if (matter == null)
            {
                // Uses the same system id that CreateMatter maps to EmployeeMatter, and loads all
                // items so the type is found even when the narrower item list would omit it.
                OBVATO.Core.DataObjects.ClassificationItem itemType = GetMatterTypeFromSystemId(18, context, true);
                if (itemType == null)
                    throw new Exception(CoreStrings.EmployeeMatterTypeNotFound);

                matter = CreateMatter(itemType, context) as OBVATO.Core.DataObjects.EmployeeMatter;

                // Links the new matter to its employee; only new matters get this, since an
                // existing matter was found by this same actor id.
                matter.EmployeeActorId = employee.ActorId;

                // Langue du répertoire par défaut
                if (employee.Actor.Language != null)
                    matter.Language = employee.Actor.Language;

                // Overrides the default info bureau that SetNewMatter assigned with the employee's
                // own bureau.
                matter.InfoBureauId = employee.InfoBureauId;
            }

            // Ne pas tenir propre du numéro et nom de matière pour les employés
            matter.Start = employee.Start;
            matter.End = employee.End;

            return matter;
        }

        /// <summary>
        /// Returns InvalidObject, with a validation message on "Number", when no free number can be
        /// obtained; otherwise returns the status of Save. A matter that already has a number keeps
        /// it and is saved without a uniqueness check.
        /// </summary>
        public static OBVATO.Core.DataObjects.Status CreateOrGetEmployeeMatter(OBVATO.Core.DataObjects.Employee employee, out OBVATO.Core.DataObjects.EmployeeMatter matter)
        {
            var context = employee.Context;

            matter = CreateOrGetEmployeeMatter(employee);

            if (string.IsNullOrEmpty(matter.Number))
            {
                bool isExistMatterNumber = true;
                string oldNumber = null;
                // Draws numbers until one is free or SetNextNumber stops producing a new value.
                // Trace: the number starts empty, the first draw gives A; if A is used and differs
                // from the previous value the loop draws again; if the next draw returns A again,
                // the loop ends with isExistMatterNumber still true.
                do
                {
                    oldNumber = matter.Number;
                    matter.SetNextNumber();
                    // The matter's own id is passed so its current record is not counted as a
                    // conflicting use of the number.
                    isExistMatterNumber = IsUsedMatterNumber(matter.Id, matter.Number, context);
                } while (isExistMatterNumber && oldNumber != matter.Number);

                if (isExistMatterNumber)
                {
                    matter.ValidationManager.SetErrorMessage("Number", CoreStrings.ErrorExistMatterNumber);
                    return OBVATO.Core.DataObjects.Status.InvalidObject;
                }
            }
            // Disables the obligatory classification rule so an employee matter can be saved
            // without the classifications other matters require.
            matter.Classifications.DisableObligatoryRule = true;
            return matter.Save();
        }

        /// <summary>
        /// Maps the type's system id to a matter class: 12 to DevMatter, 16, 17 and 19 to
        /// FormMatter, 18 to EmployeeMatter, 23 to ClientMatter, any other value to the base
        /// Matter. Only the corporate book path (10) uses the actor argument.
        /// </summary>
        public static OBVATO.Core.DataObjects.Matter CreateMatter(OBVATO.Core.DataObjects.ClassificationItem matterType, OBVATO.Core.DataObjects.Context context, OBVATO.Core.DataObjects.Actor actor = null)
        {
            var typeSystemId = GetMatterTypeSystemId(matterType);
            OBVATO.Core.DataObjects.Matter matter = null;

            switch (typeSystemId)
            {
                case 10:
                    // The corporate book factory receives the type and actor itself, and
                    // SetNewMatter is skipped for it below.
                    matter = CreateCorporateBookMatter(actor, matterType, context);
                    break;
                case 12:
                    matter = new OBVATO.Core.DataObjects.DevMatter(context);
                    break;
                case 16:
                case 17:
                case 19:
                    matter = new OBVATO.Core.DataObjects.FormMatter(context);
                    break;
                case 18:
                    matter = new OBVATO.Core.DataObjects.EmployeeMatter(context);
                    break;
                case 23:
                    matter = new OBVATO.Core.DataObjects.ClientMatter(context);
                    break;
                default:
                    matter = new OBVATO.Core.DataObjects.Matter(context);
                    break;
            }
            
            // Every type except the corporate book gets the standard defaults; callers that
            // downcast the result, such as the employee helper, rely on this switch returning the
            // matching subclass.
            if (typeSystemId != 10)
                SetNewMatter(matter, matterType, context);
            return matter;
        }

        /// <summary>
        /// Resolves the type with loadAllItems set to true before delegating, so types outside the
        /// default item list can still be created by system id.
        /// </summary>
        public static OBVATO.Core.DataObjects.Matter CreateMatter(int systemId, OBVATO.Core.DataObjects.Context context, OBVATO.Core.DataObjects.Actor actor = null)
        {
            return CreateMatter(GetMatterTypeFromSystemId(systemId, context, true), context, actor);
        }

        /// <summary>
        /// Applies creation defaults to a new matter. The order matters: InfoBureauRef is assigned
        /// before GetDefaultLanguage runs, because that method falls back to the bureau actor's
        /// language.
        /// </summary>
        public static void SetNewMatter(OBVATO.Core.DataObjects.Matter matter, OBVATO.Core.DataObjects.ClassificationItem type, OBVATO.Core.DataObjects.Context context)
        {
            OBVATO.Core.DataObjects.Actor user = context.GetCurrentUser();

            // This language is provisional; GetDefaultLanguage overwrites it at the end of this
            // method.
            if (user != null)
                matter.Language = user.Language;

            matter.MatterTypeId = type.Id;

            // Valeur par défaut sur l'état de la matière
            var matterState = BTClassification.GetClassificationDef(context, OBVATO.Classes.ClassificationSystemIds.MatterStatus, false).Items.FirstOrDefault(x => x.SystemId == 1);
            if (matterState != null)
                matter.MatterStateClassificationId = matterState.Id;

            // Metadata is created from the type's system id, not its item id, so types sharing a
            // system id get the same metadata layout.
            matter.MatterTypeMetaData = CreateMetaData(GetMatterTypeSystemId(type), context);
            matter.InfoBureauRef = BTInfoBureau.GetDefaultInfoBureau(context);

            // Enregistre les données sur les paramètres sur l'objet 
            matter.MatterParameterMetaData = CreateParametersMetaData(context);

            // Définir la langue
            matter.Language = GetDefaultLanguage(matter);

            // Every matter created through this path starts with the hourly rate pricing mode.
            matter.PricingModeSystemId = OBVATO.Classes.PricingModeIds.HourlyRate;
        }

        /// <summary>
        /// Returns the first matter type item with that system id, or null when none matches.
        /// </summary>
        public static OBVATO.Core.DataObjects.ClassificationItem GetMatterTypeFromSystemId(int systemId, OBVATO.Core.DataObjects.Context context, bool loadAllItems = false)
        {
            return BTClassification.GetClassificationDef(context, OBVATO.Classes.ClassificationSystemIds.MatterTypes, loadAllItems).Items.FirstOrDefault(x => x.SystemId == systemId);
        }

        /// <summary>
        /// Returns items whose own system id matches and items based on that system id, sorted by
        /// descending SystemId; the sort decides which item GetMatterTypeClassificationItemIds
        /// treats as first.
        /// </summary>
        public static List<OBVATO.Core.DataObjects.ClassificationItem> GetMatterTypesFromSystemId(int systemId, OBVATO.Core.DataObjects.Context context, bool loadAllItems = false)
        {
            return BTClassification.GetClassificationDef(context, OBVATO.Classes.ClassificationSystemIds.MatterTypes, loadAllItems).Items.Where(x => x.SystemId == systemId || x.BasedOnSystemId == systemId).OrderByDescending(x => x.SystemId).ToList();
        }

        /// <summary>
        /// Collects ids of the matching matter type items and, unless loadChildren is false, the
        /// ids of all children of the first item in the sorted list. With no matching item it
        /// returns an empty sequence.
        /// </summary>
        public static IEnumerable<int> GetMatterTypeClassificationItemIds(int systemId, OBVATO.Core.DataObjects.Context context, bool loadAllItems = false, bool onlySystemId = false, bool loadChildren = true)
        {
            var originalclassificationItem = GetMatterTypesFromSystemId(systemId, context, loadAllItems);
            // onlySystemId keeps the types of that system id itself, not the ones based on it.
            if (onlySystemId && originalclassificationItem != null)
                originalclassificationItem = originalclassificationItem.Where(x => x.SystemId == systemId).ToList();
            if (originalclassificationItem != null && originalclassificationItem.Any() && !loadChildren)
                return originalclassificationItem.Select(x => x.Id).ToArray();
            if (originalclassificationItem != null && originalclassificationItem.Any())
            {
                // Children are loaded only for the first item, so children of other matching types
                // are not included. The result is a lazy concatenation evaluated when enumerated.
                return originalclassificationItem.Select(x => x.Id).ToArray().Concat(BTClassification.GetAllClassItemChilds(originalclassificationItem.First().Id, context));
            }

            return new int[] { };
        }

        /// <summary>
        /// Picks the language in this order: with neither a client nor a supplier intervenor, the
        /// current user's language; with a client, the language of the client's own client matter,
        /// or else the client actor's language; otherwise the supplier actor's language. Whenever
        /// that gives null, the info bureau actor's language is used, so InfoBureauRef must be set.
        /// </summary>
        public static OBVATO.Core.DataObjects.JCLanguage GetDefaultLanguage(OBVATO.Core.DataObjects.Matter matter)
        {
            OBVATO.Core.DataObjects.JCLanguage defaultLanguage = null;
            var context = matter.Context;
            // Only the first intervenor holding the supplier role is considered.
            var supplier = matter.Intervenors.FirstOrDefault(x => x.HasRole(OBVATO.Classes.IntervenorRoleSystemIds.Supplier));
            var client = BTIntervenor.GetClient(matter);
            if (client == null && supplier == null)
            {
                // Pour les matière de type dossiers client, on met la langue de l'utilisateur en langue par défaut
                var currentUser = context.GetCurrentUser();
                if (currentUser != null)
                    defaultLanguage = currentUser.Language;
            }
            else if (client != null)
            {
                // A client's client matter language takes precedence over the client actor's
                // language.
                var clientMatter = BTClient.GetClientMatter(client.ActorId, context);
                if (clientMatter != null)
                    defaultLanguage = clientMatter.Language;
                else
                    defaultLanguage = client.Actor.Language;
            }
            else
            {
                defaultLanguage = supplier.Actor.Language;
            }
            if (defaultLanguage == null)
            {
                defaultLanguage = matter.InfoBureauRef.ActorRef.Language;
            }
            return defaultLanguage;
        }

        /// <summary>
        /// Returns the matter's intervenors holding any of the given roles, in the order of the
        /// role ids passed. An intervenor holding two requested roles appears twice; an empty or
        /// null list gives an empty result.
        /// </summary>
        public static IList<OBVATO.Core.DataObjects.Intervenor> GetIntervenorFromMatterBySystemId(OBVATO.Core.DataObjects.Matter matter, params int[] intervenorRoleSystemIds)
        {
            List<OBVATO.Core.DataObjects.Intervenor> intervenors = new List<OBVATO.Core.DataObjects.Intervenor>();

            if (intervenorRoleSystemIds == null || intervenorRoleSystemIds.Length == 0)
                return intervenors;

            foreach (var id in intervenorRoleSystemIds)
            {
                intervenors.AddRange(matter.Intervenors.Where(x => x.HasRole(id)));
            }

            return intervenors;
        }

        /// <summary>
        /// Creates or completes a corporate book matter for the client, adds the client as a Client
        /// intervenor, and sets the matter language from the client. Unlike CreateMatter, the type
        /// is looked up without loading all items.
        /// </summary>
        public static OBVATO.Core.DataObjects.CorporateBookMatter CreateMatterFromIncorporation(OBVATO.Core.DataObjects.MoralActor client, OBVATO.Core.DataObjects.Context context, OBVATO.Core.DataObjects.CorporateBookMatter matter = null)
        {
            matter = CreateCorporateBookMatter(client, GetMatterTypeFromSystemId(10, context), context, matter);
            BTMatter.AddIntervenor(matter, client, OBVATO.Classes.IntervenorRoleSystemIds.Client);
            matter.Language = client.Language;
            return matter;
        }

        /// <summary>
        /// Ajoute un intervenant à un Matter si il n'y est pas présent déjà présent
        /// </summary>
        /// <param name="matter">Le Matter à intervenant est ajouté</param>
        /// <param name="actor">L'acteur qui jouera le rôle d'intervenant</param>
        /// <param name="roleSystemId">Le rôle de l'intervenant</param>
        /// <returns>True si ajouté avec succès, false sinon</returns>
        public static bool AddIntervenor(OBVATO.Core.DataObjects.Matter matter, OBVATO.Core.DataObjects.Actor actor, int roleSystemId, bool useExistingIntervenor = false)
        {
            bool added = false;

            try
            {
                OBVATO.Core.DataObjects.Intervenor intervenor = null;

                // Reuse matches on actor id only, so the existing intervenor gains the new role
                // instead of a second intervenor being created for the same actor.
                if (useExistingIntervenor)
                    intervenor = matter.Intervenors.FirstOrDefault(x => x.ActorId == actor.Id);

                if (intervenor == null)
                    intervenor = new OBVATO.Core.DataObjects.Intervenor(matter.Context) { Actor = actor };

                if (!intervenor.Classifications.Any(x => x.ClassificationItem.SystemId == roleSystemId))
                {
                    OBVATO.Core.DataObjects.ClassificationItem role = BTClassification.GetClassificationDef(matter.Context, OBVATO.Classes.ClassificationSystemIds.IntervenorRole).Items.FirstOrDefault(x => x.SystemId == roleSystemId);

                    // Returns before anything is attached, so an unknown role leaves the matter
                    // unchanged.
                    if (role == null)
                        return false;

                    var roleLink = new OBVATO.Core.DataObjects.ClassificationItemLink(matter.Context);

                    roleLink.ClassificationItem = role;
                    // The link is tagged with the intervenor's class id so the classification is
                    // associated with intervenor objects.
                    roleLink.ObjectClassId = intervenor.ClassId;

                    intervenor.Classifications.Add(roleLink);

                    // The intervenor is added to the matter only when a role link was added; the
                    // intervenor is linked to the matter before being added to its collection.
                    intervenor.Matter = matter;
                    matter.Intervenors.Add(intervenor);

                    added = true;
                }
                else
                {
                    added = true;
                }
            }
            catch (Exception e)
            {
            }

            return added;
        }

        /// <summary>
        /// Ajoute un intervenant à un Matter si il n'y est pas présent déjà présent
        /// </summary>
        /// <param name="matter">Le Matter à intervenant est ajouté</param>
        /// <param name="actor">L'acteur qui jouera le rôle d'intervenant</param>
        /// <param name="roleSystemId">Le rôle de l'intervenant</param>
        /// <returns>True si ajouté avec succès, false sinon</returns>
        public static bool AddIntervenor(OBVATO.Core.DataObjects.Matter matter, OBVATO.Core.DataObjects.Actor actor, OBVATO.Core.DataObjects.ClassificationItem roleClassification, bool useExistingIntervenor = false, string referenceNumber = null)
        {
            OBVATO.Core.DataObjects.Intervenor intervenor = null;
            return AddIntervenor(matter, actor, roleClassification, out intervenor, useExistingIntervenor, referenceNumber);
        }

        /// <summary>
        /// Ajoute un intervenant à un Matter si il n'y est pas présent déjà présent
        /// </summary>
        /// <param name="matter">Le Matter à intervenant est ajouté</param>
        /// <param name="actor">L'acteur qui jouera le rôle d'intervenant</param>
        /// <param name="roleSystemId">Le rôle de l'intervenant</param>
        /// <returns>True si ajouté avec succès, false sinon</returns>
        public static bool AddIntervenor(OBVATO.Core.DataObjects.Matter matter, OBVATO.Core.DataObjects.Actor actor, OBVATO.Core.DataObjects.ClassificationItem roleClassification, out OBVATO.Core.DataObjects.Intervenor intervenor, bool useExistingIntervenor = false, string referenceNumber = null)
        {
            bool added = false;
            intervenor = null;

            try
            {
                if (useExistingIntervenor && !BTIntervenor.IsIntervenorReferencePersonRole(roleClassification, matter.MatterTypeSystemId))
                    intervenor = matter.Intervenors.FirstOrDefault(x => x.ActorId == actor.Id && !BTIntervenor.IsIntervenorReferencePersonRole(x.Role, matter.MatterTypeSystemId)); 

                if (intervenor == null)
                    intervenor = new OBVATO.Core.DataObjects.Intervenor(matter.Context) { Actor = actor };

                if (!intervenor.Classifications.Any(x => x.ClassificationItem.Id == roleClassification.Id))
                {
                    var roleLinkItem = new OBVATO.Core.DataObjects.ClassificationItemLink(matter.Context);

                    roleLinkItem.ClassificationItem = roleClassification;
                    roleLinkItem.ObjectClassId = intervenor.ClassId;

                    intervenor.Classifications.Add(roleLinkItem);

                    intervenor.Matter = matter;
                    matter.Intervenors.Add(intervenor);

                    added = true;
                }
                else
                {
                    added = true;
                }

                // Assigned whether or not a role was added, so calling with the default null
                // clears the reference number of a reused intervenor.
                intervenor.ReferenceNumber = referenceNumber;
            }
            catch (Exception e)
            {
            }

            return added;
        }

        /// <summary>
        /// Builds the role item from its id and returns the intervenor, whether newly added or
        /// already holding the role, or null when an exception occurs.
        /// </summary>
        public static OBVATO.Core.DataObjects.Intervenor AddIntervenorWithRoleItemId(OBVATO.Core.DataObjects.Matter matter, OBVATO.Core.DataObjects.Actor actor, int roleClassificationId, bool useExistingIntervenor = false)
        {
            OBVATO.Core.DataObjects.Intervenor intervenor = null;

            try
            {
                var roleClassification = OBVATO.Utilities.Singleton<OBVATO.Core.DataObjects.ClassificationItemCreator>.Instance.Create(roleClassificationId, matter.Context);

                if (useExistingIntervenor && !BTIntervenor.IsIntervenorReferencePersonRole(roleClassification, matter.MatterTypeSystemId))
                    intervenor = matter.Intervenors.FirstOrDefault(x => x.ActorId == actor.Id && !BTIntervenor.IsIntervenorReferencePersonRole(x.Role, matter.MatterTypeSystemId));

                if (intervenor == null)
                    intervenor = new OBVATO.Core.DataObjects.Intervenor(matter.Context) { Actor = actor };

                // The link stores only the item id, not the item loaded above.
                if (!intervenor.Classifications.Any(x => x.ClassificationItem.Id == roleClassificationId))
                {
                    var roleLinkItem = new OBVATO.Core.DataObjects.ClassificationItemLink(matter.Context);

                    roleLinkItem.ClassificationItemId = roleClassificationId;
                    roleLinkItem.ObjectClassId = intervenor.ClassId;

                    intervenor.Classifications.Add(roleLinkItem);

                    intervenor.Matter = matter;
                    matter.Intervenors.Add(intervenor);
                }
            }
            catch (Exception e)
            {
                return null;
            }

            return intervenor;
        }

        /// <summary>
        /// Example: number "1001", sanitized description "Lease" and court number "C-7" give "1001
        /// - Lease - C-7"; with no court number the result is "1001 - Lease".
        /// </summary>
        public static string GetMatterDisplayDescription(OBVATO.Core.DataObjects.Matter matter)
        {
            // Ajoute le numéro de dossier de la court s'il existe

            if (!string.IsNullOrEmpty(GetMatterCourtNumber(matter)))
                return matter.Number + " - " + matter.DescriptionSanitized + " - " + GetMatterCourtNumber(matter);
            else
                return matter.Number + " - " + matter.DescriptionSanitized;
        }

        public static OBVATO.Core.Filter.ICriteria BuildSimilarMatterCriteria(OBVATO.Core.DataObjects.Matter matter)
        {
            return BuildSimilarMatterCriteria(matter.Number, matter.Description);
        }

        /// <summary>
        /// Builds an all-OR criteria: the description is split on spaces, commas, periods and
        /// apostrophes, each piece becomes a Like match on the search string, and the number is
        /// added as a Like match on the number attribute. Example: "North Bay, lease." gives
        /// "North", "Bay" and "lease", so a matter matches if its search string is like any of
        /// those or its number is like the given number.
        /// </summary>
        public static OBVATO.Core.Filter.ICriteria BuildSimilarMatterCriteria(string number, string description)
        {
            OBVATO.Core.Filter.Criteria criteria = new OBVATO.Core.Filter.Criteria();

            char[] delimiterChars = { ' ', ',', '.', '\'' };

            OBVATO.Core.Filter.Criteria descriptionCriteria = new OBVATO.Core.Filter.Criteria();

            if (!string.IsNullOrEmpty(description))
            {
                foreach (var word in description.Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries))
                {
                    descriptionCriteria.Add(new OBVATO.Core.Filter.Criterion(OBVATO.Core.DataObjects.IndexedDataEntity.Matter, OBVATO.Core.DataObjects.StandardIndexedAttributes.SearchString, word, OBVATO.Core.Filter.Criterion.Operators.Like), OBVATO.Core.Filter.Criteria.LogicalOperartors.Or);
                }
                // The description group is added only when splitting left at least one word, so a
                // description of only delimiters adds no empty group.
                if (descriptionCriteria.Count > 0)
                    criteria.Add(descriptionCriteria, OBVATO.Core.Filter.Criteria.LogicalOperartors.Or);
            }

            // The number criterion is always added, even when number is null or empty.
            criteria.Add(new OBVATO.Core.Filter.Criterion(OBVATO.Core.DataObjects.IndexedDataEntity.Matter, OBVATO.Core.DataObjects.IndexedMatterAttributes.Number, number, OBVATO.Core.Filter.Criterion.Operators.Like), OBVATO.Core.Filter.Criteria.LogicalOperartors.Or);

            return criteria;
        }

        /// <summary>
        /// Vérifie si une matière peut être supprimée. En disant dans quel cas on ne peut pas et sinon, 
        /// le message indique combien de facture sont liée à la matière
        /// </summary>
        /// <param name="matterId">Identifiant de la matière à vérifier</param>
        public static bool CanDeleteMatter(int matterId, OBVATO.Core.DataObjects.Context context, out string whyMsg)
        {
            return CanDeleteMatter(OBVATO.Utilities.Singleton<OBVATO.Core.DataObjects.MatterCreator>.Instance.Create(matterId, context), out whyMsg);
        }
    }
}
