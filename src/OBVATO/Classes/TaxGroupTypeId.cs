/*
 * Ids of the four tax group kinds; NoTax is 4 here.
 */
namespace OBVATO.Classes
{
    public static class TaxGroupTypeId
    {        
        public static readonly int GSTTaxOnly   = 1;
        public static readonly int PSTTaxOnly   = 2;
        public static readonly int GSTPSTTaxes  = 3;
        public static readonly int NoTax        = 4;       
    }   
}
