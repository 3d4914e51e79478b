/*
 * Builds a summary list of profiles: one RpUserLoginByRoleLink per role link whose user login
 * exists, is enabled and has an actor. The links are limited to RoleIds when that property is set,
 * and otherwise every role link is loaded.
 */
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.Reporting;
using OBVATO.Core.Types;
using OBVATO.Utilities.Helpers;
using System.Collections.Generic;
using System.Threading;


namespace OBVATO.Reporting.Builder
{
    public class ProfilListSummaryReport : BaseReport, IReportBuilder
    {
        #region Constructor
        public ProfilListSummaryReport(Context context) : base(context)
        {
            Title = "Liste des profils sommaire";
            SubTitle = "";
        }
        #endregion

        #region ReportBuilder Overrides
        public override int GetReportSystemId()
        {
            return 14;

        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            List<RpUserLoginByRoleLink> result = new List<RpUserLoginByRoleLink>();
            RoleLinkCollection col = new RoleLinkCollection(Context);
            Status status = Status.Ok;
            // A null RoleIds loads all role links, with no filter.
            if (RoleIds != null)
                status = col.Load(new Criterion(CoreLoginEntity.RoleLink, RoleLinkAttributes.RoleId, RoleIds, Criterion.Operators.In));
            else
                status = col.Load();
            // If the load does not return Ok, the list comes back empty.
            if (status == Status.Ok)
                foreach (RoleLink link in col)
                {
                    // Skips links without a user login, with a disabled login or with a login that
                    // has no actor.
                    if (link.UserLogin == null || !link.UserLogin.IsEnabled || link.UserLogin.Actor == null)
                        continue;
                    result.Add(new RpUserLoginByRoleLink(link));
                }
            return result;
        }

        /// <summary>
        /// Reports no count for this builder.
        /// </summary>
        public override long GetCount() => 0;
        #endregion
        #region Propriétés
        private int[] m_RoleIds;

        public int[] RoleIds
        {
            get { return m_RoleIds; }
            // Assigns only when the array reference differs.
            set { if (m_RoleIds != value) { m_RoleIds = value; } }
        }
        public override string DataName => "Employees";

        #endregion
    }
}
