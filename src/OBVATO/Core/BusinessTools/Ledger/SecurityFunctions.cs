namespace OBVATO.Core.BusinessTools.Ledger
{
    /// <summary>
    /// The permission features of the ledger's transactions, as PermissionManager.HasAccess takes
    /// them (the ids that the void checks of BTSubLedgerTransaction use for the same types).
    /// </summary>
    public enum SecurityFunctions
    {
        Invoice = -1305,
        Credit = -1306,
        Radiation = -1308,
        Refund = -1310,
        SupplierPayment = -1314,
        TrustAdvance = -1328,
        TrustWithdraw = -1329,
        /// <summary>Cancelling and reversing transactions.</summary>
        SubLedgerTransaction = -1343,
        /// <summary>Credits and radiations of amounts that are not applied (past a tax report too).</summary>
        CreditRadiationUnappliedAmount = -1349,
    }

}
