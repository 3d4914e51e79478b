namespace OBVATO.Core.BusinessTools
{
    /// <summary>
    /// Writes the LEDES XML 2.0 layout with the invoice's taxes billed as expense items, under the
    /// GST, HST and PST expense codes of the client's parameters, instead of tax items.
    /// </summary>
    public class LEDESXML20TaxExpenseFileCreator : LEDESXML20FileCreator
    {
        protected override bool TaxesAsExpenses
        {
            get { return true; }
        }
    }
}
