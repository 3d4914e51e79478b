using AlvoBex.Client;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace OBVATO.Business.UI.ValriRio
{
    /// <summary>
    /// Editor of a Word template of the web service: its file (edited in Word through EditWebDoc)
    /// and the paper (letterhead) it is generated on, chosen among the papers of the service.
    /// </summary>
    public class WebDocTemplateEditView : WebDocBaseEditView
    {
        private List<ContentPaperViewModel> m_AvailablePapers;

        public WebDocTemplateEditView(AlvoBexClient api, ValriRioConfigViewModel config)
            : base(api, config)
        {
            ModelUniqueTag = "WebDocTemplate";
        }

        private ContentTemplateViewModel Content
        {
            get { return Data as ContentTemplateViewModel; }
        }

        public string Path
        {
            get { return Content != null ? Content.Path : string.Empty; }
            set
            {
                if (Content != null && Content.Path != value)
                {
                    Content.Path = value;
                    IsDirty = true;
                    NotifyPropertyChanged("Path");
                }
            }
        }

        /// <summary>
        /// The papers the template may be generated on, read once from the service.
        /// </summary>
        public List<ContentPaperViewModel> AvailablePapers
        {
            get
            {
                if (m_AvailablePapers == null)
                    m_AvailablePapers = ATDocGenerator.GetAvailablePapers(API as AlvoBexClient) ?? new List<ContentPaperViewModel>();
                return m_AvailablePapers;
            }
        }

        /// <summary>
        /// The paper of the template (one of AvailablePapers, by id); none for a template that is
        /// its own paper.
        /// </summary>
        public ContentPaperViewModel Paper
        {
            get
            {
                if (Content == null || Content.Paper == null)
                    return null;
                return AvailablePapers.FirstOrDefault(x => x.Id == Content.Paper.Id) ?? Content.Paper;
            }
            set
            {
                if (Content != null && (Content.Paper == null ? 0 : Content.Paper.Id) != (value == null ? 0 : value.Id))
                {
                    Content.Paper = value;
                    IsDirty = true;
                    NotifyPropertyChanged("Paper");
                }
            }
        }

        protected override void FillSaveForm(ContentBaseForm form)
        {
            base.FillSaveForm(form);
            if (Content != null)
            {
                form.Path = Content.Path;
                form.PaperId = Content.Paper != null ? Content.Paper.Id : 0;
                form.IsUserImported = Content.IsUserImported;
            }
        }

        protected override FrameworkElement GetDefaultControl()
        {
            return new WebDocTemplateControl() { DataContext = this };
        }
    }
}
