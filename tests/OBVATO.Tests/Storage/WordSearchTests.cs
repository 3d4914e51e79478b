using System.Collections.Generic;
using System.IO;
using System.Linq;
using OBVATO.Business.UI;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Conflict;
using OBVATO.Core.Conflict.BusinessTools;
using OBVATO.Core.Conflict.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.Storage
{
    /// <summary>
    /// The searches that look for a typed word inside text columns (Criterion Contains with a text
    /// value): the conflict search's text filter, the actor and employee look-ups by name.
    /// </summary>
    public class WordSearchTests : IClassFixture<DatabaseFixture>
    {
        private readonly Context m_context;

        public WordSearchTests(DatabaseFixture db)
        {
            PostgresDbStorage storage = db.CreateStorage(new JCDb(db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            m_context = new Context { Storage = storage, CurrentUserCode = "tester" };
        }

        /// <summary>
        /// A firm's parties as the conflict import reads them (one line a party of a matter).
        /// </summary>
        private ConflictEntity ImportedFirm(string name, params string[] lines)
        {
            ConflictEntity firm = new ConflictEntity(m_context) { Name = name, RegistrationKey = name, IsActive = true };
            Assert.Equal(Status.Success, firm.Save());
            string file = Path.GetTempFileName();
            File.WriteAllLines(file, new[] { "person_unique_id;person_type;person_name;person_address;person_other_names;person_start_date;matter_number;matter_description;matter_opening_date;matter_closing_date;matter_type_fr;matter_type_en;client_number;role_fr;role_en;is_opposing_party;related_to_person_unique_id" }.Concat(lines));
            try
            {
                var roles = new Dictionary<string, int> { { "Client", IntervenorRoleSystemIds.Client }, { "Responsable", IntervenorRoleSystemIds.MatterResponsible } };
                Assert.Equal(Status.Success, new ConflictCSVImporter(file, "fr").Import(firm, roles));
            }
            finally
            {
                File.Delete(file);
            }
            return firm;
        }

        [Fact]
        public void ConflictSearchFindsThePartiesOfBothFirmsByTheWordsOfItsTextFilter()
        {
            ConflictEntity first = ImportedFirm("Cabinet Aubé",
                "1;m;Bouchard inc.;;;;A-1;Bail commercial;2024-01-10;;;;C1;Client;Client;0;",
                "1;m;Bouchard inc.;;;;A-2;Bail de l'entrepôt;2024-02-10;;;;C1;Client;Client;0;",
                "2;p;Bouchard, Marc;;;;A-3;Vente;2024-03-10;;;;C2;Client;Client;0;");
            ImportedFirm("Étude Caron",
                "1;p;Bouchard, Julie;;;;B-1;Bail résidentiel;2024-01-15;;;;K1;Client;Client;0;");

            // Every word in one of the columns, in any case (A-3 has no "bail"); A-2 is excluded by
            // its firm's own id.
            string[] words = { "BAIL", "bouch" };
            ConflictReport report = BTConflictSearch.LoadConflictReport(m_context, new[] { "Bouchard" }, words, conflictRegistrationKey: first.RegistrationKey, excludeMatterIds: new[] { 2 });
            Assert.Equal(new[] { "A-1 Bouchard inc.", "B-1 Bouchard, Julie" }, report.Select(x => x.Number + " " + x.Result).OrderBy(x => x));
            Assert.Equal(2, BTConflictSearch.CountConflictReport(m_context, new[] { "Bouchard" }, words, conflictRegistrationKey: first.RegistrationKey, excludeMatterIds: new[] { 2 }));
        }

        [Fact]
        public void APersonSearchOnANameThatNoActorBearsGivesAnEmptyReport()
        {
            int[] actorIds = BTConflictOfInterest.GetConflictActorIds("Zacharie", m_context);
            ConflictPersonReport report = BTConflictPersonSearch.LoadConflictReport(m_context, 0, null, null, ConflictActorIds: actorIds);
            Assert.NotNull(report);
            Assert.Empty(report);
        }

        [Fact]
        public void ActorAndEmployeeLookUpsFindTheNameThatHoldsTheText()
        {
            PhysicalActor lawyer = new PhysicalActor(m_context) { FirstName = "Jeanne", LastName = "Tremblay" };
            PhysicalActor client = new PhysicalActor(m_context) { FirstName = "Luc", LastName = "Tremblay" };
            Assert.Equal(Status.Success, lawyer.Save());
            Assert.Equal(Status.Success, client.Save());
            Assert.Equal(Status.Success, new Employee(lawyer, m_context).Save());

            // As the screens look them up (one match is taken without a dialog): the actor whose
            // name holds the text, and the same among the employees' actors.
            Contexts.Instance.CurrentContext = m_context;
            Assert.Equal(lawyer.Id, ActorHelper.LookForSimilarActor(m_context, "jeanne").Id);
            Assert.Equal(lawyer.Id, EmployeeHelper.SelectEmployeeFromTimeSheet("TREMB", EmployeeViewType.All, m_context));
        }
    }
}
