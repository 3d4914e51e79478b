using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;

namespace OBVATO.ValriRio.Fields
{
    /// <summary>
    /// For a WRK_ field whose option names an intervenor role, loads the first intervenor of the
    /// matter holding that role under a "WRK-&lt;ROLE&gt;_" prefix and returns the field's code
    /// under that prefix. Without a selection the code is returned unchanged.
    /// </summary>
    public class IntervenorSelector
    {
        private const string c_Prefix = "WRK_";

        public IntervenorSelector(List<Intervenor> intervenors, FieldLoader90 loader)
        {
            m_Intervenors = intervenors ?? new List<Intervenor>();
            m_Loader = loader;
        }

        public string MapCode(JDFieldOption opt)
        {
            string tag = opt.Tag;
            if (string.IsNullOrEmpty(opt.SelectedIntervenorStatus) || !tag.StartsWith(c_Prefix)) return tag;

            string tagConst = "WRK-" + opt.SelectedIntervenorStatus.ToUpper() + "_";
            Intervenor interv = BTIntervenorSelector.GetWorkers(opt.SelectedIntervenorStatus, m_Intervenors, m_Loader.Context).FirstOrDefault();
            m_Loader.LoadValueInvervenor(interv, tagConst);

            return tagConst + tag.Substring(c_Prefix.Length);
        }

        private List<Intervenor> m_Intervenors;
        private FieldLoader90 m_Loader;
    }
}
