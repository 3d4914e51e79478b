using System.Collections.Generic;

namespace OBVATO.Reporting
{
    /// <summary>
    /// Résumé de comptabilité âgée par employé
    /// </summary>
    public class RpTecEmployeeAging
    {
        public List<RpTecEmployeeAgingItem> AgingItems { get; set; }

        public List<string> Intervals { get; set; }
    }
}
