/*
 * Menu entry that opens a time entry collection view and gives it a print button for the time log
 * report. Opening the menu adds the button once and then shows the view. The button's command asks
 * for a date range and actors, copies them into the report, builds a subtitle from the view's
 * current filters and shows the report.
 */
using System;
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Reporting.Builder;
using OBVATO.Reporting.UI;
using OBVATO.Utilities;
using System.Linq;
using System.Windows.Input;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.DocGenerator.Types;
using OBVATO.Core.Utils;

namespace OBVATO.Business.UI
{
    public class JCTimeSheetMenuModel : JCStandardMenuView
    {
        private ICommand m_TimeReportCommand;
        /// <summary>
        /// Supplied by the caller and used both as the dialog to open and as the source of the
        /// filter subtitle.
        /// </summary>
        private TimeEntryCollectionView m_CollectionView;

        public JCTimeSheetMenuModel(string title, Context context, TimeEntryCollectionView collectionView)
            : base(title, new JCIcon("TimeSheetIcon"), context, null)
        {
            m_CollectionView = collectionView;
            Title = title;            

            DoCommand = new RelayCommand(x => ExecuteOpenMenu());
        }
              
        public ICommand TimeReportCommand
        {
            get
            {
                // Created once and reused, so the toolbar button keeps the same command instance.
                if (m_TimeReportCommand == null)
                {
                    m_TimeReportCommand = new NamedRelayCommand(String.Empty, ExecuteTimeReportCommand, CanExecuteTimeReportCommand);
                }

                return m_TimeReportCommand;
            }
        }


        private void ExecuteTimeReportCommand(object parameter)
        {
            TimeLogReport report = new TimeLogReport(Context);

            ReportParamsModel model = new ReportParamsModel(Context, BTBuilder.CreateReportParams(Context, ReportBuilderParams.DateRange | ReportBuilderParams.ActorChoice, report.GetReportSystemId()), true);

            ReportParamsView ParamView = new ReportParamsView(model);
            // A dialog result of false cancels the report before anything is generated.
            if (!ParamView.ShowDialog())
                return;

            report.MinDate = model.StartDate;
            report.MaxDate = model.EndDate;

            report.ActorIds = model.Actors.Select(x => x.Id).ToArray();

            // The subtitle is built under the report's language culture so that its filter text
            // matches the report language.
            using (new OverrideCurrentUICulture(ContextCultureInfoHelper.CreateCulture(Context, report.LanguageCode)))
            {
                report.SubTitle = JCReportingHelper.GetFilterSubTitle(m_CollectionView.ShowFilterActive, m_CollectionView.Filter, m_CollectionView.CustomFilters, m_CollectionView.Collection);
            }

            JCBusinessReportingHelper.ShowReport(report);

        }

        private bool CanExecuteTimeReportCommand(object parameter)
        {
            return true;
        }

        private void ExecuteOpenMenu()
        {
            // Example: the first open finds one item and adds the print button, making two; later
            // opens see two items and add nothing.
            if (m_CollectionView.LeftToolbarItems.Count() == 1)
            {
                m_CollectionView.LeftToolbarItems.Add(new JCStandardToolbarItemModel(
                    JCCoreControl.ResourceDictionary["PrintPreviewButton"] as System.Windows.Style,
                    TimeReportCommand,
                    "Rapport - Entrées de temps (utilise les filtres comme paramètres des Dates/Personnes)"
                    ));
            }

            m_CollectionView.ShowDialog();
        }
    }
}
