using OBVATO.ValriRio.Fields;
using Xunit;

namespace OBVATO.Tests.ValriRio
{
    /// <summary>
    /// A merge field's options are read from its Word field code and written back to it.
    /// </summary>
    public class FieldOptionTests
    {
        [Fact]
        public void FieldCodeKeepsItsOptionsThroughAnEdit()
        {
            // A quoted switch value may contain doubled quotes, each standing for one quote. So
            // the tripled quotes give a value that keeps one pair of quotes around the format.
            var option = new JDFieldOption("MERGEFIELD WRK_Nom \\si AVO \\fd \"\"\"yyyy-MM-dd\"\"\"");
            Assert.Equal("WRK_Nom", option.Tag);
            Assert.Equal("AVO", option.SelectedIntervenorStatus);
            Assert.Equal("\"yyyy-MM-dd\"", option.FormatDateValue);

            // Setting an option to null removes its switch from Code, and setting one adds it, as
            // the reparse below shows.
            option.SelectedIntervenorStatus = null;
            option.FormatAddressValue = "Single";
            var again = new JDFieldOption(option.Code);

            // Code is rebuilt with a leading space and the MERGEFIELD keyword before the tag.
            Assert.StartsWith(" MERGEFIELD WRK_Nom ", option.Code);
            Assert.Equal("WRK_Nom", again.Tag);
            Assert.Null(again.SelectedIntervenorStatus);
            Assert.Equal("Single", again.FormatAddressValue);
            Assert.Equal("\"yyyy-MM-dd\"", again.FormatDateValue);
        }

        [Fact]
        public void BareNameAndUnknownSwitchesAreKept()
        {
            // With no MERGEFIELD keyword, the first word is the tag. The unknown \zz switch and
            // its value are written back unchanged.
            var option = new JDFieldOption("Nom \\zz 3");
            Assert.Equal("Nom", option.Tag);
            Assert.Contains("\\zz 3", option.Code);
            // A blank code gives an empty tag, not null.
            Assert.Equal(string.Empty, new JDFieldOption("  ").Tag);
        }

        [Fact]
        public void ResultFollowsTheCaseOption()
        {
            var option = new JDFieldOption { Tag = "MAT_Nom", CaseOption = CaseOptionEnum.Upper };
            Assert.Equal("JEAN TREMBLAY", option.GetResult("Jean Tremblay"));
            option.CaseOption = CaseOptionEnum.FirstCap;
            // CaseOption survives the round trip through Code. FirstCap makes the first letter
            // upper case and lowers the rest.
            Assert.Equal("Jean tremblay", new JDFieldOption(option.Code).GetResult("jEAN TREMBLAY"));
            // A null value gives an empty string whatever the case option.
            Assert.Equal(string.Empty, option.GetResult(null));
        }

        [Fact]
        public void AskFieldReadsQuestionAndRepeat()
        {
            // \am takes no value and is read as true; \nc and \sv are read as integers.
            var ask = new JDAskOption("JASK PER \\qu \"Quel client?\" \\am \\bt BLOC_Client \\nc 2 \\sv 1");
            Assert.Equal("PER", ask.Tag);
            Assert.Equal("Quel client?", ask.Question);
            Assert.True(ask.AllowMultiple);
            Assert.Equal("BLOC_Client", ask.BlocTag);
            Assert.Equal(2, ask.NbrColumn);
            Assert.Equal(1, ask.CorpoShareholderVoting);
            Assert.StartsWith(" JASK PER ", ask.Code);
            Assert.Equal("Quel client?", new JDAskOption(ask.Code).Question);
        }

        [Fact]
        public void ListFieldFromBlocTagOrFromCode()
        {
            // Built from a bloc tag alone, the list option has an empty tag rather than null.
            var list = new JDLstOption(blocTag: "BLOC_Intervenants");
            Assert.Equal("BLOC_Intervenants", list.BlocTag);
            Assert.Equal(string.Empty, list.Tag);

            // The quoted \ms value keeps its inner space, so it is a comma followed by a space. A
            // switch absent from the code, like \sv here, gives null.
            var parsed = new JDLstOption("JLST WKA \\si AVO \\sr REP \\ms \", \"");
            Assert.Equal("WKA", parsed.Tag);
            Assert.Equal("REP", parsed.SelectedIntervenorRepStatus);
            Assert.Equal(", ", parsed.MultipleSeparator);
            Assert.Null(parsed.CorpoShareholderVoting);
        }
    }
}
