/*
 * Chain content kind holding PartLinks, each a ContentPartViewModel with ContentId and Rank, and a
 * Parts list of content objects.
 */
using System.Collections.Generic;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Utilities;

namespace AlvoBex.Client
{
    public class ContentChainViewModel : ContentBaseViewModel
    {
        public ContentChainViewModel()
        {
            this.ElemType = ContentType.Chain;
            // Only Parts gets an empty collection here; PartLinks starts out null.
            this.Parts = new ObservableItemCollection<ContentBaseViewModel>();
        }

        public ObservableItemCollection<ContentPartViewModel> PartLinks { get; set; }

        public IEnumerable<ContentBaseViewModel> Parts { get; set; }

        /// <summary>
        /// Copies each PartLinks entry when the list exists; Parts is not copied, so the copy keeps
        /// the empty list from its constructor.
        /// </summary>
        public override ContentBaseViewModel Copy()
        {
            var copy = base.Copy() as ContentChainViewModel;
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
