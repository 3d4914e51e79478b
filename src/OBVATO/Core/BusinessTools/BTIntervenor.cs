/*
 * Answers questions about a matter's intervenors. It works out which intervenor-role
 * classification items may be offered, which of them count as reference-person roles for a matter
 * type, and who fills the client, supplier, approver or responsible slots. It also reads reference
 * numbers and relation statuses, reconciles an incoming intervenor list with a matter, and picks
 * billing addresses and emails. Reference-role decisions come from IntervenorRoleDef records held
 * in the shared JCCache under a context-scoped key. GetIntervenorRoles, GetReferencePersonRoles
 * and IsIntervenorReferencePersonRole all read that cached set. SyncSystemIntervenorRoleDefs
 * creates or widens the defaults for system roles and saves them.
 */
using OBVATO.Core.DataObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Classes;
using OBVATO.Core.MetaData;

namespace OBVATO.Core.BusinessTools
{
    /// <summary>
    /// Has no instance state and every member is static. The only shared state is the JCCache
    /// entries built by GetIntervenorRoles and GetIntervenorRoleDefs.
    /// </summary>
    public class BTIntervenor
    {
        /// <summary>
        /// Returns the selectable roles for a matter type that are not reference-person roles,
        /// ordered by PathValue. GetReferencePersonRoles covers the other side, so for one matter
        /// type the two lists do not share an item. The list is memoized, so later calls with the
        /// same type and context skip the classification query.
        /// </summary>
        public static List<ClassificationItem> GetIntervenorRoles(int MatterTypeSystemId, Context context)
        {
            // The matter type is part of the key, so types 14 and 16 are cached as separate
            // entries while repeated calls for one type reuse the same entry.
            string key = Singleton<JCCache>.Instance.ComputeKey(typeof(ClassificationItem), "GetIntervenorRoles_" + MatterTypeSystemId.ToString(), context);
            return Singleton<JCCache>.Instance.AddOrGetExisting(key, 2, () =>
            {
                List<ClassificationItem> result = new List<ClassificationItem>();

                // Items are fetched scoped by the matter-types classification and this matter
                // type. Non-selectable items are dropped. So is any item that
                // IsIntervenorReferencePersonRole accepts for this same type (isExternal left
                // false).
                result.AddRange(
                BTClassification.GetClassificationItems(
                            ClassificationSystemIds.IntervenorRole, ClassificationSystemIds.MatterTypes, MatterTypeSystemId, context)
                            .Where(x => x.IsSelectable && !IsIntervenorReferencePersonRole(x, MatterTypeSystemId))
                            .OrderBy(x => x.PathValue));

                return result;
            });
        }

        /// <summary>
        /// Loads the intervenor-relations classification definition afresh on every call, with no
        /// caching. It returns its selectable items from the recursive list, ordered by PathValue.
        /// </summary>
        public static List<ClassificationItem> GetIntervenorRelationRoles(Context Context)
        {
            List<ClassificationItem> list = new List<ClassificationItem>();

            ClassificationDef Def = new ClassificationDef(Context);
            Def.Load(new Criterion(ListEntity.ClassificationDef, ClassificationDefAttributes.SystemId, ClassificationSystemIds.IntervenorRelations, Criterion.Operators.Equal));
            // A definition with no top-level items gives an empty list rather than an error.
            if (Def.Items.Count > 0)
            {
                list.AddRange(Def.Items.GetRecursiveList().Where(x => x.IsSelectable).OrderBy(x => x.PathValue));
            }

            return list;
        }
        /// <summary>
        /// Loads the whole intervenor-role tree and keeps the selectable items that
        /// IsIntervenorReferencePersonRole accepts for matterTypeSystemId and isExternal. With the
        /// default 0, every item with any reference def is kept, whatever its matter types. It then
        /// removes the roles the current context may not assign. Where keeps the PathValue order
        /// through the final filter.
        /// </summary>
        public static List<ClassificationItem> GetReferencePersonRoles(Context context, int matterTypeSystemId = 0, bool isExternal = false)
        {
            List<ClassificationItem> list = new List<ClassificationItem>();

            ClassificationDef Def = new ClassificationDef(context);
            Def.Load(new Criterion(ListEntity.ClassificationDef, ClassificationDefAttributes.SystemId, ClassificationSystemIds.IntervenorRole, Criterion.Operators.Equal));
            if (Def.Items.Count > 0)
            {
                list.AddRange(Def.Items.GetRecursiveList().Where(x => x.IsSelectable && IsIntervenorReferencePersonRole(x, matterTypeSystemId,isExternal)).OrderBy(x => x.PathValue));
            }
            var coreModule = CoreModule.GetCoreModule(context);
            
            // This permission check is the only thing that keeps JurisMandatAssigne in the result.
            var canSetAssignee = Singleton<PermissionManager>.Instance.HasAccess(-910, 1, context);

            var canManageClients = coreModule.GetManageClients();
            var canManageSuppliers = coreModule.GetManageSuppliers();
            // Each clause removes roles only when its right is missing. Example: canManageClients
            // false and canManageSuppliers true removes Client and ClientResponsible but keeps
            // Supplier and SupplierResponsible.
            return list.Where(role => (canSetAssignee || role.SystemId != IntervenorRoleSystemIds.JurisMandatAssigne) &&
                                                            (canManageClients || (role.SystemId != IntervenorRoleSystemIds.Client && role.SystemId != IntervenorRoleSystemIds.ClientResponsible)) &&
                                                            (canManageSuppliers || (role.SystemId != IntervenorRoleSystemIds.Supplier && role.SystemId != IntervenorRoleSystemIds.SupplierResponsible))).ToList();

        }

