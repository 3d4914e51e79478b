/*
 * Saves report results, each with one section and its rows, through a context opened on the report
 * result database. It then reads them back by order number, pages a section and prunes old
 * results. SaveResult saves the result first to get its id, then saves each row pointing to that
 * id. Each test uses its own order numbers because the whole class shares one database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Report.BusinessTools;
using OBVATO.Core.Report.DataObjects;
using OBVATO.Core.Report.Metadata;
using OBVATO.Tests.Support;
using Newtonsoft.Json.Linq;
using Xunit;

namespace OBVATO.Tests.Reporting
{
    /// <summary>
    /// The stored report results (OBVATO.Core.Report): the report result database that the entity host opens
    /// with BTReportResult.CreateContext, a result saved with its sections and rows, read back by its
    /// order number and paged by section.
    /// </summary>
    public class ReportResultTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public ReportResultTests(DatabaseFixture db)
        {
            m_db = db;
        }

        /// <summary>
        /// Opens the context as the entity host does, using the fixture's database name, user,
        /// password, host and port.
        /// </summary>
        private Context CreateContext()
        {
            SecureString password = new SecureString();
            // CreateContext takes the password as a SecureString, so the fixture's string is
            // copied in one character at a time.
            foreach (char c in m_db.Password)
                password.AppendChar(c);
            Context context = BTReportResult.CreateContext(m_db.DatabaseName, m_db.UserName, password, null, m_db.Host, m_db.Port);
            Assert.NotNull(context);
            return context;
        }

        /// <summary>
        /// Row i, counted from zero, gets ItemId i + 1 and an amount of 100 × (i + 1). For example,
        /// the second row, 2024-0002, becomes item 2 with an amount of 200.
        /// </summary>
        private static ReportResult SaveResult(Context context, string orderNumber, int templateId, int linkId, params string[] rows)
        {
            ReportResult result = new ReportResult(context)
            {
                OrderNumber = orderNumber,
                ReportTemplateId = templateId,
                ReportTemplateLinkId = linkId,
                StartedOn = new DateTime(2024, 5, 1, 8, 0, 0),
                CompletedOn = new DateTime(2024, 5, 1, 8, 5, 0),
                Sections = new ReportResultSections(new[]
                {
                    new ReportResultSection { Name = "Dossiers", NumberOfItems = rows.Length, Mappings = new Dictionary<string, string> { { "Numero", "number" } } }
                })
            };
            Assert.Equal(Status.Success, result.Save());

            // The rows are saved in reverse order: the pages must come back in item order.
            for (int i = rows.Length - 1; i >= 0; i--)
            {
                ReportResultItem item = new ReportResultItem(context)
                {
                    ResultId = result.Id,
                    SectionName = "Dossiers",
                    ItemId = i + 1,
                    ItemValue = new Dictionary<string, object> { { "number", rows[i] }, { "amount", 100m * (i + 1) } }
                };
                Assert.Equal(Status.Success, item.Save());
            }
            return result;
        }

        [Fact]
        public void SavedResultIsFoundByOrderNumberAndItsSectionIsPagedInItemOrder()
        {
            Context context = CreateContext();
            // Both results use template 7 but different links, so reading CMD-0001 must not pick
            // up the other result's row.
            SaveResult(context, "CMD-0001", 7, 3, "2024-0001", "2024-0002", "2024-0003", "2024-0004");
            SaveResult(context, "CMD-0002", 7, 4, "2024-0009");

            ReportResult read = BTReportResult.GetResult("CMD-0001", context);
            Assert.NotNull(read);
            Assert.Equal(3, read.ReportTemplateLinkId);
            ReportResultSection section = Assert.Single(read.Sections);
            Assert.Equal("Dossiers", section.Name);
            Assert.Equal(4, section.NumberOfItems);
            Assert.Equal("number", section.Mappings["Numero"]);

            // Start 1 and count 2 skip item 1 and return items 2 and 3, in item order even though
            // they were saved last to first.
            List<ReportResultItem> page = BTReportResult.GetItems(read, "Dossiers", 1, 2).ToList();
            Assert.Equal(new[] { 2, 3 }, page.Select(x => x.ItemId).ToArray());
            // The stored dictionary comes back as a JToken, so the values are read through JSON
            // casts.
            JToken row = Assert.IsAssignableFrom<JToken>(page[0].ItemValue);
            Assert.Equal("2024-0002", (string)row["number"]);
            Assert.Equal(200m, (decimal)row["amount"]);

            // An unknown section gives an empty page, and an unknown order number gives null.
            Assert.Empty(BTReportResult.GetItems(read, "Autre", 0, 10));
            Assert.Null(BTReportResult.GetResult("CMD-9999", context));
        }

        [Fact]
        public void DeleteOldResultsKeepsOnlyTheCurrentResultOfTheSameTemplateLink()
        {
            Context context = CreateContext();
            SaveResult(context, "OLD-1", 11, 5, "A");
            ReportResult current = SaveResult(context, "NEW-1", 11, 5, "B");
            SaveResult(context, "OTHER-1", 11, 6, "C");

            // Called with template 11, link 5 and the new result's id: OLD-1 shares that link and
            // is removed, NEW-1 is the id kept, and OTHER-1 is on link 6 and stays.
            BTReportResult.DeleteOldResults(current.Id, 11, 5, context);

            Assert.Null(BTReportResult.GetResult("OLD-1", context));
            Assert.NotNull(BTReportResult.GetResult("NEW-1", context));
            Assert.NotNull(BTReportResult.GetResult("OTHER-1", context));
        }
    }
}
