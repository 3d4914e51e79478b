/*
 * Keeps a flat copy of a matter in its own row under the matter's id, so matter lists and filters
 * can read its number, type, state, pricing mode, dates, office, client, responsibles, authorized
 * people and classifications without loading the matter. SyncFrom copies these values, picks the
 * first live intervenor of three roles through FirstActorOfRole, builds the search text from the
 * number and description, and saves. A deleted matter deletes the row instead. The properties map
 * one attribute each; several of them are not written by SyncFrom.
 */
using System;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The search index entry of a matter (table indexed_data.matter, same id): its number,
    /// description, type, state, pricing mode, lifetime, client, responsibles, authorized people
    /// and classifications, which the matter lists and filters read. The searched texts are the
    /// number and the description.
    /// </summary>
    public class IndexedMatter : IndexedObject<Matter>
    {
        /// <summary>
        /// Handed to IndexedObject by every constructor, 2 here as for documents.
        /// </summary>
        private const int c_NumberOfPredeterminedColumns = 2;

        public IndexedMatter(Context context = null)
            : this(0, context)
        {
        }

        public IndexedMatter(int internalId, Context context = null)
            : base(internalId, c_NumberOfPredeterminedColumns, context)
        {
        }

        public IndexedMatter(JCAttributeCollection attributes, Context context = null)
            : base(attributes, c_NumberOfPredeterminedColumns, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAIndexedMatter(Context.Storage);
        }

        protected override IBusinessObjectCreator<Matter> InstanceCreator
        {
            get { return Singleton<MatterCreator>.Instance; }
        }

        public override string ToString()
        {
            // Null parts print as empty text, so a matter with only a description shows a leading
            // space, and one with neither shows a single space.
            return Number + " " + Description;
        }

        /// <summary>
        /// Brings the entry in line with the matter and saves it; a deleted matter removes its entry.
        /// </summary>
        public override void SyncFrom(Matter matter)
        {
            if (matter.IsDeleted)
            {
                // Only a stored entry of a saved matter is deleted, and nothing is saved after the
                // delete.
                if (matter.Id != 0 && !IsNew)
                    Delete();
                return;
            }

            Id = matter.Id;
            Number = matter.Number;
            Description = matter.Description;
            // MatterTypeIsNull drives three columns together: Type, TypeSystemId and the
            // restriction array. A matter without a type gets null, null and an empty array, never
            // an array holding 0.
            Type = matter.MatterTypeIsNull ? (int?)null : matter.MatterTypeId;
            TypeSystemId = matter.MatterTypeIsNull ? (int?)null : matter.MatterTypeSystemId;
            // The type ids that the lists' type restrictions (NotOverlaps) test: the matter's type.
            MatterTypeRestrictionIds = matter.MatterTypeIsNull ? new int[0] : new[] { matter.MatterTypeId };
            MatterState = matter.MatterStateClassificationId;
            PricingMode = matter.PricingModeSystemId;
            Start = matter.Start;
            End = matter.End;
            IsRestricted = matter.IsRestricted;
            // An office id of 0 or below is stored as null, so a matter without an office has no
            // office filter value.
            InfoBureauId = matter.InfoBureauId > 0 ? matter.InfoBureauId : (int?)null;
            // The matter holds this id as text, so it is parsed. For example, "42" gives 42, while
            // "" and "A-12" give null, and so does any value outside the int range.
            JurisMandatId = int.TryParse(matter.JurisMandatId, out int jurisMandatId) ? jurisMandatId : (int?)null;

            // Each role keeps only its first live intervenor; a matter with no intervenor in a
            // role stores null for it.
            ClientActorId = FirstActorOfRole(matter, IntervenorRoleSystemIds.Client);
            ResponsibleId = FirstActorOfRole(matter, IntervenorRoleSystemIds.MatterResponsible);
            ERCActorId = FirstActorOfRole(matter, IntervenorRoleSystemIds.ClientResponsible);

            // Deleted authorized people are skipped and duplicates are kept once; an empty result
            // is stored as null.
            int[] assignees = matter.AuthorizedPeople.Where(x => !x.IsDeleted).Select(x => x.ActorId).Distinct().ToArray();
            AssigneeIds = assignees.Length > 0 ? assignees : null;
            ClassificationDefIds = IndexedDataUtility.AddClassificationDefIds(matter.Classifications);
            ClassificationItemIds = IndexedDataUtility.AddClassificationItemIds(matter.Classifications);

            // The number and the description are added before FinalizeSearchParts, which runs
            // before Save.
            AddToSearchParts(Number, true);
            AddToSearchParts(Description, true);
            FinalizeSearchParts();
            Save();
        }

        private static int? FirstActorOfRole(Matter matter, int roleSystemId)
        {
            // "First" follows the order that GetIntervenorFromMatterBySystemId returns, after
            // skipping deleted intervenors.
            Intervenor intervenor = matter.GetIntervenorFromMatterBySystemId(roleSystemId).FirstOrDefault(x => !x.IsDeleted);
            return intervenor != null ? intervenor.ActorId : (int?)null;
        }

        #region Properties

        /// <summary>
        /// The matter type (classification item id).
        /// </summary>
        public int? Type
        {
            get { return Attributes[IndexedMatterAttributes.Type].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedMatterAttributes.Type, value); }
        }

        public int? TypeSystemId
        {
            get { return Attributes[IndexedMatterAttributes.TypeSystemId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedMatterAttributes.TypeSystemId, value); }
        }

        /// <summary>
        /// SyncFrom does not write this column, nor CorpoActorId, MatterFormId, CourtNumber,
        /// FeatureId, Box or Filling; their values come only from whatever loads or sets them.
        /// </summary>
        public int? PreviousTypeSystemId
        {
            get { return Attributes[IndexedMatterAttributes.PreviousTypeSystemId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedMatterAttributes.PreviousTypeSystemId, value); }
        }

        public string Description
        {
            get { return Attributes[IndexedMatterAttributes.Description] as string; }
            set { SetAttribute(IndexedMatterAttributes.Description, value); }
        }

        public string Number
        {
            get { return Attributes[IndexedMatterAttributes.Number] as string; }
            set { SetAttribute(IndexedMatterAttributes.Number, value); }
        }

        /// <summary>
        /// The actor responsible of the matter.
        /// </summary>
        public int? ResponsibleId
        {
            get { return Attributes[IndexedMatterAttributes.ResponsibleId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedMatterAttributes.ResponsibleId, value); }
        }

        /// <summary>
        /// The actor responsible of the client (ERC).
        /// </summary>
        public int? ERCActorId
        {
            get { return Attributes[IndexedMatterAttributes.ERCActorId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedMatterAttributes.ERCActorId, value); }
        }

        public int? ClientActorId
        {
            get { return Attributes[IndexedMatterAttributes.ClientActorId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedMatterAttributes.ClientActorId, value); }
        }

        public int? CorpoActorId
        {
            get { return Attributes[IndexedMatterAttributes.CorpoActorId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedMatterAttributes.CorpoActorId, value); }
        }

        public int[] ClassificationDefIds
        {
            get { return Attributes[IndexedMatterAttributes.ClassificationDefIds] as int[]; }
            set { SetAttribute(IndexedMatterAttributes.ClassificationDefIds, value); }
        }

        public int[] ClassificationItemIds
        {
            get { return Attributes[IndexedMatterAttributes.ClassificationItemIds] as int[]; }
            set { SetAttribute(IndexedMatterAttributes.ClassificationItemIds, value); }
        }

        public int[] AssigneeIds
        {
            get { return Attributes[IndexedMatterAttributes.AssigneeIds] as int[]; }
            set { SetAttribute(IndexedMatterAttributes.AssigneeIds, value); }
        }

        public int[] MatterTypeRestrictionIds
        {
            // After a sync this holds either the matter's single type id or an empty array.
            get { return Attributes[IndexedMatterAttributes.MatterTypeRestrictionIds] as int[]; }
            set { SetAttribute(IndexedMatterAttributes.MatterTypeRestrictionIds, value); }
        }

        public DateTime? Start
        {
            get { return Attributes[IndexedMatterAttributes.Start].CastTo<DateTime?>(); }
            set { SetNullableAttribute(IndexedMatterAttributes.Start, value); }
        }

        public DateTime? End
        {
            get { return Attributes[IndexedMatterAttributes.End].CastTo<DateTime?>(); }
            set { SetNullableAttribute(IndexedMatterAttributes.End, value); }
        }

        /// <summary>
        /// The state of the matter (classification item id of the matter status).
        /// </summary>
        public int? MatterState
        {
            get { return Attributes[IndexedMatterAttributes.MatterState].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedMatterAttributes.MatterState, value); }
        }

        public bool IsRestricted
        {
            get { return Attributes[IndexedMatterAttributes.IsRestricted].CastTo<bool>(); }
            set { SetAttribute(IndexedMatterAttributes.IsRestricted, value); }
        }

        /// <summary>
        /// The system id of the pricing mode of the matter.
        /// </summary>
        public int? PricingMode
        {
            // Holds the matter's pricing mode system id, not a classification item id.
            get { return Attributes[IndexedMatterAttributes.PricingMode].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedMatterAttributes.PricingMode, value); }
        }

        public int? MatterFormId
        {
            get { return Attributes[IndexedMatterAttributes.MatterFormId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedMatterAttributes.MatterFormId, value); }
        }

        public int? JurisMandatId
        {
            get { return Attributes[IndexedMatterAttributes.JurisMandatId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedMatterAttributes.JurisMandatId, value); }
        }

        public int? InfoBureauId
        {
            get { return Attributes[IndexedMatterAttributes.InfoBureauId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedMatterAttributes.InfoBureauId, value); }
        }

        public string CourtNumber
        {
            get { return Attributes[IndexedMatterAttributes.CourtNumber] as string; }
            set { SetAttribute(IndexedMatterAttributes.CourtNumber, value); }
        }

        public int? FeatureId
        {
            get { return Attributes[IndexedMatterAttributes.FeatureId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedMatterAttributes.FeatureId, value); }
        }

        public string Box
        {
            get { return Attributes[IndexedMatterAttributes.Box] as string; }
            set { SetAttribute(IndexedMatterAttributes.Box, value); }
        }

        public string Filling
        {
            get { return Attributes[IndexedMatterAttributes.Filling] as string; }
            set { SetAttribute(IndexedMatterAttributes.Filling, value); }
        }

        #endregion
    }
}