        /// <summary>
        /// A role counts as a reference-person role when some IntervenorRoleDef for the item has
        /// IsReference set and its matter types fit. A null item, or an item from another
        /// classification, gives false.
        /// </summary>
        public static bool IsIntervenorReferencePersonRole(ClassificationItem item, int? matterTypeSystemId = null, bool isExternal = false)
        {
            if (item != null && item.Definition.SystemId == ClassificationSystemIds.IntervenorRole)
            {
                // This is the cached def set shared with every other call under the same context
                // key.
                IntervenorRoleDefCollection intervenorRoleDefs = GetIntervenorRoleDefs(item.Context);
                // With no matter type (null or 0), any reference def for the item is enough and
                // matter-type lists are ignored.
                if (!matterTypeSystemId.HasValue || matterTypeSystemId.Value == 0)
                {
                    return intervenorRoleDefs.Any(x => x.RoleClassItemId == item.Id && x.IsReference);
                }

                // A def fits when its MatterTypeSystemIds is null or empty, which means every
                // type, or when it contains the requested type.
                bool result = intervenorRoleDefs.Any(x => x.RoleClassItemId == item.Id && x.IsReference && (x.MatterTypeSystemIds == null || x.MatterTypeSystemIds.Length == 0 || x.MatterTypeSystemIds.Contains(matterTypeSystemId.Value)));

                // For matter type 14, the external-matter responsible and client roles are
                // accepted only when isExternal is true. Otherwise they are rejected even though a
                // def matched.
                if (result && matterTypeSystemId == 14 && !isExternal)
                {
                    if (item.SystemId == IntervenorRoleSystemIds.ExternalMatterResponsible
                        || item.SystemId == IntervenorRoleSystemIds.ExternalMatterClient)
                        return false;

                }

                if (!result )
                {
                    // If any def, for any role and not only this item, lists the requested type,
                    // that type counts as explicitly configured and the item gets false with no
                    // fallback. Example: if some def lists 18, an item whose def lists only -1 is
                    // not a reference role for type 18.
                    foreach (var intervernantDef in intervenorRoleDefs)
                    {
                        if (intervernantDef.MatterTypeSystemIds != null && intervernantDef.MatterTypeSystemIds.Contains(matterTypeSystemId.Value))
                        {
                            return false;
                        }
                    }

                    // Here -1 marks the default set, used only for matter types that no def names.
                    // Example: for a type no def mentions, such as 20, a def with {-1} makes the
                    // item a reference role.
                    result = intervenorRoleDefs.Any(x => x.RoleClassItemId == item.Id && x.IsReference && (x.MatterTypeSystemIds == null || x.MatterTypeSystemIds.Length == 0 || x.MatterTypeSystemIds.Contains(-1)));
                }
                return result;

            }
            return false;
        }

        


