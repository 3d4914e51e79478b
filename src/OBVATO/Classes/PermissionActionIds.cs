/*
 * Holds four permission actions: View 1, Modify 2, Add 3, Delete 4.
 */
namespace OBVATO.Classes {
    public static class PermissionActionIds {
        public const int View = 1;

        public const int Modify = 2;

        public const int Add = 3;

        public const int Delete = 4;
    }
}
