/*
 * Ids of timetables. Numbering jumps from 1 to 4, so 2 and 3 are not assigned here and the ids
 * cannot be used as a contiguous range; the rest run without gaps to 15.
 */
namespace OBVATO.Classes
{
    public static class TimetableSystemId
    {
        public static readonly int ProtCourQcCivil     = 1;

        public static readonly int ProtCourQcJeunesse           = 4;
        public static readonly int DivMTLProtCivil              = 5;
        public static readonly int DivQcProtCivil               = 6;
        public static readonly int DivMtlProtFamilySup          = 7;
        public static readonly int DivQcProtFamilySup           = 8;
        
        public static readonly int DelaiProtCivil               = 9;
        public static readonly int DelaiProtFamily              = 10;
        public static readonly int DelaiCity                    = 11;
        public static readonly int NewClient                    = 12;
        public static readonly int FollowupMatter               = 13;
        public static readonly int DelaiSimpleCivil             = 14;

        public static readonly int Unused15                     = 15;
    }
}
