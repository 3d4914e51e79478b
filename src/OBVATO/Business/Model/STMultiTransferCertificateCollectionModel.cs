/*
 * Holds the existing certificates of a multi-transfer and summarizes their validation. Error text
 * is gathered two levels deep: each certificate's own messages followed by those of its assignees.
 * All of these are merged by exact text into one counted list across the whole collection. IsValid
 * delegates to each certificate, which in turn checks its own assignees.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using OBVATO.Core;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    public class STMultiTransferCertificateCollectionModel : ObservableItemCollection<STMultiTransferCertificate>
    {
        public STMultiTransferCertificateCollectionModel(System.Collections.Generic.IEnumerable<STMultiTransferCertificate> assignees) : base(assignees)
        {

        }

        public string Name
        {
            get
            {
                return CoreStrings.ShareTransactionCurrentCertificates;
            }
        }

        /// <summary>
        /// Concatenate all the error msgs of the collection ready to be displayed in UI
        /// </summary>
        public string GetCollectionErrorMsg(string collectionName, string separator, int errorLevel = 0)
        {
            // The heading is prefixed only when some certificate or assignee reported a message;
            // otherwise the result is empty.
            string result = GetCollectionErrorMsg(separator, errorLevel);
            if (!String.IsNullOrEmpty(result))
                return collectionName + Environment.NewLine + result;

            return String.Empty;
        }

        public virtual string GetCollectionErrorMsg(string separator, int errorLevel = 0)
        {
            string result = String.Empty;
            List<Tuple<string, int>> duplicatedErrorMessages = new List<Tuple<string, int>>();
            foreach (STMultiTransferCertificate item in this)
            {
                // ToList gives a new list, so assignee messages can be appended beneath the
                // certificate's own.
                List<string> allErrorMsgs = item.ValidationManager.GetMessages(errorLevel).ToList();
                foreach (STMultiTransferAssignee assignee in item.Assignees)
                {
                    allErrorMsgs.AddRange(assignee.ValidationManager.GetMessages(errorLevel));
                }

                foreach (string message in allErrorMsgs)
                {
                    // Counts span certificates. The same assignee error under two different
                    // certificates appears once, marked (2), and each repeat is moved to the end
                    // of the list.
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
            // Every certificate is checked, with no early exit, so each one runs its own and its
            // assignees' validation.
            foreach (STMultiTransferCertificate item in this)
            {
                if (!item.IsValid())
                    result = false;
            }

            return result;
        }
    }
}
