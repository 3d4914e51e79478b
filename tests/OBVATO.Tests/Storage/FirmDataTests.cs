using System;
using System.Globalization;
using System.Linq;
using OBVATO.Business.Model;
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Tests.Support;
using OBVATO.Utilities;
using Xunit;

namespace OBVATO.Tests.Storage
{
    /// <summary>
    /// A new firm database holds the firm's data that the data schemas create (chart of accounts,
    /// taxes, system activity codes and statuses, titles and contact types, intervenor roles,
    /// titles and functions), and the jobs that read it run on it: an administrator creates a
    /// numbered client, a matter closes and reopens, its time is invoiced with its taxes.
    /// </summary>
    public class FirmDataTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public FirmDataTests(DatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void ANewFirmDatabaseHoldsItsDataForClientsMattersAndInvoices()
        {
            PostgresDbStorage storage = m_db.CreateStorage(new JCDb(m_db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            Context context = new Context { Storage = storage };

            LocalizableStringManager strings = Singleton<LocalizableStringManager>.Instance;
            Assert.NotNull(BTGL.GetAccount("4250", context));
            Assert.NotNull(BTTax.GetBySystemId(TaxSystemId.QcPST, context));
            TaxGroupCollection taxGroups = new TaxGroupCollection(context);
            Assert.Equal(Status.Success, taxGroups.Load());
            Assert.Equal(new[] { "PST only", "GST + PST" }, new[] { TaxGroupSystemId.BcPSTTaxOnlyGroup, TaxGroupSystemId.BcGSTPSTTaxGroup }.Select(x => Assert.Single(taxGroups, y => y.SystemId == x).Name["en"]));
            Assert.Equal("Maître", strings.GetLocalizableString("physical_actor_title", PhysicalActorTitleSystemIds.Maitre, context)["fr"]);
            Assert.Equal("Bureau", strings.GetLocalizableString("physical_email_type", PhysicalActorEmailSystemIds.Office, context)["fr"]);
            Assert.NotNull(BTClassification.GetClassification(context, ClassificationSystemIds.IntervenorRole, IntervenorRoleSystemIds.Client));
            Assert.NotNull(BTClassification.GetClassification(context, ClassificationSystemIds.TitlesAndFunctions, TitleAndFunctionSystemID.Shareholder));

            UserLogin login = new UserLogin(context) { UserCode = "ADM", UserName = "admin", Password = "s3cret-pass", IsEnabled = true };
            Assert.Equal(Status.Success, login.Save());
            context.CurrentLoginId = login.Id;
            context.SetCurrentProfileIds();

            // An administrator creates a client, which takes its number from the client rule.
            Assert.True(Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.AdminGestionClients, 3, context));
            PhysicalActor actor = new PhysicalActor(context) { FirstName = "Anne", LastName = "Roy" };
            Assert.Equal(Status.Success, actor.Save());
            ClientBO client = new ClientBO(context) { ActorId = actor.Id,
                TaxGroupClassificationItemId = BTClassification.GetClassification(context, ClassificationSystemIds.TaxGroupTypes, TaxGroupTypeId.GSTPSTTaxes).Id };
            Assert.Equal(Status.Success, client.Save());
            Assert.Equal("00001", client.Number);

            // A matter of the client, done, is closed and reopened.
            Matter matter = new Matter(context) { Number = "2024-001", Description = "Dossier",
                MatterTypeId = BTClassification.GetClassificationItemBySystemId(MatterTypeSystemIds.Civil, ClassificationSystemIds.MatterTypes, context).Id,
                MatterStateClassificationId = BTClassification.GetClassification(context, ClassificationSystemIds.MatterStatus, MatterStatusSystemIds.Done).Id };
            matter.Intervenors.Add(new Intervenor(context) { ActorId = actor.Id,
                Role = BTClassification.GetClassification(context, ClassificationSystemIds.IntervenorRole, IntervenorRoleSystemIds.Client) });
            Assert.Equal(Status.Success, matter.Save());
            Assert.Equal(Status.Success, new MatterClosingModel(matter) { ClosingDate = DateTime.Today }.Save());
            Assert.Equal(DateTime.Today, Singleton<MatterCreator>.Instance.Create(matter.Id, context).End);
            Assert.Equal(Status.Success, new MatterClosingModel(matter) { ClosingDate = null }.Save());
            Assert.Null(Singleton<MatterCreator>.Instance.Create(matter.Id, context).End);

            // An hour and a half at 200 of a phone call, invoiced with the taxes of Quebec (the
            // client has no address): 15.00 of GST and 29.93 of QST.
            ActivityDefinitionCollection definitions = new ActivityDefinitionCollection(context);
            definitions.Load(new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Code, "CT"));
            Activity call = new Activity(context) { Matter = matter, Definition = definitions[0], StartTime = DateTime.Now, EndTime = DateTime.Now };
            call.TimeEntries.Add(new ActivityTime(context) { ElapsedTime = 1.5m, FeeRate = 200m });
            Assert.Equal(Status.Success, call.Save());
            ClientTransaction invoice = BTSubLedgerTransaction.CreateInvoiceFromActivities(context, matter, new[] { call }, DateTime.Today, "Honoraires");
            Assert.Equal(Status.Success, invoice.Save());
            Assert.Equal(new[] { "00001", "44.93", "344.93" }, new[] { invoice.Number, invoice.MntTotalTax.ToString(CultureInfo.InvariantCulture), invoice.TotalTransAmount.ToString(CultureInfo.InvariantCulture) });
        }
    }
}
