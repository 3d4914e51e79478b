/*
 * Maps a field tag for a client's representative of a given relation status. The status is
 * resolved in the intervenor-relation classification and the intervenor's relation of that kind is
 * picked. The FieldLoader90 then loads that relation under a status-specific prefix, and the tag
 * is returned rewritten with that prefix. Without an intervenor or a status, the tag comes back
 * unchanged.
 */
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;


namespace OBVATO.ValriRio.Fields
{
    public class CliRepSelector
    {
        public CliRepSelector( Intervenor interv, FieldLoader90 loader )
        {
            m_Loader = loader;
            m_Intervenor = interv;
        }

        public string MapCode( JDFieldOption opt )
        {
            string tag = opt.Tag;
            if ( m_Intervenor != null && !string.IsNullOrEmpty( opt.SelectedIntervenorRepStatus ) )
            {
                // Past this point an empty tag is returned only when the classification definition
                // is missing; an unknown status code still loads with a null relation and rewrites
                // the tag.
                tag = "";
                string tagConst = "CLI_WKA-" + opt.SelectedIntervenorRepStatus.ToUpper() + "_";

                IntervenorRelation rel = null;
                ClassificationDef classificationDef = BTClassification.GetClassificationDef(m_Loader.Context, ClassificationSystemIds.IntervenorRelations, false);
                if (classificationDef != null)
                {
                    ClassificationItem itemREL = BTClassification.Find(classificationDef, x => x.CodeOrId.Equals(opt.SelectedIntervenorRepStatus, System.StringComparison.OrdinalIgnoreCase));
                    if (itemREL != null)
                    {
                        // The first relation carrying the matched classification item wins.
                        rel = m_Intervenor.Relations.FirstOrDefault(x => x.Classifications.Any(y => y.ClassificationItemId == itemREL.Id));
                        // If the client has no relation of the "Represents" kind, a relation to
                        // the actor of the matter responsible is made up for the loading step. If
                        // the matter has no responsible person, no relation is made up.
                        if (rel == null && m_Loader.MatterRef != null && itemREL.SystemId == IntervenorRelationSystemIds.Represents)
                        {
                            // The responsible person is found by the role's SystemId on each
                            // classification's ClassificationItem.
                            Intervenor matterResponsible = m_Loader.MatterRef.Intervenors.FirstOrDefault(x => x.Classifications.Any(y => y.ClassificationItem.SystemId == IntervenorRoleSystemIds.MatterResponsible));
                            if (matterResponsible != null)
                            {
                                rel = new IntervenorRelation(m_Loader.Context);
                                rel.Intervenor = m_Intervenor;
                                rel.RelatedTo = matterResponsible.Actor;
                                rel.RelationId = itemREL.Id;
                                rel.ReferenceNumber = m_Loader.MatterRef.Number;
                            }
                        }
                    }
                    m_Loader.LoadValueInvervenorRep(rel, tagConst);

                    // Drops the tag's first eight characters, so the tag must be at least that
                    // long; e.g. status "rep" and tag "CLI_WKA_NAME" give "CLI_WKA-REP_NAME".
                    tag = tagConst + opt.Tag.Substring(8);
                }
            }
            return tag;
        }

        private Intervenor m_Intervenor { get; set; }
        private FieldLoader90 m_Loader { get; set; }
    }
}
