/*
 * Builds permission filters, type filters and record changes for matters. GetNotAllowedMatterType
 * works out, per login, which matter-type classification items the user may not see, and it caches
 * the result. GetAllowedMatterIdsCriteria joins that type exclusion with actor-authorization and
 * bureau limits into a literal "column IN (SELECT id …)" filter that other queries can embed. The
 * remaining helpers add or drop type filters on a preset criteria, change a matter's type, check
 * financial and sub-matter rules, clone a matter as a new instance, compose number expressions,
 * reassign the client-responsible intervenor across open matters, and merge stored custom metadata
 * into its definition sections.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using OBVATO.Utilities.Interface;
using OBVATO.Utilities.Reflection;
using OBVATO.Utilities.Security;
using OBVATO.Core.ThirdPartiesIntegrations;
using OBVATO.Core.ThirdPartiesIntegrations.LexisNexis;
using System.Data.SqlTypes;
using System.IO;

using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Collections;

namespace OBVATO.Core.BusinessTools
{
    public partial class BTMatter
    {
        /// <summary>
        /// Returns the matter-type classification items the current user is barred from. It yields
        /// an empty list for system administrators and when the matter-type classification is
        /// missing. The result is also empty when GetNotAllowedMatterTypeSystemIds reports nothing.
        /// </summary>
        public static IEnumerable<ClassificationItem> GetNotAllowedMatterType(Context context)
        {
            // The key includes the current login id, so users sharing a context never share a
            // cached result.
            var cacheKey = Singleton<JCCache>.Instance.ComputeKey(typeof(ClassificationItem), string.Format("BTMatter_GetNotAllowedMatterType_{0}", context.CurrentLoginId), context);

            // The factory runs only when no entry exists for the key; later calls return the
            // stored list until the cache drops it.
            return Singleton<JCCache>.Instance.AddOrGetExisting(cacheKey, 2, () =>
            {
                var res = new List<ClassificationItem>();

                var classificationDef = BTClassification.GetClassificationDef(context, ClassificationSystemIds.MatterTypes);
                if (classificationDef != null)
                {
                    // Flattens the item tree and keeps items that either carry a system id or are
                    // based on one. Duplicates are dropped by Value.Id.
                    var allItems = classificationDef.Items.GetRecursiveList().Where(x => x.SystemId != 0 || x.BasedOnSystemId != null).DistinctBy(x => x.Value.Id);
                    if (allItems.Any())
                    {
                        List<int> allowedItemIds = null;
                        var systemAdminProfile = BTRole.GetBySystemId(RoleSystemId.SystemAdmin, context);
                        // Counts as admin when the user holds the SystemAdmin role's profile or
                        // profile id 0. The check is false when the role or the profile list is
                        // null.
                        var hasSystemAdminRights = systemAdminProfile != null && context.CurrentProfileIds != null && (context.CurrentProfileIds.Contains(systemAdminProfile.Id) || context.CurrentProfileIds.Contains(0));
                        if (hasSystemAdminRights == false)
                        {
                            // user has no right on these matter types.
                            HashSet<int> notAllowed = null;
                            // Each returned system id is put into a HashSet so the per-item check
                            // below is a constant-time lookup.
                            var notAllowedTypeSystemIds = GetNotAllowedMatterTypeSystemIds(context);
                            if (notAllowedTypeSystemIds != null && notAllowedTypeSystemIds.Any())
                            {
                                notAllowed = new HashSet<int>(notAllowedTypeSystemIds);
                            }

                            foreach (var abstractItem in allItems)
                            {
                                if (allowedItemIds != null && allowedItemIds.Contains(abstractItem.Id))
                                {
                                    res.Add(abstractItem);
                                    continue;
                                }

                                // An item without its own system id (SystemId 0) is matched by its
                                // Id instead. For example, an item with SystemId 0 and Id 57 is
                                // excluded only if 57 is in the not-allowed set.
                                int systemId = abstractItem.SystemId;
                                if (abstractItem.SystemId == 0)
                                {
                                    systemId = abstractItem.Id;
                                }

                                if (notAllowed != null && notAllowed.Contains(systemId))
                                {
                                    res.Add(abstractItem);
                                }
                            }
                        }
                    }
                }

                return res;
            });
        }

        /// <summary>
        /// Builds column references of the form "table.column" on the indexed matter table. It ANDs
        /// the authorized-actor restriction with the bureau restriction through
        /// BTCriteria.JoinCriteria.
        /// </summary>
        private static ICriteria AppendMatterRestrictionCriteria(Context context)
        {
            var matterIndexedAttributes = context.Storage.GetAttributesMapping(IndexedDataEntity.Matter);

            ICriteria criteria1 = Singleton<PermissionManager>.Instance.AppendAuthorizedMatterActor(new Criteria()
                , context.Storage.TableName(IndexedDataEntity.Matter) + "." + matterIndexedAttributes.Get(StandardAttributes.Id)
                , context.Storage.TableName(IndexedDataEntity.Matter) + "." + matterIndexedAttributes.Get(IndexedMatterAttributes.IsRestricted)
                , context);
            ICriteria criteria2 = Singleton<PermissionManager>.Instance.GetBureauIdsRestriction(context
                , context.Storage.TableName(IndexedDataEntity.Matter) + "." + matterIndexedAttributes.Get(IndexedMatterAttributes.InfoBureauId));

            return BTCriteria.JoinCriteria(criteria1, criteria2); ;
        }

        /// <summary>
        /// Returns a raw SQL predicate that hides matters of type system ids 16 and 17 unless the
        /// current user's actor is linked to the matter. A null result means no restriction
        /// applies.
        /// </summary>
        private static ICriteria GetJurisMandatRestrictionCriteria(Context context)
        {
            //the right is choosen arbitrary :(
            if (Singleton<PermissionManager>.Instance.HasAccess(-748, BTFeaturePermission.Actions.Read, context))
            {
                //caller has zero restriction
                return null;
            }

            // An actor id of 0 means the context has no user actor, so there is nothing to match
            // against and no filter is built.
            var currentSkypeUserActorId = context.GetCurrentUserActorId();
            if (currentSkypeUserActorId == 0)
            {
                //caller has zero restriction
                return null;
            }

            string matter_Id = context.Storage.TableName(IndexedDataEntity.Matter) + "." + context.Storage.GetAttributesMapping(IndexedDataEntity.Matter).Get(StandardAttributes.Id);
            string matter_TypeSystemId = context.Storage.TableName(IndexedDataEntity.Matter) + "." + context.Storage.GetAttributesMapping(IndexedDataEntity.Matter).Get(IndexedMatterAttributes.TypeSystemId);
            QueryBuilder qb = context.Storage.CreateQueryBuilder();
            var authorizedMatterAttrMapping = context.Storage.GetAttributesMapping(MatterEntity.AuthorizedMatterActor);
            // Matters whose type is outside 16 and 17 pass directly. The others need a live,
            // non-user-defined authorization row for this actor on the same matter id.
            qb += @"( " + matter_TypeSystemId + @" NOT IN (16, 17)";
            qb += @"OR EXISTS (";
            qb += @"SELECT true";
            qb += @"FROM " + context.Storage.TableName(MatterEntity.AuthorizedMatterActor);
            qb += @"WHERE ";
            qb += authorizedMatterAttrMapping.Get(AuthorizedMatterUserAttributes.MatterId) + " = " + matter_Id;
            qb += @"AND ";
            qb += authorizedMatterAttrMapping.Get(AuthorizedMatterUserAttributes.IsUserDefined) + " = " + qb.FormatParam(false);
            qb += @"AND ";
            qb += authorizedMatterAttrMapping.Get(AuthorizedMatterUserAttributes.ActorId) + " = " + currentSkypeUserActorId;
            qb += @"AND ";
            qb += authorizedMatterAttrMapping.Get(TrackingAttributes.Deleted) + " = false";
            qb += @"))";

            // A trailing semicolon is trimmed so the text can be embedded inside a larger WHERE
            // clause as a literal.
            var litteral = new Litteral(qb.CommandText.TrimEnd(';'));

            return new Criterion(null, null, litteral, Criterion.Operators.Literal, null);
        }

        /// <summary>
        /// Restricts rows of any entity to matters the user may see. It reads the matter id from
        /// matterIdColumn of matterIdEntity and compares it against a subquery on the indexed
        /// matter table.
        /// </summary>
        public static ICriteria GetAllowedMatterIdsCriteria(Enum matterIdEntity, Enum matterIdColumn, Context context)
        {
            var daIndexedMatter = new DAIndexedMatter(context.Storage);
            var matterIndexedAttributes = context.Storage.GetAttributesMapping(IndexedDataEntity.Matter);
            ICriteria criteria1 = null;

            // Starting from null lets the permission manager decide whether any actor restriction
            // is needed at all.
            criteria1 = Singleton<PermissionManager>.Instance.AppendAuthorizedMatterActor(criteria1
                , daIndexedMatter.ColumnName(IndexedDataEntity.Matter, StandardAttributes.Id)
                , daIndexedMatter.ColumnName(IndexedDataEntity.Matter, IndexedMatterAttributes.IsRestricted)
                , context);

            ICriteria criteria2 = null;
            var notAllowedMatterType = GetNotAllowedMatterType(context);
            if (notAllowedMatterType.Any())
            {
                // NotOverlaps keeps a matter only when none of its type restriction ids appears
                // among the barred item ids.
                criteria2 = new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.MatterTypeRestrictionIds, notAllowedMatterType.Select(x => x.Id).ToArray(), Criterion.Operators.NotOverlaps, null);
            }

            var criteria3 = Singleton<PermissionManager>.Instance.GetBureauIdsRestriction(context, IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId);

            // JoinCriteria is given whichever of the three parts exist, including null parts.
            ICriteria index2Criteria = BTCriteria.JoinCriteria(criteria1, criteria2, criteria3);
            // When no part produced a restriction, the method returns null rather than an
            // always-true subquery.
            if (index2Criteria != null)
            {
                var matterIdAttrMapping = context.Storage.GetAttributesMapping(matterIdEntity);

                var qb = context.Storage.CreateQueryBuilder();
                qb += context.Storage.TableName(matterIdEntity) + "." + matterIdAttrMapping.Get(matterIdColumn) + " IN (";
                //select id
                qb += "SELECT " + matterIndexedAttributes.Get(StandardAttributes.Id);
                //from matter index 2
                qb += "FROM " + context.Storage.TableName(IndexedDataEntity.Matter);
                qb += "WHERE ";
                // Column names come from DAIndexedMatter so the criteria render against the
                // indexed matter table.
                qb += index2Criteria.ToString(daIndexedMatter);
                qb += ")";

                return new Criterion(null, null, new Litteral(qb.CommandText.TrimEnd(';')), Criterion.Operators.Literal, null);
            }

            return null;
        }

        /// <summary>
        /// Drops matters of the given type system ids. Each system id is expanded into its
        /// classification item ids (onlySystemId true), and the result is ANDed with
        /// presetCriteria. With no ids, or no resolved items, presetCriteria comes back unchanged
        /// and may be null.
        /// </summary>
        public static ICriteria BuildIndexedMatterExcludeTypeCriteria(ICriteria presetCriteria, Context context, params int[] excludedSystemIds)
        {
            var criteria = new Criteria();

            if (excludedSystemIds != null && excludedSystemIds.Any())
            {
                // SelectMany is lazy, so the lookups run when Any and again when ToArray enumerate
                // the sequence.
                var ids = excludedSystemIds.SelectMany(x => GetMatterTypeClassificationItemIds(x, context, onlySystemId: true));

                if (ids.Any())
                {
                    criteria.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.MatterTypeRestrictionIds,
                                               ids.ToArray(),
                                               Criterion.Operators.NotOverlaps),
                                 Criteria.LogicalOperartors.And);
                }
            }

            if (!criteria.IsEmpty)
            {
                if (presetCriteria != null)
                {
                    criteria.Add(presetCriteria, Criteria.LogicalOperartors.And);
                }

                return criteria;
            }

            return presetCriteria;
        }

        /// <summary>
        /// Like BuildIndexedMatterExcludeTypeCriteria, but the ids are classification item ids used
        /// as given, with no lookup.
        /// </summary>
        public static ICriteria BuildIndexedMatterExcludeTypeItemCriteria(ICriteria presetCriteria, Context context, params int[] excludedIds)
        {
            var criteria = new Criteria();

            if (excludedIds != null && excludedIds.Any())
            {
                criteria.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.MatterTypeRestrictionIds,
                                               excludedIds.ToArray(),
                                               Criterion.Operators.NotOverlaps),
                                 Criteria.LogicalOperartors.And);
            }

            if (!criteria.IsEmpty)
            {
                if (presetCriteria != null)
                {
                    criteria.Add(presetCriteria, Criteria.LogicalOperartors.And);
                }

                return criteria;
            }

            return presetCriteria;
        }

        /// <summary>
        /// Keeps only matters whose Type is among the items resolved from the given system ids.
        /// Resolution uses onlySystemId false, and the filter is ANDed with presetCriteria. If
        /// nothing resolves, presetCriteria is returned as is.
        /// </summary>
        public static ICriteria BuildIndexedMatterIncludeTypeCriteria(ICriteria presetCriteria, Context context, params int[] includedSystemIds)
        {
            var criteria = new Criteria();

            if (includedSystemIds != null && includedSystemIds.Any())
            {
                var ids = includedSystemIds.SelectMany(x => GetMatterTypeClassificationItemIds(x, context, onlySystemId: false));

                if (ids.Any())
                {
                    criteria.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.Type,
                                               ids.ToArray(),
                                               Criterion.Operators.In),
                                 Criteria.LogicalOperartors.And);
                }
            }

            if (!criteria.IsEmpty)
            {
                if (presetCriteria != null)
                {
                    criteria.Add(presetCriteria, Criteria.LogicalOperartors.And);
                }

                return criteria;
            }

            return presetCriteria;
        }

        public static OBVATO.Core.DataObjects.Status ChangeMatterType(int matterId, Context context, ClassificationItem newType, bool keepMatterNumber = false)
        {
            // Loads the matter by id; NotFound is returned when it does not exist.
            Matter matter = Singleton<MatterCreator>.Instance.Create(matterId, context);

            if (matter == null)
            {
                return OBVATO.Core.DataObjects.Status.NotFound;
            }

            return ChangeMatterType(matter, context, newType, keepMatterNumber);
        }

        /// <summary>
        /// Accepts only a non-null item whose definition is the matter-types classification;
        /// anything else gives InvalidObject before the matter is touched.
        /// </summary>
        public static OBVATO.Core.DataObjects.Status ChangeMatterType(Matter matter, Context context, ClassificationItem newType, bool keepMatterNumber = false)
        {
            if (newType == null)
            {
                return OBVATO.Core.DataObjects.Status.InvalidObject;
            }
            if (newType.Definition.SystemId != ClassificationSystemIds.MatterTypes)
            {
                return OBVATO.Core.DataObjects.Status.InvalidObject;
            }

            return matter.ChangeType(newType, keepMatterNumber);
        }

        /// <summary>
        /// Returns false for matters whose type system id is 18, 16, 17, 19 or 11. Sub-matters of a
        /// trust parent also return false unless forTrust is set. Example: a non-listed type under
        /// a type-20 parent gives false, or true with forTrust.
        /// </summary>
        public static bool IsMatterWithFinancial(Matter matter, bool forTrust = false)
        {
            int matterTypeSystemId = matter.MatterTypeSystemId;

            var f = !(new int[] { 18, 16, 17, 19, 11 }).Contains(matterTypeSystemId);
            if (f && !forTrust && matter.Parent != null && matter.Parent.MatterTypeSystemId == 20) // 20 = trust
            {
                //ignore submatters created from trust
                f = false;
            }
            return f;
        }

        /// <summary>
        /// Returns null when Load reports a non-zero status or when the number matches zero or
        /// several matters, so duplicates are never resolved.
        /// </summary>
        public static Matter GetByNumber(string number, Context context)
        {
            var mc = new MatterCollection(context);
            if (mc.Load(new Criterion(MatterEntity.Matter, MatterAttributes.Number, number, Criterion.Operators.Equal)) != 0 || mc.Count != 1)
            {
                return null;
            }
            return mc.First();
        }

        /// <summary>
        /// Returns null, not an empty list, when the matter can become a sub-matter of parent.
        /// Otherwise it returns one message per failed rule. A null parent skips the bureau check.
        /// </summary>
        public static List<string> CannotAddSubMatterReasons(Matter matter, Matter parent)
        {
            List<string> ret = new List<string>();
            var context = matter.Context;

            if (matter.ParentId > 0)
            {
                //break an already sub matter
                ret.Add(CoreStrings.ErrAlreadySubMatter);
            }

            // Types 20 and 11 can never be sub-matters.
            if (matter.MatterTypeSystemId == 20//avoid trust
                || matter.MatterTypeSystemId == 11)
            {
                ret.Add(string.Format(CoreStrings.ErrSubMatterNotAllowed, matter.MatterTypeRef.ToString()));
            }

            if (parent != null && matter.InfoBureauId != parent.InfoBureauId)
            {
                //the two matters must have the same bureau
                ret.Add(CoreStrings.ErrSubMatterBureau);
            }

            if (!ret.Any())
            {
                return null;
            }

            return ret;
        }

        /// <summary>
        /// Builds an unsaved copy of oldMatter of the same type. It copies the field values, type
        /// and parameter metadata, intervenors with their relations, classification links and fee
        /// impositions. Each copy is a new object bound to the old matter's context.
        /// </summary>
        public static Matter CreateNewMatterInstance(Matter oldMatter)
        {
            var context = oldMatter.Context;
            var matter = CreateMatter(oldMatter.MatterTypeRef, context);

            // MatterAttributes.Number is passed to CopyFrom together with the source matter and
            // false.
            matter.CopyFrom(oldMatter, false, MatterAttributes.Number);

            //Let's clone the metadata
            var metaData = oldMatter.MatterTypeMetaData;
            if (metaData != null)
            {
                // A fresh metadata object is created for the new matter's type system id and then
                // filled from the old metadata, so the two matters don't share one instance.
                var metaDataInstance = CreateMetaData(matter.MatterTypeSystemId, context);
                metaDataInstance.CopyFrom(metaData);

                //Let's clean those metaData which need to be filled by the user when duplicating
                if (metaDataInstance.MetaDataObject is ICourtNumberMetaData)
                {
                    ((ICourtNumberMetaData)metaDataInstance.MetaDataObject).CourtNumber = "";
                }

                matter.MatterTypeMetaData = metaDataInstance;
            }

            var parameterMetaData = oldMatter.MatterParameterMetaData;
            if (parameterMetaData != null)
            {
                var metaDataInstance = new OBVATO.Core.DataObjects.MetaData(context);
                // Parameter metadata always gets a MatterParameterBaseMetaData object before the
                // values are copied in.
                metaDataInstance.MetaDataObject = new MatterParameterBaseMetaData();
                metaDataInstance.CopyFrom(parameterMetaData);
                matter.MatterParameterMetaData = metaDataInstance;
            }

            //Let's clone the intervenors
            foreach (Intervenor intervenor in oldMatter.Intervenors)
            {
                var intervenorTarget = new Intervenor(context);
                intervenorTarget.CopyFrom(intervenor);
                // RoleId is set explicitly after CopyFrom so the copied intervenor keeps the
                // source's role.
                intervenorTarget.RoleId = intervenor.RoleId;

                foreach (IntervenorRelation relation in intervenor.Relations)
                {
                    var rr = new IntervenorRelation(context);
                    rr.CopyFrom(relation);
                    // RelationId is likewise set explicitly on each copied relation.
                    rr.RelationId = relation.RelationId;
                    intervenorTarget.Relations.Add(rr);
                }
                matter.Intervenors.Add(intervenorTarget);
            }

            //and classification links
            foreach (ClassificationItemLink classification in oldMatter.Classifications)
            {
                var classificationTarget = new ClassificationItemLink(context);
                classificationTarget.CopyFrom(classification);

                matter.Classifications.Add(classificationTarget);
            }

            //and the fee imposition
            foreach (FeeImposition fi in oldMatter.FeeImpositions)
            {
                var fiTarget = new FeeImposition(context);
                fiTarget.CopyFrom(fi);
                matter.FeeImpositions.Add(fiTarget);
            }

            // This link to the source matter is what IsAlreadyInstanciated queries.
            matter.PreviousInstanceId = oldMatter.Id;

            return matter;
        }

        /// <summary>
        /// Tells whether any matter was created as a new instance of matterId, by counting matters
        /// whose PreviousInstanceId equals it. Id 0 returns false without a query.
        /// </summary>
        public static bool IsAlreadyInstanciated(Context context, int matterId)
        {
            if (matterId == 0)
            {
                return false;
            }

            var mc = new MatterCollection(context);
            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(MatterEntity.Matter, MatterAttributes.PreviousInstanceId, matterId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            return mc.QueryCount(criteria) > 0;
        }

        #region Number expression
        /// <summary>
        /// Concatenates the parts in order. Editable parts get square brackets added on whichever
        /// side lacks one, and fixed parts are appended verbatim. Example: fixed "AB-" then
        /// editable "seq" gives "AB-[seq]"; editable "[x" becomes "[x]". Null or empty editable
        /// parts add nothing.
        /// </summary>
        public static string GetMatterNumberExpression(IEnumerable<NumberExpressionPart> parts)
        {
            string sn = string.Empty;
            foreach (NumberExpressionPart part in parts)
            {
                if (part.IsEditable)
                {
                    string p = part.Part;
                    if (!string.IsNullOrEmpty(part.Part))
                    {
                        bool b1 = part.Part.IndexOf('[') >= 0;
                        bool b2 = part.Part.IndexOf(']') >= 0;
                        if (!b1)
                        {
                            p = "[" + p;
                        }

                        if (!b2)
                        {
                            p += "]";
                        }
                    }
                    sn += p;
                }
                else
                {
                    sn += part.Part;
                }
            }

            return sn;
        }
        #endregion

        /// <summary>
        /// Makes newERCActorId the client-responsible intervenor on every open matter of the
        /// client, except type 14. It returns Success without changes when the role classification
        /// or the actor cannot be found. It returns the first failed save status, after earlier
        /// matters have already been saved.
        /// </summary>
        public static Status UpdateImposedERC(Context context, int clientActorId, int newERCActorId)
        {
            Status res = Status.Success;

            var erc = BTClassification.GetClassification(context, ClassificationSystemIds.IntervenorRole, IntervenorRoleSystemIds.ClientResponsible, false);
            if (erc == null)
            {
                return res;
            }

            var ercActor = Singleton<ActorCreator>.Instance.Create(newERCActorId, context);
            if (ercActor == null)
            {
                return res;
            }

            var matterCol = new IndexedMatterCollection(context, null);

            // opened matters
            var critOpened = new Criteria();
            // An End date of null marks a matter as still open.
            critOpened.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.End, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
            critOpened.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, clientActorId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            critOpened.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.TypeSystemId, 14, Criterion.Operators.NotEqual), Criteria.LogicalOperartors.And); //submatters have no impose ERC - they share the ERC of the parent matter

            // Only ids are fetched here; full matters are loaded batch by batch below.
            var matterIds = matterCol.GetIds(StandardAttributes.Id, critOpened);
            if (matterIds.Count == 0)
            {
                return res;
            }

            var factor = 999; //sql server limit = 1000
            // Example: 1500 ids give (int)(1500/999)+1 = 2 rounds, loading 999 and then 501
            // matters.
            var rounds = (int)((decimal)matterIds.Count / (decimal)factor) + 1;
            for (int i = 0; i < rounds; i++)
            {
                var mc = new MatterCollection(context);
                mc.SortDescriptor.Add(MatterEntity.Matter, StandardAttributes.Id, SortOrder.Ascending);
                var ids = matterIds.Skip(i * factor).Take(factor).ToArray();
                mc.Load(new Criterion(MatterEntity.Matter, StandardAttributes.Id, ids, Criterion.Operators.In));

                // Classification links, items and definitions are loaded and wired up in bulk for
                // the batch. Intervenors with their own classifications and the metadata follow.
                // GetERC and Save then find these in memory.
                var cilCol = mc.LoadRelatedClassifications();
                var cicCol = cilCol.LoadRelatedClassificationItems();
                var cdCol = cicCol.LoadRelatedClassificationDefs();
                cicCol.AssignClassificationDefs(cdCol);
                cilCol.AssignClassificationItems(cicCol);
                mc.AssignClassifications(cilCol);

                var iCol = mc.LoadRelatedIntervenors();
                cilCol = iCol.LoadRelatedClassifications();
                cicCol = cilCol.LoadRelatedClassificationItems();
                cdCol = cicCol.LoadRelatedClassificationDefs();
                cicCol.AssignClassificationDefs(cdCol);
                cilCol.AssignClassificationItems(cicCol);
                iCol.AssignClassifications(cilCol);
                mc.AssignIntervenors(iCol);

                var mdCol = mc.LoadRelatedMetaDatas();
                mc.AssignMetaDatas(mdCol);

                foreach (var matter in mc)
                {
                    // An existing client-responsible intervenor keeps its entry and only has its
                    // actor replaced. Otherwise a new intervenor with that role is added.
                    var ercI = BTIntervenor.GetERC(matter);
                    if (ercI != null)
                    {
                        //already ERC 
                        if (ercI.ActorId != newERCActorId)
                        {
                            ercI.ActorId = newERCActorId;
                        }
                    }
                    else
                    {
                        AddIntervenor(matter, ercActor, IntervenorRoleSystemIds.ClientResponsible, false);
                    }

                    // The obligatory-classification rule is switched off before saving, so that
                    // rule does not block saving these matters.
                    matter.Classifications.DisableObligatoryRule = true;
                    res = matter.Save();
                    if (res != Status.Success)
                    {
                        return res;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Copies stored custom metadata into the definition sections in place, matching on Key.
        /// Table sections get the stored rows; other sections get one key-value per definition. A
        /// null data still gives every definition an empty value.
        /// </summary>
        public static void FillCustomMatterMetaDataDef(List<CustomMatterMetaDataDefSection> defSections, CustomMatterMetaData data)
        {
            var dataCMKV = new Dictionary<string, CustomMatterMetaDataKeyValue>();
            var dataT = new Dictionary<string, CustomMatterMetaDataTable>();

            if (data != null)
            {
                if (data.CustomMatterMetaDataKeyValues != null && data.CustomMatterMetaDataKeyValues.Any())
                {
                    // ToDictionary throws if two stored values share a key.
                    dataCMKV = data.CustomMatterMetaDataKeyValues.ToDictionary(x => x.Key);
                }
                if (data.Tables != null && data.Tables.Any())
                {
                    dataT = data.Tables.ToDictionary(x => x.Key);
                }
            }

            foreach (var dMS in defSections)
            {
                if (dMS.IsTable)
                {
                    CustomMatterMetaDataTable kv = null;
                    if (dataT.TryGetValue(dMS.Key, out kv))
                    {
                        // Rows are taken from the stored table as the same list object.
                        dMS.Rows = kv.Rows;
                    }
                }
                else if (dMS.CustomMetaDataDefs != null)
                {
                    foreach (var dMDR in dMS.CustomMetaDataDefs)
                    {
                        CustomMatterMetaDataKeyValue kv = null;
                        if (dataCMKV.TryGetValue(dMDR.Key, out kv))
                        {
                            dMDR.Data = kv;
                        }

                        // A definition with neither a stored match nor a prior Data gets an empty
                        // value carrying its key, so later code never sees null Data.
                        if (dMDR.Data == null)
                        {
                            dMDR.Data = new CustomMatterMetaDataKeyValue() { Key = dMDR.Key };
                        }
                    }
                }
            }
        }
    }
}
