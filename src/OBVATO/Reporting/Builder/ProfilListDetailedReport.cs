/*
 * Lists roles for a detailed profile report. FetchData loads the roles named by RoleIds, or every
 * role when RoleIds is null. For each role whose SystemId is 0 it builds an RpRole, passing the
 * full feature definition list from PermissionManager.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using System.Collections.Generic;

namespace OBVATO.Reporting.Builder
{
    public class ProfilListDetailedReport : BaseReport, IReportBuilder
    {
        private int[]? m_RoleIds;

        public ProfilListDetailedReport(Context context) : base(context) {
            Title = "Liste des profils détaillé";
            SubTitle = "";
        }

        public override int GetReportSystemId()
        {
            return 15;
        }

        public override object? FetchData(IJCProgress? progress = null, System.Threading.CancellationToken? cancellationToken = null)
        {
            var result = new List<RpRole>();

            var col = new RoleCollection(Context);
            // Status 0 is treated as success; any other status returns an empty list.
            Status stat = 0;
            if (RoleIds != null)
                stat = col.Load(new Criterion(CoreLoginEntity.Role, StandardAttributes.ID, RoleIds, Criterion.Operators.In));
            else
                stat = col.Load();

            if (stat == 0)
            {
                // Fetched once and shared by every row.
                var fullFeatList = Singleton<PermissionManager>.Instance.GetAllFeatureDefintions(Context);
                foreach (var item in col)
                {
                    // Roles with a nonzero SystemId are left out of the list.
                    if(item.SystemId == 0)
                        result.Add(new RpRole(item, fullFeatList));
                }

            }

            return result;
        }

        public override long GetCount()
        {
            // Returns a fixed 0; no query is made.
            return 0;
        }

        public int[]? RoleIds { 
            get => m_RoleIds;
            set {
                // Stores the array only when the reference differs.
                if(m_RoleIds != value) {
                    m_RoleIds = value;
                }
            } 
        }

        public override string DataName
        {
            get
            {
                return "Profil";
            }
        }
    }
}
