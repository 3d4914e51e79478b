/*
 * Gathers usage figures into one EntityStatsMetaData. These are the number of enabled logins with
 * each one's latest session time, the counts of closed and open matters, and, for each type of
 * open matter, its count against a permitted maximum. The login part runs one session query per
 * enabled login. Matter types are resolved through the matter type classification, and their
 * limits come from the shared PermissionManager.
 */
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using System.Linq;

namespace OBVATO.Core.BusinessTools
{
    public static class BTStats
    {
        public static EntityStatsMetaData GetEntityStats(Context context)
        {
            EntityStatsMetaData result = new EntityStatsMetaData();
            UserLoginCollection userLogin = new UserLoginCollection(context);
            Criteria critLogin = new Criteria();
            critLogin.Add(new Criterion(CoreLoginEntity.UserLogin, UserLoginAttributes.IsEnabled, true, Criterion.Operators.Equal));
            // The load status is not checked; NbLogin takes whatever Count holds afterwards.
            userLogin.Load(critLogin);
            result.NbLogin = userLogin.Count;
            
            foreach (UserLogin login in userLogin)
            {
                UserSessionCollection usersCollection = new UserSessionCollection(context);
                Criteria critUserSessions = new Criteria();
                critUserSessions.Add(new Criterion(CoreLoginEntity.UserSession, UserSessionAttributes.UserId, login.Id, Criterion.Operators.Equal));
                // Sorting by LastTouch descending and loading from offset 0 with a count of 1
                // fetches only the most recent session. Logins without any session get no
                // AccessLogs entry.
                usersCollection.SortDescriptor.Add(CoreLoginEntity.UserSession, UserSessionAttributes.LastTouch, SortOrder.Descending);
                usersCollection.Load(critUserSessions, 0, 1);
                UserSession us = usersCollection.FirstOrDefault();
                if(us != null)
                {
                    AccessStats a = new AccessStats();
                    a.ActorName = login.UserName;
                    if(login.Actor != null)
                        a.ActorName += " (" + login.Actor.DisplayName + ")";
                    a.LastAccess = us.LastTouch;
                    result.AccessLogs.Add(a);
                }
            }

            IndexedMatterCollection amc = new IndexedMatterCollection(context);
            Criteria critMatter = new Criteria();
            critMatter.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.End, null, Criterion.Operators.IsNotNull));
            // Closed matters are only counted by query. Open ones are fully loaded because their
            // types are grouped below.
            result.NbMatterClosed = (int)amc.QueryCount(critMatter);

            critMatter = new Criteria();
            critMatter.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.End, null, Criterion.Operators.IsNull));
            amc.Load(critMatter);
            result.NbMatterOpen = amc.Count;

            ClassificationDef classificationDef = BTClassification.GetClassificationDef(context, ClassificationSystemIds.MatterTypes);
            // Groups only the open matters loaded above, one MatterStats per distinct Type id.
            foreach (var group in amc.OfType<IndexedMatter>().GroupBy(x => x.Type))
            {
                MatterStats ms = new MatterStats();
                ClassificationItem item = classificationDef.Items.FirstOrDefault(x => x.Id == group.Key);
                // Type ids missing from the classification show as "???" and keep Max at -1. The
                // label uses the "fr" entry of the item's Value.
                ms.MatterType = item != null ? item.Value["fr"] : "???";
                ms.Count = group.Count();
                ms.Max = -1;
                if(item != null)
                {
                    int permID = BTMatter.GetMatterTypePermissionId(item);
                    // A permission id of 0, or no allowed count from the manager, leaves Max at
                    // -1.
                    if (permID != 0)
                    {
                        int? max = Singleton<PermissionManager>.Instance.GetAllowedCount(permID, context);
                        if (max.HasValue)
                            ms.Max = max.Value;
                    }
                }
                result.Matters.Add(ms);
            }
            return result;
        }
    }

    
}
