/*
 * Shows the base activity report for one matter and the given criteria in a modal window with an
 * empty toolbar, and detaches the view's collection once the window closes.
 */
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using System.Windows;
using System.Windows.Controls;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    public class ActorMatterActivityCollectionView : ActivityReportView
    {
        public ActorMatterActivityCollectionView(Criteria criteria, int matterId, OBVATO.Core.DataObjects.Context context) : base(new int[] { matterId }, context, null, false, criteria)
        {
        }

        public bool ShowModal()
        {
            var ico = new JCEmptyWindow
            {
                JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ReminderIcon"] as Style
            };

            var ret = ContainerManager.ShowModal(ico, BUIStrings.RecipientNonCompletedActivitiesInMatterList, ControlView, this);
            // This runs only after ShowModal returns, so the collection stays attached just while
            // the window is open.
            DetachCollection();
            return ret;
        }

        protected override void BuildToolBar()
        {
        }
    }
}
