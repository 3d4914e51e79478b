namespace OBVATO.Classes
{
    /// <summary>
    /// The permission features that guard confidential data, as the permission manager takes them.
    /// </summary>
    public static class SecuritySystemIds
    {
        /// <summary>Seeing the confidential (restricted) persons: the feature of FeatureIds.SeeRestrictedPerson.</summary>
        public const int ConfidentialActor = FeatureIds.SeeRestrictedPerson;
    }
}
