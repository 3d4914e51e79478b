/*
 * Ids of individual taxes, GST first and NoTax last at 12. Each prefix appears once, either with
 * HST or with PST, never both.
 */
namespace OBVATO.Classes
{
    public static class TaxSystemId
    {        
        public static readonly int GST        = 1;
        public static readonly int QcPST      = 2;
        public static readonly int OnHST      = 3;
        public static readonly int NbHST      = 4;
        public static readonly int NlHST      = 5;
        public static readonly int NsHST      = 6;
        public static readonly int PeHST      = 7;
        public static readonly int AbPST      = 8;
        public static readonly int BcPST      = 9;
        public static readonly int MbPST      = 10;
        public static readonly int SkPST      = 11;
        public static readonly int NoTax      = 12;
    }  
}
