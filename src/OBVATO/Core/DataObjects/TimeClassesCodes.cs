namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The activity code types (items of ClassificationSystemIds.ActivityDefTypes) as the reports
    /// filter activities on them. CollectionLegalFile is the "Recouvrement" (collection) type,
    /// system id 2 as DataSchema seeds it and BTActivity.GetCollectionActivities reads it.
    /// </summary>
    public enum TimeClassesCodes
    {
        CollectionLegalFile = 2,
    }
}
