using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.IxdeVex;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.DataObjects
{
    /// <summary>
    /// The records that a person's card lists as tied to the person (the relation finders).
    /// </summary>
    public class ActorRelationTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public ActorRelationTests(DatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void AnEmployeeIsNamedByTheLoginOfThePerson()
        {
            Context context = NewFirm.Open(m_db);
            PhysicalActor clerk = NewFirm.NewPerson(context, "Julie", "Côté");
            Employee employee = new Employee(clerk, context);
            Assert.Equal(Status.Success, employee.Save());
            // The login is the person's, not tied to the employee record.
            UserLogin login = new UserLogin(context) { UserCode = "JCO", UserName = "jcote", Password = "s3cret-pass", IsEnabled = true, ActorId = clerk.Id };
            Assert.Equal(Status.Success, login.Save());

            DataRelation relation = Assert.Single(new EmployeActorRelation().FindRelations(clerk));
            Assert.Equal(new object[] { "JCO", employee.Id }, new object[] { relation.Name, relation.ObjectId });
        }
    }
}
