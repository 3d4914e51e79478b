/*
 * Runs ConflictCSVImporter twice on one conflict firm, first as an initial import and then as an
 * update, and counts what the firm holds afterwards. The context comes from the shared
 * EventHookTests.Firm fixture, so each test saves its own ConflictEntity under a distinct name and
 * reads results by that firm's id.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.Conflict;
using OBVATO.Core.Conflict.BusinessTools;
using OBVATO.Core.Conflict.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Tests.BusinessModel;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.ImportExport
{
    /// <summary>
    /// The conflict import (ConflictCSVImporter: a firm's parties, one a matter a line) on a new firm,
    /// then its update run on the same firm.
    /// </summary>
    public class ConflictCsvImportTests : IClassFixture<EventHookTests.Firm>
    {
        private readonly Context m_context;

        public ConflictCsvImportTests(EventHookTests.Firm firm)
        {
            m_context = firm.Context;
        }

        private static void Import(ConflictEntity firm, bool isUpdate, params string[] lines)
        {
            string file = Path.GetTempFileName();
            // The header has 17 columns, and every test line fills exactly 17 semicolon-separated
            // cells, empty ones included.
            File.WriteAllLines(file, new[] { "person_unique_id;person_type;person_name;person_address;person_other_names;person_start_date;matter_number;matter_description;matter_opening_date;matter_closing_date;matter_type_fr;matter_type_en;client_number;role_fr;role_en;is_opposing_party;related_to_person_unique_id" }.Concat(lines));
            // Role text in the file is matched to system ids through this map, which knows only
            // Client and Responsable.
            var roles = new Dictionary<string, int> { { "Client", IntervenorRoleSystemIds.Client }, { "Responsable", IntervenorRoleSystemIds.MatterResponsible } };
            // The language is fr, and isUpdate switches between the initial import and the update
            // run.
            Assert.Equal(Status.Success, new ConflictCSVImporter(file, "fr", isUpdate).Import(firm, roles));
            File.Delete(file);
        }

        private ConflictEntity NewConflictFirm(string name)
        {
            ConflictEntity firm = new ConflictEntity(m_context) { Name = name, RegistrationKey = name, IsActive = true };
            Assert.Equal(Status.Success, firm.Save());
            return firm;
        }

        [Fact]
        public void AnUpdateRunOfAFileWithItsRolesInFrenchOnlyKeepsItsOneRole()
        {
            ConflictEntity firm = NewConflictFirm("Cabinet Aubé");
            // role_fr is Client, while role_en and both matter type columns are empty.
            string line = "1;m;Bouchard inc.;;;;A-1;Bail;2024-01-10;;;;C1;Client;;0;";
            Import(firm, false, line);
            Import(firm, true, line);

            // Importing the same line again as an update leaves one relation, not two.
            Assert.Single(BTConflictRelation.GetRelationsFromEntityId(firm.Id, m_context));
        }

        [Fact]
        public void AnUpdateRunThatAddsAMatterOfAKnownTypeGivesItThatType()
        {
            ConflictEntity firm = NewConflictFirm("Étude Caron");
            Import(firm, false, "1;m;Bouchard inc.;;;;A-1;Bail;2024-01-10;;Bail;;C1;Client;Client;0;");
            // Same client and type Bail on a new matter A-2; the firm still has a single matter
            // type afterwards, so the update reused Bail.
            Import(firm, true, "1;m;Bouchard inc.;;;;A-2;Bail;2024-02-10;;Bail;;C1;Client;Client;0;");

            Assert.Single(BTConflictMatterType.GetMatterTypesFromEntityId(firm.Id, m_context));
        }
    }
}
