/*
 * Exposes a text bloc's content to its editing control. Text and NoConfirmation read and write
 * straight through to the ContentTextViewModel held in Data, mark the view dirty and raise change
 * notices, and FillSaveForm copies both into the save form after the base fields. While Data holds
 * no ContentTextViewModel, the getters return null and false, the setters do nothing and the form
 * keeps only the base fields.
 */
using AlvoBex.Client;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace OBVATO.Business.UI.ValriRio
{
    /// <summary>
    /// Editor of a text bloc of the web service: its text (XAML) and whether it is inserted
    /// without a preview.
    /// </summary>
    public class WebDocTextEditView : WebDocBaseEditView
    {
        public WebDocTextEditView(AlvoBexClient api, ValriRioConfigViewModel config)
            : base(api, config)
        {
            ModelUniqueTag = "WebDocText";
        }

        /// <summary>
        /// Null when Data is not a text bloc; every member below checks for that.
        /// </summary>
        private ContentTextViewModel Content
        {
            get { return Data as ContentTextViewModel; }
        }

        public string Text
        {
            get { return Content != null ? Content.Text : default(string); }
            set
            {
                // Setting the same value again leaves IsDirty and listeners untouched, so
                // rebinding the control does not mark the bloc changed.
                if (Content != null && !Equals(Content.Text, value))
                {
                    Content.Text = value;
                    IsDirty = true;
                    NotifyPropertyChanged("Text");
                }
            }
        }

        public bool NoConfirmation
        {
            get { return Content != null ? Content.NoConfirmation : default(bool); }
            set
            {
                if (Content != null && !Equals(Content.NoConfirmation, value))
                {
                    Content.NoConfirmation = value;
                    IsDirty = true;
                    NotifyPropertyChanged("NoConfirmation");
                }
            }
        }
        protected override void FillSaveForm(ContentBaseForm form)
        {
            base.FillSaveForm(form);
            if (Content != null)
            {
                form.Text = Content.Text;
                form.NoConfirmation = Content.NoConfirmation;
            }
        }

        protected override FrameworkElement GetDefaultControl()
        {
            return new WebDocTextControl() { DataContext = this };
        }
    }
}
