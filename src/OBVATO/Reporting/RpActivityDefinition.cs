/*
 * Turns an ActivityDefinition into a flat report record by copying its fields one to one. Optional
 * references (tax group, code type, fee level, GL account) become plain strings. It also derives a
 * two-letter Nature code from the judiciary and outlay flags, using letters and an order chosen by
 * the culture of the thread at construction time. Because of that, the same definition built under
 * another culture gets a different Nature.
 */
using System.Globalization;
using OBVATO.Core.DataObjects;

namespace OBVATO.Reporting
{
    public class RpActivityDefinition
    {
        public int Id { get; set; }

        public string Code { get; set; }

        public string Description { get; set; }

        public string DescriptionFr { get; set; }

        public string DescriptionEn { get; set; }

        public string Nature { get; set; }

        public decimal Forfait { get; set; }

        public bool Active { get; set; }

        public bool Invoicable { get; set; }

        public bool Location { get; set; }

        public bool Google { get; set; }

        public bool Visibility { get; set; }

        public string Taxable { get; set; }

        public decimal DefaultMinimumTime { get; set; }

        public string CodeType { get; set; }

        public string FeeLevel { get; set; }

        public string GLAccount { get; set; }

        public bool IsSystem { get; set; }

        public bool IsOutlay { get; set; }

        public bool IsJudiciary { get; set; }

        public RpActivityDefinition(ActivityDefinition def)
        {
            this.Id = def.Id;
            this.Code = def.Code;
            // Description takes the localized object's Value, while the next two lines read its
            // "fr" and "en" entries by key, so both languages are present whatever the current
            // culture.
            this.Description = def.Description.Value;
            this.DescriptionFr = def.Description.Values["fr"];
            this.DescriptionEn = def.Description.Values["en"];
            this.IsOutlay = def.IsOutlay;

            this.Forfait = def.Price;
            this.Active = def.IsActive;
            this.Invoicable = def.IsFacturable;
            this.Location = def.CanHaveLocation;
            this.Google = def.CanBeSynchWithClientMail;
            this.Visibility = def.AppearOnFilterList;
            // When a lookup reference is absent, these four columns get string.Empty rather than
            // null.
            this.Taxable = def.TaxGroupType != null ? def.TaxGroupType.Value.Value : string.Empty;
            this.DefaultMinimumTime = def.DefaultMinimumTime;
            this.CodeType = def.CodeType != null ? def.CodeType.Value.Value : string.Empty;
            this.FeeLevel = def.FeeLevel != null ? def.FeeLevel.Value.Value : string.Empty;
            this.GLAccount = def.GLAccount != null ? def.GLAccount.Number : string.Empty;
            this.IsSystem = def.IsSystem;
            this.IsJudiciary = def.IsLegalFees;

            // Both branches encode the same two flags with different letters and in the opposite
            // order. A judiciary outlay gives "LO" in English and "DJ" otherwise; a non-judiciary,
            // non-outlay activity gives "PF" and "HE".
            if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower() == "en")
            {
                Nature = this.IsJudiciary ? "L" : "P";
                Nature += this.IsOutlay ? "O" : "F";
            }
            else
            {
                Nature = this.IsOutlay ? "D" : "H";
                Nature += this.IsJudiciary ? "J" : "E";
            }

            
        }
    }
}
