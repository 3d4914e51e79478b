namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The features of the scripts a user runs (FeaturePermission.FeatureId): creating a matter,
    /// and creating it through the Draranix integration, to which the permission schema 1.45
    /// copies the Execute permissions. Feature codes are negative, in a block of their own beside
    /// those of OBVATO.Classes.FeatureIds.
    /// </summary>
    public enum RunScriptFeature
    {
        CreateMatter = -1651,
        CreateMatterDraranix = -1652,
    }
}
