/*
 * Ids of report view groupings and their French display labels, with GetLabel as the only
 * conversion from id to text. The ids are const, which is what lets GetLabel use them as case
 * labels.
 */
using System;

namespace OBVATO.Classes
{
    public static class ReportViewSystemId
    {
        public const int Undefined             = 0;
        public const int All                   = 1;
        public const int Code                  = 2;
        public const int Detailed              = 3;
        public const int Employee              = 4;
        public const int EmployeeCode          = 5;
        public const int EmployeeMatter        = 6;
        public const int Matter                = 7;
        public const int Supplier              = 8;
        public const int SupplierResponsible   = 9;
        public const int MatterResponsible     = 10;
        public const int ClientResponsible     = 11;
        public const int Client                = 12;
        public const int MatterType            = 13;

        /// <summary>
        /// A null id becomes 0 through GetValueOrDefault and so gets the Undefined label
        /// "Non-défini"; an id outside 0 to 13 matches no case and returns the empty string. For
        /// example GetLabel(7) returns "Dossier" and GetLabel(99) returns "".
        /// </summary>
        public static string GetLabel(int? systemId)
        {
            string result = string.Empty;

            switch (systemId.GetValueOrDefault())
            {
                case Undefined          : result = "Non-défini";            break;
                case All                : result = "Tous";                  break;
                case Code               : result = "Code";                  break;
                case Detailed           : result = "Détaillé";              break;
                case Employee           : result = "Employée";              break;
                case EmployeeCode       : result = "Employée/Code";         break;
                case EmployeeMatter     : result = "Employée/Dossier";      break;
                case Matter             : result = "Dossier";               break;
                case Supplier           : result = "Fournisseur";           break;
                case SupplierResponsible: result = "Fournisseur responsable"; break;
                // These two labels are short codes rather than words and are returned exactly as
                // written.
                case MatterResponsible  : result = "ERD";                   break;
                case ClientResponsible  : result = "ERC";                   break;
                case Client             : result = "Client";                break;
                case MatterType         : result = "Type de dossier";       break;
            }

            return result;
        }
    }
}
