/*
 * Saves two activity definitions with French and English descriptions and runs the activity code
 * list report twice: first limited to one id, then over all codes. The culture switches and the
 * open storage sit inside a try, and the finally restores the culture and closes the storage
 * whatever the assertions do.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Reporting;
using OBVATO.Reporting.Builder;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.Reporting
{
    /// <summary>
    /// The report builders of OBVATO.Reporting on the firm database: the list of activity codes (report 29)
    /// gives the chosen codes, with both descriptions and the nature code of each.
    /// </summary>
    public class ReportBuilderTests : IClassFixture<DatabaseFixture>
    {
        private readonly Context m_context;
        private readonly PostgresDbStorage m_storage;

        public ReportBuilderTests(DatabaseFixture db)
        {
            m_storage = db.CreateStorage(new JCDb(db.DatabaseName));
            Assert.True(m_storage.Initialize(null, true));
            m_context = new Context { Storage = m_storage, CurrentUserCode = "tester" };
        }

        /// <summary>
        /// Saves a definition whose description holds both languages in one localizable string, and
        /// returns the new id for the report's filter.
        /// </summary>
        private int SaveDefinition(string code, string fr, string en, bool outlay, bool legalFees)
        {
            var definition = new ActivityDefinition(m_context)
            {
                Code = code,
                IsOutlay = outlay,
                IsLegalFees = legalFees,
                Description = LocalizableStringManager.Instance.CreateLocalisableString(ListTypeNames.ActivityDefinitionDescription,
                    new Dictionary<string, string> { { "fr", fr }, { "en", en } }, m_context)
            };
            Assert.Equal(Status.Success, definition.Save());
            return definition.Id;
        }

        [Fact]
        public void TheActivityCodeListGivesTheChosenCodesWithBothDescriptionsAndTheirNature()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            m_storage.Open(true);
            try
            {
                // French culture is set before the first run because the nature letters asserted
                // first depend on the language.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-CA");
                int fee = SaveDefinition("HON", "Honoraires", "Fees", false, false);
                int stamp = SaveDefinition("TIM", "Timbre judiciaire", "Court stamp", true, true);

                var chosen = new ActivityDefinitionListReport(m_context) { ActivityDefIds = new[] { stamp } };
                // GetCount returns a long, hence 1L; it counts only the chosen id.
                Assert.Equal(1L, chosen.GetCount());
                RpActivityDefinition row = Assert.Single((List<RpActivityDefinition>)chosen.FetchData());
                Assert.Equal("TIM", row.Code);
                Assert.Equal("Timbre judiciaire", row.DescriptionFr);
                Assert.Equal("Court stamp", row.DescriptionEn);
                // The legalFees flag saved as true is what reads back as IsJudiciary.
                Assert.True(row.IsOutlay && row.IsJudiciary);
                Assert.Equal("DJ", row.Nature);

                // Without a choice every code is listed, in id order; the nature letters follow the language.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-CA");
                var all = (List<RpActivityDefinition>)new ActivityDefinitionListReport(m_context).FetchData();
                // The ids as returned must equal the same ids sorted, which asserts ascending id
                // order.
                Assert.Equal(all.Select(x => x.Id).OrderBy(x => x), all.Select(x => x.Id));
                Assert.Equal("PF", all.Single(x => x.Id == fee).Nature);
                // The stamp gets LO in English where it got DJ in French; the fee, which is
                // neither outlay nor legal fees, gets PF.
                Assert.Equal("LO", all.Single(x => x.Id == stamp).Nature);
            }
            finally
            {
                // Restores the culture saved at the start, so later tests on this thread run under
                // their own culture.
                Thread.CurrentThread.CurrentCulture = culture;
                m_storage.Close();
            }
        }
    }
}
