using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;

namespace OBVATO.ValriRio.Fields
{
    /// <summary>
    /// For a WKA_ field (an intervenor's representative), loads the relation picked by the option
    /// (intervenor role, then relation kind; the first of each when not given) under a
    /// "WKA-&lt;ROLE&gt;-&lt;KIND&gt;_" prefix and returns the field's code under that prefix.
    /// Without any selection the code is returned unchanged.
    /// </summary>
    public class IntervenorRepSelector
    {
        private const string c_Prefix = "WKA_";

        public IntervenorRepSelector(List<Intervenor> intervenors, FieldLoader90 loader)
        {
            m_Intervenors = intervenors ?? new List<Intervenor>();
            m_Loader = loader;
        }

        public string MapCode(JDFieldOption opt)
        {
            string tag = opt.Tag;
            string status = opt.SelectedIntervenorStatus ?? "";
            string repStatus = opt.SelectedIntervenorRepStatus ?? "";
            if ((status.Length == 0 && repStatus.Length == 0) || !tag.StartsWith(c_Prefix)) return tag;

            IEnumerable<Intervenor> intervenors = status.Length > 0
                ? BTIntervenorSelector.GetWorkers(status, m_Intervenors, m_Loader.Context)
                : m_Intervenors;
            IEnumerable<IntervenorRelation> relations = repStatus.Length > 0
                ? BTIntervenorSelector.GetWorkersRelations(repStatus, intervenors, m_Loader.Context)
                : intervenors.SelectMany(x => x.Relations);

            string tagConst = "WKA-" + status.ToUpper() + "-" + repStatus.ToUpper() + "_";
            m_Loader.LoadValueInvervenorRep(relations.FirstOrDefault(), tagConst);

            return tagConst + tag.Substring(c_Prefix.Length);
        }

        private List<Intervenor> m_Intervenors;
        private FieldLoader90 m_Loader;
    }
}
