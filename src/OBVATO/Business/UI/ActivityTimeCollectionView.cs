/*
 * Lists the time entries recorded against one activity and adds, removes and identifies them
 * through the base collection view's overridable steps. The restriction level, the employee view
 * type and the editable actor ids are each computed on first read, then cached for the life of the
 * view. The view type and the actor ids are both derived from the restriction level, so reading
 * either one fills the restriction cache first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using OBVATO.Business.Model;
using OBVATO.Utilities;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Core.BusinessTools;

namespace OBVATO.Business.UI
{
    public class ActivityTimeCollectionView : BusinessObjectCollectionView
    {
        /// <summary>
        /// The activity is kept so that entries created by ExecuteAddItem are already linked to it.
        /// </summary>
        public ActivityTimeCollectionView(ActivityTimeCollectionModel times, ActivityModel activity, Context context = null, JCContainerManager containerManager = null)
            : base(times, context, containerManager)
        {
            m_Activity = activity;
        }

        public RestrictionLevel TimeSheetRestriction
        {
            get
            {
                // The restriction comes from the view's context and is fetched only once, since
                // nothing in this class clears the cache.
                if (m_TimeSheetRestriction == null)
                    m_TimeSheetRestriction = Context.GetCurrentRestrictionTimesheet();

                return (RestrictionLevel)m_TimeSheetRestriction;
            }
        }

        public EmployeeViewType CurrentUserViewType
        {
            get
            {
                if (m_CurrentUserViewType == null)
                    m_CurrentUserViewType = BTUserLogin.GetEmployeeViewType(TimeSheetRestriction);

                return (EmployeeViewType)m_CurrentUserViewType;
            }
        }

        public IEnumerable<Int32> EditableActorIds
        {
            get
            {
                // The ids are taken from the permission manager for the cached restriction, so
                // they match whatever restriction level was read first.
                if (m_EditableActorIds == null)
                    m_EditableActorIds = PermissionManager.Instance.GetActorIdsFromRestriction(TimeSheetRestriction, Context);
                
                return m_EditableActorIds;
            }
        }

        protected override void ExecuteAddItem(object parameter)
        {
            // The new time's Activity is the data object behind the wrapped activity model, and
            // the time is built in the view's context.
            ActivityTime activityTime = new ActivityTime(Context) { Activity = m_Activity.GetData() as Activity };

            AddItem(new ActivityTimeModel(activityTime));
        }

        protected override bool CanExecuteRemoveItem(object parameter)
        {
            ActivityTimeModel model = parameter as ActivityTimeModel;

            // Removal is refused for anything that is not an ActivityTimeModel, and for read-only
            // entries.
            return model != null && model.ReadOnly == false;
        }

        protected override object GetId(object item)
        {
            ActivityTimeModel model = item as ActivityTimeModel;

            // Items that are not ActivityTimeModel instances get id 0.
            return model == null ? 0 : model.Id;
        }

        protected override String GetCollectionErrorMsg(int errorLvl = 0)
        {
            // Returns null when the underlying collection is not an ActivityTimeCollectionModel;
            // otherwise each message is prefixed with an indented bullet.
            if (TimesModel != null)
                return TimesModel.GetCollectionErrorMsg("  • ", errorLvl);

            return null;
        }

        protected ActivityTimeCollectionModel TimesModel
        {
            get { return Collection as ActivityTimeCollectionModel; }
        }

        private EmployeeViewType? m_CurrentUserViewType = null;

        private RestrictionLevel? m_TimeSheetRestriction = null;

        private IEnumerable<Int32> m_EditableActorIds = null;

        private ActivityModel m_Activity;
    }
}
