/*
 * Maps integer class ids to the creators that load business objects, and turns loaded objects into
 * short display text and a localized class label. A static table, filled once by the static
 * constructor, pairs each class id from Classes.ClassIds.Get with a shared singleton creator.
 * GetBusinessObject looks an id up in that table and asks the creator to build the object for an
 * object id and Context. GetDisplayStringValue and GetClassStringValue work on an object that is
 * already loaded, testing its runtime type in a fixed order. GetDisplayStringValue also calls back
 * into GetBusinessObject to resolve what an IdNumber points at.
 */
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using System;
using System.Collections.Generic;
using System.IO;

namespace OBVATO.Core.BusinessTools
{
    public class BTClassId
    {
        /// <summary>
        /// Keyed by class id, with singleton creators as values, so one creator instance serves
        /// every id it is registered under, for example ActorCreator for Actor, MoralActor and
        /// PhysicalActor. Only the static constructor writes to it in this class.
        /// </summary>
        private static Dictionary<int, IBusinessObjectCreator> m_BusinessObjectCreators = new Dictionary<int, IBusinessObjectCreator>();

        /// <summary>
        /// Runs once, before the first use of any static member, so the table is full before
        /// GetBusinessObject reads it. Entries are written through the indexer, so a second
        /// assignment for the same class id replaces the earlier creator instead of throwing.
        /// </summary>
        static BTClassId()
        {
            m_BusinessObjectCreators[Classes.ClassIds.Get(typeof(Actor))] = Utilities.Singleton<ActorCreator>.Instance;
            m_BusinessObjectCreators[Classes.ClassIds.Get(typeof(MoralActor))] = Utilities.Singleton<ActorCreator>.Instance;
            m_BusinessObjectCreators[Classes.ClassIds.Get(typeof(PhysicalActor))] = Utilities.Singleton<ActorCreator>.Instance;
            m_BusinessObjectCreators[Classes.ClassIds.Get(typeof(Matter))] = Utilities.Singleton<MatterCreator>.Instance;
            m_BusinessObjectCreators[Classes.ClassIds.Get(typeof(CorporateBookMatter))] = Utilities.Singleton<MatterCreator>.Instance;
            m_BusinessObjectCreators[Classes.ClassIds.Get(typeof(DevMatter))] = Utilities.Singleton<MatterCreator>.Instance;
            m_BusinessObjectCreators[Classes.ClassIds.Get(typeof(EmployeeMatter))] = Utilities.Singleton<MatterCreator>.Instance;
            m_BusinessObjectCreators[Classes.ClassIds.Get(typeof(ClientMatter))] = Utilities.Singleton<MatterCreator>.Instance;
            m_BusinessObjectCreators[Classes.ClassIds.Get(typeof(Intervenor))] = Utilities.Singleton<IntervenorCreator>.Instance;
            m_BusinessObjectCreators[Classes.ClassIds.Get(typeof(IntervenorRelation))] = Utilities.Singleton<IntervenorRelationCreator>.Instance;
            m_BusinessObjectCreators[Classes.ClassIds.Get(typeof(Activity))] = Utilities.Singleton<ActivityCreator>.Instance;
            m_BusinessObjectCreators[Classes.ClassIds.Get(typeof(ShareTransaction))] = Utilities.Singleton<ShareTransactionCreator>.Instance;
            m_BusinessObjectCreators[Classes.ClassIds.Get(typeof(Administrator))] = Utilities.Singleton<AdministratorCreator>.Instance;
            m_BusinessObjectCreators[Classes.ClassIds.Get(typeof(Director))] = Utilities.Singleton<DirectorCreator>.Instance;
            m_BusinessObjectCreators[Classes.ClassIds.Get(typeof(Shareholder))] = Utilities.Singleton<ShareholderCreator>.Instance;
            m_BusinessObjectCreators[Classes.ClassIds.Get(typeof(CorpoActor))] = Utilities.Singleton<CorpoActorCreator>.Instance;
            m_BusinessObjectCreators[Classes.ClassIds.Get(typeof(Planning))] = Utilities.Singleton<PlanningCreator>.Instance;
            m_BusinessObjectCreators[Classes.ClassIds.Get(typeof(CorpoActor))] = Utilities.Singleton<CorpoActorCreator>.Instance;
            m_BusinessObjectCreators[Classes.ClassIds.Get(typeof(SubLedgerTransaction))] = Utilities.Singleton<SubLedgerTransactionCreator>.Instance;
            m_BusinessObjectCreators[Classes.ClassIds.Get(typeof(ClientBO))] = Utilities.Singleton<ClientBOCreator>.Instance;
            m_BusinessObjectCreators[Classes.ClassIds.Get(typeof(SupplierBO))] = Utilities.Singleton<SupplierBOCreator>.Instance;
            m_BusinessObjectCreators[Classes.ClassIds.Get(typeof(ActivityDefinition))] = Utilities.Singleton<ActivityDefinitionCreator>.Instance;
            m_BusinessObjectCreators[Classes.ClassIds.Get(typeof(Periodicity))] = Utilities.Singleton<PeriodicityCreator>.Instance;
            m_BusinessObjectCreators[Classes.ClassIds.Get(typeof(ClassificationItem))] = Utilities.Singleton<ClassificationItemCreator>.Instance;
            m_BusinessObjectCreators[Classes.ClassIds.Get(typeof(ChatMessage))] = Utilities.Singleton<ChatMessageCreator>.Instance;
            m_BusinessObjectCreators[Classes.ClassIds.Get(typeof(ConflictStatus))] = Utilities.Singleton<ConflictStatusCreator>.Instance;
            m_BusinessObjectCreators[Classes.ClassIds.Get(typeof(GLConciliation))] = Utilities.Singleton<GLConciliationCreator>.Instance;
            m_BusinessObjectCreators[Classes.ClassIds.Get(typeof(GLTransaction))] = Utilities.Singleton<GLTransactionCreator>.Instance;
            m_BusinessObjectCreators[Classes.ClassIds.Get(typeof(SupplierTransaction))] = Utilities.Singleton<SubLedgerTransactionCreator>.Instance;
            m_BusinessObjectCreators[Classes.ClassIds.Get(typeof(ClientTransaction))] = Utilities.Singleton<SubLedgerTransactionCreator>.Instance;
            m_BusinessObjectCreators[Classes.ClassIds.Get(typeof(TrustTransaction))] = Utilities.Singleton<SubLedgerTransactionCreator>.Instance;
            m_BusinessObjectCreators[Classes.ClassIds.Get(typeof(Guide))] = Utilities.Singleton<GuideCreator>.Instance;
            m_BusinessObjectCreators[Classes.ClassIds.Get(typeof(InfoBureau))] = Utilities.Singleton<InfoBureauCreator>.Instance;
            m_BusinessObjectCreators[Classes.ClassIds.Get(typeof(Employee))] = Utilities.Singleton<EmployeeCreator>.Instance;
            m_BusinessObjectCreators[Classes.ClassIds.Get(typeof(IdNumber))] = Utilities.Singleton<IdNumberCreator>.Instance;
            m_BusinessObjectCreators[Classes.ClassIds.Get(typeof(FormMatter))] = Utilities.Singleton<MatterCreator>.Instance;
        }

