/*
 * Group content kind holding PartLinks, each a ContentPartViewModel with ContentId and Rank, and a
 * Parts list of content objects, in the same shape as the chain kind.
 */
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Utilities;
using System.Collections.Generic;

namespace AlvoBex.Client
{
    public class ContentGroupViewModel : ContentBaseViewModel
    {

        public ContentGroupViewModel()
        {
            this.ElemType = ContentType.Group;
            // PartLinks is left null; only Parts starts as an empty collection.
            Parts = new ObservableItemCollection<ContentBaseViewModel>();
        }

        public ObservableItemCollection<ContentPartViewModel> PartLinks { get; set; }

        public IEnumerable<ContentBaseViewModel> Parts { get; set; }

        /// <summary>
        /// Copies each PartLinks entry when the list exists; Parts is not copied, so the copy keeps
        /// the empty list from its constructor.
        /// </summary>
        public override ContentBaseViewModel Copy()
        {
            var copy = base.Copy() as ContentGroupViewModel;
            if (copy != null && PartLinks != null)
            {
                copy.PartLinks = new ObservableItemCollection<ContentPartViewModel>();
                foreach (var part in PartLinks)
                {
                    copy.PartLinks.Add(part.Copy());
                }
            }
            return copy;
        }
    }
}
