using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Core.Utils;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace OBVATO.Core.BusinessTools
{
    public static class BTAttributionLog
    {
        #region "Methods..."

        /// <summary>
        /// Passed through to the data layer unchanged.
        /// </summary>
        public static IEnumerable<System.Tuple<int, System.DateTime>> GetLastAttributionTimestamps(IEnumerable<int> actorIds, Context context)
        {
            var dataAccess = new DAAttributionLog(context.Storage);
            return dataAccess.GetLastAttributionTimestamps(actorIds);
        }

        /// <summary>
        /// Retourne la liste des derniers logs de classifications enregistrés sur une matière donnée.
        /// </summary>
        /// <param name="matter">La matière"</param>
        /// <param name="maxItems">Le nombre maximum d'items à retourner.</param>
        /// <returns>La liste des attribution logs d'une matière donnée</returns>
        public static IEnumerable<AttributionLog> GetAttributionLogs(Matter matter, uint maxItems, Context context)
        {
            Preconditions.Create()
                .Requires(matter != null, "matter is not defined.")
                .Requires(matter != null && matter.MatterTypeMetaData.MetaDataObject.CastTo<MatterMultipleFormsBaseMetaData>() != null, "matter is not a type of form.")
                .Requires(maxItems > 0, "maxItems must be greater than 0.")
                .Requires(context != null, "context is not defined.")
                .Check();
            // Sorted by AssignedOn descending, so the newest entries come first, capped at
            // maxItems.
            var attributionLogCollection = new AttributionLogCollection(context);
            attributionLogCollection.SortDescriptor.Add(JurisMandatEntity.AttributionLog, AttributionLogAttributes.AssignedOn, SortOrder.Descending);
            // The selected classifications are joined with commas into a single equality
            // criterion.
            if (attributionLogCollection.Load(new Criterion(JurisMandatEntity.AttributionLog, AttributionLogAttributes.ClassificationItemTextIds, string.Join(",", matter.MatterTypeMetaData.MetaDataObject.CastTo<MatterMultipleFormsBaseMetaData>().SelectedClassifications), Criterion.Operators.Equal), 0, maxItems) != Status.Success)
            {
                // Null, not an empty list, signals a load failure.
                return null;
            }

            return attributionLogCollection.ToList<AttributionLog>();
        }

        /// <summary>
        /// Détermine si un intervenant ajouté/modifié est soumis aux règles
        /// de classification pour l'attribution et en écrit le résultat
        /// dans le registre des attributions.
        /// </summary>
        /// <param name="intervenor">Intervenant nouvellement ajouté</param>
        public static bool Add(Intervenor intervenor)
        {
            // Imports and migrations never write attribution logs.
            if (intervenor.Context.IsImportOrMigration())
                return false;

            if (!(intervenor.Matter is FormMatter))
                return false;

            IEnumerable<int> roleIds = intervenor.Context.GetAttributionLogRoles();
            // The first classification whose role is in the list is logged, so an
            // intervenor with no qualifying classification yields false.
            foreach (var classification in intervenor.Classifications)
            {
                // A missing role list means no log is written; a role not in it is skipped.
                if (roleIds == null)
                    return false;
                if (!roleIds.Any(x => x == classification.ClassificationItemId))
                    continue;

                var attributionLog = new AttributionLog(intervenor.Context)
                {
                    ActorId = intervenor.ActorId,
                    MatterId = intervenor.MatterId
                };
                return attributionLog.Save() == Status.Success;
            }

            return false;
        }

        /// <summary>
        /// The role list is read once from roles.txt in the AttributionLog event folder and cached
        /// in the context under "AttributionLogRoles".
        /// </summary>
        private static IEnumerable<int> GetAttributionLogRoles(this Context context)
        {
            if (context["AttributionLogRoles"] == null)
            {
                context["AttributionLogRoles"] = new IntervenorRoleIds(
                    System.IO.Path.Combine(JCPathHelper.GetEventConfigFolder(context, "AttributionLog", ""), "roles.txt")
                );
            }
            return context["AttributionLogRoles"].CastTo<IntervenorRoleIds>().GetRoleIds(context);
        }

        #endregion
    }
}
