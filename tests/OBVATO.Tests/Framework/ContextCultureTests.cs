using System.Globalization;
using OBVATO.Core.DataObjects;
using Xunit;

namespace OBVATO.Tests.Framework
{
    /// <summary>
    /// A context's culture, which every date and amount the program formats goes through.
    /// </summary>
    public class ContextCultureTests
    {
        [Fact]
        public void ANewContextTakesTheLanguageOfTheCurrentUICulture()
        {
            CultureInfo culture = new Context().Culture;

            Assert.Equal(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, culture.TwoLetterISOLanguageName);
        }
    }
}
