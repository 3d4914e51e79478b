/*
 * Extends the matter lifetime data of RpMatterFullInfos with corporate details for a corporate
 * book matter. These include the actor the book is for and that actor's start date as the
 * constitution date. When corporation info exists for that actor, it adds the corporation name,
 * legal form, current and initial legal systems and financial year end.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Globalization;

namespace OBVATO.Reporting
{
    public class RpMatterCorpoFullInfos : RpMatterFullInfos
    {
        public RpMatterCorpoFullInfos() { }

        public RpMatterCorpoFullInfos(CorporateBookMatter matter) : base(matter)
        {
            this.ForActorId = matter.ForActorId;
            this.ForActorName = matter.ForActor.DisplayName;
            this.ConstitutionDate = matter.ForActor.Start;

            // The base constructor has already filled the lifetime fields; from here the info
            // lookup may replace ForActorName with the corporation name as of today.
            CorporationInfo info = BTCorpo.GetCorpoInfoFromActorId(this.ForActorId, matter.Context);

            if (info != null)
            {
                this.ForActorName = BTCorpo.GetCorporationName(info, DateTime.Today);

                if (info.LegalForm != null)
                    this.LegalForm = info.LegalForm.Value;

                if (info.CurrentLegalSystem != null)
                    this.CurrentLegalSystem = info.CurrentLegalSystem.Value;

                if (info.IntialLegalSystem != null)
                    this.IntialLegalSystem = info.IntialLegalSystem.Value;

                // The format depends on the current culture: a year end of March 31 prints "31
                // mars" under French and "March 31" otherwise.
                if (info.FinancialYearEnd.HasValue)
                    this.FinancialYearEnd = info.FinancialYearEnd.Value.ToString(CultureInfoExtension.IsFrench(CultureInfo.CurrentCulture) ? "dd MMMM" : "MMMM d");
            }
        }

        // Properties

        public int ForActorId { get; set; }

        public string ForActorName { get; set; }

        public string LegalForm { get; set; }

        public string CurrentLegalSystem { get; set; }

        public string IntialLegalSystem { get; set; }

        public string FinancialYearEnd { get; set; }

        public DateTime? ConstitutionDate { get; set; }

    }
}
