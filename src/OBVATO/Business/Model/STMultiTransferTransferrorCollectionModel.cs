/*
 * Holds the transferors of a multi-transfer and summarises their validation as one block of text.
 * Messages from every transferor and from each of its certificates are gathered at the requested
 * error level. They are counted across the whole collection and printed once each, with a count
 * added when a message repeats.
 */
using OBVATO.Core;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Linq;
using System;

namespace OBVATO.Business.Model
{
    public class STMultiTransferTransferrorCollectionModel : ObservableItemCollection<STMultiTransferTransferror>
    {
        public STMultiTransferTransferrorCollectionModel(IEnumerable<STMultiTransferTransferror> transferrors) : base(transferrors) { }

        public string Name { get { return CoreStrings.ShareTransactionAssignees; } }

        public string GetCollectionErrorMsg(string collectionName, string separator, int errorLevel = 0)
        {
            // Returns the collection name on its own line above the messages, or an empty string
            // when there are no messages.
            string errorMsg = GetCollectionErrorMsg(separator, errorLevel);

            if (!string.IsNullOrEmpty(errorMsg))
            {
                return collectionName + Environment.NewLine + errorMsg;
            }
            else return string.Empty;
        }

        public virtual string GetCollectionErrorMsg(string separator, int errorLevel = 0)
        {
            string errorMsg = string.Empty;
            List<Tuple<string, int>> errors = new List<Tuple<string, int>>();
            foreach (STMultiTransferTransferror transferror in this)
            {
                List<string> _errors = transferror.ValidationManager.GetMessages(errorLevel).ToList();
                foreach (STMultiTransferTransferrorCertificate certificate in transferror.Certificates)
                {
                    _errors.AddRange(certificate.ValidationManager.GetMessages(errorLevel));
                }
                foreach (string message in _errors)
                {
                    // Duplicates are counted rather than repeated; removing and re-adding the
                    // entry moves a repeated message to the end of the list.
                    Tuple<string, int> exists = errors.FirstOrDefault(x => x.Item1 == message);
                    if (exists != null)
                    {
                        errors.Remove(exists);
                        errors.Add(new Tuple<string, int>(message, exists.Item2 + 1));
                    }
                    else
                    {
                        errors.Add(new Tuple<string, int>(message, 1));
                    }
                }
            }
            if (errors.Count > 0)
            {
                // Each line starts with the separator; two certificates with a negative balance
                // give a single line, the message followed by (2).
                errorMsg = separator + string.Join(Environment.NewLine + separator,
                                errors.Select(x => x.Item2 > 1 ? string.Format("{0} ({1})", x.Item1, x.Item2) : x.Item1));
            }
            return errorMsg;
        }

        public virtual bool IsValid()
        {
            bool result = true;
            // Every transferor is checked without stopping at the first failure, so the validation
            // of each one runs.
            foreach (STMultiTransferTransferror transferor in this)
            {
                if (!transferor.IsValid())
                {
                    result = false;
                }
            }
            return result;
        }
    }
}
