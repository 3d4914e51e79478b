/*
 * Checks two lookups that read stored tables. DateToFullLetter writes a date as an ordinal day,
 * then the month and the year in words in the given culture, with French elision before a vowel
 * and English ordinal suffixes. ClassIds maps a class id to a type name and returns -1 for a type
 * without an id.
 */
using System;
using System.Globalization;
using OBVATO.Classes;
using OBVATO.Utilities;
using Xunit;

namespace OBVATO.Tests.Utilities
{
    public class ResourceTests
    {
        [Fact]
        public void LongDatesReadTheirWordsFromTheStringsOfTheCulture()
        {
            Assert.StartsWith("1er jour de mars deux mille", DateToFullLetter.Convert(new DateTime(2024, 3, 1), new CultureInfo("fr-CA")));
            Assert.StartsWith("12e jour d'avril deux mille", DateToFullLetter.Convert(new DateTime(2024, 4, 12), new CultureInfo("fr-CA")));
            Assert.StartsWith("22nd day of June two thousand", DateToFullLetter.Convert(new DateTime(2024, 6, 22), new CultureInfo("en-CA")));
        }

        [Fact]
        public void ClassIdsReadsTheClassTableWithTheFixedThirdPartyId()
        {
            Assert.Equal("OBVATO.Core.ThirdParty.DataObjects.ThirdPartyData", ClassIds.GetClassName(203));
            Assert.Equal(-1, ClassIds.Get(typeof(ResourceTests)));
        }
    }
}
