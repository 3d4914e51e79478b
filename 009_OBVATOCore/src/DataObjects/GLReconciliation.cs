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
    }


    public enum GLConciliationPostingAttributes
    {
        ConciliationId,
        PostingId,
        Concilied,
        ConciliedDate,
    }
}
