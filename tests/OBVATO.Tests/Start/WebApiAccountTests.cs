using System.IO;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Tests.Support;
using OBVATO.WebAPI.Core;
using Xunit;

namespace OBVATO.Tests.Start
{
    /// <summary>
    /// The web API core (OBVATO.WebAPI.Core, as OBVATO.Hosts' "webapi" runs it): an account request becomes a login
    /// saved in the firm database, and the stored login answers as the same account; a user name
    /// already used or empty is refused.
    /// </summary>
    public class WebApiAccountTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public WebApiAccountTests(DatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void AnAccountRequestBecomesALoginThatAnswersAsTheSameAccount()
        {
            string configFile = Path.Combine(Path.GetTempPath(), m_db.DatabaseName + "-webapi.cfg");
            Assert.True(m_db.CreateConfig().Save(configFile));
            try
            {
                Assert.True(m_db.CreateStorage(new JCDb(m_db.DatabaseName)).Initialize(null, true));
                CoreInitializer.Intialize();
                Context context = ContextHelper.CreateContext(configFile, x => new JCDb(x, true), null, false);
                AccountInfo request = new AccountInfo
                {
                    FirstName = "Anne", LastName = "Roy", Gender = Gender.Female, Title = PhysicalActorTitleSystemIds.Maitre,
                    Email = "anne.roy@example.org", Password = "Secret-123", Language = "en"
                };
                Assert.True(request.IsValid());

                // As the web API host stores it: the new actor, then the login that points at it.
                UserLogin login = request.ToUserLogin(new Role[0], context, true);
                Assert.Equal(Status.Success, login.Actor.Save());
                login.ActorId = login.Actor.Id;
                Assert.Equal(Status.Success, login.Save());

                UserLogin stored = UserLogin.LoadWithUserNameAndPwd("anne.roy@example.org", "Secret-123", context);
                Assert.NotNull(stored);
                AccountInfo answer = new AccountInfo();
                answer.FromUserLogin(stored);
                Assert.False(answer.IsMoralActor);
                Assert.Equal(new[] { "Anne", "Roy", "anne.roy@example.org", "en" }, new[] { answer.FirstName, answer.LastName, answer.Email, answer.Language });
                Assert.Equal(Gender.Female, answer.Gender);

                // A second account of the same address, and a login typed with no name, are refused
                // with their message.
                UserLogin again = request.ToUserLogin(new Role[0], context, true);
                Assert.Equal(Status.InvalidObject, again.Save());
                Assert.Equal(new[] { CoreStrings.UserLoginUserNameAlreadyUsed }, again.ValidationManager.GetErrorMessages());
                UserLogin unnamed = new UserLogin(context) { UserCode = "NN", Password = "Secret-123" };
                Assert.Equal(Status.InvalidObject, unnamed.Save());
                Assert.Equal(new[] { CoreStrings.ErrUserLoginUserNameEmpty }, unnamed.ValidationManager.GetErrorMessages());
            }
            finally
            {
                File.Delete(configFile);
            }
        }
    }
}
