namespace OBVATO.Core.BusinessTools
{
    /// <summary>
    /// The feature a permission definition controls.
    /// </summary>
    public class PermissionDescriptor
    {
        public PermissionDescriptor(int featureId)
        {
            FeatureId = featureId;
        }

        public int FeatureId { get; private set; }
    }
}
