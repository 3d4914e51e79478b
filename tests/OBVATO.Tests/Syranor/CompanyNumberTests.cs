using System.Linq;
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.RENBEDOR;
using OBVATO.SYRANOR;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.Syranor
{
    /// <summary>
    /// A company's registry numbers on a new firm: its Quebec enterprise number and its legal
    /// system, read from the registry's profile, are kept, and its Ontario corporation number
    /// orders its data extract.
    /// </summary>
    public class CompanyNumberTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public CompanyNumberTests(DatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void ACompanyKeepsItsQuebecEnterpriseNumberAndLegalSystemAndOrdersItsOntarioDataExtract()
        {
            Context context = NewFirm.Open(m_db);
            var profile = new REQEnterpriseInfoProfile { NEQNumber = "1170000001", CorporateName = new REQCorporateName { Name = "ACME INC." }, IncorporationAct = "024" };
            MoralActor company = BTEntrepriseInfoProfile.ConvertEntrepriseInfoProfileToMoralActor(profile, context);
            CorporationInfo corporation = BTEntrepriseInfoProfile.ConvertEntrepriseInfoProfileToCorporationInfo(profile, company, context);
            Assert.True(BTIdNumber.Add(company.IdNumbers, MoralActorIdNumbersSystemIds.OntarioEnterpriseNumber, "1234567"));
            Assert.Equal(Status.Success, company.Save());
            Assert.Equal(Status.Success, corporation.Save());

            var saved = (MoralActor)ActorCreator.Instance.Create(company.Id, context);
            Assert.Equal("1170000001", saved.IdNumbers.Single(x => x.Descriptor.SystemId == MoralActorIdNumbersSystemIds.QuebecEnterpriseNumber).Value);
            var savedCorporation = new CorporationInfo(saved, context);
            savedCorporation.Load(new Criterion(CorporateEntities.CorporationInfo, CorporationInfoAttributes.ActorId, saved.Id));
            Assert.Equal(0, savedCorporation.IntialLegalSystem.SystemId);

            // The order reaches the registry service's call (none here: the call fails).
            var book = new CorporateBookMatterModel(BTMatter.CreateMatterFromIncorporation(saved, context));
            JCESCResult order = book.SendDataExtract(new RENBEDOR.RENBEDOR(context, false));
            Assert.True(order.HasError);
        }
    }
}
