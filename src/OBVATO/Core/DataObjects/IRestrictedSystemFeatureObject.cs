/*
 * An object limited to the system features given by their ids, together with their manager.
 */
namespace OBVATO.Core.DataObjects
{
    public interface IRestrictedSystemFeatureObject
    {
        int[] RestrictFeatureSystemIds { get; set; }

        RestrictSystemFeaturesManager RestrictSystemFeaturesManager { get; }
    }
}
