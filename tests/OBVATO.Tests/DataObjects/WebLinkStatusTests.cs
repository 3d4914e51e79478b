using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.DataObjects
{
    /// <summary>
    /// The result of a web link check kept per object (WebLinkStatus, as the document content
    /// models and BTContent keep it) on the firm database: found again by the object's class and
    /// id, so another session skips the web request.
    /// </summary>
    public class WebLinkStatusTests : IClassFixture<DatabaseFixture>
    {
        private readonly Context m_context;
        private readonly PostgresDbStorage m_storage;

        public WebLinkStatusTests(DatabaseFixture db)
        {
            m_storage = db.CreateStorage(new JCDb(db.DatabaseName));
            Assert.True(m_storage.Initialize(null, true));
            m_context = new Context { Storage = m_storage, CurrentUserCode = "tester" };
        }

        private WebLinkStatus LoadStatus(int classId, int id)
        {
            var status = new WebLinkStatus(m_context);
            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(BusinessEntity.WebLinkStatus, WebLinkStatusAttributes.ObjectClassId, classId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(BusinessEntity.WebLinkStatus, WebLinkStatusAttributes.ObjectId, id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            status.Load(criteria);
            return status;
        }

        [Fact]
        public void TheCheckOfALinkIsFoundAgainByTheClassAndIdOfItsObject()
        {
            m_storage.Open(true);
            try
            {
                DateTime checkedOn = new DateTime(2026, 12, 1, 10, 30, 0);
                var valid = new WebLinkStatus(m_context) { ObjectClassId = 7, ObjectId = 42, URL = "https://guide.example/doc/42", LastCheck = checkedOn, IsValid = true };
                Assert.Equal(Status.Success, valid.Save());
                var invalid = new WebLinkStatus(m_context) { ObjectClassId = 7, ObjectId = 43, URL = "https://guide.example/doc/43", LastCheck = checkedOn, IsValid = false };
                Assert.Equal(Status.Success, invalid.Save());

                WebLinkStatus found = LoadStatus(7, 42);
                Assert.Equal("https://guide.example/doc/42", found.URL);
                Assert.True(found.IsValid);
                Assert.Equal(checkedOn, found.LastCheck);

                Assert.False(LoadStatus(7, 43).IsValid);

                // An object whose link was never checked has no check: the callers check it then.
                WebLinkStatus never = LoadStatus(7, 44);
                Assert.Null(never.URL);
                Assert.False(never.LastCheck.HasValue);
            }
            finally
            {
                m_storage.Close();
            }
        }
    }
}
