using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.UI;
using Xunit;

namespace OBVATO.Tests.UI
{
    /// <summary>
    /// The filter of a list by the tags that its records carry.
    /// </summary>
    public class JCTagFilterTests
    {
        /// <summary>
        /// The filter lists the tags of every record and keeps the preset tag, not only the tags of
        /// the last record read.
        /// </summary>
        [Fact]
        public void TheFilterListsTheTagsOfEveryRecordAndThePresetOnes()
        {
            var tags = new Dictionary<string, int> { { "Urgent", 1 }, { "Private", 2 }, { "Billed", 4 } };
            var filter = new JCTagFilter("Tags", tags, 4, x => (int)x);

            filter.BuildCustomFilters(new object[] { 1, 2 });

            Assert.Equal(new[] { "Billed", "Private", "Urgent" }, filter.Items.Select(x => x.Label).OrderBy(x => x));
            Assert.Equal("Billed", filter.SelectedValues);
        }
    }
}
