/*
 * Wraps a FlowDocument for display in a WordPreviewControl and shows it in a modal window owned by
 * a given parent, titled with the name passed in.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using OBVATO.Core.DocGenerator.Util;

namespace OBVATO.Business.UI.ValriRio
{
    public class JDocWordPreviewModel:JCCoreView
    {
        public JDocWordPreviewModel(FlowDocument flow, string name, Context context):base(null)
        {
            // The name fills the {0} placeholder of DlgPreviewTitle.
            this.Title = String.Format(JDUIStrings.DlgPreviewTitle, name);
            this.PreviewDocument = flow;
            this.ModelUniqueTag = "JDociconeApercu";
        }
        private FlowDocument m_PreviewDocument = null;
        public FlowDocument PreviewDocument
        {
            get { return m_PreviewDocument; }
            set
            {
                if (m_PreviewDocument != value)
                {
                    m_PreviewDocument = value;
                    this.NotifyPropertyChanged("PreviewDocument");
                }
            }
        }
        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement control = new Control.WordPreviewControl();
            control.DataContext = this;
            return control;
        }
        /// <summary>
        /// Blocks until the modal window closes. Passing the parent as Owner keeps the preview
        /// above that window.
        /// </summary>
        public void Show(Window parent)
        {
            this.ContainerManager.ShowModal(new JCEmptyWindow { Owner = parent, JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ValriRioumentIcon"] as Style },
                this.Title, this.ControlView, this);
        }
    }
}
