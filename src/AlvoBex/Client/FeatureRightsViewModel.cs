/*
 * Gathers the per-area rights objects, one property per area such as activities, admin, documents,
 * matters, ledger and reports. RightsViewModel holds four of these, one each for read, write, add
 * and delete.
 */
namespace AlvoBex.Client
{
    public class FeatureRightsViewModel
    {
        public ActivitiesFeatureRights ActivitiesFeatureRights { get; set; }

        public AdminFeatureRights AdminFeatureRights { get; set; }

        public CorpoFeatureRights CorpoFeatureRights { get; set; }

        public DocumentFeatureRights DocumentFeatureRights { get; set; }

        public GeneralFeatureRights GeneralFeatureRights { get; set; }

        public ValriRioFeatureRights ValriRioFeatureRights { get; set; }

        public MatterFeatureRights MatterFeatureRights { get; set; }

        /// <summary>
        /// Second matter rights object, kept alongside MatterFeatureRights.
        /// </summary>
        public MatterFeatureRights_2 MatterFeatureRights_2 { get; set; }
        
        public OtherFeatureRights OtherFeatureRights { get; set; }

        public PeopleFeatureRights PeopleFeatureRights { get; set; }

        public LedgerFeatureRights LedgerFeatureRights { get; set; }

        public LedgerFeatureRights_2 LedgerFeatureRights_2 { get; set; }

        public ReportFeatureRights ReportFeatureRights { get; set; }
    }
}
