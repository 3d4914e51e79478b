/*
 * Exposes the Path of the ContentPaperViewModel held in Data for binding and sets IsDirty when it
 * really changes. It adds the path to the save form after the base fields.
 */
using AlvoBex.Client;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace OBVATO.Business.UI.ValriRio
{
    /// <summary>
    /// Editor of a paper (letterhead) of the web service: its Word file.
    /// </summary>
    public class WebDocPaperEditView : WebDocBaseEditView
    {
        public WebDocPaperEditView(AlvoBexClient api, ValriRioConfigViewModel config)
            : base(api, config)
        {
            ModelUniqueTag = "WebDocPaper";
        }

        private ContentPaperViewModel Content
        {
            get { return Data as ContentPaperViewModel; }
        }

        public string Path
        {
            get { return Content != null ? Content.Path : default(string); }
            set
            {
                // When Data is of another type, Content is null and the write is ignored. An equal
                // path, null included, leaves IsDirty unchanged.
                if (Content != null && !Equals(Content.Path, value))
                {
                    Content.Path = value;
                    IsDirty = true;
                    NotifyPropertyChanged("Path");
                }
            }
        }
        protected override void FillSaveForm(ContentBaseForm form)
        {
            // The base fields go in first. The path is added only when Data is a
            // ContentPaperViewModel.
            base.FillSaveForm(form);
            if (Content != null)
            {
                form.Path = Content.Path;
            }
        }

        protected override FrameworkElement GetDefaultControl()
        {
            return new WebDocPaperControl() { DataContext = this };
        }
    }
}
