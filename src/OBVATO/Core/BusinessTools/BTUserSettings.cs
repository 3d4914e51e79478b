/*
 * Reads user settings by key for the current login or the system scope, lists the allowed time
 * rounding values, and copies settings between users inside a storage transaction.
 */
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.BusinessTools
{
    public static class BTUserSettings
    {
               

        /// <summary>
        /// Null context gives null. With system true the lookup uses user id -1, otherwise the
        /// context's CurrentLoginId; the first loaded row is returned, or null when none loads.
        /// </summary>
        public static UserSettings GetByKey(string key, Context context, bool system=false)
        {
            if (context == null)
            {
                return null;
            }
            UserSettingsCollection collection = new UserSettingsCollection(context);
            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(BaseEntity.UserSettings, UserSettingsAttributes.Key, key, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            if (system)
            {
                criteria.Add(new Criterion(BaseEntity.UserSettings, UserSettingsAttributes.UserId, -1, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            }
            else
            {
                criteria.Add(new Criterion(BaseEntity.UserSettings, UserSettingsAttributes.UserId, context.CurrentLoginId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            }
            if (collection.Load(criteria) == Status.Success && collection.Count > 0)
            {
                return collection[0];
            }
            return null;
        }

        public static List<int> GetAvailableTimeRounding()
        {
            // A new list is built on each call, so callers may change it without affecting others.
            return new List<int> { 3, 6, 12, 15 };
        }
        
        public static Status CopyTemplateUserSettings(int toUserId, Context context)
        {
            // Copies from user id 0 as the template source.
            return CopyUserSettings(0,toUserId, context);
        }

        public static Status CopyUserSettings(int fromUserId, int toUserId, Context context)
        {
            DAUserSettings da = new DAUserSettings(context.Storage);
            // The copy runs inside the storage transaction, so its result status is what the
            // transaction returns.
            return context.Storage.Transaction(() => { return da.CopyUserSettings(fromUserId,toUserId); }, false, true);
        }
    }
}
