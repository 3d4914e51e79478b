/*
 * Loads, counts and syncs filters for the to-do task report, with BuildCriteria merging search
 * words, filters, an optional actor id and extra criteria into one ANDed Criteria. MarkAsComplete
 * is an extension method that closes a single task. Only SyncFilters passes the current user's
 * actor id, so counts and loads are not narrowed to that user unless the caller's criteria do so.
 */
namespace OBVATO.Core.BusinessTools
{
    using System.Linq;
    using OBVATO.Core.DataAccess;
    using OBVATO.Core.DataObjects;
    using OBVATO.Core.Filter;
    using OBVATO.Utilities;

    public static class BTToDoTask
    {
        public static long CountToDoTaskReport(Context context, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null)
        {
            ToDoTaskReport report = new ToDoTaskReport(context);

            var criteria = BuildCriteria(searchWords, filters, additionalCriteria);

            return report.QueryCount(criteria);
        }
        public static ToDoTaskReport LoadToDoTaskReport(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, System.Enum[] attributes = null, int limit = 0, int offset = 0)
        {
            ToDoTaskReport report = new ToDoTaskReport(context);

            var criteria = BuildCriteria(searchWords, filters, additionalCriteria);
            report.SortDescriptor = sortDescriptor;
            var result = Status.Success;

            // Non-null attributes query only those columns; otherwise the full report loads. Any
            // status but Success returns null.
            if (attributes != null)
            {
                result = report.Query(attributes, criteria, offset, limit);
            }
            else
            {
                result = report.Load(criteria, offset, limit);
            }

            if (result != Status.Success)
                report = null;

            return report;
        }
        public static void SyncFilters(Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(ToDoTask), BTFeaturePermission.Actions.Read, context))
            {
                DAToDoTaskReport dataAccess = new DAToDoTaskReport(context.Storage);

                var criteria = BuildCriteria(searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria, context.GetCurrentUserActorId());
                BTFilter.SyncFilters(dataAccess, criteria, filters, context);
            }
        }
        /// <summary>
        /// Each non-blank word adds a Like on the task content, and the words are ANDed, so every
        /// word must appear. currentUser adds an equality on the task's actor id. Returns null when
        /// nothing was added.
        /// </summary>
        public static Criteria BuildCriteria(string[] searchWords, FilterCollection filters, ICriteria additionalCritria, int? currentUser = null)
        {
            Criteria criteria = new Criteria();

            if (searchWords != null)
            {
                foreach (var searchWord in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    Criteria subCriteria = new Criteria();
                    subCriteria.Add(new Criterion(EventEntity.ToDoTask, ToDoTaskAttributes.Content, searchWord, Criterion.Operators.Like), Criteria.LogicalOperartors.And);

                    criteria.Add(subCriteria, Criteria.LogicalOperartors.And);
                }
            }

            if (filters != null)
            {
                criteria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);
            }
            if (currentUser != null)
            {
                criteria.Add(new Criterion(EventEntity.ToDoTask, ToDoTaskAttributes.ActorId, currentUser, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            }
            if (additionalCritria != null)
            {
                criteria.Add(additionalCritria, Criteria.LogicalOperartors.And);
            }
            if (!criteria.IsEmpty)
                return criteria;
            return null;
        }

        /// <summary>
        /// Sets End to the local current time and saves; a task that already has an End gets it
        /// overwritten. A null task returns Success without saving.
        /// </summary>
        public static Status MarkAsComplete(this ToDoTask task)
        {
            var result = Status.Success;

            if (task != null)
            {
                task.End = System.DateTime.Now;
                result = task.Save();
            }
            return result;
        }
    }
}
