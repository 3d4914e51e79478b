/*
 * Checks French and English spelling of whole numbers, including French agreement rules. Cent and
 * quatre-vingt take a plural s when they end the number, but not before mille, and millions is
 * plural. Seventy-one is joined with et. English puts "and" after hundred and hyphenates the tens.
 */
using OBVATO.Utilities;
using Xunit;

namespace OBVATO.Tests.Utilities
{
    public class NumberToFullLetterTests
    {
        [Fact]
        public void SpellsAmountsInFrenchAndEnglish()
        {
            Assert.Equal("deux cents", NumberToFullLetter.ConvertFr(200));
            Assert.Equal("deux cent un", NumberToFullLetter.ConvertFr(201));
            Assert.Equal("soixante et onze", NumberToFullLetter.ConvertFr(71));
            Assert.Equal("deux millions", NumberToFullLetter.ConvertFr(2000000));
            Assert.Equal("one thousand two hundred and thirty-four", NumberToFullLetter.ConvertEn(1234));
        }

        [Fact]
        public void EightyTakesAnSOnlyWhereNoMilleFollows()
        {
            Assert.Equal("quatre-vingts", NumberToFullLetter.ConvertFr(80));
            Assert.Equal("cent quatre-vingts", NumberToFullLetter.ConvertFr(180));
            Assert.Equal("quatre-vingt mille", NumberToFullLetter.ConvertFr(80000));
        }
    }
}
