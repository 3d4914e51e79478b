namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Members are numbered implicitly, so add new attributes at the end to keep existing values
    /// unchanged.
    /// </summary>
    public enum GLConciliationAttributes
    {
        AccountId,
        Closed,
        StartDate,
        EndDate,
        StatementBalance,

        // Other names callers give the same values: the bank account reconciled, and a completed
        // (closed) reconciliation.
        BankAccountBranchId = AccountId,
        IsConciliated = Closed,
    }


    public enum GLConciliationPostingAttributes
    {
        ConciliationId,
        PostingId,
        Concilied,
        ConciliedDate,
    }
}
