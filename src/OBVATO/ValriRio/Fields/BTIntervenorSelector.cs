using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;

namespace OBVATO.ValriRio.Fields
{
    /// <summary>
    /// Picks the intervenors of a matter by role code, and their relations (representatives) by
    /// relation code. Codes are the CodeOrId of the classification items, compared without case;
    /// several codes may be given separated by commas.
    /// </summary>
    public static class BTIntervenorSelector
    {
        /// <summary>
        /// The intervenors holding one of the roles named by code, in their given order.
        /// </summary>
        public static IEnumerable<Intervenor> GetWorkers(string code, IEnumerable<Intervenor> intervenors, Context context)
        {
            if (intervenors == null) return new List<Intervenor>();
            int[] itemIds = GetItemIds(code, ClassificationSystemIds.IntervenorRole, context);
            return intervenors.Where(x => x.Classifications.Any(y => itemIds.Contains(y.ClassificationItemId))).ToList();
        }

        /// <summary>
        /// The relations of the intervenors that are of one of the kinds named by code.
        /// </summary>
        public static IEnumerable<IntervenorRelation> GetWorkersRelations(string code, IEnumerable<Intervenor> intervenors, Context context)
        {
            if (intervenors == null) return new List<IntervenorRelation>();
            int[] itemIds = GetItemIds(code, ClassificationSystemIds.IntervenorRelations, context);
            return intervenors.Where(x => x != null).SelectMany(x => x.Relations)
                .Where(x => x.Classifications.Any(y => itemIds.Contains(y.ClassificationItemId))).ToList();
        }

        /// <summary>
        /// The relations of the intervenor to the firm of the representative named by code: the
        /// firm kind that goes with the relation kind (Represents: FirmRepresents; Lawyer:
        /// LawyerFirm). Empty when the kind has no firm kind.
        /// </summary>
        public static IEnumerable<IntervenorRelation> GetWorkersRelationsOffice(string code, Intervenor intervenor, Context context)
        {
            List<IntervenorRelation> result = new List<IntervenorRelation>();
            if (intervenor == null || string.IsNullOrEmpty(code)) return result;

            ClassificationDef definition = BTClassification.GetClassificationDef(context, ClassificationSystemIds.IntervenorRelations, false);
            if (definition == null) return result;

            ClassificationItem item = BTClassification.Find(definition, x => code.Equals(x.CodeOrId, StringComparison.OrdinalIgnoreCase));
            if (item == null) return result;

            int systemId = item.SystemId != 0 ? item.SystemId : item.BasedOnSystemId.GetValueOrDefault();
            int officeSystemId;
            if (systemId == IntervenorRelationSystemIds.Represents) officeSystemId = IntervenorRelationSystemIds.FirmRepresents;
            else if (systemId == IntervenorRelationSystemIds.Lawyer) officeSystemId = IntervenorRelationSystemIds.LawyerFirm;
            else return result;

            result.AddRange(intervenor.Relations.Where(x => x.Classifications.Any(y => y.ClassificationItem != null
                && (y.ClassificationItem.SystemId == officeSystemId || (y.ClassificationItem.SystemId == 0 && y.ClassificationItem.BasedOnSystemId == officeSystemId)))));
            return result;
        }

        /// <summary>
        /// The representative of the relation, given the firm of the office relation as its
        /// company (in memory only) when it is a person, so that the firm's name and address are
        /// merged with it. Without an office relation the representative is returned as it is.
        /// </summary>
        public static Actor PatchRelationOffice(IntervenorRelation relation, IntervenorRelation office)
        {
            if (relation == null) return null;
            Actor actor = relation.RelatedTo;
            PhysicalActor person = actor as PhysicalActor;
            MoralActor firm = office != null ? office.RelatedTo as MoralActor : null;
            if (person != null && firm != null && person.CompanyId != firm.Id)
                person.Company = firm;
            return actor;
        }

        private static int[] GetItemIds(string code, int classificationSystemId, Context context)
        {
            if (string.IsNullOrEmpty(code)) return new int[0];
            ClassificationDef definition = BTClassification.GetClassificationDef(context, classificationSystemId, false);
            if (definition == null) return new int[0];

            List<int> ids = new List<int>();
            foreach (string one in code.Split(',').Select(x => x.Trim()).Where(x => x.Length > 0))
            {
                ClassificationItem item = BTClassification.Find(definition, x => one.Equals(x.CodeOrId, StringComparison.OrdinalIgnoreCase));
                if (item != null) ids.Add(item.Id);
            }
            return ids.ToArray();
        }
    }
}
