/*
 * Static matter helpers on BTMatter: checking for unbilled billable work, resolving matter-type
 * classification ids, adding employees to a matter's intervenors, mapping matter-type system ids
 * to matter classes and metadata types, resolving credit limits, checking matter-number
 * uniqueness, and building criteria that restrict indexed matter lists. Most methods build
 * Filter.Criteria joined with And/Or and run QueryCount or Load on a collection created from the
 * Context. The activity and chat sync methods only gather actor ids and pass them to
 * SyncActorIdsToMatterIntervenors, which adds the missing employees and saves the matter once.
 * BuildIndexedMatterPresetCriteria combines an active/closed filter with permission- and
 * type-based exclusions from the methods after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;

using OBVATO.Utilities;
using OBVATO.Classes;
using OBVATO.Core.DataModel;
using OBVATO.Core.MetaData;
using OBVATO.Utilities.Extensions;
using Npgsql;
using OBVATO.Core.Filter;
using OBVATO.Core.Reporting.Data;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects.WorkItem;
using OBVATO.Core.DataProvider.Expression;
using System.Runtime.Caching;
using OBVATO.Core.DataObjects.Compose.Operators;
using OBVATO.Core.Media;
using OBVATO.Core.DataObjects.Orchestration;

namespace OBVATO.Core.BusinessTools
{
    public partial class BTMatter
    {
        /// <summary>
        /// Returns true when at least one activity meets every ANDed condition: no InvoiceId, a
        /// billable activity definition, a state other than Canceled, and the outlay/fee
        /// pricing-mode group built below. A null or empty matterIds adds no matter filter, so the
        /// check then covers activities of every matter.
        /// </summary>
        public static bool ContainWorkInProgess(Int32[] matterIds, Context context)
        {
            IndexedActivityCollection activityCollection = new IndexedActivityCollection(context);

            // The Canceled status is looked up as a classification item for this context, because
            // the State criterion below compares against that item's Id, not against the raw
            // ActivityStatusIds value.
            var statusCancel = BTActivity.GetDefaultStatusClassification(context, OBVATO.Classes.ActivityStatusIds.Canceled);

            var c = new Filter.Criteria();
            c.Add(new Filter.Criterion
            {
                Attribute = IndexedActivityAttributes.InvoiceId,
                Operator = Filter.Criterion.Operators.IsNull,
                Entity = IndexedDataEntity.Activity
            }, Filter.Criteria.LogicalOperartors.And);

            c.Add(new Filter.Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsFacturable, true, Filter.Criterion.Operators.Equal), Filter.Criteria.LogicalOperartors.And);


            // Only a non-empty array narrows the search. For example, { 12, 40 } limits the count
            // to those two matters, while null searches all matters.
            if (matterIds != null && matterIds.Length > 0)
            {
                c.Add(new Filter.Criterion
                {
                    Entity = IndexedDataEntity.Activity,
                    Attribute = IndexedActivityAttributes.MatterId,
                    Operator = Filter.Criterion.Operators.In,
                    Value = matterIds
                }, Filter.Criteria.LogicalOperartors.And);
            }

            c.Add(new Filter.Criterion
            {
                Entity = IndexedDataEntity.Activity,
                Attribute = IndexedActivityAttributes.State,
                Operator = Filter.Criterion.Operators.NotEqual,
                Value = statusCancel.Id
            }, Filter.Criteria.LogicalOperartors.And);

            //pour les dépôt le PS est rajouté lors de la comptabilisation
            var sp = new Filter.Criteria();
            // b1 matches outlay activities whose matter's pricing mode is one of the modes in
            // BTFinancial.PricingMode_IncludingOutlay.
            var b1 = new Filter.Criteria();
            b1.Add(new Filter.Criterion { Entity = EventEntity.ActivityDefinition, Attribute = ActivityDefinitionAttributes.IsOutlay, Operator = Filter.Criterion.Operators.Equal, Value = true }, Filter.Criteria.LogicalOperartors.And);
            b1.Add(
            new Filter.Criterion
            {
                Entity = IndexedDataEntity.Matter,
                Attribute = IndexedMatterAttributes.PricingMode,
                Operator = Filter.Criterion.Operators.In,
                Value = BTFinancial.PricingMode_IncludingOutlay
            }, Filter.Criteria.LogicalOperartors.And);
            // b2 matches non-outlay (fee) activities whose matter's pricing mode is one of the
            // modes in BTFinancial.PricingMode_IncludingFee.
            var b2 = new Filter.Criteria();
            b2.Add(new Filter.Criterion { Entity = EventEntity.ActivityDefinition, Attribute = ActivityDefinitionAttributes.IsOutlay, Operator = Filter.Criterion.Operators.Equal, Value = false }, Filter.Criteria.LogicalOperartors.And);
            b2.Add(
            new Filter.Criterion
            {
                Entity = IndexedDataEntity.Matter,
                Attribute = IndexedMatterAttributes.PricingMode,
                Operator = Filter.Criterion.Operators.In,
                Value = BTFinancial.PricingMode_IncludingFee
            }, Filter.Criteria.LogicalOperartors.And);

            sp.Add(b1, Filter.Criteria.LogicalOperartors.And);
            // sp reads as b1 OR b2. An activity counts only when its kind is covered by its
            // matter's pricing mode: an outlay on a fee-only matter matches neither branch.
            sp.Add(b2, Filter.Criteria.LogicalOperartors.Or);

            // The OR group is nested as a single Criteria and ANDed. Adding b1 and b2 directly to
            // c would let the OR widen the invoice, billable and state conditions.
            c.Add(sp, Filter.Criteria.LogicalOperartors.And);

            // Only a count is requested; no activities are loaded to answer the yes/no question.
            return activityCollection.QueryCount(c) > 0;
        }

        /// <summary>
        /// Returns the Id of the one matter-type item whose SystemId is Supplier, or 0 when the
        /// classification has none. Unlike GetSupplierTypeIds, child types based on Supplier are
        /// not included.
        /// </summary>
        public static int GetSupplierTypeId(Context context)
        {
            var matterTypeCdef = BTClassification.GetClassificationDef(context, ClassificationSystemIds.MatterTypes, true);
            var result = BTClassification.Find(matterTypeCdef, x => x.SystemId == MatterTypeSystemIds.Supplier);

            return result == null ? 0 : result.Id;
        }

        /// <summary>
        /// Retourne la liste de tous les types de dossiers de type "Supplier"
        /// Supplier + tous les types enfant dont "BasedOnSystemId" = Supplier
        /// </summary>
        public static int[] GetSupplierTypeIds(Context context)
        {
            var matterTypeCdef = BTClassification.GetClassificationDef(context, ClassificationSystemIds.MatterTypes, true);
            // GetRecursiveList flattens the classification tree, so nested child types are tested
            // too. For example, a sub-type two levels down with BasedOnSystemId = Supplier is
            // returned next to the Supplier item itself.
            var result = matterTypeCdef.Items.GetRecursiveList();

            if (result != null)
            {
                // Yields an empty array when no item matches; null is returned only when the
                // flattened list itself is null.
                return result.Where(x => x.SystemId == MatterTypeSystemIds.Supplier || x.BasedOnSystemId == MatterTypeSystemIds.Supplier).Select(x => x.Id).ToArray();
            }

            return null;
        }

        /// <summary>
        /// Retourne la liste de tous les types de dossiers de type "Client"
        /// Client + tous les types enfant dont "BasedOnSystemId" = Client
        /// </summary>
        public static int[] GetClientTypeIds(Context context)
        {
            var matterTypeCdef = BTClassification.GetClassificationDef(context, ClassificationSystemIds.MatterTypes, true);
            // Same flattening as GetSupplierTypeIds, so client sub-types at any depth are found
            // through BasedOnSystemId.
            var result = matterTypeCdef.Items.GetRecursiveList();

            if (result != null)
            {
                return result.Where(x => x.SystemId == MatterTypeSystemIds.Client || x.BasedOnSystemId == MatterTypeSystemIds.Client).Select(x => x.Id).ToArray();
            }

            return null;
        }

        /// <summary>
        /// Returns false only when the actor is an employee and is not a reference-person
        /// intervenor of the matter. A zero id, a non-employee actor, or an employee holding a
        /// reference-person role all give true.
        /// </summary>
        public static bool IsActorIdInMatterIntervenors(Context context, int matterId, int actorId)
        {
            // A zero id returns true before any query runs.
            if (matterId == 0 || actorId == 0) return true;

            var employeeColl = new EmployeeCollection(context);

            var critEmployee = new Criteria();
            critEmployee.Add(new Criterion(BusinessEntity.Employee, EmployeeAttributes.ActorId, actorId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

            //pas un employé
            if (employeeColl.QueryCount(critEmployee) == 0)
                return true;

            var intervenorColl = new IntervenorCollection(context);

            var crit = new Criteria();
            crit.Add(new Criterion(MatterEntity.Intervenor, IntervenorAttributes.MatterId, matterId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            crit.Add(new Criterion(MatterEntity.Intervenor, IntervenorAttributes.ActorId, actorId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

            // Only intervenors of this matter with this actor id are loaded, so the role check
            // below is limited to that actor's own entries.
            intervenorColl.Load(crit, 0, 0);

            //chercher dans les référents
            if (intervenorColl.Any(x => BTIntervenor.IsIntervenorReferencePersonRole(x.Role)))
                return true;

            return false;
        }

        /// <summary>
        /// Steps: keep only ids that belong to employees, load the matter, drop actors already in a
        /// reference-person role, add each remaining actor as EmployeeInvolvedInMatter, then save
        /// once. For example, input {5, 7, 9}, where 9 is not an employee and 5 is already a
        /// reference person, adds only 7. Early exits return Success without loading or saving the
        /// matter.
        /// </summary>
        public static Status SyncActorIdsToMatterIntervenors(Context context, int matterId, IEnumerable<int> actorIds)
        {
            if (context == null || matterId == 0 || actorIds == null || !actorIds.Any())
                return Status.Success;

            var employeeColl = new EmployeeCollection(context);

            var critEmployee = new Criteria();
            critEmployee.Add(new Criterion(BusinessEntity.Employee, EmployeeAttributes.ActorId, actorIds.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);

            // actorIds is replaced by the employee actor ids the query returns, so non-employee
            // actors drop out before the matter is loaded.
            actorIds = employeeColl.GetIds(EmployeeAttributes.ActorId, critEmployee, true);
            if (!actorIds.Any())
                return Status.Success;

            var matter = Singleton<MatterCreator>.Instance.Create(matterId, context);

            // Here the role test also takes the matter's type system id, so which roles count as
            // reference persons can depend on the matter type.
            var intervenorActorIds = matter.Intervenors.Where(x => BTIntervenor.IsIntervenorReferencePersonRole(x.Role, matter.MatterTypeSystemId)).Select(x => x.ActorId);
            // Except has set semantics, so an actor id repeated in the input yields a single
            // intervenor.
            var newActorIds = actorIds.Except(intervenorActorIds);

            if (!newActorIds.Any())
                return Status.Success;

            // Each new actor is loaded through ActorCreator and attached with the
            // EmployeeInvolvedInMatter role. Nothing is persisted until the Save below.
            foreach (var actorId in newActorIds)
            {
                AddIntervenor(matter,
                    Singleton<ActorCreator>.Instance.Create(actorId, context),
                    IntervenorRoleSystemIds.EmployeeInvolvedInMatter);
            }

            // One Save persists all added intervenors together, and its Status is returned to the
            // caller.
            return matter.Save();
        }

        /// <summary>
        /// synchroniser les assignés d'une activité avec les intervenants
        /// </summary>
        public static Status SyncActivityAssigneesToMatterIntervenors(Activity activity)
        {
            // An activity with no matter has no intervenor list to update, so it is treated as a
            // successful no-op.
            if (activity == null || activity.MatterId == 0) return Status.Success;

            // Every assignee's actor id is passed on; non-employees and existing reference persons
            // are filtered out by SyncActorIdsToMatterIntervenors.
            var secondaryActorIds = activity.Assignees.Select(x => x.ActorId).ToArray();

            return BTMatter.SyncActorIdsToMatterIntervenors(activity.Context, activity.MatterId, secondaryActorIds);
        }

        /// <summary>
        /// synchroniser les participants d'un clavardage avec les intervenants
        /// </summary>
        public static Status SyncChatParticipantsToMatterIntervenors(Chat chat)
        {
            // A chat not linked to a matter is a successful no-op, as for activities.
            if (chat == null || chat.MatterId == 0) return Status.Success;

            var secondaryActorIds = chat.Participants.Select(x => x.ActorId).ToArray();

            return BTMatter.SyncActorIdsToMatterIntervenors(chat.Context, chat.MatterId, secondaryActorIds);
        }

        /// <summary>
        /// Maps a matter-type system id to the class id of its matter class. FormDraft, FormApprove
        /// and JurisMandatLawyer share FormMatter, and any other id falls back to the base Matter
        /// class.
        /// </summary>
        public static int GetClassIdFromTypeSystemId(int matterTypeSystemId)
        {
            var classId = 0;

            switch (matterTypeSystemId)
            {
                case MatterTypeSystemIds.CorporateBook:
                    classId = ClassIds.Get(typeof(CorporateBookMatter));
                    break;

                case MatterTypeSystemIds.Dev:
                    classId = ClassIds.Get(typeof(DevMatter));
                    break;

                case MatterTypeSystemIds.Employee:
                    classId = ClassIds.Get(typeof(EmployeeMatter));
                    break;

                case MatterTypeSystemIds.Client:
                    classId = ClassIds.Get(typeof(ClientMatter));
                    break;

                case MatterTypeSystemIds.FormDraft:
                case MatterTypeSystemIds.FormApprove:
                case MatterTypeSystemIds.JurisMandatLawyer:
                    classId = ClassIds.Get(typeof(FormMatter));
                    break;

                default:
                    classId = ClassIds.Get(typeof(Matter));
                    break;
            }

            return classId;
        }

        /// <summary>
        /// A zero id returns null without loading a matter; otherwise the matter is loaded and the
        /// Matter overload decides.
        /// </summary>
        public static CreditLimitInfo GetCreditLimitInfo(int matterId, Context context)
        {
            if (matterId == 0)
                return null;

            var matter = Singleton<MatterCreator>.Instance.Create(matterId, context);

            return GetCreditLimitInfo(matter);
        }

        /// <summary>
        /// Order of precedence: the client's credit limit when it is in use, otherwise the matter's
        /// own MatterParameterBaseMetaData limit when in use, otherwise null. For example, a client
        /// with an unused limit and matter parameters with a used one returns the matter's limit.
        /// </summary>
        public static CreditLimitInfo GetCreditLimitInfo(Matter matter)
        {
            if (matter != null)
            {
                var client = BTIntervenor.GetClient(matter);
                if (client != null)
                {
                    var clientBO = BTActor.GetClientBO(client.ActorId, matter.Context);
                    if (clientBO != null && clientBO.CreditLimitInfo.IsUsedCreditLimit())
                        return clientBO.CreditLimitInfo;
                }

                var mpMD = matter.MetaDataCollection.GetData<MatterParameterBaseMetaData>();
                if (mpMD != null && mpMD.CreditLimitInfo.IsUsedCreditLimit())
                    return mpMD.CreditLimitInfo;
            }

            return null;
        }

        /// <summary>
        /// Returns false only when the client's record has a used credit limit; in every other
        /// case, including when neither side sets a limit, it returns true.
        /// </summary>
        public static bool CreditLimitInfoIsFromMatter(Matter matter)
        {
            var client = BTIntervenor.GetClient(matter);
            if (client != null)
            {
                var clientBO = BTActor.GetClientBO(client.Actor);
                if (clientBO != null && clientBO.CreditLimitInfo.IsUsedCreditLimit())
                    return false;
            }

            return true;
        }

        /// <summary>
        /// True when a different matter (Id not equal to matterId) already has this number,
        /// compared case-insensitively. Client-type matters are left out of the check. A new matter
        /// with Id 0 is therefore compared against all existing non-client matters.
        /// </summary>
        public static bool IsUsedMatterNumber(int matterId, string number, Context context)
        {
            var imc = new IndexedMatterCollection(context);
            // Set before QueryCount so the count is taken with unrestricted permission rather than
            // limited to matters the current user can see.
            imc.UnrestrictedPermission = true;
            var c = new Criteria();
            c.Add(new Criterion { Entity = IndexedDataEntity.Matter, Attribute = IndexedMatterAttributes.Number, Value = number, Operator = Criterion.Operators.EqualIgnoreCase }, Criteria.LogicalOperartors.And);
            c.Add(new Criterion { Entity = IndexedDataEntity.Matter, Attribute = StandardAttributes.Id, Value = matterId, Operator = Criterion.Operators.NotEqual }, Criteria.LogicalOperartors.And);
            c.Add(new Criterion { Entity = IndexedDataEntity.Matter, Attribute = IndexedMatterAttributes.TypeSystemId, Value = MatterTypeSystemIds.Client, Operator = Criterion.Operators.NotEqual }, Criteria.LogicalOperartors.And);
            return imc.QueryCount(c) > 0;
        }


        /// <summary>
        /// CreateCorporateBookMatter
        /// </summary>
        /// <param name="actor">Actor</param>
        /// <param name="matterType">ClassificationItem</param>
        /// <param name="context">Context</param>
        /// <param name="matter">CorporateBookMatter</param>
        /// <returns></returns>
        private static CorporateBookMatter CreateCorporateBookMatter(Actor actor, ClassificationItem matterType, Context context, CorporateBookMatter matter = null)
        {
            // A new CorporateBookMatter is created and initialised by SetNewMatter only when none
            // is given. A matter passed in only gets its language and ForActorId updated.
            if (matter == null)
            {
                matter = new CorporateBookMatter(context);
                SetNewMatter(matter, matterType, context);
            }

            var currentUser = context.GetCurrentUser();
            if (currentUser != null)
            {
                matter.Language = currentUser.Language; //Le dossier principal de type "Principal" prend la langue du bureau logé dans la session
            }

            // Any other actor kind, or null, leaves ForActorId unchanged.
            if (actor != null && actor is MoralActor)
            {//Pour les dossiers qui n'ont pas le paramètre "ForActor" on ne doit pas la remplir (Ex: Dossiers de facture fournisseur)
                matter.ForActorId = actor.Id;
            }

            return matter;
        }

        /// <summary>
        /// Returns the metadata class for a matter-type system id. Civil, Migration815 and Other
        /// share the civil metadata, the three form types share the multiple-forms metadata, and
        /// Employee or an unknown id returns null, meaning no type-specific metadata.
        /// </summary>
        public static Type GetMatterMetaDataType(Int32 SystemId)
        {
            switch (SystemId)
            {
                case MatterTypeSystemIds.Familial:
                    return typeof(FamilyMatterBaseMetaData);
                case MatterTypeSystemIds.Civil:
                case MatterTypeSystemIds.Migration815:
                case MatterTypeSystemIds.Other:
                    return typeof(CivilMatterBaseMetaData);
                case MatterTypeSystemIds.CorporateBook:
                    return typeof(CorporateBookMatterBaseMetaData);
                case MatterTypeSystemIds.Dev:
                    return typeof(DevMatterBaseMetaData);
                case MatterTypeSystemIds.Criminal:
                    return typeof(CriminalMatterBaseMetaData);
                case MatterTypeSystemIds.TAQ:
                    return typeof(TAQMatterBaseMetaData);
                case MatterTypeSystemIds.Employee:
                    return null;
                case MatterTypeSystemIds.FormDraft:
                case MatterTypeSystemIds.FormApprove:
                case MatterTypeSystemIds.JurisMandatLawyer:
                    return typeof(MatterMultipleFormsBaseMetaData);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns null when the type has no metadata class. Otherwise the new MetaData is tagged
        /// with the base Matter class id, and its payload is built by Activator.CreateInstance,
        /// which needs a public parameterless constructor.
        /// </summary>
        public static DataObjects.MetaData CreateMetaData(Int32 SystemId, Context context)
        {
            Type type = GetMatterMetaDataType(SystemId);
            if (type == null)
                return null;

            return new DataObjects.MetaData(context)
            {
                ObjectClassId = ClassIds.Get(typeof(Matter)),
                MetaDataObject = Activator.CreateInstance(type) as BaseMetaData
            };
        }

        /// <summary>
        /// Builds empty matter-parameter metadata tagged with the base Matter class id, like
        /// CreateMetaData.
        /// </summary>
        private static DataObjects.MetaData CreateParametersMetaData(Context context)
        {
            return new OBVATO.Core.DataObjects.MetaData(context)
            {
                ObjectClassId = ClassIds.Get(typeof(Matter)),
                MetaDataObject = new MatterParameterBaseMetaData()
            };
        }

        /// <summary>
        /// Copies the JurisZone flags and replaces the matter's invoice email and address lists
        /// with remapped copies of the client's. Each client entry's intervenor is found by Id,
        /// then the matter intervenor with the same ActorId and IsReferencePersons is used instead.
        /// For example, a client email for intervenor 3 (actor 50) becomes an entry for the matter
        /// intervenor of actor 50. Entries with no match are dropped.
        /// </summary>
        public static void SynchClientMatterParameters(MatterParameterBaseMetaData clientParams, IEnumerable<Intervenor> clientIntervenors, MatterParameterBaseMetaData matterParams, IEnumerable<Intervenor> matterIntervenors)
        {
            matterParams.UseJurisZone = clientParams.UseJurisZone;
            matterParams.UseJurisZoneStatement = clientParams.UseJurisZoneStatement;

            // The list is recreated rather than merged, so emails already on the matter are
            // discarded.
            matterParams.InvoiceEmails = new ObservableItemCollection<MatterInvoiceEmail>();
            // Email entries without an IntervenorId are skipped, since they cannot be remapped to
            // a matter intervenor.
            foreach (var item in clientParams.InvoiceEmails.Where(x => x.IntervenorId != null))
            {
                var clientInterv = clientIntervenors.FirstOrDefault(x => x.Id == item.IntervenorId);
                if (clientInterv != null)
                {//chercher l'intervenant equivalent de la fiche client
                    var matterInterv = matterIntervenors.FirstOrDefault(x => x.ActorId == clientInterv.ActorId && x.IsReferencePersons);
                    if (matterInterv != null)
                    {
                        matterParams.InvoiceEmails.Add(new MatterInvoiceEmail()
                        {
                            EmailId = item.EmailId,
                            IntervenorId = matterInterv.Id,
                            IsCC = item.IsCC,
                            IsJZNotification = item.IsJZNotification,
                            IsTo = item.IsTo
                        });
                    }
                }
            }

            // Addresses are rebuilt the same way; only AddressId carries over unchanged.
            matterParams.InvoiceAddresses = new ObservableItemCollection<MatterInvoiceAddress>();
            foreach (var item in clientParams.InvoiceAddresses)
            {
                var clientInterv = clientIntervenors.FirstOrDefault(x => x.Id == item.IntervenorId);
                if (clientInterv != null)
                {//chercher l'intervenant equivalent de la fiche client
                    var matterInterv = matterIntervenors.FirstOrDefault(x => x.ActorId == clientInterv.ActorId && x.IsReferencePersons);
                    if (matterInterv != null)
                    {
                        matterParams.InvoiceAddresses.Add(new MatterInvoiceAddress()
                        {
                            AddressId = item.AddressId,
                            IntervenorId = matterInterv.Id
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Pour restreindre les dossiers correspondant au "Dossier de type Client"
        /// </summary>
        public static OBVATO.Core.Filter.ICriteria BuildIndexedMatterPresetCriteria(OBVATO.Core.Filter.ICriteria presetCriteria, bool? showFilterActive, Context context, bool excludeDeleted, bool excludeEmployee = true)
        {
            // A null showFilterActive adds no end-date filter. True keeps open matters (End is
            // null), and false keeps closed ones (End is not null).
            OBVATO.Core.Filter.ICriteria criteria = null;
            if (showFilterActive.HasValue)
            {
                if (showFilterActive.Value)
                {
                    criteria = new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.End, null, Criterion.Operators.IsNull);
                }
                else
                {
                    criteria = new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.End, null, Criterion.Operators.IsNotNull);
                }
            }

            ///NOTE: Ne pas commenter ces lignes. Code pour appliquer les restrictions de types de dossiers dans les listes.
            var matterRestrictCriteria = AppendMatterRestrictionCriteria(context);
            // excludeEmployee and excludeDeleted only decide which type trees are excluded; see
            // GetNotAllowedIndexedMatterTypeCriteria.
            var matterTypeCriteria = GetNotAllowedIndexedMatterTypeCriteria(context, excludeEmployee, excludeDeleted);
            var jurisMandatCriteria = GetJurisMandatRestrictionCriteria(context);

            // The preset, the end-date filter and the three restriction criteria are joined into
            // one criteria. criteria and matterTypeCriteria can be null at this point.
            return BTCriteria.JoinCriteria(presetCriteria, criteria, matterRestrictCriteria, matterTypeCriteria, jurisMandatCriteria);
        }

        /// <summary>
        /// Collects classification item ids to exclude from indexed matter lists: types the user
        /// may not access, the Employee and Client type trees when excludeEmployee is set outside
        /// the Alrodor zone, and the Deleted tree when excludeDeleted is set. Returns null when
        /// nothing is excluded.
        /// </summary>
        public static OBVATO.Core.Filter.ICriteria GetNotAllowedIndexedMatterTypeCriteria(Context context, bool excludeEmployee = false, bool excludeDeleted = false)
        {
            var systemIds = new List<int>();

            var classifList = GetNotAllowedMatterType(context).ToList();
            if (classifList.Any())
            {
                systemIds.AddRange(classifList.Select(x => x.Id));
            }

            // The excludeEmployee flag removes both the Employee and the Client type trees,
            // children included. In the Alrodor zone neither is removed.
            if (excludeEmployee && !context.IsAlrodorZone)
            {
                var tmp = GetMatterTypeClassificationItemIds(MatterTypeSystemIds.Employee, context, loadChildren: true);
                if (tmp != null && tmp.Any())
                {
                    systemIds.AddRange(tmp);
                }

                tmp = GetMatterTypeClassificationItemIds(MatterTypeSystemIds.Client, context, loadChildren: true);
                if (tmp != null && tmp.Any())
                {
                    systemIds.AddRange(tmp);
                }
            }

            if (excludeDeleted)
            {
                var tmp = GetMatterTypeClassificationItemIds(MatterTypeSystemIds.Deleted, context, loadChildren: true);
                if (tmp != null && tmp.Any())
                {
                    systemIds.AddRange(tmp);
                }

                tmp = GetMatterTypeClassificationItemIds(MatterTypeSystemIds.Deleted, context, loadChildren: true);
                if (tmp != null && tmp.Any())
                {
                    systemIds.AddRange(tmp);
                }
            }

            // With no ids to exclude, null is returned instead of an empty exclusion, so callers
            // add no type restriction.
            if (systemIds.Any())
            {
                return BuildIndexedMatterExcludeTypeItemCriteria(null, context, systemIds.ToArray());
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the matter types the user cannot read. A type without read access on its
        /// permission contributes its SystemId, or its own Id when SystemId is 0 (a type based on a
        /// system type). A type whose permission id is 0 is never excluded.
        /// </summary>
        public static IEnumerable<int> GetNotAllowedMatterTypeSystemIds(Context context)
        {
            var systemIds = new List<int>();

            var classDef = BTClassification.GetClassificationDef(context, ClassificationSystemIds.MatterTypes, true);
            if (classDef != null)
            {
                // Items with both SystemId and BasedOnSystemId at 0 are skipped, and DistinctBy on
                // Value.Id keeps one entry per underlying item of the flattened tree.
                var classItems = classDef.Items.GetRecursiveList().Where(x => !(x.SystemId == 0 && x.BasedOnSystemId == 0)).DistinctBy(x => x.Value.Id);
                if (classItems.Any())
                {
                    foreach (var item in classItems)
                    {
                        // The read check uses the permission id tied to this matter type. For
                        // example, a sub-type with SystemId 0 and Id 88 whose permission the user
                        // lacks adds 88 to the list.
                        var permId = GetMatterTypePermissionId(item);
                        if (permId != 0 && !Singleton<PermissionManager>.Instance.HasAccess(permId, BTFeaturePermission.Actions.Read, context))
                        {
                            if (item.SystemId != 0)
                            {
                                systemIds.Add(item.SystemId);
                            }
                            else
                            {
                                systemIds.Add(item.Id);
                            }
                        }
                    }
                }
            }

            return systemIds;
        }

    }
}
