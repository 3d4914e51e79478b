/*
 * Holds two negative notification identifiers: ConflictOfInterest -1 and Backup -2.
 */
namespace OBVATO.Classes {
    public static class FeatureNotificationIds {
        public const int ConflictOfInterest = -1;

        public const int Backup = -2;

    }
}
