using System;
using OBVATO.Business.Model;
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Tests.Support;
using OBVATO.Utilities;
using Xunit;

namespace OBVATO.Tests.SEED
{
    /// <summary>
    /// A new firm database holds the firm's data that the data schemas create (chart of accounts,
    /// taxes, system activity codes and statuses, titles and contact types, intervenor roles,
    /// titles and functions), and the jobs that read it run on it.
    /// </summary>
    public class FirmDataTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public FirmDataTests(DatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void ANewFirmDatabaseHoldsItsDataAndAMatterClosesAndReopens()
        {
            PostgresDbStorage storage = m_db.CreateStorage(new JCDb(m_db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            Context context = new Context { Storage = storage };

            LocalizableStringManager strings = Singleton<LocalizableStringManager>.Instance;
            Assert.NotNull(BTGL.GetAccount("4250", context));
            Assert.NotNull(BTTax.GetBySystemId(TaxSystemId.QcPST, context));
            Assert.Equal("Maître", strings.GetLocalizableString("physical_actor_title", PhysicalActorTitleSystemIds.Maitre, context)["fr"]);
            Assert.Equal("Bureau", strings.GetLocalizableString("physical_email_type", PhysicalActorEmailSystemIds.Office, context)["fr"]);
            Assert.NotNull(BTClassification.GetClassification(context, ClassificationSystemIds.IntervenorRole, IntervenorRoleSystemIds.Client));
            Assert.NotNull(BTClassification.GetClassification(context, ClassificationSystemIds.TitlesAndFunctions, TitleAndFunctionSystemID.Shareholder));

            UserLogin login = new UserLogin(context) { UserCode = "ADM", UserName = "admin", Password = "s3cret-pass", IsEnabled = true };
            Assert.Equal(Status.Success, login.Save());
            context.CurrentLoginId = login.Id;
            context.SetCurrentProfileIds();

            // The closing and the reopening each log an activity of their system code, done.
            Matter matter = new Matter(context) { Number = "2024-001", Description = "Dossier",
                MatterTypeId = BTClassification.GetClassificationItemBySystemId(MatterTypeSystemIds.Civil, ClassificationSystemIds.MatterTypes, context).Id,
                MatterStateClassificationId = BTClassification.GetClassification(context, ClassificationSystemIds.MatterStatus, MatterStatusSystemIds.Done).Id };
            Assert.Equal(Status.Success, matter.Save());
            Assert.Equal(Status.Success, new MatterClosingModel(matter) { ClosingDate = DateTime.Today }.Save());
            Assert.Equal(DateTime.Today, Singleton<MatterCreator>.Instance.Create(matter.Id, context).End);
            Assert.Equal(Status.Success, new MatterClosingModel(matter) { ClosingDate = null }.Save());
            Assert.Null(Singleton<MatterCreator>.Instance.Create(matter.Id, context).End);
        }
    }
}
