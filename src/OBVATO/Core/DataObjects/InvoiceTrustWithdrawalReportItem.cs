/*
 * Exposes one row of a report pairing invoices with trust withdrawals, reading each typed value
 * from the base attribute collection through CastTo on every access. Beyond plain getters it adds
 * ActiveColorState, which reduces IsActive and the presence of a withdrawal to one of three
 * integer codes.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;
using System;

namespace OBVATO.Core.DataObjects
{
    public class InvoiceTrustWithdrawalReportItem : BaseReportItem
    {
        public InvoiceTrustWithdrawalReportItem(JCAttributeCollection attributes, Context context) : base(attributes, context) { }

        public int InvoiceId => Attributes[InvoiceTrustWithdrawalReportAttributes.InvoiceId].CastTo<int>();

        /// <summary>
        /// This is the only nullable id, and ActiveColorState depends on whether it holds a value.
        /// </summary>
        public int? WithdrawalId => Attributes[InvoiceTrustWithdrawalReportAttributes.WithdrawalId].CastTo<int?>();

        public DateTime InvoiceDate => Attributes[InvoiceTrustWithdrawalReportAttributes.InvoiceDate].CastTo<DateTime>();

        public string InvoiceNumber => Attributes[InvoiceTrustWithdrawalReportAttributes.InvoiceNumber].CastTo<string>();

        public decimal InvoiceAmount => Attributes[InvoiceTrustWithdrawalReportAttributes.InvoiceAmount].CastTo<decimal>();

        public string WithdrawalNumber => Attributes[InvoiceTrustWithdrawalReportAttributes.WithdrawalNumber].CastTo<string>();

        public int MatterId => Attributes[InvoiceTrustWithdrawalReportAttributes.MatterId].CastTo<int>();

        public string MatterNumber => Attributes[InvoiceTrustWithdrawalReportAttributes.MatterNumber].CastTo<string>();

        public int InfoBureauId => Attributes[InvoiceTrustWithdrawalReportAttributes.InfoBureauId].CastTo<int>();

        public string InfoBureauIdentifiant => Attributes[InvoiceTrustWithdrawalReportAttributes.InfoBureauIdentifiant].CastTo<string>();

        public string Client => Attributes[InvoiceTrustWithdrawalReportAttributes.Client].CastTo<string>();

        public string ERDName => Attributes[InvoiceTrustWithdrawalReportAttributes.ERDActorName].CastTo<string>();

        public string Description => Attributes[InvoiceTrustWithdrawalReportAttributes.Description].CastTo<string>();

        public DateTime ModifiedOn => Attributes[InvoiceTrustWithdrawalReportAttributes.ModifiedOn].CastTo<DateTime>();

        public decimal Amount => Attributes[InvoiceTrustWithdrawalReportAttributes.Amount].CastTo<decimal>();

        public bool IsActive => Attributes[InvoiceTrustWithdrawalReportAttributes.IsActive].CastTo<bool>();

        /// <summary>
        /// Codes follow a fixed priority. An active row gives 1 whether or not it has a withdrawal.
        /// An inactive row with a null WithdrawalId gives 3. An inactive row with a WithdrawalId
        /// such as 42 gives 2.
        /// </summary>
        public int ActiveColorState
        {
            get
            {

                // IsActive is checked first, so it outranks a missing withdrawal.
                if (IsActive)
                {
                    return 1;
                }

                // Reached only for inactive rows.
                if (!WithdrawalId.HasValue)
                {
                    return 3;

                }

                // Inactive row that has a withdrawal id.
                return 2;
            }
        }
    }

}
