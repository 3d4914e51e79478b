/*
 * Runs refresh-token and web-session business calls against a fresh database built from the base
 * schema plus the token, cache and session schemas. Tokens are saved through the data object with
 * user name, ticket and expiry attributes. BTRefreshToken then reads, copies and purges them by
 * their string token id. The session calls return a Status and set an out flag that tells whether
 * a key's session is the first opened or the last closed.
 */
using System;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.Web
{
    /// <summary>
    /// The web api's own tables (OBVATO.Core.DataObjects): refresh tokens and sessions, on a fresh database
    /// built by the program's schema classes.
    /// </summary>
    public class WebTests : IClassFixture<DatabaseFixture>
    {
        /// <summary>
        /// The web schemas as the multi-entities database carries them.
        /// </summary>
        private sealed class WebDb : PostgresDb
        {
            public WebDb(string name) : base(name, true) { }


            protected override void BuildSchemasList()
            {
                AddSchema("BaseSchema_1_13");
                AddSchema("WebTokenSchema_1_0");
                AddSchema("WebCacheSchema_1_0");
                AddSchema("WebSessionSchema_1_0");
            }
        }

        private readonly Context m_context;

        public WebTests(DatabaseFixture db)
        {
            PostgresDbStorage storage = db.CreateStorage(new WebDb(db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            m_context = new Context { Storage = storage, CurrentUserCode = "tester" };
        }

        /// <summary>
        /// The token is saved at once and the save is asserted, so a test can read it back by
        /// TokenId on the next line.
        /// </summary>
        private RefreshToken NewToken(string tokenId, string user, DateTime expiresAt)
        {
            RefreshToken token = new RefreshToken(m_context) { TokenId = tokenId };
            token.Attributes[RefreshTokenAttributes.UserName] = user;
            token.Attributes[RefreshTokenAttributes.Ticket] = "ticket of " + user;
            // Tests pass UTC times a day or an hour away from now, so which tokens count as
            // expired does not depend on timing within the run.
            token.Attributes[RefreshTokenAttributes.ExpiresAt] = expiresAt;
            Assert.Equal(Status.Success, token.Save());
            return token;
        }

        [Fact]
        public void ARefreshTokenIsFoundByItsTokenIdAndDuplicatedUnderANewOne()
        {
            NewToken("t-1", "avocat", DateTime.UtcNow.AddHours(1));

            RefreshToken read = BTRefreshToken.Get("t-1", m_context);
            Assert.NotNull(read);
            Assert.Equal("avocat", read.Attributes[RefreshTokenAttributes.UserName]);

            // The copy gets a new 32-character token id and a different Id, and it keeps the
            // source's attributes, as the ticket read back through the new id shows.
            RefreshToken copy = BTRefreshToken.Duplicate("t-1", m_context);
            Assert.NotNull(copy);
            Assert.NotEqual("t-1", copy.TokenId);
            Assert.Equal(32, copy.TokenId.Length);
            Assert.NotEqual(read.Id, copy.Id);

            RefreshToken copyRead = BTRefreshToken.Get(copy.TokenId, m_context);
            Assert.Equal("ticket of avocat", copyRead.Attributes[RefreshTokenAttributes.Ticket]);
        }

        [Fact]
        public void AnUnknownTokenIsNeitherFoundNorDuplicated()
        {
            // An unknown id makes both calls return null rather than throw.
            Assert.Null(BTRefreshToken.Get("no-such-token", m_context));
            Assert.Null(BTRefreshToken.Duplicate("no-such-token", m_context));
        }

        [Fact]
        public void CleanupDropsTheExpiredTokensOnly()
        {
            NewToken("old", "notaire", DateTime.UtcNow.AddDays(-1));
            NewToken("live", "notaire", DateTime.UtcNow.AddDays(1));

            // int.MaxValue is passed as the first argument. Afterwards only the token that expired
            // a day ago is gone, and the one expiring tomorrow remains.
            BTRefreshToken.Cleanup(int.MaxValue, m_context);

            Assert.Null(BTRefreshToken.Get("old", m_context));
            Assert.NotNull(BTRefreshToken.Get("live", m_context));
        }

        [Fact]
        public void SessionsOfAKeyTellTheFirstOpenedAndTheLastClosed()
        {
            // Sessions are counted per key. Adding user-7 twice reports first as true, then false,
            // and user-8 counts on its own. Deleting user-7 twice reports isLast as false while
            // one session is still open, then true when the last one closes.
            bool isFirst, isLast;
            Assert.Equal(Status.Success, BTWebSession.AddSession(m_context, "user-7", out isFirst));
            Assert.True(isFirst);
            Assert.Equal(Status.Success, BTWebSession.AddSession(m_context, "user-7", out isFirst));
            Assert.False(isFirst);
            Assert.Equal(Status.Success, BTWebSession.AddSession(m_context, "user-8", out isFirst));
            Assert.True(isFirst);

            Assert.Equal(Status.Success, BTWebSession.DeleteSession(m_context, "user-7", out isLast));
            Assert.False(isLast);
            Assert.Equal(Status.Success, BTWebSession.DeleteSession(m_context, "user-7", out isLast));
            Assert.True(isLast);
        }
    }
}
