/*
 * Holds list kinds numbered 0 to 10; Undefined is 0, so an unset int field reads as Undefined.
 */
namespace OBVATO.Classes {
    public static class List360SystemId {
        public const int Undefined = 0;
        public const int Activities = 1;
        public const int Matters = 2;
        public const int Actors = 3;
        public const int Clients = 4;
        public const int Suppliers = 5;
        public const int Employees = 6;
        public const int CorpoInfos = 7;
        public const int Documents = 8;
        public const int Tecs = 9;
        public const int ConflictOrInterest = 10;
    }
}
