/*
 * Manages per-user dashboard tile links: it works out the next rank for a new tile and copies one
 * user's links to another user inside a single storage transaction.
 */
using System.Collections.Generic;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Exceptions;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.BusinessTools
{
    public static class BTDashboardItemLink
    {
        /// <summary>
        /// Links are matched on both user and IsMatter, so matter tiles and other tiles are ranked
        /// separately. When the user has no matching links, GetHighestRank gives null,
        /// GetValueOrDefault turns it into 0, and the result is 1. A highest rank of 4 gives 5.
        /// </summary>
        public static int GetNextUserTileRank(Context context, int userId, bool isMatter)
        {
            var dashboardItemLinkCollection = new DashboardItemLinkCollection(context);
            var criteria = new Criteria();
            criteria.Add(new Criterion(BusinessEntity.DashboardItemLink, DashboardItemLinkAttributes.UserId, userId), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(BusinessEntity.DashboardItemLink, DashboardItemLinkAttributes.IsMatter, isMatter), Criteria.LogicalOperartors.And);

            return dashboardItemLinkCollection.GetHighestRank(criteria).GetValueOrDefault() + 1;
        }

        /// <summary>
        /// copy all dashboarditemlink of a specific user to a new one
        /// </summary>
        public static Status CopyDashboardItemLinks(int fromUserId, int toUserId, Context context)
        {
            // Each source link is copied in full and only UserId is changed before saving. The
            // first Save that does not return Success ends the loop and returns that status from
            // the transaction. A user with no links gives Success without saving anything.
            return context.Storage.Transaction(() =>
            {
                Status result = Status.Success;

                //get all dashboard link for the original user
                var dashboardItemLinks = new DashboardItemLinkCollection(context);
                dashboardItemLinks.Load(new Criterion(BusinessEntity.DashboardItemLink, DashboardItemLinkAttributes.UserId, fromUserId));

                foreach (var dIL in dashboardItemLinks)
                {
                    var newDashboardItemLink = new DashboardItemLink(context);
                    newDashboardItemLink.CopyFrom(dIL);

                    newDashboardItemLink.UserId = toUserId;

                    result = newDashboardItemLink.Save();

                    if (result != Status.Success)
                    {
                        return result;
                    }
                }

                return result;
            }, false, true);
        }
    }
}
