/*
 * Holds three invoice draft states: Draft 1, Confirmed 2, Rejected 3.
 */
namespace OBVATO.Classes {
    public static class InvoiceDraftStatusIds {
        public const int Draft = 1;

        public const int Confirmed = 2;

        public const int Rejected = 3;
    }
}
