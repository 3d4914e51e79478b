/*
 * Tests the CRM plan rules on a fresh database: picking a product's dated price list, archiving an
 * earlier submission when a new one is saved, the totals a plan model computes, and refusing an
 * incomplete plan. The constructor gives each test its own storage and context. It also makes that
 * context the process-wide current one, which PlanHelper calls made without a context rely on. The
 * helpers save a product with French and English descriptions, and a price list bounded by
 * optional start and end dates.
 */
using System;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.CRM;
using OBVATO.Core.CRM.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.CRM.UI;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.Crm
{
    /// <summary>
    /// The CRM of OBVATO.Core.CRM (plans of client files, products, dated price lists) on a fresh
    /// firm database.
    /// </summary>
    public class CrmPlanTests : IClassFixture<DatabaseFixture>
    {
        private readonly Context m_context;

        public CrmPlanTests(DatabaseFixture db)
        {
            PostgresDbStorage storage = db.CreateStorage(new JCDb(db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            m_context = new Context { Storage = storage, CurrentUserCode = "tester" };
            // PlanHelper's lookups without a context work on the current one, as in the program.
            Contexts.Instance.CurrentContext = m_context;
        }

        private Product NewProduct(string code)
        {
            Product product = new Product(0, m_context) { BaseCode = code };
            product.Description.French = "Forfait " + code;
            product.Description.English = code + " plan";
            Assert.Equal(Status.Success, product.Save());
            return product;
        }

        private PriceList NewPriceList(Product product, string description, DateTime? start, DateTime? end)
        {
            // A null start or end leaves that side of the list's period open.
            PriceList list = new PriceList(0, m_context) { ProductId = product.Id, Description = description, StartDate = start, EndDate = end };
            Assert.Equal(Status.Success, list.Save());
            return list;
        }

        [Fact]
        public void ThePriceListOfADateIsTheLatestStartedOneThatCoversIt()
        {
            Product product = NewProduct("TARIF");
            PriceList open = NewPriceList(product, "before 2024", null, new DateTime(2023, 12, 31));
            PriceList first = NewPriceList(product, "first half", new DateTime(2024, 1, 1), new DateTime(2024, 6, 30));
            PriceList second = NewPriceList(product, "from july", new DateTime(2024, 7, 1), null);

            Assert.Equal(first.Id, PlanHelper.GetPriceListForDate(product.Id, new DateTime(2024, 3, 1)).Id);
            // The end date is inclusive: 30 June still picks the first-half list.
            Assert.Equal(first.Id, PlanHelper.GetPriceListForDate(product.Id, new DateTime(2024, 6, 30)).Id);
            // An open end covers any later date.
            Assert.Equal(second.Id, PlanHelper.GetPriceListForDate(product.Id, new DateTime(2025, 2, 1)).Id);
            // A null start covers any earlier date.
            Assert.Equal(open.Id, PlanHelper.GetPriceListForDate(product.Id, new DateTime(2023, 5, 1)).Id);
            // A product with no price list gives null.
            Assert.Null(PlanHelper.GetPriceListForDate(NewProduct("EMPTY").Id, new DateTime(2024, 3, 1)));
        }

        [Fact]
        public void ANewSubmissionArchivesTheEarlierSubmissionOfTheSameFileAndProduct()
        {
            Product product = NewProduct("SOUMIS");
            PriceList list = NewPriceList(product, "current", new DateTime(2020, 1, 1), null);

            // The plans refer to files only by the ids 41 and 42; no matter is saved for them.
            Plan earlier = new Plan(0, m_context) { MatterId = 41, ProductId = product.Id, PriceListId = list.Id, PlanStatus = PlanStatusEnum.Soumission };
            Assert.Equal(Status.Success, earlier.Save());
            Plan other = new Plan(0, m_context) { MatterId = 42, ProductId = product.Id, PriceListId = list.Id, PlanStatus = PlanStatusEnum.Soumission };
            Assert.Equal(Status.Success, other.Save());

            Plan later = new Plan(0, m_context) { MatterId = 41, ProductId = product.Id, PriceListId = list.Id, PlanStatus = PlanStatusEnum.Soumission };
            // Saving a second submission for file 41 and the same product is what moves the
            // earlier one out of the current plans.
            Assert.Equal(Status.Success, later.Save());

            PlanCollection current = PlanHelper.GetPlans(41, product.Id, false, m_context);
            Assert.Equal(new[] { later.Id }, current.Select(x => x.Id).ToArray());

            Plan archived = PlanHelper.GetArchives(41, product.Id).Single();
            Assert.Equal(earlier.Id, archived.Id);
            // The archived plan's status went from submission to proposition.
            Assert.Equal(PlanStatusEnum.Proposition, archived.PlanStatus);
            // Each plan gets its own number from the database.
            Assert.NotEqual(0, current.Single().Number);
            Assert.NotEqual(archived.Number, current.Single().Number);

            // The submission of file 42 is untouched, so archiving stays within one file and
            // product.
            Assert.Equal(PlanStatusEnum.Soumission, PlanHelper.GetCurrentSoumission(42, product.Id).Single().PlanStatus);
        }

        [Fact]
        public void APlanOfTwoProductItemsGivesItsTotalInItsModel()
        {
            // The matter type is the civil classification item, looked up by its system id.
            Matter matter = new Matter(m_context) { Number = "2024-1", Description = "Dossier",
                MatterTypeId = BTClassification.GetClassificationItemBySystemId(MatterTypeSystemIds.Civil, ClassificationSystemIds.MatterTypes, m_context).Id };
            Assert.Equal(Status.Success, matter.Save());
            Product product = NewProduct("FORFAIT");
            ProductItem seat = new ProductItem(product, m_context) { BaseCode = "POSTE" };
            // The seat keeps its default quantity, which the totals below count as 1, while the
            // module counts twice.
            ProductItem module = new ProductItem(product, m_context) { BaseCode = "MODULE", QuantityInDefaultPlan = 2 };
            product.ProductItems.Add(seat);
            product.ProductItems.Add(module);
            Assert.Equal(Status.Success, product.Save());
            PriceList list = NewPriceList(product, "current", new DateTime(2020, 1, 1), null);
            // Each item gets a buy price and a service price in the same list.
            foreach (var price in new[] { (seat, ProductItemPriceType.Buy, 100), (seat, ProductItemPriceType.Service, 10), (module, ProductItemPriceType.Buy, 50), (module, ProductItemPriceType.Service, 5) })
                Assert.Equal(Status.Success, new PriceValue(0, m_context) { ProductItemId = price.Item1.Id, PriceListId = list.Id, PriceType = price.Item2, Value = price.Item3 }.Save());

            // As the matter's "new plan" menu opens it; choosing the product fills the plan.
            JCPlanModel model = new JCPlanModel(new Plan(0, m_context) { MatterRef = matter, PlanStatus = PlanStatusEnum.Proposition, Begin = DateTime.Today });
            // The list starts in 2020 and has no end, so it covers today, the plan's begin date.
            model.Data.ProductId = product.Id;

            Assert.Equal(2, model.Data.PlanItems.Count);
            // Bought 100 + 2 x 50, service 10 + 2 x 5; GST 5 % and QST 9.975 % on each part.
            PlanRecapitulatifLine total = model.Recapitulatif.Single(x => x.Description == "TOTAL");
            // 200 bought plus 20 for service gives a subtotal of 220.
            Assert.Equal(220, total.SubTotal);
            // 5 % of 220 is 11 and 9.975 % is 21.945, bringing the total to about 252.95; the
            // assert compares to two decimals.
            Assert.Equal(252.95, total.Total, 2);
        }

        [Fact]
        public void APlanIsNotSavedWithoutItsFileProductAndPriceList()
        {
            Plan plan = new Plan(0, m_context);
            // A plan with no file, product or price list is refused and gets no id.
            Assert.NotEqual(Status.Success, plan.Save());
            Assert.Equal(0, plan.Id);
        }
    }
}
