/*
 * Copies matters from a source context (Context.ContextFrom) into a target context
 * (Context.ContextTo) as one step of a migration driven by BaseImporter. The constructor supplies
 * the loader, Initialize resolves role ids and an optional filter, then Import runs once per
 * loaded matter and Terminate runs at the end. For each record, CopyMatter builds an unsaved
 * target matter with translated intervenors, metadata, referencements and number; Import then
 * saves it, patches its parameter metadata and authorized people, and records the new id. Ids are
 * translated through the shared Context.Mappings tables, which this importer reads and extends
 * with matter and class mappings. The role-id fields set in Initialize are read by later calls, so
 * Initialize must run before any Import.
 */
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.Income;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.ImportExport
{
    /// <summary>
    /// Both type arguments are Matter because source and target records share one type and differ
    /// only in the context they belong to.
    /// </summary>
    internal class MatterImporter : BaseImporter<Matter, Matter>
    {
        /// <summary>
        /// System id of the matter type whose classification dependencies Terminate copies; the
        /// same system id is looked up in both contexts.
        /// </summary>
        private const int DependencyMatterTypeSystemId = 15;

        /// <summary>
        /// The loader sorts source matters by matter type, then info bureau (null values first in
        /// both), then by id, so records come to Import in that order.
        /// </summary>
        public MatterImporter(MigrationContext context) : base(context, "matter", 
            x => { 
                MatterCollection matters = new MatterCollection(x);
                matters.SortDescriptor.Add(MatterEntity.Instance, MatterAttributes.MatterTypeClassificationId, SortOrder.Ascending, SortNullOptions.NullsFirst);
                matters.SortDescriptor.Add(MatterEntity.Instance, MatterAttributes.InfoBureauId, SortOrder.Ascending, SortNullOptions.NullsFirst);
                matters.SortDescriptor.Add(MatterEntity.Instance, StandardAttributes.Id, SortOrder.Ascending);
                return matters;}
        , null, false)
        {
        }

        public override bool Validate()
        {
            return true;
        }

        private int m_ClientRoleId;
        private int m_SupplierRoleId;
        /// <summary>
        /// The responsible role and the reference role list come from the source context, because
        /// CanMigrate compares them with roles of source intervenors before translation.
        /// </summary>
        private int m_ErcRoleId;
        private int[] m_SourceReferenceRoleIds;

        protected override Status Initialize()
        {
            m_ClientRoleId = BTClassification.GetClassificationItemBySystemId(IntervenorRoleSystemIds.Client, ClassificationSystemIds.IntervenorRole, Context.ContextTo).Id;
            m_SupplierRoleId = BTClassification.GetClassificationItemBySystemId(IntervenorRoleSystemIds.Supplier, ClassificationSystemIds.IntervenorRole, Context.ContextTo).Id;
            m_ErcRoleId = BTClassification.GetClassificationItemBySystemId(IntervenorRoleSystemIds.ClientResponsible, ClassificationSystemIds.IntervenorRole, Context.ContextFrom).Id;
            // Source roles whose intervenors are migrated even when Context.MigrateIntervenors is
            // off; the responsible role is in the list but CanMigrate decides it before the list
            // is reached.
            m_SourceReferenceRoleIds = new int[]
            {
                BTClassification.GetClassificationItemBySystemId(IntervenorRoleSystemIds.Client, ClassificationSystemIds.IntervenorRole, Context.ContextFrom).Id,
                BTClassification.GetClassificationItemBySystemId(IntervenorRoleSystemIds.Supplier, ClassificationSystemIds.IntervenorRole, Context.ContextFrom).Id,
                m_ErcRoleId,
                BTClassification.GetClassificationItemBySystemId(IntervenorRoleSystemIds.MatterResponsible, ClassificationSystemIds.IntervenorRole, Context.ContextFrom).Id,
                BTClassification.GetClassificationItemBySystemId(IntervenorRoleSystemIds.Employee, ClassificationSystemIds.IntervenorRole, Context.ContextFrom).Id,
                BTClassification.GetClassificationItemBySystemId(IntervenorRoleSystemIds.EmployeeInvolvedInMatter, ClassificationSystemIds.IntervenorRole, Context.ContextFrom).Id
            };
            // Criteria is replaced only when at least one condition was added; with no matter ids
            // and suppliers migrated, the property keeps whatever value it already had.
            Criteria criteria = new Criteria();
            // A null or empty MatterIds array means no restriction by id.
            if (Context.MatterIds != null && Context.MatterIds.Length > 0) 
            {
                criteria.Add(new Criterion(MatterEntity.Instance, StandardAttributes.Id, Context.MatterIds, Criterion.Operators.In), OBVATO.Core.Filter.Criteria.LogicalOperartors.And);
            }
            if (!Context.MigrateSuppliers)
            {
                // The supplier matter type is resolved in the source context, since the criterion
                // filters source records.
                int supplierMatterTypeId = BTClassification.GetClassificationItemBySystemId(SystemClassificationItemIds.SupplierMatter,
                       ClassificationSystemIds.MatterTypes, Context.ContextFrom).Id;
                criteria.Add(new Criterion(MatterEntity.Instance, MatterAttributes.MatterTypeClassificationId, supplierMatterTypeId, Criterion.Operators.Different), OBVATO.Core.Filter.Criteria.LogicalOperartors.And);
            }
            if (criteria.IsEmpty == false) Criteria = criteria;
            return Status.Ok;
        }

        /// <summary>
        /// Returns SkipRecord when no target matter could be created, or the Save status when
        /// saving fails; in both cases no mapping is recorded for this source id.
        /// </summary>
        protected override Status Import(Matter from)
        {
            Matter to = CopyMatter(from);
            if (to == null)
                return Status.SkipRecord;

            Status status = to.Save();
            if (status != Status.Ok)
                return status;

            // Runs after the save so that the client intervenor id written into invoice addresses
            // and emails belongs to the saved record.
            FixMetadata(to);

            // Needs the saved matter, because each authorized person gets to.Id as its MatterId
            // and is saved on its own.
            TransfertAuthorizedMatterPeople(from, to);
            // Later lookups of this source id, such as a child's ParentId or PreviousInstanceId in
            // CopyMatter, resolve through this mapping.
            Context.Mappings.MatterMapping.Add(from.Id, to.Id);
            Context.Mappings.MatterIdToClassIdMapper.Add(to.Id, to.ClassId);
            return status;
        }

        protected override void Terminate()
        {
            base.Terminate();

            // Nothing happens unless the matter type with this system id exists in both contexts.
            ClassificationItem oldItem = BTClassification.GetClassificationItemBySystemId(DependencyMatterTypeSystemId,
                    ClassificationSystemIds.MatterTypes, Context.ContextFrom);
            ClassificationItem newItem = BTClassification.GetClassificationItemBySystemId(DependencyMatterTypeSystemId,
                    ClassificationSystemIds.MatterTypes, Context.ContextTo);
            if (oldItem != null && newItem != null)
            {
                ClassificationItemDependencyCollection from = new ClassificationItemDependencyCollection(Context.ContextFrom);
                Criteria criteria = new Criteria();
                criteria.Add(new Criterion(ListEntity.ClassificationItemDependency, ClassificationItemDependencyAttributes.DependsOnItemId, oldItem.Id));
                from.Load(criteria);

                ClassificationItemDependencyCollection to = new ClassificationItemDependencyCollection(Context.ContextTo);
                criteria = new Criteria();
                criteria.Add(new Criterion(ListEntity.ClassificationItemDependency, ClassificationItemDependencyAttributes.DependsOnItemId, newItem.Id));
                to.Load(criteria);

                // Each source dependency gets its dependent item translated and is added against
                // the target item unless the target already has a dependency for that item. Items
                // added earlier in this loop count too, so two source rows that map to the same
                // target item yield one row.
                foreach (ClassificationItemDependency bo in from)
                {
                    int newItemId = Context.Mappings.ClassificationItemMapping.Get(bo.ClassificationItemId);
                    if (to.Any(x => x.ClassificationItemId == newItemId))
                    {
                        continue;
                    }

                    to.Add(new ClassificationItemDependency(Context.ContextTo) { ClassificationItemId = newItemId, DependsOnItemId = newItem.Id });
                }

                // Saves only when something was added.
                if (to.IsDirty) to.Save();
            }
        }

        /// <summary>
        /// Builds the target matter without saving it; returns null only when no matter type in the
        /// target context can produce one.
        /// </summary>
        private Matter CopyMatter(Matter from)
        {
            Matter to = null;
            // The mapped matter type is used only if it is the same system type as the source or
            // based on it; otherwise creation falls back to the source matter type system id.
            int newMatterTypeId = Context.Mappings.ClassificationItemMapping.Get(from.MatterTypeId);
            ClassificationItem newMatterType = Singleton<ClassificationItemCreator>.Instance.Create(newMatterTypeId, Context.ContextTo);
            if (newMatterType != null && (newMatterType.SystemId == from.MatterTypeSystemId || newMatterType.BasedOnSystemId == from.MatterTypeSystemId))
            {
                to = BTMatter.CreateMatter(newMatterType, Context.ContextTo);
            }
            if (to == null)
            {
                to = BTMatter.CreateMatter(from.MatterTypeSystemId, Context.ContextTo);
            }
            if (to == null)
            {
                return null;
            }
            // The listed attributes are the ones set again below or by CreateMatter with
            // target-side values, so source ids are not kept.
            to.CopyFrom(from, false, MatterAttributes.ParentId, MatterAttributes.PreviousInstanceId, MatterAttributes.MatterStateClassificationId,
                MatterAttributes.InfoBureauId, MatterAttributes.Number, MatterAttributes.MatterTypeClassificationId, MatterAttributes.InfoBureauId);

            // A non-positive mapped bureau id means the source bureau has no counterpart, so the
            // matter goes to the target context's current info bureau.
            int infoBureauId = Context.Mappings.InfoBurreauMapping.Get(from.InfoBureauId);
            if (infoBureauId > 0)
                to.InfoBureauId = infoBureauId;
            else
            {
                to.InfoBureauRef = Context.ContextTo.GetCurrentInfoBureau();
            }

            // A ParentId of 0 means no parent.
            if (from.ParentId != 0)
            {
                to.ParentId = Context.Mappings.MatterMapping.Get(from.ParentId);
            }

            // For PreviousInstanceId, null and 0 both mean no previous instance.
            if(from.PreviousInstanceId.GetValueOrDefault() != 0)
            {
                to.PreviousInstanceId = Context.Mappings.MatterMapping.Get(from.PreviousInstanceId.Value);
            }

            if(from.MatterStateClassificationId.HasValue)
            {
                to.MatterStateClassificationId = Context.Mappings.ClassificationItemMapping.Get(from.MatterStateClassificationId.Value);
            }

            TransfertIntervenors(from, to);
            TransfertMetadata(from, to);

            if(Context.MigrateMatterNotes)
            {
                MigrationUtils.TransfertNotes(from.Notes, to.Notes, to);
            }

            // A referencement is dropped when its actor has no mapping or its parent maps to 0.
            // For example, actor 7 mapped to 40 with parent 12 mapped to 0 is skipped; a
            // referencement with no parent only needs its actor mapped.
            foreach(Referencement referencement in from.Referencements)
            {
                int actorId = Context.Mappings.ActorMapping.Get(referencement.ActorId);
                int? referencementId = null;
                if((referencement.ParentId ?? 0) != 0)
                {
                    referencementId = Context.Mappings.ReferencementMapping.Get(referencement.ParentId.Value);
                }
                if(actorId == 0 || (referencementId.HasValue && referencementId.Value == 0))
                {
                    // Actor or parent is not available anymore. Do not migrate
                    continue;
                }

                Referencement newReferencement = new Referencement(to.Context);
                newReferencement.CopyFrom(referencement, false, ReferencementAttributes.ParentId, ReferencementAttributes.ActorId);
                newReferencement.ActorId = actorId;
                if (referencementId.HasValue)
                {
                    newReferencement.ParentId = referencementId.Value;
                }

                to.Referencements.Add(newReferencement);
            }

            MigrationUtils.TransfertClassificationItemLink(to, from.Classifications, Context);
            // Numbering runs last, after the intervenors are attached, because a dependent number
            // comes from the matter's client or supplier intervenor.
            SetNumber(from, to);

            return to;
        }

        /// <summary>
        /// Skips actors that map to 0 and any actor already authorized on the target matter with
        /// the same exclusion and user-defined flags.
        /// </summary>
        private void TransfertAuthorizedMatterPeople(Matter from, Matter to)
        {
            foreach(AuthorizedMatterActor authorizedActorFrom in from.AuthorizedPeople)
            {
                int actorId = Context.Mappings.ActorMapping.Get(authorizedActorFrom.ActorId);
                if (actorId == 0)
                    continue;

                if (to.AuthorizedPeople.Any(x => x.ActorId == actorId && x.IsExclusion == authorizedActorFrom.IsExclusion && x.IsUserDefined == authorizedActorFrom.IsUserDefined))
                    continue;

                AuthorizedMatterActor actor = new AuthorizedMatterActor(to.Context);
                actor.CopyFrom(authorizedActorFrom, false, AuthorizedMatterUserAttributes.ActorId, AuthorizedMatterUserAttributes.MatterId);
                actor.ActorId = actorId;
                actor.MatterId = to.Id;
                actor.Save();
            }
        }

        /// <summary>
        /// An intervenor is copied only if its actor has a mapping and CanMigrate accepts its
        /// source role; actor and role ids are then translated and the copy is attached to the
        /// target matter.
        /// </summary>
        private void TransfertIntervenors(Matter from, Matter to)
        {
            foreach(Intervenor intervenorFrom in from.Intervenors)
            {
                if (!Context.Mappings.ActorMapping.ContainsKey(intervenorFrom.ActorId) || !CanMigrate(intervenorFrom.ActorId, intervenorFrom.RoleId))
                    continue;

                Intervenor intervenorTo = new Intervenor(to.Context);
                intervenorTo.CopyFrom(intervenorFrom, false, null);
                intervenorTo.ActorId = Context.Mappings.ActorMapping.Get(intervenorFrom.ActorId);
                intervenorTo.RoleId = Context.Mappings.ClassificationItemMapping.Get(intervenorFrom.RoleId);
                intervenorTo.Matter = to;

                TransfertIntervenorRelations(intervenorFrom, intervenorTo);
                TransfertIntervenorMetadata(intervenorFrom, intervenorTo);

                to.Intervenors.Add(intervenorTo);
            }
        }

        /// <summary>
        /// Relations whose related actor has no mapping are dropped; kept ones get translated actor
        /// and relation type ids.
        /// </summary>
        private void TransfertIntervenorRelations(Intervenor intervenorFrom, Intervenor intervenorTo)
        {
            foreach(IntervenorRelation relationFrom in intervenorFrom.Relations)
            {
                IntervenorRelation relationTo = new IntervenorRelation(intervenorTo.Context);
                if (!Context.Mappings.ActorMapping.ContainsKey(relationFrom.RelatedToId))
                    continue;
                relationTo.CopyFrom(relationFrom, false, null);
                relationTo.RelatedToId = Context.Mappings.ActorMapping.Get(relationFrom.RelatedToId);
                relationTo.RelationId = Context.Mappings.ClassificationItemMapping.Get(relationFrom.RelationId);
                relationTo.Intervenor = intervenorTo;

                intervenorTo.Relations.Add(relationTo);
            }
        }

        /// <summary>
        /// After the generic metadata copy, the ledger metadata's address id still holds a source
        /// id and is translated through AddressMapping.
        /// </summary>
        private void TransfertIntervenorMetadata(Intervenor intervenorFrom, Intervenor intervenorTo)
        {
            MigrationUtils.TransfertMetadata(intervenorFrom.MetaDataCollection, intervenorTo.MetaDataCollection);

            if (intervenorTo.IntervenorLedgerMetaData != null)
            {
                IntervenorLedgerBaseMetaData metaData = intervenorTo.IntervenorLedgerMetaData.MetaDataObject.CastTo<IntervenorLedgerBaseMetaData>();
                metaData.AddressId = Context.Mappings.AddressMapping.Get(metaData.AddressId);
            }
        }

        /// <summary>
        /// Corporate book metadata points at an actor; it is loaded in the source context, and its
        /// id (or the stored id if it was not found) is translated to the target actor.
        /// </summary>
        private void TransfertMetadata(Matter from, Matter to)
        {
            MigrationUtils.TransfertMetadata(from.MetaDataCollection, to.MetaDataCollection);

            foreach(MetaData metaData in to.MetaDataCollection)
            {
                if (metaData.MetaDataObject is CorporateBookMatterBaseMetaData)
                {
                    CorporateBookMatterBaseMetaData corpBook = metaData.MetaDataObject.CastTo<CorporateBookMatterBaseMetaData>();
                    Actor actor = Singleton<ActorCreator>.Instance.Create(corpBook.ForActorId, from.Context);
                    corpBook.ForActorId = Context.Mappings.ActorMapping.Get(actor != null ? actor.Id : corpBook.ForActorId);
                }
            }
        }

        /// <summary>
        /// All id fixes need the target client intervenor; without one the method returns before
        /// the parameter metadata is saved.
        /// </summary>
        private void FixMetadata(Matter to)
        {
            if(to.MatterParameterMetaData != null)
            {
                //Fix id of classification items
                MatterParameterBaseMetaData metaData = to.MatterParameterMetaData.MetaDataObject.CastTo<MatterParameterBaseMetaData>();
                Intervenor intervenor = to.Intervenors.FirstOrDefault(x => x.RoleId == m_ClientRoleId);
                if (intervenor == null)
                {
                    return;
                }

                if(metaData.InvoiceAddresses != null)
                {
                    foreach(MatterInvoiceAddress item in metaData.InvoiceAddresses)
                    {
                        item.IntervenorId = intervenor.Id;
                        item.AddressId = Context.Mappings.AddressMapping.Get(item.AddressId.GetValueOrDefault());
                    }
                }

                if (metaData.InvoiceEmails != null)
                {
                    foreach (MatterInvoiceEmail item in metaData.InvoiceEmails)
                    {
                        item.IntervenorId = intervenor.Id;
                        item.EmailId = Context.Mappings.EmailMapping.Get(item.EmailId.GetValueOrDefault());
                    }
                }

                // The tax group and the four credit-limit activity ids follow one rule: a mapped
                // id is replaced, an unmapped one is cleared. For example, 5 mapped to 18 becomes
                // 18, and an unmapped 5 becomes null.
                if (metaData.TaxGroupClassificationItemId.HasValue)
                {
                    if (Context.Mappings.ClassificationItemMapping.ContainsKey(metaData.TaxGroupClassificationItemId.Value))
                    {
                        metaData.TaxGroupClassificationItemId = Context.Mappings.ClassificationItemMapping.Get(metaData.TaxGroupClassificationItemId.Value);
                    }
                    else
                    {
                        metaData.TaxGroupClassificationItemId = null;
                    }
                }

                if(metaData.CreditLimitInfo != null)
                {
                    if(metaData.CreditLimitInfo.BlockPriceActivityDefinitionId.HasValue)
                    {
                        if(Context.Mappings.ActivityDefMapping.ContainsKey(metaData.CreditLimitInfo.BlockPriceActivityDefinitionId.Value))
                        {
                            metaData.CreditLimitInfo.BlockPriceActivityDefinitionId = Context.Mappings.ActivityDefMapping.Get(metaData.CreditLimitInfo.BlockPriceActivityDefinitionId.Value);
                        }
                        else
                        {
                            metaData.CreditLimitInfo.BlockPriceActivityDefinitionId = null;
                        }
                    }

                    if (metaData.CreditLimitInfo.BlockTimeActivityDefinitionId.HasValue)
                    {
                        if (Context.Mappings.ActivityDefMapping.ContainsKey(metaData.CreditLimitInfo.BlockTimeActivityDefinitionId.Value))
                        {
                            metaData.CreditLimitInfo.BlockTimeActivityDefinitionId = Context.Mappings.ActivityDefMapping.Get(metaData.CreditLimitInfo.BlockTimeActivityDefinitionId.Value);
                        }
                        else
                        {
                            metaData.CreditLimitInfo.BlockTimeActivityDefinitionId = null;
                        }
                    }

                    if (metaData.CreditLimitInfo.WarnPriceActivityDefinitionId.HasValue)
                    {
                        if (Context.Mappings.ActivityDefMapping.ContainsKey(metaData.CreditLimitInfo.WarnPriceActivityDefinitionId.Value))
                        {
                            metaData.CreditLimitInfo.WarnPriceActivityDefinitionId = Context.Mappings.ActivityDefMapping.Get(metaData.CreditLimitInfo.WarnPriceActivityDefinitionId.Value);
                        }
                        else
                        {
                            metaData.CreditLimitInfo.WarnPriceActivityDefinitionId = null;
                        }
                    }

                    if (metaData.CreditLimitInfo.WarnTimeActivityDefinitionId.HasValue)
                    {
                        if (Context.Mappings.ActivityDefMapping.ContainsKey(metaData.CreditLimitInfo.WarnTimeActivityDefinitionId.Value))
                        {
                            metaData.CreditLimitInfo.WarnTimeActivityDefinitionId = Context.Mappings.ActivityDefMapping.Get(metaData.CreditLimitInfo.WarnTimeActivityDefinitionId.Value);
                        }
                        else
                        {
                            metaData.CreditLimitInfo.WarnTimeActivityDefinitionId = null;
                        }
                    }
                }
            }
            if (to.MatterParameterMetaData != null)
                to.MatterParameterMetaData.Save();
        }

        /// <summary>
        /// Employee matters always get a freshly generated number.
        /// </summary>
        private void SetNumber(Matter from, Matter to)
        {
            if(to is EmployeeMatter)
            {
                SetNextNumber(to);
                return;
            }

            // At this point we just copied the matter. Ids have been filled but not translated to target id
            if((to.MatterTypeSystemId != SystemClassificationItemIds.SupplierMatter && Context.UseSourceNumbers) || (to.MatterTypeSystemId == SystemClassificationItemIds.SupplierMatter && Context.UseSuppliersSourceNumbers))
            {
                to.Number = Context.NumberPrefix + from.Number;
            }
            else
            {
                SetNextNumber(to);
            }
        }

        /// <summary>
        /// Client matters take the client's number directly, even when it is null. All other types
        /// get the next number from the matter's number expression, based on the dependent number
        /// when one exists.
        /// </summary>
        private void SetNextNumber(Matter to)
        {
            string number = GetDepenendentNumber(to); //Will return null for an internal matter.

            if (to is ClientMatter)
            {
                to.Number = number;
                return;
            }

            NumberExpression exp = BTNumberExpression.GetForMatter(to.ClassId, to.MatterTypeRef, to.Context);
            string nextNumber = null;
            if (!string.IsNullOrEmpty(number))
            {
                nextNumber = exp.GetNextNumber(number);
            }
            else
            {
                nextNumber = exp.GetNextNumber();
            }

            to.MatterNumberExpression = new MatterNumberExpressionMetaData();
            // When the expression has a version, the raw result is stored on the metadata and the
            // number keeps it with brackets removed; otherwise the raw result is the number. The
            // expression text is stored in both cases.
            if (exp.Version != null)
            {
                to.MatterNumberExpression.NumberExpression = nextNumber;
                to.Number = exp.RemoveBrackets(nextNumber);
            }
            else
            {
                to.Number = nextNumber;
            }
            to.MatterNumberExpression.Expression = exp.Expression;
        }

        /// <summary>
        /// Returns null when the matter has no client intervenor or its actor id is 0.
        /// </summary>
        private ClientBO GetClient(Matter to)
        {
            Intervenor intervenor = to.Intervenors.FirstOrDefault(x => x.RoleId == m_ClientRoleId);
            if (intervenor == null)
            {
                return null;
            }

            if (intervenor.ActorId == 0)
            {
                return null;
            }

            return BTActor.GetClientBO(intervenor.ActorId, to.Context, false);
        }

        /// <summary>
        /// Returns null when the matter has no supplier intervenor or its actor id is 0.
        /// </summary>
        public SupplierBO GetSupplier(Matter to)
        {
            Intervenor intervenor = to.Intervenors.FirstOrDefault(x => x.RoleId == m_SupplierRoleId);
            if (intervenor == null)
            {
                return null;
            }

            if (intervenor.ActorId == 0)
            {
                return null;
            }

            return BTActor.GetSupplierBO(intervenor.ActorId, to.Context, false);
        }

        /// <summary>
        /// Supplier matters use the supplier's number, internal matters get null, and all other
        /// types use the client's number. The result is null when the needed party is missing.
        /// </summary>
        protected virtual string GetDepenendentNumber(Matter to)
        {
            if (to.MatterTypeSystemId == SystemClassificationItemIds.SupplierMatter)
            {
                SupplierBO supplier = GetSupplier(to);
                if (supplier != null)
                    return supplier.Number;
            }
            else if (to.MatterTypeSystemId == SystemClassificationItemIds.InternalMatter)
            {
                return null;
            }
            else
            {
                ClientBO clientBO = GetClient(to);
                if (clientBO != null)
                    return clientBO.Number;
            }
            return null;
        }

        /// <summary>
        /// roleId is a source role. The responsible role is decided only by
        /// Context.ResponsibleCanBeImported, even when MigrateIntervenors is on. Other roles are
        /// accepted when MigrateIntervenors is set, and otherwise only when they are in
        /// m_SourceReferenceRoleIds.
        /// </summary>
        private bool CanMigrate(int actorId, int roleId)
        {
            if(roleId == m_ErcRoleId)
            {
                return Context.ResponsibleCanBeImported(actorId);
            }
            if (Context.MigrateIntervenors)
                return true;
            return m_SourceReferenceRoleIds.Contains(roleId);
        }
    }
}
