using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.BusinessModel
{
    /// <summary>
    /// The rows of a matter's intervenors and of their relations (IntervenorCollectionItemModel,
    /// IntervenorRelationCollectionItemModel), checked before the matter is saved.
    /// </summary>
    public class IntervenorRowTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public IntervenorRowTests(DatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void AnIntervenorNeedsItsRoleAndEachOfItsRelationsItsKind()
        {
            PostgresDbStorage storage = m_db.CreateStorage(new JCDb(m_db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            Context context = new Context { Storage = storage };
            // The rows ask only that a role (an item of the intervenor roles) be chosen; the fresh
            // database has none of its own, so the row is given an item id.
            const int roleItemId = 1;

            IntervenorCollectionItemModel row = new IntervenorCollectionItemModel(new Intervenor(context));
            Assert.False(row.IsValid());
            Assert.Contains(CoreStrings.ErrIntervenorRoleEmpty, row.GetErrorMsg());
            row.RoleId = roleItemId;
            Assert.True(row.IsValid());

            IntervenorRelationCollectionItemModel relation = new IntervenorRelationCollectionItemModel(new IntervenorRelation(context));
            Assert.False(relation.IsValid());
            Assert.Contains(CoreStrings.ErrIntervenorRelationEmpty, relation.GetErrorMsg());
            relation.RelationId = roleItemId;
            Assert.True(relation.IsValid());
        }
    }
}
