/*
 * Puts a menu tile for managing planning templates into the UI, and routes its click to a dialog
 * that edits timetable templates. The tile's DoCommand forwards to EventTemplateCommand, which is
 * created lazily. Running that command checks the activities-template feature permission, loads
 * every timetable template and opens the collection dialog only if loading succeeded.
 */
using OBVATO.Core.UI;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System.Windows.Input;
using OBVATO.Classes;

namespace OBVATO.Business.UI
{
   public class ActivityTemplateMenuView : JCTileItemMenuModel
   {
      public ICommand m_eventTemplate;

      public ActivityTemplateMenuView(Context context, JCContainerManager containerManager = null)
          : base(BUIStrings.ManagePlanningTemplates, context, containerManager)
      {
         this.Icon = new JCIcon("ReminderTemplateIcon");
         // The tile ignores its own command parameter and always runs EventTemplateCommand with
         // null, so both entry points share one execution path.
         this.DoCommand = new NamedRelayCommand(BUIStrings.ManagePlanningTemplates, (x) => { EventTemplateCommand.Execute(null); },
             null, FeatureIds.ActivitiesTemplateFeature,
             1);
      }

      public ICommand EventTemplateCommand
      {
         get
         {
            // Built on first access and cached in the field, so repeated reads return the same
            // command instance.
            if (m_eventTemplate == null)
            {
               m_eventTemplate = new NamedRelayCommand("Event Template", ExecuteEventTemplateCommand, CanExecuteEventTemplateCommand, FeatureIds.None,
                   1);
            }
            return m_eventTemplate;
         }
      }

      private void ExecuteEventTemplateCommand(object parameter)
      {
         // Access is checked here at execution time. If access is denied, nothing is shown and no
         // message is given.
         if (Singleton<Core.BusinessTools.PermissionManager>.Instance.HasAccess(FeatureIds.ActivitiesTemplateFeature, 1, Context))
         {
            var timetables = new TimetableTemplateCollection(Context);
            // The dialog opens only on Status.OK, so a failed load ends the command silently.
            if (timetables.Load() == Status.OK)
            {
               var view = new ActivityTemplateCollectionView(timetables, true);
               view.ShowDialog();
            }
         }
      }

      /// <summary>
      /// Always enabled. Permission gating happens in ExecuteEventTemplateCommand rather than in
      /// CanExecute.
      /// </summary>
      private bool CanExecuteEventTemplateCommand(object parameter)
      {
         return true;
      }
   }
}
