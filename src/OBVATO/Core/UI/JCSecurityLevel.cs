namespace OBVATO.Core.UI
{
    /// <summary>
    /// The access a command needs, given as the action of a NamedRelayCommand (AccessRight values).
    /// </summary>
    public static class JCSecurityLevel
    {
        public const int Read = OBVATO.Core.AccessRight.View;
        public const int Write = OBVATO.Core.AccessRight.Create;
    }
}
