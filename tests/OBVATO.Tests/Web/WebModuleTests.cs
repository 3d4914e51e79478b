/*
 * Checks WebModule's per-user theme and its firm theme list against a database built from
 * BaseSchema_1_13 alone. Each NewModule call makes a new Context and WebModule for a login id, so
 * a value read through a second module must come from storage and not from the first object.
 */
using Newtonsoft.Json;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Tests.Support;
using OBVATO.Web.CoreContext;
using Xunit;

namespace OBVATO.Tests.Web
{
    /// <summary>
    /// The colour themes of the screens (WebModule, read by the employee preferences): the theme
    /// each user chooses and the themes the firm adds, kept in the module's settings on a fresh
    /// database.
    /// </summary>
    public class WebModuleTests : IClassFixture<DatabaseFixture>
    {
        /// <summary>
        /// The schema list is overridden to hold just the base schema.
        /// </summary>
        private sealed class BaseDb : PostgresDb
        {
            public BaseDb(string name) : base(name, true) { }

            protected override void BuildSchemasList()
            {
                AddSchema("BaseSchema_1_13");
            }
        }

        private readonly PostgresDbStorage m_storage;

        public WebModuleTests(DatabaseFixture db)
        {
            m_storage = db.CreateStorage(new BaseDb(db.DatabaseName));
            Assert.True(m_storage.Initialize(null, true));
        }

        private WebModule NewModule(int loginId)
        {
            // The user code and the login id both change with the id, so 7 gives tester7 with
            // login 7.
            var context = new Context { Storage = m_storage, CurrentUserCode = "tester" + loginId, CurrentLoginId = loginId };
            var module = new WebModule(context);
            Assert.True(module.Initialize());
            return module;
        }

        [Fact]
        public void TheThemeAUserChoosesIsKeptForThatUserOnly()
        {
            // Before any choice the theme is Default. After user 7 sets Dark, a fresh module for 7
            // reads Dark while user 8 still reads Default.
            Assert.Equal("Default", NewModule(7).UISelectedTheme);

            NewModule(7).UISelectedTheme = "Dark";

            Assert.Equal("Dark", NewModule(7).UISelectedTheme);
            Assert.Equal("Default", NewModule(8).UISelectedTheme);
        }

        [Fact]
        public void TheFirmThemesAreReadFromTheModuleSettings()
        {
            WebModule module = NewModule(9);
            // With no setting stored, the call returns null rather than an empty list.
            Assert.Null(module.GetUIThemes());

            string json = JsonConvert.SerializeObject(new[] { new UITheme { SystemId = 3, Identifiant = "Blue", NameEN = "Blue", NameFR = "Bleu" } });
            // The themes are stored as a JSON array made by Json.NET under c_UIThemes. A module
            // for another login reads the same list, so this setting is shared rather than per
            // user.
            Assert.True(module.Settings.SetSettingValue(WebSettings1_0.c_UIThemes, json));

            UITheme theme = Assert.Single(NewModule(10).GetUIThemes());
            Assert.Equal("Blue", theme.Identifiant);
            Assert.Equal("Bleu", theme.NameFR);
        }
    }
}
