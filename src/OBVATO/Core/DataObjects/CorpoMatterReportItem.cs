/*
 * Exposes one corporate matter report row as typed, read-only properties, each fetched by key from
 * the attribute collection handed to the base class and converted with CastTo on every read.
 * AssigneeNames and OtherResult are the only values held on the object itself rather than read
 * from attributes. SetOtherResultFromSearchWordResults matches the row's stored search-word
 * results against the caller's search words and writes the matches into OtherResult as one display
 * string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    public class CorpoMatterReportItem : BaseReportItem
    {
        /// <summary>
        /// Attributes and context go straight to the base class; no value is read or checked here.
        /// </summary>
        public CorpoMatterReportItem(JCAttributeCollection attributes, Context context) : base(attributes, context) { }

        public int InfoBureauId { get { return Attributes[CorpoMatterReportAttributes.InfoBureauId].CastTo<int>(); } }
        public string Number { get { return Attributes[CorpoMatterReportAttributes.Number].CastTo<string>(); } }
        public int? ClientActorId { get { return Attributes[CorpoMatterReportAttributes.ClientActorId].CastTo<int?>(); } }
        public int? ERCActorId { get { return Attributes[CorpoMatterReportAttributes.ERCActorId].CastTo<int?>(); } }
        public string ERCActorName { get { return Attributes[CorpoMatterReportAttributes.ERCActorName].CastTo<string>(); } }
        public string Description { get { return Attributes[CorpoMatterReportAttributes.Description].CastTo<string>(); } }
        public int ResponsibleId { get { return Attributes[CorpoMatterReportAttributes.ResponsibleId].CastTo<int>(); } }
        public int? MatterState { get { return Attributes[CorpoMatterReportAttributes.MatterState].CastTo<int?>(); } }
        public int[] ClassificationDefIds { get { return Attributes[CorpoMatterReportAttributes.ClassificationDefIds].CastTo<int[]>(); } }
        public int[] ClassificationItemIds { get { return Attributes[CorpoMatterReportAttributes.ClassificationItemIds].CastTo<int[]>(); } }
        public DateTime? Start { get { return Attributes[CorpoMatterReportAttributes.Start].CastTo<DateTime?>(); } }
        public DateTime? End { get { return Attributes[CorpoMatterReportAttributes.End].CastTo<DateTime?>(); } }
        public bool IsRestricted { get { return Attributes[CorpoMatterReportAttributes.IsRestricted].CastTo<bool>(); } }
        public int PricingMode { get { return Attributes[CorpoMatterReportAttributes.PricingMode].CastTo<int>(); } }
        public int? MatterFormId { get { return Attributes[CorpoMatterReportAttributes.MatterFormId].CastTo<int?>(); } }

        /// <summary>
        /// Only the ids come from the attributes; the matching names live in AssigneeNames and are
        /// filled in separately.
        /// </summary>
        public int[] AssigneeIds { get { return Attributes[CorpoMatterReportAttributes.AssigneeIds].CastTo<int[]>(); } }

        /// <summary>
        /// List of assignee names that are set directly on the object rather than read from a single attribute.
        /// </summary>
        public List<string> AssigneeNames { get; internal set; }

        public string JurisMandatId { get { return Attributes[CorpoMatterReportAttributes.JurisMandatId].CastTo<string>(); } }
        public string ClientName { get { return Attributes[CorpoMatterReportAttributes.ClientName].CastTo<string>(); } }
        public string ResponsibleName { get { return Attributes[CorpoMatterReportAttributes.ResponsibleName].CastTo<string>(); } }
        public string InfoBureauIdentifiant { get { return Attributes[CorpoMatterReportAttributes.InfoBureauIdentifiant].CastTo<string>(); } }


        public string LegalFormValue { get { return Attributes[CorpoMatterReportAttributes.LegalFormValue].CastTo<string>(); } }
        public string IntialLegalSystemValue { get { return Attributes[CorpoMatterReportAttributes.InitialLegalSystemValue].CastTo<string>(); } }
        public string CurrentLegalSystemValue { get { return Attributes[CorpoMatterReportAttributes.CurrentLegalSystemValue].CastTo<string>(); } }
        public int CorporationInfoId { get { return Attributes[CorpoMatterReportAttributes.CorporationInfoId].CastTo<int>(); } }
        public string CorpoActorName { get { return Attributes[CorpoMatterReportAttributes.CorpoActorName].CastTo<string>(); } }
        public DateTime? ConstitutionDate { get { return Attributes[CorpoMatterReportAttributes.ConstitutionDate].CastTo<DateTime?>(); } }
        public DateTime? FinancialYearEnd { get { return Attributes[CorpoMatterReportAttributes.FinancialYearEnd].CastTo<DateTime?>(); } }

        /// <summary>
        /// Converted again on each access, so the method below re-reads it both in its early-return
        /// check and in its inner loop.
        /// </summary>
        public string[] SearchWordResults { get { return Attributes[CorpoMatterReportAttributes.SearchWordResults].CastTo<string[]>(); } }

        /// <summary>
        /// Stays unchanged when the method below returns early, so it keeps any value set earlier
        /// through its public setter.
        /// </summary>
        public string OtherResult { get; set; }
        
        /// <summary>
        /// Returns without touching OtherResult if either array is null or empty; otherwise
        /// replaces OtherResult, which becomes an empty string when nothing matches.
        /// </summary>
        public void SetOtherResultFromSearchWordResults(string[] searchWords)
        {
            // Fast returns
            if (searchWords == null || searchWords.Length == 0
                || SearchWordResults == null || SearchWordResults.Length == 0)
                return;

            // Set to treat non exact search results (ie. A community of owners in Paris)
            var foundSet = new HashSet<string>();

            // Every search word is tested against every result, so the cost grows with the product
            // of the two array lengths.
            foreach (var rawSearch in searchWords)
            {
                // Both sides go through RemoveDiatrics and lower-invariant casing, so the match
                // ignores case and whatever RemoveDiatrics strips, but the original result text is
                // what gets stored.
                var search = rawSearch.RemoveDiatrics().ToLowerInvariant();

                foreach (var result in SearchWordResults)
                {
                    // Substring test, so "paris" matches "Owners in Paris"; with words
                    // {"paris","owners"} that one result matches twice but the set keeps it once.
                    if (result.RemoveDiatrics().ToLowerInvariant().Contains(search))
                        foundSet.Add(result);
                }
            }

            // The order of the joined results follows the HashSet's enumeration.
            OtherResult = string.Join(" | ", foundSet);
        }
    }
}
