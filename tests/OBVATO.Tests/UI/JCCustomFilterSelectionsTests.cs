using System;
using System.Linq;
using OBVATO.Core.UI;
using Xunit;

namespace OBVATO.Tests.UI
{
    /// <summary>
    /// The value converters of the screens implement WPF's IValueConverter, which Mono does not
    /// have; the conversion tested here is the one of the saved filter selections (the text that
    /// presets the filters of a list, InitSelection and the pivot settings).
    /// </summary>
    public class JCCustomFilterSelectionsTests
    {
        [Fact]
        public void SelectionsReadFromTextAndWrittenBackLineByLine()
        {
            var selections = new JCCustomFilterSelections();
            selections.StringSettings = "État:Actif" + Environment.NewLine + "Heure:10:30\n:sans filtre\nsans valeur";

            Assert.Equal(new[] { "État", "Heure" }, selections.Select(x => x.Filter));
            Assert.Equal(new[] { "Actif", "10:30" }, selections.Select(x => x.Value));
            Assert.Equal("État:Actif" + Environment.NewLine + "Heure:10:30", selections.StringSettings);
        }
    }
}
