/*
 * Exposes one row of a matter report. Most properties are computed on each access from the
 * attribute collection given to BaseReportItem. TypeString and AssigneeNames can only be assigned
 * by code in the same assembly, while any caller can set OtherResult.
 * SetOtherResultFromSearchWordResults fills OtherResult by matching caller-supplied search words
 * against the SearchWordResults attribute and joining the texts that matched.
 */
namespace OBVATO.Core.DataObjects
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using OBVATO.Core.DataAccess;
    using OBVATO.Utilities.Extensions;

    public class MatterReportItem : BaseReportItem
    {
        public MatterReportItem(JCAttributeCollection attributes, Context context)
            : base(attributes, context)
        {
        }

        public int Type => Attributes[MatterReportAttributes.Type].CastTo<int>();

        public int TypeSystemId => Attributes[MatterReportAttributes.TypeSystemId].CastTo<int>();

        /// <summary>
        /// Not backed by an attribute, so it stays null until code in this assembly assigns it;
        /// reading Type does not fill it.
        /// </summary>
        public LocalizableString TypeString { get; internal set; }

        public int InfoBureauId => Attributes[MatterReportAttributes.InfoBureauId].CastTo<int>();

        public string Number => Attributes[MatterReportAttributes.Number].CastTo<string>();

        public int? ClientActorId => Attributes[MatterReportAttributes.ClientActorId].CastTo<int?>();

        public int? ERCActorId => Attributes[MatterReportAttributes.ERCActorId].CastTo<int?>();

        public string ERCActorName => Attributes[MatterReportAttributes.ERCActorName].CastTo<string>();
        
        public string Description => Attributes[MatterReportAttributes.Description].CastTo<string>();

        public int ResponsibleId => Attributes[MatterReportAttributes.ResponsibleId].CastTo<int>();

        public int? MatterState => Attributes[MatterReportAttributes.MatterState].CastTo<int?>();

        public int[] ClassificationDefIds =>
            Attributes[MatterReportAttributes.ClassificationDefIds].CastTo<int[]>();

        public int[] ClassificationItemIds =>
            Attributes[MatterReportAttributes.ClassificationItemIds].CastTo<int[]>();

        public DateTime? Start => Attributes[MatterReportAttributes.Start].CastTo<DateTime?>();

        public DateTime? End => Attributes[MatterReportAttributes.End].CastTo<DateTime?>();

        /// <summary>
        /// The new modifier hides an inherited IsRestricted, so a reference typed as BaseReportItem
        /// reads the base member instead of this attribute value.
        /// </summary>
        public new bool IsRestricted => Attributes[MatterReportAttributes.IsRestricted].CastTo<bool>();

        public int PricingMode => Attributes[MatterReportAttributes.PricingMode].CastTo<int>();

        public int? MatterFormId => Attributes[MatterReportAttributes.MatterFormId].CastTo<int?>();

        public int[] AssigneeIds => Attributes[MatterReportAttributes.AssigneeIds].CastTo<int[]>();

        /// <summary>
        /// Not derived from AssigneeIds in this class; it stays null until assigned from within the
        /// assembly, and nothing here ties its order to AssigneeIds.
        /// </summary>
        public List<string> AssigneeNames { get; internal set; }

        public string JurisMandatId => Attributes[MatterReportAttributes.JurisMandatId].CastTo<string>();

        public int[] MatterTypeRestrictionsIds =>
            Attributes[MatterReportAttributes.MatterTypeRestrictionIds].CastTo<int[]>();

        public string CourtNumber => Attributes[MatterReportAttributes.CourtNumber].CastTo<string>();
        public string ClientName => Attributes[MatterReportAttributes.ClientName].CastTo<string>();
        public string ResponsibleName => Attributes[MatterReportAttributes.ResponsibleName].CastTo<string>();
        public string InfoBureauIdentifiant => Attributes[MatterReportAttributes.InfoBureauIdentifiant].CastTo<string>();
        public string Color => Attributes[MatterReportAttributes.Color].CastTo<string>();

        public string[] SearchWordResults => Attributes[MatterReportAttributes.SearchWordResults].CastTo<string[]>();

        /// <summary>
        /// Written by SetOtherResultFromSearchWordResults or by any caller; that method leaves it
        /// unchanged when it returns early.
        /// </summary>
        public string OtherResult { get; set; }

        public string Box => Attributes[MatterReportAttributes.Box].CastTo<string>();

        public string Filling => Attributes[MatterReportAttributes.Filling].CastTo<string>();

        public bool HasConflict => Attributes[MatterReportAttributes.HasConflict].CastTo<bool>();

        public bool HasConflictToValidate => Attributes[MatterReportAttributes.HasConflictToValidate].CastTo<bool>();

        /// <summary>
        /// Keeps each SearchWordResults entry that contains at least one search word, once both are
        /// passed through RemoveDiatrics and ToLowerInvariant, and stores the kept entries in their
        /// original form.
        /// </summary>
        public void SetOtherResultFromSearchWordResults(string[] searchWords)
        {
            // With no search words or no result texts, it returns without touching OtherResult, so
            // any earlier value survives.
            if (searchWords == null || searchWords.Length == 0 ||
                SearchWordResults == null || SearchWordResults.Length == 0)
                return;

            // A set, so a text matched by several search words is kept once; for example, two
            // search words that both occur in one text add it a single time.
            var matchedTexts = new HashSet<string>();

            foreach (var searchWord in searchWords)
            {
                var normalizedSearchWord = searchWord.RemoveDiatrics().ToLowerInvariant();

                foreach (var resultText in SearchWordResults)
                {
                    var normalizedResultText = resultText.RemoveDiatrics().ToLowerInvariant();
                    if (normalizedResultText.Contains(normalizedSearchWord))
                    {
                        // Adds the unnormalized text, so OtherResult shows the wording as stored
                        // rather than the lowercased form.
                        matchedTexts.Add(resultText);
                    }
                }
            }

            // Matches are separated by " | ", so two matches give two texts with that separator
            // between them; if nothing matched, OtherResult becomes an empty string.
            OtherResult = string.Join(" | ", matchedTexts);
        }
    }
}
