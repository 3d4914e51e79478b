namespace OBVATO.Classes
{
    /// <summary>
    /// The language keys of the texts of a classification item (LocalizableString.Values).
    /// </summary>
    public static class ClassificationStandardNames
    {
        public const string Fr = "fr";
        public const string En = "en";
    }
}
