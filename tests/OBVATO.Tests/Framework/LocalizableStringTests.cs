/*
 * Checks that a LocalizableString shows the text of the thread's UI culture, falls back to another
 * language when that one has no text, and compares to texts per language ignoring case when asked.
 * InCulture switches the UI culture around one read and restores it even if the read throws.
 */
using System.Globalization;
using System.Threading;
using OBVATO.Core.DataObjects;
using Xunit;

namespace OBVATO.Tests.Framework
{
    public class LocalizableStringTests
    {
        [Fact]
        public void ShowsTheTextOfTheUserLanguage()
        {
            var value = new LocalizableString();
            value["fr"] = "Dossier";
            value["en"] = "Matter";

            Assert.Equal("Dossier", InCulture("fr-CA", () => value.Value));
            Assert.Equal("Matter", InCulture("en-US", () => value.Value));
            // The true argument makes the comparison ignore case, so both the lowercase French and
            // the uppercase English text match.
            Assert.True(value.IsEqual("dossier", "MATTER", true));
        }

        [Fact]
        public void FallsBackToAnotherLanguageWhenOneIsEmpty()
        {
            var value = new LocalizableString();
            value["fr"] = "Dossier";

            // No English text is set, so the French one is shown.
            Assert.Equal("Dossier", InCulture("en-US", () => value.Value));
        }

        private static T InCulture<T>(string name, System.Func<T> read)
        {
            // Saved here and put back in finally so later code on this thread keeps its culture.
            CultureInfo old = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(name);
            try
            {
                return read();
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = old;
            }
        }
    }
}
