/*
 * Lists distributions in a collection view and adds new ones from an employee picker dialog. Each
 * picked actor that has no distribution yet gets one created by the model, and that distribution
 * is then added to the view. Opening an item does nothing, and the view never reports a collection
 * error message.
 */
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System.Linq;

namespace OBVATO.Business.UI
{
    public class DistributionCollectionView : BusinessObjectCollectionView
    {
        public DistributionCollectionView(DistributionCollectionModel details, Context context = null, JCContainerManager containerManager = null) :
           base(details, context, containerManager)
        {
        }

        protected override void ExecuteAddItem(object parameter)
        {
            // Adding is refused unless the permission check passes for this context. When it
            // fails, an error message is shown and no dialog opens.
            if (!Singleton<PermissionManager>.Instance.HasAccess(-209, 1, Context))
            {
                JCMsgBox.ShowError(UIStrings.InvalidReadRights);
                return;
            }

            var actorView = new JCMainActorsView(null, AllowedActorTypes.All, new[] { ActorViewType.Employees }, Context) { SelectedView = ActorViewType.Employees };

            if (actorView.ShowDialog())
            {
                foreach (var actorMatter in actorView.GetSelectedActors())
                {
                    // Actors that already have a distribution are skipped. Picking someone who is
                    // already listed therefore adds no duplicate.
                    if (Details.Any(x => x.ActorId == actorMatter.Id) == false)
                    {
                        var newActors = Details.CreateNewDistribution(actorMatter.Id);
                        // CreateNewDistribution can return null, and such actors are passed over
                        // without any message.
                        if (newActors != null)
                            AddItem(newActors);
                    }
                }
            }
        }

        protected override void ExecuteOpenItem(object parameter)
        {
        }

        protected override object GetId(object item)
        {
            var model = item as DistributionCollectionItemModel;
            return model != null ? model.Id : 0;
        }

        protected override string GetCollectionErrorMsg(int errorLvl = 0)
        {
            return null;
        }

        public DistributionCollectionModel Details { get { return Collection as DistributionCollectionModel; } }
    }
}
