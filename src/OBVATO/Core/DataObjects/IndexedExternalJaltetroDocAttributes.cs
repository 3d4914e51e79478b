/*
 * Columns of the index of external documents: office, folder, user, matter, file name, external id
 * and source.
 */
namespace OBVATO.Core.DataObjects
{
    public enum IndexedExternalJaltetroDocAttributes
    {
        OfficeId,

        FolderId,

        UserActorId,

        MatterId,

        Filename,

        ExternalId,

        EntrySource,

        JaltetroDocId
    }
}
