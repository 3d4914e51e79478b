/*
 * Checks how ReportParams chooses a report's matters from a selected responsible and matter group,
 * and that an Excel template keeps the classification links it is given. The first test writes
 * matter-actor index rows directly, with matter and actor ids that are never saved as objects,
 * tagging each pair with intervenor role items; GetMatterIds then returns the matters where the
 * chosen actor holds the role tied to the group. That test opens the storage before its database
 * work and closes it in finally.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Tests.Support;
using OBVATO.Utilities;
using Xunit;

namespace OBVATO.Tests.DocGenerator
{
    /// <summary>
    /// The matter choice of the report parameters (OBVATO.Core.DocGenerator, read by every report builder of
    /// OBVATO.Reporting): "the matters of which I am the client responsible" on the firm database, through
    /// the matter-actor index.
    /// </summary>
    public class ReportParamsTests : IClassFixture<DatabaseFixture>
    {
        private readonly Context m_context;
        /// <summary>
        /// Kept so the first test can open and close the storage around its work.
        /// </summary>
        private readonly PostgresDbStorage m_storage;

        public ReportParamsTests(DatabaseFixture db)
        {
            m_storage = db.CreateStorage(new JCDb(db.DatabaseName));
            Assert.True(m_storage.Initialize(null, true));
            m_context = new Context { Storage = m_storage, CurrentUserCode = "tester" };
        }

        /// <summary>
        /// The intervenor role item of that system id (created, with its list, where the firm
        /// database has none).
        /// </summary>
        private int RoleItemId(int systemId, string name)
        {
            // Looks up the item by its system id first, so runs on the same database reuse it
            // instead of adding duplicates.
            ClassificationItem item = BTClassification.GetClassificationItemBySystemId(systemId, ClassificationSystemIds.IntervenorRole, m_context);
            if (item != null)
                return item.Id;

            // Otherwise the role list is fetched, or created when absent, and a new item is added
            // with the same name in French and English and the given system id, then saved.
            ClassificationDef roles = BTClassification.GetClassificationDef(m_context, ClassificationSystemIds.IntervenorRole, true)
                ?? BTClassification.CreateClassificationDef("Rôle", ClassificationSystemIds.IntervenorRole, null, m_context);
            item = BTClassification.CreateClassificationItem(roles, new Dictionary<string, string> { { "fr", name }, { "en", name } }, m_context, null, systemId);
            Assert.Equal(Status.Success, item.Save());
            return item.Id;
        }

        private void Index(int matterId, int actorId, params int[] roleItemIds)
        {
            // The index row is written directly rather than through a matter's save, so the test
            // sets exactly which roles each actor has on each matter.
            var row = new IndexedMatterActor(m_context) { MatterId = matterId, ActorId = actorId, RelationClassItemIds = roleItemIds };
            Assert.Equal(Status.Success, row.Save());
        }

        [Fact]
        public void TheMattersOfAResponsibleAreThoseWhereHisActorHasTheChosenRole()
        {
            m_storage.Open(true);
            try
            {
                int clientResponsible = RoleItemId(IntervenorRoleSystemIds.ClientResponsible, "Responsable du client");
                int matterResponsible = RoleItemId(IntervenorRoleSystemIds.MatterResponsible, "Responsable du dossier");
                // Matter 901: actor 51 is responsible for both client and matter; 902: actor 51
                // for the matter only; 903: actor 52 for the client.
                Index(901, 51, clientResponsible, matterResponsible);
                Index(902, 51, matterResponsible);
                Index(903, 52, clientResponsible);

                var clientGroup = new ReportParams { BuilderParams = ReportBuilderParams.MatterChoice, SelectedMatterGroupId = 1, SelectedResponsibleId = 51 };
                // Group 1 follows the client-responsible role: of actor 51's matters only 901 has
                // it, and 903 belongs to actor 52.
                Assert.Equal(new[] { 901 }, clientGroup.GetMatterIds(m_context));

                var matterGroup = new ReportParams { BuilderParams = ReportBuilderParams.MatterChoice, SelectedMatterGroupId = 2, SelectedResponsibleId = 51 };
                // Group 2 follows the matter-responsible role, which 51 holds on 901 and 902; the
                // result is sorted because its order is not fixed.
                Assert.Equal(new[] { 901, 902 }, matterGroup.GetMatterIds(m_context).OrderBy(x => x));

                // Without a matter choice no matter filter applies at all.
                Assert.Null(new ReportParams { BuilderParams = ReportBuilderParams.None, SelectedMatterGroupId = 1, SelectedResponsibleId = 51 }.GetMatterIds(m_context));
            }
            finally
            {
                // Closed in finally, so a failed assert does not leave the storage open.
                m_storage.Close();
            }
        }

        [Fact]
        public void AnExcelTemplateKeepsTheClassificationGivenToIt()
        {
            // The Civil matter type item is expected to exist already in the firm database; if it
            // did not, reading .Id from null would throw.
            int civil = BTClassification.GetClassificationItemBySystemId(MatterTypeSystemIds.Civil, ClassificationSystemIds.MatterTypes, m_context).Id;
            // Id 0 makes a new template.
            var template = new ExcelTemplate(0, m_context) { Name = "Budget" };
            template.Classifications.Add(new ClassificationItemLink(m_context) { ClassificationItemId = civil, Rank = 1 });
            Assert.Equal(Status.Success, template.Save());

            // Read back through the creator: the one link keeps its item id and has the template's
            // id as its ObjectId after the save.
            var link = Assert.Single(Singleton<ExcelTemplateCreator>.Instance.Create(template.Id, m_context).Classifications);
            Assert.Equal(civil, link.ClassificationItemId);
            Assert.Equal(template.Id, link.ObjectId);
        }
    }
}
