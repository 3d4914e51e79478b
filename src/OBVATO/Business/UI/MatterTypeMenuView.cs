/*
 * Wraps each given classification item in a menu item view, keeping list order, and supplies a
 * MatterTypeMenuControl bound to this view as its default control.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;


namespace OBVATO.Business.UI
{
    public class MatterTypeMenuView: JCCoreView
    {
        public MatterTypeMenuView(List<ClassificationItem> matterTypes, Context context = null, JCContainerManager containerManager = null) 
            : base(context, containerManager)
        {
            MatterTypes = new List<MatterTypeMenuItemView>();
            // An empty list gives an empty menu.
            foreach (ClassificationItem matterType in matterTypes)
            {
                MatterTypes.Add(new MatterTypeMenuItemView(matterType));
            }
        }
        public List<MatterTypeMenuItemView> MatterTypes { get; private set; }

        protected override FrameworkElement GetDefaultControl()
        {
            // Setting DataContext to this lets the control bind to MatterTypes.
            var control = new MatterTypeMenuControl {DataContext = this};
            return control;
        }
    }
}
