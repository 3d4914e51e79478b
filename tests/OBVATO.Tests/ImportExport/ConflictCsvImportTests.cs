using System.Collections.Generic;
using System.IO;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.Conflict;
using OBVATO.Core.Conflict.BusinessTools;
using OBVATO.Core.Conflict.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.ImportExport
{
    /// <summary>
    /// The conflict import (ConflictCSVImporter: a firm's parties, one a matter a line) on a new firm,
    /// then its update run on the same firm.
    /// </summary>
    public class ConflictCsvImportTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public ConflictCsvImportTests(DatabaseFixture db)
        {
            m_db = db;
        }

        private static void Import(ConflictEntity firm, bool isUpdate, params string[] lines)
        {
            string file = Path.GetTempFileName();
            File.WriteAllLines(file, new[] { "person_unique_id;person_type;person_name;person_address;person_other_names;person_start_date;matter_number;matter_description;matter_opening_date;matter_closing_date;matter_type_fr;matter_type_en;client_number;role_fr;role_en;is_opposing_party;related_to_person_unique_id" }.Concat(lines));
            var roles = new Dictionary<string, int> { { "Client", IntervenorRoleSystemIds.Client }, { "Responsable", IntervenorRoleSystemIds.MatterResponsible } };
            Assert.Equal(Status.Success, new ConflictCSVImporter(file, "fr", isUpdate).Import(firm, roles));
            File.Delete(file);
        }

        private static ConflictEntity NewConflictFirm(Context context)
        {
            ConflictEntity firm = new ConflictEntity(context) { Name = "Cabinet Aubé", RegistrationKey = "aube", IsActive = true };
            Assert.Equal(Status.Success, firm.Save());
            return firm;
        }

        [Fact]
        public void AnUpdateRunOfAFileWithItsRolesInFrenchOnlyKeepsItsOneRole()
        {
            Context context = NewFirm.Open(m_db);
            ConflictEntity firm = NewConflictFirm(context);
            string line = "1;m;Bouchard inc.;;;;A-1;Bail;2024-01-10;;;;C1;Client;;0;";
            Import(firm, false, line);
            Import(firm, true, line);

            Assert.Single(BTConflictRelation.GetRelationsFromEntityId(firm.Id, context));
        }
    }
}
