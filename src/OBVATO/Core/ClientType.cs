namespace OBVATO.Core
{
    /// <summary>
    /// The kind of firm an instance of the program is set up for (ApplicationConfig.ClientType,
    /// read through Context.Parameters): a Brazilian firm sees a ledger transaction that has no
    /// editor as its report.
    /// </summary>
    public enum ClientType
    {
        Standard = 0,
        Brasil = 1,
    }
}
