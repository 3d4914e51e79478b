using OBVATO.Classes;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The permission features of the document reports: who may see the external documents of
    /// every user (BTExternalJaltetro), the others seeing only their own.
    /// </summary>
    public enum DVJaltetroDocReport
    {
        ExternalJaltetroDocReport = FeatureIds.ExternalJaltetroDocsFeature,
    }
}
