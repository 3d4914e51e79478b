namespace OBVATO.Core.UI
{
    /// <summary>
    /// How far a command checks before it runs, given as the feature of a NamedRelayCommand: the
    /// validation is the view's own (its CanExecute), no feature permission is checked.
    /// </summary>
    public static class JCClientValidationType
    {
        public const int ExtendedValidation = 0;
    }
}
