using System.Collections.Generic;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using Xunit;

namespace OBVATO.Tests.UI
{
    public class JCBaseModelTests
    {
        /// <summary>
        /// A row of the name selection dialog reports its change by name, once, and its list passes
        /// the change on (the dialog becomes dirty from it).
        /// </summary>
        [Fact]
        public void ModelRaisesPropertyChangedForThePropertySetAndItsListPassesItOn()
        {
            var item = new JCNameItemView() { Name = "Tremblay" };
            var changed = new List<string>();
            item.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            var list = new ObservableItemCollection<JCNameItemView>(new[] { item });
            var modified = new List<string>();
            list.CollectionItemModified += (s, e) => modified.Add(e.PropertyName);

            item.Checked = true;
            item.Checked = true;

            Assert.Equal(new[] { "Checked" }, changed);
            Assert.Equal(new[] { "Checked" }, modified);
        }
    }
}
