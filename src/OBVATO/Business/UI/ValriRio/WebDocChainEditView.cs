using AlvoBex.Client;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace OBVATO.Business.UI.ValriRio
{
    /// <summary>
    /// Editor of a chain of templates of the web service: its templates in their order.
    /// </summary>
    public class WebDocChainEditView : WebDocBaseEditView
    {
        public WebDocChainEditView(AlvoBexClient api, ValriRioConfigViewModel config)
            : base(api, config)
        {
            ModelUniqueTag = "WebDocChain";
        }

        private ContentChainViewModel Content
        {
            get { return Data as ContentChainViewModel; }
        }

        /// <summary>
        /// The parts in their order; a change of the list or of a part's rank makes the item dirty.
        /// </summary>
        public IEnumerable<ContentPartViewModel> PartLinks
        {
            get { return Content != null && Content.PartLinks != null ? Content.PartLinks.OrderBy(x => x.Rank) : Enumerable.Empty<ContentPartViewModel>(); }
        }

        protected override void AttachData()
        {
            base.AttachData();
            if (Content != null && Content.PartLinks != null)
            {
                Content.PartLinks.CollectionChanged += (s, e) => { IsDirty = true; NotifyPropertyChanged("PartLinks"); };
            }
        }
        protected override void FillSaveForm(ContentBaseForm form)
        {
            base.FillSaveForm(form);
            if (Content != null)
            {
                form.Parts = PartLinks.Select(x => new ContentPartForm { Id = x.Id, ContentId = x.ContentId, Rank = x.Rank }).ToList();
            }
        }

        protected override FrameworkElement GetDefaultControl()
        {
            return new WebDocChainControl() { DataContext = this };
        }
    }
}
