/*
 * Puts an HTML model in a modal window. The constructor tags the model. ShowDialog builds a core
 * window using an icon style from the shared resource dictionary, sets the container's icon image,
 * and returns the result of showing the control view modally.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;


namespace OBVATO.Business.UI
{
    public class CAIJHTMLView : OBVATO.Core.UI.JCHTMLModel
    {
        public CAIJHTMLView(string html, OBVATO.Core.DataObjects.Context context = null, OBVATO.Core.UI.JCContainerManager containerManager = null)   : base(html, context, containerManager)
        {
            this.ModelUniqueTag = "CAIJView";
        }


        public bool ShowDialog( )
        {
            OBVATO.Core.UI.JCCoreWindow newWindow = new OBVATO.Core.UI.JCCoreWindow()
            {
                JCIconPath = OBVATO.Utilities.Singleton<OBVATO.Core.UI.JCCoreResource>.Instance.Dictionary["CAIJIcon"] as Style,
            };
            // Both resources are read with as-casts, so a value of the wrong type becomes null and
            // does not throw. ContainerManager is dereferenced here, so it must be set before
            // ShowDialog runs.
            this.ContainerManager.ContainerModel.Icon = OBVATO.Utilities.Singleton<OBVATO.Core.UI.JCCoreResource>.Instance.Dictionary["IxdeVexImageSource"] as ImageSource;

            // The boolean returned is whatever ShowModal reports for how the dialog closed.
            return this.ContainerManager.ShowModal(newWindow, this.Title, this.ControlView, this);
        }


        protected override FrameworkElement GetDefaultControl()
        {
            return (base.GetDefaultControl());
        }
    }
}
