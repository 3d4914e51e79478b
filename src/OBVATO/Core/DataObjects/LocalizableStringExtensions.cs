using System.Collections.Generic;
using System.Linq;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Storage of a localizable string in its string list (kept apart from LocalizableString, which
    /// holds only the texts).
    /// </summary>
    public static class LocalizableStringExtensions
    {
        /// <summary>
        /// Writes the entry in its string list (tableName, e.g. "report_template_name"): a new
        /// entry (no id) is added to the list and gets its id, an existing one gets these texts
        /// and rank. The cached list is dropped so the next read sees the change.
        /// </summary>
        public static Status Save(this LocalizableString value, Context context, string tableName)
        {
            LocalizableStringManager manager = Singleton<LocalizableStringManager>.Instance;
            LocalizableStringList list = manager.GetStringList(tableName, context);
            if (list == null)
                return Status.NotFound;

            LocalizableString stored = value.Id != 0 ? list.GetLocalizableString(value.Id) : null;
            if (stored == null)
            {
                list.Add(value);
            }
            else if (!ReferenceEquals(stored, value))
            {
                foreach (KeyValuePair<string, string> text in value.Values.ToList())
                    stored[text.Key] = text.Value;
                stored.Rank = value.Rank;
            }

            Status status = list.Save();
            if (status == Status.Success)
                value.ResetTracker();
            manager.ResetStringList(tableName, context);
            return status;
        }

        /// <summary>
        /// The save step of an object's text: the entry is written (see Save) only when it is loaded
        /// and was edited since; else nothing is written and the object's save goes on (Success).
        /// </summary>
        public static Status SaveIfEdited(this LocalizableString value, Context context, string tableName)
        {
            return value != null && value.IsDirty ? value.Save(context, tableName) : Status.Success;
        }
    }
}
