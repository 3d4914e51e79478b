/*
 * Four FeatureRightsViewModel sets, one each for read, write, add and delete rights.
 */
namespace AlvoBex.Client
{
    public class RightsViewModel
    {
        public FeatureRightsViewModel ReadRights { get; set; }

        public FeatureRightsViewModel WriteRights { get; set; }

        public FeatureRightsViewModel AddRights { get; set; }

        public FeatureRightsViewModel DeleteRights { get; set; }
    }
}
