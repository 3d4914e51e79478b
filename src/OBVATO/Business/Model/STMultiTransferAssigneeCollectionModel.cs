/*
 * Holds the assignees of one certificate and rolls up their validation for display. The collection
 * counts as valid only when every assignee passes. Error text is gathered from all assignees, with
 * identical messages merged into one counted line, and is headed by the collection's localized
 * name when there is anything to show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    public class STMultiTransferAssigneeCollectionModel : ObservableItemCollection<STMultiTransferAssignee>
    {
        public STMultiTransferAssigneeCollectionModel(System.Collections.Generic.IEnumerable<STMultiTransferAssignee> assignees) : base(assignees)
        {

        }

        public string Name
        {
            get
            {
                return CoreStrings.ShareTransactionAssignees;
            }
        }

        /// <summary>
        /// Concatenate all the error msgs of the collection ready to be displayed in UI
        /// </summary>
        public string GetCollectionErrorMsg(string collectionName, string separator, int errorLevel = 0)
        {
            // The heading is added only when at least one message exists, so an all-valid
            // collection yields an empty string rather than a bare heading.
            string result = GetCollectionErrorMsg(separator, errorLevel);
            if (!String.IsNullOrEmpty(result))
                return collectionName + Environment.NewLine + result;

            return String.Empty;
        }

        public virtual string GetCollectionErrorMsg(string separator, int errorLevel = 0)
        {
            string result = String.Empty;
            List<Tuple<string, int>> duplicatedErrorMessages = new List<Tuple<string, int>>();
            foreach (STMultiTransferAssignee item in this)
            {
                foreach (string message in item.ValidationManager.GetMessages(errorLevel))
                {
                    // Matches by exact text. A repeat is removed and re-added with a higher count,
                    // which moves it to the end: messages A, B, A give B first, then A (2).
                    Tuple<string, int> duplicateMessage = duplicatedErrorMessages.FirstOrDefault(x => x.Item1 == message);
                    if (duplicateMessage != null)
                    {
                        duplicatedErrorMessages.Remove(duplicateMessage);
                        duplicatedErrorMessages.Add(new Tuple<string, int>(message, duplicateMessage.Item2 + 1));
                    }
                    else
                    {
                        duplicatedErrorMessages.Add(new Tuple<string, int>(message, 1));
                    }
                }
            }

            if (duplicatedErrorMessages.Count > 0)
                result = separator + String.Join(Environment.NewLine + separator, duplicatedErrorMessages.Select(x => x.Item2 > 1 ? String.Format("{0} ({1})", x.Item1, x.Item2) : x.Item1));

            return result;
        }

        public virtual bool IsValid()
        {
            bool result = true;
            // The loop does not stop at the first failure, so IsValid is called on every assignee.
            foreach (STMultiTransferAssignee item in this)
            {
                if (!item.IsValid())
                    result = false;
            }

            return result;
        }
    }
}
