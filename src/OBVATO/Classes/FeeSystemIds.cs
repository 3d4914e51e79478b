/*
 * Holds a single fee system identifier, Default, with the value 1.
 */
namespace OBVATO.Classes {
    public static class FeeSystemIds {
        public const int Default = 1;
    }
}
