/*
 * Tests that corporations, shareholders and share movements saved through the business objects
 * come out correctly in the share, shareholder and transfer registers and in their PDF exports.
 * Every test shares one Firm instance, so its Context and folders persist across the class, and
 * records saved by one test stay visible to the others. WithAddress gives each company or person a
 * saved Quebec address, which the register assertions later find in the output. The share tests
 * follow a fixed order: save the corporation with its category and shareholders, issue shares by
 * an emission, move them with STMultiTransferModel, then read the reports through FetchData or
 * ReportExport.Pdf.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Types;
using OBVATO.Reporting;
using OBVATO.Reporting.Builder;
using OBVATO.Utilities.Helpers;
using Xunit;

namespace OBVATO.Tests.Reporting
{
    /// <summary>
    /// The registers of a corporation's shares (OBVATO.Reporting) after 100 shares are issued to one holder
    /// and 40 of them are transferred to another (STMultiTransferModel, the transfer screen's model).
    /// </summary>
    public class ShareRegisterTests : IClassFixture<FirmReportTests.Firm>
    {
        /// <summary>
        /// Source of the shared Context and of the folders that ReportExport.Pdf writes its
        /// templates and PDFs into.
        /// </summary>
        private readonly FirmReportTests.Firm m_firm;
        private readonly Context m_context;

        public ShareRegisterTests(FirmReportTests.Firm firm)
        {
            m_firm = firm;
            m_context = firm.Context;
        }

        /// <summary>
        /// Adds one Canadian address in the division abbreviated "QC", at rank 1, then saves the
        /// actor and asserts success. The caller therefore gets back a saved actor with an Id,
        /// still typed as its concrete class. First throws if Canada has no such division.
        /// </summary>
        private T WithAddress<T>(T actor, string street, string city, string postalCode) where T : Actor
        {
            Country canada = BTAddress.GetFromCode("CA", m_context);
            NorthAmericanAddress address = new NorthAmericanAddress(actor, m_context) { CivicAddress = street, City = city, Rank = 1,
                CountryId = canada.Id, DivisionId = canada.Divisions.First(x => x.Abbreviation == "QC").Id, PostalCode = new JCPostalCode(postalCode, "CA") };
            // The type that the address list gives a new address (JCAddressCollectionModel).
            address.Type = LocalizableStringManager.Instance.GetLocalizableString(address.ListTypeName,
                actor is MoralActor ? MoralActorAddressSystemIds.Headquarters : PhysicalActorAddressSystemIds.Domicile, m_context, true);
            // The address joins the actor's list before the save, so one Save persists both.
            actor.Addresses.Add(address);
            Assert.Equal(Status.Success, actor.Save());
            return actor;
        }

        /// <summary>
        /// Uses a free-form InternationalAddress with three text lines, with no city, division or
        /// postal code fields, to show that the person list still carries the address text.
        /// </summary>
        [Fact]
        public void APersonWithAnAddressInTheFreeFormIsOfferedWithItAsAShareholderToAdd()
        {
            // The list of persons on file that the shareholder screen offers to add
            // (JCShareholderCollectionModel), for a person whose address is in the free form.
            PhysicalActor paul = new PhysicalActor(m_context) { FirstName = "Paul", LastName = "Roy" };
            InternationalAddress address = new InternationalAddress(paul, m_context) { FirstLine = "1200 rue King Ouest", SecondLine = "Sherbrooke J1W 2R5", ThirdLine = "Estrie",
                Rank = 1, CountryId = BTAddress.GetFromCode("CA", m_context).Id };
            address.Type = LocalizableStringManager.Instance.GetLocalizableString(address.ListTypeName, PhysicalActorAddressSystemIds.Domicile, m_context, true);
            paul.Addresses.Add(address);
            Assert.Equal(Status.Success, paul.Save());

            PhysicalActorReport persons = new PhysicalActorReport(m_context);
            Assert.Equal(Status.Success, persons.Load());
            // Other tests' persons share this Context, so the row is picked by Id; the one address
            // string must contain the first free-form line.
            Assert.Contains("1200 rue King Ouest", Assert.Single(persons.Single(x => x.Id == paul.Id).Addresses));
        }

        /// <summary>
        /// The second and third arguments of Load pick the start and size of the page. With size 1,
        /// starts 0 and 1 must each return one row, and the two rows must differ.
        /// </summary>
        [Fact]
        public void TheCompaniesAndPersonsOnFileAreReadOnePageAtATime()
        {
            // Two saved persons guarantee at least two rows, even when this test runs first in the
            // class.
            foreach (string name in new[] { "Côté", "Dion" })
                Assert.Equal(Status.Success, new PhysicalActor(m_context) { FirstName = "Anne", LastName = name }.Save());

            PhysicalActorReport persons = new PhysicalActorReport(m_context);
            Assert.Equal(Status.Success, persons.Load(null, 0, 1));
            int firstPerson = Assert.Single(persons).Id;
            Assert.Equal(Status.Success, persons.Load(null, 1, 1));
            Assert.NotEqual(firstPerson, Assert.Single(persons).Id);

            // The same two-page check runs for companies, this time compared by Name.
            foreach (string name in new[] { "Gestion Côté inc.", "Gestion Dion inc." })
                Assert.Equal(Status.Success, new MoralActor(m_context) { Name = name }.Save());

            MoralActorReport companies = new MoralActorReport(m_context);
            Assert.Equal(Status.Success, companies.Load(null, 0, 1));
            string first = Assert.Single(companies).Name;
            Assert.Equal(Status.Success, companies.Load(null, 1, 1));
            Assert.NotEqual(first, Assert.Single(companies).Name);
        }

        [Fact]
        public void FortySharesTransferredShowInTheRegistersAndTheirExport()
        {
            MoralActor company = WithAddress(new MoralActor(m_context) { Name = "Gestion Roy inc." }, "1000 rue Sherbrooke", "Montréal", "H3A 1G1");
            PhysicalActor anne = WithAddress(new PhysicalActor(m_context) { FirstName = "Anne", LastName = "Roy" }, "12 rue Laval", "Québec", "G1R 4T2");
            PhysicalActor marc = WithAddress(new PhysicalActor(m_context) { FirstName = "Marc", LastName = "Roy" }, "5 rue Cartier", "Laval", "H7N 2Y5");
            // The category and both shareholders are added to the corporation before its single
            // Save, which persists them together.
            CorporationInfo corporation = new CorporationInfo(company, m_context);
            ShareCategory category = new ShareCategory(m_context) { Name = "A" };
            corporation.ShareCategories.Add(category);
            CorpoActor seller = BTCorpoActor.CreateNewShareholder(anne, corporation);
            CorpoActor buyer = BTCorpoActor.CreateNewShareholder(marc, corporation);
            corporation.CorpoActors.Add(seller);
            corporation.CorpoActors.Add(buyer);
            Assert.Equal(Status.Success, corporation.Save());

            // The emission issues 100 shares: equal credited and debited quantities. The debit
            // side gets a null account holder, and the credit side goes to the seller's account in
            // category A.
            ShareTransaction emission = new ShareTransaction(ShareOperations.Emission, corporation) { Date = new DateTime(2024, 5, 1), CreditedQuantity = 100, DebitedQuantity = 100 };
            BTShareTransaction.SyncDebitedAccount(emission, null, category, null, m_context);
            BTShareTransaction.SyncCreditedAccount(emission, seller, category, m_context);
            // The number is set on the certificate the emission issues. This is the one
            // certificate that the transfer later offers.
            emission.CertificateIssued.Number = "A-1";
            Assert.Equal(Status.Success, emission.Save());

            // The transfer of 1 June: the holder's certificate, 40 of its shares to the other holder.
            // The missing transfer number is a warning that the screen shows before it saves.
            STMultiTransferModel transfer = new STMultiTransferModel(m_context) { CorporationId = corporation.Id, Date = new DateTime(2024, 6, 1), ShareCategoryId = category.Id };
            // Only the seller holds shares, so only the seller may transfer. Both holders may
            // receive, and they are compared after sorting, because the model's order is not
            // relied on.
            Assert.Equal(new[] { seller.Id }, transfer.AvailableTransferrors.Select(x => x.Item1));
            Assert.Equal(new[] { seller.Id, buyer.Id }, transfer.AvailableShareholders.Select(x => x.Item1).OrderBy(x => x));
            transfer.TransferrorId = seller.Id;
            // The seller holds only certificate A-1, so the model lists exactly one certificate.
            STMultiTransferCertificate certificate = Assert.Single(transfer.Certificates);
            certificate.Assignees.Add(new STMultiTransferAssignee(certificate) { AssigneeId = buyer.Id, Quantity = 40 });
            // Recomputes the new certificates from the assignee quantities; it must run after the
            // assignees change and before Save.
            transfer.UpdateNewCertificates();
            Assert.Equal(Status.Success, transfer.Save());

            // The range has no start and ends on 31 December 2024, so it covers both the May
            // emission and the June transfer.
            DateRange dates = new DateRange(null, new DateTime(2024, 12, 31));
            // As the corporate book's register screen sets them (CorpoPdfBuilder).
            ShareholderRegistersReport holders = new ShareholderRegistersReport(m_context) { CorpoId = corporation.Id, Dates = dates, LanguageCode = "fr" };
            string holdersPdf = ReportExport.Pdf(m_firm, holders);
            // FetchData's result is cast to the register type of each report.
            Assert.Equal(new[] { "Anne Roy", "Marc Roy" }, ((RpCorpoActorRegisters)holders.FetchData()).Registers.Select(x => x.Name).OrderBy(x => x));
            // The PDF's shown strings are joined by '|', so this checks that the street follows
            // the holder's name directly on the page.
            Assert.Contains("Anne Roy|12 rue Laval", holdersPdf);
            Assert.Contains("Marc Roy|5 rue Cartier", holdersPdf);

            ShareRegistersReport shares = new ShareRegistersReport(m_context) { CorpoId = corporation.Id, Dates = dates, LanguageCode = "fr" };
            var registers = ((RpShareRegisters)shares.FetchData()).Registers;
            // Last keeps each holder's final row, which relies on the rows coming in date order.
            // For the seller that is 100 then 60, giving 60.
            var balances = registers.GroupBy(x => x.Name).ToDictionary(x => x.Key, x => x.Last().Balance);
            Assert.Equal(60m, balances["Anne Roy"]);
            Assert.Equal(40m, balances["Marc Roy"]);
            // The holders' accounts, which the transfer screens read, agree (the re-issued certificate moves no shares).
            Assert.Equal(new[] { 60m, 40m }, new[] { seller, buyer }.Select(x => CorpoActorCreator.Instance.Create(x.Id, m_context).Accounts.Single().SharesBalance));
            // A person's address in the register: her home (a person's address types -1 and -2 qualify).
            Assert.StartsWith("12 rue Laval", registers.First(x => x.Name == "Anne Roy").Address);

            // The transfer register must hold exactly one row: seller to buyer, 40 shares.
            ShareTransfertRegistersReport transfers = new ShareTransfertRegistersReport(m_context) { CorpoId = corporation.Id, Dates = dates, LanguageCode = "fr" };
            RpShareTransfertRegister row = Assert.Single(((RpShareTransfertRegisters)transfers.FetchData()).Registers);
            Assert.Equal(new object[] { "Anne Roy", "Marc Roy", 40m }, new object[] { row.Transferor, row.Assignee, row.NumberOfShares });
            Assert.Contains("Anne Roy|Marc Roy|40", ReportExport.Pdf(m_firm, transfers));
        }

        [Fact]
        public void TheCorporateSummaryIsPrintedFromTheSummaryTemplate()
        {
            // The legal system is taken from the "corpo_legal_system" list by SystemId 0 and set
            // before the save.
            CorporationInfo corporation = new CorporationInfo(WithAddress(new MoralActor(m_context) { Name = "Fiducie Roy inc." }, "4000 rue Peel", "Montréal", "H3A 2W7"), m_context)
                { CurrentLegalSystem = LocalizableStringManager.Instance.GetStringList("corpo_legal_system", m_context).First(x => x.SystemId == 0) };
            Assert.Equal(Status.Success, corporation.Save());
            // The firm's one template of the corporate summary (509); none of the beneficiary register.
            File.WriteAllText(Path.Combine(m_firm.TemplateFolder, "Summary.mrt"), "<StiSerializer><ReportName>Summary</ReportName></StiSerializer>");
            // The template is saved under the summary report's system id, and that id is how the
            // builder finds this template.
            Assert.Equal(Status.Success, new ReportTemplate(m_context) { SystemId = new CorporateSummaryReport(m_context).GetReportSystemId(), Filename = "Summary.mrt",
                Name = LocalizableStringManager.Instance.CreateLocalisableString("report_template_name", new Dictionary<string, string> { { "fr", "Sommaire" } }, m_context) }.Save());

            // With a null first argument, the builder writes the PDF into DestinationPath and
            // returns its path; only the file's existence is checked.
            string pdf = new CorpoPdfBuilder { DestinationPath = m_firm.Folder }.GetCorporateSummaryRegister(null, corporation, new DateRange(null, new DateTime(2024, 12, 31)));
            Assert.True(File.Exists(pdf));
        }

        [Fact]
        public void ATransferDatedBackOffersOnlyTheHoldersOfThatDay()
        {
            MoralActor company = WithAddress(new MoralActor(m_context) { Name = "Immeubles Roy inc." }, "3000 rue Peel", "Montréal", "H3A 2W6");
            PhysicalActor anne = WithAddress(new PhysicalActor(m_context) { FirstName = "Anne", LastName = "Roy" }, "12 rue Laval", "Québec", "G1R 4T2");
            PhysicalActor marc = WithAddress(new PhysicalActor(m_context) { FirstName = "Marc", LastName = "Roy" }, "5 rue Cartier", "Laval", "H7N 2Y5");
            CorporationInfo corporation = new CorporationInfo(company, m_context);
            corporation.ShareCategories.Add(new ShareCategory(m_context) { Name = "A" });
            CorpoActor holder = BTCorpoActor.CreateNewShareholder(anne, corporation);
            CorpoActor newcomer = BTCorpoActor.CreateNewShareholder(marc, corporation);
            // The newcomer becomes a shareholder only from this start date, which makes them
            // absent from any earlier date.
            newcomer.Start = new DateTime(2024, 7, 1);
            corporation.CorpoActors.Add(holder);
            corporation.CorpoActors.Add(newcomer);
            Assert.Equal(Status.Success, corporation.Save());

            // The transfer screen opens on today's date, then the date of the transfer is entered.
            STMultiTransferModel transfer = new STMultiTransferModel(m_context) { CorporationId = corporation.Id, Date = DateTime.Today };
            // No shares are issued in this test, yet both holders are offered, because the list
            // depends on who is a holder on the date. This count relies on today being on or after
            // the newcomer's start.
            Assert.Equal(2, transfer.AvailableShareholders.Count);
            // Changing Date on the open model recomputes the holders offered, and the newcomer
            // drops out.
            transfer.Date = new DateTime(2024, 6, 1);
            Assert.Equal(new[] { holder.Id }, transfer.AvailableShareholders.Select(x => x.Item1));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ATransferCancelsTheCertificateItTakesSoItsSharesAreNotOfferedAgain(bool useCertificate)
        {
            MoralActor company = WithAddress(new MoralActor(m_context) { Name = "Placements Roy inc." }, "2000 rue Peel", "Montréal", "H3A 2W5");
            PhysicalActor anne = WithAddress(new PhysicalActor(m_context) { FirstName = "Anne", LastName = "Roy" }, "12 rue Laval", "Québec", "G1R 4T2");
            PhysicalActor marc = WithAddress(new PhysicalActor(m_context) { FirstName = "Marc", LastName = "Roy" }, "5 rue Cartier", "Laval", "H7N 2Y5");
            PhysicalActor luc = WithAddress(new PhysicalActor(m_context) { FirstName = "Luc", LastName = "Roy" }, "8 rue Dorion", "Laval", "H7N 3A1");
            CorporationInfo corporation = new CorporationInfo(company, m_context);
            ShareCategory category = new ShareCategory(m_context) { Name = "A" };
            corporation.ShareCategories.Add(category);
            CorpoActor seller = BTCorpoActor.CreateNewShareholder(anne, corporation);
            CorpoActor buyer = BTCorpoActor.CreateNewShareholder(marc, corporation);
            CorpoActor other = BTCorpoActor.CreateNewShareholder(luc, corporation);
            corporation.CorpoActors.Add(seller);
            corporation.CorpoActors.Add(buyer);
            corporation.CorpoActors.Add(other);
            Assert.Equal(Status.Success, corporation.Save());
            // Issues 100 shares to the seller on A-1 and 50 to the third holder on A-2, each by
            // its own saved emission.
            foreach (var issue in new[] { Tuple.Create(seller, 100m, "A-1"), Tuple.Create(other, 50m, "A-2") })
            {
                ShareTransaction emission = new ShareTransaction(ShareOperations.Emission, corporation) { Date = new DateTime(2024, 5, 1), CreditedQuantity = issue.Item2, DebitedQuantity = issue.Item2 };
                BTShareTransaction.SyncDebitedAccount(emission, null, category, null, m_context);
                BTShareTransaction.SyncCreditedAccount(emission, issue.Item1, category, m_context);
                emission.CertificateIssued.Number = issue.Item3;
                Assert.Equal(Status.Success, emission.Save());
            }

            // The transferor's one certificate in force, the quantity given to the assignee, the new
            // certificates issued under the numbers typed on the screen (by rank) or, the box
            // unticked (the screen's default), without a number.
            Func<CorpoActor, CorpoActor, DateTime, decimal, string[], STMultiTransferModel> transfer = (from, to, date, quantity, numbers) =>
            {
                STMultiTransferModel model = new STMultiTransferModel(m_context) { CorporationId = corporation.Id, Date = date, ShareCategoryId = category.Id };
                // The transferor must hold shares on the date before TransferrorId can be set.
                Assert.Contains(from.Id, model.AvailableTransferrors.Select(x => x.Item1));
                model.TransferrorId = from.Id;
                // Each later call assumes the transferor has exactly one certificate in force,
                // which the cancellation rule ensures.
                STMultiTransferCertificate certificate = Assert.Single(model.Certificates);
                certificate.Assignees.Add(new STMultiTransferAssignee(certificate) { AssigneeId = to.Id, Quantity = quantity });
                model.UpdateNewCertificates();
                if (useCertificate)
                    foreach (STMultiTransferNewCertificate issued in model.NewCertificates)
                    {
                        issued.UseCertificate = true;
                        // Rank indexes the numbers array. In the first transfer, rank 0 goes to
                        // the buyer's 30 shares (A-3) and rank 1 to the seller's re-issued 70
                        // (A-4).
                        issued.NewCertificateNumber = numbers[issued.Rank];
                    }
                return model;
            };
            Assert.Equal(Status.Success, transfer(seller, buyer, new DateTime(2024, 6, 1), 30, new[] { "A-3", "A-4" }).Save());

            // A-1 is cancelled: only the 70 shares re-issued to the seller are offered.
            STMultiTransferModel second = transfer(seller, other, new DateTime(2024, 7, 1), 80, new[] { "A-5" });
            // 100 minus 30 leaves 70 on the re-issued certificate. It is numbered A-4 only when
            // numbers were typed, and has an empty number otherwise.
            Assert.Equal(new object[] { useCertificate ? "A-4" : string.Empty, 70m }, new object[] { second.Certificates.Single().CertificateNumber, second.Certificates.Single().NumberOfShares });
            // 80 shares exceed the 70 held, so Save refuses with DataNotValid.
            Assert.Equal(Status.DataNotValid, second.Save());
            second.Certificates.Single().Assignees.Single().Quantity = 70;
            // After the quantity is corrected, the new certificates must be recomputed before
            // saving again.
            second.UpdateNewCertificates();
            Assert.Equal(Status.Success, second.Save());
            // The buyer's 30 shares move on in turn.
            Assert.Equal(Status.Success, transfer(buyer, other, new DateTime(2024, 8, 1), 30, new[] { "A-6" }).Save());

            // Seller 100 − 30 − 70 = 0; buyer 30 − 30 = 0; third holder 50 + 70 + 30 = 150.
            Assert.Equal(new[] { 0m, 0m, 150m }, new[] { seller, buyer, other }.Select(x => CorpoActorCreator.Instance.Create(x.Id, m_context).Accounts.Single().SharesBalance));
            ShareRegistersReport shares = new ShareRegistersReport(m_context) { CorpoId = corporation.Id, Dates = new DateRange(null, new DateTime(2024, 12, 31)), LanguageCode = "fr" };
            var registers = ((RpShareRegisters)shares.FetchData()).Registers;
            Assert.Equal(new decimal?[] { 0m, 0m, 150m }, new[] { "Anne Roy", "Marc Roy", "Luc Roy" }.Select(x => registers.Last(y => y.Name == x).Balance));
            // Exactly one seller row on the first transfer's date names a cancelled certificate,
            // shown in parentheses.
            Assert.Equal("(A-1)", registers.Single(x => x.Name == "Anne Roy" && x.Date == new DateTime(2024, 6, 1) && x.CanceledCertificate != null).CanceledCertificate);
        }
    }
}
