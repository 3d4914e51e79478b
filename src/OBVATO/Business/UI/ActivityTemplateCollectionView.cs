/*
 * Lists timetable (activity recording) templates for either administration or use and opens the
 * one that is selected. Opening first checks the template's license and deletes the template when
 * the check fails. In admin mode the full template is loaded and edited in a dialog. In use mode
 * an active template closes the container. It also supplies update entries from the licensing
 * module's remote activity-recording library.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Licensing;
using OBVATO.Utilities;
using OBVATO.Core.BusinessTools;
using System.Collections.Generic;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using OBVATO.Core.Licensing.DataObjects;

namespace OBVATO.Business.UI
{
    public class ActivityTemplateCollectionView : JCTimetableCollectionModel
    {
        #region Fields

        bool m_Admin;
        Matter m_Matter;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivityTemplateCollectionView"/> class.
        /// </summary>
        /// <param name="collection">The collection.</param>
        /// <param name="admin">if set to <c>true</c> [admin].</param>
        public ActivityTemplateCollectionView(ObservableCollection<TimetableTemplate> collection, bool admin = false,
            Matter matter = null, Context context = null, JCContainerManager containerManager = null) :
            base(collection, admin, context, containerManager)
        {
            // Admin and use instances get different tags, e.g. "JETimetableCollectionModelAdmin"
            // versus "JETimetableCollectionModelUse", so the two modes are kept apart.
            ModelUniqueTag = "JETimetableCollectionModel" + (admin ? "Admin" : "Use");
            m_Admin = admin;
            m_Matter = matter;
        }

        #endregion

        #region Overrides

        protected override void ExecuteOpenItem(object parameter)
        {
            if (SelectedItem != null && SelectedItem is TimetableTemplate)
            {
                var template = SelectedItem as TimetableTemplate;
                // A template whose license check fails is removed with its dependents, the
                // selection is cleared, and nothing is opened.
                if (!LicensingRights.IsTemplateAllowed(template.License, true, Context).Successful)
                {
                    Core.BusinessTools.BTTimetableTemplate.DeleteCascade(template);
                    SelectedItem = null;
                    return;
                }
                // The full template is reloaded by Id through the creator instead of editing the
                // list item directly.
                TimetableTemplate timetableTemplate = Singleton<TimetableTemplateCreator>.Instance.Create(template.Id, Context);
                if (m_Admin)
                {
                    // The editor gets the same collection this view shows, and
                    // CanCloseParentWindow lets it close its own dialog.
                    var editModel = new JCTimetableModel(timetableTemplate, Collection as ObservableCollection<TimetableTemplate>, m_Admin);
                    editModel.ContainerManager.CanCloseParentWindow = true;
                    editModel.ShowDialog();
                }
                else
                {
                   // In use mode only an active template ends the selection, by closing the
                   // container; an inactive one leaves it open.
                   if (template.IsActive)
                    {
                        base.ContainerManager.CloseContainer(true);
                    }
                }
            }
        }

        #endregion

        protected override Tuple<TemplateInfo, string>[] GetTemplateUpdates()
        {
            // Returns null when the library has no data or is empty; otherwise each remote entry
            // becomes a (TemplateInfo, Url) pair.
            List<RemoteTemplateData> libraryData = LicensingModule.GetLicensingModule(Context).GetLibraryData(TemplateLibraryType.ActivityRecording);
            if (libraryData == null || libraryData.Count == 0)
                return null;
            return libraryData.Select(x => new Tuple<TemplateInfo, string>(x.Info, x.Url)).ToArray();
        }
    }
}
