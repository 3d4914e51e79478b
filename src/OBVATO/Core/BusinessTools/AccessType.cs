namespace OBVATO.Core.BusinessTools
{
    /// <summary>
    /// The actions asked of the permission manager by the business tools: querying or reading,
    /// and modifying (action ids of BTFeaturePermission.Actions).
    /// </summary>
    public enum AccessType
    {
        Query = BTFeaturePermission.Actions.Read,
        Read = BTFeaturePermission.Actions.Read,
        Modification = BTFeaturePermission.Actions.Modify
    }
}
