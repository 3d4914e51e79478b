/*
 * Rewrites a field tag that carries a representative relation status. The status code is matched,
 * ignoring case, against the intervenor-relation classification. The intervenor's relation with
 * that item is handed to the FieldLoader90 under a status-specific prefix, and the tag is returned
 * with that prefix. Without an intervenor or a status, the tag comes back unchanged.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.ValriRio.Fields
{
    public class AvpRepSelector
    {
        public AvpRepSelector(Intervenor interv, FieldLoader90 loader)
        {
            m_Loader = loader;
            m_Intervenor = interv;
        }

        public string MapCode(JDFieldOption opt)
        {
            string tag = opt.Tag;
            if (m_Intervenor != null && !string.IsNullOrEmpty(opt.SelectedIntervenorRepStatus))
            {
                // From here on the result stays empty unless the status code is found, so an
                // unknown status or a missing classification yields an empty tag rather than the
                // original one.
                tag = "";
                ClassificationDef classificationDef = BTClassification.GetClassificationDef(m_Loader.Context, ClassificationSystemIds.IntervenorRelations, false);
                if (classificationDef != null)
                {
                    ClassificationItem itemREL = BTClassification.Find(classificationDef, x => x.CodeOrId.Equals(opt.SelectedIntervenorRepStatus, StringComparison.OrdinalIgnoreCase));
                    if (itemREL != null)
                    {

                        string tagConst = "AVP_WKA-" + opt.SelectedIntervenorRepStatus.ToUpper() + "_";

                        IntervenorRelation rel = null;
                        // The first relation carrying the matched item is taken; it may be null
                        // and is still passed to the loader.
                        rel = m_Intervenor.Relations.FirstOrDefault(x => x.Classifications.Any(y => y.ClassificationItemId == itemREL.Id));
                        IEnumerable<IntervenorRelation> reps = BTIntervenorSelector.GetWorkersRelationsOffice(opt.SelectedIntervenorRepStatus, m_Intervenor, m_Loader.Context);

                        m_Loader.LoadValueInvervenorRep(rel, tagConst);

                        // Drops the tag's first eight characters, so the tag must be at least that
                        // long; e.g. status "rep" and tag "AVP_WKA_NAME" give "AVP_WKA-REP_NAME".
                        tag = tagConst + opt.Tag.Substring(8);
                    }
                }
            }
            return tag;
        }

        private Intervenor m_Intervenor { get; set; }
        private FieldLoader90 m_Loader { get; set; }
    }
}
