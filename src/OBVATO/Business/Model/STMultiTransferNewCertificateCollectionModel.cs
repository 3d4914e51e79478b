/*
 * Holds the new certificates produced by a multi-transfer and rolls up their validation for
 * display. Only each new certificate's own messages are collected. Identical texts are merged into
 * a single line with an occurrence count, and the collection heading is prefixed only when
 * something is reported. IsValid is true only if every item's IsValid returns true, and every item
 * is checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{

    public class STMultiTransferNewCertificateCollectionModel : ObservableItemCollection<STMultiTransferNewCertificate>
    {
        public STMultiTransferNewCertificateCollectionModel(System.Collections.Generic.IEnumerable<STMultiTransferNewCertificate> newCertificates) : base(newCertificates)
        {

        }

        public string Name
        {
            get
            {
                return CoreStrings.ShareTransactionNewCertificates;
            }
        }

        /// <summary>
        /// Concatenate all the error msgs of the collection ready to be displayed in UI
        /// </summary>
        public string GetCollectionErrorMsg(string collectionName, string separator, int errorLevel = 0)
        {
            // An empty inner result means no item reported anything, so no heading is returned
            // either.
            string result = GetCollectionErrorMsg(separator, errorLevel);
            if (!String.IsNullOrEmpty(result))
                return collectionName + Environment.NewLine + result;

            return String.Empty;
        }

        public virtual string GetCollectionErrorMsg(string separator, int errorLevel = 0)
        {
            string result = String.Empty;
            List<Tuple<string, int>> duplicatedErrorMessages = new List<Tuple<string, int>>();
            foreach (STMultiTransferNewCertificate item in this)
            {
                foreach (string message in item.ValidationManager.GetMessages(errorLevel))
                {
                    // Matches by exact text. A repeated message is removed and re-added with its
                    // count increased, so it moves to the end: messages X, Y, X produce Y, then X
                    // (2).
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
            // Evaluates all items instead of returning at the first invalid one.
            foreach (STMultiTransferNewCertificate item in this)
            {
                if (!item.IsValid())
                    result = false;
            }

            return result;
        }
    }
}
