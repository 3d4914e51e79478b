/*
 * Holds the certificates taking part in a multi-transfer and reports their validation state as one
 * list. GetCollectionErrorMsg gathers each certificate's messages at the given level, merges
 * identical messages into one line with a count, and prefixes every line with the separator; the
 * overload taking a name puts that name on a line above. IsValid asks every certificate in turn.
 */
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Representes certificates that are involved in one or multiple ShareTransaction.
    /// This class is used in the share transaction edit views to permit to do multiple 
    /// transfer from the same certificates in the same time.
    /// </summary>
    public class STMultiTransferTransferrorCertificateCollectionModel : ObservableItemCollection<STMultiTransferTransferrorCertificate>
    {

        //
        //  Constructor
        //
        public STMultiTransferTransferrorCertificateCollectionModel(IEnumerable<STMultiTransferTransferrorCertificate> certificates)
            : base(certificates)
        {
        }

        public string Name
        {
            get { return CoreStrings.ShareTransactionCurrentCertificates; }
        }

        //
        // Public methods
        //
    

        public string GetCollectionErrorMsg(string collectionName, string separator, int errorLevel = 0)
        {
            // Returns an empty string when no certificate has messages, so no heading is produced
            // for a valid collection.
            string messages = this.GetCollectionErrorMsg(separator, errorLevel);
            if (!string.IsNullOrEmpty(messages))
            {
                return collectionName + System.Environment.NewLine + messages;
            }
            return string.Empty;
        }

        public virtual string GetCollectionErrorMsg(string separator, int errorLevel = 0)
        {
            string allErrors = string.Empty;

            List<Tuple<string, int>> errors = new List<Tuple<string, int>>();

            Tuple<string, int> error;
            foreach (STMultiTransferTransferrorCertificate item in this)
            {
                List<string> errorList = item.ValidationManager.GetMessages(errorLevel).ToList();
                foreach (string message in errorList)
                {
                    // Identical texts are merged: the old entry is removed and re-added with its
                    // count raised, which moves it to the end. For messages A, B, A the output
                    // lists B, then "A (2)".
                    error = errors.FirstOrDefault(x => x.Item1 == message);
                    if (error != null)
                    {
                        errors.Remove(error);
                        errors.Add(new Tuple<string, int>(message, error.Item2 + 1));
                    }
                    else
                    {
                        errors.Add(new Tuple<string, int>(message, 1));
                    }
                }
            }

            if (errors.Count > 0)
            {
                // Only counts above one are shown; a message occurring once is listed bare.
                allErrors = separator + string.Join(System.Environment.NewLine + separator,
                                                    errors.Select(x => x.Item2 > 1 ? string.Format("{0} ({1})", x.Item1, x.Item2) : x.Item1));
            }

            return allErrors;
        }

        public virtual bool IsValid()
        {
            bool valid = true;
            // Every certificate is checked even after one fails, without stopping early.
            foreach (STMultiTransferTransferrorCertificate item in this)
            {
                if (!item.IsValid())
                {
                    valid = false;
                }
            }

            return valid;
        }
    }
}