        /// <summary>
        /// Loads every intervenor row of the actor across all matters and collects the Matter of
        /// each row that is a reference person holding the Client role. A failed load gives an
        /// empty list. A matter is added once per matching row, with no de-duplication.
        /// </summary>
        public static List<Matter> GetMattersWhereActorIsClient(int actorId, Context context)
        {
            List<Matter> result = new List<Matter>();

            ClassificationItem isOriginRoleId = BTClassification.GetClassificationDef(context, ClassificationSystemIds.IntervenorRole).Items.First(x => x.SystemId == IntervenorRoleSystemIds.Client) ;

            IntervenorCollection intervenorCol = new IntervenorCollection(context);
            if (intervenorCol.Load(new Criterion(MatterEntity.Intervenor, IntervenorAttributes.ActorId, actorId, Criterion.Operators.Equal)) == Status.OK)
            {
                foreach (Intervenor item in intervenorCol)
                {
                    if (item.IsReferencePersons && item.HasRole(IntervenorRoleSystemIds.Client))
                    {
                        result.Add(item.Matter);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Same scan as GetMattersWhereActorIsClient, but for the Supplier role. It also returns an
        /// empty list on a failed load and does not de-duplicate matters.
        /// </summary>
        public static List<Matter> GetMattersWhereActorIsSupplier(int actorId, Context context)
        {
            List<Matter> result = new List<Matter>();
            ClassificationItem isOriginRoleId = BTClassification.GetClassificationDef(context, ClassificationSystemIds.IntervenorRole).Items.First(x => x.SystemId == IntervenorRoleSystemIds.Supplier);

            IntervenorCollection intervenorCol = new IntervenorCollection(context);
            if (intervenorCol.Load(new Criterion(MatterEntity.Intervenor, IntervenorAttributes.ActorId, actorId, Criterion.Operators.Equal)) == Status.OK)
            {
                foreach (Intervenor item in intervenorCol)
                {
                    if (item.IsReferencePersons && item.HasRole(IntervenorRoleSystemIds.Supplier))
                    {
                        result.Add(item.Matter);
                    }
                }
            }

            return result;
        }

        public static Intervenor GetClient(Matter matter)
        {
            return GetClient(matter.Intervenors);
        }

        /// <summary>
        /// The order of ClientsRoleIds is the priority. The first role that any qualifying
        /// intervenor holds wins, even over an intervenor listed earlier in the matter with a later
        /// role. Returns null when no role matches.
        /// </summary>
        public static Intervenor GetClient(IEnumerable<Intervenor> intervenors)
        {
            foreach (int role in IntervenorRoleSystemIds.ClientsRoleIds)
            {
                // ActorId > 0 skips intervenors with no positive actor id, so an unbound entry can
                // never be returned as the client.
                var client = intervenors.FirstOrDefault(x => x.ActorId > 0 && x.HasRole(role));

                if (client != null)
                {
                    return client;
                }
            }

            return null;
        }

        /// <summary>
        /// Unlike GetClient, this lookup and the two that follow take the first holder in
        /// collection order without any ActorId check, and give null when nobody holds the role.
        /// </summary>
        public static Intervenor GetSupplier(Matter matter)
        {
            return matter.Intervenors.FirstOrDefault(x => x.HasRole(IntervenorRoleSystemIds.Supplier));
        }
        public static Intervenor GetEmployee(Matter matter)
        {
            return matter.Intervenors.FirstOrDefault(x => x.HasRole(IntervenorRoleSystemIds.Employee));
        }

        public static Intervenor GetApprobator(Matter matter)
        {
            return matter.Intervenors.FirstOrDefault(x => x.HasRole(IntervenorRoleSystemIds.FormApprove));
        }
        /// <summary>
        /// Picks the counterpart by matter type: approver for 16, 17 and 19, employee for 18,
        /// supplier for 14, and the priority-ordered client lookup for anything else. These are the
        /// same types SyncSystemIntervenorRoleDef assigns to the form, employee and supplier roles.
        /// </summary>
        public static Intervenor GetClientOrSupplier(Matter matter)
        {
            if (matter.MatterTypeSystemId == 16 ||
                matter.MatterTypeSystemId == 17 ||
                matter.MatterTypeSystemId == 19)
            {
                return GetApprobator(matter);
            }

            if (matter.MatterTypeSystemId == 18)
            {
                return GetEmployee(matter);
            }
            if (matter.MatterTypeSystemId == 14)
            {
                return GetSupplier(matter);
            }

            return GetClient(matter);

        }

        /// <summary>
        /// This and the next two lookups return only the first holder of the role in collection
        /// order, or null. Extra holders on the same matter are ignored.
        /// </summary>
        public static Intervenor GetERD(Matter matter)
        {
            return matter.Intervenors.FirstOrDefault(x => x.HasRole(IntervenorRoleSystemIds.MatterResponsible));
        }

        public static Intervenor GetERC(Matter matter)
        {
            return matter.Intervenors.FirstOrDefault(x => x.HasRole(IntervenorRoleSystemIds.ClientResponsible));
        }
        public static Intervenor GetERS(Matter matter)
        {
            return matter.Intervenors.FirstOrDefault(x => x.HasRole(IntervenorRoleSystemIds.SupplierResponsible));
        }

        /// <summary>
        /// Filters the matter's intervenors to reference persons with a deferred LINQ Where, so the
        /// result reflects the collection when it is enumerated. A null matter, or one with no
        /// intervenors, yields an empty list.
        /// </summary>
        public static IEnumerable<Intervenor> GetReferencePersons(Matter matter)
        {
            IEnumerable<Intervenor> result = new List<Intervenor>();
            if (matter != null && matter.Intervenors.Count > 0)
            {
                result = matter.Intervenors.Where(x => x.IsReferencePersons);
            }

            return result;
        }

        /// <summary>
        /// Reads the in-memory intervenors and skips rows whose ReferenceNumber is null or empty. A
        /// missing intervenor and a missing number both give string.Empty.
        /// </summary>
        public static string GetClientIntervenorReferenceNumber(Matter matter, int clientActorId)
        {
            var clientIntervenor = matter.Intervenors.FirstOrDefault(x => x.ActorId == clientActorId && !string.IsNullOrEmpty(x.ReferenceNumber));

            if (clientIntervenor != null)
            {
                return clientIntervenor.ReferenceNumber;
            }

            return string.Empty;
        }

        /// <summary>
        /// Counterpart of GetReferencePersons. It returns the non-reference intervenors lazily, or
        /// an empty list for a null or empty matter.
        /// </summary>
        [Obsolete]
        public static IEnumerable<Intervenor> GetIntervenor(Matter matter)
        {
            IEnumerable<Intervenor> result = new List<Intervenor>();
            if (matter != null && matter.Intervenors.Count > 0)
            {
                result = matter.Intervenors.Where(x => !x.IsReferencePersons);
            }

            return result;
        }

        #region Save Intervernant

        /// <summary>
        /// Reconciles a matter's non-reference intervenors with an incoming list, matching on
        /// ActorId plus the first role's ClassificationItemId. A matched existing intervenor has
        /// its roles and relations replaced by the incoming ones. An unmatched existing one is
        /// removed, and incoming ones with no match are appended. Reference persons are not
        /// touched.
        /// </summary>
        [Obsolete]
        public static void SetIntervenorInMatter(IList<Intervenor> Intervenants, Matter Matter, Context context)
        {
            List<Intervenor> IntervenantsToDelete = new List<Intervenor>();

            foreach (Intervenor ExistingIntervenor in Matter.Intervenors.Where(x => !x.IsReferencePersons).ToList())
            {
                // First() throws when either side has no classifications, so every intervenor
                // compared here must carry at least one role.
                Intervenor intervenant = Intervenants.FirstOrDefault(x => x.ActorId == ExistingIntervenor.ActorId && x.Classifications.First().ClassificationItemId == ExistingIntervenor.Classifications.First().ClassificationItemId);
                if (intervenant == null)
                {
                    IntervenantsToDelete.Add(ExistingIntervenor);
                }
                else
                {
                    // Clearing first makes the incoming roles and relations replace the old ones
                    // instead of merging with them. The existing object is kept, so its Id is the
                    // one AddRoleToIntervenor writes into each link.
                    ExistingIntervenor.Classifications.Clear();
                    ExistingIntervenor.Relations.Clear();


                    // Every role of the incoming intervenor is copied to the existing intervenor.
                    foreach (ClassificationItemLink role in intervenant.Classifications.ToList())
                    {
                        AddRoleToIntervenor(ExistingIntervenor, role);
                    }

                    ExistingIntervenor.Relations.AddRange(intervenant.Relations);
                }
            }

            // Removal runs before the add pass. Incoming intervenors that matched are skipped
            // there because their existing counterpart is still present, so only new actor/role
            // pairs are appended.
            DeleteIntervenor(IntervenantsToDelete, Matter);

            AddIntervenorInMatter(Intervenants, Matter, context);

        }
        #endregion

        #region Intervenor Fields Menus


        /// <summary>
        /// Returns the actor ids of adverse parties, minus the ignored ids. An actor appears once
        /// per matching intervenor row, since there is no Distinct.
        /// </summary>
        public static List<int> GetAdversePartyIntervenors(Matter matter, List<int> actorIdsIgnored)
        {
            return matter.Intervenors.Where(x => x.IsAdverseParty && actorIdsIgnored.Any(y => y == x.ActorId) == false).Select(x => x.ActorId).ToList();
        }
        /// <summary>
        /// Returns the actor ids holding AuthorisedToGiveDirective, minus the ignored ids.
        /// Duplicates are kept as in GetAdversePartyIntervenors.
        /// </summary>
        public static List<int> GetAuthorizedIntervenors(Matter matter, List<int> actorIdsIgnored)
        {
            return matter.Intervenors
                .Where(x => actorIdsIgnored.Any(y => y == x.ActorId) == false && x.HasRole(IntervenorRoleSystemIds.AuthorisedToGiveDirective))
                .Select(x => x.ActorId).ToList();
        }



        /// <summary>
        /// Keeps the actors holding any of four roles (authorised to give directive, matter
        /// responsible, client responsible, client) who are not adverse parties. It compares each
        /// link's ClassificationItem.SystemId directly instead of calling HasRole.
        /// </summary>
        public static List<int> GetReportIntervenors(Matter matter, List<int> actorIdsIgnored)
        {
            return matter.Intervenors.Where(x => actorIdsIgnored.Any(y => y == x.ActorId) == false &&
                                            x.Classifications.Any(y =>
                                                y.ClassificationItem.SystemId == IntervenorRoleSystemIds.AuthorisedToGiveDirective ||
                                                y.ClassificationItem.SystemId == IntervenorRoleSystemIds.MatterResponsible ||
                                                y.ClassificationItem.SystemId == IntervenorRoleSystemIds.ClientResponsible ||
                                                y.ClassificationItem.SystemId == IntervenorRoleSystemIds.Client
                               ) && x.IsAdverseParty != true).Select(x => x.ActorId).ToList();
        }

        #endregion

        #region Reference Number
        /// <summary>
        /// Loads a fresh IntervenorCollection filtered by both actor id and matter id, instead of
        /// reading matter.Intervenors. A failed load gives an empty list.
        /// </summary>
        public static List<Intervenor> GetAllIntervenorByActorId(int actorId, Matter matter)
        {
            List<Intervenor> result = new List<Intervenor>();
            IntervenorCollection intervenants = new IntervenorCollection(matter.Context);
            Criteria cri = new Criteria();
            cri.Add(new Criterion(MatterEntity.Intervenor, IntervenorAttributes.ActorId, actorId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            cri.Add(new Criterion(MatterEntity.Intervenor, IntervenorAttributes.MatterId, matter.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

            if (intervenants.Load(cri) == Status.OK)
            {
                return intervenants.ToList();
            }

            return result;
        }

        /// <summary>
        /// Gathers the role links of every intervenor row the actor has on the matter and
        /// de-duplicates them by ClassificationItemId. It then returns each item's value text.
        /// Example: two rows that both carry the Client link produce one entry.
        /// </summary>
        public static List<string> GetAllIntervenorStatus(int actorId, Matter matter)
        {
            return matter.Intervenors.Where(x => x.ActorId == actorId).Select(x => x.Classifications)
                    .SelectMany(x => x)
                    .Distinct(new DelegateEquity<ClassificationItemLink>((x, y) => { return x.ClassificationItemId == y.ClassificationItemId; },
                                                                       x => x.ClassificationItemId))
                    .Select(x => x.ClassificationItem.Value.Value).ToList();
        }

        /// <summary>
        /// Loads relation rows whose RelatedToId is the actor and whose IntervenorId is the given
        /// intervenor. It returns their distinct role texts, de-duplicated by ClassificationItemId,
        /// or an empty list when the load fails.
        /// </summary>
        public static List<string> GetAllIntervenorRelationStatus(int actorId, int intervenorId, Context context)
        {
            List<string> result = new List<string>();

            IntervenorRelationCollection intervenants = new IntervenorRelationCollection(context);
            Criteria cri = new Criteria();
            cri.Add(new Criterion(MatterEntity.IntervenorRelation, IntervenorRelationAttributes.RelatedToId, actorId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            cri.Add(new Criterion(MatterEntity.IntervenorRelation, IntervenorRelationAttributes.IntervenorId, intervenorId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

            if (intervenants.Load(cri) == Status.OK)
            {
                return intervenants.Select(x => x.Classifications)
                        .SelectMany(x => x)
                        .Distinct(new DelegateEquity<ClassificationItemLink>((x, y) => { return x.ClassificationItemId == y.ClassificationItemId; },
                                                                           x => x.ClassificationItemId))
                        .Select(x => x.ClassificationItem.Value.Value).ToList();
            }

            return result;
        }

        /// <summary>
        /// Loads the relations of any of the given intervenor ids with an In criterion. Only one
        /// relation per RelatedToId is kept, so two intervenors related to the same actor yield a
        /// single entry.
        /// </summary>
        public static List<IntervenorRelation> GetAllIntervenorRelation(List<int> intervenorIds, Context context)
        {
            List<IntervenorRelation> result = new List<IntervenorRelation>();

            IntervenorRelationCollection intervenants = new IntervenorRelationCollection(context);
            Criteria cri = new Criteria();
            cri.Add(new Criterion(MatterEntity.IntervenorRelation, IntervenorRelationAttributes.IntervenorId, intervenorIds.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);

            if (intervenants.Load(cri) == Status.OK)
            {
                return intervenants.Distinct(new DelegateEquity<IntervenorRelation>((x, y) => { return x.RelatedToId == y.RelatedToId; },
                                                                       x => x.RelatedToId)).ToList();
            }

            return result;
        }

        /// <summary>
        /// A null context returns string.Empty without querying. Otherwise it queries intervenors
        /// of the actor on the matter whose ReferenceNumber passes the IsNotNull criterion, and
        /// returns the first one's number.
        /// </summary>
        public static string GetIntervenorReferenceNumber(Context context, int actorId, int matterId)
        {
            if (context != null)
            {
                IntervenorCollection intervenants = new IntervenorCollection(context);
                Criteria cri = new Criteria();
                cri.Add(new Criterion(MatterEntity.Intervenor, IntervenorAttributes.ReferenceNumber, false, Criterion.Operators.IsNotNull), Criteria.LogicalOperartors.And);
                cri.Add(new Criterion(MatterEntity.Intervenor, IntervenorAttributes.ActorId, actorId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                cri.Add(new Criterion(MatterEntity.Intervenor, IntervenorAttributes.MatterId, matterId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

                if (intervenants.Load(cri) == Status.OK && intervenants.Count > 0)
                {
                    return intervenants.First().ReferenceNumber;
                }
            }


            return string.Empty;
        }

        /// <summary>
        /// Relation counterpart of GetIntervenorReferenceNumber. It has no null guard, so matter
        /// must be non-null for its Context to be read.
        /// </summary>
        public static string GetIntervenorRelationReferenceNumber(int actorId, int intervenorId, Matter matter)
        {
            IntervenorRelationCollection intervenants = new IntervenorRelationCollection(matter.Context);
            Criteria cri = new Criteria();
            cri.Add(new Criterion(MatterEntity.IntervenorRelation, IntervenorRelationAttributes.ReferenceNumber, false, Criterion.Operators.IsNotNull), Criteria.LogicalOperartors.And);
            cri.Add(new Criterion(MatterEntity.IntervenorRelation, IntervenorRelationAttributes.RelatedToId, actorId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            cri.Add(new Criterion(MatterEntity.IntervenorRelation, IntervenorRelationAttributes.IntervenorId, intervenorId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

            if (intervenants.Load(cri) == Status.OK && intervenants.Count > 0)
            {
                return intervenants.First().ReferenceNumber;
            }

            return string.Empty;
        }

        #endregion

        /// <summary>
        /// Returns the respondent actor's display name, or string.Empty when the matter has no
        /// respondent or the respondent has no actor.
        /// </summary>
        public static string GetClientRepondant(Matter matter)
        {
            Actor actor = GetClientActorRepondant(matter);
            if (actor == null)
            {
                return string.Empty;
            }

            return actor.DisplayName;
            
        }
        public static Actor GetClientActorRepondant(Matter matter)
        {
            // Only reference persons are considered, and the first one holding ClientRespondant is
            // used.
            Intervenor respondant = matter.Intervenors.FirstOrDefault(x => x.IsReferencePersons && x.HasRole(IntervenorRoleSystemIds.ClientRespondant));

            if (respondant == null)
            {
                return null;
            }

            return respondant.Actor;
        }

        #region Synchro

        /// <summary>
        /// Loads every IntervenorRoleDef and lets SyncSystemIntervenorRoleDef add or widen defs in
        /// memory for each role item with a non-zero SystemId. It then saves the whole collection
        /// once and returns the Save status. A failed load returns its status before anything is
        /// changed or saved.
        /// </summary>
        internal static Status SyncSystemIntervenorRoleDefs(Context context)
        {
            IntervenorRoleDefCollection intervenorRoleDefs = new IntervenorRoleDefCollection(context);
            Status status = intervenorRoleDefs.Load();
            if (status != Status.OK)
            {
                return status;
            }

            // Only the definition's top-level Items are walked here, unlike the recursive list
            // used by GetReferencePersonRoles.
            foreach (ClassificationItem role in BTClassification.GetClassificationDef(context, ClassificationSystemIds.IntervenorRole, true).Items.Where(x => x.SystemId != 0))
            {
                SyncSystemIntervenorRoleDef(context, intervenorRoleDefs, role);
            }

            status = intervenorRoleDefs.Save();

            return status;
        }

        /// <summary>
        /// Maps a system role to its default matter-type set: {-1} for the client group, {-1,14}
        /// for matter responsible, billed-to person and payer respondent, {14} for the supplier and
        /// external roles, {-1,17,16,19} for the form and JurisMandat roles, and {18} for Employee.
        /// It then creates or widens the matching def inside the collection the caller saves.
        /// </summary>
        internal static void SyncSystemIntervenorRoleDef(Context context, IntervenorRoleDefCollection intervenorRoleDefs, ClassificationItem role)
        {
            int[] types = null;
          

            // Repeats the caller's non-zero filter, so a direct call with an unmapped SystemId of
            // 0 changes nothing.
            if (role.SystemId == 0)
            {
                return;
            }
            if (role.SystemId == IntervenorRoleSystemIds.Client ||
                role.SystemId == IntervenorRoleSystemIds.ClientResponsible ||
                role.SystemId == IntervenorRoleSystemIds.ClientRespondant ||
                role.SystemId == IntervenorRoleSystemIds.EmployeeInvolvedInMatter)
            {
                types = new int[] { -1 };
            }
            else if (role.SystemId == IntervenorRoleSystemIds.MatterResponsible || role.SystemId == IntervenorRoleSystemIds.FacturedToPerson || role.SystemId == IntervenorRoleSystemIds.PayerRespondant)
            {
                types = new int[] { -1, 14 };
            }
            else if (role.SystemId == IntervenorRoleSystemIds.Supplier ||
                role.SystemId == IntervenorRoleSystemIds.SupplierResponsible ||
                role.SystemId == IntervenorRoleSystemIds.ExternalMatterResponsible||
                role.SystemId == IntervenorRoleSystemIds.ExternalMatterClient)
            {
                types = new int[] { 14 };
            }
            else if (role.SystemId == IntervenorRoleSystemIds.FormRequester ||
                role.SystemId == IntervenorRoleSystemIds.FormApprove ||
                role.SystemId == IntervenorRoleSystemIds.JurisMandatAssigne ||
                role.SystemId == IntervenorRoleSystemIds.JurisMandatManager ||
                role.SystemId == IntervenorRoleSystemIds.JurisMandatAssistant)
            {
                types = new int[] { -1, 17, 16, 19 };
            }
            else if(role.SystemId == IntervenorRoleSystemIds.Employee)
            {
                types = new int[] { 18 };
            }
            else
            {
                // Roles outside the mapping return here, so no def is created or changed for them.
                return;
            }

            IntervenorRoleDef intervenorRoleDef = intervenorRoleDefs.FirstOrDefault(x => x.RoleClassItemId == role.Id);

            // A new def is marked IsReference with the default types and added to the collection.
            // It is stored only when the caller calls Save.
            if (intervenorRoleDef == null)
            {
                intervenorRoleDef = new IntervenorRoleDef(context);

                intervenorRoleDef.RoleClassItemId = role.Id;
                intervenorRoleDef.IsReference = true;
                intervenorRoleDef.MatterTypeSystemIds = types;
                intervenorRoleDefs.Add(intervenorRoleDef);

                return;
            }
            else
            {
                // An existing def with a null list takes the defaults outright. IsReference is
                // never changed on existing defs, so one set to non-reference stays that way.
                if (intervenorRoleDef.MatterTypeSystemIds == null)
                {
                    intervenorRoleDef.MatterTypeSystemIds = types;
                    return;
                }

                // Defaults are only added, never removed. Example: existing {14, 20} with defaults
                // {-1, 14}: Except gives {-1} and Union gives {14, 20, -1}. An existing empty
                // array, which IsIntervenorReferencePersonRole treats as every type, becomes
                // exactly the defaults.
                var newIntervenorRoleDef = types.Except(intervenorRoleDef.MatterTypeSystemIds);
                if (newIntervenorRoleDef.Any())
                {
                    intervenorRoleDef.MatterTypeSystemIds = intervenorRoleDef.MatterTypeSystemIds.Union(newIntervenorRoleDef).ToArray();

                }
            }

        }

        /// <summary>
        /// Appends each incoming intervenor that has no non-reference counterpart with the same
        /// ActorId and first role, after setting its Matter. The check runs against the live
        /// collection, so a repeated pair in the incoming list is added only once.
        /// </summary>
        private static void AddIntervenorInMatter(IList<Intervenor> Intervenants, Matter Matter, Context context)
        {
            if (Intervenants.Count > 0)
            {
                foreach (Intervenor intervenant in Intervenants)
                {
                    if (Matter.Intervenors.FirstOrDefault(x => x.IsReferencePersons == false && x.ActorId == intervenant.ActorId && x.Classifications.First().ClassificationItemId == intervenant.Classifications.First().ClassificationItemId) == null)
                    {
                        intervenant.Matter = Matter;
                        Matter.Intervenors.Add(intervenant);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one new Intervenor per distinct actor. It gives that intervenor the first role of
        /// every incoming row for the actor. Example: three rows for one actor carrying Client,
        /// ClientResponsible and no role give one intervenor with two roles. Extra roles on a row
        /// are not copied.
        /// </summary>
        private static void AddReferencePersonInMatter(IList<Intervenor> Intervenants, Matter Matter, Context context)
        {
            List<Intervenor> TreatedActor = new List<Intervenor>();
            if (Intervenants.Count > 0)
            {
                foreach (Intervenor UIIntervenor in Intervenants)
                {
                    // TreatedActor records the actors already merged, so later rows for the same
                    // actor are skipped.
                    if (TreatedActor.Any(x => x.ActorId == UIIntervenor.ActorId) == false)
                    {
                        Intervenor intervenant = new Intervenor(context);
                        intervenant.Actor = UIIntervenor.Actor;
                        intervenant.Matter = Matter;

                        List<Intervenor> intervenants = Intervenants.Where(x => x.ActorId == UIIntervenor.ActorId).ToList();

                        if (intervenants.Count() > 1)
                        {

                            foreach (var i in intervenants)
                            {
                                if (i.Classifications.Count > 0)
                                {
                                    AddRoleToIntervenor(intervenant, i.Classifications.First());
                                }
                            }

                        }
                        else
                        {
                            if (UIIntervenor.Classifications.Any())
                            {
                                AddRoleToIntervenor(intervenant, UIIntervenor.Classifications.First());
                            }
                        }

                        Matter.Intervenors.Add(intervenant);
                        TreatedActor.Add(UIIntervenor);
                    }
                }
            }
        }


        /// <summary>
        /// Resolves the matter's classification links against the intervenor-role definition and
        /// returns the matching role items.
        /// </summary>
        private static List<ClassificationItem> GetClassificationsIntervenorRole(Matter matter, Context context)
        {
            return BTClassification.GetClassificationItems(BTClassification.GetClassificationDef(context, ClassificationSystemIds.IntervenorRole), matter.Classifications).ToList();

        }

        private static void AddRoleToIntervenor(Intervenor intervenant, ClassificationItemLink role)
        {
            // Sets ObjectId so the link points at the receiving intervenor before the link joins
            // its Classifications.
            role.ObjectId = intervenant.Id;
            intervenant.Classifications.Add(role);
        }

        /// <summary>
        /// Removes each listed intervenor from the matter's Intervenors collection one at a time.
        /// </summary>
        private static void DeleteIntervenor(List<Intervenor> IntervenantsToDelete, Matter matter)
        {
            if (IntervenantsToDelete.Any())
            {
                foreach (Intervenor item in IntervenantsToDelete)
                {
                    matter.Intervenors.Remove(item);
                }
            }

        }
        #endregion

        /// <summary>
        /// A single cached def set per context, not per matter type. Every
        /// IsIntervenorReferencePersonRole call reads it. When the load does not return OK, the
        /// factory returns null instead of a collection.
        /// </summary>
        private static IntervenorRoleDefCollection GetIntervenorRoleDefs(Context context)
        {
            string key = Singleton<JCCache>.Instance.ComputeKey(typeof(IntervenorRoleDefCollection), "GetIntervenorRoleDefs", context);
            return Singleton<JCCache>.Instance.AddOrGetExisting(key, 2, () =>
            {
                IntervenorRoleDefCollection result = new IntervenorRoleDefCollection(context);
                if (result.Load() != Status.OK)
                {
                    return null;
                }

                return result;
            });
        }

        /// <summary>
        /// Selects intervenors holding Client or FacturedToPerson and keeps one per actor. A Client
        /// row sorts first with key 0; otherwise the row with the smallest Id wins. Example: rows
        /// Id 12 (billed-to) and Id 30 (Client) for one actor give row 30.
        /// </summary>
        public static IEnumerable<Intervenor> GetPayers(Matter matter)
        {
            return matter.Intervenors.Where(x => (x.Role != null && (x.HasRole(IntervenorRoleSystemIds.Client)) || x.HasRole(IntervenorRoleSystemIds.FacturedToPerson))).GroupBy(x => x.ActorId).Select(x => x.OrderBy(y => y.HasRole(IntervenorRoleSystemIds.Client) ? 0 : y.Id).First());
        }

        /// <summary>
        /// roleId is compared with ClassificationItemId, the item's own Id. The other lookups in
        /// this class pass IntervenorRoleSystemIds values to HasRole instead.
        /// </summary>
        public static IEnumerable<Intervenor> GetIntervenorByRoleId(Matter matter, int roleId)
        {
            return matter.Intervenors.Where(x => x.Classifications.Any(y => y.ClassificationItemId == roleId));

        }

        /// <summary>
        /// Tries four sources in order and stops at the first hit. First, the invoice address
        /// chosen for this intervenor in the matter parameter metadata, if still alive. Second, the
        /// client's corresponding address for a Client-role intervenor. Third, the address id in
        /// the ledger metadata. Last, the actor's first alive address. Returns null when the actor
        /// is missing.
        /// </summary>
        public static Address GetIntervenorBillingAddress(Intervenor intervenor)
        {

            var actor = intervenor.Actor;
            if(actor == null)
            {
                return null;
            }
            var matter = intervenor.Matter;

            // One timestamp is taken so every IsAlive check in this call uses the same instant.
            DateTime currentDate = DateTime.Now;
            

            if (matter != null)
            {
                if (matter.MatterParameterMetaData != null)
                {
                    // The direct cast throws if the metadata object is of another type. A null
                    // object passes the cast and is then skipped.
                    var mp = (MatterParameterBaseMetaData)matter.MatterParameterMetaData.MetaDataObject;
                    if (mp != null)
                    {
                        var invoiceAddress = mp.InvoiceAddresses.FirstOrDefault(x => x.IntervenorId == intervenor.Id);

                        if (invoiceAddress != null)
                        {

                            // The chosen address must belong to this actor and be alive now.
                            // Otherwise the lookup falls through to the later sources.
                            Address address = actor.Addresses.FirstOrDefault(x => x.Id == invoiceAddress.AddressId && x.IsAlive(currentDate));

                            if (address != null)
                            {
                                return address;
                            }
                        }

                    }
                }
            }



            if (intervenor.HasRole(IntervenorRoleSystemIds.Client))
            {
                // The client's corresponding address is returned without the IsAlive check that
                // the other candidates get.
                ClientBO client = BTActor.GetClientBO(intervenor.Actor,false);
                if(client != null && client.CorrespondingAddressRef != null)
                {
                    return client.CorrespondingAddressRef;
                }
            }

            //Sur l'envoi de facture on utilise l'addresse de facturation. si pas on prends la premiere.

            if (intervenor.IntervenorLedgerMetaData != null && intervenor.IntervenorLedgerMetaData.MetaDataObject != null)
            {
                IntervenorLedgerBaseMetaData intervenorMetaData = intervenor.IntervenorLedgerMetaData.MetaDataObject as IntervenorLedgerBaseMetaData;

                // An AddressId of zero or less means no address was chosen in the ledger metadata,
                // and the final fallback is used.
                if (intervenorMetaData.AddressId > 0)
                {
                    Address addressBilling = actor.Addresses.FirstOrDefault(x => x.Id == intervenorMetaData.AddressId && x.IsAlive(currentDate));
                    if (addressBilling != null)
                    {
                        return addressBilling;
                    }
                }
            }

            // Returns null when the actor has no address alive at currentDate.
            return actor.Addresses.FirstOrDefault(x => x.IsAlive(currentDate));
        }

        /// <summary>
        /// Prefers the invoice email chosen for this intervenor in the matter parameter metadata,
        /// as long as it belongs to the actor. Otherwise it uses the actor's first email. No
        /// liveness check applies to emails. Returns null when the actor is missing or has no
        /// emails.
        /// </summary>
        public static Email GetIntervenorBillingEmail(Intervenor intervenor)
        {
           
            var actor = intervenor.Actor;
            if (actor == null)
            {
                return null;
            }

            var matter = intervenor.Matter;

            if (matter != null)
            {
                if (matter.MatterParameterMetaData != null)
                {
                    // As in GetIntervenorBillingAddress, the cast throws for another metadata
                    // type, and a null object skips straight to the fallback.
                    var mp = (MatterParameterBaseMetaData)matter.MatterParameterMetaData.MetaDataObject;
                    if (mp != null)
                    {
                        var invoiceEmail = mp.InvoiceEmails.FirstOrDefault(x => x.IntervenorId == intervenor.Id);

                        if (invoiceEmail != null)
                        {

                            Email email = actor.Emails.FirstOrDefault(x => x.Id == invoiceEmail.EmailId);
                            if (email != null)
                            {
                                return email;
                            }
                        }
                    }
                }
            }

            return actor.Emails.FirstOrDefault();
        }
    }
}
