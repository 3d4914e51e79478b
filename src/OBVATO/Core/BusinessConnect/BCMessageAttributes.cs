namespace OBVATO.Core.BusinessConnect
{
    /// <summary>
    /// Fields of a message of its own: the matter and activity it is linked to.
    /// </summary>
    public enum BCMessageAttributes
    {
        MatterId,
        ActivityId
    }
}
