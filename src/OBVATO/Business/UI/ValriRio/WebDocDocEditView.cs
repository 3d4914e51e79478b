/*
 * Exposes the Path and IsRepeat of the ContentDocViewModel held in Data for binding, and marks the
 * editor dirty on every real change. It copies both values into the save form after the base class
 * has filled its own fields.
 */
using AlvoBex.Client;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace OBVATO.Business.UI.ValriRio
{
    /// <summary>
    /// Editor of a Word bloc of the web service: its file (edited in Word through EditWebDoc)
    /// and whether it is repeated.
    /// </summary>
    public class WebDocDocEditView : WebDocBaseEditView
    {
        public WebDocDocEditView(AlvoBexClient api, ValriRioConfigViewModel config)
            : base(api, config)
        {
            ModelUniqueTag = "WebDocDoc";
        }

        /// <summary>
        /// Null whenever Data is not a ContentDocViewModel; both properties then read as their
        /// defaults and ignore writes.
        /// </summary>
        private ContentDocViewModel Content
        {
            get { return Data as ContentDocViewModel; }
        }

        public string Path
        {
            get { return Content != null ? Content.Path : default(string); }
            set
            {
                // object.Equals handles null on either side, so assigning an equal path, or null
                // over null, leaves IsDirty as it was.
                if (Content != null && !Equals(Content.Path, value))
                {
                    Content.Path = value;
                    IsDirty = true;
                    NotifyPropertyChanged("Path");
                }
            }
        }

        public bool IsRepeat
        {
            get { return Content != null ? Content.IsRepeat : default(bool); }
            set
            {
                if (Content != null && !Equals(Content.IsRepeat, value))
                {
                    Content.IsRepeat = value;
                    IsDirty = true;
                    NotifyPropertyChanged("IsRepeat");
                }
            }
        }
        protected override void FillSaveForm(ContentBaseForm form)
        {
            // Base fields are filled first, then Path and IsRepeat. Without a ContentDocViewModel
            // the form keeps only what the base wrote.
            base.FillSaveForm(form);
            if (Content != null)
            {
                form.Path = Content.Path;
                form.IsRepeat = Content.IsRepeat;
            }
        }

        protected override FrameworkElement GetDefaultControl()
        {
            return new WebDocDocControl() { DataContext = this };
        }
    }
}
