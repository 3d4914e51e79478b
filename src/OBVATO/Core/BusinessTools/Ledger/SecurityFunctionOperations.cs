namespace OBVATO.Core.BusinessTools.Ledger
{
    /// <summary>
    /// The actions of a permission feature: the access to the feature itself (1, as the void checks
    /// ask it), and the update of its transactions (2).
    /// </summary>
    public enum SecurityFunctionOperations
    {
        CreateUpdate = 1,
        Update = 2,
    }
}
