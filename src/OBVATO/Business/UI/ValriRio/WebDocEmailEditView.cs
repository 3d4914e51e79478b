/*
 * Exposes the Subject, Text and NoConfirmation of the ContentEmailViewModel in Data for binding,
 * and sets IsDirty on each real change. It adds the three values to the save form after the base
 * fields.
 */
using AlvoBex.Client;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace OBVATO.Business.UI.ValriRio
{
    /// <summary>
    /// Editor of an email model of the web service: its subject and body.
    /// </summary>
    public class WebDocEmailEditView : WebDocBaseEditView
    {
        public WebDocEmailEditView(AlvoBexClient api, ValriRioConfigViewModel config)
            : base(api, config)
        {
            ModelUniqueTag = "WebDocEmail";
        }

        /// <summary>
        /// Null when Data holds another content type. The three properties then return null or
        /// false and drop writes.
        /// </summary>
        private ContentEmailViewModel Content
        {
            get { return Data as ContentEmailViewModel; }
        }

        public string Subject
        {
            get { return Content != null ? Content.Subject : default(string); }
            set
            {
                if (Content != null && !Equals(Content.Subject, value))
                {
                    Content.Subject = value;
                    IsDirty = true;
                    NotifyPropertyChanged("Subject");
                }
            }
        }

        public string Text
        {
            get { return Content != null ? Content.Text : default(string); }
            set
            {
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
                // Equals compares the boxed booleans by value, so setting the box to the state it
                // already has does not mark the editor dirty.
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
            // The base class fills its fields first, and the email values are added only when
            // Content exists.
            base.FillSaveForm(form);
            if (Content != null)
            {
                form.Subject = Content.Subject;
                form.Text = Content.Text;
                form.NoConfirmation = Content.NoConfirmation;
            }
        }

        protected override FrameworkElement GetDefaultControl()
        {
            // Builds a new control on each call, bound to this editor.
            return new WebDocEmailControl() { DataContext = this };
        }
    }
}
