namespace OBVATO.Core.BusinessConnect
{
    /// <summary>
    /// Fields of a call of its own: its session and the matter and activity it is linked to.
    /// </summary>
    public enum BCCallAttributes
    {
        SessionId,
        MatterId,
        ActivityId
    }
}
