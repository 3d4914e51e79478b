/*
 * Ids of tax groups. After GSTTaxGroup at 1, each two-letter prefix takes two adjacent ids, the
 * even one for its PST-only group and the next odd one for its GST+PST group, e.g.
 * MbPSTTaxOnlyGroup 10 and MbGSTPSTTaxGroup 11, ending with Yt at 26 and 27. NoTax here is 28,
 * unlike NoTax in TaxGroupTypeId (4) and TaxSystemId (12), so the three must not be mixed.
 */
namespace OBVATO.Classes
{
    public static class TaxGroupSystemId
    {
        public static readonly int GSTTaxGroup        = 1;
        public static readonly int QcPSTTaxOnlyGroup  = 2;
        public static readonly int QcGSTPSTTaxGroup   = 3;
        public static readonly int OnPSTTaxOnlyGroup  = 4;
        public static readonly int OnGSTPSTTaxGroup   = 5;
        public static readonly int AbPSTTaxOnlyGroup  = 6;
        public static readonly int AbGSTPSTTaxGroup   = 7;
        public static readonly int BcPSTTaxOnlyGroup  = 8;
        public static readonly int BcGSTPSTTaxGroup   = 9;
        public static readonly int MbPSTTaxOnlyGroup  = 10;
        public static readonly int MbGSTPSTTaxGroup   = 11;
        public static readonly int NbPSTTaxOnlyGroup  = 12;
        public static readonly int NbGSTPSTTaxGroup   = 13;
        public static readonly int NlPSTTaxOnlyGroup  = 14;
        public static readonly int NlGSTPSTTaxGroup   = 15;
        public static readonly int NsPSTTaxOnlyGroup  = 16;
        public static readonly int NsGSTPSTTaxGroup   = 17;
        public static readonly int NtPSTTaxOnlyGroup  = 18;
        public static readonly int NtGSTPSTTaxGroup   = 19;
        public static readonly int NuPSTTaxOnlyGroup  = 20;
        public static readonly int NuGSTPSTTaxGroup   = 21;
        public static readonly int PePSTTaxOnlyGroup  = 22;
        public static readonly int PeGSTPSTTaxGroup   = 23;
        public static readonly int SkPSTTaxOnlyGroup  = 24;
        public static readonly int SkGSTPSTTaxGroup   = 25;
        public static readonly int YtPSTTaxOnlyGroup  = 26;
        public static readonly int YtGSTPSTTaxGroup   = 27;
        public static readonly int NoTax              = 28;
    }
}
