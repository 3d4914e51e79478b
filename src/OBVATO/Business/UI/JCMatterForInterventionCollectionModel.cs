/*
 * Matter report view used to pick a matter for a new activity. The constructor stores the matter
 * and actor ids and creates a blank activity with its edit view, sharing this view's container
 * manager. Opening a report item loads that matter, swaps the container's content to the activity
 * editor, and attaches the matter to the activity.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System.Linq;

namespace OBVATO.Business.UI
{
    public class JCMatterForInterventionCollectionModel : MatterReportView
    {
        Activity m_newActivity;


        public JCMatterForInterventionCollectionModel(OBVATO.Core.DataObjects.Context context, JCContainerManager containerManager, int matterId, params int[] actorIds)
            : base(null, false, context, containerManager)
        {

            this.m_MatterId = matterId;
            this.m_ActorIds = actorIds;


            // The activity is created with no matter, and one is assigned only when the user opens
            // a report row.
            m_newActivity = BTActivity.CreateActivity(null, this.Context);


            ActivityModel = new ActivityEditView(new Business.Model.ActivityModel(m_newActivity), null, this.Context);
            ActivityModel.ContainerManager = this.ContainerManager;
            // Adds a toolbar item built from the shared container manager to the editor's left
            // toolbar.
            ActivityModel.LeftToolbarItems.Add(new JCExecuteFirstCommandModel(this.ContainerManager));

        }

        public void AddActorRelationFilters(params int[] actorIds)
        {
            ActorCollection matters = new ActorCollection(this.Context);

            Criteria c = new Criteria();
            // Duplicate actor ids are removed before they are used in the In criterion.
            c.Add(new Criterion(BusinessEntity.Actor, StandardAttributes.Id, actorIds.Distinct().ToArray(), Criterion.Operators.In));

            matters.Load(c);

            this.UpdateFilter();
        }


        protected int[] m_ActorIds { get; set; }
        protected int m_MatterId { get; set; }



        protected override void ExecuteOpenItem(object parameter)
        {
            if (SelectedItem != null && this.SelectedItem != null)
            {
                var report = this.SelectedItem.Data as MatterReportItem;
                if (report != null)
                {
                    Matter matterRef = Singleton<MatterCreator>.Instance.Create(report.Id, Context);
                    // The content is swapped to the editor before the matter is attached, in the
                    // same container.
                    this.ContainerManager.SetContent(ActivityModel.ControlView);
                    m_newActivity.Matter = matterRef;



                }
            }
        }


        public ActivityEditView ActivityModel { get; private set; }


    }
}
