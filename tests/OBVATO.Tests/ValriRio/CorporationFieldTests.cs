/*
 * Reads corporation merge fields on a fresh firm database. The year-end test saves a company and
 * its CorporationInfo, then asks FieldLoader90 for CRP_YearEndDate at a reference date in a later
 * year. The accord test takes the first titles-and-functions entry that has children and its first
 * child, then checks that setting them by label on an accord stores their codes.
 */
using System;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Tests.Support;
using OBVATO.ValriRio.Fields;
using OBVATO.ValriRio.Fields.BusinessTools;
using Xunit;

namespace OBVATO.Tests.ValriRio
{
    /// <summary>
    /// A corporation's merge fields (the CRP group of FieldLoader90) on its reference date.
    /// </summary>
    public class CorporationFieldTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public CorporationFieldTests(DatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void AYearEndOnFebruary29IsTheLastDayOfFebruaryInAnotherYear()
        {
            Context context = NewFirm.Open(m_db);
            MoralActor company = new MoralActor(context) { Name = "Gestion Roy inc." };
            Assert.Equal(Status.Success, company.Save());
            CorporationInfo corporation = new CorporationInfo(company, context) { FinancialYearEnd = new DateTime(2024, 2, 29) };
            Assert.Equal(Status.Success, corporation.Save());

            // CorpoDateRef chooses the year the field is read for, here 2025.
            var loader = new FieldLoader90(context) { CorpoRef = corporation, CorpoDateRef = new DateTime(2025, 6, 1) };

            // The year end is 29 February 2024. Read for 1 June 2025, the field gives 2025's year
            // end, and since 2025 has no 29 February it comes out as 28 February.
            Assert.Equal("2025-02-28", loader.GetValue(new JDFieldOption { Tag = "CRP_YearEndDate", FormatDateValue = "yyyy-MM-dd" }));
        }

        [Fact]
        public void AnAccordTakesTheTitleAndFunctionCodesOfTheLabelsChosen()
        {
            using (var db = new DatabaseFixture())
            {
                Context context = NewFirm.Open(db);
                ClassificationItem title = BTClassification.GetClassificationDef(context, ClassificationSystemIds.TitlesAndFunctions, false).Items.First(x => x.Children.Any());
                ClassificationItem function = title.Children.First();
                var accord = new JDAccordOption("ACCORD CRA");

                // The title label is passed in upper case and still matches, so the lookup by
                // label does not depend on case; the function label is passed as it is.
                BTAccordOption.SetCorpoTitle(accord, title.Value.Value.ToUpper(), context);
                BTAccordOption.SetCorpoFunction(accord, function.Value.Value, context);

                Assert.Equal(new[] { title.CodeOrId, function.CodeOrId }, new[] { accord.SelectedCorpoTitle, accord.SelectedCorpoFunction });
            }
        }
    }
}
