/*
 * Lets a user add people to an activity's assignee list and open an assignee's actor record, using
 * the shared business collection view as its base. ExecuteAddItem opens an actor picker and skips
 * actors who are already assigned. Before adding someone who is not an intervenor on the first
 * matter id given to the constructor, it asks the user to confirm. Validation text comes from the
 * assignee collection model through GetCollectionErrorMsg, which the base class exposes as Error
 * and Warning.
 */
using System.Linq;

using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Core.BusinessTools;

namespace OBVATO.Business.UI
{
    public class ActivityAssigneeCollectionView : BusinessObjectCollectionView
    {
        /// <summary>
        /// Matter ids the assignees relate to. Only the first id is consulted when adding, so the
        /// array must hold at least one id before ExecuteAddItem runs, because First throws on an
        /// empty sequence.
        /// </summary>
        private int[] m_MatterIds;

        public ActivityAssigneeCollectionView(ActivityAssigneeCollectionModel assignees, int[] matterIds, Context context = null, JCContainerManager containerManager = null) :
            base(assignees, context, containerManager)
        {
            m_MatterIds = matterIds;
        }

        #region AddItem
        protected override void ExecuteAddItem(object parameter)
        {
            JCMainActorsView mainActorsView = new JCMainActorsView(AllowedActorTypes.PhysicalActors, new ActorViewType[] { ActorViewType.Employees, ActorViewType.Actors }, Context, null, true, true);

            if (mainActorsView.ShowDialog())
            {
                foreach (Actor actorMatter in mainActorsView.GetSelectedActors())
                {
                    // An actor whose id already appears among the assignees is skipped without a
                    // message, so re-selecting an existing assignee adds nothing.
                    if (Assignees.Any(x => x.ActorId == actorMatter.Id) == false)
                    {
                        bool isAdd = true;
                        // Because of && short-circuiting, the question is shown only for actors
                        // outside the matter's intervenors. Any answer other than Yes leaves isAdd
                        // false, and that actor is not added.
                        if (!BTMatter.IsActorIdInMatterIntervenors(Context, m_MatterIds.First(), actorMatter.Id) &&
                            JCMsgBox.ShowYesNo(string.Format(ModelStrings.ConfirmActorAccessMatter, actorMatter.DisplayName), MessageBoxYesNoAction.ConfirmActorAccessMatter, "", System.Windows.MessageBoxImage.Question) != System.Windows.MessageBoxResult.Yes)
                        {
                            isAdd = false;
                        }

                        if (isAdd)
                        {
                            AddItem(new ActivityAssigneeCollectionItemModel(new ActivityAssignee(Context) { Actor = actorMatter }));
                        }
                    }
                }
            }
        }
        #endregion

        #region OpenItem
        protected override void ExecuteOpenItem(object parameter)
        {
            // Parameters of any other type are ignored, so opening does nothing unless an assignee
            // item model is passed.
            if (parameter != null && parameter is ActivityAssigneeCollectionItemModel)
            {
                ActorHelper.EditActor((parameter as ActivityAssigneeCollectionItemModel).ActorId, Context);
            }
        }
        #endregion

        protected override object GetId(object item)
        {
            ActivityAssigneeCollectionItemModel model = item as ActivityAssigneeCollectionItemModel;
            if (model != null)
            {
                return model.Id;
            }

            return 0;           // Return zero if no id property found
        }

        protected override string GetCollectionErrorMsg(int errorLvl = 0)
        {
            if (Assignees != null)
            {
                return Assignees.GetCollectionErrorMsg("  • ", errorLvl);
            }

            return null;
        }

        protected ActivityAssigneeCollectionModel Assignees
        {
            get
            {
                return Collection as ActivityAssigneeCollectionModel;
            }
        }
    }

}
