/*
 * Flat record of one outlay from an external Source: its matter and activity, date, quantity,
 * price and amount, note and user code.
 */
using System;

namespace AlvoBex.Client
{
    public class ExternalOutlayViewModel
    {
        public int Id { get; set; }

        public int ActivityId { get; set; }

        public string ExternalId { get; set; }

        public string MatterNumber { get; set; }

        public string ActivityCode { get; set; }

        public string ActivityDescription { get; set; }
        
        public DateTime? OccurredOn { get; set; }

        /// <summary>
        /// decimal keeps these quantity and money values exact; Amount is stored as given, not
        /// computed here from Quantity and Price.
        /// </summary>
        public decimal Quantity { get; set; }

        public decimal Price { get; set; }

        public decimal Amount { get; set; }

        public string Note { get; set; }

        public string Source { get; set; }

        public string UserCode { get; set; }
    }

}