        /// <summary>
        /// Returns null rather than throwing for a rejected or unregistered class id, so callers
        /// must check the result. The object id and context go unchanged to the creator, and what
        /// comes back for an unknown object id depends on that creator.
        /// </summary>
        public static BusinessObject GetBusinessObject(int  classId, int id, Context context)
        {
            // Negative ids and 203 are turned away before the table lookup, so they yield null
            // even if a creator were registered for them.
            if (classId == 203 || classId < 0)
                return null;

            if (m_BusinessObjectCreators.TryGetValue(classId, out var creator))
            {
                return creator.Create(id, context);
            }

            return null;
        }

        public static string GetDisplayStringValue(BusinessObject bo)
        {
            // The first type test that matches decides the result, so order matters: a class
            // tested here must come before any of its own base classes in this chain, or the base
            // branch takes it. A null bo fails every is test and falls through to String.Empty.
            if (bo is Matter)
            {
                return (bo as Matter).Number;
            }
            if (bo is Actor)
            {
                return (bo as Actor).DisplayName;
            }
            // ClientBO, SupplierBO and ActivityAssignee dereference their Actor directly, so they
            // need it set. Employee below uses ?. and yields null instead.
            if (bo is ClientBO)
            {
                return (bo as ClientBO).Actor.DisplayName;
            }
            if (bo is SupplierBO)
            {
                return (bo as SupplierBO).Actor.DisplayName;
            }
            if (bo is Activity)
            {
                return (bo as Activity).Description;
            }
            if (bo is ActivityDefinition)
            {
                return (bo as ActivityDefinition).Code;
            }
            if (bo is ActivityAssignee)
            {
                return (bo as ActivityAssignee).Actor.DisplayName;
            }
            if (bo is JaltetroDoc)
            {
                return (bo as JaltetroDoc).Name;
            }
            if(bo is ChatMessage)
            {
                // Builds "Title (Number)" from the chat reference; a title Budget with matter
                // number 1234 gives "Budget (1234)". When the title is null or empty, the bare
                // matter number is returned instead, which is null if ChatRef or MatterRef is
                // missing.
                var ret= (bo as ChatMessage).ChatRef?.TitleObject + " (" + (bo as ChatMessage).ChatRef?.MatterRef?.Number + ")";
                return String.IsNullOrEmpty((bo as ChatMessage).ChatRef?.TitleObject)?(bo as ChatMessage).ChatRef?.MatterRef?.Number: ret;
            }
            if(bo is ClassificationItemLink)
            {
                var itemlk = bo as ClassificationItemLink;
                // Null links along the chain become empty text in the concatenation, so the result
                // is at least "/". A definition named Region with path North gives "Region/North".
                return itemlk?.ClassificationItem?.Definition?.Name?.Value+ "/" + itemlk?.ClassificationItem?.PathValue;

            }
            if (bo is ClassificationItem)
            {
                var item = bo as ClassificationItem;
                return item?.Definition?.Name?.Value + "/" + item?.PathValue;

            }
            if (bo is GLConciliation)
            {
                return (bo as GLConciliation).Account.FullName;
            }
            if (bo is GLTransaction)
            {
                return (bo as GLTransaction).Number;
            }
            if (bo is SupplierTransaction)
            {
                var item = bo as SupplierTransaction;
                // Formats as matter number followed by the transaction number in parentheses, e.g.
                // "1234 (77)".
                return item.MatterRef.Number + " (" + item.Number + ")";
            }
            if (bo is Guide)
            {
                return (bo as Guide).Url;
            }
            if (bo is Employee)
            {
                return (bo as Employee).Actor?.DisplayName;
            }
            if (bo is InfoBureau)
            {
                return (bo as InfoBureau).Identifiant;
            }
            if (bo is Fee)
            {
                // Formats as "Code (Description)".
                return (bo as Fee).Code + " (" + (bo as Fee).Description + ")";
            }
            if (bo is IdNumber)
            {
                var obj = bo as IdNumber;

                // Loads the object this IdNumber is attached to through the class-id table. When
                // that object is an Actor, its display name is shown. For any other result,
                // including null from a rejected or unregistered class id, the raw Value is
                // returned.
                var idObj = BTClassId.GetBusinessObject(obj.ObjectClassId, obj.ObjectId, obj.Context);

                if (idObj is OBVATO.Core.DataObjects.Actor)
                    return (idObj as OBVATO.Core.DataObjects.Actor).DisplayName;
                else
                    return obj.Value;
            }
            if (bo is ConflictStatus)
            {
                var cs = bo as ConflictStatus;
                // Formats as "matter number - actor display name".
                return cs.MatterRef.Number + " - " + cs.Actor.DisplayName;
            }
            return String.Empty;
        }
        /// <summary>
        /// Returns a localized CoreStrings label using the same first-match type chain. Only
        /// PhysicalActor and MoralActor are tested, not Actor itself. Fee, IdNumber, ConflictStatus
        /// and ClassificationItem have display text above but no branch here, so they yield
        /// String.Empty, as null does.
        /// </summary>
        public static string GetClassStringValue(BusinessObject bo)
        {
            if (bo is Matter)
            {
                return CoreStrings.MatterClassTypeName;
            }
            if (bo is PhysicalActor)
            {
                return CoreStrings.PhysicalActorClassTypeName;
            }
            if (bo is MoralActor)
            {
                return CoreStrings.MoralActorClassTypeName;
            }
            if (bo is ClientBO)
            {
                return CoreStrings.ClientBOClassTypeName;
            }
            if (bo is SupplierBO)
            {
                return CoreStrings.SupplierBOClassTypeName;
            }
            if (bo is Activity)
            {
                return CoreStrings.ActivityClassTypeName;
            }
            if (bo is ActivityDefinition)
            {
                return CoreStrings.ActivityDefinitionClassTypeName;
            }
            if (bo is ActivityAssignee)
            {
                return CoreStrings.ActivityAssignees;
            }
            if (bo is JaltetroDoc)
            {
                return CoreStrings.JaltetroDocClassTypeName;
            }
            if(bo is ChatMessage)
            {
                return CoreStrings.ChatMessageClassTypeName;
            }
            if(bo is ClassificationItemLink)
            {
                return CoreStrings.ClassificationCollectionTitle;
            }
            // Both general-ledger types share the GeneralLedgerClassTypeName label.
            if (bo is GLConciliation)
            {
                return CoreStrings.GeneralLedgerClassTypeName;
            }
            if (bo is GLTransaction)
            {
                return CoreStrings.GeneralLedgerClassTypeName;
            }
            if (bo is SupplierTransaction)
            {
                return CoreStrings.SupplierTransactionClassTypeName;
            }
            if (bo is Guide)
            {
                return CoreStrings.AnswerTypesGuide;
            }
            if (bo is Employee)
            {
                return CoreStrings.EmployeeClassTypeName;
            }
            if (bo is InfoBureau)
            {
                return CoreStrings.InfoBureauClassTypeName;
            }

            return String.Empty;
        }
    }
}
