using System;
using System.Linq;
using OBVATO.Business.Model;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Incorporation;
using OBVATO.SYRANOR;
using OBVATO.Tests.LIC;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.EXT
{
    /// <summary>
    /// The Quebec incorporation wizard on a new firm, its filing service (SYRANOR) pointed by its
    /// setting at a local listener: it saves the company and its minute book and reopens where it
    /// stopped.
    /// </summary>
    public class IncorporationJobTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public IncorporationJobTests(DatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void TheQuebecWizardSavesTheCompanyAndItsMinuteBookAndReopensWhereItStopped()
        {
            Context context = NewFirm.Open(m_db);
            using (var service = new LocalHttpServer(call => Tuple.Create(200, "{ \"access_token\": \"t\", \"HasError\": false }")))
            {
                REQModule module = REQModule.GetREQModule(context);
                Assert.True(module.Settings.SetSettingValue(REQSettings1_0.c_SYRANORServiceURL, service.Url + "api"));
                Assert.True(module.Settings.SetSettingValue(REQSettings1_0.c_SYRANORServiceTokenURL, service.Url + "token"));

                // The company step: a business corporation (not made a client).
                var wizard = new IncorporationQuebecWizardModel(context, 0);
                wizard.MoralActor.Name = "Acme inc.";
                wizard.CorpoInfo.LegalForm = LocalizableStringManager.Instance.GetStringList("corpo_legal_form", context).First(x => x.SystemId == CorporateLegalFormSystemIds.BusinessCorporation);
                Assert.Equal(Status.Ok, wizard.DoStep1());

                // The matter step: its minute book with its lawyer, legal form and legal system.
                CorporateBookMatterModel book = wizard.Matter;
                var lawyer = new IntervenorCollectionItemModel(new Intervenor(context) { ActorId = NewFirm.NewPerson(context, "Anne", "Roy").Id });
                book.ReferencePersonCollectionModel.Add(lawyer);
                lawyer.RoleId = book.ReferencePersonCollectionModel.Roles.First(x => x.SystemId == IntervenorRoleSystemIds.MatterResponsible).Id;
                book.LegalFormId = wizard.CorpoInfo.LegalForm.Id;
                book.CurrentLegalSystemId = LocalizableStringManager.Instance.GetStringList("corpo_legal_system", context).First(x => x.SystemId == 0).Id;
                Assert.Equal(Status.Ok, wizard.DoStep2());
                Assert.Equal(1, BTCorpo.GetCorpoInfoFromActorId(wizard.MoralActor.Id, context).NumberEmployees.SystemId);

                var reopened = new IncorporationQuebecWizardModel(context, wizard.IncorporationDataId);
                Assert.Equal(2, reopened.GetStepIndexFromState());
                Assert.Equal(book.Id, reopened.Matter.Id);
                Assert.Equal(wizard.IncorporationDataId, BTIncorporation.GetIncorporation(context, book.Id).Id);
            }
        }
    }
}
